using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Security.Cryptography.X509Certificates;

using Autofac;
using IXVEVO.Honeycomb.Sdk.Win10.Logging.Hosts;
using IXVEVO.Honeycomb.Sdk.Win10.Modules;
using IXVEVO.Honeycomb.Sdk.Win10.Modules.Hosts;
using IXVEVO.SecurityDashboard.ElevatedProcess.MessageHandlers;
using IXVEVO.SecurityDashboard.Host.Services;
using Microsoft.Extensions.Hosting;

namespace IXVEVO.SecurityDashboard.ElevatedProcess;

/// <summary>
/// A service which loads modules
/// </summary>
public sealed class ModuleLoadingService : BackgroundService
{
    private readonly IHostLogger _hostLogger;

    private readonly IModuleAssemblyLoader _moduleAssemblyLoader;
    private readonly IDeduplicatedModuleAssemblyLocator _moduleAssemblyLocator;
    private readonly IModuleLoader _moduleLoader;

    private readonly IModuleAssemblyLifetimeScope _moduleAssemblyLifetimeScope;

    private readonly ICompleteModuleLoader _completeModuleLoader;

    private readonly ILifetimeScope _lifetimeScope;

    /// <summary>
    /// Constructs the BackgroundService
    /// </summary>
    /// <param name="hostLogger"></param>
    public ModuleLoadingService(IHostLogger hostLogger, 
        IModuleAssemblyLoader moduleAssemblyLoader,
        IDeduplicatedModuleAssemblyLocator moduleAssemblyLocator,
        IModuleLoader moduleLoader,
        IModuleAssemblyLifetimeScope moduleAssemblyLifetimeScope,
        ICompleteModuleLoader completeModuleLoader,
        ILifetimeScope lifetimeScope)
    {
        _hostLogger = hostLogger;

        _moduleAssemblyLoader = moduleAssemblyLoader;
        _moduleAssemblyLocator = moduleAssemblyLocator;
        _moduleLoader = moduleLoader;

        _moduleAssemblyLifetimeScope = moduleAssemblyLifetimeScope;

        _completeModuleLoader = completeModuleLoader;

        _lifetimeScope = lifetimeScope;
    }

    /// <summary>
    /// See <see cref="BackgroundService.StartAsync(CancellationToken)"/> for more information.
    /// </summary>
    /// <param name="cancellationToken">See method argument.</param>
    [SuppressMessage("Style", "VSTHRD200:Use \"Async\" suffix for async methods", Justification = "Required to override method from base class")]
    public override Task StartAsync(CancellationToken cancellationToken)
    {
        _hostLogger.Information("Module Loading Service Starting");

        return base.StartAsync(cancellationToken);
    }

    /// <summary>
    /// See <see cref="BackgroundService.ExecuteAsync"/> for more information.
    /// </summary>
    /// <param name="stoppingToken">See method argument.</param>
    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        _hostLogger.Information("Module Loading Service Executing");

        // Manually load modules
        // Loading modules is CPU heavy, we don't want to block the rest of the host, hence using a background thread.
        await Task.Run(() => FindAndLoadModules(_lifetimeScope), stoppingToken);
    }

    private void FindAndLoadModules(ILifetimeScope lifetimeScope)
    {
        _hostLogger.Verbose("Finding Modules");
        var searchResults = _moduleAssemblyLocator.FindModuleAssemblyPaths();

        var verifyDigitalSignature = false;
#if RELEASE
		verifyDigitalSignature = true;
#endif
        var verifySupportedOrganizationName = false;
#if RELEASE
		verifySupportedOrganizationName = true;
#endif

        var trustedModuleAssemblyCertificates = new List<X509Certificate2>();

        _hostLogger.Verbose("Loading Module Assemblies");
        _moduleAssemblyLoader.LoadModuleAssemblies(lifetimeScope, searchResults, 
            verifyDigitalSignature, verifySupportedOrganizationName, false, 
            true, false, trustedModuleAssemblyCertificates);

        _hostLogger.Verbose("Loading Modules & Creating Module Lifetime Scopes");

        foreach (var moduleAssembly in _moduleAssemblyLoader.LoadedModuleAssemblies)
        {
            try
            {
                lifetimeScope.BeginLifetimeScope(c => 
                { 
                    List<IModuleInfo> elevatedModules = new List<IModuleInfo>();
                    foreach(var moduleInfo in moduleAssembly.ModuleInfos)
                    {
                        var interfaces = moduleInfo.ModuleType.GetInterfaces();
                        foreach(var interfaceType in interfaces)
                        {
                            var attributes = interfaceType.GetCustomAttributes(typeof(IXVEVO.SecurityDashboard.Sdk.Modules.ModuleRequiresElevationAttribute), true);
                            if (attributes.Any())
                            {
                                moduleInfo.RegisterComponents(c);
                                elevatedModules.Add(moduleInfo);
                                break;
                            }
                        }
                    }
                    c.RegisterBuildCallback(x => 
                    { 
                        _moduleAssemblyLifetimeScope.Register(moduleAssembly, x);
                        _moduleLoader.LoadModules(elevatedModules);
                    });
                });
            }
            catch (Exception e)
            {
                _hostLogger.Error(e, "An error occurred while loading the modules of a module assembly.");
            }
        }

        _completeModuleLoader.SignalModulesLoaded();
    }

    /// <summary>
    /// See <see cref="BackgroundService.StopAsync(CancellationToken)"/> for more information.
    /// </summary>
    /// <param name="cancellationToken">See method argument.</param>
    [SuppressMessage("Style", "VSTHRD200:Use \"Async\" suffix for async methods", Justification = "Required to override method from base class")]
    public override Task StopAsync(CancellationToken cancellationToken)
    {
        _hostLogger.Information("Module Loading Service Stopping");

        return base.StopAsync(cancellationToken);
    }
}
