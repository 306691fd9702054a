#region Namespaces
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using Autofac;
using System.Windows.Forms;
using System.Drawing;
using System.Collections.Generic;
using IXVEVO.SecurityDashboard.Host.Services;
using IXVEVO.Honeycomb.Sdk.Win10.Common;
using IXVEVO.Honeycomb.Sdk.Win10.Identifiers;
using IXVEVO.Honeycomb.Sdk.Win10.Logging.Hosts;
using IXVEVO.Honeycomb.Sdk.Win10.Messaging.InProcess;
using IXVEVO.SecurityDashboard.Host.Services.AgentPolicy;
using IXVEVO.SecurityDashboard.Host.Services.Messages;
using IXVEVO.SecurityDashboard.Host.UI.Resources;
using IXVEVO.SecurityDashboard.Sdk.Modules;
using IXVEVO.SecurityDashboard.Sdk.Services.AppHealth;
using IXVEVO.SecurityDashboard.Host.UI.AppStatus;
using Microsoft.Win32;
using Stylet;
using System.Linq;
using Application = System.Windows.Application;
using Color = System.Drawing.Color;
using Icon = System.Drawing.Icon;
#endregion
namespace IXVEVO.SecurityDashboard.Host.UI.TrayApp
{
    /// <summary>
    /// Owns the tray icon and its context menu. Start builds it hidden, TryShow applies the policy
    /// visibility, and Dispose tears it down once.
    /// </summary>
    public sealed class NotifyIconManager : IStartable, IDisposable
    {
        #region Fields
        private readonly IHostLogger _hostLogger;
        private readonly IMessageQueue _messageQueue;
        private readonly IAppHealthController _appStatusController;
        private readonly IModuleDisplayOrder _moduleDisplayOrder;
        private readonly IAgentPolicy _agentPolicy;
        private NotifyIcon? _notifyIcon;
        private MessageQueueSubscriber? _messageQueueSubscriber;
        /// <summary>
        /// State is advanced only by Start and Dispose, and TryShow checks it. Any path that
        /// touches _notifyIcon relies on Start having created it first.
        /// </summary>
        private State _state;
        private const string LeftClickIconLogInfo = "Tray icon left click";
        private const string IconMenuItemLogInfo = "Tray icon menu item: ";
        #endregion
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        static extern bool DestroyIcon(IntPtr handle);
        private readonly IList<SortableToolStripMenuItem> _moduleContextMenuItems =
            new List<SortableToolStripMenuItem>();


        /// <summary>
        /// Constructor that registers the needed dependencies
        /// </summary>
        /// <param name="hostLogger">Interface to logging</param>
        /// <param name="messageQueue">Central message queue</param>
        /// <param name="appStatusController">App status controller</param>
        /// <param name="moduleDisplayOrder">Module display order service</param>
        /// <param name="agentPolicy">Agent Policy service to determine policy decisions</param>
        public NotifyIconManager(
            IHostLogger hostLogger,
            IMessageQueue messageQueue,
            IAppHealthController appStatusController,
            IModuleDisplayOrder moduleDisplayOrder,
            IAgentPolicy agentPolicy)
        {
            _hostLogger = hostLogger;
            _messageQueue = messageQueue;
            _appStatusController = appStatusController;
            _moduleDisplayOrder = moduleDisplayOrder;
            _agentPolicy = agentPolicy;
        }

        /// <summary>
        /// Call from Autofac to initialize (but hide) the notifyIcon and load all the needed data
        /// </summary>
        public void Start()
        {
            // A second Start would build a second NotifyIcon and another set of subscriptions. The
            // first icon and subscriber would be orphaned and never disposed.
            if (_state == State.Ready)
            {
                _hostLogger.Warning("InitializeNotifyIcon called multiple times!");
                return;
            }


            Initialize();


            // The state becomes Ready only after Initialize returns, so TryShow refuses to show an
            // icon that is half built.
            _state.Transition(State.Ready);

            // Bind to OS Dark/Light setting changes
            SystemEvents.UserPreferenceChanged += SystemEvents_UserPreferenceChanged;
        }

