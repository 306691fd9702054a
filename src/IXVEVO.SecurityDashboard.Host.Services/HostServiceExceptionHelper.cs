using System.Diagnostics.CodeAnalysis;
using IXVEVO.SecurityDashboard.Host.Messaging;
using IXVEVO.SecurityDashboard.Sdk.Services;

namespace IXVEVO.SecurityDashboard.Host.Services;

/// <summary>
/// Raises host service failures as the caller's exception type, with the user-facing message that
/// the host's error parser gives for the code.
/// </summary>
public static class HostServiceExceptionHelper
{
    /// <summary>Set by the host at start-up; gives the translated message for a failure.</summary>
    public static Func<HostServiceException, string>? ServiceErrorParser { get; set; }

    /// <summary>Throws a <typeparamref name="T"/> for a failure that the other end reported.</summary>
    [DoesNotReturn]
    public static void ThrowHostServiceException<T>(string message, ExceptionBody exceptionBody, uint returnCode)
        where T : HostServiceException
    {
        ThrowHostServiceException<T>($"{message}: {exceptionBody.ExceptionType}: {exceptionBody.ExceptionMessage}", returnCode);
    }

    /// <summary>Throws a <typeparamref name="T"/> with the given code.</summary>
    [DoesNotReturn]
    public static void ThrowHostServiceException<T>(string message, uint errorCode)
        where T : HostServiceException
    {
        // Every HostServiceException type takes (message, errorCode, innerException).
        var exception = (T)Activator.CreateInstance(typeof(T), message, errorCode, null)!;
        exception.ErrorMessage = ServiceErrorParser?.Invoke(exception) ?? exception.Message;
        throw exception;
    }
}
