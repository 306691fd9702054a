/*
 * Implements IBlackjackService with no members of its own.
 */
using IXVEVO.SecurityDashboard.Sdk.Services.Blackjack;

namespace IXVEVO.SecurityDashboard.Host.Services.Blackjack
{
    public sealed class BlackjackService : IBlackjackService
    {
    }
}
