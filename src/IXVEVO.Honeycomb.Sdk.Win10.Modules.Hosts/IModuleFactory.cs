using System.Collections.Generic;

using IXVEVO.Honeycomb.Sdk.Win10.Modules;

namespace IXVEVO.Honeycomb.Sdk.Win10.Modules.Hosts
{
    /// <summary>
    /// Interface for a factory that creates modules.
    /// </summary>
    public interface IModuleFactory
    {
        /// <summary>
        /// Gets a collection of module info objects.
        /// </summary>
        IReadOnlyCollection<IModuleInfo> ModuleInfos { get; }

        /// <summary>
        /// Creates an <see cref="IModule"/> instance from the provided <see cref="IModuleInfo"/>.
        /// </summary>
        /// <param name="moduleInfo">The <see cref="IModuleInfo"/> instance describing the module to create.</param>
        /// <returns>Returns an <see cref="IModule"/> instance for the provided <see cref="IModuleInfo"/>.</returns>
        IModule CreateModule(IModuleInfo moduleInfo);
    }
}
