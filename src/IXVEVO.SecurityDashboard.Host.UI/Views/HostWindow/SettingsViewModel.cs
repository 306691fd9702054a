/*
 * Runs the settings window: it lists the settings pages from the settings manager, leaving out
 * pages that report themselves empty, and shows the selected page's view. If a page type carries
 * SettingsRequireElevationAttribute and the connection is down, it shows a shared UAC request view
 * instead. Activation fills the list, restores the last selection and subscribes to module state
 * changes. Deactivation undoes these and remembers the index. Changing SelectedIndex deactivates
 * the old page and activates the new one, warning afterwards about unsaved changes. When the UAC
 * view model raises ElevationRequested, the current page is selected again with the elevation
 * check skipped once.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using IXVEVO.Honeycomb.Sdk.Win10.Common;
using IXVEVO.Honeycomb.Sdk.Win10.Messaging.InProcess;
using IXVEVO.SecurityDashboard.Host.Services;
using IXVEVO.SecurityDashboard.Sdk.Modules;
using IXVEVO.SecurityDashboard.Sdk.UI;
using IViewManager = IXVEVO.SecurityDashboard.Sdk.UI.IViewManager;
using IXVEVO.SecurityDashboard.Host.Services.Messages;
using IXVEVO.SecurityDashboard.Host.UI.ChildWindow;
using IXVEVO.SecurityDashboard.Host.UI.Resources;
using IXVEVO.SecurityDashboard.Sdk.UI.ChildWindow;
using Stylet;
using Autofac;
using ModuleState = IXVEVO.SecurityDashboard.Sdk.Modules.ModuleState;

namespace IXVEVO.SecurityDashboard.Host.UI.Views.HostWindow;

/// <summary>
/// One settings page entry: the module's page view model, kept untyped, plus the view currently
/// shown for it, which can be the UAC view rather than the page's own.
/// </summary>
public sealed class SettingsItemViewModel(string title, Guid id, object moduleViewModel) : PropertyChangedBase
{
    private readonly object _moduleViewModel = moduleViewModel;
    /// <summary>
    /// Set by ResolveSettingsItemViewModel; SetAndNotify lets the bound UI swap the displayed
    /// content.
    /// </summary>
    private UIElement? _view;


    public string Title { get; } = title;

    public Guid Id { get; } = id;

    public UIElement? View
    {
        get => _view;
        set => SetAndNotify(ref _view, value);
    }

    public object GetSettingsViewModel()
    {
        return _moduleViewModel;
    }
}

public sealed class SettingsViewModel : Screen
{
    private readonly IViewManager _viewManager;
    private readonly IConnection _connection;
    private readonly ISettingsManager _settingsManager;
    private readonly IMessageQueue _messageQueue;
    private readonly RequestUacViewModel _uacViewModel;
    private readonly IHostChildWindowManager _childWindowManager;

    private MessageQueueSubscriber? _messageQueueSubscriber;
    private int _selectedIndex;
    private int? _lastSelectedIndex;
    private BindableCollection<SettingsItemViewModel> _activeSettings = [];
    private bool _skipNextRequestElevation;

    public SettingsViewModel(IViewManager viewManager, IConnection connection, ISettingsManager settingsManager, IMessageQueue messageQueue, IHostChildWindowManager childWindowManager)
    {
        _viewManager = viewManager;
        _connection = connection;
        _messageQueue = messageQueue;
        _settingsManager = settingsManager;
        _childWindowManager = childWindowManager;
        // One UAC view model instance serves every page that needs elevation, so its
        // PropertyChanged is wired once here.
        _uacViewModel = _viewManager.GetViewModel<RequestUacViewModel>()!;
        _uacViewModel.PropertyChanged += ElevationRequested;
    }

    /// <summary>
    /// Design-time constructor only; outside design mode it throws, since none of the services
    /// would be set.
    /// </summary>
    public SettingsViewModel()
    {
        if (Execute.InDesignMode)
        {
            // DesignView constructor
        }
        else
        {
            // Non design view constructor
            ExceptionHelper.ThrowInvalidOperationException(
                "This constructor must only be called while in design mode.");
        }
    }

    protected override void OnActivate()
    {
        // Populate plugin settings options
        RefreshActiveSettingsItems();

        // Select the selected view model on first open of the window
        ResolveSettingsItemViewModel();

        // Resume selected window, if the page list still holds it
        if (_lastSelectedIndex >= 0 && _lastSelectedIndex < ActiveSettingsItems.Count)
        {
            SelectedIndex = _lastSelectedIndex.Value;
        }

        // Subscribing after the list is built means a Swapped or Unloaded module rebuilds a
        // complete list.
        _messageQueueSubscriber = new MessageQueueSubscriber(_messageQueue)
            .Subscribe<ModuleStateChangeMessage>(ModuleStateChangeMessage.MessageTypeId, HandleStateChange);
    }

    protected override void OnDeactivate()
    {
        _messageQueueSubscriber?.Dispose();
        // Kept so the next OnActivate can restore it, provided the rebuilt list is still long
        // enough.
        _lastSelectedIndex = SelectedIndex;

        // With an empty list SelectedIndex can be -1, so indexing is guarded.
        if (ActiveSettingsItems.Any())
        {
            ScreenHelper.TryDeactivate(ActiveSettingsItems[SelectedIndex].GetSettingsViewModel());
        }

        ActiveSettingsItems.Clear();
    }

    public BindableCollection<SettingsItemViewModel> ActiveSettingsItems
    {
        get => _activeSettings;
        set => SetAndNotify(ref _activeSettings, value);
    }

    private void RefreshActiveSettingsItems()
    {
        // The current page is deactivated before Clear so it is not left active after the list is
        // rebuilt.
        if (ActiveSettingsItems.Any())
        {
            ScreenHelper.TryDeactivate(ActiveSettingsItems[SelectedIndex].GetSettingsViewModel());
        }

        ActiveSettingsItems.Clear();
        foreach (var setting in _settingsManager.GetSettings())
        {
            // Only pages implementing INeoSettingPage can be dropped; any other page is always
            // listed.
            if (setting.GetSettingsViewModel() is INeoSettingPage settingPage && settingPage.IsEmpty())
            {
                continue;
            }

            ActiveSettingsItems.Add(setting);
        }

        // When every page is empty no page is selected, as the setter takes a negative index.
        SelectedIndex = ActiveSettingsItems.Any() ? 0 : -1;

        if (ActiveSettingsItems.Any())
        {
            ScreenHelper.TryActivate(ActiveSettingsItems[SelectedIndex].GetSettingsViewModel());
        }
    }

    /// <summary>
    /// Negative values mean no selection and are accepted; values at or past Count throw, e.g. with
    /// 3 pages, 3 throws and -1 passes.
    /// </summary>
    public int SelectedIndex
    {
        get => _selectedIndex;
        set
        {
            var count = ActiveSettingsItems.Count;
            if (value >= count)
            {
                throw new ArgumentException($"{value} is not a valid index");
            }

            var oldSelectedIndex = _selectedIndex;
            string? originalTitle = "";
            var promptForSave = false;
            if (_selectedIndex >= 0 && _selectedIndex < count)
            {
                var originalContent = ActiveSettingsItems[_selectedIndex];
                originalTitle = originalContent.Title;
                // The prompt is decided before switching: only for a move to another non-negative
                // index when the old page's ConfirmExit returns true. The switch itself is never
                // blocked.
                promptForSave = value >= 0 && value != _selectedIndex && originalContent.GetSettingsViewModel() is ICanConfirmExit exit && exit.ConfirmExit();
            }

            // The field is updated before ResolveSettingsItemViewModel runs, because that method
            // reads SelectedIndex.
            SetAndNotify(ref _selectedIndex, value);
            
            if (oldSelectedIndex >= 0 && oldSelectedIndex < ActiveSettingsItems.Count)
            {
                ScreenHelper.TryDeactivate(ActiveSettingsItems[oldSelectedIndex].GetSettingsViewModel());
            }

            ResolveSettingsItemViewModel();
            if (_selectedIndex >= 0)
            {
                ScreenHelper.TryActivate(ActiveSettingsItems[_selectedIndex].GetSettingsViewModel());
            }

            if (promptForSave)
            {
                // The task is not awaited, so the setter returns at once; the dialog is marshalled
                // onto the UI dispatcher.
                Task.Run(async () =>
                {
                    var dispatcher = Application.Current.Dispatcher;
                    await dispatcher.Invoke<Task>(async () =>
                    {
                        var content = string.Format(Strings.UnsavedChangesWarning, originalTitle);
                        await _childWindowManager.ShowMessageDialog(Strings.WarningWindowName, content, MessageDialogParameters.SimpleWarning());
                    });
                });
            }
        }
    }

    /// <summary>
    /// Unlike the setter, this asks before leaving and reports the choice. For an empty list or
    /// index -1, ElementAtOrDefault yields null and the result is true.
    /// </summary>
    public async Task<bool> AllowSettingsPageExit()
    {
        var currentPage = ActiveSettingsItems.ElementAtOrDefault(SelectedIndex)?.GetSettingsViewModel();

        if (currentPage is not ICanConfirmExit exit || !exit.ConfirmExit()) return true;

        var result = await _childWindowManager.ShowMessageDialog(Strings.WarningWindowName, Strings.UnsavedChangesConfirmation, MessageDialogParameters.SimpleConfirmation());
        return result.Response == MessageDialogResult.MessageDialogResponse.Ok;
    }

    /// <summary>
    /// The flag makes the next resolve show the page's own view. First throws if no listed page has
    /// this id.
    /// </summary>
    public void SkipNextRequestElevation(Guid settingId)
    {
        _skipNextRequestElevation = true;
        SelectedIndex = ActiveSettingsItems.Select((item, i) => new { Item = item, Index = i })
            .First(i => i.Item.Id == settingId).Index;
    }

    private void ElevationRequested(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (e.PropertyName != nameof(RequestUacViewModel.ElevationRequested)) return;

        // Selecting the same index again gives promptForSave false, since value equals
        // _selectedIndex. The page is deactivated and reactivated, and with the flag set the
        // page's own view replaces the UAC view.
        SkipNextRequestElevation(ActiveSettingsItems[SelectedIndex].Id);
    }

    private void ResolveSettingsItemViewModel()
    {
        if (!ActiveSettingsItems.Any()) return;

        var selectedItem = ActiveSettingsItems[SelectedIndex];

        var requiresAccess = false;
        if (!_skipNextRequestElevation)
        {
            // The attribute lookup includes attributes inherited from base types of the page view
            // model.
            requiresAccess = selectedItem.GetSettingsViewModel().GetType().GetCustomAttributes(typeof(SettingsRequireElevationAttribute), true).Any();
        }

        if (requiresAccess && !_connection.IsConnected())
        {
            selectedItem.View = _viewManager.CreateAndBindViewForModelIfNecessary(_uacViewModel);
        }
        else
        {
            selectedItem.View = _viewManager.CreateAndBindViewForModelIfNecessary(selectedItem.GetSettingsViewModel());
        }

        // Cleared on every call, so a skip covers exactly one resolve.
        _skipNextRequestElevation = false;
    }

    private void HandleStateChange(ModuleStateChangeMessage message)
    {
        // Other module states leave the list alone; a refresh resets the selection to the first
        // page.
        if (message.CurrentState != ModuleState.Swapped && message.CurrentState != ModuleState.Unloaded)
            return;

        RefreshActiveSettingsItems();
    }
}
