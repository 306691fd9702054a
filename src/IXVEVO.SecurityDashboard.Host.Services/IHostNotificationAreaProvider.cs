/*
 * Declares no members, so any class can implement it as it is.
 */
namespace IXVEVO.SecurityDashboard.Host.Services
{
    public interface IHostNotificationAreaProvider
    {
    }
}
