/*
 * Contract that declares no members, so it offers no calls.
 */
namespace IXVEVO.SecurityDashboard.Sdk.Services.ModuleApi
{
    public interface IModuleApiInvoker
    {
    }
}
