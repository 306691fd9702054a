/*
 * Declares a sealed host-side type that implements IProcessMessagingClient and has no members of
 * its own.
 */
namespace IXVEVO.SecurityDashboard.Host.Services
{
    public sealed class SignedProcessMessagingClient : IProcessMessagingClient
    {
    }
}
