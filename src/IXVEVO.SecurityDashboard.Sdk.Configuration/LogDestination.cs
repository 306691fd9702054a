namespace IXVEVO.SecurityDashboard.Sdk.Configuration;

/// <summary>
/// Where logs are written. ProgramData and LogFile, the settings' defaults, are other names for
/// File: the log file under the logs directory.
/// </summary>
public enum LogDestination
{
    File,
    ProgramData = File,
    LogFile = File,
    Stdout,
}
