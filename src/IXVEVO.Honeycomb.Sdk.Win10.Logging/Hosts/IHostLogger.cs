namespace IXVEVO.Honeycomb.Sdk.Win10.Logging.Hosts;

/// <summary>
/// The logger of a host program; the host registers one instance as both this and ILogger.
/// </summary>
public interface IHostLogger : ILogger
{
}
