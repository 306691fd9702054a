/*
 * Declares PrivateWmiService, the sealed IPrivateWmiService implementation, with no own members.
 */
using IXVEVO.SecurityDashboard.Sdk.Services.Wmi.HP;

namespace IXVEVO.SecurityDashboard.Host.Services.Wmi.HP
{
    public sealed class PrivateWmiService : IPrivateWmiService
    {
    }
}
