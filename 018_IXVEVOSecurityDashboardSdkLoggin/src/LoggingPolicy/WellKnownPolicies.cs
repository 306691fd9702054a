using IXVEVO.Honeycomb.Sdk.Win10.Directories;
using IXVEVO.Honeycomb.Sdk.Win10.Identifiers;
using Serilog;
using Serilog.Events;
using Serilog.Formatting.Compact;

namespace IXVEVO.SecurityDashboard.Sdk.Logging.LoggingPolicy;

/// <summary>
/// The sinks the host chooses from by its logger settings. File policies write to
/// "{system}.{description}.{id}..log" in the logs directory, the name LoggerBuilder gives its files,
/// rolled daily. The templates may use ThreadId, which these policies supply.
/// </summary>
public static class WellKnownPolicies
{
    public static ILoggingPolicy CreateHumanReadableDebug(LogEventLevel minimumLevel, string outputTemplate) =>
        new Policy(c => c.Enrich.WithThreadId().WriteTo.Debug(minimumLevel, outputTemplate));

    /// <summary>
    /// Compact JSON carries every property, so the template is not used.
    /// </summary>
    public static ILoggingPolicy CreateCompactJsonFile(
        ISdkDirectories sdkDirectories,
        SdkIdentifier sdkIdentifier,
        LogEventLevel minimumLevel,
        string outputTemplate) =>
        new Policy(c => c.Enrich.WithThreadId().WriteTo.File(
            new CompactJsonFormatter(),
            GetLogPath(sdkDirectories, sdkIdentifier),
            minimumLevel,
            rollingInterval: RollingInterval.Day));

    public static ILoggingPolicy CreateHumanReadableFile(
        ISdkDirectories sdkDirectories,
        SdkIdentifier sdkIdentifier,
        LogEventLevel minimumLevel,
        string outputTemplate) =>
        new Policy(c => c.Enrich.WithThreadId().WriteTo.File(
            GetLogPath(sdkDirectories, sdkIdentifier),
            minimumLevel,
            outputTemplate,
            rollingInterval: RollingInterval.Day));

    /// <summary>
    /// The identifier's data folder name is its path fragment.
    /// </summary>
    private static string GetLogPath(ISdkDirectories sdkDirectories, SdkIdentifier sdkIdentifier) =>
        Path.Join(sdkDirectories.LogsDirectory, Path.GetFileName(sdkDirectories.ResolveDataDirectory(sdkIdentifier)) + "..log");

    private sealed class Policy(Action<LoggerConfiguration> configure) : ILoggingPolicy
    {
        public void Configure(LoggerConfiguration loggerConfiguration) => configure(loggerConfiguration);
    }
}
