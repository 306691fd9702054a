/*
 * Starts the WPF host and wires up its services and modules. The Stylet base class runs OnStart
 * first: it removes the current directory from the DLL search path, hooks the unhandled-exception
 * handlers, enforces a single running instance through a named mutex, and starts a background
 * thread that waits on named show and shutdown events. ConfigureBootstrapper then builds an
 * Autofac base container, a host scope holding the UI services and views, and one child scope per
 * loaded module assembly, kept in a dictionary that ModuleFactory and GetInstanceWithParams both
 * read. Launch shows the tray icon and may open the main window, toast clicks are turned into
 * messages or actions, and OnExit disposes the scopes. A private logger that needs no container
 * records events before and outside the DI setup.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json;
using Autofac;
using Autofac.Builder;
using Autofac.Core;
using IXVEVO.Honeycomb.Sdk.Win10.Configuration;
using IXVEVO.Honeycomb.Sdk.Win10.Configuration.Hosts;
using IXVEVO.Honeycomb.Sdk.Win10.Directories;
using IXVEVO.Honeycomb.Sdk.Win10.Identifiers;
using IXVEVO.Honeycomb.Sdk.Win10.Logging;
using IXVEVO.Honeycomb.Sdk.Win10.Logging.Hosts;
using IXVEVO.Honeycomb.Sdk.Win10.Messaging.InProcess;
using IXVEVO.Honeycomb.Sdk.Win10.Modules;
using IXVEVO.Honeycomb.Sdk.Win10.Modules.Hosts;
using IXVEVO.Honeycomb.Sdk.Win10.Services;
using IXVEVO.SecurityDashboard.Host.Configuration;
using IXVEVO.SecurityDashboard.Host.Messaging.LoggingPolicy;
using IXVEVO.SecurityDashboard.Host.Services;
using IXVEVO.SecurityDashboard.Host.Services.AgentCOM;
using IXVEVO.SecurityDashboard.Host.Services.AgentPolicy;
using IXVEVO.SecurityDashboard.Host.Services.AgentSettings;
using IXVEVO.SecurityDashboard.Host.Services.AgentUpload;
using IXVEVO.SecurityDashboard.Host.Services.Alerts;
using IXVEVO.SecurityDashboard.Host.Services.AppHealth;
using IXVEVO.SecurityDashboard.Host.Services.LogCollection;
using IXVEVO.SecurityDashboard.Host.Services.Messages;
using IXVEVO.SecurityDashboard.Host.Services.Telemetry;
using IXVEVO.SecurityDashboard.Host.UI;
using IXVEVO.SecurityDashboard.Host.UI.ChildWindow;
using IXVEVO.SecurityDashboard.Host.UI.ErrorMessages;
using IXVEVO.SecurityDashboard.Host.UI.Resources;
using IXVEVO.SecurityDashboard.Host.UI.Settings;
using IXVEVO.SecurityDashboard.Host.UI.ToastNotification;
using IXVEVO.SecurityDashboard.Host.UI.TrayApp;
using IXVEVO.SecurityDashboard.Host.UI.Views;
using IXVEVO.SecurityDashboard.Host.UI.Views.ChildWindow;
using IXVEVO.SecurityDashboard.Host.UI.Views.HostWindow;
using IXVEVO.SecurityDashboard.Host.UI.Views.Notifications;
using IXVEVO.SecurityDashboard.Sdk.Configuration;
using IXVEVO.SecurityDashboard.Sdk.Logging;
using IXVEVO.SecurityDashboard.Sdk.Logging.LoggingPolicy;
using IXVEVO.SecurityDashboard.Sdk.Modules;
using IXVEVO.SecurityDashboard.Sdk.Services;
using IXVEVO.SecurityDashboard.Sdk.Services.Alerts;
using IXVEVO.SecurityDashboard.Sdk.Services.AppHealth;
using IXVEVO.SecurityDashboard.Sdk.Services.Browser;
using IXVEVO.SecurityDashboard.Sdk.Services.ChildWindow;
using IXVEVO.SecurityDashboard.Sdk.UI;
using IXVEVO.SecurityDashboard.Sdk.UI.ChildWindow;
using IXVEVO.SecurityDashboard.Sdk.UI.ToastNotification;
using IXVEVO.SecurityDashboard.Utilities.ProcessManagement;
using Microsoft.Toolkit.Uwp.Notifications;
using Serilog;
using Serilog.Enrichers;
using Stylet;
using IWindowManager = IXVEVO.SecurityDashboard.Sdk.UI.IWindowManager;
using ILogger = IXVEVO.Honeycomb.Sdk.Win10.Logging.ILogger;
using IViewManager = IXVEVO.SecurityDashboard.Sdk.UI.IViewManager;
using ViewManager = IXVEVO.SecurityDashboard.Host.UI.Views.ViewManager;
using ViewManagerConfig = IXVEVO.SecurityDashboard.Host.UI.Views.ViewManagerConfig;
using IServiceErrorParser = IXVEVO.SecurityDashboard.Sdk.UI.ErrorMessages.IServiceErrorParser;
using ISdkServiceErrorParser = IXVEVO.SecurityDashboard.Sdk.Services.IServiceErrorParser;

namespace IXVEVO.SecurityDashboard.Host;

/// <summary>
/// Stylet bootstrapper whose GetInstance resolves from the host scope and then from each module
/// scope. The instance registers itself as the IWindowManagerConfig in the host scope.
/// </summary>
public sealed class HostBootstrapper : BootstrapperBase
{
    #region Static Fields and Constants

    /// <summary>
    /// Countdown length passed to ShowShutdownWindow when a shutdown event arrives while the main
    /// window is visible.
    /// </summary>
    private const int ShutdownMessageSeconds = 10;

    #endregion Static Fields and Constants

    #region Private Fields

    /// <summary>
    /// Holds one child lifetime scope per module assembly whose registrations built. The build
    /// callback in ConfigureBootstrapper fills it, ModuleFactory shares it by reference, and
    /// GetInstanceWithParams searches it. An entry is removed when loading or starting that
    /// assembly's modules throws.
    /// </summary>
    private readonly IDictionary<IModuleAssembly, ILifetimeScope> _lifetimeScopesByModuleAssembly = new Dictionary<IModuleAssembly, ILifetimeScope>();

    /// <summary>
    /// Root container built in ConfigureBootstrapper. It is null until then, which is why the
    /// exception handlers resolve their logger through ?. and TryResolve.
    /// </summary>
    private ILifetimeScope? _baseLifetimeScope;

    /// <summary>
    /// Scope nested in the base container that holds the host services and views.
    /// GetInstanceWithParams searches it before any module scope, so it must be built before
    /// anything resolves through the bootstrapper.
    /// </summary>
    private ILifetimeScope? _hostLifetimeScope;

    /// <summary>
    /// Named mutex marking the running instance; it is created in CheckForSingleInstance and
    /// disposed in OnExit.
    /// </summary>
    private Mutex? _mutex;

    #endregion Private Fields

    #region Static Methods

    /// <summary>
    /// SetDllDirectory with an empty string removes the current directory from the DLL search
    /// order, a documented Win32 behaviour. On failure the Win32 error code is only logged and
    /// startup continues.
    /// </summary>
    public static void RemoveCurrentDirFromDllSearchOrder()
    {
        bool result = SetDllDirectory("");
        if (result is false)
        {
            // Read before the logger is first created, which makes native calls of its own.
            int error = Marshal.GetLastWin32Error();
            BootstrapperLogger.Instance.Error("Unable to remove the current directory from the default DLL search order: " + error);
        }
    }

    /// <summary>
    /// SetLastError = true is what lets Marshal.GetLastWin32Error return the failure code above.
    /// </summary>
    [DllImport("Kernel32.dll", EntryPoint = "SetDllDirectory", SetLastError = true, CharSet = CharSet.Unicode)]
    static extern bool SetDllDirectory(string lpPathName);

    #endregion Static Methods

    #region Private Methods

    #region Events

    /// <summary>
    /// Logs a dispatcher exception to two places: the container's ILogger, if the base scope exists
    /// and resolves one, and the bootstrapper logger. It then marks the exception handled.
    /// </summary>
    private void Application_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs args)
    {
        ILogger? logger = null;
        _baseLifetimeScope?.TryResolve(out logger);
        logger?.Error(args.Exception, nameof(Application_DispatcherUnhandledException));

        BootstrapperLogger.Instance.Error(args.Exception, nameof(Application_DispatcherUnhandledException));

        // Marking it handled stops WPF from ending the process for this exception, so the UI keeps
        // running after it is logged.
        args.Handled = true;
    }

    /// <summary>
    /// Logs an exception that reached the AppDomain. Unlike the dispatcher handler it cannot mark
    /// anything handled. ExceptionObject is not guaranteed to derive from Exception, so any other
    /// object is logged through its ToString text.
    /// </summary>
    private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs args)
    {
        ILogger? logger = null;
        _baseLifetimeScope?.TryResolve(out logger);

        if (args.ExceptionObject is Exception exception)
        {
            logger?.Error(exception, nameof(CurrentDomain_UnhandledException));
            BootstrapperLogger.Instance.Error(exception, nameof(CurrentDomain_UnhandledException));
        }
        else
        {
            // The doubled braces in the interpolated string leave {ExceptionString} as a template
            // property, which the second argument fills.
            logger?.Error($"{nameof(CurrentDomain_UnhandledException)} - {{ExceptionString}}", args.ExceptionObject.ToString());
            BootstrapperLogger.Instance.Error($"{nameof(CurrentDomain_UnhandledException)} - {{ExceptionString}}", args.ExceptionObject.ToString());
        }
    }

    /// <summary>
    /// Handles a click on a toast. The argument string is parsed into key-value pairs, and both
    /// type and action must be non-empty before action is switched on; an unknown action does
    /// nothing. For example, action=openAlerts shows the main window and then publishes
    /// AlertsMessage. The type value is only checked, never compared.
    /// </summary>
    private void ToastNotification_OnActivated(ToastNotificationActivatedEventArgsCompat e)
    {
        BootstrapperLogger.Instance.Information("Toast notification activated: {arg}", e.Argument.ToString());

        ToastArguments args = ToastArguments.Parse(e.Argument);

        // TryGetValue leaves the variable null when the key is absent, and the check below treats
        // that the same as an empty value.
        args.TryGetValue("type", out string? type);
        args.TryGetValue("action", out string? action);

        if (!string.IsNullOrEmpty(type) && !string.IsNullOrEmpty(action))
        {
            switch (action)
            {
                case "openConsole":
                    BootstrapperLogger.Instance.Information("Opening Console");
                    // The queue is resolved on the calling thread. Publishing is queued onto the
                    // WPF dispatcher with BeginInvoke, which returns without waiting for it to
                    // run.
                    IMessageQueue consoleQueue = GetInstance<IMessageQueue>();
                    System.Windows.Application.Current.Dispatcher.BeginInvoke(() =>
                    {
                        consoleQueue.Publish<ShowMainWindowMessage>();
                    });
                    break;
                case "openDashboard":
                    BootstrapperLogger.Instance.Information("Opening Dashboard");

                    IMessageQueue dashboardQueue = GetInstance<IMessageQueue>();
                    // Both messages go into one dispatcher callback, so the window is shown before
                    // the page message is published, with nothing else running in between.
                    System.Windows.Application.Current.Dispatcher.BeginInvoke(() =>
                    {
                        dashboardQueue.Publish<ShowMainWindowMessage>();
                        dashboardQueue.Publish<HomeMessage>();
                    });
                    break;
                case "openAlerts":
                    BootstrapperLogger.Instance.Information("Opening Alerts");

                    IMessageQueue alertsQueue = GetInstance<IMessageQueue>();
                    System.Windows.Application.Current.Dispatcher.BeginInvoke(() =>
                    {
                        alertsQueue.Publish<ShowMainWindowMessage>();
                        alertsQueue.Publish<AlertsMessage>();
                    });
                    break;
                case "openSettings":
                    BootstrapperLogger.Instance.Information("Opening Settings");

                    IMessageQueue settingsQueue = GetInstance<IMessageQueue>();
                    System.Windows.Application.Current.Dispatcher.BeginInvoke(() =>
                    {
                        settingsQueue.Publish<ShowMainWindowMessage>();
                        settingsQueue.Publish<SettingsMessage>();
                    });
                    break;
                case "openURL":
                {
                    // A missing or empty url key makes this case do nothing, not even log.
                    if (args.TryGetValue("url", out string? urlValue) && !string.IsNullOrEmpty(urlValue))
                    {
                        BootstrapperLogger.Instance.Information("Opening URL {url}", urlValue);
                        // The browser service is resolved outside the try, so an unregistered type
                        // propagates instead of being logged here.
                        IBrowserNavigate browser = GetInstance<IBrowserNavigate>();
                        try
                        {
                            // Built here, so that a malformed url is caught below.
                            Uri url = new(urlValue);
                            System.Windows.Application.Current.Dispatcher.BeginInvoke(() =>
                            {
                                browser.OpenUrl(url);
                            });
                        }
                        catch (Exception ex)
                        {
                            // Only building the Uri and queueing the call are guarded. OpenUrl
                            // itself runs later on the dispatcher, outside this catch.
                            BootstrapperLogger.Instance.Error("Failed to open url {url} - {ex}", urlValue, ex.Message);
                        }
                    }

                    break;
                }
                case "restart":
                {
                    BootstrapperLogger.Instance.Information("Restarting computer");
                    // Runs the Windows shutdown command with /r to restart and /t 0 for no delay,
                    // with no confirmation step in this code.
                    System.Diagnostics.Process.Start("shutdown", "/r /t 0");
                    break;
                }
            }
        }
    }

    #endregion Events

    #endregion Private Methods

    #region Protected Methods

    /// <summary>
    /// Builds the containers in three stages. The base container holds configuration, logging,
    /// messaging and module-loading services. The host scope adds the UI services and views and
    /// loads the module assemblies. Each loaded module assembly then gets its own child scope.
    /// Components implementing IStartWhenHostReady are started last, after the module display order
    /// is refreshed. A failure in one module assembly is logged and that assembly's modules are
    /// removed, while the other assemblies continue.
    /// </summary>
    protected override void ConfigureBootstrapper()
    {
        ContainerBuilder baseContainerBuilder = new();
        // This static hook is set before any container exists, so the host service exception
        // helper can turn service errors into strings from the very start.
        HostServiceExceptionHelper.ServiceErrorParser = ServiceErrorParser.GetErrorStringHelper;

        baseContainerBuilder
            .RegisterConfigurationComponents()
            .RegisterDirectoriesComponents()
            .RegisterMessagingComponents()
            .RegisterServiceComponents()
            .RegisterModuleManagementComponents()
            .RegisterHostServiceComponents()
            .RegisterPreprocessorComponents();

        // Singleton destructuring policies made of the message and type policies, later handed to
        // HostLogger.
        baseContainerBuilder.Register<ICustomDestructuringPolicies>(_ =>
            CustomDestructuringPolicies.Create()
                .With<MessageDestructuringPolicy>()
                .With<TypeDestructuringPolicy>()
        ).As<ICustomDestructuringPolicies>().SingleInstance();

        // Logging policies are derived from the host settings, so resolving this also triggers the
        // settings load registered below.
        baseContainerBuilder.Register<ICustomLoggingPolicies>(c => CustomLoggingPolicies.Create()
            .With(WellKnownPolicies.FromSettings(c.Resolve<ILoggerSettings>(), c.Resolve<ISdkDirectoryResolver>(), App.SdkIdentifier))
        ).As<ICustomLoggingPolicies>().SingleInstance();

        // Settings are loaded on first resolve and the one object is shared across the four
        // settings interfaces. CancellationToken.None means this load cannot be cancelled.
        baseContainerBuilder.Register(c => HostSettings.Load(
                    c.Resolve<ISdkConfigurationManager>(),
                    c.Resolve<ISdkDirectoryResolver>(),
                    CancellationToken.None
                ))
            .As<ILoggerSettings>()
            .As<ILocalizationSettings>()
            .As<IPreprocessorSettings>()
            .As<IHostSettings>()
            .SingleInstance();

        baseContainerBuilder.Register(c =>
                new HostConfiguration(c.Resolve<ILocalizationSettings>(), App.SdkIdentifier)
            ).As<IHostConfiguration>()
            .SingleInstance();

        // The host logger is also exposed as ILogger, which is the service the exception handlers
        // try to resolve from the base scope.
        baseContainerBuilder.Register(c =>
                new HostLogger(c.Resolve<ICustomLoggingPolicies>(), c.Resolve<ICustomDestructuringPolicies>())
            ).As<IHostLogger>()
            .As<ILogger>()
            .SingleInstance();

        // ModuleFactory receives the same dictionary instance this class fills later, so it sees
        // module scopes as they are added. A lambda is used because the dictionary itself is not
        // registered in the container.
        baseContainerBuilder.Register(c =>
                new ModuleFactory(c.Resolve<IModuleAssemblyLoader>(), c.Resolve<IHostLogger>(), _lifetimeScopesByModuleAssembly)
            ).As<IModuleFactory>()
            .SingleInstance();

        // Building the base container here makes it visible to the exception handlers and lets the
        // services below be resolved from it.
        this._baseLifetimeScope = baseContainerBuilder.Build();

        // These three are resolved before the host scope exists because the scope's configuration
        // lambda uses them.
        IModuleAssemblyLoader moduleAssemblyLoader = this._baseLifetimeScope.Resolve<IModuleAssemblyLoader>();
        IDeduplicatedModuleAssemblyLocator assemblyLocator = this._baseLifetimeScope.Resolve<IDeduplicatedModuleAssemblyLocator>();
        IHostLogger hostLogger = this._baseLifetimeScope.Resolve<IHostLogger>();
        // The configuration lambda runs while this scope is being built, so module assemblies are
        // located and loaded during this call. That is why the view manager created inside it can
        // list their assemblies.
        this._hostLifetimeScope = this._baseLifetimeScope.BeginLifetimeScope(scopedContainerBuilder =>
        {
            // ExternallyOwned stops Autofac from disposing the bootstrapper itself when the scope
            // is disposed.
            scopedContainerBuilder.RegisterInstance<IWindowManagerConfig>(this).ExternallyOwned();
            // Most host services are ExternallyOwned singletons, so disposing the scope leaves
            // them alone. Entries below without ExternallyOwned, such as NotifyIconManager,
            // ShowMainWindow and TelemetryService, are disposed with the scope if they implement
            // IDisposable.
            scopedContainerBuilder.RegisterType<ChildWindowManager>().As<IHostChildWindowManager>().As<IChildWindowManager>().As<IChildWindowService>().ExternallyOwned().SingleInstance();
            scopedContainerBuilder.RegisterType<ServiceErrorParser>().As<IServiceErrorParser>().As<ISdkServiceErrorParser>().ExternallyOwned().SingleInstance();
            scopedContainerBuilder.RegisterType<ModuleCleanup>().As<IModuleCleanup>().ExternallyOwned().SingleInstance();
            scopedContainerBuilder.RegisterType<ModuleContextMenu>().As<IModuleContextMenu>().ExternallyOwned().SingleInstance();
            scopedContainerBuilder.RegisterType<NavigationService>().As<INavigationService>().ExternallyOwned().SingleInstance();
            scopedContainerBuilder.RegisterType<NotificationAreaProvider>().As<IHostNotificationAreaProvider>().As<INotificationAreaProvider>().ExternallyOwned().SingleInstance();
            scopedContainerBuilder.RegisterType<AlertService>().As<IAlertService>().As<IAlertResolver>().ExternallyOwned().SingleInstance();
            scopedContainerBuilder.RegisterType<AlertViewModelManager>().As<IAlertViewModelManager>().ExternallyOwned().SingleInstance();
            scopedContainerBuilder.RegisterType<SettingsManager>().As<ISettingsManager>().ExternallyOwned().SingleInstance();
            scopedContainerBuilder.RegisterType<ToastNotificationService>().As<IToastNotificationService>().ExternallyOwned().SingleInstance();
            // A single instance registered under two interfaces, so both resolve to the same
            // object; the same holds for every multi-As singleton here.
            scopedContainerBuilder.RegisterType<ModuleUpdateHealth>().As<IModuleUpdateHealth>().As<IModuleHealthController>().ExternallyOwned().SingleInstance();
            scopedContainerBuilder.RegisterType<ModuleUpdateState>().As<IModuleUpdateState>().ExternallyOwned().SingleInstance();
            scopedContainerBuilder.RegisterType<ModuleLoggingStatus>().As<IModuleLoggingStatus>().ExternallyOwned().SingleInstance();
            scopedContainerBuilder.RegisterType<AgentUploadService>().As<IAgentUpload>().ExternallyOwned().SingleInstance();
            scopedContainerBuilder.RegisterType<LogCollectionService>().As<ILogCollection>().ExternallyOwned().SingleInstance();
            scopedContainerBuilder.RegisterType<SuiteDisplayNameProvider>().As<ISuiteDisplayNameProvider>().ExternallyOwned().SingleInstance();
            scopedContainerBuilder.RegisterType<SuiteFeatureProvider>().As<ISuiteFeatureProvider>().ExternallyOwned().SingleInstance();
            scopedContainerBuilder.RegisterType<AgentInterface>().As<IAgentInterface>().ExternallyOwned().SingleInstance();
            scopedContainerBuilder.RegisterType<AppHealthController>().As<IStartable>().As<IAppHealthController>().ExternallyOwned().SingleInstance();
            scopedContainerBuilder.RegisterType<BrowserNavigate>().As<IBrowserNavigate>().ExternallyOwned().SingleInstance();
            // NotifyIconManager is registered AsSelf so that Launch and the shutdown handler can
            // resolve it by its concrete type.
            scopedContainerBuilder.RegisterType<NotifyIconManager>().As<IStartable>().AsSelf().SingleInstance();
            scopedContainerBuilder.RegisterType<ShowMainWindow>().As<IStartable>().As<IConsoleWindowState>().SingleInstance();
            scopedContainerBuilder.RegisterType<AgentPolicyImpl>().As<IAgentPolicy>().SingleInstance();
            scopedContainerBuilder.RegisterType<UserOptIn>().As<IUserOptIn>().As<IStartable>().SingleInstance();
            scopedContainerBuilder.RegisterType<WelcomeEula>().As<IWelcomeEula>().SingleInstance();
            scopedContainerBuilder.RegisterType<TelemetryService>().As<IStartable>().SingleInstance();
            scopedContainerBuilder.RegisterType<IXVEVO.SecurityDashboard.Host.UI.Menu>().As<IMenu>().ExternallyOwned().SingleInstance();

            // Registrations without SingleInstance use Autofac's default of one new object per
            // resolve. That applies to every view and to the view models not marked
            // SingleInstance, such as HomeViewModel.
            scopedContainerBuilder.RegisterType<HomeView>().ExternallyOwned();
            scopedContainerBuilder.RegisterType<HomeViewModel>().ExternallyOwned();
            scopedContainerBuilder.RegisterType<StatusCardView>().ExternallyOwned();
            scopedContainerBuilder.RegisterType<StatusCardViewModel>().ExternallyOwned();
            scopedContainerBuilder.RegisterType<RequestUacView>().ExternallyOwned();
            scopedContainerBuilder.RegisterType<RequestUacViewModel>().SingleInstance().ExternallyOwned();
            scopedContainerBuilder.RegisterType<RootView>().ExternallyOwned();
            scopedContainerBuilder.RegisterType<RootViewModel>().SingleInstance().ExternallyOwned();
            scopedContainerBuilder.RegisterType<SettingsView>().ExternallyOwned();
            scopedContainerBuilder.RegisterType<SettingsViewModel>().SingleInstance().ExternallyOwned();
            scopedContainerBuilder.RegisterType<SecurityAlertsView>().ExternallyOwned();
            scopedContainerBuilder.RegisterType<SecurityAlertsViewModel>().SingleInstance().ExternallyOwned();
            scopedContainerBuilder.RegisterType<NotificationsView>().ExternallyOwned();
            scopedContainerBuilder.RegisterType<NotificationsViewModel>().SingleInstance().ExternallyOwned();
            scopedContainerBuilder.RegisterType<ModulesUnsupportedNotificationView>().ExternallyOwned();
            scopedContainerBuilder.RegisterType<ModulesUnsupportedNotificationViewModel>().SingleInstance().ExternallyOwned();
            scopedContainerBuilder.RegisterType<ModulesUnsupportedDetailsView>().ExternallyOwned();
            scopedContainerBuilder.RegisterType<ModulesUnsupportedDetailsViewModel>().SingleInstance().ExternallyOwned();
            scopedContainerBuilder.RegisterType<ModulesUnloadedNotificationView>().ExternallyOwned();
            scopedContainerBuilder.RegisterType<ModulesUnloadedNotificationViewModel>().SingleInstance().ExternallyOwned();
            scopedContainerBuilder.RegisterType<ModulesUnloadedDetailsView>().ExternallyOwned();
            scopedContainerBuilder.RegisterType<ModulesUnloadedDetailsViewModel>().SingleInstance().ExternallyOwned();
            scopedContainerBuilder.RegisterType<AlertDetailsBasicContentView>().ExternallyOwned();
            scopedContainerBuilder.RegisterType<AlertDetailsBasicContentViewModel>().ExternallyOwned();
            scopedContainerBuilder.RegisterType<SettingsGeneralView>().ExternallyOwned();
            scopedContainerBuilder.RegisterType<SettingsGeneralViewModel>().SingleInstance().ExternallyOwned();
            scopedContainerBuilder.RegisterType<SettingsSupportToolsView>().ExternallyOwned();
            scopedContainerBuilder.RegisterType<SettingsSupportToolsViewModel>().SingleInstance().ExternallyOwned();
            scopedContainerBuilder.RegisterType<SettingsAboutView>().ExternallyOwned();
            scopedContainerBuilder.RegisterType<SettingsAboutViewModel>().SingleInstance().ExternallyOwned();
            scopedContainerBuilder.RegisterType<SendReportDialogView>().ExternallyOwned();
            scopedContainerBuilder.RegisterType<SendReportDialogViewModel>().SingleInstance().ExternallyOwned();
            scopedContainerBuilder.RegisterType<OptInView>().ExternallyOwned();
            scopedContainerBuilder.RegisterType<WelcomeView>().ExternallyOwned();
            scopedContainerBuilder.RegisterType<ShutdownView>().ExternallyOwned();
            scopedContainerBuilder.RegisterType<MessageDialogView>().ExternallyOwned();

            // The paths are searched inside the scope's configuration, before the loader runs.
            IEnumerable<IModuleAssemblySearchResults> moduleAssemblySearchResults = assemblyLocator.FindModuleAssemblyPaths();

            const bool moduleAssemblyIsDownloadedFromInternet = false;
            const bool verifySupportedOrganizationName = true;

            // No extra trusted certificates are passed, so the loader gets an empty list.
            List<X509Certificate2> trustedModuleAssemblyCertificates = new();

            const bool verifyDigitalSignature = true;

            const bool enableSignatureTimestampChecks = false;

            // Loading runs with signature verification, organization-name checks and network
            // revocation checks on, and timestamp checks off. Any exception is logged and startup
            // continues with whatever LoadedAssemblies and LoadedModuleAssemblies report
            // afterwards.
            try
            {
                moduleAssemblyLoader.LoadModuleAssemblies(
                    _baseLifetimeScope,
                    moduleAssemblySearchResults,
                    verifyDigitalSignature,
                    verifySupportedOrganizationName,
                    enableSignatureTimestampChecks,
                    enableNetworkRevocationChecks: true,
                    moduleAssemblyIsDownloadedFromInternet,
                    trustedModuleAssemblyCertificates
                );
            }
            catch (Exception ex)
            {
                hostLogger.Error(ex, "Error trying to load ModuleAssemblyPaths");
            }

            // ViewFactory and ViewFactoryWithParams point back to this bootstrapper, so views are
            // created from the host and module scopes. Views are searched in the host assembly.
            ViewManagerConfig viewManagerConfig = new()
            {
                ViewFactory = GetInstance,
                ViewFactoryWithParams = GetInstanceWithParams,
                ViewAssemblies = new List<System.Reflection.Assembly> { typeof(App).Assembly }
            };
            // Module assemblies are appended after the host assembly, so any assembly the loader
            // accepted can supply views.
            viewManagerConfig.ViewAssemblies.AddRange(moduleAssemblyLoader.LoadedAssemblies);
            ViewManager viewManager = new(viewManagerConfig);

            scopedContainerBuilder.RegisterType<MessageBoxViewModel>().As<IMessageBoxViewModel>().ExternallyOwned();
            // One ViewManager instance serves both the SDK's IViewManager and Stylet's
            // IViewManager.
            scopedContainerBuilder.RegisterInstance(viewManager).As<IViewManager>();
            scopedContainerBuilder.RegisterInstance(viewManager).As<Stylet.IViewManager>();
        });

        // Each module assembly gets a child scope of the host scope that holds its modules'
        // registrations. Modules can therefore resolve host services while their own components
        // stay separate from other assemblies.
        IModuleLoader moduleLoader = _baseLifetimeScope.Resolve<IModuleLoader>();
        foreach (IModuleAssembly moduleAssembly in moduleAssemblyLoader.LoadedModuleAssemblies)
        {
            try
            {
                ILifetimeScope childLifetimeScope = _hostLifetimeScope.BeginLifetimeScope(scopedContainerBuilder =>
                {
                    foreach (IModuleInfo moduleInfo in moduleAssembly.ModuleInfos)
                    {
                        moduleInfo.RegisterComponents(scopedContainerBuilder);
                    }

                    // The callback runs once the child scope is built. It records the scope before
                    // calling LoadModules, which lets ModuleFactory find the scope for these
                    // module infos during loading.
                    scopedContainerBuilder.RegisterBuildCallback(lifetimeScope =>
                    {
                        // Dictionary.Add throws for an assembly that already has an entry, and the
                        // catch below handles that like any other load failure.
                        _lifetimeScopesByModuleAssembly.Add(moduleAssembly, lifetimeScope);

                        moduleLoader.LoadModules(moduleAssembly.ModuleInfos);
                    });
                });
            }
            catch (Exception ex)
            {
                // The logged name is the assembly that defines the IModuleAssembly implementation
                // type.
                hostLogger.Warning(ex, $"Unable to Load Modules from {{ModuleAssembly}}", moduleAssembly.GetType().Assembly.FullName);
                // Removing the entry keeps GetInstanceWithParams and ModuleFactory from using this
                // assembly's scope; the cleanup service then drops its loaded modules.
                _lifetimeScopesByModuleAssembly.Remove(moduleAssembly);
                IModuleCleanup moduleCleanup = _hostLifetimeScope.Resolve<IModuleCleanup>();
                moduleCleanup.RemoveLoadedModules(moduleAssembly);
            }
        }

        #region Start IStartWhenHostReady

        // The display order is refreshed after every module assembly has been processed and before
        // any module is started.
        _baseLifetimeScope.Resolve<IModuleDisplayOrder>()
            .RefreshModuleOrderList();

        // ToList takes a copy because the catch removes entries from the dictionary during this
        // loop, which would otherwise break the enumeration.
        foreach ((IModuleAssembly? moduleAssembly, ILifetimeScope lifetimeScope) in _lifetimeScopesByModuleAssembly.ToList())
        {
            try
            {
                // Components are started in the order Autofac returns them. The first one that
                // throws skips the rest of that assembly and removes the assembly.
                foreach (IStartWhenHostReady? startWhenHostReady in lifetimeScope.Resolve<IEnumerable<IStartWhenHostReady>>())
                {
                    startWhenHostReady.Start();
                }
            }
            catch (Exception ex)
            {
                hostLogger.Warning(ex, $"Unable to Start Modules from {{ModuleAssembly}}", moduleAssembly.GetType().Assembly.FullName);
                _lifetimeScopesByModuleAssembly.Remove(moduleAssembly);
                IModuleCleanup moduleCleanup = _hostLifetimeScope.Resolve<IModuleCleanup>();
                moduleCleanup.RemoveLoadedModules(moduleAssembly);
            }
        }

        #endregion Start IStartWhenHostReady
    }

    /// <summary>
    /// The override is async void, so WPF regains control at the first await that does not complete
    /// synchronously, and the remaining disposal continues afterwards.
    /// </summary>
    protected override async void OnExit(System.Windows.ExitEventArgs e)
    {
        BootstrapperLogger.Instance.Error("OnExit - Code: {Code}", e.ApplicationExitCode);

        // The toast handler is unhooked before the scopes are disposed, so a later activation
        // cannot resolve from them.
        ToastNotificationManagerCompat.OnActivated -= this.ToastNotification_OnActivated;

        if (this._baseLifetimeScope is not null)
        {
            await this._baseLifetimeScope.DisposeAsync();
        }

        if (this._hostLifetimeScope is not null)
        {
            await this._hostLifetimeScope.DisposeAsync();
        }

        foreach (ILifetimeScope lifetimeScope in this._lifetimeScopesByModuleAssembly.Values)
        {
            await lifetimeScope.DisposeAsync();
        }

        // Disposing releases this process's handle to the named mutex.
        this._mutex?.Dispose();

        base.Application.DispatcherUnhandledException -= this.Application_DispatcherUnhandledException;
        AppDomain.CurrentDomain.UnhandledException -= this.CurrentDomain_UnhandledException;
    }

    /// <summary>
    /// Runs after ConfigureBootstrapper. It shows the tray icon, then opens the main window unless
    /// the StartMinimized argument was given or agent policy says the console should not be shown.
    /// </summary>
    protected override void Launch()
    {
        GetInstance<NotifyIconManager>().TryShow();

        bool shouldShowConsoleWindow = GetInstance<IAgentPolicy>().ShouldShowConsoleWindow();

        if (!Args.Contains(SupportedArgs.StartMinimized) && shouldShowConsoleWindow)
        {
            IMessageQueue messageQueue = GetInstance<IMessageQueue>();
            messageQueue.Publish<ShowMainWindowMessage>();
            // This is the same message pair the watcher thread publishes when another instance
            // asks to be shown.
            messageQueue.Publish<ConsoleOpenedFromStartMenuMessage>();
        }
    }

    /// <summary>
    /// The DLL search path is changed first, and the exception handlers are attached before the
    /// single-instance check. CheckForSingleInstance may end the process, so the watcher thread and
    /// toast handler are only set up in the instance that keeps running.
    /// </summary>
    protected override void OnStart()
    {
        RemoveCurrentDirFromDllSearchOrder();

        base.Application.DispatcherUnhandledException += this.Application_DispatcherUnhandledException;
        AppDomain.CurrentDomain.UnhandledException += this.CurrentDomain_UnhandledException;

        BootstrapperLogger.Instance.Information(nameof(OnStart) + "()");

        CheckForSingleInstance();
        WatchForOtherInstance();

        ToastNotificationManagerCompat.OnActivated += this.ToastNotification_OnActivated;
    }

    #endregion Protected Methods

    #region Public Methods

    /// <summary>
    /// Stylet resolves views and services through this override, which passes no parameters.
    /// </summary>
    public override object GetInstance(Type type)
        => this.GetInstanceWithParams(type);

    /// <summary>
    /// Resolves from the host scope first and then from each module scope in the dictionary's
    /// enumeration order, returning the first match. Each supplied object becomes a TypedParameter
    /// keyed on its runtime type; for example, a supplied string fills a string constructor
    /// argument. An unregistered type throws ArgumentException. This needs the host scope built by
    /// ConfigureBootstrapper.
    /// </summary>
    public object GetInstanceWithParams(Type type, IEnumerable<object>? parameters = null)
    {
        // Null parameters give an empty list. Each supplied object must be non-null because
        // GetType is called on it.
        List<Parameter> parameterList = (parameters?.Select(x => new TypedParameter(x.GetType(), x)) ?? Enumerable.Empty<Parameter>()).ToList();
        if (_hostLifetimeScope.TryResolveService(new TypedService(type), parameterList, out object? instance))
        {
            return instance;
        }

        foreach (ILifetimeScope lifetimeScope in _lifetimeScopesByModuleAssembly.Values)
        {
            if (lifetimeScope.TryResolveService(new TypedService(type), parameterList, out instance))
            {
                return instance;
            }
        }

        throw new ArgumentException($"Unregistered type {type.FullName ?? "unknown"}.", nameof(type));
    }

    #endregion Public Methods

    #region Private Methods

    /// <summary>
    /// Typed wrapper over GetInstance that throws the same ArgumentException for an unregistered
    /// type.
    /// </summary>
    private T GetInstance<T>()
        => (T)GetInstance(typeof(T));

    /// <summary>
    /// Decides from the command-line args whether this process keeps running. Being a second
    /// instance, a shutdown request or a notification-uninstall request each end the process with
    /// exit code 0 here, after signalling the running instance or doing the requested work. For
    /// example, starting with the shutdown arg while another instance holds the mutex skips the
    /// show event, signals other processes to shut down, and exits.
    /// </summary>
    [ExcludeFromCodeCoverage]
    private void CheckForSingleInstance()
    {
        BootstrapperLogger.Instance.Verbose(nameof(CheckForSingleInstance) + "() Trace In");
        BootstrapperLogger.Instance.Information("Command Line Args: {args}", Args);

        bool startedToUninstallNotifications = Args.Contains(SupportedArgs.UninstallNotifications);
        bool startedToShutdown = Args.Contains(SupportedArgs.Shutdown);

        // Shutdown overrides StartMinimized, and any of the three args stops the console from
        // being shown. With no args, startedToShowConsole is true.
        bool startedToMinimize = Args.Contains(SupportedArgs.StartMinimized) && !startedToShutdown;
        bool startedToShowConsole = !startedToUninstallNotifications && !startedToShutdown && !startedToMinimize;

        // The mutex is named from the host SDK identifier's id, so instances share it. A name
        // without a Global prefix is scoped to the Windows session.
        _mutex = new Mutex(false, App.SdkIdentifier.Id.ToString());

        bool exiting = false;

        // detect existing instance by checking if the lockout already exists
        if (!_mutex.WaitOne(0, false))
        {
            BootstrapperLogger.Instance.Information("Application started while another instance is already running");

            exiting = true;

            // display the single instance back to the user
            if (startedToShowConsole)
            {
                BootstrapperLogger.Instance.Information("Requested to show console - showing console of original instance");

                BootstrapperLogger.Instance.Verbose("Sending _SHOW app event");
                // Setting the named auto-reset show event wakes the running instance's watcher
                // thread, which then publishes the show-window messages in that process.
                new EventWaitHandle(false, EventResetMode.AutoReset, SupportedAppEvents.Show).Set();
            }

            else if (startedToMinimize)
            {
                BootstrapperLogger.Instance.Information("Requested to start minimized - closing this instance");
            }
        }

        // check for shutdown - this section must not rely on DI
        if (startedToShutdown)
        {
            BootstrapperLogger.Instance.Information("Requested to shutdown - ensuring all other instances are closed before exiting");

            // This runs whether or not this process is the first instance, and before the exit
            // below.
            ShutdownApplicationInAllSessions();
        }

        // check for cleanup notifications - this section must not rely on DI
        if (startedToUninstallNotifications)
        {
            BootstrapperLogger.Instance.Information("Requested to cleanup notifications");

            ToastNotificationManagerCompat.Uninstall();
        }

        // exit app
        if (exiting || startedToShutdown || startedToUninstallNotifications)
        {
            BootstrapperLogger.Instance.Information($"Exiting App from {nameof(CheckForSingleInstance)}()");

            // The process ends here with code 0, still inside OnStart.
            Environment.Exit(0);
        }
        BootstrapperLogger.Instance.Verbose(nameof(CheckForSingleInstance) + "() Trace Out");
    }
    /// <summary>
    /// Signals the shutdown event once per other process with this process's name, then polls up to
    /// 20 times, one second apart, until none remain. The name count includes this process, hence
    /// the minus one. For example, with 3 matching processes it sets the event twice and waits for
    /// the count to reach 1. Errors are logged and the method returns.
    /// </summary>
    private static void ShutdownApplicationInAllSessions()
    {
        try
        {
            string applicationName = System.Diagnostics.Process.GetCurrentProcess().ProcessName;
            int otherProcessCount = System.Diagnostics.Process.GetProcessesByName(applicationName).Count() - 1;

            if (otherProcessCount > 0)
            {
                BootstrapperLogger.Instance.Verbose("Sending _SHUTDOWN app event {processes} times", otherProcessCount);

                for (int i = 0; i < otherProcessCount; i++)
                {
                    // The event is opened or created by this name each time. An auto-reset event
                    // stays signalled only until it releases one waiting thread.
                    new EventWaitHandle(false, EventResetMode.AutoReset, SupportedAppEvents.Shutdown).Set();
                }

                // Waits about 20 seconds at most; after that it logs how many remain and returns
                // without forcing anything.
                for (int i = 0; i < 20; i++)
                {
                    Thread.Sleep(TimeSpan.FromSeconds(1));
                    otherProcessCount = System.Diagnostics.Process.GetProcessesByName(applicationName).Count() - 1;
                    if (otherProcessCount < 1)
                    {
                        break;
                    }

                    BootstrapperLogger.Instance.Information("Detected multiple instances running - waiting for {processes} to exit", otherProcessCount);
                }

                BootstrapperLogger.Instance.Information("Finished waiting - {processes} other instances are running", otherProcessCount);
            }
        }
        catch (Exception ex)
        {
            BootstrapperLogger.Instance.Error(ex, $"Exception while trying to wait for other instances to close in {nameof(HostBootstrapper)}");
        }
    }

    [ExcludeFromCodeCoverage]
    private void WatchForOtherInstance()
    {
        // A background thread does not keep the process alive once the foreground threads end.
        Thread thread = new(this.WatchForOtherInstanceThread) { IsBackground = true };
        thread.Start();
    }

    [ExcludeFromCodeCoverage]
    private async void WatchForOtherInstanceThread()
    {
        BootstrapperLogger.Instance.Verbose(nameof(WatchForOtherInstanceThread) + "() Trace In");

        // Uses the same show event name that a second instance sets in CheckForSingleInstance.
        EventWaitHandle aboutToStartHandle = new(false, EventResetMode.AutoReset, SupportedAppEvents.Show);
        // This call may end the process if the shutdown event can be neither opened nor created.
        EventWaitHandle globalShutdownHandle = GetGlobalShutdownEvent();

        WaitHandle[] waitFor = new[] { aboutToStartHandle, globalShutdownHandle };
        int whichEvent = -1;

        while ((whichEvent = WaitHandle.WaitAny(waitFor)) != -1)
        {
            BootstrapperLogger.Instance.Information("App Event Received: {Index}", whichEvent);
            if (whichEvent == 0)
            {
                try
                {
                    BootstrapperLogger.Instance.Verbose("Received _SHOW app event");
                    if (GetInstance<IAgentPolicy>().ShouldShowConsoleWindow())
                    {
                        BootstrapperLogger.Instance.Verbose("Attempting to show console");
                        // Resolving the queue and publishing happen on the UI thread, and this
                        // thread does not wait for them.
                        Execute.OnUIThreadAsync(() =>
                        {
                            IMessageQueue msgPubQueue = GetInstance<IMessageQueue>();
                            msgPubQueue.Publish<ShowMainWindowMessage>();
                            msgPubQueue.Publish<ConsoleOpenedFromStartMenuMessage>();
                        });
                    }
                }
                catch (Exception ex)
                {
                    BootstrapperLogger.Instance.Error(ex, "Exception while handling _SHOW app event");
                }
            }
            else if (whichEvent == 1)
            {
                try
                {
                    BootstrapperLogger.Instance.Verbose("Received _SHUTDOWN app event");

                    bool windowOpen = false;
                    // WPF windows can only be read on the UI thread, so this thread blocks until
                    // the check has run there.
                    Execute.OnUIThreadSync(() =>
                    {
                        // The window counts as open only if it exists, is visible and is not
                        // minimized.
                        windowOpen = Application.MainWindow is not null && Application.MainWindow.Visibility == System.Windows.Visibility.Visible && (Application.MainWindow.WindowState != System.Windows.WindowState.Minimized);
                    });

                    if (windowOpen)
                    {
                        BootstrapperLogger.Instance.Verbose("Showing shutdown message before stopping process");
                        // The countdown is awaited before the elevated process is stopped, and
                        // ConfigureAwait(false) lets the rest continue without the UI context.
                        await GetInstance<IHostChildWindowManager>().ShowShutdownWindow(ShutdownMessageSeconds).ConfigureAwait(false);
                    }

                    // Only a SystemInterfaceProcess is killed; any other IProcessManager
                    // implementation is left running.
                    if (GetInstance<IProcessManager>() is SystemInterfaceProcess systemInterfaceProcess)
                    {
                        BootstrapperLogger.Instance.Verbose("Attempting to stop elevated process");
                        systemInterfaceProcess.Kill();
                    }

                    BootstrapperLogger.Instance.Verbose("Attempting to hide tray icon");
                    GetInstance<NotifyIconManager>().Dispose();
                }
                catch (Exception ex)
                {
                    BootstrapperLogger.Instance.Error(ex, "Exception while handling _SHUTDOWN app event");
                }

                BootstrapperLogger.Instance.Information($"Exiting App from {nameof(WatchForOtherInstanceThread)}()");
                // This exit runs even when the steps above throw, since the catch only logs.
                Environment.Exit(0);
            }
        }

        BootstrapperLogger.Instance.Verbose(nameof(WatchForOtherInstanceThread) + "() Trace Out");
    }

    /// <summary>
    /// Returns the named shutdown event. If it does not exist yet, it is created with a rule that
    /// lets the Everyone group wait on it (Synchronize) and set it (Modify). If opening or creating
    /// throws, it waits one second and tries to open it once more, and exits the process with code
    /// 0 if that also fails.
    /// </summary>
    private static EventWaitHandle GetGlobalShutdownEvent()
    {
        const int backoff = 1; // seconds

        EventWaitHandle? globalShutdownHandle;
        try
        {
            if (!EventWaitHandle.TryOpenExisting(SupportedAppEvents.Shutdown, out globalShutdownHandle))
            {
                BootstrapperLogger.Instance.Information("Global App Event doesn't exist - creating initial instance");
                EventWaitHandleAccessRule rule = new(
                    new System.Security.Principal.SecurityIdentifier(System.Security.Principal.WellKnownSidType.WorldSid, null),
                    EventWaitHandleRights.Synchronize | EventWaitHandleRights.Modify,
                    AccessControlType.Allow
                );
                EventWaitHandleSecurity eventWaitHandleSecurity = new();
                eventWaitHandleSecurity.AddAccessRule(rule);

                // Created non-signalled and auto-reset, the same mode in which other instances
                // open it by name.
                globalShutdownHandle = new EventWaitHandle(false, EventResetMode.AutoReset, SupportedAppEvents.Shutdown);
                globalShutdownHandle.SetAccessControl(eventWaitHandleSecurity);
            }
        }
        catch (Exception ex)
        {
            // creation of the event did not happen - most likely a race condition on restart
            // where this alt process gets killed but the event stays as still in use
            BootstrapperLogger.Instance.Error(ex, "Exception while creating Global App Event - possible race condition with another instance");
            // Null sends control to the single retry below.
            globalShutdownHandle = null;
        }

        if (globalShutdownHandle is null)
        {
            // backoff
            TimeSpan timeSpan = TimeSpan.FromSeconds(backoff);
            Thread.Sleep(timeSpan);

            BootstrapperLogger.Instance.Information("Attempting to open existing Global App Event again after {time}s", timeSpan.TotalSeconds);
            if (!EventWaitHandle.TryOpenExisting(SupportedAppEvents.Shutdown, out globalShutdownHandle))
            {
                // instance getting restarted by MSI - exit to allow MSI to continue
                BootstrapperLogger.Instance.Information($"Exiting App from {nameof(WatchForOtherInstanceThread)}()");
                Environment.Exit(0);
            }
        }

        // Not null here, since it was either opened, created or reopened, and the only other path
        // exits the process.
        return globalShutdownHandle;
    }

    #endregion Private Methods

    #region Private Classes / Records

    /// <summary>
    /// Lets the SDK module factory pick the lifetime scope for a module. It finds the loaded
    /// assembly that lists the module info, then looks up that assembly's scope in the shared
    /// dictionary.
    /// </summary>
    private sealed class ModuleFactory : IXVEVO.Honeycomb.Sdk.Win10.Modules.Hosts.ModuleFactory
    {
        private readonly IDictionary<IModuleAssembly, ILifetimeScope> _lifetimeScopesByModuleAssembly;
        private readonly IModuleAssemblyLoader _moduleAssemblyLoader;

        public ModuleFactory(IModuleAssemblyLoader moduleAssemblyLoader, IHostLogger hostLogger, IDictionary<IModuleAssembly, ILifetimeScope> lifetimeScopesByModuleAssembly)
            : base(moduleAssemblyLoader, hostLogger)
        {
            this._lifetimeScopesByModuleAssembly = lifetimeScopesByModuleAssembly;
            this._moduleAssemblyLoader = moduleAssemblyLoader;
        }

        protected override bool TryGetLifetimeScopeForModuleInfo(IModuleInfo moduleInfo, [NotNullWhen(true)] out ILifetimeScope? lifetimeScope)
        {
            lifetimeScope = null;

            foreach (IModuleAssembly moduleAssembly in this._moduleAssemblyLoader.LoadedModuleAssemblies)
            {
                if (moduleAssembly.ModuleInfos.Contains(moduleInfo))
                {
                    // Returns at the first assembly that lists the info. If that assembly has no
                    // scope, for example before its build callback ran or after it failed, the
                    // result is false, even when another assembly also lists the info.
                    return this._lifetimeScopesByModuleAssembly.TryGetValue(moduleAssembly, out lifetimeScope);
                }
            }

            // False when no loaded assembly lists this module info.
            return false;
        }
    }

    /// <summary>
    /// Logger that works without the container, built on first use from host settings loaded with
    /// newly created configuration objects. If building it throws, the inner logger stays null and
    /// every call does nothing.
    /// </summary>
    private sealed class BootstrapperLogger
    {
        #region Static Fields and Constants

        private static BootstrapperLogger? _instance;

        #endregion Static Fields and Constants

        #region Private Fields

        private readonly ILogger? _logger;

        #endregion Private Fields

        #region Private Constructors

        private BootstrapperLogger(ILogger? logger)
        {
            this._logger = logger;
        }

        #endregion Private Constructors

        #region Static Methods

        private static BootstrapperLogger Create()
        {
            ILogger? logger = null;
            try
            {
                SdkDirectoryResolver sdkDirectoryResolver = new();
                HostSettings settings = HostSettings.Load(new SdkConfigurationManager(sdkDirectoryResolver), sdkDirectoryResolver, CancellationToken.None);
                // The description gets a -bootstrapper suffix, which sets this logger's identifier
                // apart from the container's host logger.
                SdkIdentifier sdkIdentifier = new(Guid.Empty, SdkSystem.Host, Strings.SdkIdentifierDescription + "-bootstrapper");
                logger = BuildLogger(sdkDirectoryResolver, sdkIdentifier, settings).LogAssemblyInfo(global::System.Reflection.Assembly.GetExecutingAssembly());
            }
            catch
            {
                // ignored
            }

            // Even when setup failed, a wrapper with a null logger is returned, so callers never
            // need a null check.
            return new BootstrapperLogger(logger);
        }

        private static ILogger BuildLogger(ISdkDirectoryResolver resolver, SdkIdentifier sdkIdentifier, ILoggerSettings loggerSettings)
        {
            LoggerBuilder loggerBuilder = new LoggerBuilder();
            // Inserts [{ProcessId}] before the message, and only the console template uses it. For
            // example, a line reads [time LVL] [T:5] [1234] text.
            string outputTemplate = "[{UtcTimestamp:yyyy-MM-ddTHH:mm:ss.fffzzz} {Level:u3}] [T:{ThreadId}] {Message:lj}{NewLine}{Exception}".Replace("{Message:lj}", "[{ProcessId}] {Message:lj}");

            // Only the Stdout and File destinations add a sink. Any other value, or a file format
            // other than Compact or Plain, adds nothing beyond the enricher below.
            switch (loggerSettings.LogDestination)
            {
                case LogDestination.Stdout:
                    loggerBuilder.AddLoggerConfigurationAction(x =>
                        WellKnownPolicies.CreateHumanReadableDebug(loggerSettings.MinimumLogLevel, outputTemplate)
                            .Configure(x)
                    );
                    break;
                case LogDestination.File:
                    ISdkDirectories sdkDirectories = resolver.ResolveSdkDirectories(SdkRootDirectory.Host);

                    switch (loggerSettings.LogFormat)
                    {
                        case LogFormat.Compact:
                            loggerBuilder.AddLoggerConfigurationAction(x =>
                                    WellKnownPolicies.CreateCompactJsonFile(sdkDirectories, sdkIdentifier, loggerSettings.MinimumLogLevel, "[{UtcTimestamp:yyyy-MM-ddTHH:mm:ss.fffzzz} {Level:u3}] [T:{ThreadId}] {Message:lj}{NewLine}{Exception}")
                                        .Configure(x)
                            );
                            break;
                        case LogFormat.Plain:
                            loggerBuilder.AddLoggerConfigurationAction(x =>
                                    WellKnownPolicies.CreateHumanReadableFile(sdkDirectories, sdkIdentifier, loggerSettings.MinimumLogLevel, "[{UtcTimestamp:yyyy-MM-ddTHH:mm:ss.fffzzz} {Level:u3}] [T:{ThreadId}] {Message:lj}{NewLine}{Exception}")
                                        .Configure(x)
                            );
                            break;
                    }

                    break;
            }

            // The process id enricher is added for every destination and supplies the {ProcessId}
            // property used by the console template.
            loggerBuilder.AddLoggerConfigurationAction(x => x.Enrich.WithProcessId());

            // LoggingEnabled is passed to Build; the configuration actions above are added either
            // way.
            return loggerBuilder.Build(resolver, sdkIdentifier, loggerSettings.LoggingEnabled);
        }

        #endregion Static Methods

        #region Public Properties

        /// <summary>
        /// Created on first access and cached for the rest of the process.
        /// </summary>
        public static BootstrapperLogger Instance => _instance ??= Create();

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Every method forwards to the inner logger and does nothing when it is null.
        /// </summary>
        public void Error(Exception exception, string? messageTemplate = null, params object?[] propertyValues)
        {
            this._logger?.Error(exception, messageTemplate, propertyValues);
        }

        public void Error(string? messageTemplate = null, params object?[] propertyValues)
        {
            this._logger?.Error(messageTemplate, propertyValues);
        }

        public void Verbose(string? messageTemplate = null, params object?[] propertyValues)
        {
            this._logger?.Verbose(messageTemplate, propertyValues);
        }

        public void Information(string? messageTemplate = null, params object?[] propertyValues)
        {
            this._logger?.Information(messageTemplate, propertyValues);
        }

        #endregion Public Methods
    }

    #endregion Private Classes / Records
}
