namespace IXVEVO.SecurityDashboard.Sdk.Modules;

/// <summary>
/// A module component that the host starts once every module assembly is loaded and the module
/// order is known. Modules register it in their own lifetime scope.
/// </summary>
public interface IStartWhenHostReady
{
    void Start();
}
