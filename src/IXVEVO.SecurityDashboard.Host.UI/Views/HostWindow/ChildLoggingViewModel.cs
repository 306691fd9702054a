/*
 * Wraps one module's logging switch as a checkbox row: the constructor seeds the checked and
 * unlocked state from the module and subscribes to queue messages that later change either state.
 * A value set through the inherited IsChecked setter is written to the module and marks the row as
 * changed. Status messages only update the shown state, and only when their SdkIdentifier matches
 * this module's.
 */
using System;
using IXVEVO.Honeycomb.Sdk.Win10.Messaging.InProcess;
using IXVEVO.SecurityDashboard.Host.Services.Messages;
using IXVEVO.SecurityDashboard.Sdk.Modules;

namespace IXVEVO.SecurityDashboard.Host.UI.Views.HostWindow
{
    public sealed class ChildLoggingViewModel : LoggingViewModel, IDisposable
    {
        private readonly ILoggingModule _module;
        private readonly MessageQueueSubscriber _messageQueueSubscriber;

        public ChildLoggingViewModel(IMessageQueue messageQueue, ILoggingModule module)
            : base(module.LoggingName)
        {
            _module = module;
            // Fields are set directly so that construction does not run OnIsCheckedChanged or
            // write the value back to the module.
            _isChecked = module.IsLoggingEnabled;
            _isEnabled = module.IsLoggingUnlocked;

            _messageQueueSubscriber = new MessageQueueSubscriber(messageQueue)
                    .Subscribe<ModuleLoggingUnlockedStatusMessage>(
                        ModuleLoggingUnlockedStatusMessage.MessageTypeId, HandleLoggingUnlockedStatusChange)
                    .Subscribe<ModuleLoggingEnabledStatusMessage>(
                        ModuleLoggingEnabledStatusMessage.MessageTypeId, HandleLoggingEnabledStatusChange
                    )
                ;
        }

        /// <summary>
        /// A null value is ignored. Returning true lets the base setter store and announce the
        /// value.
        /// </summary>
        protected override bool OnIsCheckedChanged(bool? isChecked)
        {
            if (isChecked is not null)
            {
                WasChangedByUser = true;
                _module.IsLoggingEnabled = isChecked.Value;
            }

            return true;
        }

        /// <summary>
        /// Set for every non-null value passed through IsChecked, including values pushed down from
        /// a parent row. Message updates leave it unchanged.
        /// </summary>
        internal bool WasChangedByUser { get; private set; }

        private void HandleLoggingUnlockedStatusChange(ModuleLoggingUnlockedStatusMessage message)
        {
            if (this._module.SdkIdentifier == message.SdkIdentifier)
            {
                IsEnabled = message.IsUnlocked;
            }
        }

        private void HandleLoggingEnabledStatusChange(ModuleLoggingEnabledStatusMessage message)
        {
            if (this._module.SdkIdentifier == message.SdkIdentifier)
            {
                // Writes the field rather than IsChecked, so the module is not written back and
                // WasChangedByUser keeps its value.
                SetAndNotify(ref _isChecked, message.IsEnabled);
            }

        }

        public void Dispose()
        {
            // Releases the subscriber created in the constructor.
            _messageQueueSubscriber?.Dispose();
        }
    }
}
