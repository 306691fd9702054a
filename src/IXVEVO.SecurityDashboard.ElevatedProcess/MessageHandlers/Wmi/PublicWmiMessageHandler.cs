/*
 * Serves the three public WMI queries over the pipe, one method per request type. Each method
 * makes a single IPublicWmiExecutor call and stores its result in body.Value. Every call is
 * wrapped by ResponseBuilder.Answer, so a WMI exception comes back as an ExceptionBody with
 * ReturnCode uint.MaxValue.
 */
using IXVEVO.Honeycomb.Sdk.Win10.Logging.Hosts;
using IXVEVO.SecurityDashboard.Host.Messaging.Wmi;

namespace IXVEVO.SecurityDashboard.ElevatedProcess.MessageHandlers.Wmi;

/// <summary>
/// Answers the BIOS password and last-boot queries through the public WMI executor.
/// </summary>
public sealed class PublicWmiMessageHandler : IPublicWmiMessageHandler
{
    private readonly IHostLogger _hostLogger;
    private readonly IPublicWmiExecutor _wmiExecutor;

    public PublicWmiMessageHandler(IHostLogger hostLogger, IPublicWmiExecutor wmiExecutor)
    {
        _hostLogger = hostLogger;
        _wmiExecutor = wmiExecutor;
    }

    public IsPasswordSetResponse HandleIsPasswordSetRequest(IsPasswordSetRequest request) =>
        ResponseBuilder.Answer<IsPasswordSetResponse, BoolResponseBody>(
            _hostLogger, request, new IsPasswordSetResponse(request.Metadata.CorrelationId),
            body => body.Value = _wmiExecutor.IsPasswordSet());

    /// <summary>
    /// A wrong password gives Value false with ReturnCode 0. Only an exception, such as a missing
    /// BIOS setting interface, sets ReturnCode uint.MaxValue, so callers must check both.
    /// </summary>
    public ValidatePasswordResponse HandleValidatePasswordRequest(ValidatePasswordRequest request) =>
        ResponseBuilder.Answer<ValidatePasswordResponse, BoolResponseBody>(
            _hostLogger, request, new ValidatePasswordResponse(request.Metadata.CorrelationId),
            body => body.Value = _wmiExecutor.ValidatePassword(request.Body.Password));

    /// <summary>
    /// Value is meaningful only when ReturnCode is 0, because on failure the lambda never assigns
    /// it.
    /// </summary>
    public GetLastBootResponse HandleGetLastBootRequest(GetLastBootRequest request) =>
        ResponseBuilder.Answer<GetLastBootResponse, GetLastBootResponseBody>(
            _hostLogger, request, new GetLastBootResponse(request.Metadata.CorrelationId),
            body => body.Value = _wmiExecutor.GetLastBoot());
}
