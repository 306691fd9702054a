namespace IXVEVO.SecurityDashboard.ElevatedProcess.MessageHandlers.Wmi.HP;

/// <summary>
/// Handles the requests of the private-WMI pipe.
/// </summary>
public interface IPrivateWmiMessageHandler : IMessageHandler
{
}
