/*
 * Forwards three kinds of in-process messages to the agent as named telemetry events, but only
 * while the user opt-in reports true. Start subscribes to the message queue. Each handler calls
 * Send with a fixed event name, or with ReportSent followed by the upload's Outcome. Send reads
 * the opt-in again for each event, so a change applies from the next message on. An exception from
 * the agent call is logged as a warning and goes no further. Dispose releases the subscription,
 * and does nothing if Start never ran.
 */
using Autofac;
using IXVEVO.Honeycomb.Sdk.Win10.Logging.Hosts;
using IXVEVO.Honeycomb.Sdk.Win10.Messaging.InProcess;
using IXVEVO.SecurityDashboard.Host.Services.AgentCOM;
using IXVEVO.SecurityDashboard.Host.Services.AgentSettings;
using IXVEVO.SecurityDashboard.Host.Services.AgentUpload;
using IXVEVO.SecurityDashboard.Host.Services.Messages;

namespace IXVEVO.SecurityDashboard.Host.Services.Telemetry
{
    /// <summary>
    /// Passes the host's usage events (console opened, report sent) to the agent, and only while
    /// the user has opted in.
    /// </summary>
    public sealed class TelemetryService : IStartable, IDisposable
    {
        private readonly IMessageQueue _messageQueue;
        private readonly IUserOptIn _userOptIn;
        private readonly IAgentInterface _agentInterface;
        private readonly IHostLogger _hostLogger;
        /// <summary>
        /// Stays null until Start runs, which is why Dispose uses the null-conditional call.
        /// </summary>
        private MessageQueueSubscriber? _messageQueueSubscriber;

        public TelemetryService(IMessageQueue messageQueue, IUserOptIn userOptIn, IAgentInterface agentInterface, IHostLogger hostLogger)
        {
            _messageQueue = messageQueue;
            _userOptIn = userOptIn;
            _agentInterface = agentInterface;
            _hostLogger = hostLogger;
        }

        public void Start()
        {
            // For an AgentUploadFinishedMessage, the event name is "ReportSent" joined to the text
            // form of its Outcome.
            _messageQueueSubscriber = new MessageQueueSubscriber(_messageQueue)
                .Subscribe<ConsoleOpenedFromStartMenuMessage>(ConsoleOpenedFromStartMenuMessage.MessageTypeId, _ => Send("ConsoleOpenedFromStartMenu"))
                .Subscribe<ConsoleOpenedFromTrayMessage>(ConsoleOpenedFromTrayMessage.MessageTypeId, _ => Send("ConsoleOpenedFromTray"))
                .Subscribe<AgentUploadFinishedMessage>(AgentUploadFinishedMessage.MessageTypeId, m => Send("ReportSent" + m.Outcome));
        }

        private void Send(string eventName)
        {
            // The opt-in is checked per event, not once at Start, so opting out stops later events
            // without a restart.
            if (!_userOptIn.GetUserOptIn())
            {
                return;
            }

            // Only the agent call sits inside the try, so an exception from GetUserOptIn still
            // reaches the caller.
            try
            {
                _agentInterface.SendTelemetryEvent(eventName);
            }
            catch (Exception ex)
            {
                _hostLogger.Warning(ex, "Unable to send telemetry event {Event}", eventName);
            }
        }

        public void Dispose() => _messageQueueSubscriber?.Dispose();
    }
}
