/*
 * Builds a file logger the way the host's bootstrapper does, under a temporary data folder, and
 * reads back what it wrote. The enabled fact finds one file named from the system, description and
 * identifier Guid, then checks its message and assembly text. The disabled fact checks that no
 * level is enabled and that no file for its Guid appears.
 */
using IXVEVO.Honeycomb.Sdk.Win10.Directories;
using IXVEVO.Honeycomb.Sdk.Win10.Identifiers;
using IXVEVO.Honeycomb.Sdk.Win10.Logging;
using IXVEVO.SecurityDashboard.Sdk.Logging.LoggingPolicy;
using Serilog;
using Serilog.Events;
using Xunit;
using ILogger = IXVEVO.Honeycomb.Sdk.Win10.Logging.ILogger;

namespace IXVEVO.SecurityDashboard.Tests.Foundation;

public class LoggingTests
{
    /// <summary>
    /// The enabled fact checks that the literal "{ThreadId}" text never reaches the file, so this
    /// token must be filled in.
    /// </summary>
    private const string Template = "[{UtcTimestamp:yyyy-MM-ddTHH:mm:ss.fffzzz} {Level:u3}] [T:{ThreadId}] {Message:lj}{NewLine}{Exception}";

    // Built as the host's bootstrapper builds its logger for a plain log file.
    private static ILogger BuildLogger(SdkIdentifier sdkIdentifier, bool enabled, out ISdkDirectories sdkDirectories)
    {
        // Runs TempHome's initializer before the resolver reads the data folder.
        _ = TempHome.Root;
        var resolver = new SdkDirectoryResolver();
        ISdkDirectories directories = sdkDirectories = resolver.ResolveSdkDirectories(SdkRootDirectory.Host);
        return new LoggerBuilder()
            .AddLoggerConfigurationAction(x =>
                WellKnownPolicies.CreateHumanReadableFile(directories, sdkIdentifier, LogEventLevel.Information, Template).Configure(x))
            .AddLoggerConfigurationAction(x => x.Enrich.WithProcessId())
            .Build(resolver, sdkIdentifier, enabled);
    }

    [Fact]
    public void EnabledLoggerWritesItsFileUnderTheLogsDirectory()
    {
        var sdkIdentifier = new SdkIdentifier(Guid.NewGuid(), SdkSystem.Host, "Dashboard-bootstrapper");
        using (ILogger logger = BuildLogger(sdkIdentifier, true, out var directories))
        {
            logger.LogAssemblyInfo(typeof(LoggingTests).Assembly).Information("Started {Count}", 3);
            Assert.StartsWith(TempHome.Root, directories.LogsDirectory);
        }

        // The file is read only after the using block has disposed the logger. The pattern puts
        // system and description in lower case, so "Dashboard-bootstrapper" appears as
        // "dashboard-bootstrapper".
        string file = Assert.Single(Directory.GetFiles(
            new SdkDirectoryResolver().ResolveSdkDirectories(SdkRootDirectory.Host).LogsDirectory,
            $"host.dashboard-bootstrapper.{sdkIdentifier.Id:D}.*.log"));
        string text = File.ReadAllText(file);
        // Inside the message line the system and description keep their original case.
        Assert.Contains("[Host] [Dashboard-bootstrapper] Started 3", text);
        Assert.Contains("IXVEVO.SecurityDashboard.Tests", text);
        Assert.DoesNotContain("{ThreadId}", text);
    }

    [Fact]
    public void DisabledLoggerWritesNothing()
    {
        var sdkIdentifier = new SdkIdentifier(Guid.NewGuid(), SdkSystem.Host, "Disabled");
        using (ILogger logger = BuildLogger(sdkIdentifier, false, out var directories))
        {
            logger.Error("Not written");
            Assert.False(logger.IsEnabled(LogEventLevel.Fatal));
            // The logs folder may not exist when nothing was written, and the Guid filter skips
            // files from other facts that share the same temporary root.
            Assert.Empty(Directory.Exists(directories.LogsDirectory)
                ? Directory.GetFiles(directories.LogsDirectory, $"*{sdkIdentifier.Id:D}*")
                : []);
        }
    }
}
