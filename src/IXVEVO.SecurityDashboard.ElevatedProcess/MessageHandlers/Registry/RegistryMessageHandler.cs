/*
 * Serves registry read, write and delete requests that arrive as messages, and answers each with a
 * response carrying the request's correlation id. Every handler follows the same path. It logs the
 * request, turns the message path into a key name through KeyPathValidation, makes one call on the
 * injected IRegistry and returns. Writes and deletes use the set form of the path and reads use
 * the get form. No exception leaves a handler: it is caught, and its type name and message go into
 * the response's ExceptionBody. The handlers share only the logger and registry given to the
 * constructor.
 */
#region Usings

using System;
using IXVEVO.Honeycomb.Sdk.Win10.Logging.Hosts;
using IXVEVO.SecurityDashboard.Host.Services.Registry;
using IXVEVO.SecurityDashboard.SystemInterfaces.Registry;
using IXVEVO.SecurityDashboard.Utilities.Common;
using Microsoft.Win32;
using Messaging = IXVEVO.SecurityDashboard.Host.Messaging;

#endregion Usings

namespace IXVEVO.SecurityDashboard.ElevatedProcess.MessageHandlers.Registry;

public sealed class RegistryMessageHandler : IRegistryMessageHandler
{
    private readonly IHostLogger _hostLogger;
    private readonly IRegistry _registry;

    public RegistryMessageHandler(
        IHostLogger hostLogger,
        IRegistry registry)
    {
        _hostLogger = hostLogger;
        _registry = registry;
    }

    public Messaging.Registry.SetDWordResponse HandleSetDWordRequest(Messaging.Registry.SetDWordRequest request)
    {
        // Only the request's type is logged, not its body. The key and value name are logged after
        // the path is translated, and the value being written never reaches the log.
        _hostLogger.Debug("Handling {@Request} - CorrelationId: {CorrelationId}", request.GetType(), request.CorrelationId);

        // The response is built before the try so that a failure still answers with the caller's
        // correlation id, taken from the request metadata.
        var response = new Messaging.Registry.SetDWordResponse(request.Metadata.CorrelationId);

        try
        {
            // Any exception from translating the path skips the registry call entirely and is
            // reported through the catch below.
            var setKeyName = KeyPathValidation.ToSetString(request.Body.Path);

            // Logs the translated key name rather than the raw message path, so the log shows the
            // key actually used.
            _hostLogger.Debug("{KeyName} - {ValueName}", setKeyName, request.Body.ValueName);

            // The value kind is fixed by the handler as RegistryValueKind.DWord. The message
            // cannot choose how the value is stored.
            _registry.SetValue(setKeyName, request.Body.ValueName.NotNull(nameof(request.Body.ValueName)), request.Body.Value, RegistryValueKind.DWord);
        }
        catch (Exception e)
        {
            _hostLogger.Debug(e, "Error Handling {@Request}", request.GetType());
            // Only the exception's type name and message go back to the caller. The exception
            // object itself stays in the debug log entry above.
            response.Body.ExceptionBody = new Messaging.ExceptionBody { ExceptionType = e.GetType().Name, ExceptionMessage = e.Message };
            // uint.MaxValue marks failure. On success ReturnCode keeps whatever value the response
            // constructor gave it.
            response.Body.ReturnCode = uint.MaxValue;
        }

        _hostLogger.Debug("Returning {@Response} - CorrelationId: {CorrelationId}", response.GetType(), response.CorrelationId);

        return response;
    }

