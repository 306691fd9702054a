/*
 * Removes the modules of one module assembly from the module loader, records the assembly with the
 * host assembly loader as unloaded, and then logs and publishes an Unloaded state change for each
 * of its module infos. The modules leave the loaded list before any message goes out, so a screen
 * reacting to a message no longer finds that module among the loaded modules.
 */
using IXVEVO.Honeycomb.Sdk.Win10.Logging.Hosts;
using IXVEVO.Honeycomb.Sdk.Win10.Messaging.InProcess;
using IXVEVO.Honeycomb.Sdk.Win10.Modules;
using IXVEVO.SecurityDashboard.Host.Services.Messages;
using IXVEVO.SecurityDashboard.Sdk.Modules;

namespace IXVEVO.SecurityDashboard.Host.Services
{
    /// <summary>
    /// Drops the modules of a failed module assembly from the loaded modules, records the assembly
    /// as unloaded and tells the screens that each module was unloaded.
    /// </summary>
    public sealed class ModuleCleanup : IModuleCleanup
    {
        private readonly IModuleLoader _moduleLoader;
        private readonly IMessageQueue _messageQueue;
        private readonly IHostLogger _hostLogger;
        private readonly HostModuleAssemblyLoader _moduleAssemblyLoader;

        public ModuleCleanup(IModuleLoader moduleLoader, IMessageQueue messageQueue, IHostLogger hostLogger, HostModuleAssemblyLoader moduleAssemblyLoader)
        {
            _moduleLoader = moduleLoader;
            _messageQueue = messageQueue;
            _hostLogger = hostLogger;
            _moduleAssemblyLoader = moduleAssemblyLoader;
        }

        public void RemoveLoadedModules(IModuleAssembly moduleAssembly)
        {
            // Modules are matched by SDK identifier id, so a module info whose module was never
            // created removes nothing here but still gets its log line and message below.
            _moduleLoader.UnloadModules(moduleAssembly.ModuleInfos);
            _moduleAssemblyLoader.AddUnloadedAssembly(moduleAssembly);

            foreach (IModuleInfo moduleInfo in moduleAssembly.ModuleInfos)
            {
                _hostLogger.Information("Module {@SdkIdentifier} unloaded", moduleInfo.SdkIdentifier);
                _messageQueue.Publish(new ModuleStateChangeMessage(moduleInfo.SdkIdentifier, ModuleState.Unloaded));
            }
        }
    }
}
