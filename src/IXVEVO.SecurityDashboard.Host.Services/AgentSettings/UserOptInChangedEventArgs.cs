/*
 * Carries the value that UserOptIn.SetUserOptIn has just stored when it raises OnChange.
 */
namespace IXVEVO.SecurityDashboard.Host.Services.AgentSettings
{
    public sealed class UserOptInChangedEventArgs : EventArgs
    {
        public UserOptInChangedEventArgs(bool userOptInValue)
        {
            UserOptInValue = userOptInValue;
        }

        public bool UserOptInValue { get; }
    }
}
