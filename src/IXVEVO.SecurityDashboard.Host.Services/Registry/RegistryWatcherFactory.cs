/*
 * Builds a WMI watcher for changes to one registry value by splitting the key name into hive and
 * key path for a WQL query in root\default. The watcher is returned unstarted.
 */
using System.Management;

namespace IXVEVO.SecurityDashboard.Host.Services.Registry
{
    /// <summary>
    /// Watches one registry value through WMI's RegistryValueChangeEvent.
    /// </summary>
    public sealed class RegistryWatcherFactory : IRegistryWatcherFactory
    {
        public ManagementEventWatcher CreateWatcher(string keyName, string valueName)
        {
            var separator = keyName.IndexOf('\\');
            var hive = keyName[..separator];
            // WQL treats a backslash as an escape, so each one is doubled.
            // HKEY_LOCAL_MACHINE\SOFTWARE\A gives hive HKEY_LOCAL_MACHINE and path SOFTWARE\\A.
            var keyPath = keyName[(separator + 1)..].Replace(@"\", @"\\");
            var query = new WqlEventQuery(
                $"SELECT * FROM RegistryValueChangeEvent WHERE Hive = '{hive}' AND KeyPath = '{keyPath}' AND ValueName = '{valueName}'");

            return new ManagementEventWatcher(new ManagementScope(@"root\default"), query);
        }
    }
}
