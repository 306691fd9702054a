using IXVEVO.SecurityDashboard.Host.Services.AgentUpload;

namespace IXVEVO.SecurityDashboard.Host.Services.AgentCOM
{
    /// <summary>
    /// The calls the host makes to the agent, the separate Windows service that holds the user's
    /// settings and uploads reports.
    /// </summary>
    public interface IAgentInterface
    {
        bool GetUserOptIn();

        void SetUserOptIn(bool value);

        /// <summary>
        /// Hands one log bundle to the agent, which uploads it.
        /// </summary>
        AgentUploadResult UploadLogBundle(LogBundle logBundle);

        /// <summary>
        /// Hands a usage event to the agent, which sends it on.
        /// </summary>
        void SendTelemetryEvent(string eventName);
    }
}
