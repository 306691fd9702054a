namespace IXVEVO.SecurityDashboard.Utilities.ProcessManagement
{
    /// <summary>
    /// Starts the process that serves the host's system-interface requests.
    /// </summary>
    public interface IProcessManager
    {
        void Start();
    }
}
