/*
 * Passes a clear-all-keys request's Index to ITpm.ClearAllKeys inside ResponseBuilder.Answer, and
 * the response echoes the request's correlation id.
 */
using IXVEVO.Honeycomb.Sdk.Win10.Logging.Hosts;
using IXVEVO.SecurityDashboard.Host.Messaging.Tpm;
using IXVEVO.SecurityDashboard.SystemInterfaces.Tpm;

namespace IXVEVO.SecurityDashboard.ElevatedProcess.MessageHandlers.Tpm;

/// <summary>
/// Answers TPM requests; failures come back as data in the response body.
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

    /// <summary>
    /// The lambda ignores the body, so on success the body's initial ReturnCode stands. If
    /// ClearAllKeys throws, the response gets ReturnCode uint.MaxValue and an ExceptionBody.
    /// </summary>
    public ClearAllKeysResponse HandleClearAllKeysRequest(ClearAllKeysRequest request) =>
        ResponseBuilder.Answer<ClearAllKeysResponse, ClearAllKeysResponseBody>(
            _hostLogger, request, new ClearAllKeysResponse(request.Metadata.CorrelationId),
            _ => _tpm.ClearAllKeys(request.Body.Index));
}
