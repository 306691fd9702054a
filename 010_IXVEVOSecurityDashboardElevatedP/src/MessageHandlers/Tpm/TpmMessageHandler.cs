using IXVEVO.Honeycomb.Sdk.Win10.Logging.Hosts;
using IXVEVO.SecurityDashboard.Host.Messaging.Tpm;
using IXVEVO.SecurityDashboard.SystemInterfaces.Tpm;
using Messaging = IXVEVO.SecurityDashboard.Host.Messaging;

namespace IXVEVO.SecurityDashboard.ElevatedProcess.MessageHandlers.Tpm;

/// <summary>
/// Answers TPM requests; failures come back as data in the response body, as in the registry handler.
/// </summary>
public sealed class TpmMessageHandler : ITpmMessageHandler
{
    private readonly IHostLogger _hostLogger;
    private readonly ITpm _tpm;

    public TpmMessageHandler(IHostLogger hostLogger, ITpm tpm)
    {
        _hostLogger = hostLogger;
        _tpm = tpm;
    }

    public ClearAllKeysResponse HandleClearAllKeysRequest(ClearAllKeysRequest request)
    {
        _hostLogger.Debug("Handling {@Request} - CorrelationId: {CorrelationId}", request.GetType(), request.CorrelationId);

        var response = new ClearAllKeysResponse(request.Metadata.CorrelationId);

        try
        {
            _tpm.ClearAllKeys(request.Body.Index);
        }
        catch (Exception e)
        {
            _hostLogger.Debug(e, "Error Handling {@Request}", request.GetType());
            response.Body.ExceptionBody = new Messaging.ExceptionBody { ExceptionType = e.GetType().Name, ExceptionMessage = e.Message };
            response.Body.ReturnCode = uint.MaxValue;
        }

        _hostLogger.Debug("Returning {@Response} - CorrelationId: {CorrelationId}", response.GetType(), response.CorrelationId);

        return response;
    }
}
