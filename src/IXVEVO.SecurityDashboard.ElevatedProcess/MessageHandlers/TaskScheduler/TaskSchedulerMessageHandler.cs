namespace IXVEVO.SecurityDashboard.ElevatedProcess.MessageHandlers.TaskScheduler;

/// <summary>
/// Serves the task-scheduler pipe. No request type exists for it, so any message that arrives
/// ends the receive loop with an error.
/// </summary>
public sealed class TaskSchedulerMessageHandler : ITaskSchedulerMessageHandler
{
    private readonly ITaskScheduler _taskScheduler;

    public TaskSchedulerMessageHandler(ITaskScheduler taskScheduler)
    {
        _taskScheduler = taskScheduler;
    }
}
