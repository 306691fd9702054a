using IXVEVO.Honeycomb.Sdk.Win10.Directories;
using IXVEVO.Honeycomb.Sdk.Win10.Identifiers;
using IXVEVO.SecurityDashboard.Sdk.Configuration;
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
    /// The sink the logger settings choose, as the host's bootstrap logger chooses it: none when
    /// logging is disabled, the debugger output for Stdout, otherwise a file in the host's logs
    /// directory in the settings' format.
    /// </summary>
    public static ILoggingPolicy? FromSettings(ILoggerSettings settings, ISdkDirectoryResolver resolver, SdkIdentifier sdkIdentifier)
    {
        const string outputTemplate = "[{UtcTimestamp:yyyy-MM-ddTHH:mm:ss.fffzzz} {Level:u3}] [T:{ThreadId}] {Message:lj}{NewLine}{Exception}";
        if (!settings.LoggingEnabled)
        {
            return null;
        }

        return (settings.LogDestination, settings.LogFormat) switch
        {
            (LogDestination.Stdout, _) => CreateHumanReadableDebug(settings.MinimumLogLevel, outputTemplate.Replace("{Message:lj}", "[{ProcessId}] {Message:lj}")),
            (LogDestination.File, LogFormat.Compact) => CreateCompactJsonFile(resolver.ResolveSdkDirectories(SdkRootDirectory.Host), sdkIdentifier, settings.MinimumLogLevel, outputTemplate),
            (LogDestination.File, LogFormat.Plain) => CreateHumanReadableFile(resolver.ResolveSdkDirectories(SdkRootDirectory.Host), sdkIdentifier, settings.MinimumLogLevel, outputTemplate),
            _ => null
        };
    }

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
