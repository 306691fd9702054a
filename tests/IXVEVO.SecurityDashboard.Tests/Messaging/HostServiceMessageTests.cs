/*
 * Builds a host container with the concrete navigation, notification-area, health and state
 * services and checks the messages they publish, in order. Host subscribes one list to the
 * MessageTypeId of each given message type, so the list records only those types. A single
 * StatusModule is registered as both module factory and module info, so loading it through the
 * module loader yields that exact object.
 */
using Autofac;
using IXVEVO.Honeycomb.Sdk.Win10.Identifiers;
using IXVEVO.Honeycomb.Sdk.Win10.Logging.Hosts;
using IXVEVO.Honeycomb.Sdk.Win10.Messaging.InProcess;
using IXVEVO.Honeycomb.Sdk.Win10.Modules;
using IXVEVO.Honeycomb.Sdk.Win10.Modules.Hosts;
using IXVEVO.SecurityDashboard.Host.Services;
using IXVEVO.SecurityDashboard.Host.Services.AgentPolicy;
using IXVEVO.SecurityDashboard.Host.Services.Messages;
using IXVEVO.SecurityDashboard.Sdk.Logging;
using IXVEVO.SecurityDashboard.Sdk.Modules;
using IXVEVO.SecurityDashboard.Sdk.Services.Types;
using Xunit;

namespace IXVEVO.SecurityDashboard.Tests.Messaging;

public class HostServiceMessageTests
{
    private sealed class StatusModule : IStateModule, IStatusModule
    {
        /// <summary>
        /// Each instance gets a fresh Guid, so its identifier is unique in every container.
        /// </summary>
        public SdkIdentifier SdkIdentifier { get; } = new(Guid.NewGuid(), SdkSystem.Module, "Test module");
        public Version Version { get; } = new(1, 0);
        public ModuleState State { get; set; }
        public ApplicationHealth ModuleHealth { get; set; }
        public string Status { get; set; } = "";
        public string Message { get; set; } = "";
        public string HelpInfo { get; set; } = "";
        public bool ShowColorBar { get; set; }
    }

    // A module as its plug-in would hand it to the host.
    private sealed class ModuleInfo(IModule module) : IModuleInfo, IModuleFactory
    {
        public Type ModuleType => module.GetType();
        public SdkIdentifier SdkIdentifier => module.SdkIdentifier;
        public void RegisterComponents(ContainerBuilder containerBuilder) { }
        /// <summary>
        /// The info lists itself as its only module.
        /// </summary>
        public IReadOnlyCollection<IModuleInfo> ModuleInfos => [this];
        /// <summary>
        /// Returns the same instance whatever info is passed in.
        /// </summary>
        public IModule CreateModule(IModuleInfo moduleInfo) => module;
    }

    private static (IContainer, List<IMessage>) Host(params Type[] published)
    {
        var builder = new ContainerBuilder().RegisterMessagingComponents().RegisterHostServiceComponents();
        builder.RegisterInstance<IHostLogger>(new HostLogger(CustomLoggingPolicies.Create(), CustomDestructuringPolicies.Create()));
        builder.RegisterType<AgentPolicyImpl>().As<IAgentPolicy>();
        // AsSelf lets the facts resolve the concrete classes instead of their interfaces.
        builder.RegisterType<NavigationService>().AsSelf().SingleInstance();
        builder.RegisterType<NotificationAreaProvider>().AsSelf().SingleInstance();
        builder.RegisterType<ModuleUpdateHealth>().AsSelf().SingleInstance();
        builder.RegisterType<ModuleUpdateState>().AsSelf().SingleInstance();
        var module = new StatusModule();
        builder.RegisterInstance(new ModuleInfo(module)).As<IModuleFactory>().As<IModuleInfo>();
        var container = builder.Build();

        var received = new List<IMessage>();
        foreach (var type in published)
        {
            // Reflection reads the static MessageTypeId field. A type without a public static
            // field of that name gets null from GetField and so throws at GetValue.
            container.Resolve<IMessageQueue>().Subscribe((Guid)type.GetField("MessageTypeId")!.GetValue(null)!, received.Add);
        }

        return (container, received);
    }

