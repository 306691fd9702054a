/*
 * Registers the host's service implementations with an Autofac ContainerBuilder so that consumers
 * resolve them by interface. Every registration is SingleInstance, so each resolves to one object
 * shared across the container's lifetime scopes and disposed with the container. The builder is
 * returned so that further registrations can be chained after this call.
 */
using Autofac;
using IXVEVO.Honeycomb.Sdk.Win10.Services.DigitalSignature;
using IXVEVO.Honeycomb.Sdk.Win10.Services.GuidFactory;
using IXVEVO.SecurityDashboard.Host.Services.Registry;
using IXVEVO.SecurityDashboard.Host.Services.TaskScheduler;
using IXVEVO.SecurityDashboard.Host.Services.Uefi;
using IXVEVO.SecurityDashboard.Host.Services.Wmi;
using IXVEVO.SecurityDashboard.Host.Services.Wmi.HP;
using IXVEVO.SecurityDashboard.Host.Services.Blackjack;
using IXVEVO.SecurityDashboard.Host.Services.ModuleApis;
using IXVEVO.SecurityDashboard.Host.Services.Tpm;
using IXVEVO.Honeycomb.Sdk.Win10.Modules.Hosts;
using IXVEVO.SecurityDashboard.Sdk.Services.Blackjack;
using IXVEVO.SecurityDashboard.Sdk.Services.ModuleApi;
using IXVEVO.SecurityDashboard.Sdk.Services.Registry;
using IXVEVO.SecurityDashboard.Sdk.Services.Resources;
using IXVEVO.SecurityDashboard.Sdk.Services.TaskScheduler;
using IXVEVO.SecurityDashboard.Sdk.Services.Tpm;
using IXVEVO.SecurityDashboard.Sdk.Services.Uefi;
using IXVEVO.SecurityDashboard.Sdk.Services.Wmi;
using IXVEVO.SecurityDashboard.Sdk.Services.Wmi.HP;
using IXVEVO.SecurityDashboard.SystemInterfaces.Registry;
using IXVEVO.SecurityDashboard.SystemInterfaces.Wmi.HP;
using IXVEVO.SecurityDashboard.Utilities.ProcessManagement;

namespace IXVEVO.SecurityDashboard.Host.Services
{
    public static class ContainerBuilderExtensions
    {
        /// <summary>
        /// Call this before Build; registrations added to the builder after Build do not reach the
        /// built container.
        /// </summary>
        public static ContainerBuilder RegisterHostServiceComponents(this ContainerBuilder containerBuilder)
        {
            // Autofac fills constructor dependencies at resolve time, so the order of these lines
            // does not need to follow the dependency order between the services.
            containerBuilder.RegisterType<GuidFactory>().As<IGuidFactory>().SingleInstance();
            containerBuilder.RegisterType<SystemInterfaceProcess>().As<IProcessManager>().SingleInstance();
            // The lambda runs on the first resolve and not when the container is registered.
            // GetList is therefore called once, and the resulting list stays fixed for the life of
            // the single DigitalSignatureService.
            containerBuilder.Register(context => new DigitalSignatureService(CertificateSupportedOrganizationNames.GetList())).As<IDigitalSignatureService>().SingleInstance();
            containerBuilder.RegisterType<SignedProcessMessagingClient>().As<IProcessMessagingClient>().SingleInstance();
            // One registration for both interfaces: the manager that serves the pipes is the one
            // that knows whether the elevated process is connected.
            containerBuilder.RegisterType<SystemInterfaceManager>().As<ISystemInterfaceManager>().As<IConnection>().SingleInstance();
            containerBuilder.RegisterType<RegistryWrapper>().As<IRegistry>().SingleInstance();
            containerBuilder.RegisterType<FeatureByteReader>().As<IFeatureByteReader>().SingleInstance();
            // RegistryService and RegistryServiceLocal are separate registrations. Resolving
            // IRegistryService and IRegistryServiceLocal gives two distinct objects that share no
            // instance state.
            containerBuilder.RegisterType<RegistryService>().As<IRegistryService>().SingleInstance();
            containerBuilder.RegisterType<RegistryServiceLocal>().As<IRegistryServiceLocal>().SingleInstance();
            containerBuilder.RegisterType<RegistryWatcherFactory>().As<IRegistryWatcherFactory>().SingleInstance();
            containerBuilder.RegisterType<UefiService>().As<IUefiService>().SingleInstance();
            containerBuilder.RegisterType<TpmService>().As<ITpmService>().SingleInstance();
            containerBuilder.RegisterType<PrivateWmiService>().As<IPrivateWmiService>().SingleInstance();
            // As with the registry pair, the public and local WMI services are two independent
            // singletons. They are not one instance behind two interfaces.
            containerBuilder.RegisterType<PublicWmiService>().As<IPublicWmiService>().SingleInstance();
            containerBuilder.RegisterType<PublicWmiServiceLocal>().As<IPublicWmiServiceLocal>().SingleInstance();
            containerBuilder.RegisterType<TaskSchedulerService>().As<ITaskSchedulerService>().SingleInstance();
            containerBuilder.RegisterType<BlackjackService>().As<IBlackjackService>().SingleInstance();
            containerBuilder.RegisterType<BiosPasswordService>().As<IBiosPasswordService>().SingleInstance();
            containerBuilder.RegisterType<ModuleApiInvokerService>().As<IModuleApiInvoker>().SingleInstance();
            // One registration exposes three interfaces and the class (for ModuleCleanup), so the
            // loader, the unsupported-assembly list and the unloaded-assembly list all resolve to
            // the same instance. Splitting it would give each its own, separately filled, state.
            containerBuilder.RegisterType<HostModuleAssemblyLoader>().AsSelf().As<IModuleAssemblyLoader>().As<IUnsupportedAssemblies>().As<IUnloadedAssemblies>().SingleInstance();
            // ModuleLoader is registered apart from HostModuleAssemblyLoader. Any loader it
            // receives by injection is the shared instance from the preceding registration, not a
            // new one.
            containerBuilder.RegisterType<ModuleLoader>().As<IModuleLoader>().SingleInstance();
            containerBuilder.RegisterType<ModuleDisplayOrder>().As<IModuleDisplayOrder>().SingleInstance();
            containerBuilder.RegisterType<CustomModuleAssemblyLocator>().As<ICustomModuleAssemblyLocator>().SingleInstance();
            containerBuilder.RegisterType<DeduplicatedModuleAssemblyLocator>().As<IDeduplicatedModuleAssemblyLocator>().SingleInstance();

            // Returning the same builder lets the caller chain further Register calls.
            return containerBuilder;
        }
    }
}
