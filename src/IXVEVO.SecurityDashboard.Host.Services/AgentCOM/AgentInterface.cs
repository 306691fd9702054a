using System.Runtime.InteropServices;
using IXVEVO.SecurityDashboard.Host.Services.AgentUpload;

namespace IXVEVO.SecurityDashboard.Host.Services.AgentCOM
{
    /// <summary>
    /// Talks to the agent through its COM server, late bound by ProgID. Each call activates the
    /// server and releases it afterwards; where no COM server is registered the call throws.
    /// </summary>
    public sealed class AgentInterface : IAgentInterface
    {
        private const string AgentProgId = "IXVEVO.SecurityUpdateService.Agent";

        private const string UserOptInSettingName = "UserOptIn";

        // Return codes of the agent's UploadLogBundle.
        private const int UploadSucceeded = 0;
        private const int UploadTooBig = 1;

        public bool GetUserOptIn() => Call(agent => (string?)agent.GetSetting(UserOptInSettingName)) == "1";

        public void SetUserOptIn(bool value) => Call(agent => agent.SetSetting(UserOptInSettingName, value ? "1" : "0"));

        public AgentUploadResult UploadLogBundle(LogBundle logBundle)
        {
            int code = Call(agent => (int)agent.UploadLogBundle(logBundle.Id, logBundle.Path, logBundle.Message));

            return code switch
            {
                UploadSucceeded => AgentUploadResult.Success,
                UploadTooBig => AgentUploadResult.TooBig,
                _ => AgentUploadResult.Failed
            };
        }

        public void SendTelemetryEvent(string eventName) => Call(agent => agent.SendTelemetryEvent(eventName));

        private static void Call(Action<dynamic> call) => Call<object?>(agent =>
        {
            call(agent);
            return null;
        });

        private static T Call<T>(Func<dynamic, T> call)
        {
            Type agentType = Type.GetTypeFromProgID(AgentProgId, throwOnError: true)!;
            object agent = Activator.CreateInstance(agentType)!;
            try
            {
                return call(agent);
            }
            finally
            {
                Marshal.FinalReleaseComObject(agent);
            }
        }
    }
}
