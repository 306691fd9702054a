/*
 * Exposes the logging settings: whether logging is on, the minimum level, the destination and the
 * format.
 */
using Serilog.Events;

namespace IXVEVO.SecurityDashboard.Sdk.Configuration;

public interface ILoggerSettings
{
    bool LoggingEnabled { get; }
    LogEventLevel MinimumLogLevel { get; }
    LogDestination LogDestination { get; }
    LogFormat LogFormat { get; }
}
