using System;
using IXVEVO.SecurityDashboard.Sdk.Services.Types.Registry;

namespace IXVEVO.SecurityDashboard.Host.Services.Registry
{
    /// <summary>
    /// Turns a <see cref="KeyPath"/> into the full key name it stands for. Reading and writing have
    /// separate rules: every known path may be read, but only the dashboard's own configuration key
    /// may be written (set or deleted) through the elevated process. A refused path throws.
    /// </summary>
    public static class KeyPathValidation
    {
        private const string LocalMachineKeyName = @"HKEY_LOCAL_MACHINE\SOFTWARE\IXVEVO\SecurityDashboard";
        private const string ConfigurationKeyName = @"HKEY_LOCAL_MACHINE\SOFTWARE\IXVEVO\SecurityDashboard\Configuration";
        private const string AgentKeyName = @"HKEY_LOCAL_MACHINE\SOFTWARE\IXVEVO\Security Update Service";
        private const string CurrentUserKeyName = @"HKEY_CURRENT_USER\SOFTWARE\IXVEVO\SecurityDashboard";

        /// <summary>
        /// The key name of a path that may be read.
        /// </summary>
        public static string ToGetString(this KeyPath keyPath)
        {
            return keyPath switch
            {
                KeyPath.LocalMachine => LocalMachineKeyName,
                KeyPath.HkeyLocalMachineHpWolfConfiguration => ConfigurationKeyName,
                KeyPath.AgentRegistryLocation => AgentKeyName,
                _ => throw new ArgumentOutOfRangeException(nameof(keyPath), keyPath, "The registry path may not be read")
            };
        }

        /// <summary>
        /// The key name of a path that may be written or have values deleted.
        /// </summary>
        public static string ToSetString(KeyPath keyPath)
        {
            return keyPath switch
            {
                KeyPath.HkeyLocalMachineHpWolfConfiguration => ConfigurationKeyName,
                _ => throw new ArgumentOutOfRangeException(nameof(keyPath), keyPath, "The registry path may not be written")
            };
        }

        /// <summary>
        /// The key name of a per-user path, which the host reads and writes with the user's rights.
        /// </summary>
        public static string ToString(UserKeyPath userKeyPath)
        {
            return userKeyPath switch
            {
                UserKeyPath.CurrentUser => CurrentUserKeyName,
                _ => throw new ArgumentOutOfRangeException(nameof(userKeyPath), userKeyPath, "Unknown user registry path")
            };
        }
    }
}
