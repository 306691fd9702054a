using IXVEVO.SecurityDashboard.Host.Messaging.Tpm;

namespace IXVEVO.SecurityDashboard.ElevatedProcess.MessageHandlers.Tpm;

/// <summary>
/// Handles the requests of the TPM pipe.
/// </summary>
public interface ITpmMessageHandler : IMessageHandler
{
    ClearAllKeysResponse HandleClearAllKeysRequest(ClearAllKeysRequest request);
}
