using IXVEVO.Honeycomb.Sdk.Win10.Logging.Hosts;
using IXVEVO.SecurityDashboard.Host.Services.Registry;
using IXVEVO.SecurityDashboard.Sdk.Services;
using IXVEVO.SecurityDashboard.Sdk.Services.Types.Registry;
using IXVEVO.SecurityDashboard.SystemInterfaces.Registry;

namespace IXVEVO.SecurityDashboard.Host.Services
{
    /// <summary>
    /// The suite's display name, a string under the agent's registry key, read once. Null when it
    /// is missing, empty or unreadable, so the screens use the product's own title.
    /// </summary>
    public sealed class SuiteDisplayNameProvider : ISuiteDisplayNameProvider
    {
        private const string SuiteDisplayNameValueName = "SuiteDisplayName";

        private readonly Lazy<string?> _suiteDisplayName;

        public SuiteDisplayNameProvider(IRegistry registry, IHostLogger hostLogger)
        {
            _suiteDisplayName = new Lazy<string?>(() =>
            {
                try
                {
                    string? name = registry.GetValue(KeyPath.AgentRegistryLocation.ToGetString(), SuiteDisplayNameValueName, string.Empty) as string;
                    return string.IsNullOrEmpty(name) ? null : name;
                }
                catch (Exception ex)
                {
                    hostLogger.Warning(ex, "Unable to read the suite display name");
                    return null;
                }
            });
        }

        public string? SuiteDisplayName => _suiteDisplayName.Value;
    }
}
