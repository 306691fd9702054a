using IXVEVO.SecurityDashboard.Host.Messaging.Wmi;

namespace IXVEVO.SecurityDashboard.ElevatedProcess.MessageHandlers.Wmi;

/// <summary>
/// Handles the requests of the public WMI pipe.
/// </summary>
public interface IPublicWmiMessageHandler : IMessageHandler
{
    IsPasswordSetResponse HandleIsPasswordSetRequest(IsPasswordSetRequest request);

    ValidatePasswordResponse HandleValidatePasswordRequest(ValidatePasswordRequest request);

    GetLastBootResponse HandleGetLastBootRequest(GetLastBootRequest request);
}
