/*
 * Exercises SrraController on a machine without the firmware service or registry, and captures
 * every error the controller reports through its handler callback. Each test builds a fresh
 * controller and makes one call. It then checks both the returned Result and the single captured
 * report. The enum-driven theory checks that ConvertResultToString has text for each Result value.
 */
using System.Reflection;
using IXVEVO.SureRun.Ready;
using Xunit;
using Result = IXVEVO.SureRun.Ready.SrraController.Result;

namespace IXVEVO.SecurityDashboard.Tests.SureRunReady;

/// <summary>
/// This machine has no firmware WMI and no registry, so every call that needs the service ends in
/// the controller's error path and is reported to the handler.
/// </summary>
public class SrraControllerTests
{
    /// <summary>
    /// Collects every report the handler receives, in order. It starts empty for each test because
    /// xUnit makes a new class instance per test.
    /// </summary>
    private readonly List<(MethodBase Method, Result Result, Exception Ex, string Info)> _reported = new();

    /// <summary>
    /// Each controller gets a new Guid, and the handler lambda records its four arguments into
    /// _reported.
    /// </summary>
    private SrraController Create() => new(Guid.NewGuid(), (m, r, e, i) => _reported.Add((m, r, e, i)));

    [Fact]
    public void CallWithoutFallback_WhenServiceNotActivated_ReportsServerUnavailable()
    {
        var permissions = new SrraController.Permissions { Stop = true, Uninstall = true };

        var result = Create().GetPermissions(ref permissions);

        Assert.Equal(Result.ServerUnavailable, result);
        // Both flags were set to true beforehand, so this shows the failed call clears them
        // instead of keeping the caller's input.
        Assert.False(permissions.Stop || permissions.Uninstall);
        var report = Assert.Single(_reported);
        Assert.Equal(nameof(SrraController.GetPermissions), report.Method.Name);
        Assert.Equal(Result.ServerUnavailable, report.Result);
        Assert.IsType<SrraController.SrraException>(report.Ex);
        Assert.EndsWith("is not activated.", report.Info);
    }

    [Fact]
    public void CallWithFallback_WhenRegistryMissing_ReportsUnknownError()
    {
        // PauseMonitoring takes the registry fallback path here, which fails with
        // PlatformNotSupportedException and is mapped to UnknownError.
        var result = Create().PauseMonitoring();

        Assert.Equal(Result.UnknownError, result);
        var report = Assert.Single(_reported);
        Assert.Equal(Result.UnknownError, report.Result);
        Assert.IsType<PlatformNotSupportedException>(report.Ex);
    }

    [Fact]
    public void Install_WithEmptyManifest_IsRejectedBeforeSending()
    {
        // An empty manifest with a one-byte signature is rejected by the controller itself, which
        // returns SureRunErrorResponse.
        var result = Create().Install(Array.Empty<byte>(), new byte[] { 1 }, SrraController.MonitorState.Start);

        Assert.Equal(Result.SureRunErrorResponse, result);
        Assert.Equal("No manifest or signature data provided.", Assert.Single(_reported).Info);
    }

    [Fact]
    public void InstallFromFiles_ReturnsTheResultOfTheInstall()
    {
        // The same three-byte temp file serves as both manifest and signature. This lets the
        // empty-data check pass, so the call reaches the service, which fails here.
        var file = Path.GetTempFileName();
        File.WriteAllBytes(file, new byte[] { 1, 2, 3 });
        try
        {
            var result = Create().Install(file, file, SrraController.MonitorState.Start);

            Assert.Equal(Result.UnknownError, result);
        }
        finally
        {
            File.Delete(file);
        }
    }

    /// <summary>
    /// Built from Enum.GetValues, so every Result member is tested without listing them by hand.
    /// </summary>
    public static TheoryData<Result> AllResults() => new(Enum.GetValues<Result>());

    [Theory]
    [MemberData(nameof(AllResults))]
    public void ConvertResultToString_DescribesEveryResult(Result value)
    {
        // Starts empty, so NotEmpty proves the method wrote text.
        var text = "";

        Assert.Equal(Result.Success, Create().ConvertResultToString(value, ref text));
        Assert.NotEmpty(text);
    }

    [Fact]
    public void ConvertResultToString_UndefinedValue_IsInvalidAndLeavesText()
    {
        var text = "unchanged";

        // 999 is not a defined Result, so the call returns InvalidErrorValue and must leave text
        // untouched.
        Assert.Equal(Result.InvalidErrorValue, Create().ConvertResultToString((Result)999, ref text));
        Assert.Equal("unchanged", text);
    }
}
