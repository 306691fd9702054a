/*
 * Each fact builds its own container with Host, resolves the service it checks and, where messages
 * matter, attaches a list to the queue with Record before acting. The optional callback in Host
 * runs after the default registrations, so a registration it adds for the same service, such as an
 * IModuleLoader or IRegistry, replaces the default, because Autofac resolves the one registered
 * last. The services registered here are single instances, so every resolve of one of them within
 * a fact gives the same object.
 */
using Autofac;
using IXVEVO.Honeycomb.Sdk.Win10.Identifiers;
using IXVEVO.Honeycomb.Sdk.Win10.Logging.Hosts;
using IXVEVO.Honeycomb.Sdk.Win10.Messaging.InProcess;
using IXVEVO.Honeycomb.Sdk.Win10.Modules;
using IXVEVO.SecurityDashboard.Host.Services;
using IXVEVO.SecurityDashboard.Host.Services.AgentPolicy;
using IXVEVO.SecurityDashboard.Host.Services.Alerts;
using IXVEVO.SecurityDashboard.Host.Services.AppHealth;
using IXVEVO.SecurityDashboard.Host.Services.Messages;
using IXVEVO.SecurityDashboard.Sdk.Modules;
using IXVEVO.SecurityDashboard.Sdk.Services;
using IXVEVO.SecurityDashboard.Sdk.Services.Alerts;
using IXVEVO.SecurityDashboard.Sdk.Services.AppHealth;
using IXVEVO.SecurityDashboard.SystemInterfaces.Registry;
using Microsoft.Win32;
using Xunit;

namespace IXVEVO.SecurityDashboard.Tests.HostServices;

/// <summary>
/// The host services as HostBootstrapper registers them, over the SDK's message queue and the
/// host service components.
/// </summary>
public class HostServicesTests
{
    /// <summary>
    /// Shared static identifiers let facts compare them by reference with Assert.Same.
    /// </summary>
    private static readonly SdkIdentifier ModuleA = new(Guid.NewGuid(), SdkSystem.Module, "A");
    private static readonly SdkIdentifier ModuleB = new(Guid.NewGuid(), SdkSystem.Module, "B");

    private static IContainer Host(Action<ContainerBuilder>? replace = null)
    {
        ContainerBuilder builder = new();
        builder.RegisterMessagingComponents().RegisterHostServiceComponents();
        builder.Register(HostLogger.Create).As<IHostLogger>().SingleInstance();
        builder.RegisterType<AlertService>().As<IAlertService>().As<IAlertResolver>().SingleInstance();
        builder.RegisterType<ModuleUpdateHealth>().As<IModuleUpdateHealth>().As<IModuleHealthController>().SingleInstance();
        builder.RegisterType<ModuleLoggingStatus>().As<IModuleLoggingStatus>().SingleInstance();
        builder.RegisterType<SuiteFeatureProvider>().As<ISuiteFeatureProvider>().SingleInstance();
        builder.RegisterType<ModuleContextMenu>().As<IModuleContextMenu>().SingleInstance();
        // Autofac starts IStartable components when the container is built, so the controller runs
        // before any module is loaded.
        builder.RegisterType<AppHealthController>().As<IStartable>().As<IAppHealthController>().SingleInstance();
        builder.RegisterType<AgentPolicyImpl>().As<IAgentPolicy>().SingleInstance();
        // The host's module loader needs the module factory that HostBootstrapper builds.
        builder.RegisterInstance(new Modules()).As<IModuleLoader>();
        replace?.Invoke(builder);
        return builder.Build();
    }

    /// <summary>
    /// Returns the list the subscriptions fill, in publish order across all the given ids; nothing
    /// here ends the subscriptions.
    /// </summary>
    private static List<IMessage> Record(IContainer host, params Guid[] messageTypeIds)
    {
        List<IMessage> received = [];
        IMessageQueue queue = host.Resolve<IMessageQueue>();
        foreach (Guid id in messageTypeIds)
        {
            queue.Subscribe(id, received.Add);
        }

        return received;
    }

