namespace IXVEVO.SecurityDashboard.ElevatedProcess.MessageHandlers.Tpm;

/// <summary>
/// Handles the requests of the TPM pipe.
/// </summary>
public interface ITpmMessageHandler : IMessageHandler
{
}
