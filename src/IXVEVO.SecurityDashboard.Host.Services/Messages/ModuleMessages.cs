/*
 * Defines the in-process messages about modules: state and health changes, notifications, alert
 * updates, logging switches and tray-menu items. Each class keeps a static MessageTypeId and
 * copies it into the instance TypeId. Subscribers choose a kind by that id, as AppHealthController
 * does for ModuleHealthMessage, and then read the properties. All properties are get-only and set
 * in the constructor. Every message names its module through SdkIdentifier.
 */
using System;
using IXVEVO.Honeycomb.Sdk.Win10.Identifiers;
using IXVEVO.Honeycomb.Sdk.Win10.Messaging.InProcess;
using IXVEVO.SecurityDashboard.Sdk.Modules;

namespace IXVEVO.SecurityDashboard.Host.Services.Messages
{
    /// <summary>
    /// A module's state has changed.
    /// </summary>
    public sealed class ModuleStateChangeMessage : IMessage
    {
        public static readonly Guid MessageTypeId = Guid.Parse("8B192EBD-F5F1-4051-8734-3ECAD77DBD94");

        /// <summary>
        /// Carries only the state the module has now. A receiver that needs the earlier state must
        /// keep it itself.
        /// </summary>
        public ModuleStateChangeMessage(SdkIdentifier sdkIdentifier, ModuleState currentState)
        {
            SdkIdentifier = sdkIdentifier;
            CurrentState = currentState;
        }

        /// <summary>
        /// Instance copy of MessageTypeId, exposed through IMessage so a reader of any message can
        /// tell its kind.
        /// </summary>
        public Guid TypeId { get; } = MessageTypeId;

        public SdkIdentifier SdkIdentifier { get; }

        public ModuleState CurrentState { get; }
    }

    /// <summary>
    /// A module's health, status text or message has changed.
    /// </summary>
    public sealed class ModuleHealthMessage : IMessage
    {
        public static readonly Guid MessageTypeId = Guid.Parse("0BB3786B-43B9-4496-A70C-B5BE7EC0D58E");

        /// <summary>
        /// Carries only the module. A receiver works out the new health itself, as
        /// AppHealthController does from IModuleHealthController on each message.
        /// </summary>
        public ModuleHealthMessage(SdkIdentifier sdkIdentifier)
        {
            SdkIdentifier = sdkIdentifier;
        }

        public Guid TypeId { get; } = MessageTypeId;

        public SdkIdentifier SdkIdentifier { get; }
    }

    /// <summary>
    /// A module added or replaced a notification.
    /// </summary>
    public sealed class AddOrUpdateQuickActionNotificationAreaMessage : IMessage
    {
        public static readonly Guid MessageTypeId = Guid.Parse("BBEEB547-250C-4EF5-BA55-46766A42748E");

        public AddOrUpdateQuickActionNotificationAreaMessage(SdkIdentifier sdkIdentifier, Notification notification)
        {
            SdkIdentifier = sdkIdentifier;
            Notification = notification;
        }

        public Guid TypeId { get; } = MessageTypeId;

        public SdkIdentifier SdkIdentifier { get; }

        public Notification Notification { get; }
    }

    /// <summary>
    /// A module's notification was removed.
    /// </summary>
    public sealed class RemoveQuickActionNotificationAreaMessage : IMessage
    {
        public static readonly Guid MessageTypeId = Guid.Parse("6B2E38D7-C2D2-4E28-AD27-89352EFD441B");

        /// <summary>
        /// Names the notification to remove by its id instead of carrying the Notification itself.
        /// </summary>
        public RemoveQuickActionNotificationAreaMessage(SdkIdentifier sdkIdentifier, string notificationId)
        {
            SdkIdentifier = sdkIdentifier;
            NotificationId = notificationId;
        }

        public Guid TypeId { get; } = MessageTypeId;

        public SdkIdentifier SdkIdentifier { get; }

        public string NotificationId { get; }
    }

    /// <summary>
    /// A module's alerts have changed.
    /// </summary>
    public sealed class AlertsUpdatedMessage : IMessage
    {
        public static readonly Guid MessageTypeId = Guid.Parse("3F1C1CC3-B3FF-4009-80DD-57AAF0B63EC0");

