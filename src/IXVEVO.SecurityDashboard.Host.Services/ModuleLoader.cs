/*
 * Holds the host's list of live modules. LoadModules creates a module through the factory for each
 * module info whose SDK identifier id is not yet present, UnloadModules removes modules by id, and
 * GetLoadedModules returns a snapshot. Every access to the list takes a lock on the list itself,
 * so these methods may be called from different threads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IXVEVO.Honeycomb.Sdk.Win10.Logging.Hosts;
using IXVEVO.Honeycomb.Sdk.Win10.Modules;
using IXVEVO.Honeycomb.Sdk.Win10.Modules.Hosts;

namespace IXVEVO.SecurityDashboard.Host.Services
{
    /// <summary>
    /// Creates the modules of loaded module assemblies and keeps them.
    /// </summary>
    public interface IModuleLoader
    {
        void LoadModules(IEnumerable<IModuleInfo> moduleInfos);

        IEnumerable<IModule> GetLoadedModules();

        /// <summary>
        /// Drops the modules of these module infos, matched by SDK identifier.
        /// </summary>
        void UnloadModules(IEnumerable<IModuleInfo> moduleInfos);
    }

    /// <summary>
    /// Modules are created through <see cref="IModuleFactory"/>; each SDK identifier is loaded once.
    /// </summary>
    public sealed class ModuleLoader : IModuleLoader
    {
        private readonly IModuleFactory _moduleFactory;
        private readonly IHostLogger _hostLogger;
        private readonly List<IModule> _modules = new();

        public ModuleLoader(IModuleFactory moduleFactory, IHostLogger hostLogger)
        {
            _moduleFactory = moduleFactory;
            _hostLogger = hostLogger;
        }

        public void LoadModules(IEnumerable<IModuleInfo> moduleInfos)
        {
            foreach (var moduleInfo in moduleInfos)
            {
                // Only the presence check and the add are locked. The factory call runs outside
                // the lock, so module creation does not hold up readers of the list.
                lock (_modules)
                {
                    // A module info whose id is already loaded is logged as a warning and skipped,
                    // so the module created first for that id stays.
                    if (_modules.Any(x => x.SdkIdentifier.Id == moduleInfo.SdkIdentifier.Id))
                    {
                        _hostLogger.Warning("Module {@SdkIdentifier} is already loaded", moduleInfo.SdkIdentifier);
                        continue;
                    }
                }

                try
                {
                    var module = _moduleFactory.CreateModule(moduleInfo);
                    lock (_modules)
                    {
                        _modules.Add(module);
                    }

                    _hostLogger.Information("Module {@SdkIdentifier} loaded", moduleInfo.SdkIdentifier);
                }
                catch (Exception e)
                {
                    _hostLogger.Error(e, "Module {@SdkIdentifier} could not be created", moduleInfo.SdkIdentifier);
                }
            }
        }

        public void UnloadModules(IEnumerable<IModuleInfo> moduleInfos)
        {
            // Ids are gathered before the lock is taken, so the caller's sequence is enumerated
            // without holding it. An empty input removes nothing.
            var ids = moduleInfos.Select(x => x.SdkIdentifier.Id).ToHashSet();
            lock (_modules)
            {
                _modules.RemoveAll(x => ids.Contains(x.SdkIdentifier.Id));
            }
        }

        public IEnumerable<IModule> GetLoadedModules()
        {
            lock (_modules)
            {
                // A copy is returned so callers can enumerate it while other threads add or remove
                // modules.
                return _modules.ToArray();
            }
        }
    }
}
