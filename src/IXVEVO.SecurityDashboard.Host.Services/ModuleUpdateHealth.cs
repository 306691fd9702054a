using System.Collections.Immutable;
using IXVEVO.Honeycomb.Sdk.Win10.Identifiers;
using IXVEVO.Honeycomb.Sdk.Win10.Messaging.InProcess;
using IXVEVO.Honeycomb.Sdk.Win10.Modules;
using IXVEVO.SecurityDashboard.Host.Services.Messages;
using IXVEVO.SecurityDashboard.Sdk.Modules;
using IXVEVO.SecurityDashboard.Sdk.Services;
using IXVEVO.SecurityDashboard.Sdk.Services.AppHealth;

namespace IXVEVO.SecurityDashboard.Host.Services
{
    /// <summary>
    /// The module update health service is responsible for handling requests from the client's to
    /// update their modules current health.
    /// </summary>
    public sealed class ModuleUpdateHealth : IModuleUpdateHealth, IModuleHealthController, IDisposable
    {
        private readonly IMessageQueue _messageQueue;

        private readonly IModuleLoader _moduleLoader;

        private readonly MessageQueueSubscriber _messageQueueSubscriber;

        /// <summary>
        /// Constructs the ModuleUpdateHealth services class.
        /// </summary>
        /// <param name="messageQueue">The MessageQueue receive/send window/message related events for the Host.</param>
        /// <param name="moduleLoader">The ModuleLoader is responsible for loading and unloading the components of this HAF.</param>
        public ModuleUpdateHealth(IMessageQueue messageQueue, IModuleLoader moduleLoader)
        {
            _messageQueue = messageQueue;
            _moduleLoader = moduleLoader;

            _messageQueueSubscriber = new MessageQueueSubscriber(_messageQueue)
                                      .Subscribe<ModuleStateChangeMessage>(ModuleStateChangeMessage.MessageTypeId, HandleModuleStateChangeMessage);
        }

        private bool IsModuleInactive(SdkIdentifier sdkIdentifier, out IModule? module)
        {
            // SingleOrDefault throws if more than one loaded module shares this identifier, and
            // gives null when none does. The out value is set in both cases, so callers must still
            // check it for null.
            module = _moduleLoader.GetLoadedModules().SingleOrDefault(y => y.SdkIdentifier == sdkIdentifier);
            return module is IStateModule { State: ModuleState.Inactive };
        }

        /// <summary>
        /// Called by a client to set a modules current health.<br/>
        /// Any Message (Text or icon) assigned to a module's ApplicationHealth is not needed as it will be overriden by
        /// the Module's ModuleHealth earlier on.
        /// </summary>
        /// <param name="sdkIdentifier">The sdkIdentifier of the client reporting the health.</param>
        /// <param name="appHealth">The returned health of the client's module; of type enum AppHealth.</param>
        public void UpdateHealth(SdkIdentifier sdkIdentifier, ApplicationHealth appHealth)
        {
            // Both an unknown identifier and an inactive module end the call silently. This keeps
            // a stopped module from changing what the console shows.
            if (IsModuleInactive(sdkIdentifier, out IModule? module) || module == null) return;

            // A message is published only when the value really changes, so repeated reports of
            // the same health cause no redundant refreshes.
            if (module is IStatusModule statusModule && statusModule.ModuleHealth != appHealth)
            {
                statusModule.ModuleHealth = appHealth;
                _messageQueue.Publish(new ModuleHealthMessage(sdkIdentifier));
            }
        }

        /// <summary>
        /// Called by a client to set a module's status text.
        /// </summary>
        /// <param name="sdkIdentifier">The sdkIdentifier of the client reporting the health.</param>
        /// <param name="statusText">The status message of the client's module.</param>
        public void UpdateModuleStatusText(SdkIdentifier sdkIdentifier, string statusText)
        {
            if (IsModuleInactive(sdkIdentifier, out IModule? module) || module == null) return;

            if (module is IStatusModule statusModule && statusModule.Status != statusText)
            {
                statusModule.Status = statusText;
                _messageQueue.Publish(new ModuleHealthMessage(sdkIdentifier));
            }
        }

        /// <summary>
        /// Called by a client to set a module's message text.
        /// </summary>
        /// <param name="sdkIdentifier">The sdkIdentifier of the client reporting the health.</param>
        /// <param name="message">The message of the client's module.</param>
        /// <param name="helpInfo">URL Link information on additional help information</param>
        /// <param name="showColorBar">Show Red/Yellow/Green status bar on top</param>
        public void UpdateModuleMessage(SdkIdentifier sdkIdentifier, string message, string helpInfo = "", bool showColorBar = true)
        {
            if (IsModuleInactive(sdkIdentifier, out IModule? module) || module == null) return;

            if (module is IStatusModule statusModule)
            {
                // The three fields are compared and written as one set. A change to any one of
                // them publishes a single message, not one message per field.
                if (statusModule.Message != message || statusModule.HelpInfo != helpInfo || statusModule.ShowColorBar != showColorBar)
                {
                    statusModule.Message = message;
                    statusModule.HelpInfo = helpInfo;
                    statusModule.ShowColorBar = showColorBar;

                    _messageQueue.Publish(new ModuleHealthMessage(sdkIdentifier));
                }
            }
        }

        /// <summary>
        /// Returns a collection of all the health of the modules that are loaded
        /// </summary>
        /// <returns></returns>
        public IReadOnlyDictionary<SdkIdentifier, ApplicationHealth> GetModulesHealth()
        {
            // Get module statuses from loaded modules
            Dictionary<SdkIdentifier, ApplicationHealth> moduleStatusHealth = new();

            // Loaded modules that do not implement IStatusModule have no health and are left out
            // of the result.
            foreach (IStatusModule module in _moduleLoader.GetLoadedModules().OfType<IStatusModule>())
            {
                // A module that has a state is only included while it is active.
                if (module is IStateModule stateModule)
                {
                    if (stateModule.State == ModuleState.Active)
                    {
                        // Add throws on a duplicate identifier, so the loader is assumed to hold
                        // each identifier at most once.
                        moduleStatusHealth.Add(module.SdkIdentifier, module.ModuleHealth);
                    }
                }
                else
                {
                    moduleStatusHealth.Add(module.SdkIdentifier, module.ModuleHealth);
                }
            }

            // An immutable copy is returned, so callers cannot change the map and later module
            // updates do not show up in it.
            return moduleStatusHealth.ToImmutableDictionary();
        }

        /// <summary>
        /// Each state change is passed on as a health change, so anything showing health refreshes
        /// when a module is switched on or off.
        /// </summary>
        public void HandleModuleStateChangeMessage(ModuleStateChangeMessage message)
        {
            _messageQueue.Publish(new ModuleHealthMessage(message.SdkIdentifier));
        }

        public void Dispose()
        {
            // Disposing ends the subscription, so state changes are no longer forwarded as health
            // messages.
            _messageQueueSubscriber?.Dispose();
        }
    }
}
