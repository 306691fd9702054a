using System.Management;

namespace IXVEVO.SecurityDashboard.Host.Services.Registry
{
    /// <summary>
    /// Interface for generating WMI registry watchers for given registry entries
    /// </summary>
    public interface IRegistryWatcherFactory
    {
        /// <summary>
        /// Method to generate WMI registry watchers for given registry entries
        /// </summary>
        ManagementEventWatcher CreateWatcher(string keyName, string valueName);
    }
}
