/*
 * Maps IRegistry onto the Windows registry. Reads and writes pass the full key name to the static
 * Registry methods. Deleting a value and checking for a key instead open the key through
 * OpenSubKey, which splits off the hive name, picks the matching base key and opens the rest as a
 * subkey.
 */
using System;
using Microsoft.Win32;
using Win32Registry = Microsoft.Win32.Registry;

namespace IXVEVO.SecurityDashboard.SystemInterfaces.Registry
{
    /// <summary>
    /// <see cref="IRegistry"/> on the Windows registry.
    /// </summary>
    public sealed class RegistryWrapper : IRegistry
    {
        public void SetValue(string keyName, string valueName, object value, RegistryValueKind valueKind)
        {
            Win32Registry.SetValue(keyName, valueName, value, valueKind);
        }

        public object? GetValue(string keyName, string valueName, object defaultValue)
        {
            // A missing key gives null, a missing value the default.
            return Win32Registry.GetValue(keyName, valueName, defaultValue) ?? defaultValue;
        }

        public void DeleteValue(string keyName, string valueName)
        {
            // A missing key gives null, so nothing is deleted. The single-argument
            // RegistryKey.DeleteValue throws when the key exists but the value does not.
            using var key = OpenSubKey(keyName, writable: true);
            key?.DeleteValue(valueName);
        }

        public bool KeyExists(string keyName)
        {
            using var key = OpenSubKey(keyName, writable: false);
            return key is not null;
        }

        private static RegistryKey? OpenSubKey(string keyName, bool writable)
        {
            // For example, "HKEY_CURRENT_USER\Software\X" has its separator at index 17, which
            // gives hive "HKEY_CURRENT_USER" and subkey "Software\X".
            var separator = keyName.IndexOf('\\');
            var hiveName = separator < 0 ? keyName : keyName[..separator];
            // The hive name is matched case-insensitively. A short form such as "HKLM" is not in
            // the list and throws.
            var hive = hiveName.ToUpperInvariant() switch
            {
                "HKEY_LOCAL_MACHINE" => Win32Registry.LocalMachine,
                "HKEY_CURRENT_USER" => Win32Registry.CurrentUser,
                "HKEY_USERS" => Win32Registry.Users,
                "HKEY_CLASSES_ROOT" => Win32Registry.ClassesRoot,
                "HKEY_CURRENT_CONFIG" => Win32Registry.CurrentConfig,
                _ => throw new ArgumentException($"Unknown registry hive in {keyName}", nameof(keyName))
            };

            // A bare hive name returns the base key itself. A subkey that does not exist gives
            // null.
            return separator < 0 ? hive : hive.OpenSubKey(keyName[(separator + 1)..], writable);
        }
    }
}
