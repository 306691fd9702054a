namespace IXVEVO.SecurityDashboard.Sdk.Services;

public interface ISuiteDisplayNameProvider
{
    /// <summary>The suite's name, or null to use the product's own title.</summary>
    string? SuiteDisplayName { get; }
}
