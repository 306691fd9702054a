using IXVEVO.Honeycomb.Sdk.Win10.Identifiers;
using IXVEVO.SecurityDashboard.Sdk.Modules;

namespace IXVEVO.SecurityDashboard.Host.Services
{
    public interface IModuleHealthController
    {
        /// <summary>
        /// The health of every loaded module that reports one.
        /// </summary>
        IReadOnlyDictionary<SdkIdentifier, ApplicationHealth> GetModulesHealth();
    }
}
