using Autofac;
using IXVEVO.Honeycomb.Sdk.Win10.Messaging.InProcess;
using IXVEVO.SecurityDashboard.Host.Services.Messages;
using IXVEVO.SecurityDashboard.Sdk.Modules;
using IXVEVO.SecurityDashboard.Sdk.Services.AppHealth;

namespace IXVEVO.SecurityDashboard.Host.Services.AppHealth
{
    /// <summary>
    /// The application's health is the worst health among the modules (Unknown when none reports
    /// one). It is recomputed on every module health message and an <see cref="AppHealthMessage"/>
    /// is published when it changes.
    /// </summary>
    public sealed class AppHealthController : IStartable, IAppHealthController, IDisposable
    {
        private readonly IMessageQueue _messageQueue;
        private readonly IModuleHealthController _moduleHealthController;
        private MessageQueueSubscriber? _messageQueueSubscriber;
        private ApplicationHealth _currentAppHealth;

        public AppHealthController(IMessageQueue messageQueue, IModuleHealthController moduleHealthController)
        {
            _messageQueue = messageQueue;
            _moduleHealthController = moduleHealthController;
        }

        public void Start()
        {
            _currentAppHealth = ComputeAppHealth();
            _messageQueueSubscriber = new MessageQueueSubscriber(_messageQueue)
                .Subscribe<ModuleHealthMessage>(ModuleHealthMessage.MessageTypeId, HandleModuleHealthMessage);
        }

        // Asked of the modules loaded now: Start runs before any module is loaded.
        public ApplicationHealth GetCurrentAppHealth() => ComputeAppHealth();

        private void HandleModuleHealthMessage(ModuleHealthMessage message)
        {
            ApplicationHealth appHealth = ComputeAppHealth();
            if (appHealth != _currentAppHealth)
            {
                _currentAppHealth = appHealth;
                _messageQueue.Publish<AppHealthMessage>();
            }
        }

        // Unknown < Healthy < Warning < Error, so the worst health is the highest value.
        private ApplicationHealth ComputeAppHealth()
            => _moduleHealthController.GetModulesHealth().Values.DefaultIfEmpty(ApplicationHealth.Unknown).Max();

        public void Dispose() => _messageQueueSubscriber?.Dispose();
    }
}
