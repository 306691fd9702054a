/*
 * Uploads log bundles through the agent one after another on a worker thread and sums the
 * per-bundle outcomes into one result. The result is returned and also published as an
 * AgentUploadFinishedMessage. An empty list returns Invalid and publishes nothing.
 */
using IXVEVO.Honeycomb.Sdk.Win10.Logging.Hosts;
using IXVEVO.Honeycomb.Sdk.Win10.Messaging.InProcess;
using IXVEVO.SecurityDashboard.Host.Services.AgentCOM;

namespace IXVEVO.SecurityDashboard.Host.Services.AgentUpload
{
    /// <summary>
    /// Hands log bundles to the agent one by one and sums up the outcome; when done it publishes
    /// <see cref="AgentUploadFinishedMessage"/>.
    /// </summary>
    public sealed class AgentUploadService : IAgentUpload
    {
        private readonly IAgentInterface _agentInterface;
        private readonly IMessageQueue _messageQueue;
        private readonly IHostLogger _hostLogger;

        public AgentUploadService(IAgentInterface agentInterface, IMessageQueue messageQueue, IHostLogger hostLogger)
        {
            _agentInterface = agentInterface;
            _messageQueue = messageQueue;
            _hostLogger = hostLogger;
        }

        public async Task<AgentUploadResult> UploadLogs(List<LogBundle> logBundles)
        {
            if (logBundles.Count == 0)
            {
                return AgentUploadResult.Invalid;
            }

            // Task.Run keeps the blocking COM calls off the caller's thread. ToList makes every
            // upload finish before the results are counted.
            List<AgentUploadResult> results = await Task.Run(() => logBundles.Select(Upload).ToList());

            int uploaded = results.Count(r => r == AgentUploadResult.Success);
            // Examples: [Success, Failed] gives PartiallyUploaded, [TooBig, Failed] gives TooBig,
            // and [Failed, Failed] gives Failed.
            AgentUploadResult result = uploaded == results.Count ? AgentUploadResult.Success
                : uploaded > 0 ? AgentUploadResult.PartiallyUploaded
                : results.Contains(AgentUploadResult.TooBig) ? AgentUploadResult.TooBig
                : AgentUploadResult.Failed;

            // PartiallyUploaded maps to PartialSuccess, while TooBig and Failed both map to
            // Failure.
            _messageQueue.Publish(new AgentUploadFinishedMessage
            {
                Outcome = result switch
                {
                    AgentUploadResult.Success => UploadOutcome.Success,
                    AgentUploadResult.PartiallyUploaded => UploadOutcome.PartialSuccess,
                    _ => UploadOutcome.Failure
                }
            });

            return result;
        }

        private AgentUploadResult Upload(LogBundle logBundle)
        {
            try
            {
                return _agentInterface.UploadLogBundle(logBundle);
            }
            catch (Exception ex)
            {
                // A throw, such as when no agent COM server is registered, counts as Failed for
                // this bundle only, so the remaining bundles are still tried.
                _hostLogger.Error(ex, "Unable to upload log bundle {Id}", logBundle.Id);
                return AgentUploadResult.Failed;
            }
        }
    }
}
