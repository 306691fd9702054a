namespace IXVEVO.SecurityDashboard.ElevatedProcess.MessageHandlers.TaskScheduler;

/// <summary>
/// Handles the requests of the task-scheduler pipe.
/// </summary>
public interface ITaskSchedulerMessageHandler : IMessageHandler
{
}