    [Fact]
    public void PolicyShowsEverythingWhenTheRegistryCannotBeRead()
    {
        // This machine has no Windows registry: the read fails and counts as "not set".
        IAgentPolicy policy = Host().Resolve<IAgentPolicy>();

        Assert.True(policy.ShouldShowTrayIcon());
        Assert.True(policy.ShouldShowConsoleWindow());
        Assert.True(policy.ShouldShowAlerts());
    }

    [Fact]
    public void AppHealthIsTheWorstModuleHealthAndChangesAreAnnounced()
    {
        StatusModule a = new(ModuleA) { ModuleHealth = ApplicationHealth.Healthy };
        StatusModule b = new(ModuleB) { ModuleHealth = ApplicationHealth.Healthy };
        List<IModule> loaded = [];
        // The list is passed by reference, so modules added to it later are what GetLoadedModules
        // returns.
        IContainer host = Host(x => x.RegisterInstance(new Modules(loaded)).As<IModuleLoader>());
        List<IMessage> appHealthMessages = Record(host, AppHealthMessage.MessageTypeId);
        IAppHealthController appHealth = host.Resolve<IAppHealthController>();
        IModuleUpdateHealth moduleHealth = host.Resolve<IModuleUpdateHealth>();

        // As in the host, the modules load after the controller has started.
        loaded.AddRange([a, b]);
        // With both modules Healthy the app health is Healthy.
        Assert.Equal(ApplicationHealth.Healthy, appHealth.GetCurrentAppHealth());

        // B's Error moves app health from Healthy to Error, and A's Warning leaves it at Error, so
        // only one AppHealthMessage is expected.
        moduleHealth.UpdateHealth(ModuleB, ApplicationHealth.Error);
        moduleHealth.UpdateHealth(ModuleA, ApplicationHealth.Warning);

        Assert.Equal(ApplicationHealth.Error, appHealth.GetCurrentAppHealth());
        Assert.Single(appHealthMessages);
    }

    [Fact]
    public void UnreadAlertsAreThoseNewerThanTheLastView()
    {
        IContainer host = Host();
        List<IMessage> updates = Record(host, AlertsUpdatedMessage.MessageTypeId);
        IAlertService alerts = host.Resolve<IAlertService>();

        // Alert times are UTC; outside UTC a count against local time is off by the zone's offset.
        alerts.UpdateAlerts(ModuleA, [new AlertBasic { DateTime = DateTime.UtcNow.AddMinutes(-5) }, new AlertBasic { DateTime = DateTime.UtcNow.AddMinutes(-1) }]);
        // Before SetLastViewedTime, both of ModuleA's alerts count as unread.
        Assert.Equal(2, alerts.GetTotalUnreadAlerts());

        alerts.SetLastViewedTime();
        // Setting the view time to now leaves no alert newer than it.
        Assert.Equal(0, alerts.GetTotalUnreadAlerts());

        // One minute ahead of now, ModuleB's alert is newer than the view, giving 1, while
        // ModuleA's two stored alerts remain.
        alerts.UpdateAlerts(ModuleB, [new AlertBasic { DateTime = DateTime.UtcNow.AddMinutes(1) }]);
        Assert.Equal(1, alerts.GetTotalUnreadAlerts());
        Assert.Equal(2, host.Resolve<IAlertResolver>().GetAllAlerts()[ModuleA].Count());
        // updates[0] came from ModuleA's update, updates[1] from ModuleB's.
        Assert.Same(ModuleB, Assert.IsType<AlertsUpdatedMessage>(updates[1]).SdkIdentifier);
    }

    [Fact]
    public void SuiteFeaturesAreTheFlagsStoredUnderTheAgentKey()
    {
        // WcsService | SaveReport is passed as an int, the form in which FeatureRegistry returns
        // the SuiteFeatures value.
        IRegistry registry = new FeatureRegistry((int)(SuiteFeatureFlags.WcsService | SuiteFeatureFlags.SaveReport));
        ISuiteFeatureProvider features = Host(x => x.RegisterInstance(registry)).Resolve<ISuiteFeatureProvider>();

        Assert.True(features.Contains(SuiteFeatureFlags.WcsService));
        Assert.True(features.Features.HasFlag(SuiteFeatureFlags.SaveReport));
        // Contains with a combination is true only when every flag in it is set, and ClearLogs is
        // not set.
        Assert.False(features.Contains(SuiteFeatureFlags.WcsService | SuiteFeatureFlags.ClearLogs));

        // With the real registry, which this machine lacks, no feature is switched on.
        Assert.Equal(SuiteFeatureFlags.None, Host().Resolve<ISuiteFeatureProvider>().Features);
    }

