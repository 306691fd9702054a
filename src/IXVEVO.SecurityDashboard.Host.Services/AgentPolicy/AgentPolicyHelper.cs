using Microsoft.Win32;
using System;

namespace IXVEVO.SecurityDashboard.Host.Services.AgentPolicy
{
    /// <summary>
    /// Helper class to read Agent process behavor
    /// </summary>
    public static class AgentPolicyHelper
    {
        private const string AgentPolicyPath = @"SOFTWARE\IXVEVO\Security Update Service\Policies";

        private static bool HasPolicyValue(string name, string value)
        {
            try
            {
                using RegistryKey? hKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(AgentPolicyPath);

                // The value must be a string. A DWORD or other type reads as null, so it never
                // matches.
                string? registryValue = hKey?.GetValue(name) as string;

                // A missing key or value gives null and counts as not set.
                return registryValue == value;
            }
            catch (Exception)
            {
                // Intentionally left empty.
            }

            // Any registry error also counts as not set, so callers fall back to showing the item.
            return false;
        }

        /// <summary>
        /// Evaluates whether console window should be visible
        /// </summary>
        /// <returns>True if not set in the policy, false if set</returns>
        public static bool ShouldShowConsoleWindow()
        {
            // Only the exact string "0" hides the window. Any other value shows it.
            return !HasPolicyValue("vSentry.AllowConsole", "0");
        }

        /// <summary>
        /// Evaluates whether Tray Icon should be hidden
        /// </summary>
        /// <returns>True if not set in the policy, false if set</returns>
        public static bool ShouldShowTrayIcon()
        {
            return !HasPolicyValue("UserInteraction.ShowTrayIcon", "0");
        }

        /// <summary>
        /// Evaluates whether LAVA alerts should be shown
        /// </summary>
        /// <returns>True if not set in the policy, false if set</returns>
        public static bool ShouldShowAlerts()
        {
            return !HasPolicyValue("UserInteraction.ShowLAVA", "0");
        }
    }
}
