/*
 * UEFI service contract with no members, so it offers no calls.
 */
namespace IXVEVO.SecurityDashboard.Sdk.Services.Uefi
{
    public interface IUefiService
    {
    }
}