        /// <summary>
        /// Call to show the Tray Icon
        /// </summary>
        /// <seealso cref="Start"/>
        public void TryShow()
        {
            // Policy is read on every call, so calling TryShow again picks up a policy change.
            bool shouldShowTrayIcon = _agentPolicy.ShouldShowTrayIcon();

            _hostLogger.Information("Show Tray Icon - {ShouldShow}", shouldShowTrayIcon);

            // Before Start, _notifyIcon is null and the null-forgiving access below would throw.
            if (_state < State.Ready)
            {
                _hostLogger.Warning("Unable to Show Tray Icon; NotifyIconManager was not properly initialized - State: {State}", _state);
                return;
            }

            // NotifyIcon is a Windows Forms component, and its visibility must be changed on the
            // UI thread that created it.
            Execute.OnUIThreadSync(() =>
            {
                _notifyIcon!.Visible = shouldShowTrayIcon;
            });
        }

        private void SystemEvents_UserPreferenceChanged(object sender, UserPreferenceChangedEventArgs e)
        {
            // Only categories that ThemeHelper flags cause the icon to be reloaded. Other
            // preference changes are ignored.
            if (ThemeHelper.RequiresThemeChange(e.Category))
            {
                // this event is triggered for complex changes to WPF theme potentially requiring an audit of resources
                // at this time on Win10/11 this does catch changes to Dark/Light overall system setting
                _hostLogger.Debug("SystemEvents_UserPreferenceChanged Received (category Accessibility)");

                Execute.OnUIThreadSync(() =>
                {
                    UpdateIcon(_appStatusController.GetCurrentAppHealth());
                });
            }
        }

        #region Helpers
        /// <summary>
        /// Create the NotifyIcon and initialize all the needed data
        /// </summary>
        private void Initialize()
        {
            _hostLogger.Debug("Initializing Tray Icon - not visible");

            // The icon starts hidden so that only TryShow, which checks policy, makes it visible.
            _notifyIcon = new()
            {
                ContextMenuStrip = new(),
                Text = Strings.TrayIconTooltipNoActionRequired,
                Visible = false
            };

            // Build the MenuItems
            RebuildMenuItems();

            // Bind to the MouseClick
            _notifyIcon.MouseClick += NotifyIconClick;

            //trigger update to check if current status is error/warning
            UpdateIcon(_appStatusController.GetCurrentAppHealth());

            // Listen for messages
            //   - Host Messages
            _messageQueueSubscriber = new MessageQueueSubscriber(_messageQueue)
                .Subscribe<AppHealthMessage>(
                    AppHealthMessage.MessageTypeId,
                    HandleAppHealthMessage)
                .Subscribe<RemoveModuleContextMenuItemMessage>(
                    RemoveModuleContextMenuItemMessage.MessageTypeId,
                    HandleRemoveModuleContextMenuItem)
                .Subscribe<UpdateModuleContextMenuItemMessage>(
                    UpdateModuleContextMenuItemMessage.MessageTypeId,
                    HandleUpdateModuleContextMenuItem);
        }
        

        private void NotifyIconClick(
            object? sender,
            MouseEventArgs e)
        {
            // Right click is handled by ContextMenuStrip, so only the left button opens the
            // console.
            if (e.Button == MouseButtons.Left)
            {
                OpenConsoleWindow(
                    LeftClickIconLogInfo,
                    new ShowMainWindowMessage());
            }
        }

        /// <summary>
        /// Convenience method for opening the main window.
        /// </summary>
        /// <param name="sender">Name of the class raising this method call.</param>
        /// <param name="message">An optional message to send to the main view after opening it.</param>
        private void OpenConsoleWindow(
            object sender,
            IMessage message)
        {
            _hostLogger.Debug("Open console window - {Name}", sender);

            // Check if console window should be shown based on policy
            if (!_agentPolicy.ShouldShowConsoleWindow())
            {
                _hostLogger.Debug("Console window is disabled by policy");
                return;
            }

            // Always open the console
            _messageQueue.Publish<ShowMainWindowMessage>();

            // If a message to route to a view, send it now
            // if ShowMainWindowMessage is delivered then do not publish it, it will cause VM to send this message
            // to everything and vMs will do a constant loop
            if (message is not ShowMainWindowMessage)
                _messageQueue.Publish(message);

            _messageQueue.Publish<ConsoleOpenedFromTrayMessage>();
        }

