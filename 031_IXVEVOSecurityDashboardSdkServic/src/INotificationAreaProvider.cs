using IXVEVO.Honeycomb.Sdk.Win10.Identifiers;
using IXVEVO.SecurityDashboard.Sdk.Modules;

namespace IXVEVO.SecurityDashboard.Sdk.Services;

/// <summary>Gives the notifications that modules currently show, per module.</summary>
public interface INotificationAreaProvider
{
    IReadOnlyDictionary<SdkIdentifier, List<Notification>> GetNotifications();
}
