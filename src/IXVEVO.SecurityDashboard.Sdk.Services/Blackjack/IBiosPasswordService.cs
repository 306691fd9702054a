/*
 * Service contract that declares no members, so it offers no calls.
 */
namespace IXVEVO.SecurityDashboard.Sdk.Services.Blackjack
{
    public interface IBiosPasswordService
    {
    }
}
