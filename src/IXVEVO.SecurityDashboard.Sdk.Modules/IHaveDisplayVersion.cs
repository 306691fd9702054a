/*
 * Exposes one display version text for the implementing type to supply.
 */
namespace IXVEVO.SecurityDashboard.Sdk.Modules;

public interface IHaveDisplayVersion
{
    string DisplayVersion { get; }
}
