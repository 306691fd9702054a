/*
 * Shows alerts from all modules, grouped by each alert's Filter string into AlertFilter entries
 * that carry counts. On activation it subscribes to AlertsUpdatedMessage, builds a view over
 * AllAlerts sorted newest first, and loads every module's alerts from the resolver. Per-module
 * lists in _moduleAlerts are changed under _lockObject, and AllAlerts is rebuilt from them after
 * each load. When a module reports an update, its old alerts are removed and filter counts reduced
 * before that module alone is reloaded. Deactivation unsubscribes and clears all three
 * collections, so the next activation starts empty.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Data;
using System.Windows.Threading;
using IXVEVO.Honeycomb.Sdk.Win10.Common;
using IXVEVO.Honeycomb.Sdk.Win10.Identifiers;
using IXVEVO.Honeycomb.Sdk.Win10.Messaging.InProcess;
using IXVEVO.SecurityDashboard.Host.UI.ChildWindow;
using IXVEVO.SecurityDashboard.Host.UI.Views.ChildWindow;
using IXVEVO.SecurityDashboard.Sdk.UI;
using IViewManager = IXVEVO.SecurityDashboard.Sdk.UI.IViewManager;
using Stylet;
using IXVEVO.SecurityDashboard.Host.Services.Alerts;
using IXVEVO.SecurityDashboard.Host.Services.Messages;
using IXVEVO.SecurityDashboard.Sdk.Modules;
using IXVEVO.SecurityDashboard.Sdk.Services.Alerts;
using Microsoft.Win32;


namespace IXVEVO.SecurityDashboard.Host.UI.Views.HostWindow
{
    /// <summary>
    /// SecurityAlertsViewModel is a ViewModel that handles the logic of the SecurityAlertsView.
    /// </summary>
    public class SecurityAlertsViewModel : Screen
    {
        private readonly IViewManager _viewManager;
        private readonly IHostChildWindowManager _childWindowManager;
        private readonly IMessageQueue _messageQueue;
        private readonly IAlertService _alertService;
        private readonly IAlertViewModelManager _alertViewModelManager;
        private readonly IAlertResolver _alertResolver;

        private MessageQueueSubscriber _messageQueueSubscriber;

        /// <summary>
        /// Keyed by module; each value is a List of IAlert. This is the source from which AllAlerts
        /// is rebuilt, and entries are added or removed under _lockObject.
        /// </summary>
        private readonly ConcurrentDictionary<SdkIdentifier, ICollection<IAlert>> _moduleAlerts = new ConcurrentDictionary<SdkIdentifier, ICollection<IAlert>>();

        private BindableCollection<AlertFilter> _alertFilters = new BindableCollection<AlertFilter>();

        private bool _gridVisible;

        private AlertItem _selectedAlert;
        /// <summary>
        /// Non-null only while a details dialog is open. UpdateAlerts reads it to close the dialog,
        /// so every access goes through _selectedAlertDialogViewLock.
        /// </summary>
        private AlertDetailsDialogView _selectedAlertDialogView;
        private bool _showingAlert;

        private bool _noAlertsTextVisible = true;

        private readonly object _lockObject = new object();
        private readonly object _selectedAlertDialogViewLock = new object();

        public SecurityAlertsViewModel(IViewManager viewManager, IHostChildWindowManager childWindowManager,
            IMessageQueue messageQueue, IAlertService alertService, IAlertViewModelManager alertViewModelManager, IAlertResolver alertResolver)
        {
            _viewManager = viewManager;
            _childWindowManager = childWindowManager;
            _messageQueue = messageQueue;
            _alertService = alertService;
            _alertViewModelManager = alertViewModelManager;
            _alertResolver = alertResolver;

            // Subscribed once per instance rather than per activation, so theme changes are also
            // handled while the screen is inactive, when AllAlerts is empty.
            SystemEvents.UserPreferenceChanged += SystemEvents_UserPreferenceChanged;
        }

        protected override void OnActivate()
        {
            base.OnActivate();
            
            _alertService.SetLastViewedTime();

            // A Basic Alert ViewModel is required for basic alerts, this just guarantees it's always registered since we can count on it.
            if (!_alertViewModelManager.AlertViewModels.ContainsKey(typeof(AlertBasic)))
            {
                _alertViewModelManager
                    .RegisterAlertViewModel<AlertBasic,AlertDetailsBasicContentViewModel>();
            }

            // A new subscriber is created on each activation; OnDeactivate disposes it.
            _messageQueueSubscriber = new MessageQueueSubscriber(_messageQueue)
                .Subscribe<AlertsUpdatedMessage>(AlertsUpdatedMessage.MessageTypeId, HandleAlertsUpdatedMessage);

            _messageQueue.Publish<AlertsViewedMessage>();

            // The sort path goes through AlertItem.Alert, so the display order does not depend on
            // the order in which AllAlerts is filled.
            AlertsView = CollectionViewSource.GetDefaultView(AllAlerts);
            AlertsView.SortDescriptions.Add(new SortDescription("Alert.DateTime", ListSortDirection.Descending));
            
            // With no identifier, every module's alerts are loaded.
            UpdateAlerts();
            
            if (_alertFilters.Count > 0)
            {
                _alertFilters[0].IsChecked = true;
                // The field is set directly, without a change notification; UpdateAlerts has
                // already set GridVisible through the property.
                _gridVisible = true;
            }

            // The filter predicate is assigned after the filters exist, so the first filtered pass
            // already has a checked filter.
            AlertsView.Filter = Filter;
        }

        protected override void OnDeactivate()
        {
            _messageQueueSubscriber?.Dispose();

            // The filters must be cleared along with the alerts: UpdateAlerts increments counts on
            // existing filters, so kept filters would count alerts twice on the next activation.
            AllAlerts.Clear();
            _alertFilters.Clear();
            _moduleAlerts.Clear();

            _alertService.SetLastViewedTime();

            base.OnDeactivate();
        }

        public BindableCollection<AlertItem> AllAlerts { get; } = new BindableCollection<AlertItem>();

        /// <summary>
        /// Gets or sets the visibility of the alert grid.
        /// </summary>
        public bool GridVisible
        {
            get => _gridVisible;
            set => SetAndNotify(ref _gridVisible, value);
        }

        /// <summary>
        /// Gets or sets the visibility of the "no alerts" text.
        /// </summary>
        public bool NoAlertsTextVisible
        {
            get => _noAlertsTextVisible;
            set => SetAndNotify(ref _noAlertsTextVisible, value);
        }

        private void AcquireLock()
        {
            Monitor.Enter(_lockObject);
        }

        private void ReleaseLock()
        {
            // This check keeps Exit from throwing when the current thread does not hold the lock.
            if (Monitor.IsEntered(_lockObject))
            {
                Monitor.Exit(_lockObject);
            }
        }

        /// <summary>
        /// Loads alerts for one module, or for all modules when sdkIdentifier is null, appending
        /// them to _moduleAlerts and updating filter counts. For a single module, the caller must
        /// first remove that module's old entry, or its alerts are appended twice. Example from
        /// empty: alerts with filters A, A and B create A (count 1, checked), raise A to 2, then
        /// create B with count 1.
        /// </summary>
        private void UpdateAlerts(SdkIdentifier sdkIdentifier = null)
        {
            var moduleAlerts = sdkIdentifier == null
                ? _alertResolver.GetAllAlerts()
                : new Dictionary<SdkIdentifier, IEnumerable<IAlert>> { [sdkIdentifier] = _alertResolver.GetAlerts(sdkIdentifier) };

            // Set when the selected alert is still present; a reload of one module leaves the
            // alerts of every other module in place, so their selected alert counts as present.
            var selectedAlertStillPresent = sdkIdentifier != null && SelectedAlert != null && SelectedAlert.ModuleId.Id != sdkIdentifier.Id;
            foreach (var (key, alerts) in moduleAlerts)
            {
                // True when the current selection belongs to the module being processed.
                var thisModule = SelectedAlert != null && SelectedAlert.ModuleId.Id == key.Id;
                foreach (var alert in alerts)
                {
                    if (!_alertFilters.Any(i => i.Name == alert.Filter))
                    {
                        // add new filter
                        var filter = new AlertFilter { Name = alert.Filter, TotalAlerts = 1 };
                        // The handler reacts to any property change, so both checking a filter and
                        // changing its count refresh the view.
                        filter.PropertyChanged += AlertFilter_PropertyChanged;
                        _alertFilters.Add(filter);

                        // Only the first filter ever created is checked automatically.
                        if (_alertFilters.Count == 1)
                        {
                            _alertFilters.First().IsChecked = true;
                        }
                    }
                    else
                    {
                        // update existing filter
                        var filter = _alertFilters.First(a => a.Name == alert.Filter);
                        // This raises PropertyChanged, which refreshes AlertsView on the UI
                        // thread.
                        filter.TotalAlerts++;
                    }

                    try
                    {
                        AcquireLock();
                        // The lookup, insert and append all happen under _lockObject, so two
                        // threads cannot create separate lists for one module.
                        if (!_moduleAlerts.TryGetValue(key, out _))
                        {
                            _moduleAlerts.TryAdd(key, new List<IAlert>());
                        }

                        _moduleAlerts[key].Add(alert);
                    }
                    finally
                    {
                        ReleaseLock();
                    }

                    // The selection is identified by module and timestamp because the rebuild
                    // creates new AlertItem objects; two alerts of one module with equal DateTime
                    // match the same selection.
                    if (thisModule && SelectedAlert?.DateTime == alert.DateTime)
                    {
                        selectedAlertStillPresent = true;
                    }
                }
            }

            // Every module's alerts are rewrapped, not just the reloaded one, so all icons are
            // converted again.
            RefreshAllAlerts();

            var noAlerts = AllAlerts.Count == 0;
            GridVisible = !noAlerts;
            NoAlertsTextVisible = noAlerts;

            // A dialog showing an alert that no longer exists is closed. After a full reload, only
            // a timestamp match keeps the dialog open.
            if (!selectedAlertStillPresent)
            {
                lock (_selectedAlertDialogViewLock)
                {
                    if (_selectedAlertDialogView != null)
                    {
                        // Runs synchronously on the UI thread while holding the dialog lock,
                        // because this method can be reached from the message handler.
                        _ = Application.Current.Dispatcher.Invoke(() => _selectedAlertDialogView.Close());
                    }
                }
            }
        }

        private void RefreshAllAlerts()
        {
            try
            {
                AcquireLock();
                AllAlerts.Clear();
                AllAlerts.AddRange(_moduleAlerts.SelectMany(m => m.Value.Select(x => new AlertItem(x, _alertViewModelManager, m.Key))));
            }
            finally
            {
                ReleaseLock();
            }
        }

        /// <summary>
        /// Example: the module had alerts A, A and B. Filter A drops by 2 and B by 1, then
        /// UpdateAlerts adds back the module's current alerts. A filter whose count reaches zero
        /// stays in the list.
        /// </summary>
        private void HandleAlertsUpdatedMessage(AlertsUpdatedMessage message)
        {
            var numAlertsFiltered = new Dictionary<string, int>();

            try
            {
                AcquireLock();
                if (_moduleAlerts.TryRemove(message.SdkIdentifier, out var alerts))
                {
                    foreach (var alert in alerts)
                    {
                        if (!numAlertsFiltered.ContainsKey(alert.Filter))
                        {
                            numAlertsFiltered.Add(alert.Filter, 0);
                        }
                        numAlertsFiltered[alert.Filter]++;
                    }
                    foreach (var filter in _alertFilters)
                    {
                        if (numAlertsFiltered.ContainsKey(filter.Name))
                        {
                            filter.TotalAlerts -= numAlertsFiltered[filter.Name];
                        }
                    }
                }
            }
            finally
            {
                ReleaseLock();
            }
            UpdateAlerts(message.SdkIdentifier);

            // The screen is showing the new alerts, so they are marked as viewed straight away.
            _alertService.SetLastViewedTime();
            _messageQueue.Publish<AlertsViewedMessage>();
        }

        private void AlertFilter_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Filter property changes can come from the message handler's thread, but the view
            // must be refreshed on the UI thread.
            Execute.OnUIThreadSync(() => AlertsView.Refresh());
        }

        #region Filter Methods

        /// <summary>
        /// An item passes when its alert's Filter equals the name of the first checked filter. With
        /// none checked, the name is null, so only alerts whose Filter is null pass.
        /// </summary>
        public bool Filter(object item)
        {
            var alert = ((AlertItem)item).Alert;
            if (alert == null)
            {
                return false;
            }

            var filterName = _alertFilters.FirstOrDefault(a => a.IsChecked)?.Name;
            return alert.Filter == filterName;
        }

        #endregion

        /// <summary>
        /// Design-time constructor; all services stay null.
        /// </summary>
        public SecurityAlertsViewModel()
        {
            if (!Execute.InDesignMode)
            {
                ExceptionHelper.ThrowInvalidOperationException(
                    $"This constructor must only be called while in design mode.");
            }
        }

        public ICollectionView AlertsView { get; set; }

        public BindableCollection<AlertFilter> Filters
        {
            get => _alertFilters;
            set => SetAndNotify(ref _alertFilters, value);
        }

        public AlertItem SelectedAlert
        {
            get => _selectedAlert;
            set
            {
                // Null assignments are ignored, so the last selection survives AllAlerts being
                // cleared and rebuilt, and UpdateAlerts can still find it.
                if (value != null)
                {
                    SetAndNotify(ref _selectedAlert, value);
                }
            }
        }

        public async void ShowDetails()
        {
            // _showingAlert keeps a second call from opening another dialog while the first is
            // still awaited.
            if (_showingAlert || SelectedAlert == null || !SelectedAlert.CanShowAlertDetails)
            {
                return;
            }

            _showingAlert = true;

            try
            {
                // Since we display alert details in a child window, we can't use IScreenState.ActivateItem to resolve a view model.
                // Also, since we want to support custom alert view models for alerts provided by modules, we can't just resolve type AlertDetailsContentViewModel.
                // Our workaround is to register a list of view models corresponding to the alert types, and then from the ViewManager, resolve the AlertDetailsContentViewModel
                // (specified by the Type the corresponding to the element's runtime type in _alertViewModelManager) with a sole constructor arg of the selected alert.
                // This process will throw if there is an error, which is fine - it will only cause us to miss displaying the alert's details.
                if (_alertViewModelManager.AlertViewModels.TryGetValue(SelectedAlert.Alert.GetType(), out var type))
                {
                    var viewModel = _viewManager.GetViewModel(type, new object[] {SelectedAlert.Alert});
                    var view = _viewManager.CreateAndBindViewForModelIfNecessary(viewModel);
                    lock (_selectedAlertDialogViewLock)
                    {
                        _selectedAlertDialogView = new AlertDetailsDialogView(SelectedAlert.TypeIcon,
                            SelectedAlert.Alert.Type, SelectedAlert.Alert.Source.DisplayText,
                            SelectedAlert.DateTimeString, view);
                    }
                    // Completes when the dialog closes; the field is then reset so later reloads
                    // no longer try to close it.
                    await _childWindowManager.ShowAlertDetailsDialog(_selectedAlertDialogView);
                    lock (_selectedAlertDialogViewLock)
                    {
                        _selectedAlertDialogView = null;
                    }
                }
            }
            catch
            {
                // ignored
            }
            // Reset after the catch as well, so a failed open does not block later calls.
            _showingAlert = false;
        }

        private void SystemEvents_UserPreferenceChanged(object sender, UserPreferenceChangedEventArgs e)
        {
            // Only theme-related preference changes reconvert the type icons.
            if (ThemeHelper.RequiresThemeChange(e.Category))
            {
                foreach (var alert in AllAlerts)
                {
                    alert.UpdateAlertIcon();
                }
            }
        }
    }
}