    public Messaging.Registry.GetDWordResponse HandleGetDWordRequest(Messaging.Registry.GetDWordRequest request)
    {
        _hostLogger.Debug("Handling {@Request} - CorrelationId: {CorrelationId}", request.GetType(), request.CorrelationId);

        var response = new Messaging.Registry.GetDWordResponse(request.Metadata.CorrelationId);

        try
        {
            var getKeyName = KeyPathValidation.ToGetString(request.Body.Path);

            _hostLogger.Debug("{KeyName} - {ValueName}", getKeyName, request.Body.ValueName);

            // 0u is passed as the fallback for a value that cannot be found. A caller therefore
            // cannot tell an absent value from a stored zero by Value alone.
            var value = _registry.GetValue(getKeyName, request.Body.ValueName.NotNull(nameof(request.Body.ValueName)), 0u);

            // Convert.ToUInt32 accepts any convertible result. A stored 5 gives 5u, but a negative
            // int such as -1 would throw OverflowException. That lands in the catch and leaves
            // Value unset.
            response.Body.Value = Convert.ToUInt32(value);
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

    public Messaging.Registry.SetStringResponse HandleSetStringRequest(Messaging.Registry.SetStringRequest request)
    {
        _hostLogger.Debug("Handling {@Request} - CorrelationId: {CorrelationId}", request.GetType(), request.CorrelationId);

        var response = new Messaging.Registry.SetStringResponse(request.Metadata.CorrelationId);

        try
        {
            var setKeyName = KeyPathValidation.ToSetString(request.Body.Path);

            _hostLogger.Debug("{KeyName} - {ValueName}", setKeyName, request.Body.ValueName);

            // Stored with RegistryValueKind.String. As with the DWord write, the kind comes from
            // the handler, not the message.
            _registry.SetValue(setKeyName, request.Body.ValueName.NotNull(nameof(request.Body.ValueName)), request.Body.Value, RegistryValueKind.String);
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

    public Messaging.Registry.GetStringResponse HandleGetStringRequest(Messaging.Registry.GetStringRequest request)
    {
        _hostLogger.Debug("Handling {@Request} - CorrelationId: {CorrelationId}", request.GetType(), request.CorrelationId);

        var response = new Messaging.Registry.GetStringResponse(request.Metadata.CorrelationId);

        try
        {
            var getKeyName = KeyPathValidation.ToGetString(request.Body.Path);

            _hostLogger.Debug("{KeyName} - {ValueName}", getKeyName, request.Body.ValueName);

            // string.Empty is the fallback for a missing value, so an absent value and an empty
            // stored string answer alike.
            var value = _registry.GetValue(getKeyName, request.Body.ValueName.NotNull(nameof(request.Body.ValueName)), string.Empty);

            // This is a direct cast, not a conversion. A value stored as another type, such as a
            // DWORD, throws InvalidCastException and becomes a failure response.
            response.Body.Value = (string)value;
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

    public Messaging.Registry.SetBytesResponse HandleSetBytesRequest(Messaging.Registry.SetBytesRequest request)
    {
        _hostLogger.Debug("Handling {@Request} - CorrelationId: {CorrelationId}", request.GetType(), request.CorrelationId);

        var response = new Messaging.Registry.SetBytesResponse(request.Metadata.CorrelationId);

        try
        {
            var setKeyName = KeyPathValidation.ToSetString(request.Body.Path);

            _hostLogger.Debug("{KeyName} - {ValueName}", setKeyName, request.Body.ValueName);

            // Stored with RegistryValueKind.Binary, using the message's byte array as given.
            _registry.SetValue(setKeyName, request.Body.ValueName.NotNull(nameof(request.Body.ValueName)), request.Body.Value, RegistryValueKind.Binary);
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

    public Messaging.Registry.GetBytesResponse HandleGetBytesRequest(Messaging.Registry.GetBytesRequest request)
    {
        _hostLogger.Debug("Handling {@Request} - CorrelationId: {CorrelationId}", request.GetType(), request.CorrelationId);

        var response = new Messaging.Registry.GetBytesResponse(request.Metadata.CorrelationId);

        try
        {
            var getKeyName = KeyPathValidation.ToGetString(request.Body.Path);

            _hostLogger.Debug("{KeyName} - {ValueName}", getKeyName, request.Body.ValueName);

            // Array.Empty<byte>() is the fallback for a missing value, so an absent value and a
            // zero-length stored value look the same to the caller.
            var value = _registry.GetValue(getKeyName, request.Body.ValueName.NotNull(nameof(request.Body.ValueName)), Array.Empty<byte>());

            // The direct cast fails with InvalidCastException when the stored value is not a byte
            // array. Value is then left at its default and the failure is reported instead.
            response.Body.Value = (byte[])value;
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

    public Messaging.Registry.DeleteValueResponse HandleDeleteValueRequest(Messaging.Registry.DeleteValueRequest request)
    {
        _hostLogger.Debug("Handling {@Request} - CorrelationId: {CorrelationId}", request.GetType(), request.CorrelationId);

        var response = new Messaging.Registry.DeleteValueResponse(request.Metadata.CorrelationId);

        try
        {
            // Deleting is a write, so it uses the set form of the path, as the Set handlers do,
            // rather than the get form used by reads.
            var setKeyName = KeyPathValidation.ToSetString(request.Body.Path);

            _hostLogger.Debug("{KeyName} - {ValueName}", setKeyName, request.Body.ValueName);

            // Only the named value is removed. The key name is passed through for the registry
            // call to locate it.
            _registry.DeleteValue(setKeyName, request.Body.ValueName.NotNull(nameof(request.Body.ValueName)));
        }
        catch (Exception e)
        {
            // The catch here matches every other handler, so a delete failure reports the same way
            // as a failed read or write.
            _hostLogger.Debug(e, "Error Handling {@Request}", request.GetType());
            response.Body.ExceptionBody = new Messaging.ExceptionBody { ExceptionType = e.GetType().Name, ExceptionMessage = e.Message };
            response.Body.ReturnCode = uint.MaxValue;
        }

        _hostLogger.Debug("Returning {@Response} - CorrelationId: {CorrelationId}", response.GetType(), response.CorrelationId);

        return response;
    }
}
