/*
 * Starts the elevated host process. A named mutex keyed on the SDK identifier's GUID lets only one
 * instance run. The current directory is then dropped from the DLL search order, and a generic
 * host with an Autofac container is built and run until shutdown. CreateHostBuilder registers
 * configuration, logging, system-interface wrappers, message handlers and module-loading types as
 * singletons, and adds the named-pipe and module-loading hosted services. The result of the DLL
 * search change is passed into the builder, so a failure can be logged once the container, and
 * with it the logger, exists.
 */
using System.Runtime.InteropServices;
using Autofac;
using Autofac.Extensions.DependencyInjection;
using IXVEVO.Honeycomb.Sdk.Win10.Configuration;
using IXVEVO.Honeycomb.Sdk.Win10.Directories;
using IXVEVO.Honeycomb.Sdk.Win10.Identifiers;
using IXVEVO.Honeycomb.Sdk.Win10.Logging;
using IXVEVO.Honeycomb.Sdk.Win10.Logging.Hosts;
using IXVEVO.Honeycomb.Sdk.Win10.Messaging.InProcess;
using IXVEVO.Honeycomb.Sdk.Win10.Messaging.OutOfProcess;
using IXVEVO.Honeycomb.Sdk.Win10.Modules.Hosts;
using IXVEVO.Honeycomb.Sdk.Win10.Services;
using IXVEVO.SecurityDashboard.ElevatedProcess.Configuration;
using IXVEVO.SecurityDashboard.ElevatedProcess.MessageHandlers;
using IXVEVO.SecurityDashboard.ElevatedProcess.MessageHandlers.LogCollection;
using IXVEVO.SecurityDashboard.ElevatedProcess.MessageHandlers.ModuleApi;
using IXVEVO.SecurityDashboard.ElevatedProcess.MessageHandlers.Registry;
using IXVEVO.SecurityDashboard.ElevatedProcess.MessageHandlers.TaskScheduler;
using IXVEVO.SecurityDashboard.ElevatedProcess.MessageHandlers.Tpm;
using IXVEVO.SecurityDashboard.ElevatedProcess.MessageHandlers.Uefi;
using IXVEVO.SecurityDashboard.ElevatedProcess.MessageHandlers.Wmi;
using IXVEVO.SecurityDashboard.ElevatedProcess.MessageHandlers.Wmi.HP;
using IXVEVO.SecurityDashboard.Host.Messaging.LoggingPolicy;
using IXVEVO.SecurityDashboard.Host.Services;
using IXVEVO.SecurityDashboard.Sdk.Logging;
using IXVEVO.SecurityDashboard.Sdk.Logging.LoggingPolicy;
using IXVEVO.SecurityDashboard.Sdk.Modules;
using IXVEVO.SecurityDashboard.SystemInterfaces.Registry;
using IXVEVO.SecurityDashboard.SystemInterfaces.Tpm;
using IXVEVO.SecurityDashboard.SystemInterfaces.Uefi;
using IXVEVO.SecurityDashboard.SystemInterfaces.Wmi.HP;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using ILoggerSettings = IXVEVO.SecurityDashboard.Sdk.Configuration.ILoggerSettings;

namespace IXVEVO.SecurityDashboard.ElevatedProcess;

internal static class Program
{
    /// <summary>
    /// Fixed identity of this process. Its GUID names the single-instance mutex and, through
    /// HostSettings, selects which configuration is loaded.
    /// </summary>
    public static readonly SdkIdentifier SdkIdentifier = new(
        Guid.Parse("DE551C3E-147E-496F-B9EA-3B55F3C77C4E"),
        SdkSystem.ClientSecurityManager,
        Resources.Strings.SdkIdentifierDescription
    );