    [Fact]
    public void ModuleContextMenuAndLoggingStatusReachTheScreensAsMessages()
    {
        IContainer host = Host();
        List<IMessage> received = Record(host, UpdateModuleContextMenuItemMessage.MessageTypeId, RemoveModuleContextMenuItemMessage.MessageTypeId,
            ModuleLoggingEnabledStatusMessage.MessageTypeId, ModuleLoggingUnlockedStatusMessage.MessageTypeId);
        IModuleContextMenu menu = host.Resolve<IModuleContextMenu>();
        IModuleLoggingStatus logging = host.Resolve<IModuleLoggingStatus>();

        // Each of the four calls yields one message, so received holds them at indexes 0 to 3 in
        // call order.
        menu.AddOrUpdateItem(ModuleA, "scan", "Scan now", requiresUac: true, relativeOrder: 2);
        menu.RemoveItem(ModuleA, "scan");
        logging.UpdateLoggingEnabledStatus(ModuleA, true);
        logging.UpdateLoggingUnlockedStatus(ModuleA, false);

        var update = Assert.IsType<UpdateModuleContextMenuItemMessage>(received[0]);
        // No click handler is passed, so OnNewItemClicked is null; relativeOrder 2 arrives as the
        // unsigned 2u.
        Assert.Equal(("scan", "Scan now", true, 2u, (EventHandler?)null), (update.ItemId, update.NewLabel, update.RequiresUAC, update.RelativeOrder, update.OnNewItemClicked));
        Assert.Equal("scan", Assert.IsType<RemoveModuleContextMenuItemMessage>(received[1]).ItemId);
        Assert.True(Assert.IsType<ModuleLoggingEnabledStatusMessage>(received[2]).IsEnabled);
        Assert.False(Assert.IsType<ModuleLoggingUnlockedStatusMessage>(received[3]).IsUnlocked);
        // Read through dynamic so one check covers all four message types.
        Assert.All(received, m => Assert.Same(ModuleA, ((dynamic)m).SdkIdentifier));
    }

    /// <summary>
    /// Carries only what IStatusModule needs; its health is settable so the facts can give a
    /// starting value.
    /// </summary>
    private sealed class StatusModule(SdkIdentifier sdkIdentifier) : IStatusModule
    {
        public SdkIdentifier SdkIdentifier { get; } = sdkIdentifier;
        public Version Version { get; } = new(1, 0);
        public ApplicationHealth ModuleHealth { get; set; }
        public string Status { get; set; } = "";
        public string Message { get; set; } = "";
        public string HelpInfo { get; set; } = "";
        public bool ShowColorBar { get; set; }
    }

    /// <summary>
    /// Loading and unloading do nothing. GetLoadedModules returns the given list itself, and
    /// calling with no argument gives an empty one.
    /// </summary>
    private sealed class Modules(params List<IModule> modules) : IModuleLoader
    {
        public void LoadModules(IEnumerable<IModuleInfo> moduleInfos) { }
        public void UnloadModules(IEnumerable<IModuleInfo> moduleInfos) { }
        public IEnumerable<IModule> GetLoadedModules() => modules;
    }

    private sealed class FeatureRegistry(int features) : IRegistry
    {
        /// <summary>
        /// Answers only for a key path ending in "\Security Update Service" with the SuiteFeatures
        /// value; any other read gets the caller's default.
        /// </summary>
        public object? GetValue(string keyName, string valueName, object defaultValue)
            => keyName.EndsWith(@"\Security Update Service") && valueName == "SuiteFeatures" ? features : defaultValue;
        public void SetValue(string keyName, string valueName, object value, RegistryValueKind valueKind) => throw new NotSupportedException();
        public void DeleteValue(string keyName, string valueName) => throw new NotSupportedException();
        public bool KeyExists(string keyName) => throw new NotSupportedException();
    }
}
