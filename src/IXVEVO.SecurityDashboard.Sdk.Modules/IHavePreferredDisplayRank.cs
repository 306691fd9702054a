namespace IXVEVO.SecurityDashboard.Sdk.Modules;

public interface IHavePreferredDisplayRank
{
    /// <summary>Lower ranks are shown first.</summary>
    uint PreferredDisplayRank { get; }
}