    /// <summary>
    /// SetLastError lets Marshal.GetLastWin32Error read the failure code of this call.
    /// </summary>
    [DllImport("Kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
    private static extern bool SetDllDirectory(string? lpPathName);

    public static async Task Main()
    {
        // Created without initial ownership; ownership is only taken by the zero-timeout WaitOne
        // below.
        var singleInstanceMutex = new Mutex(false, SdkIdentifier.Id.ToString());
        // A zero timeout means no waiting. If another instance holds the mutex, WaitOne returns
        // false at once and the process exits with -1 before anything is built.
        if (!singleInstanceMutex.WaitOne(0, false))
        {
            Environment.Exit(-1);
        }

        // An empty string removes the current directory from the default DLL search order. The
        // call returns false if this fails.
        var removeCurrentDirFromDllSearchOrderResult = SetDllDirectory(string.Empty);
        // Read at once, before any other native call replaces it.
        var dllSearchOrderError = Marshal.GetLastWin32Error();
        // A failure here does not stop startup; it only becomes a warning after the container is
        // built.
        var host = CreateHostBuilder(removeCurrentDirFromDllSearchOrderResult, dllSearchOrderError).Build();

        await host.RunAsync();
        // Keeps the mutex reachable until RunAsync completes, so the garbage collector cannot
        // finalize it and close its handle while the host is still running.
        GC.KeepAlive(singleInstanceMutex);
    }

    /// <summary>
    /// The host as Main runs it; tests build the same container from here.
    /// </summary>
    internal static IHostBuilder CreateHostBuilder(bool removeCurrentDirFromDllSearchOrderResult, int dllSearchOrderError = 0)
    {
        // Autofac replaces the default service provider, so the ConfigureContainer callback
        // receives an Autofac ContainerBuilder. The generic host starts hosted services in the
        // order they are added, so NamedPipeService starts before ModuleLoadingService.
        // UseConsoleLifetime lets Ctrl+C or a termination signal stop the host, which ends
        // RunAsync in Main.
        return new HostBuilder()
            .UseServiceProviderFactory(new AutofacServiceProviderFactory())
            .ConfigureContainer<ContainerBuilder>(
                containerBuilder =>
                {
                    // Shared SDK component sets, registered before the host-specific types that
                    // follow.
                    containerBuilder
                        .RegisterConfigurationComponents()
                        .RegisterDirectoriesComponents()
                        .RegisterServiceComponents()
                        .RegisterModuleManagementComponents()
                        .RegisterHostServiceComponents()
                        .RegisterMessagingComponents();

                    // Autofac registration delegates are synchronous, so the asynchronous load is
                    // blocked on. As a single instance it runs once, on first resolve, and that
                    // one HostSettings object serves all three settings interfaces.
                    containerBuilder
                        .Register(
                            a => HostSettings.LoadAsync(
                                a.Resolve<ISdkConfigurationManager>(),
                                a.Resolve<ISdkDirectoryResolver>()
                            ).GetAwaiter().GetResult()
                        )
                        .As<ILoggerSettings>()
                        .As<IPreprocessorSettings>()
                        .As<IHostSettings>()
                        .SingleInstance();

                    // The combined destructuring policies are built once and shared by every
                    // consumer.
                    containerBuilder
                        .Register(
                            _ => CustomDestructuringPolicies.Create()
                                .With<MessageDestructuringPolicy>()
                                .With<TypeDestructuringPolicy>()
                        )
                        .As<ICustomDestructuringPolicies>()
                        .SingleInstance();

                    // HostLogger.Create is passed as the registration delegate; IHostLogger and
                    // ILogger both resolve to the same logger instance.
                    containerBuilder
                        .Register(HostLogger.Create)
                        .As<IHostLogger>()
                        .As<ILogger>()
                        .SingleInstance();

                    // From here on, each wrapper over a system interface, and then each message
                    // handler, is registered the same way: one type, one interface, one shared
                    // instance.
                    containerBuilder
                        .RegisterType<RegistryWrapper>()
                        .As<IRegistry>()
                        .SingleInstance();

                    containerBuilder
                        .RegisterType<UefiManager>()
                        .As<IUefiManager>()
                        .SingleInstance();

                    containerBuilder
                        .RegisterType<FeatureByteReader>()
                        .As<IFeatureByteReader>()
                        .SingleInstance();

                    containerBuilder
                        .RegisterType<PublicWmiExecutor>()
                        .As<IPublicWmiExecutor>()
                        .SingleInstance();

                    containerBuilder
                        .RegisterType<PrivateWmiExecutor>()
                        .As<IWmiExecutor>()
                        .SingleInstance();

                    containerBuilder
                        .RegisterType<IXVEVO.SecurityDashboard.SystemInterfaces.Tpm.Tpm>()
                        .As<ITpm>()
                        .SingleInstance();

                    containerBuilder
                        .RegisterType<MessageHandlers.TaskScheduler.TaskScheduler>()
                        .As<ITaskScheduler>()
                        .SingleInstance();

                    containerBuilder
                        .RegisterType<RegistryMessageHandler>()
                        .As<IRegistryMessageHandler>()
                        .SingleInstance();

                    containerBuilder
                        .RegisterType<UefiMessageHandler>()
                        .As<IUefiMessageHandler>()
                        .SingleInstance();

                    containerBuilder
                        .RegisterType<PrivateWmiMessageHandler>()
                        .As<IPrivateWmiMessageHandler>()
                        .SingleInstance();

                    containerBuilder
                        .RegisterType<PublicWmiMessageHandler>()
                        .As<IPublicWmiMessageHandler>()
                        .SingleInstance();

                    containerBuilder
                        .RegisterType<TpmMessageHandler>()
                        .As<ITpmMessageHandler>()
                        .SingleInstance();

                    containerBuilder
                        .RegisterType<TaskSchedulerMessageHandler>()
                        .As<ITaskSchedulerMessageHandler>()
                        .SingleInstance();

                    containerBuilder
                        .RegisterType<ModuleApiMessageHandler>()
                        .As<IModuleApiMessageHandler>()
                        .SingleInstance();

                    containerBuilder
                        .RegisterType<LogCollectionMessageHandler>()
                        .As<ILogCollectionMessageHandler>()
                        .SingleInstance();

                    containerBuilder.RegisterType<CustomModuleAssemblyLocator>()
                        .As<ICustomModuleAssemblyLocator>()
                        .SingleInstance();

                    // One registration with two services, so IModuleFactory and
                    // IModuleAssemblyLifetimeScope resolve to the same ModuleFactory instance.
                    containerBuilder.RegisterType<ModuleFactory>()
                        .As<IModuleFactory>()
                        .As<IModuleAssemblyLifetimeScope>()
                        .SingleInstance();

                    containerBuilder.RegisterType<CompleteModuleLoader>()
                        .As<ICompleteModuleLoader>()
                        .SingleInstance();

                    // As an IStartable singleton, Autofac creates it and calls Start when the
                    // container is built. That happens during Build in Main, before RunAsync
                    // starts the hosted services.
                    containerBuilder.RegisterType<UpdateScheduledTaskIfNecessary>()
                        .As<IStartable>()
                        .SingleInstance();

                    // Registered only on failure. The callback runs after the container is built,
                    // when IHostLogger can be resolved. Tests that pass true skip it, and the
                    // error code then defaults to 0.
                    if (! removeCurrentDirFromDllSearchOrderResult)
                    {
                        containerBuilder.RegisterBuildCallback(
                            x => x.Resolve<IHostLogger>().Warning(
                                "Unable to remove the current directory from the default DLL search order: " +
                                dllSearchOrderError
                            )
                        );
                    }
                }
            )
            .ConfigureServices(
                a => a.AddHostedService<NamedPipeService>()
            )
            .ConfigureServices(
                a => a.AddHostedService<ModuleLoadingService>()
            )
            .UseConsoleLifetime();
    }
}
