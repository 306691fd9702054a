/*
 * Scheduler contract with no members, so it offers no calls.
 */
namespace IXVEVO.SecurityDashboard.Sdk.Services.TaskScheduler
{
    public interface ITaskSchedulerService
    {
    }
}
