/*
 * Declares TaskSchedulerService, the host's sealed ITaskSchedulerService implementation, which has
 * no members of its own.
 */
using IXVEVO.SecurityDashboard.Sdk.Services.TaskScheduler;

namespace IXVEVO.SecurityDashboard.Host.Services.TaskScheduler
{
    public sealed class TaskSchedulerService : ITaskSchedulerService
    {
    }
}