        /// <summary>
        /// An unrecognised health value leaves the current icon unchanged. Each call creates a new
        /// Icon and disposes the icon it replaces.
        /// </summary>
        private void UpdateIcon(ApplicationHealth currentAppStatus)
        {
            _hostLogger.Debug(
                "Updating Tray Icon - Status: {Status}",
                currentAppStatus);

            Stream iconStream;

            switch (currentAppStatus)
            {
                case ApplicationHealth.Unknown:
                    iconStream = Application.GetResourceStream(AppStatusIcons.DefaultTrayIconPath).Stream;
                    break;
                case ApplicationHealth.Healthy:
                    iconStream = Application.GetResourceStream(AppStatusIcons.NormalTrayIconPath).Stream;
                    break;
                case ApplicationHealth.Warning:
                    iconStream = Application.GetResourceStream(AppStatusIcons.WarningTrayIconPath).Stream;
                    break;
                case ApplicationHealth.Error:
                    iconStream = Application.GetResourceStream(AppStatusIcons.ErrorTrayIconPath).Stream;
                    break;
                default:
                    iconStream = Stream.Null;
                    break;
            }

            // Stream.Null is the sentinel for "no icon to show", which is the default case above.
            if (iconStream.Equals(Stream.Null))
                return;

            var previousIcon = _notifyIcon!.Icon;
            _notifyIcon.Icon = new Icon(iconStream);
            previousIcon?.Dispose();
            // The Icon has already read the stream, so the resource stream can be closed here.
            iconStream.Dispose();
        }
        private void HandleAppHealthMessage(AppHealthMessage message)
        {
            _hostLogger.Debug($"{nameof(AppHealthMessage)} received");

            Execute.OnUIThreadSync(() =>
            {
                ApplicationHealth currentAppStatus = _appStatusController.GetCurrentAppHealth();
                // Warning and Error share the "action recommended" tooltip. Unknown and Healthy
                // both show "no action required".
                if (currentAppStatus == ApplicationHealth.Warning || currentAppStatus == ApplicationHealth.Error)
                {
                    _notifyIcon!.Text = Strings.TrayIconTooltipActionRecommended;
                }
                else
                {
                    _notifyIcon!.Text = Strings.TrayIconTooltipNoActionRequired;
                }

                UpdateIcon(currentAppStatus);
            });
        }

        /// <summary>
        /// Wraps a module-supplied click handler so that an exception it throws is logged instead
        /// of reaching the Windows Forms message loop.
        /// </summary>
        private EventHandler SafeExecuteEvent(
            EventHandler eventHandler)
        {
            return new((object? sender, EventArgs args) =>
            {
                try
                {
                    eventHandler(sender, args);
                }
                catch (Exception ex)
                {
                    _hostLogger.Error(ex, "Menu Item Click Exception");
                }
            });
        }

        private bool TryRemoveItem(
            string? itemId,
            SdkIdentifier? sdkIdentifier)
        {
            // There should only be one item, but make sure to remove any duplicates.
            var itemsToRemove = _moduleContextMenuItems
                .Where(x => (x.Name == itemId
                    && x.Tag == sdkIdentifier))
                    .ToArray();

            if (itemsToRemove.Length > 1)
            {
                // This could indicate some concurrency problems.
                _hostLogger.Warning("Duplicate Items Found (Removing All): {id}", itemId);
            }

            foreach (var itemToRemove in itemsToRemove)
            {
                _moduleContextMenuItems.Remove(itemToRemove);
            }

            // Returns false when nothing matched, which lets callers tell an update apart from an
            // add.
            return itemsToRemove.Any();
        }

