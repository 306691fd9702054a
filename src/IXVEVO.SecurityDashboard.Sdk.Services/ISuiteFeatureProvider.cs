namespace IXVEVO.SecurityDashboard.Sdk.Services;

public interface ISuiteFeatureProvider
{
    SuiteFeatureFlags Features { get; }

    /// <summary>True when every flag in <paramref name="features"/> is switched on.</summary>
    bool Contains(SuiteFeatureFlags features);
}
