namespace IXVEVO.SecurityDashboard.Sdk.Modules;

/// <summary>Severity of an entry in the notification area.</summary>
public enum NotificationAreaSeverityType
{
    /// <summary>No particular severity; what a notification has until one is given.</summary>
    Default = 0,
    Warning,
}
