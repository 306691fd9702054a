/*
 * Forwards a module's logging-enabled and logging-unlocked flags, keyed by its SDK identifier, as
 * two separate kinds of message on the in-process queue. No state is kept here, so every call
 * publishes one message, even when the value has not changed.
 */
using IXVEVO.Honeycomb.Sdk.Win10.Identifiers;
using IXVEVO.Honeycomb.Sdk.Win10.Messaging.InProcess;
using IXVEVO.SecurityDashboard.Host.Services.Messages;
using IXVEVO.SecurityDashboard.Sdk.Services;

namespace IXVEVO.SecurityDashboard.Host.Services
{
    /// <summary>
    /// Passes a module's logging status on to the screens as messages.
    /// </summary>
    public sealed class ModuleLoggingStatus : IModuleLoggingStatus
    {
        private readonly IMessageQueue _messageQueue;

        public ModuleLoggingStatus(IMessageQueue messageQueue)
        {
            _messageQueue = messageQueue;
        }

        public void UpdateLoggingEnabledStatus(SdkIdentifier sdkIdentifier, bool isEnabled)
            => _messageQueue.Publish(new ModuleLoggingEnabledStatusMessage(sdkIdentifier, isEnabled));

        public void UpdateLoggingUnlockedStatus(SdkIdentifier sdkIdentifier, bool isUnlocked)
            => _messageQueue.Publish(new ModuleLoggingUnlockedStatusMessage(sdkIdentifier, isUnlocked));
    }
}
