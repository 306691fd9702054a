/*
 * Task scheduler family's HostServiceException type; message, error code and inner exception pass
 * through unchanged.
 */
namespace IXVEVO.SecurityDashboard.Sdk.Services.TaskScheduler;

public class TaskSchedulerServiceException : HostServiceException
{
    public TaskSchedulerServiceException(string message, uint errorCode, Exception? innerException = null)
        : base(message, errorCode, innerException)
    {
    }
}
