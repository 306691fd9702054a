using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics.CodeAnalysis;
using Autofac;
using IXVEVO.Honeycomb.Sdk.Win10.Common;
using IXVEVO.Honeycomb.Sdk.Win10.Logging.Hosts;

namespace IXVEVO.Honeycomb.Sdk.Win10.Modules.Hosts;

/// <summary>
/// Base <see cref="IModuleFactory"/> implementation.
/// </summary>
public abstract class ModuleFactory : IModuleFactory
{
    private readonly IHostLogger _hostLogger;
    private readonly IModuleAssemblyLoader _moduleAssemblyLoader;

    /// <summary>
    /// Initializes a new instance of the <see cref="ModuleFactory"/> class.
    /// </summary>
    /// <param name="moduleAssemblyLoader">
    /// <see cref="IModuleAssemblyLoader"/> instance.
    /// </param>
    /// <param name="hostLogger">
    /// <see cref="IHostLogger"/> instance.
    /// </param>
    protected ModuleFactory(IModuleAssemblyLoader moduleAssemblyLoader, IHostLogger hostLogger)
    {
        _hostLogger = hostLogger;
        _moduleAssemblyLoader = moduleAssemblyLoader;
    }

    /// <summary>
    /// <see cref="IModuleInfo"/> implementations that identify modules that can be created.
    /// </summary>
    public IReadOnlyCollection<IModuleInfo> ModuleInfos => _moduleAssemblyLoader.LoadedModuleInfos.ToImmutableArray();

    /// <summary>
    /// Attempts to get the <see cref="ILifetimeScope"/> where the <see cref="IModule"/> implementation is registered.
    /// </summary>
    /// <param name="moduleInfo">
    /// <see cref="IModuleInfo"/> instance.
    /// </param>
    /// <param name="lifetimeScope">
    /// <see cref="ILifetimeScope"/> instance.
    /// </param>
    /// <returns>
    /// True if the <see cref="ILifetimeScope"/> is found, false otherwise.
    /// </returns>
    protected abstract Boolean TryGetLifetimeScopeForModuleInfo(IModuleInfo moduleInfo, [NotNullWhen(true)] out ILifetimeScope? lifetimeScope);

    /// <inheritdoc />
    public IModule CreateModule(IModuleInfo moduleInfo)
    {
        // FullName can be null for some types, so "unknown" keeps the log and message readable.
        String attemptedToCreateModuleTypeName = moduleInfo.ModuleType.FullName ?? "unknown";

        // The lookup is left to the derived class, because it decides which scope registered each
        // module type.
        if (!TryGetLifetimeScopeForModuleInfo(moduleInfo, out ILifetimeScope? lifetimeScope))
        {
            _hostLogger.Error("Module of type {ModuleType} not registered", attemptedToCreateModuleTypeName);
            ExceptionHelper.ThrowInvalidOperationException($"Module of type {attemptedToCreateModuleTypeName} not registered.");
        }

        _hostLogger.Debug("Creating module {@SdkIdentifier}", moduleInfo.SdkIdentifier);

        try
        {
            // A resolved object that is not an IModule is turned into an exception, so callers
            // never get null.
            IModule? module = lifetimeScope.Resolve(moduleInfo.ModuleType) as IModule;

            if (module is null)
            {
                ExceptionHelper.ThrowInvalidOperationException($"Module type {moduleInfo.ModuleType.FullName} does not implement {typeof(IModule).FullName}.");
            }

            return module;
        }
        catch (Exception exception)
        {
            _hostLogger.Error(exception, "Failed to create module {@SdkIdentifier}", moduleInfo.SdkIdentifier);
            // The failure is logged and rethrown unchanged, so callers still see the original
            // exception.
            throw;
        }
    }
}
