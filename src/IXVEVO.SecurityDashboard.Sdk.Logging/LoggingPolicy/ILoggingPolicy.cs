using Serilog;

namespace IXVEVO.SecurityDashboard.Sdk.Logging.LoggingPolicy;

/// <summary>
/// Adds one sink, with its level and format, to a logger configuration.
/// </summary>
public interface ILoggingPolicy
{
    void Configure(LoggerConfiguration loggerConfiguration);
}
