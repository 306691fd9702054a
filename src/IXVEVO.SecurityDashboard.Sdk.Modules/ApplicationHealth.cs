namespace IXVEVO.SecurityDashboard.Sdk.Modules;

/// <summary>
/// Health of a module or of the whole application. The tray reads Unknown/Healthy, the status
/// cards read Default/Normal; names of the same meaning share a value.
/// </summary>
public enum ApplicationHealth
{
    Unknown = 0,
    Default = Unknown,
    Healthy = 1,
    Normal = Healthy,
    Warning = 2,
    Error = 3,
}
