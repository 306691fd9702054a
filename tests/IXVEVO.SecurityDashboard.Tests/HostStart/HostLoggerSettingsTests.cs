/*
 * Builds the host logger from settings records and checks where and how it writes. The first
 * logger writes compact JSON to a file found by its identifier Guid. The last two asserts show
 * that disabled settings yield no policy and that enabled console output yields one.
 */
using IXVEVO.Honeycomb.Sdk.Win10.Directories;
using IXVEVO.Honeycomb.Sdk.Win10.Identifiers;
using IXVEVO.Honeycomb.Sdk.Win10.Logging.Hosts;
using IXVEVO.SecurityDashboard.Sdk.Configuration;
using IXVEVO.SecurityDashboard.Sdk.Logging;
using IXVEVO.SecurityDashboard.Sdk.Logging.LoggingPolicy;
using IXVEVO.SecurityDashboard.Tests.Foundation;
using Serilog.Events;
using Xunit;

namespace IXVEVO.SecurityDashboard.Tests.HostStart;

public class HostLoggerSettingsTests
{
    /// <summary>
    /// MinimumLogLevel is fixed at Information, so a Debug event must be dropped.
    /// </summary>
    private sealed record Settings(bool LoggingEnabled, LogDestination LogDestination, LogFormat LogFormat)
        : ILoggerSettings
    {
        public LogEventLevel MinimumLogLevel => LogEventLevel.Information;
    }

    // The host's logging policies as its bootstrapper registers them from the host settings.
    private static CustomLoggingPolicies Policies(ILoggerSettings settings, SdkIdentifier sdkIdentifier)
    {
        // Runs TempHome's initializer before the resolver reads the data folder.
        _ = TempHome.Root;
        return CustomLoggingPolicies.Create().With(WellKnownPolicies.FromSettings(settings, new SdkDirectoryResolver(), sdkIdentifier));
    }

    [Fact]
    public void HostLoggerWritesWhereTheSettingsSay()
    {
        var sdkIdentifier = new SdkIdentifier(Guid.NewGuid(), SdkSystem.Presentation, "Dashboard");
        // The using block disposes the logger before the file is read.
        using (var logger = new HostLogger(Policies(new Settings(true, LogDestination.ProgramData, LogFormat.Compact), sdkIdentifier), CustomDestructuringPolicies.Create()))
        {
            logger.Information("Started {Count}", 3);
            logger.Debug("Below the minimum level");
        }

        string logs = new SdkDirectoryResolver().ResolveSdkDirectories(SdkRootDirectory.Host).LogsDirectory;
        string text = File.ReadAllText(Assert.Single(Directory.GetFiles(logs, $"*{sdkIdentifier.Id:D}*.log")));
        // Count is found as a JSON property, which is the form the Compact format writes.
        Assert.Contains("\"Count\":3", text);
        Assert.DoesNotContain("Below the minimum level", text);

        Assert.Empty(Policies(new Settings(false, LogDestination.File, LogFormat.Plain), sdkIdentifier).Policies);
        Assert.Single(Policies(new Settings(true, LogDestination.Stdout, LogFormat.Text), sdkIdentifier).Policies);
    }
}
