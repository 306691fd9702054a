/*
 * Declares TpmService, the host's sealed ITpmService implementation, with no own members.
 */
using IXVEVO.SecurityDashboard.Sdk.Services.Tpm;

namespace IXVEVO.SecurityDashboard.Host.Services.Tpm
{
    public sealed class TpmService : ITpmService
    {
    }
}