        private void RebuildMenuItems()
        {
            _hostLogger.Information("Rebuilding Menu Items");

            // The menu is rebuilt from scratch each time. _moduleContextMenuItems is the source of
            // truth, and the strip only mirrors it.
            _notifyIcon!.ContextMenuStrip!.Items.Clear();

            // Only show "Console" option if policy allows
            if (_agentPolicy.ShouldShowConsoleWindow())
            {
                _notifyIcon.ContextMenuStrip.Items.Add(Strings.ContextMenuItem_Open)
                    .Click += (s, args) => OpenConsoleWindow(
                        IconMenuItemLogInfo + Strings.ContextMenuItem_Open,
                        new ShowMainWindowMessage());
            }

            // Visual separator between console actions and other items
            if (_notifyIcon.ContextMenuStrip.Items.Count > 0
                && _moduleContextMenuItems.Count > 0)
            {
                _notifyIcon.ContextMenuStrip.Items.Add(new ToolStripSeparator());
            }

            // Items are grouped by module rank, then by the module's own RelativeOrder. For
            // example, ranks 1,0,1 with orders 2,5,1 give the sequence (0,5),(1,1),(1,2).
            var sortedModuleMenuItems = _moduleContextMenuItems.OrderBy(x => x.ModuleOrder).ThenBy(x => x.RelativeOrder).ToArray();
            _notifyIcon.ContextMenuStrip.Items.AddRange(sortedModuleMenuItems);
        }

        private void HandleRemoveModuleContextMenuItem(RemoveModuleContextMenuItemMessage message)
        {
            _hostLogger.Debug("Remove Message Received: {id}", message.ItemId);

            Execute.OnUIThreadSync(() =>
            {
                if (TryRemoveItem(message.ItemId, message.SdkIdentifier))
                {
                    _hostLogger.Information("Removing Menu Item: {id}", message.ItemId);
                }
                else
                {
                    _hostLogger.Warning("Menu Item Not Found: {id}", message.ItemId);
                }

                // The menu is rebuilt even when no item was found, so the strip always matches the
                // list.
                RebuildMenuItems();
            });
        }

        private void HandleUpdateModuleContextMenuItem(UpdateModuleContextMenuItemMessage message)
        {
            _hostLogger.Debug("Update Message Received: {id}", message.ItemId);

            Execute.OnUIThreadSync(() =>
            {
                // Update is implemented as remove-then-add, so an update for an unknown id adds
                // the item, and duplicates collapse to one.
                if (TryRemoveItem(message.ItemId, message.SdkIdentifier))
                {
                    _hostLogger.Information("Updating Menu Item: {id}", message.ItemId);
                }
                else
                {
                    _hostLogger.Information("Adding Menu Item: {id}", message.ItemId);
                }

                var newMenuItem = CreateMenuItem(message);

                _moduleContextMenuItems.Add(newMenuItem);

                RebuildMenuItems();
            });

        }

        private SortableToolStripMenuItem CreateMenuItem(UpdateModuleContextMenuItemMessage message)
        {
            // When the module supplies no handler, clicking the item opens the console and routes
            // a ConfigureModuleMessage to that module.
            EventHandler onNewItemClicked = message.OnNewItemClicked ?? new((s, args) =>
                    OpenConsoleWindow(
                        IconMenuItemLogInfo + message.NewLabel,
                        new ConfigureModuleMessage(message.SdkIdentifier)));

            Image? icon = null;
            if (message.RequiresUAC)
            {
                icon = IconHelper.LoadIconBitmap(IconHelper.IconType.UacShield, IconHelper.IconSize.SmallIcon);
            }

            var menuItem = new SortableToolStripMenuItem
            {
                Text = message.NewLabel,
                Image = icon,
                Name = message.ItemId,
                Tag = message.SdkIdentifier,
                ModuleOrder = _moduleDisplayOrder.GetDisplayOrderRank(message.SdkIdentifier),
                RelativeOrder = message.RelativeOrder
            };

            // The handler is wrapped here, including the default one.
            menuItem.Click += SafeExecuteEvent(onNewItemClicked);
            return menuItem;
        }
        #endregion
        #region Dispose 
        /// <summary>
        /// Hide and dispose the NotifyIcon and dispose the message
        /// subscriptions (possibly as a step in shutting
        /// down the application)
        /// </summary>
        public void Dispose()
        {
            // Only the first Dispose releases resources. A repeated or concurrent call skips
            // straight to EndDispose.
            if (_state.BeginDispose() < State.Disposing)
            {
                // The subscriptions end first, so no message or theme change reaches the icon
                // once it is freed.
                _messageQueueSubscriber!.Dispose();
                SystemEvents.UserPreferenceChanged -= SystemEvents_UserPreferenceChanged;
                _hostLogger.Information("Hide Tray Icon");
                _notifyIcon!.Visible = false;
                _notifyIcon.Dispose();
            }

            _state.EndDispose();
        }
        #endregion

    }
}
