namespace IXVEVO.SecurityDashboard.Sdk.Services;

/// <summary>
/// A failure reported by a host service, with the code the service returned. Each service family
/// derives its own type, which decides how the code is turned into a user-facing message.
/// </summary>
public class HostServiceException : Exception
{
    public HostServiceException(string message, uint errorCode, Exception? innerException = null)
        : base(message, innerException)
    {
        ErrorCode = errorCode;
    }

    public uint ErrorCode { get; }

    /// <summary>
    /// The translated, user-facing message for <see cref="ErrorCode"/>; set by the host when it
    /// raises the exception, otherwise the exception's own message.
    /// </summary>
    public string ErrorMessage
    {
        get => _errorMessage ?? Message;
        set => _errorMessage = value;
    }

    private string? _errorMessage;
}
