using System.Collections.Concurrent;
using System.Collections.Immutable;
using IXVEVO.Honeycomb.Sdk.Win10.Identifiers;
using IXVEVO.Honeycomb.Sdk.Win10.Messaging.InProcess;
using IXVEVO.SecurityDashboard.Host.Services.Messages;
using IXVEVO.SecurityDashboard.Sdk.Modules;
using IXVEVO.SecurityDashboard.Sdk.Services;

namespace IXVEVO.SecurityDashboard.Host.Services
{
    /// <summary>
    /// The system tray provider service is responsible for setting and removing notifications from the Windows area tray.
    /// </summary>
    public sealed class NotificationAreaProvider : IHostNotificationAreaProvider, INotificationAreaProvider, IDisposable
    {
        private readonly IMessageQueue _messageQueue;

        /// <summary>
        /// The dictionary is concurrent, but each List inside it is not. Changes to one module's
        /// list are not synchronised by the dictionary.
        /// </summary>
        private readonly ConcurrentDictionary<SdkIdentifier, List<Notification>> _activeNotifications;

        private readonly MessageQueueSubscriber _messageQueueSubscriber;

        /// <summary>
        /// Initializes a new instance of the NotificationAreaProvider class.
        /// </summary>
        /// <param name="messageQueue">The MessageQueue receive/send window/message related events for the Host.</param>
        public NotificationAreaProvider(IMessageQueue messageQueue)
        {
            _messageQueue = messageQueue;

            _activeNotifications = new ConcurrentDictionary<SdkIdentifier, List<Notification>>();

            _messageQueueSubscriber = new MessageQueueSubscriber(_messageQueue)
                                      .Subscribe<ModuleStateChangeMessage>(ModuleStateChangeMessage.MessageTypeId, HandleModuleStateChangeMessage);
        }

        /// <summary>
        /// Called by a client to add or update a notification to the notification area.
        /// </summary>
        /// <param name="sdkIdentifier">The sdkIdentifier of the client reporting the notification.</param>
        /// <param name="notification">The notification of the client's module.</param>
        public void AddOrUpdate(SdkIdentifier sdkIdentifier, Notification notification)
        {
            // Any notification with the same Id is removed before the new one is added. This is
            // what turns an add into an update, so each Id appears at most once per module.
            if (_activeNotifications.TryGetValue(sdkIdentifier, out List<Notification>? notifications))
            {
                notifications.RemoveAll(x => x.Id == notification.Id);
            }
            else
            {
                // TryAdd may lose a race to another caller. The indexer below then takes whichever
                // list ended up stored.
                _ = _activeNotifications.TryAdd(sdkIdentifier, new List<Notification>());
            }

            _activeNotifications[sdkIdentifier].Add(notification);

            _messageQueue.Publish(new AddOrUpdateQuickActionNotificationAreaMessage(sdkIdentifier, notification));
        }

        /// <summary>
        /// Called by a client to remove a notification to the notification area.
        /// </summary>
        /// <param name="sdkIdentifier">The sdkIdentifier of the client reporting the notification.</param>
        /// <param name="notificationId">The id of the notification to remove.</param>
        public void Remove(SdkIdentifier sdkIdentifier, string notificationId)
        {
            if (_activeNotifications.TryGetValue(sdkIdentifier, out List<Notification>? notifications))
            {
                // The remove message is published even when this module or Id is not known. The
                // tray is told to drop the entry in every case.
                notifications.RemoveAll(x => x.Id == notificationId);
            }

            _messageQueue.Publish(new RemoveQuickActionNotificationAreaMessage(sdkIdentifier, notificationId));
        }

        /// <summary>
        /// Called by a client to remove all notification related to the client's module.
        /// </summary>
        /// <param name="sdkIdentifier">The sdkIdentifier of the client reporting the notification.</param>
        public void RemoveAll(SdkIdentifier sdkIdentifier)
        {
            if (_activeNotifications.TryGetValue(sdkIdentifier, out List<Notification>? notifications))
            {
                foreach (Notification notification in notifications)
                {
                    // One remove message is sent per notification before the module's entry is
                    // dropped. An unknown identifier publishes nothing.
                    _messageQueue.Publish(new RemoveQuickActionNotificationAreaMessage(sdkIdentifier, notification.Id));
                }

                _ = _activeNotifications.Remove(sdkIdentifier, out _);
            }
        }

        /// <summary>
        /// Returns a collection of all the activated notifications for HAF internal consumption.
        /// </summary>
        /// <returns></returns>
        public IReadOnlyDictionary<SdkIdentifier, List<Notification>> GetNotifications()
        {
            // The dictionary is copied, but the lists inside are shared with this service and may
            // change after the call.
            return _activeNotifications.ToImmutableDictionary();
        }

        public void HandleModuleStateChangeMessage(ModuleStateChangeMessage message)
        {
            if (message != null)
            {
                // Only a change to Inactive clears notifications. Going Active again does not
                // restore them, so the module must add them again.
                if (message.CurrentState == ModuleState.Inactive && _activeNotifications.ContainsKey(message.SdkIdentifier))
                {
                    foreach (Notification notification in _activeNotifications[message.SdkIdentifier])
                    {
                        _messageQueue.Publish(new RemoveQuickActionNotificationAreaMessage(message.SdkIdentifier, notification.Id));
                    }

                    _activeNotifications.TryRemove(message.SdkIdentifier, out List<Notification>? _);
                }
            }
        }

        public void Dispose()
        {
            _messageQueueSubscriber?.Dispose();
        }
    }
}
