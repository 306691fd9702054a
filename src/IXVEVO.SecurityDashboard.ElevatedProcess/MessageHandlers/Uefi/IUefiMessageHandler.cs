namespace IXVEVO.SecurityDashboard.ElevatedProcess.MessageHandlers.Uefi;

/// <summary>
/// Handles the requests of the UEFI pipe.
/// </summary>
public interface IUefiMessageHandler : IMessageHandler
{
}
