using IXVEVO.Honeycomb.Sdk.Win10.Identifiers;

namespace IXVEVO.SecurityDashboard.Sdk.Services.Alerts;

/// <summary>Counts the alerts the user has not seen yet.</summary>
public interface IAlertService
{
    /// <summary>Marks every alert up to now as seen.</summary>
    void SetLastViewedTime();

    int GetTotalUnreadAlerts();

    /// <summary>Replaces the module's alerts with <paramref name="alerts"/>.</summary>
    void UpdateAlerts(SdkIdentifier sdkIdentifier, IEnumerable<IAlert> alerts);
}
