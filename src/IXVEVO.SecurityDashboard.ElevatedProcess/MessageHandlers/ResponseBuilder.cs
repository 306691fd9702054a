using IXVEVO.Honeycomb.Sdk.Win10.Logging.Hosts;
using IXVEVO.SecurityDashboard.Host.Messaging;

namespace IXVEVO.SecurityDashboard.ElevatedProcess.MessageHandlers;

/// <summary>
/// The answer pattern of the registry handler for the other handlers: the response echoes the
/// request's correlation id, and a failure comes back as an ExceptionBody with ReturnCode
/// uint.MaxValue instead of escaping.
/// </summary>
internal static class ResponseBuilder
{
    public static TResponse Answer<TResponse, TBody>(IHostLogger hostLogger, ICorrelatedMessage request, TResponse response, Action<TBody> work)
        where TResponse : CorrelatedMessageBase<TBody>
        where TBody : BaseResponseBody, new()
    {
        hostLogger.Debug("Handling {@Request} - CorrelationId: {CorrelationId}", request.GetType(), request.Metadata.CorrelationId);

        try
        {
            work(response.Body);
        }
        catch (Exception e)
        {
            hostLogger.Debug(e, "Error Handling {@Request}", request.GetType());
            response.Body.ExceptionBody = new ExceptionBody { ExceptionType = e.GetType().Name, ExceptionMessage = e.Message };
            response.Body.ReturnCode = uint.MaxValue;
        }

        hostLogger.Debug("Returning {@Response} - CorrelationId: {CorrelationId}", response.GetType(), response.CorrelationId);

        return response;
    }
}
