namespace IXVEVO.SecurityDashboard.Host.Services.AgentSettings
{
    /// <summary>
    /// Registered by the host as <see cref="IWelcomeEula"/>; nothing resolves it or calls it.
    /// </summary>
    public sealed class WelcomeEula : IWelcomeEula
    {
    }
}
