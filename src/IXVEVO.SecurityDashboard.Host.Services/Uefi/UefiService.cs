/*
 * Declares UefiService, the host's sealed IUefiService implementation, with no own members.
 */
using IXVEVO.SecurityDashboard.Sdk.Services.Uefi;

namespace IXVEVO.SecurityDashboard.Host.Services.Uefi
{
    public sealed class UefiService : IUefiService
    {
    }
}
