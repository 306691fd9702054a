using Autofac;
using IXVEVO.Honeycomb.Sdk.Win10.Logging.Hosts;
using IXVEVO.SecurityDashboard.Host.Services.AgentCOM;

namespace IXVEVO.SecurityDashboard.Host.Services.AgentSettings
{
    /// <summary>
    /// Keeps the user's opt-in choice. The agent stores it; the value read at start is kept here,
    /// so the screens read it without calling the agent each time.
    /// </summary>
    public sealed class UserOptIn : IUserOptIn, IStartable
    {
        private readonly IAgentInterface _agentInterface;
        private readonly IHostLogger _hostLogger;
        private bool _userOptIn;

        public UserOptIn(IAgentInterface agentInterface, IHostLogger hostLogger)
        {
            _agentInterface = agentInterface;
            _hostLogger = hostLogger;
        }

        public event EventHandler<UserOptInChangedEventArgs>? OnChange;

        public void Start()
        {
            try
            {
                _userOptIn = _agentInterface.GetUserOptIn();
            }
            catch (Exception ex)
            {
                // Without the agent the user counts as not opted in.
                _hostLogger.Warning(ex, "Unable to read the user opt-in from the agent");
            }
        }

        public bool GetUserOptIn() => _userOptIn;

        public void SetUserOptIn(bool value)
        {
            if (_userOptIn == value)
            {
                return;
            }

            try
            {
                _agentInterface.SetUserOptIn(value);
            }
            catch (Exception ex)
            {
                // The choice is not stored, so it stays as it was.
                _hostLogger.Error(ex, "Unable to store the user opt-in with the agent");
                return;
            }

            _userOptIn = value;
            OnChange?.Invoke(this, new UserOptInChangedEventArgs(value));
        }
    }
}
