/*
 * Turns a module's requests to add, update or remove a tray context menu item into messages on the
 * in-process queue and keeps no state of its own. An item is addressed by the module's SDK
 * identifier together with its item id.
 */
using IXVEVO.Honeycomb.Sdk.Win10.Identifiers;
using IXVEVO.Honeycomb.Sdk.Win10.Messaging.InProcess;
using IXVEVO.SecurityDashboard.Host.Services.Messages;
using IXVEVO.SecurityDashboard.Sdk.Services;

namespace IXVEVO.SecurityDashboard.Host.Services
{
    /// <summary>
    /// Passes a module's tray menu items on to the tray icon as messages.
    /// </summary>
    public sealed class ModuleContextMenu : IModuleContextMenu
    {
        private readonly IMessageQueue _messageQueue;

        public ModuleContextMenu(IMessageQueue messageQueue)
        {
            _messageQueue = messageQueue;
        }

        /// <summary>
        /// Adding and updating publish the same message. Handler, UAC flag and relative order
        /// travel with it as given, and default to no handler, no UAC and order 0.
        /// </summary>
        public void AddOrUpdateItem(SdkIdentifier sdkIdentifier, string itemId, string label, EventHandler? onClicked = null, bool requiresUac = false, uint relativeOrder = 0)
            => _messageQueue.Publish(new UpdateModuleContextMenuItemMessage(itemId, sdkIdentifier, label, onClicked, requiresUac, relativeOrder));

        public void RemoveItem(SdkIdentifier sdkIdentifier, string itemId)
            => _messageQueue.Publish(new RemoveModuleContextMenuItemMessage(itemId, sdkIdentifier));
    }
}
