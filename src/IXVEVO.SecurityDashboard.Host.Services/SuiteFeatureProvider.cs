/*
 * Reads the SuiteFeatures value under the agent's registry key on first access and caches it as
 * flags, and Contains tests those flags. A read or conversion failure is logged and yields None.
 * That result is cached like any other, so the value is never read again for the life of the
 * instance.
 */
using IXVEVO.Honeycomb.Sdk.Win10.Logging.Hosts;
using IXVEVO.SecurityDashboard.Host.Services.Registry;
using IXVEVO.SecurityDashboard.Sdk.Services;
using IXVEVO.SecurityDashboard.Sdk.Services.Types.Registry;
using IXVEVO.SecurityDashboard.SystemInterfaces.Registry;

namespace IXVEVO.SecurityDashboard.Host.Services
{
    /// <summary>
    /// The suite's features, a DWORD of <see cref="SuiteFeatureFlags"/> under the agent's registry
    /// key, read once. A missing or unreadable value switches no feature on.
    /// </summary>
    public sealed class SuiteFeatureProvider : ISuiteFeatureProvider
    {
        private const string SuiteFeaturesValueName = "SuiteFeatures";

        private readonly Lazy<SuiteFeatureFlags> _features;

        public SuiteFeatureProvider(IRegistry registry, IHostLogger hostLogger)
        {
            _features = new Lazy<SuiteFeatureFlags>(() =>
            {
                try
                {
                    // 0 is passed as the default, so an absent value that comes back as that
                    // default converts to no flags.
                    object? value = registry.GetValue(KeyPath.AgentRegistryLocation.ToGetString(), SuiteFeaturesValueName, 0);
                    return (SuiteFeatureFlags)Convert.ToInt32(value);
                }
                catch (Exception ex)
                {
                    hostLogger.Warning(ex, "Unable to read the suite features");
                    return SuiteFeatureFlags.None;
                }
            });
        }

        public SuiteFeatureFlags Features => _features.Value;

        /// <summary>
        /// HasFlag needs every bit of the argument. With Features holding only one of two requested
        /// bits the result is false, and passing None always returns true.
        /// </summary>
        public bool Contains(SuiteFeatureFlags features) => Features.HasFlag(features);
    }
}
