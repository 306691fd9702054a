/*
 * Lets a module report its ModuleState to the host under its identifier.
 */
using IXVEVO.Honeycomb.Sdk.Win10.Identifiers;
using IXVEVO.SecurityDashboard.Sdk.Modules;

namespace IXVEVO.SecurityDashboard.Sdk.Services
{
    public interface IModuleUpdateState
    {
        void UpdateState(SdkIdentifier sdkIdentifier, ModuleState moduleState);
    }
}
