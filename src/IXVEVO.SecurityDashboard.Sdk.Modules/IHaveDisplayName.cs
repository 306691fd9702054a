/*
 * Exposes one display name for the implementing type to supply.
 */
namespace IXVEVO.SecurityDashboard.Sdk.Modules;

public interface IHaveDisplayName
{
    string DisplayName { get; }
}
