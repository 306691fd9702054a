using IXVEVO.Honeycomb.Sdk.Win10.Modules;

namespace IXVEVO.SecurityDashboard.Host.Services
{
    public interface IModuleCleanup
    {
        /// <summary>
        /// Takes back the modules of an assembly that could not be loaded or started.
        /// </summary>
        void RemoveLoadedModules(IModuleAssembly moduleAssembly);
    }
}
