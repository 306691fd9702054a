namespace IXVEVO.SecurityDashboard.Host.Services;

/// <summary>
/// The kind of build. Production is another name for Release.
/// </summary>
public enum BuildType
{
    Release,
    Production = Release,
    All,
}
