using IXVEVO.Honeycomb.Sdk.Win10.Identifiers;
using IXVEVO.Honeycomb.Sdk.Win10.Messaging.InProcess;
using IXVEVO.SecurityDashboard.Host.Services.Messages;
using IXVEVO.SecurityDashboard.Sdk.Services;
using IXVEVO.SecurityDashboard.Sdk.Modules;

namespace IXVEVO.SecurityDashboard.Host.Services
{
    /// <summary>
    /// The module update state service is responsible for handling requests from the client's to
    /// update their modules current state.
    /// </summary>
    public sealed class ModuleUpdateState : IModuleUpdateState
    {
        private readonly IMessageQueue _messageQueue;

        private readonly IModuleLoader _moduleLoader;

        /// <summary>
        /// Constructs the module update state services class.
        /// </summary>
        /// <param name="messageQueue">The MessageQueue receive/send window/message related events for the Host.</param>
        /// <param name="moduleLoader">The ModuleLoader is responsible for loading and unloading the components of this HAF.</param>
        public ModuleUpdateState(IMessageQueue messageQueue, IModuleLoader moduleLoader)
        {
            _messageQueue = messageQueue;
            _moduleLoader = moduleLoader;
        }

        /// <summary>
        /// Called by a client to set a module's current operational state.
        /// </summary>
        /// <param name="sdkIdentifier">The sdkIdentifier of the client reporting the state change.</param>
        /// <param name="moduleState">The operational state of the client's module; of type enum ModuleState.</param>
        public void UpdateState(SdkIdentifier sdkIdentifier, ModuleState moduleState)
        {
            // A missing module, a module without state, or an unchanged state does nothing.
            // ModuleStateChangeMessage is published only on a real change, and the health and
            // notification services rely on it.
            if (_moduleLoader.GetLoadedModules().SingleOrDefault(y => y.SdkIdentifier == sdkIdentifier) is IStateModule stateModule && stateModule.State != moduleState)
            {
                // The state is set before publishing, so subscribers that read the module during
                // the message already see the new state.
                stateModule.State = moduleState;
                _messageQueue.Publish(new ModuleStateChangeMessage(sdkIdentifier, moduleState));
            }
        }
    }
}