    [Fact]
    public void NavigationShowsTheWindowThenThePage()
    {
        // HomeMessage is subscribed to but never published here; Assert.Collection below allows
        // exactly four messages, none of them a HomeMessage.
        var (container, received) = Host(typeof(ShowMainWindowMessage), typeof(HomeMessage), typeof(AlertsMessage), typeof(SettingsTabMessage));
        var navigation = container.Resolve<NavigationService>();

        navigation.ShowConsoleWindowPage(ConsoleWindowPage.AlertsPage);
        var tab = Guid.NewGuid();
        navigation.ShowSettingsTab(new SdkIdentifier(tab, SdkSystem.Module, "Tab"));

        // Opening a page and opening a settings tab each publish ShowMainWindowMessage first, then
        // the page message. The tab message carries the identifier's Guid as TabId.
        Assert.Collection(received,
            x => Assert.IsType<ShowMainWindowMessage>(x),
            x => Assert.IsType<AlertsMessage>(x),
            x => Assert.IsType<ShowMainWindowMessage>(x),
            x => Assert.Equal(tab, Assert.IsType<SettingsTabMessage>(x).TabId));
    }

    // State changes published by ModuleUpdateState reach the health service and the notification
    // area; an inactive module's notifications are removed and its health reports are ignored.
    [Fact]
    public void ModuleStateHealthAndNotificationsPublishWhatTheUiSubscribesTo()
    {
        var (container, received) = Host(typeof(ModuleStateChangeMessage), typeof(ModuleHealthMessage),
            typeof(AddOrUpdateQuickActionNotificationAreaMessage), typeof(RemoveQuickActionNotificationAreaMessage));
        var moduleInfo = container.Resolve<IModuleInfo>();
        // Loading through the registered factory creates the module, which is then the single
        // loaded module.
        container.Resolve<IModuleLoader>().LoadModules([moduleInfo]);
        var module = (StatusModule)Assert.Single(container.Resolve<IModuleLoader>().GetLoadedModules());
        var id = module.SdkIdentifier;
        var health = container.Resolve<ModuleUpdateHealth>();
        var state = container.Resolve<ModuleUpdateState>();
        var notifications = container.Resolve<NotificationAreaProvider>();

        state.UpdateState(id, ModuleState.Active);
        health.UpdateHealth(id, ApplicationHealth.Warning);
        health.UpdateHealth(id, ApplicationHealth.Warning);
        notifications.AddOrUpdate(id, new MessageNotification("n1", "", "Act"));
        // The health map, keyed by identifier, holds the last accepted report, which is Warning.
        Assert.Equal(ApplicationHealth.Warning, health.GetModulesHealth()[id]);

        state.UpdateState(id, ModuleState.Inactive);
        health.UpdateHealth(id, ApplicationHealth.Error);

        // The seven entries pin the exact count and order of messages; any change in what these
        // services publish, or when, breaks this check.
        Assert.Collection(received,
            x => Assert.Equal(ModuleState.Active, Assert.IsType<ModuleStateChangeMessage>(x).CurrentState),
            x => Assert.Same(id, Assert.IsType<ModuleHealthMessage>(x).SdkIdentifier),
            x => Assert.IsType<ModuleHealthMessage>(x),
            x => Assert.Equal("n1", Assert.IsType<AddOrUpdateQuickActionNotificationAreaMessage>(x).Notification.Id),
            x => Assert.Equal(ModuleState.Inactive, Assert.IsType<ModuleStateChangeMessage>(x).CurrentState),
            x => Assert.IsType<ModuleHealthMessage>(x),
            x => Assert.Equal("n1", Assert.IsType<RemoveQuickActionNotificationAreaMessage>(x).NotificationId));
        // The module started with no health set, so Warning can only come from the host writing
        // back the report made while the module was active. The Error report that followed did not
        // overwrite it.
        Assert.Equal(ApplicationHealth.Warning, module.ModuleHealth);
        // Going inactive removed n1, so no notifications are left.
        Assert.Empty(notifications.GetNotifications());
    }
}
