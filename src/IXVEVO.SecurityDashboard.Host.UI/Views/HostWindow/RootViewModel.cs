/*
 * Acts as the host window's root view model, conducting one active screen at a time and switching
 * between the home, security alerts and settings pages when navigation messages arrive on the
 * in-process message queue. On activation it subscribes a handler for each navigation message, and
 * if no page is shown yet it publishes a home message so the dashboard appears first. On
 * deactivation it disposes those subscriptions. Most page handlers first ask whether the current
 * page may be left, then swap the active item, update the window title and sync the selected menu
 * index by finding the upper menu entry whose label matches. Help opens an external URL instead of
 * changing pages.
 */
using System.Diagnostics;
using System.Windows.Input;

using IXVEVO.Honeycomb.Sdk.Win10.Common;
using IXVEVO.Honeycomb.Sdk.Win10.Logging.Hosts;
using IXVEVO.Honeycomb.Sdk.Win10.Messaging.InProcess;
using IXVEVO.SecurityDashboard.Host.Services;
using IXVEVO.SecurityDashboard.Host.Services.AgentPolicy;
using IXVEVO.SecurityDashboard.Host.Services.Messages;
using IXVEVO.SecurityDashboard.Host.UI.ChildWindow;
using IXVEVO.SecurityDashboard.Host.UI.Resources;
using IXVEVO.SecurityDashboard.Sdk.Modules;
using IXVEVO.SecurityDashboard.Sdk.Services.Browser;
using IXVEVO.SecurityDashboard.Sdk.UI;
using IViewManager = IXVEVO.SecurityDashboard.Sdk.UI.IViewManager;

using JetBrains.Annotations;

using Stylet;

namespace IXVEVO.SecurityDashboard.Host.UI.Views.HostWindow;

public class RootViewModel : Conductor<IScreen>
{
    private readonly IHostLogger _hostLogger;
    private readonly IMessageQueue _messageQueue;
    private readonly IModuleLoader _moduleLoader;
    private readonly IViewManager _viewManager;
    private readonly ISettingsManager _settingsManager;
    private readonly IMenu _menu;
    private readonly IHostChildWindowManager _childWindowManager;
    private readonly IPreprocessorSettings _preprocessorSettings;
    private readonly IBrowserNavigate _browserNavigate;
    private readonly IAgentPolicy _agentPolicy;

    /// <summary>
    /// Created in OnActivate and disposed in OnDeactivate; it stays null until the first
    /// activation.
    /// </summary>
    private MessageQueueSubscriber? _messageQueueSubscriber;

    /// <summary>
    /// Bound menu selection index. Handlers set it to the position of the entry whose label matches
    /// the page now shown.
    /// </summary>
    private int _selectedMenuItemIndex;
    /// <summary>
    /// Starts as the dashboard label so the title is meaningful before the first home message is
    /// handled.
    /// </summary>
    private string _currentViewTitle = Strings.MenuItem_Dashboard;


    public RootViewModel(
        IModuleLoader moduleLoader,
        IViewManager viewManager,
        ISettingsManager settingsManager,
        IMessageQueue messageQueue,
        IHostLogger hostLogger,
        IMenu menuProvider,
        IHostChildWindowManager childWindowManager,
        IPreprocessorSettings preprocessorSettings,
        IBrowserNavigate browserNavigate,
        IAgentPolicy agentPolicy
    )
    {
        _moduleLoader = moduleLoader;
        _viewManager = viewManager;
        _settingsManager = settingsManager;
        _messageQueue = messageQueue;
        _hostLogger = hostLogger;
        _menu = menuProvider;
        _childWindowManager = childWindowManager;
        _preprocessorSettings = preprocessorSettings;
        _browserNavigate = browserNavigate;
        _agentPolicy = agentPolicy;
    }

    public RootViewModel()
    {
        if (Execute.InDesignMode == false)
        {
            // This constructor causes your Dependency Injection framework to think it can automatically build this VM
            ExceptionHelper.ThrowInvalidOperationException($"This constructor must only be called while in design mode.");
        }
    }

    public int SelectedMenuItemIndex
    {
        get => _selectedMenuItemIndex;
        set => SetAndNotify(ref _selectedMenuItemIndex, value);
    }

    public string ApplicationTitle => Strings.Title;

    public string CurrentViewTitle
    {
        // Non-release builds append the build type. For example, a title of Settings with a
        // non-release build type B shows "Settings (B Build)". The setter stores only the bare
        // title.
        get =>
            _preprocessorSettings.BuildType == BuildType.Release
                ? _currentViewTitle
                : $"{_currentViewTitle} ({_preprocessorSettings.BuildType} Build)";
        set => SetAndNotify(ref _currentViewTitle, value);
    }

