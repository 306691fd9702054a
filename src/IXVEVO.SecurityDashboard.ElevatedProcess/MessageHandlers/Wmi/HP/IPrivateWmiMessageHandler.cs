using IXVEVO.SecurityDashboard.Host.Messaging.Wmi.HP;

namespace IXVEVO.SecurityDashboard.ElevatedProcess.MessageHandlers.Wmi.HP;

/// <summary>
/// Handles the requests of the private-WMI pipe.
/// </summary>
public interface IPrivateWmiMessageHandler : IMessageHandler
{
    InvokeWmiMethodResponse HandleInvokeWmiMethodRequest(InvokeWmiMethodRequest request);
}
