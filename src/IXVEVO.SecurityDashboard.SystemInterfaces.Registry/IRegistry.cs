using Microsoft.Win32;

namespace IXVEVO.SecurityDashboard.SystemInterfaces.Registry
{
    /// <summary>
    /// Registry access by full key name (hive included, e.g. HKEY_LOCAL_MACHINE\SOFTWARE\…).
    /// </summary>
    public interface IRegistry
    {
        void SetValue(string keyName, string valueName, object value, RegistryValueKind valueKind);

        /// <summary>
        /// Returns <paramref name="defaultValue"/> when the value does not exist.
        /// </summary>
        object? GetValue(string keyName, string valueName, object defaultValue);

        void DeleteValue(string keyName, string valueName);

        bool KeyExists(string keyName);
    }
}
