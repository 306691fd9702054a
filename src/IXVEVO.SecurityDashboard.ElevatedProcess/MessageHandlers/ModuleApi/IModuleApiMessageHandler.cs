using IXVEVO.SecurityDashboard.Host.Messaging.ModuleApi;

namespace IXVEVO.SecurityDashboard.ElevatedProcess.MessageHandlers.ModuleApi;

/// <summary>
/// Handles the requests of the module-API pipe.
/// </summary>
public interface IModuleApiMessageHandler : IMessageHandler
{
    InvokeModuleApiResponse HandleInvokeModuleApiRequest(InvokeModuleApiRequest request);
}
