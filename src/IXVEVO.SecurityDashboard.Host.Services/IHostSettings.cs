using IXVEVO.Honeycomb.Sdk.Win10.Identifiers;

namespace IXVEVO.SecurityDashboard.Host.Services;

/// <summary>Settings of the running host program.</summary>
public interface IHostSettings
{
    /// <summary>The identifier of the host program itself.</summary>
    SdkIdentifier SdkIdentifier { get; }
}
