namespace IXVEVO.SecurityDashboard.Sdk.UI;

/// <summary>
/// Marks a settings page view model that needs the elevated helper: while the helper is not
/// connected, the host's settings page shows the elevation prompt in its place.
/// </summary>
[AttributeUsage(AttributeTargets.Class, Inherited = true)]
public sealed class SettingsRequireElevationAttribute : Attribute
{
}
