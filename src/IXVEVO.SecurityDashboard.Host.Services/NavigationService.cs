/*
 * Routes client requests to open the console onto the in-process message queue, gated by agent
 * policy. Each request checks the policy first and, if allowed, publishes a show-main-window
 * message and then a second message choosing the page or settings tab. An unsupported page or a
 * null identifier still shows the window but only logs a debug line.
 */
using IXVEVO.Honeycomb.Sdk.Win10.Identifiers;
using IXVEVO.Honeycomb.Sdk.Win10.Logging.Hosts;
using IXVEVO.Honeycomb.Sdk.Win10.Messaging.InProcess;
using IXVEVO.SecurityDashboard.Host.Services.AgentPolicy;
using IXVEVO.SecurityDashboard.Host.Services.Messages;
using IXVEVO.SecurityDashboard.Sdk.Services;
using IXVEVO.SecurityDashboard.Sdk.Services.Types;

namespace IXVEVO.SecurityDashboard.Host.Services
{
    public class NavigationService : INavigationService
    {
        private readonly IMessageQueue _messageQueue;
        private readonly IHostLogger _hostLogger;
        private readonly IAgentPolicy _agentPolicy;

        public NavigationService(IMessageQueue messageQueue, IHostLogger hostLogger, IAgentPolicy agentPolicy)
        {
            _messageQueue = messageQueue;
            _hostLogger = hostLogger;
            _agentPolicy = agentPolicy;
        }

        public void ShowConsoleWindowPage(ConsoleWindowPage consoleWindowPage)
        {
            // Nothing is published when the console is hidden by policy, so no window or page
            // message goes out.
            if (!_agentPolicy.ShouldShowConsoleWindow())
            {
                _hostLogger.Debug("Console is hidden by policy - ignoring request to show it");
                return;
            }

            // Only the alerts page has a second policy check, so the home page needs just the
            // console check.
            if (consoleWindowPage == ConsoleWindowPage.AlertsPage && !_agentPolicy.ShouldShowAlerts())
            {
                _hostLogger.Debug("Alerts page is hidden by policy - ignoring request to show it");
                return;
            }

            // This is published before the page switch, so the window is shown even when the page
            // falls to the default case.
            _messageQueue.Publish<ShowMainWindowMessage>();

            switch (consoleWindowPage)
            {
                case ConsoleWindowPage.HomePage:
                    _messageQueue.Publish<HomeMessage>();
                    break;

                case ConsoleWindowPage.AlertsPage:
                    _messageQueue.Publish<AlertsMessage>();
                    break;

                default:
                    _hostLogger.Debug("A module attempted to navigate to an unsupported page in ShowConsoleWindow");
                    break;
            }
        }

        public void ShowSettingsTab(SdkIdentifier? sdkIdentifier)
        {
            if (!_agentPolicy.ShouldShowConsoleWindow())
            {
                _hostLogger.Debug("Console is hidden by policy - ignoring request to show settings tab");
                return;
            }

            _messageQueue.Publish<ShowMainWindowMessage>();

            // When the identifier is null, the window is already shown but no tab is selected.
            if (sdkIdentifier is not null)
            {
                _messageQueue.Publish(new SettingsTabMessage(sdkIdentifier.Id));
            }
            else
            {
                _hostLogger.Debug("A module attempted to navigate to a null settings tab in ShowConsoleWindow");
            }
        }
    }
}
