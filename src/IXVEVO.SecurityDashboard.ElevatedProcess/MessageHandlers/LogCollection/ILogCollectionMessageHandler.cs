/*
 * Declares the three log-collection requests. IMessageHandler's dispatch finds each Handle method
 * by its name and single parameter, and keys it by that request type's TypeId.
 */
using IXVEVO.SecurityDashboard.Host.Messaging.LogCollection;

namespace IXVEVO.SecurityDashboard.ElevatedProcess.MessageHandlers.LogCollection;

/// <summary>
/// Handles the requests of the log-collection pipe.
/// </summary>
public interface ILogCollectionMessageHandler : IMessageHandler
{
    CollectBundleResponse HandleCollectBundleRequest(CollectBundleRequest request);

    DeleteBundleResponse HandleDeleteBundleRequest(DeleteBundleRequest request);

    ClearLogsResponse HandleClearLogsRequest(ClearLogsRequest request);
}
