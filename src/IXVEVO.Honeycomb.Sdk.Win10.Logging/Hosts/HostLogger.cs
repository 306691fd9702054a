/*
 * Builds one Serilog logger for the host and forwards every logging call to it. The constructor
 * sets the minimum level to Verbose and adds the UTC timestamp, process id and thread id
 * enrichers. It applies the destructuring policies, then lets each logging policy add to the same
 * configuration before the logger is created. Create takes both policy sets from the Autofac
 * container and falls back to defaults when none are registered. All level-named methods funnel
 * into the two Write overloads.
 */
using Autofac;
using IXVEVO.Honeycomb.Sdk.Win10.Directories;
using IXVEVO.SecurityDashboard.Host.Services;
using IXVEVO.SecurityDashboard.Sdk.Configuration;
using IXVEVO.SecurityDashboard.Sdk.Logging;
using IXVEVO.SecurityDashboard.Sdk.Logging.LoggingPolicy;
using Serilog;
using Serilog.Events;

namespace IXVEVO.Honeycomb.Sdk.Win10.Logging.Hosts;

/// <summary>
/// The host's logger: its sinks are the custom logging policies and its destructuring the custom
/// destructuring policies. Events carry UtcTimestamp, ProcessId and ThreadId.
/// </summary>
public sealed class HostLogger : IHostLogger
{
    private readonly Serilog.Core.Logger _logger;

    public HostLogger(ICustomLoggingPolicies loggingPolicies, ICustomDestructuringPolicies destructuringPolicies)
    {
        // Verbose lets every event through at the logger itself, so any narrower filtering by
        // level has to come from what the logging policies configure.
        LoggerConfiguration configuration = new LoggerConfiguration()
            .MinimumLevel.Verbose()
            .Enrich.With<UtcTimestampEnricher>()
            .Enrich.WithProcessId()
            .Enrich.WithThreadId()
            .Destructure.With(destructuringPolicies.Policies.ToArray());

        // Each policy adds to the one shared configuration in the order the collection yields
        // them; with no policies the logger gets no sinks and events go nowhere.
        foreach (var policy in loggingPolicies.Policies)
        {
            policy.Configure(configuration);
        }

        // The created logger owns the sinks the policies added, and Dispose releases them.
        _logger = configuration.CreateLogger();
    }

    /// <summary>
    /// Builds the logger from the policies registered in the container; without registered logging
    /// policies its sink follows the registered logger settings, as the host's does.
    /// </summary>
    public static HostLogger Create(IComponentContext context) => new(
        context.ResolveOptional<ICustomLoggingPolicies>() ?? CustomLoggingPolicies.Create().With(
            context.TryResolve(out ILoggerSettings? settings)
                ? WellKnownPolicies.FromSettings(settings, context.Resolve<ISdkDirectoryResolver>(), context.Resolve<IHostSettings>().SdkIdentifier)
                : null),
        context.ResolveOptional<ICustomDestructuringPolicies>() ?? CustomDestructuringPolicies.Create());

    /// <summary>
    /// True for every level unless a policy changed the Verbose minimum set in the constructor.
    /// </summary>
    public bool IsEnabled(LogEventLevel level) => _logger.IsEnabled(level);

    /// <summary>
    /// A null template is replaced by an empty string, so a call that passes only a level and an
    /// exception still writes an event, with an empty message.
    /// </summary>
    public void Write(LogEventLevel level, Exception? exception, string? messageTemplate = null, params object?[]? propertyValues) =>
        _logger.Write(level, exception, messageTemplate ?? string.Empty, propertyValues);

    public void Write(LogEventLevel level, string? messageTemplate = null, params object?[]? propertyValues) =>
        _logger.Write(level, messageTemplate ?? string.Empty, propertyValues);

    /// <summary>
    /// Each level-named method only fixes the level and passes its arguments unchanged to the
    /// matching Write overload.
    /// </summary>
    public void Fatal(Exception? exception, string? messageTemplate = null, params object?[]? propertyValues) =>
        Write(LogEventLevel.Fatal, exception, messageTemplate, propertyValues);

    public void Fatal(string? messageTemplate = null, params object?[]? propertyValues) =>
        Write(LogEventLevel.Fatal, messageTemplate, propertyValues);

    public void Error(Exception? exception, string? messageTemplate = null, params object?[]? propertyValues) =>
        Write(LogEventLevel.Error, exception, messageTemplate, propertyValues);

    public void Error(string? messageTemplate = null, params object?[]? propertyValues) =>
        Write(LogEventLevel.Error, messageTemplate, propertyValues);

    public void Warning(Exception? exception, string? messageTemplate = null, params object?[]? propertyValues) =>
        Write(LogEventLevel.Warning, exception, messageTemplate, propertyValues);

    public void Warning(string? messageTemplate = null, params object?[]? propertyValues) =>
        Write(LogEventLevel.Warning, messageTemplate, propertyValues);

    public void Information(Exception? exception, string? messageTemplate = null, params object?[]? propertyValues) =>
        Write(LogEventLevel.Information, exception, messageTemplate, propertyValues);

    public void Information(string? messageTemplate = null, params object?[]? propertyValues) =>
        Write(LogEventLevel.Information, messageTemplate, propertyValues);

    public void Debug(Exception? exception, string? messageTemplate = null, params object?[]? propertyValues) =>
        Write(LogEventLevel.Debug, exception, messageTemplate, propertyValues);

    public void Debug(string? messageTemplate = null, params object?[]? propertyValues) =>
        Write(LogEventLevel.Debug, messageTemplate, propertyValues);

    public void Verbose(Exception? exception, string? messageTemplate = null, params object?[]? propertyValues) =>
        Write(LogEventLevel.Verbose, exception, messageTemplate, propertyValues);

    public void Verbose(string? messageTemplate = null, params object?[]? propertyValues) =>
        Write(LogEventLevel.Verbose, messageTemplate, propertyValues);

    public void Dispose() => _logger.Dispose();
}
