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
    private CustomLoggingPolicies()
    {
    }

    public IReadOnlyList<ILoggingPolicy> Policies { get; } = [];

    public static CustomLoggingPolicies Create() => new();
}
