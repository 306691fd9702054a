namespace IXVEVO.SecurityDashboard.Sdk.Configuration;

/// <summary>
/// The format of a log file. Text, the settings' default, is another name for Plain.
/// </summary>
public enum LogFormat
{
    Plain,
    Text = Plain,
    Compact,
}
