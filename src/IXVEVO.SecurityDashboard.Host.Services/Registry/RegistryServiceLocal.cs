/*
 * Passes registry reads and writes straight to the injected IRegistry, with no key validation or
 * mapping in between. The caller must therefore supply the full key name including its hive, and
 * each call runs with the host process's own rights.
 */
using IXVEVO.SecurityDashboard.Sdk.Services.Registry;
using IXVEVO.SecurityDashboard.SystemInterfaces.Registry;
using Microsoft.Win32;

namespace IXVEVO.SecurityDashboard.Host.Services.Registry
{
    /// <summary>
    /// Registry access from the host process itself, with the user's rights.
    /// </summary>
    public sealed class RegistryServiceLocal : IRegistryServiceLocal
    {
        private readonly IRegistry _registry;

        public RegistryServiceLocal(IRegistry registry)
        {
            _registry = registry;
        }

        public object? GetValue(string keyName, string valueName, object defaultValue) => _registry.GetValue(keyName, valueName, defaultValue);

        public void SetValue(string keyName, string valueName, object value, RegistryValueKind valueKind) => _registry.SetValue(keyName, valueName, value, valueKind);
    }
}
