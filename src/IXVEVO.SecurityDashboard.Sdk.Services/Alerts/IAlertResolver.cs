using IXVEVO.Honeycomb.Sdk.Win10.Identifiers;

namespace IXVEVO.SecurityDashboard.Sdk.Services.Alerts;

/// <summary>Gives the alerts of the loaded modules.</summary>
public interface IAlertResolver
{
    IReadOnlyDictionary<SdkIdentifier, IEnumerable<IAlert>> GetAllAlerts();

    IEnumerable<IAlert> GetAlerts(SdkIdentifier sdkIdentifier);
}
