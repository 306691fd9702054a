/*
 * Exposes one about text for the implementing type to supply.
 */
namespace IXVEVO.SecurityDashboard.Sdk.Modules;

public interface IHaveAboutText
{
    string AboutText { get; }
}
