namespace IXVEVO.SecurityDashboard.Host.Services.AgentSettings
{
    /// <summary>
    /// The user's opt-in choice, held by the agent.
    /// </summary>
    public interface IUserOptIn
    {
        /// <summary>
        /// Raised when <see cref="SetUserOptIn"/> changes the value.
        /// </summary>
        event EventHandler<UserOptInChangedEventArgs> OnChange;

        bool GetUserOptIn();

        void SetUserOptIn(bool value);
    }
}
