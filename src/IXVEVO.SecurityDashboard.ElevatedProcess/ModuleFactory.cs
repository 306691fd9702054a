using Autofac;
using IXVEVO.Honeycomb.Sdk.Win10.Logging.Hosts;
using IXVEVO.Honeycomb.Sdk.Win10.Modules;
using IXVEVO.Honeycomb.Sdk.Win10.Modules.Hosts;

using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace IXVEVO.SecurityDashboard.ElevatedProcess;

/// <summary>
/// This implementation of the IModuleFactory interface is necessary to enable the client side message
/// handlers to create instances of their respective IMessage implementors which they are waiting
/// to receive on their respective named pipes.  The core ModuleFactory in SDK code would require that
/// all of our interfaces and classes be registered the module per the intent of normal modules that
/// we designed.  In this core ModuleFactory, we requre our message handlers to be registered only
/// in the module defined by us which serves as a reference implementation for third parties.
/// </summary>
public sealed class ModuleFactory : IXVEVO.Honeycomb.Sdk.Win10.Modules.Hosts.ModuleFactory, IModuleAssemblyLifetimeScope
{
    private readonly IHostLogger _hostLogger;
    private readonly IModuleAssemblyLoader _moduleAssemblyLoader;
    /// <summary>
    /// One scope per module assembly, filled through Register. Because Dictionary.Add rejects
    /// duplicate keys, registering the same assembly a second time throws ArgumentException. The
    /// dictionary has no locking, so Register and lookups must not run at the same time from
    /// different threads.
    /// </summary>
    private readonly IDictionary<IModuleAssembly, ILifetimeScope> _lifetimeScopesByModuleAssembly = new Dictionary<IModuleAssembly, ILifetimeScope>();

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="moduleAssemblyLoader"></param>
    /// <param name="hostLogger"></param>
    public ModuleFactory(IModuleAssemblyLoader moduleAssemblyLoader, IHostLogger hostLogger) : base(moduleAssemblyLoader, hostLogger)
    {
        _hostLogger = hostLogger;
        _moduleAssemblyLoader = moduleAssemblyLoader;
    }

    /// <summary>
    /// Called once an assembly's child lifetime scope has been built. A module is only resolvable
    /// through this factory after that point.
    /// </summary>
    public void Register(IModuleAssembly moduleAssembly, ILifetimeScope lifetimeScope)
    {
        _lifetimeScopesByModuleAssembly.Add(moduleAssembly, lifetimeScope);
    }

    protected override bool TryGetLifetimeScopeForModuleInfo(IModuleInfo moduleInfo, [NotNullWhen(true)] out ILifetimeScope? lifetimeScope)
    {
        lifetimeScope = null;

        // SingleOrDefault returns null when no loaded assembly holds this module info. It throws
        // InvalidOperationException when two or more assemblies claim it.
        IModuleAssembly? moduleAssembly = _moduleAssemblyLoader.LoadedModuleAssemblies.SingleOrDefault(y => y.ModuleInfos.Contains(moduleInfo));
        if (moduleAssembly is null)
        {
            _hostLogger.Warning("Unable to find Module Assembly for Module: {module}", moduleInfo.SdkIdentifier);
            return false;
        }

        // A loaded assembly can still have no entry here if its scope was never registered. In
        // that case TryGetValue leaves lifetimeScope null.
        if (!_lifetimeScopesByModuleAssembly.TryGetValue(moduleAssembly, out lifetimeScope))
        {
            _hostLogger.Warning("Unable to find Module Lifetime for Module: {module}", moduleInfo.SdkIdentifier);
        }
        // This is false both after a missed lookup and when a null scope was stored.
        return lifetimeScope is not null;
    }
}
