using IXVEVO.Honeycomb.Sdk.Win10.Identifiers;
using IXVEVO.SecurityDashboard.Sdk.Modules;

namespace IXVEVO.SecurityDashboard.Sdk.Services;

/// <summary>Gives the notifications that modules currently show, per module.</summary>
public interface INotificationAreaProvider
{
    void AddOrUpdate(SdkIdentifier sdkIdentifier, Notification notification);

    void Remove(SdkIdentifier sdkIdentifier, string notificationId);

    void RemoveAll(SdkIdentifier sdkIdentifier);

    IReadOnlyDictionary<SdkIdentifier, List<Notification>> GetNotifications();
}