        /// <summary>
        /// Carries only the module. AlertService publishes it after replacing that module's whole
        /// list, and receivers read the new list back through GetAlerts.
        /// </summary>
        public AlertsUpdatedMessage(SdkIdentifier sdkIdentifier)
        {
            SdkIdentifier = sdkIdentifier;
        }

        public Guid TypeId { get; } = MessageTypeId;

        public SdkIdentifier SdkIdentifier { get; }
    }

    /// <summary>
    /// A module's logging was switched on or off.
    /// </summary>
    public sealed class ModuleLoggingEnabledStatusMessage : IMessage
    {
        public static readonly Guid MessageTypeId = Guid.Parse("A2C31B6D-4373-422C-A74A-9A7DE0CBFE6C");

        public ModuleLoggingEnabledStatusMessage(SdkIdentifier sdkIdentifier, bool isEnabled)
        {
            SdkIdentifier = sdkIdentifier;
            IsEnabled = isEnabled;
        }

        public Guid TypeId { get; } = MessageTypeId;

        public SdkIdentifier SdkIdentifier { get; }

        public bool IsEnabled { get; }
    }

    /// <summary>
    /// A module's logging switch was locked or unlocked.
    /// </summary>
    public sealed class ModuleLoggingUnlockedStatusMessage : IMessage
    {
        public static readonly Guid MessageTypeId = Guid.Parse("5AAA32E0-A0CE-40D8-B024-1DFF402E5ED5");

        /// <summary>
        /// Gives the lock state of the module's logging switch. Whether logging is on travels
        /// separately in ModuleLoggingEnabledStatusMessage.
        /// </summary>
        public ModuleLoggingUnlockedStatusMessage(SdkIdentifier sdkIdentifier, bool isUnlocked)
        {
            SdkIdentifier = sdkIdentifier;
            IsUnlocked = isUnlocked;
        }

        public Guid TypeId { get; } = MessageTypeId;

        public SdkIdentifier SdkIdentifier { get; }

        public bool IsUnlocked { get; }
    }

    /// <summary>
    /// Adds or changes a module's item in the tray icon's menu.
    /// </summary>
    public sealed class UpdateModuleContextMenuItemMessage : IMessage
    {
        public static readonly Guid MessageTypeId = Guid.Parse("CB569F01-9F22-455A-9339-A99A66059A19");

        /// <summary>
        /// onNewItemClicked may be null, giving an item that carries no click handler.
        /// </summary>
        public UpdateModuleContextMenuItemMessage(string itemId, SdkIdentifier sdkIdentifier, string newLabel, EventHandler? onNewItemClicked, bool requiresUAC, uint relativeOrder)
        {
            ItemId = itemId;
            SdkIdentifier = sdkIdentifier;
            NewLabel = newLabel;
            OnNewItemClicked = onNewItemClicked;
            RequiresUAC = requiresUAC;
            RelativeOrder = relativeOrder;
        }

        public Guid TypeId { get; } = MessageTypeId;

        public string ItemId { get; }

        public SdkIdentifier SdkIdentifier { get; }

        public string NewLabel { get; }

        public EventHandler? OnNewItemClicked { get; }

        public bool RequiresUAC { get; }

        public uint RelativeOrder { get; }
    }

    /// <summary>
    /// Removes a module's item from the tray icon's menu.
    /// </summary>
    public sealed class RemoveModuleContextMenuItemMessage : IMessage
    {
        public static readonly Guid MessageTypeId = Guid.Parse("561940A9-9738-4BC2-80ED-AD2E9B72455A");

        /// <summary>
        /// Identifies the item by the same ItemId and module pair that
        /// UpdateModuleContextMenuItemMessage carries.
        /// </summary>
        public RemoveModuleContextMenuItemMessage(string itemId, SdkIdentifier sdkIdentifier)
        {
            ItemId = itemId;
            SdkIdentifier = sdkIdentifier;
        }

        public Guid TypeId { get; } = MessageTypeId;

        public string ItemId { get; }

        public SdkIdentifier SdkIdentifier { get; }
    }
}