    [UsedImplicitly]
    public Menu Menu => (Menu)_menu;

    /// <summary>
    /// Returns true for any page other than settings, including when nothing is active. Only the
    /// settings page can refuse to be left.
    /// </summary>
    private async Task<bool> AllowActiveMenuItemExit()
    {
        // not optimal that we check which settings page is active here, but it works
        return ActiveItem is not SettingsViewModel settingsVm || await settingsVm.AllowSettingsPageExit();
    }

    private async Task<bool> AllowOrRevertActiveMenuItemExit()
    {
        if (!await AllowActiveMenuItemExit())
        {
            // reset selected menu item index to previous menu item index
            SelectedMenuItemIndex = _menu.UpperItems.Select((item, index) => new { Item = item, Index = index })
                .First(i => i.Item.Label == Strings.MenuItem_Settings)
                .Index;
            return false;
        }

        return true;
    }

    private async void HandleHomeMessage(HomeMessage message)
    {
        // The exit check is awaited before anything changes, so a refused exit leaves the settings
        // page and its title untouched.
        if (!await AllowOrRevertActiveMenuItemExit())
        {
            return;
        }

        _hostLogger.Debug("Retrieving and displaying Home View Model");

        // Checked after the exit check; repeating the current page only logs and returns.
        if (ActiveItem is HomeViewModel)
        {
            _hostLogger.Debug("Skipping reactivation of HomeView since it is already activate");
            return;
        }
        
        // Passing false deactivates the previous page instead of closing it.
        ChangeActiveItem(_viewManager.GetViewModel<HomeViewModel>(), false);

        CurrentViewTitle = Strings.MenuItem_Dashboard;
        SelectedMenuItemIndex = _menu.UpperItems.Select((item, index) => new { Item = item, Index = index })
            .First(i => i.Item.Label == Strings.MenuItem_Dashboard)
            .Index;

        _hostLogger.Information("Displayed Home View Model");
    }

    private async void HandleAlertsMessage(AlertsMessage message)
    {
        // Check if we should show alerts page based on agent policy
        if (!_agentPolicy.ShouldShowAlerts())
        {
            _hostLogger.Debug("Alerts page is hidden by policy - ignoring request to show it");
            return;
        }

        if (!await AllowOrRevertActiveMenuItemExit())
        {
            return;
        }

        _hostLogger.Debug("Retrieving and displaying Security Alerts View Model");

        if (ActiveItem is SecurityAlertsViewModel)
        {
            _hostLogger.Debug("Skipping reactivation of SecurityAlertsView since it is already activated");
            return;
        }

        ChangeActiveItem(_viewManager.GetViewModel<SecurityAlertsViewModel>(), false);

        CurrentViewTitle = Strings.MenuItem_SecurityAlerts;
        SelectedMenuItemIndex = _menu.UpperItems.Select((item, index) => new { Item = item, Index = index })
            .First(i => i.Item.Label == Strings.MenuItem_SecurityAlerts)
            .Index;

        _hostLogger.Information("Displayed Security Alerts View Model");
    }

    /// <summary>
    /// No exit check is needed here. Only the settings page can refuse an exit, and when settings
    /// is already active this handler returns before changing anything.
    /// </summary>
    private void HandleSettingsMessage(SettingsMessage message)
    {
        _hostLogger.Debug("Retrieving and displaying Settings View Model");

        if (ActiveItem is SettingsViewModel)
        {
            _hostLogger.Debug("Skipping reactivation of SettingsView since it is already activate");
            return;
        }
        ChangeActiveItem(_viewManager.GetViewModel<SettingsViewModel>(), false);

        CurrentViewTitle = Strings.MenuItem_Settings;
        SelectedMenuItemIndex = _menu.UpperItems.Select((item, index) => new { Item = item, Index = index })
            .First(i => i.Item.Label == Strings.MenuItem_Settings)
            .Index;

        _hostLogger.Information("Displayed Settings View Model");
    }

    private void HandleHelpMessage(HelpMessage message)
    {
        // Focus is captured before opening the URL and restored afterwards, so keyboard focus goes
        // back to the element that held it.
        var currentFocus = Keyboard.FocusedElement;
        _browserNavigate.OpenUrl(new Uri(UrlConstants.HelpUrl));
        Keyboard.Focus(currentFocus);
    }

