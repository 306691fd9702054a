using Microsoft.Win32;

namespace IXVEVO.SecurityDashboard.Sdk.Services.Registry
{
    /// <summary>
    /// Registry values read and written by the host itself, with the user's rights.
    /// </summary>
    public interface IRegistryServiceLocal
    {
        object? GetValue(string keyName, string valueName, object defaultValue);

        void SetValue(string keyName, string valueName, object value, RegistryValueKind valueKind);
    }
}
