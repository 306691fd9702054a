/*
 * Uploads log bundles through the agent and returns their combined outcome.
 */
namespace IXVEVO.SecurityDashboard.Host.Services.AgentUpload
{
    public interface IAgentUpload
    {
        Task<AgentUploadResult> UploadLogs(List<LogBundle> logBundles);
    }
}
