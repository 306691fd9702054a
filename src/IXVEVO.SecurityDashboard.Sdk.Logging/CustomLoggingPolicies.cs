using IXVEVO.SecurityDashboard.Sdk.Logging.LoggingPolicy;

namespace IXVEVO.SecurityDashboard.Sdk.Logging;

/// <summary>
/// The logging policies (sinks) that a host logger applies, in order.
/// </summary>
public interface ICustomLoggingPolicies
{
    IReadOnlyList<ILoggingPolicy> Policies { get; }
}

public sealed class CustomLoggingPolicies : ICustomLoggingPolicies
{
    private readonly List<ILoggingPolicy> _policies = [];

    private CustomLoggingPolicies()
    {
    }

    public IReadOnlyList<ILoggingPolicy> Policies => _policies;

    public static CustomLoggingPolicies Create() => new();

    /// <summary>Adds the policy; a null policy (no sink chosen) adds nothing.</summary>
    public CustomLoggingPolicies With(ILoggingPolicy? policy)
    {
        if (policy is not null)
        {
            _policies.Add(policy);
        }

        return this;
    }
}
