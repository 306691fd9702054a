using IXVEVO.Honeycomb.Sdk.Win10.Identifiers;
using IXVEVO.SecurityDashboard.Sdk.Modules;

namespace IXVEVO.SecurityDashboard.Sdk.Services;

/// <summary>
/// Lets a module add, replace and remove its entries in the host's notification area, and gives the
/// entries shown now, per module.
/// </summary>
public interface INotificationAreaProvider
{
    void AddOrUpdate(SdkIdentifier sdkIdentifier, Notification notification);

    void Remove(SdkIdentifier sdkIdentifier, string notificationId);

    void RemoveAll(SdkIdentifier sdkIdentifier);

    IReadOnlyDictionary<SdkIdentifier, List<Notification>> GetNotifications();
}
