/*
 * Turns a private-WMI request into the executor's DataIn, runs it, and copies the executor's
 * return code and data into the response body. ResponseBuilder.Answer supplies the correlation id
 * and turns exceptions into ReturnCode uint.MaxValue.
 */
using IXVEVO.Honeycomb.Sdk.Win10.Logging.Hosts;
using IXVEVO.SecurityDashboard.Host.Messaging.Wmi.HP;
using IXVEVO.SecurityDashboard.SystemInterfaces.Wmi.HP;

namespace IXVEVO.SecurityDashboard.ElevatedProcess.MessageHandlers.Wmi.HP;

/// <summary>
/// Answers firmware method calls through the private WMI executor.
/// </summary>
public sealed class PrivateWmiMessageHandler : IPrivateWmiMessageHandler
{
    private readonly IHostLogger _hostLogger;
    private readonly IWmiExecutor _wmiExecutor;

    public PrivateWmiMessageHandler(IHostLogger hostLogger, IWmiExecutor wmiExecutor)
    {
        _hostLogger = hostLogger;
        _wmiExecutor = wmiExecutor;
    }

    public InvokeWmiMethodResponse HandleInvokeWmiMethodRequest(InvokeWmiMethodRequest request) =>
        ResponseBuilder.Answer<InvokeWmiMethodResponse, InvokeWmiMethodResponseBody>(
            _hostLogger, request, new InvokeWmiMethodResponse(request.Metadata.CorrelationId), body =>
            {
                // Method goes to the DataIn constructor, while Command, CommandType and the
                // payload are set as properties. The request's Data becomes hpqBData.
                var dataOut = _wmiExecutor.InvokeMethod(new DataIn(request.Body.Method)
                {
                    Command = request.Body.Command,
                    CommandType = request.Body.CommandType,
                    hpqBData = request.Body.Data,
                });
                // rwReturnCode is passed through unchanged, so a nonzero code from the executor
                // reaches the caller without any ExceptionBody.
                body.ReturnCode = dataOut.rwReturnCode;
                body.Data = dataOut.Data;
            });
}
