namespace IXVEVO.SecurityDashboard.ElevatedProcess.MessageHandlers.TaskScheduler;

/// <summary>
/// The Windows Task Scheduler as the task-scheduler pipe holds it; no caller asks it anything yet.
/// </summary>
public interface ITaskScheduler
{
}

public sealed class TaskScheduler : ITaskScheduler
{
}
