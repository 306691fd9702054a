namespace IXVEVO.SecurityDashboard.Host.Messaging
{
    /// <summary>
    /// Common part of every response body. A fresh response reports success: ReturnCode 0 and no
    /// ExceptionBody.
    /// </summary>
    public class BaseResponseBody
    {
        public uint ReturnCode { get; set; }

        public ExceptionBody? ExceptionBody { get; set; }
    }

    /// <summary>
    /// Body of a request that carries no data.
    /// </summary>
    public sealed class EmptyBody
    {
    }

    /// <summary>
    /// The type name and message of an exception raised while handling a request.
    /// </summary>
    public sealed class ExceptionBody
    {
        public string ExceptionType { get; set; } = string.Empty;

        public string ExceptionMessage { get; set; } = string.Empty;
    }
}
