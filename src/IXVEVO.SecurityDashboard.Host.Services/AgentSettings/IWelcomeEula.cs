namespace IXVEVO.SecurityDashboard.Host.Services.AgentSettings
{
    /// <summary>
    /// Registered by the host; nothing calls a member of it.
    /// </summary>
    public interface IWelcomeEula
    {
    }
}
