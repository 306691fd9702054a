/*
 * Creates and throws common exceptions from methods marked DoesNotReturn. The compiler's
 * null-state and flow analysis then treats the code after a call as unreachable, so callers need
 * no return or extra null check after the call. Each method builds a fresh exception from its
 * arguments, and no method returns.
 */
using System.Diagnostics.CodeAnalysis;

namespace IXVEVO.Honeycomb.Sdk.Win10.Common;

/// <summary>
/// Every method throws; callers rely on that after the call.
/// </summary>
public static class ExceptionHelper
{
    [DoesNotReturn]
    public static void ThrowArgumentException(string message, string paramName) =>
        throw new ArgumentException(message, paramName);

    [DoesNotReturn]
    public static void ThrowArgumentOutOfRangeException(string paramName, object? actualValue) =>
        throw new ArgumentOutOfRangeException(paramName, actualValue, null);

    [DoesNotReturn]
    public static void ThrowIOException(string message, Exception? innerException) =>
        throw new IOException(message, innerException);

    [DoesNotReturn]
    public static void ThrowInvalidOperationException(string message, Exception? innerException = null) =>
        throw new InvalidOperationException(message, innerException);

    [DoesNotReturn]
    public static void ThrowFileNotFoundException(string message) =>
        throw new FileNotFoundException(message);
}
