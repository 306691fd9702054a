/*
 * Routes a module-API request to a loaded elevated module and copies that module's answer into the
 * response. The work runs inside ResponseBuilder.Answer, so the response carries the request's
 * correlation id. Any exception, including the one for a missing module, comes back as an
 * ExceptionBody with ReturnCode uint.MaxValue.
 */
using IXVEVO.Honeycomb.Sdk.Win10.Logging.Hosts;
using IXVEVO.SecurityDashboard.Host.Messaging.ModuleApi;
using IXVEVO.SecurityDashboard.Host.Services;
using IXVEVO.SecurityDashboard.SystemInterfaces.ModuleApi;

namespace IXVEVO.SecurityDashboard.ElevatedProcess.MessageHandlers.ModuleApi;

/// <summary>
/// Hands each DataIn to the elevated module whose SDK identifier is the request's ApiId, once the
/// elevated modules are loaded; that module's IModuleApiExecutor answers it.
/// </summary>
public sealed class ModuleApiMessageHandler : IModuleApiMessageHandler
{
    private readonly IHostLogger _hostLogger;
    private readonly IModuleLoader _moduleLoader;
    private readonly ICompleteModuleLoader _completeModuleLoader;

    public ModuleApiMessageHandler(IHostLogger hostLogger, IModuleLoader moduleLoader, ICompleteModuleLoader completeModuleLoader)
    {
        _hostLogger = hostLogger;
        _moduleLoader = moduleLoader;
        _completeModuleLoader = completeModuleLoader;
    }

    public InvokeModuleApiResponse HandleInvokeModuleApiRequest(InvokeModuleApiRequest request) =>
        ResponseBuilder.Answer<InvokeModuleApiResponse, InvokeModuleApiResponseBody>(
            _hostLogger, request, new InvokeModuleApiResponse(request.Metadata.CorrelationId), body =>
            {
                // Called before the lookup, so the module list is read only after this wait
                // returns.
                _completeModuleLoader.WaitForModulesLoaded();

                // A module must match the id and also implement IModuleApiExecutor. If several
                // qualify, the first in GetLoadedModules order wins. If none does, the throw ends
                // up as ReturnCode uint.MaxValue in the response.
                var executor = _moduleLoader.GetLoadedModules()
                    .Where(x => x.SdkIdentifier.Id == request.Body.ApiId)
                    .OfType<IModuleApiExecutor>()
                    .FirstOrDefault()
                    ?? throw new InvalidOperationException($"No elevated module serves the API {request.Body.ApiId}");

                // The module's ReturnCode is copied as it is, so a module that returns
                // uint.MaxValue looks like a handler failure by ReturnCode alone; only
                // ExceptionBody tells the two apart.
                var dataOut = executor.InvokeMethod(request.Body);
                body.ReturnCode = dataOut.ReturnCode;
                body.Data = dataOut.Data;
            });
}