    private void HandleAboutMessage(AboutMessage message)
    {
        // About has no page of its own. It reuses the settings-tab path with the settings
        // manager's about tab id, including that path's exit check.
        HandleSettingsTabMessage(new SettingsTabMessage(_settingsManager.AboutTabId));
    }

    private async void HandleConfigureModuleMessage(ConfigureModuleMessage message)
    {
        // Uses the non-reverting check, so on refusal the menu selection is left wherever it
        // currently is.
        if (!await AllowActiveMenuItemExit())
        {
            return;
        }

        // Yields null when no configurable module has the identifier. SingleOrDefault throws if
        // two or more share it.
        var module = _moduleLoader.GetLoadedModules().OfType<IConfigurableModule>()
                         .SingleOrDefault(a => a.SdkIdentifier == message.SdkIdentifier);

        if (module == null)
        {
            _hostLogger.Warning("Failed to select module {@SdkIdentifier} because no module with that SDK identifier is loaded", message.SdkIdentifier);
            return;
        }

        _hostLogger.Debug("Retrieving and displaying view-model for module {@SdkIdentifier}", module.SdkIdentifier);

        var settingsVM = _viewManager.GetViewModel<SettingsViewModel>();

        // Unlike the other handlers, this one does not skip when settings is already active, so
        // the skip-elevation request below is still applied to the existing page.
        ChangeActiveItem(settingsVM, false);

        // Skip the next elevation request for the selected module since the user is actively trying to view that module
        settingsVM.SkipNextRequestElevation(message.SdkIdentifier.Id);

        CurrentViewTitle = Strings.MenuItem_Settings;
        // The module's page lives inside settings, so the Settings menu entry is selected.
        SelectedMenuItemIndex = _menu.UpperItems.Select((item, index) => new { Item = item, Index = index })
            .First(i => i.Item.Label == Strings.MenuItem_Settings)
            .Index;

        _hostLogger.Information("Displayed module {@SdkIdentifier}", module.SdkIdentifier);
    }

    private async void HandleSettingsTabMessage(SettingsTabMessage message)
    {
        if (!await AllowActiveMenuItemExit())
        {
            return;
        }

        var settingsVM = _viewManager.GetViewModel<SettingsViewModel>();

        // As with module configuration, settings is made active even if already shown, so the tab
        // id still reaches the skip-elevation call.
        ChangeActiveItem(settingsVM, false);

        // Skip the next elevation request for the selected tab since the user is actively trying to view said tab
        settingsVM.SkipNextRequestElevation(message.TabId);

        CurrentViewTitle = Strings.MenuItem_Settings;
        SelectedMenuItemIndex = _menu.UpperItems.Select((item, index) => new { Item = item, Index = index })
            .First(i => i.Item.Label == Strings.MenuItem_Settings)
            .Index;

        _hostLogger.Information("Displayed tab {@TabId}", message.TabId);
    }

    protected override void OnActivate()
    {
        base.OnActivate();

        _hostLogger.Information("Host main window activated");

        // Subscriptions are rebuilt on every activation and disposed on deactivation, so a
        // reactivated window holds one fresh set of handlers.
        _messageQueueSubscriber = new MessageQueueSubscriber(_messageQueue)
            .Subscribe<ConfigureModuleMessage>(ConfigureModuleMessage.MessageTypeId, HandleConfigureModuleMessage)
            .Subscribe<HomeMessage>(HomeMessage.MessageTypeId, HandleHomeMessage)
            .Subscribe<AlertsMessage>(AlertsMessage.MessageTypeId, HandleAlertsMessage)
            .Subscribe<SettingsMessage>(SettingsMessage.MessageTypeId, HandleSettingsMessage)
            .Subscribe<HelpMessage>(HelpMessage.MessageTypeId, HandleHelpMessage)
            .Subscribe<AboutMessage>(AboutMessage.MessageTypeId, HandleAboutMessage)
            .Subscribe<SettingsTabMessage>(SettingsTabMessage.MessageTypeId, HandleSettingsTabMessage);

        // Only the first activation, with no page yet, navigates home. Later reactivations keep
        // whatever page was last shown.
        if (ActiveItem is null)
        {
            _messageQueue.Publish<HomeMessage>();
        }
    }

    protected override void OnDeactivate()
    {
        // Unsubscribing before base deactivation stops further navigation messages from changing
        // pages once the window begins deactivating.
        _messageQueueSubscriber?.Dispose();

        _hostLogger.Information("Host main window deactivated");

        base.OnDeactivate();
    }
}
