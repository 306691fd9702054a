/*
 * Maintains the host window's notification area: a rank-ordered, bindable list of quick-action
 * items. The items come from module notifications and from host-generated entries for opt-in,
 * unread alerts, and unsupported or unloaded modules. On activation it loads the provider's
 * current notifications, subscribes to message-queue messages and the opt-in change event, and
 * runs each host check; on deactivation it unhooks those and empties the list. Additions and
 * updates go through AddOrUpdateQuickActionItem and removals through RemoveQuickActionItem; both
 * change the list on the UI thread and then renumber every item. The public handler methods turn
 * UI commands on an item into its own event handlers or into navigation messages.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using IXVEVO.Honeycomb.Sdk.Win10.Identifiers;
using IXVEVO.Honeycomb.Sdk.Win10.Logging.Hosts;
using IXVEVO.Honeycomb.Sdk.Win10.Messaging.InProcess;
using IXVEVO.SecurityDashboard.Host.Services;
using IXVEVO.SecurityDashboard.Host.Services.AgentPolicy;
using IXVEVO.SecurityDashboard.Host.Services.AgentSettings;
using IXVEVO.SecurityDashboard.Host.Services.Messages;
using IXVEVO.SecurityDashboard.Host.UI.Resources;
using IXVEVO.SecurityDashboard.Host.UI.Views.Notifications;
using IXVEVO.SecurityDashboard.Sdk.Modules;
using IXVEVO.SecurityDashboard.Sdk.Services;
using IXVEVO.SecurityDashboard.Sdk.Services.Alerts;
using IXVEVO.SecurityDashboard.Sdk.Services.AppHealth;
using IXVEVO.SecurityDashboard.Sdk.UI;
using IViewManager = IXVEVO.SecurityDashboard.Sdk.UI.IViewManager;
using Stylet;

namespace IXVEVO.SecurityDashboard.Host.UI.Views.HostWindow
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// The screen lifecycle drives the list: OnActivate fills it and starts listening, and
    /// OnDeactivate stops listening and clears it, so each activation rebuilds the list from
    /// scratch.
    /// </summary>
    public sealed class NotificationsViewModel : Screen
    {
        private readonly IHostLogger _hostLogger;
        private readonly IMessageQueue _messageQueue;
        private readonly IAppHealthController _appHealthController;
        private readonly IViewManager _viewManager;
        private readonly INotificationAreaProvider _notificationAreaProvider;
        private readonly IAgentPolicy _agentPolicy;
        private readonly IUserOptIn _userOptIn;
        private readonly ISettingsManager _settingsManager;
        private readonly IModuleDisplayOrder _moduleDisplayOrder;
        private readonly ISuiteFeatureProvider _suiteFeatureProvider;
        private readonly IAlertService _alertService;
        private readonly IHostSettings _hostSettings;
        private readonly IUnsupportedAssemblies _unsupportedAssemblies;
        private readonly IUnloadedAssemblies _unloadedAssemblies;
        /// <summary>
        /// Created in OnActivate and disposed in OnDeactivate; it is null until the first
        /// activation, hence the null-conditional dispose.
        /// </summary>
        private MessageQueueSubscriber _messageQueueSubscriber;
        private ApplicationHealth _currentAppHealth;
        /// <summary>
        /// Kept in ascending DisplayRank order; an item is identified by its SdkIdentifier together
        /// with its NotificationId.
        /// </summary>
        private BindableCollection<QuickActionNotification> _quickActionNotifications;

        /// <summary>
        /// Each instance gets fresh Guids for its alerts and opt-in items, and the Guid string
        /// doubles as the NotificationId, so the add and remove calls for one of these items
        /// address the same entry.
        /// </summary>
        private readonly SdkIdentifier _alertsNotificationId = new SdkIdentifier(Guid.NewGuid(), default(SdkSystem), Resources.Strings.SdkIdentifierDescription);
        private readonly SdkIdentifier _optInNotificationId = new SdkIdentifier(Guid.NewGuid(), default(SdkSystem), Resources.Strings.SdkIdentifierDescription);

        /// <summary>
        /// Chosen in AddOrUpdateQuickActionItem from the notification's runtime type; it drives the
        /// Is* flags the view binds to.
        /// </summary>
        public enum NotificationAreaActionType
        {
            Informative,
            Interactive,
            Custom,
            Alert,
            OptIn
        }

        /// <summary>
        /// Bindable item for one notification; its properties raise change notifications, so an
        /// in-place update through UpdateFrom refreshes the bound view.
        /// </summary>
        public class QuickActionNotification : PropertyChangedBase
        {
            private SdkIdentifier _sdkIdentifier;
            private string _notificationImageSource;
            private string _notificationText;
            private string _notificationButtonContent;
            private EventHandler _navigationHandler;
            private EventHandler _closeHandler;
            private UIElement _customView;
            private uint _displayRank;
            private uint _displayIndex;
            private NotificationAreaActionType _actionType;
            private NotificationAreaSeverityType _severity;

            /// <summary>
            /// Copies the display content, handlers, view, type and severity, but not
            /// SdkIdentifier, NotificationId or DisplayRank, so an updated item keeps its identity
            /// and its place in the list even if the new notification would rank differently.
            /// </summary>
            public void UpdateFrom(QuickActionNotification other)
            {
                NotificationImageSource = other.NotificationImageSource;
                NotificationText = other.NotificationText;
                NotificationButtonContent = other.NotificationButtonContent;
                NavigationHandler = other.NavigationHandler;
                CloseHandler = other.CloseHandler;
                CustomView = other.CustomView;
                ActionType = other.ActionType;
                Severity = other.Severity;
            }

            public SdkIdentifier SdkIdentifier
            {
                get => _sdkIdentifier;
                set => SetAndNotify(ref _sdkIdentifier, value);
            }

            /// <summary>
            /// Plain auto-property without change notification; it is set once at creation and used
            /// with SdkIdentifier to find an item for update or removal.
            /// </summary>
            public string NotificationId { get; set; }

            public string NotificationImageSource
            {
                get => _notificationImageSource;
                set => SetAndNotify(ref _notificationImageSource, value);
            }

            public string NotificationText
            {
                get => _notificationText;
                set => SetAndNotify(ref _notificationText, value);
            }

            public string NotificationButtonContent
            {
                get => _notificationButtonContent;
                set => SetAndNotify(ref _notificationButtonContent, value);
            }

            public EventHandler NavigationHandler
            {
                get => _navigationHandler;
                set => SetAndNotify(ref _navigationHandler, value);
            }

            public EventHandler CloseHandler
            {
                get => _closeHandler;
                set
                {
                    // ShowCloseButton is derived from CloseHandler, so its change is raised here
                    // as well.
                    SetAndNotify(ref _closeHandler, value);
                    NotifyOfPropertyChange(nameof(ShowCloseButton));
                }
            }

            /// <summary>
            /// Whether to show the close button or not
            /// Internal use only.
            /// </summary>
            public bool ShowCloseButton => CloseHandler != null;

            public UIElement CustomView
            {
                get => _customView;
                set => SetAndNotify(ref _customView, value);
            }

            /// <summary>
            /// Lower ranks appear earlier: 0 for host custom items, 1 for opt-in, 2 for alerts, the
            /// module order plus 10 otherwise, or uint.MaxValue when the module has that rank.
            /// </summary>
            public uint DisplayRank
            {
                get => _displayRank;
                set => SetAndNotify(ref _displayRank, value);
            }

            /// <summary>
            /// Receives the 1-based position from RenumberQuickActions; only AccessibleName reads
            /// it, so only that change is raised.
            /// </summary>
            public void SetDisplayIndex(uint index)
            {
                _displayIndex = index;
                NotifyOfPropertyChange(nameof(AccessibleName));
            }

            /// <summary>
            /// Formats the display index into the localized name; for example, the third item in
            /// the list gets index 3.
            /// </summary>
            public string AccessibleName => string.Format(Strings.QuickActionNotificationName, _displayIndex);

            public NotificationAreaActionType ActionType
            {
                get => _actionType;
                set
                {
                    SetAndNotify(ref _actionType, value);
                    // The Is* flags are derived from ActionType, so their changes are raised here.
                    NotifyOfPropertyChange(nameof(IsPlainText));
                    NotifyOfPropertyChange(nameof(IsButton));
                    NotifyOfPropertyChange(nameof(IsCustomView));
                    NotifyOfPropertyChange(nameof(IsAlert));
                    NotifyOfPropertyChange(nameof(IsOptIn));
                    NotifyOfPropertyChange(nameof(IsOptInOrAlert));
                    NotifyOfPropertyChange(nameof(IsMessage));
                }
            }

            public NotificationAreaSeverityType Severity
            {
                get => _severity;
                set => SetAndNotify(ref _severity, value);
            }

            public bool IsPlainText => ActionType == NotificationAreaActionType.Informative;
            public bool IsButton => ActionType == NotificationAreaActionType.Interactive;
            public bool IsCustomView => ActionType == NotificationAreaActionType.Custom;
            public bool IsAlert => ActionType == NotificationAreaActionType.Alert;
            public bool IsOptIn => ActionType == NotificationAreaActionType.OptIn;
            public bool IsOptInOrAlert => IsOptIn || IsAlert;
            /// <summary>
            /// True for the three types shown as text, Informative, Alert and OptIn; Interactive
            /// and Custom items are not messages.
            /// </summary>
            public bool IsMessage => IsPlainText || IsAlert || IsOptIn;
        }

        /// <summary>
        /// Only stores dependencies and creates an empty list; nothing is loaded or subscribed
        /// until activation.
        /// </summary>
        public NotificationsViewModel(IHostLogger hostLogger,
                                      IMessageQueue messageQueue,
                                      IAppHealthController appHealthController,
                                      IViewManager viewManager,
                                      INotificationAreaProvider notificationAreaProvider,
                                      IAgentPolicy agentPolicy,
                                      IUserOptIn userOptIn,
                                      ISettingsManager settingsManager,
                                      IModuleDisplayOrder moduleDisplayOrder,
                                      ISuiteFeatureProvider suiteFeatureProvider,
                                      IAlertService alertService,
                                      IHostSettings hostSettings,
                                      IUnsupportedAssemblies unsupportedAssemblies,
                                      IUnloadedAssemblies unloadedAssemblies)
        {
            _hostLogger = hostLogger;
            _messageQueue = messageQueue;
            _appHealthController = appHealthController;
            _viewManager = viewManager;
            _notificationAreaProvider = notificationAreaProvider;
            _agentPolicy = agentPolicy;
            _userOptIn = userOptIn;
            _settingsManager = settingsManager;
            _moduleDisplayOrder = moduleDisplayOrder;
            _suiteFeatureProvider = suiteFeatureProvider;
            _alertService = alertService;
            _hostSettings = hostSettings;
            _unsupportedAssemblies = unsupportedAssemblies;
            _unloadedAssemblies = unloadedAssemblies;
            _quickActionNotifications = new BindableCollection<QuickActionNotification>();
        }

        /// <summary>
        /// The setter replaces the collection and notifies; the methods here always reach the
        /// current instance through this property.
        /// </summary>
        public BindableCollection<QuickActionNotification> QuickActionNotifications
        {
            get => _quickActionNotifications;
            set => SetAndNotify(ref _quickActionNotifications, value);
        }

        /// <summary>
        /// Refreshed from the controller on activation and on every AppHealthMessage.
        /// </summary>
        public ApplicationHealth AppHealth
        {
            get => _currentAppHealth;
            set => SetAndNotify(ref _currentAppHealth, value);
        }

        /// <summary>
        /// Reads health and loads the existing notifications before subscribing, then hooks opt-in
        /// changes and runs the host checks, which add their items through the same add path.
        /// </summary>
        protected override void OnActivate()
        {
            AppHealth = _appHealthController.GetCurrentAppHealth();

            ActivateQuickActionNotificationItems();

            _messageQueueSubscriber = new MessageQueueSubscriber(_messageQueue)
                .Subscribe<AppHealthMessage>(AppHealthMessage.MessageTypeId, HandleAppHealthMessage)
                .Subscribe<AddOrUpdateQuickActionNotificationAreaMessage>(
                    AddOrUpdateQuickActionNotificationAreaMessage.MessageTypeId, HandleAddOrUpdateQuickActionNotificationAreaMessage)
                .Subscribe<RemoveQuickActionNotificationAreaMessage>(RemoveQuickActionNotificationAreaMessage.MessageTypeId, HandleRemoveQuickActionNotificationAreaMessage)
                .Subscribe<AlertsUpdatedMessage>(AlertsUpdatedMessage.MessageTypeId, HandleAlertsUpdatedMessage)
                .Subscribe<AlertsViewedMessage>(AlertsViewedMessage.MessageTypeId, HandleAlertsViewedMessage);

            // Hooked before the opt-in check runs; the opt-in item is shown only when the suite
            // lacks the PrivacyNotice feature and the user has not opted in.
            _userOptIn.OnChange += UserOptInChanged;

            // Add/Remove Opt In items
            CheckOptInQuickAction(!_suiteFeatureProvider.Features.HasFlag(SuiteFeatureFlags.PrivacyNotice) && !_userOptIn.GetUserOptIn());

            // Add View New Alerts Quick Action if necessary
            CheckNewAlertsQuickAction();

            // Add unsupported module warning if necessary
            CheckUnsupportedModulesQuickAction();

            // Add unloaded module warning if necessary
            CheckUnloadedModulesQuickAction();
        }

        /// <summary>
        /// Reverses OnActivate: unhooks the opt-in event, deactivates every custom view and removes
        /// every item, then disposes the subscriber.
        /// </summary>
        protected override void OnDeactivate()
        {
            _userOptIn.OnChange -= UserOptInChanged;

            DeactivateQuickActionNotificationItems();
            _messageQueueSubscriber?.Dispose();
        }

        /// <summary>
        /// The message payload is not used; health is always re-read from the controller.
        /// </summary>
        private void HandleAppHealthMessage(AppHealthMessage message)
        {
            AppHealth = _appHealthController.GetCurrentAppHealth();

            _hostLogger.Debug("Updated App Health in Notifications Area - Health: {Health}", AppHealth);
        }

        /// <summary>
        /// Each module's notifications are copied with ToImmutableList before iterating, so the
        /// loop runs over a snapshot; each one takes the normal add-or-update path, which renumbers
        /// after every item.
        /// </summary>
        private void ActivateQuickActionNotificationItems()
        {
            foreach (var (sdkIdentifier, notifications) in _notificationAreaProvider.GetNotifications())
            {
                notifications.ToImmutableList().ForEach(n => { AddOrUpdateQuickActionItem(sdkIdentifier, n); });
            }
        }

        /// <summary>
        /// Iterates a ToList copy because items are removed from the live collection inside the
        /// loop.
        /// </summary>
        private void DeactivateQuickActionNotificationItems()
        {
            foreach (var item in QuickActionNotifications.ToList())
            {
                ScreenHelper.TryDeactivate(item.CustomView);

                QuickActionNotifications.Remove(item);
            }
        }

        /// <summary>
        /// The pre-increment makes indices start at 1: three items get 1, 2 and 3.
        /// </summary>
        private void RenumberQuickActions()
        {
            uint i = 0;
            foreach (var notification in QuickActionNotifications.ToList())
            {
                notification.SetDisplayIndex(++i);
            }
        }

        /// <summary>
        /// Builds a fresh item from the notification and picks its type and rank from the runtime
        /// type. Then, on the UI thread, it either updates the matching existing item in place or
        /// inserts the new one by rank, and finally renumbers.
        /// </summary>
        private void AddOrUpdateQuickActionItem(SdkIdentifier sdkIdentifier, Notification notification)
        {
            var quickAction = new QuickActionNotification
            {
                SdkIdentifier = sdkIdentifier,
                NotificationId = notification.Id,
                NotificationImageSource = notification.Image,
                Severity = notification.Severity
            };

            // CloseHandler is set only when present, so ShowCloseButton stays false for
            // notifications without one.
            if (notification.CloseEventHandler != null)
            {
                quickAction.CloseHandler = notification.CloseEventHandler;
            }

            uint displayRank = _moduleDisplayOrder.GetDisplayOrderRank(sdkIdentifier);
            // uint.MaxValue is kept as is because adding 10 would wrap around to 9 and move the
            // item near the front. Any other module rank is offset by 10 so that ranks 0 to 2 stay
            // free; for example, rank 3 becomes 13.
            if (displayRank == uint.MaxValue)
            {
                quickAction.DisplayRank = displayRank;
            }
            else
            {
                quickAction.DisplayRank = displayRank + 10;
            }

            // AlertNotification and OptInNotification are tested inside the MessageNotification
            // branch and override the module rank with fixed ranks 2 and 1. Any other message
            // becomes Interactive if it is a ButtonNotification, and Informative otherwise.
            if (notification is MessageNotification messageNotification)
            {
                quickAction.NotificationText = messageNotification.ActionMessage;

                if (notification is AlertNotification)
                {
                    quickAction.ActionType = NotificationAreaActionType.Alert;
                    quickAction.DisplayRank = 2;
                }
                else if (notification is OptInNotification)
                {
                    quickAction.ActionType = NotificationAreaActionType.OptIn;
                    quickAction.DisplayRank = 1;
                }
                else
                {
                    if (notification is ButtonNotification buttonNotification)
                    {
                        quickAction.ActionType = NotificationAreaActionType.Interactive;
                        quickAction.NotificationButtonContent = buttonNotification.ButtonContent;

                        // Without a custom handler NavigationHandler stays null, and
                        // CustomNotificationHandler then does nothing for this item.
                        if (buttonNotification.CustomEventHandler != null)
                        {
                            quickAction.NavigationHandler = buttonNotification.CustomEventHandler;
                        }
                    }
                    else
                    {
                        quickAction.ActionType = NotificationAreaActionType.Informative;
                    }
                }
            }
            else if (notification is CustomNotification customNotification)
            {
                quickAction.ActionType = NotificationAreaActionType.Custom;

                // Only custom items under the host's own identifier get rank 0; other custom items
                // keep the module-derived rank.
                if (sdkIdentifier == _hostSettings.SdkIdentifier)
                {
                    // Give host notifications priority
                    quickAction.DisplayRank = 0;
                }
            }

            // View creation, the bound-collection change and the renumbering all run synchronously
            // on the UI thread, so the caller returns only after the list is updated.
            Execute.OnUIThreadSync(() =>
            {
                // Create And Bind View For Model If Needed
                if (notification is CustomNotification { CustomViewModel: not null } cn)
                {
                    quickAction.CustomView = _viewManager.CreateAndBindViewForModelIfNecessary(cn.CustomViewModel);
                }

                // Clears the margin of the custom view's content when the view is a ContentControl
                // whose content is a FrameworkElement.
                if (quickAction.CustomView is ContentControl cc)
                {
                    if (cc.Content is FrameworkElement fe)
                    {
                        fe.Margin = new Thickness(0);
                    }
                }

                // Matches on the full SdkIdentifier and the NotificationId; a matched item keeps
                // its position because UpdateFrom leaves DisplayRank untouched.
                var existingQuickAction = QuickActionNotifications.FirstOrDefault(x => x.SdkIdentifier == sdkIdentifier && x.NotificationId == notification.Id);
                if (existingQuickAction != null)
                {
                    // Update current item
                    ScreenHelper.TryDeactivate(existingQuickAction.CustomView);

                    existingQuickAction.UpdateFrom(quickAction);

                    // Activates whatever view UpdateFrom copied in, after the previous view was
                    // deactivated, so a replaced view model is not left active.
                    ScreenHelper.TryActivate(existingQuickAction.CustomView);
                }
                else
                {
                    // Add new item
                    var wasInserted = false;

                    // Insert the notification at a position determined by DisplayRank
                    if (QuickActionNotifications.Any(x => quickAction.DisplayRank < x.DisplayRank))
                    {
                        // Inserts before the first item with a strictly greater rank, so equal
                        // ranks keep arrival order. With ranks [1, 2, 13], a new 12 goes to index
                        // 2, while a new 13 finds no greater rank and is appended.
                        var insertionIndex = QuickActionNotifications.IndexOf(QuickActionNotifications.FirstOrDefault(x => quickAction.DisplayRank < x.DisplayRank));
                        if (insertionIndex >= 0)
                        {
                            QuickActionNotifications.Insert(insertionIndex, quickAction);
                            wasInserted = true;
                        }
                    }

                    if (!wasInserted)
                    {
                        // If we don't have a greater rank order item to insert in front of this becomes the last display rank.
                        QuickActionNotifications.Add(quickAction);
                    }

                    // A new custom view is activated only after its item has been placed in the
                    // list.
                    ScreenHelper.TryActivate(quickAction.CustomView);
                }

                // Ensure we have correct numbering
                RenumberQuickActions();
            });
        }

        /// <summary>
        /// Matches on SdkIdentifier.Id rather than the whole identifier, plus NotificationId. It
        /// removes at most the first match and renumbers only when one was found, so an absent item
        /// is a no-op.
        /// </summary>
        private void RemoveQuickActionItem(SdkIdentifier sdkIdentifier, string notificationId)
        {
            Execute.OnUIThreadSync(() =>
            {
                foreach (var item in QuickActionNotifications)
                {
                    if (item.SdkIdentifier.Id == sdkIdentifier.Id && item.NotificationId == notificationId)
                    {
                        QuickActionNotifications.Remove(item);
                        ScreenHelper.TryDeactivate(item.CustomView);

                        // We updated the current numbering
                        RenumberQuickActions();

                        // Leaving the loop right after Remove stops enumeration of the collection
                        // that was just modified.
                        break;
                    }
                }
            });
        }

        private void HandleAddOrUpdateQuickActionNotificationAreaMessage(AddOrUpdateQuickActionNotificationAreaMessage message)
        {
            _hostLogger.Debug("Adding quick action notification area message");

            // Same path as the initial load, so a repeated notification id updates the existing
            // item instead of adding a second one.
            AddOrUpdateQuickActionItem(message.SdkIdentifier, message.Notification);
        }

        private void HandleRemoveQuickActionNotificationAreaMessage(RemoveQuickActionNotificationAreaMessage message)
        {
            _hostLogger.Debug("Removing quick action notification area message");

            RemoveQuickActionItem(message.SdkIdentifier, message.NotificationId);
        }

        /// <summary>
        /// Called from the view with the bound item; the parameter must be a
        /// QuickActionNotification or the cast throws. The handler is raised with this view model
        /// as sender.
        /// </summary>
        public void CustomNotificationHandler(object quickActionNotification)
        {
            _hostLogger.Debug("CustomNotificationHandler...");

            // Since this comes from an UI event publish the event handler from the ViewModel 
            ((QuickActionNotification)quickActionNotification).NavigationHandler?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Raises the item's close handler; the item itself is not removed here.
        /// </summary>
        public void CloseNotificationHandler(object quickActionNotification)
        {
            _hostLogger.Debug("CloseNotificationHandler...");

            // Since this comes from an UI event publish the event handler from the ViewModel 
            ((QuickActionNotification)quickActionNotification).CloseHandler?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Maps the item type to a navigation message: Informative opens the owning module's
        /// configuration, Alert opens alerts, and OptIn opens the general settings tab. Interactive
        /// and Custom items publish nothing.
        /// </summary>
        public void NavigateModuleSettings(object param)
        {
            _hostLogger.Debug("NavigateModuleSettings...");

            if (param == null)
            {
                return;
            }

            var quickAction = (QuickActionNotification)param;

            if (quickAction.IsPlainText)
            {
                _messageQueue.Publish(new ConfigureModuleMessage(quickAction.SdkIdentifier));
            }
            else if (quickAction.IsAlert)
            {
                _messageQueue.Publish<AlertsMessage>();
            }
            else if (quickAction.IsOptIn)
            {
                _messageQueue.Publish(new SettingsTabMessage(_settingsManager.GeneralTabId));
            }
        }

        /// <summary>
        /// When policy hides alerts the count is forced to 0, which removes the item. Otherwise,
        /// for example, 3 unread alerts add or refresh one Alert item labelled with 3 at rank 2.
        /// </summary>
        private void CheckNewAlertsQuickAction()
        {
            var totalUnreadAlerts = _agentPolicy.ShouldShowAlerts() ? _alertService.GetTotalUnreadAlerts() : 0;

            if (totalUnreadAlerts > 0)
            {
                AlertNotification notification = new(_alertsNotificationId.Id.ToString(), string.Format(Strings.NewAlertsLabel, totalUnreadAlerts));

                AddOrUpdateQuickActionItem(_alertsNotificationId, notification);
            }
            else
            {
                RemoveQuickActionItem(_alertsNotificationId, _alertsNotificationId.Id.ToString());
            }
        }

        /// <summary>
        /// Both alert messages simply recompute the unread count and add, refresh or remove the
        /// item.
        /// </summary>
        private void HandleAlertsViewedMessage(AlertsViewedMessage message)
        {
            CheckNewAlertsQuickAction();
        }

        private void HandleAlertsUpdatedMessage(AlertsUpdatedMessage message)
        {
            CheckNewAlertsQuickAction();
        }

        /// <summary>
        /// Adds the opt-in item when true and removes it otherwise; removing an item that is not
        /// shown does nothing.
        /// </summary>
        private void CheckOptInQuickAction(bool addOrUpdate)
        {
            if (addOrUpdate)
            {
                OptInNotification notification = new(_optInNotificationId.Id.ToString(), Strings.OptInButton);

                AddOrUpdateQuickActionItem(_optInNotificationId, notification);
            }
            else
            {
                RemoveQuickActionItem(_optInNotificationId, _optInNotificationId.Id.ToString());
            }
        }

        /// <summary>
        /// Uses the value carried by the event instead of re-reading it from IUserOptIn.
        /// </summary>
        private void UserOptInChanged(object sender, UserOptInChangedEventArgs e)
        {
            CheckOptInQuickAction(!_suiteFeatureProvider.Features.HasFlag(SuiteFeatureFlags.PrivacyNotice) && !e.UserOptInValue);
        }

        /// <summary>
        /// Checks for unsupported modules and adds or updates the quick action notification
        /// </summary>
        private void CheckUnsupportedModulesQuickAction()
        {
            // This check only adds an item. Its id combines the host identifier with a fixed
            // suffix, so a repeat call updates the same item, and the host identifier gives it
            // rank 0.
            _hostLogger.Information("Checking for unsupported modules");

            if (_unsupportedAssemblies.UnsupportedAssemblies.Any())
            {
                _hostLogger.Information("Unsupported Assemblies Found - Adding Quick Action");

                var vm = _viewManager.GetViewModel<ModulesUnsupportedNotificationViewModel>();
                var customNotification = CustomNotification
                    .CreateFromViewModel($"{_hostSettings.SdkIdentifier.Id}-Unsupported-Assemblies", vm)
                    .WithSeverity(NotificationAreaSeverityType.Warning);
                AddOrUpdateQuickActionItem(_hostSettings.SdkIdentifier, customNotification);
            }
        }

        /// <summary>
        /// Checks for unloaded modules and adds or updates the quick action notification
        /// </summary>
        private void CheckUnloadedModulesQuickAction()
        {
            // Same pattern as the unsupported check, with its own id suffix, so both warnings can
            // be listed at once at rank 0.
            _hostLogger.Information("Checking for unloaded modules");

            if (_unloadedAssemblies.UnloadedAssemblies.Any())
            {
                _hostLogger.Information("Unloaded Assemblies Found - Adding Quick Action");

                var vm = _viewManager.GetViewModel<ModulesUnloadedNotificationViewModel>();
                var customNotification = CustomNotification
                    .CreateFromViewModel($"{_hostSettings.SdkIdentifier.Id}-Unloaded-Assemblies", vm)
                    .WithSeverity(NotificationAreaSeverityType.Warning);
                AddOrUpdateQuickActionItem(_hostSettings.SdkIdentifier, customNotification);
            }
        }
    }
}
