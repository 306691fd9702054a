/*
 * Service contract with no members; it exposes no operations.
 */
namespace IXVEVO.SecurityDashboard.Sdk.Services.Blackjack
{
    public interface IBlackjackService
    {
    }
}
