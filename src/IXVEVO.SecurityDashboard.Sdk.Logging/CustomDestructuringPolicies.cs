/*
 * A fluent builder of Serilog destructuring policies. Create starts an empty list, and each With
 * call appends a new instance of the policy type, keeping call order. Policies returns that list.
 */
using Serilog.Core;

namespace IXVEVO.SecurityDashboard.Sdk.Logging;

/// <summary>
/// The destructuring policies that a host logger applies, in order.
/// </summary>
public interface ICustomDestructuringPolicies
{
    IReadOnlyList<IDestructuringPolicy> Policies { get; }
}

public sealed class CustomDestructuringPolicies : ICustomDestructuringPolicies
{
    private readonly List<IDestructuringPolicy> _policies = [];

    private CustomDestructuringPolicies()
    {
    }

    public IReadOnlyList<IDestructuringPolicy> Policies => _policies;

    public static CustomDestructuringPolicies Create() => new();

    /// <summary>
    /// Calling With twice with the same type adds two separate instances.
    /// </summary>
    public CustomDestructuringPolicies With<TPolicy>() where TPolicy : IDestructuringPolicy, new()
    {
        _policies.Add(new TPolicy());
        return this;
    }
}
