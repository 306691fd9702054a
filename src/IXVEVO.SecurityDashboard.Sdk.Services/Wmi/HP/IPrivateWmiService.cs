/*
 * WMI contract with no members, so it offers no calls.
 */
namespace IXVEVO.SecurityDashboard.Sdk.Services.Wmi.HP
{
    public interface IPrivateWmiService
    {
    }
}
