namespace IXVEVO.SecurityDashboard.Host.Services.AgentPolicy
{
    /// <summary>
    /// What the agent's policy lets the dashboard show.
    /// </summary>
    public interface IAgentPolicy
    {
        bool ShouldShowConsoleWindow();

        bool ShouldShowTrayIcon();

        bool ShouldShowAlerts();
    }

    /// <summary>
    /// The agent's policy as the registry holds it (see <see cref="AgentPolicyHelper"/>).
    /// </summary>
    public sealed class AgentPolicyImpl : IAgentPolicy
    {
        public bool ShouldShowConsoleWindow() => AgentPolicyHelper.ShouldShowConsoleWindow();

        public bool ShouldShowTrayIcon() => AgentPolicyHelper.ShouldShowTrayIcon();

        public bool ShouldShowAlerts() => AgentPolicyHelper.ShouldShowAlerts();
    }
}
