/*
 * Reads, writes and deletes registry values by sending request messages through
 * ISystemInterfaceManager and unpacking the matching responses. Each public method follows the
 * same sequence: build a request tagged with a fresh id from IGuidFactory, log its type and
 * metadata, await the reply, and log the reply's type and metadata. If the reply carries an
 * ExceptionBody, the method logs it with the return code and hands both to
 * HostServiceExceptionHelper.ThrowHostServiceException as a RegistryServiceException. The service
 * keeps no state between calls beyond its three injected dependencies.
 */
namespace IXVEVO.SecurityDashboard.Host.Services.Registry;

using System.Threading.Tasks;
using IXVEVO.Honeycomb.Sdk.Win10.Logging.Hosts;
using IXVEVO.Honeycomb.Sdk.Win10.Services.GuidFactory;
using IXVEVO.SecurityDashboard.Host.Messaging.Registry;
using IXVEVO.SecurityDashboard.Sdk.Services.Registry;
using IXVEVO.SecurityDashboard.Sdk.Services.Types.Registry;

/// <summary>
/// Value operations are addressed by a KeyPath plus a value name, and every type-specific pair
/// (DWord, string, bytes) has its own request and response message types.
/// </summary>
public class RegistryService : IRegistryService
{
    /// <summary>
    /// Receives Verbose entries for every send and receive, and a Debug entry when a reply reports
    /// an exception.
    /// </summary>
    private readonly IHostLogger _hostLogger;
    /// <summary>
    /// Called once per operation, so each request gets its own id.
    /// </summary>
    private readonly IGuidFactory _guidFactory;
    /// <summary>
    /// The only channel through which registry work is performed; this class never touches the
    /// registry itself.
    /// </summary>
    private readonly ISystemInterfaceManager _systemInterfaceManager;

    /// <summary>
    /// Stores the dependencies as given, with no null checks, so a missing dependency only surfaces
    /// when a method first uses it.
    /// </summary>
    public RegistryService(
        IHostLogger hostLogger,
        IGuidFactory guidFactory,
        ISystemInterfaceManager systemInterfaceManager)
    {
        _hostLogger = hostLogger;
        _guidFactory = guidFactory;
        _systemInterfaceManager = systemInterfaceManager;
    }

    public async Task SetDWordAsync(KeyPath path, string valueName, uint value)
    {
        // The nested initializer `Body = { ... }` sets properties on the Body object the request
        // already holds rather than assigning a new one, so the request constructor must leave
        // Body non-null.
        var requestMessage = new SetDWordRequest(_guidFactory.CreateGuid())
        {
            Body =
            {
                Path = path,
                ValueName = valueName,
                Value = value
            }
        };

        // Only the request's type and Metadata are logged, not Body, so the path, value name and
        // value never reach the log at this level.
        _hostLogger.Verbose("Sending {@Request} with {@Metadata}", requestMessage.GetType(), requestMessage.Metadata);

        // ConfigureAwait(false) lets the rest of the method run without returning to the caller's
        // synchronization context.
        var response = await _systemInterfaceManager.SendMessageAsync<SetDWordRequest, SetDWordResponse>(requestMessage).ConfigureAwait(false);

        _hostLogger.Verbose("Received {@Response} with {@Metadata}", response.GetType(), response.Metadata);

        // The reply's ExceptionBody being non-null is the only failure test here; ReturnCode is
        // read only for logging and for the exception.
        if (response.Body.ExceptionBody is not null)
        {
            _hostLogger.Debug("{@Response} contained exception {@ExceptionBody} and code {@Code}", response.GetType(), response.Body.ExceptionBody, response.Body.ReturnCode);
            // The message names the operation, so the resulting RegistryServiceException
            // identifies which call failed.
            HostServiceExceptionHelper.ThrowHostServiceException<RegistryServiceException>("Failed to perform task SetDWordAsync", response.Body.ExceptionBody, response.Body.ReturnCode);
        }
    }

    /// <summary>
    /// Returns the uint from the reply's Value once the ExceptionBody check has passed.
    /// </summary>
    public async Task<uint> GetDWordAsync(KeyPath path, string valueName)
    {
        var requestMessage = new GetDWordRequest(_guidFactory.CreateGuid())
        {
            Body =
            {
                Path = path,
                ValueName = valueName
            }
        };

        _hostLogger.Verbose("Sending {@Request} with {@Metadata}", requestMessage.GetType(), requestMessage.Metadata);

        var response = await _systemInterfaceManager.SendMessageAsync<GetDWordRequest, GetDWordResponse>(requestMessage).ConfigureAwait(false);

        _hostLogger.Verbose("Received {@Response} with {@Metadata}", response.GetType(), response.Metadata);

        if (response.Body.ExceptionBody is not null)
        {
            _hostLogger.Debug("{@Response} contained exception {@ExceptionBody} and code {@Code}", response.GetType(), response.Body.ExceptionBody, response.Body.ReturnCode);
            HostServiceExceptionHelper.ThrowHostServiceException<RegistryServiceException>("Failed to perform task GetDWordAsync", response.Body.ExceptionBody, response.Body.ReturnCode);
        }

        // This line is reached only when ExceptionBody is null or the helper call returns.
        return response.Body.Value;
    }

    /// <summary>
    /// Sends the string as supplied; no validation of its length or content happens here.
    /// </summary>
    public async Task SetStringAsync(KeyPath path, string valueName, string value)
    {
        var requestMessage = new SetStringRequest(_guidFactory.CreateGuid())
        {
            Body =
            {
                Path = path,
                ValueName = valueName,
                Value = value
            }
        };

        _hostLogger.Verbose("Sending {@Request} with {@Metadata}", requestMessage.GetType(), requestMessage.Metadata);

        var response = await _systemInterfaceManager.SendMessageAsync<SetStringRequest, SetStringResponse>(requestMessage).ConfigureAwait(false);

        _hostLogger.Verbose("Received {@Response} with {@Metadata}", response.GetType(), response.Metadata);

        if (response.Body.ExceptionBody is not null)
        {
            _hostLogger.Debug("{@Response} contained exception {@ExceptionBody} and code {@Code}", response.GetType(), response.Body.ExceptionBody, response.Body.ReturnCode);
            HostServiceExceptionHelper.ThrowHostServiceException<RegistryServiceException>("Failed to perform task SetStringAsync", response.Body.ExceptionBody, response.Body.ReturnCode);
        }
    }

    /// <summary>
    /// The nullable return type passes through whatever the reply holds, so a null Value reaches
    /// the caller unchanged.
    /// </summary>
    public async Task<string?> GetStringAsync(KeyPath path, string valueName)
    {
        var requestMessage = new GetStringRequest(_guidFactory.CreateGuid())
        {
            Body =
            {
                Path = path,
                ValueName = valueName,
            }
        };

        _hostLogger.Verbose("Sending {@Request} with {@Metadata}", requestMessage.GetType(), requestMessage.Metadata);

        var response = await _systemInterfaceManager.SendMessageAsync<GetStringRequest, GetStringResponse>(requestMessage).ConfigureAwait(false);

        _hostLogger.Verbose("Received {@Response} with {@Metadata}", response.GetType(), response.Metadata);

        if (response.Body.ExceptionBody is not null)
        {
            _hostLogger.Debug("{@Response} contained exception {@ExceptionBody} and code {@Code}", response.GetType(), response.Body.ExceptionBody, response.Body.ReturnCode);
            HostServiceExceptionHelper.ThrowHostServiceException<RegistryServiceException>("Failed to perform task GetStringAsync", response.Body.ExceptionBody, response.Body.ReturnCode);
        }

        // Returns the reply's string without a null check or copy.
        return response.Body.Value;
    }

    /// <summary>
    /// The array reference goes into the request body as is, so changes the caller makes before the
    /// message is consumed could be visible in it.
    /// </summary>
    public async Task SetBytesAsync(KeyPath path, string valueName, byte[] value)
    {
        var requestMessage = new SetBytesRequest(_guidFactory.CreateGuid())
        {
            Body =
            {
                Path = path,
                ValueName = valueName,
                Value = value
            }
        };

        _hostLogger.Verbose("Sending {@Request} with {@Metadata}", requestMessage.GetType(), requestMessage.Metadata);

        var response = await _systemInterfaceManager.SendMessageAsync<SetBytesRequest, SetBytesResponse>(requestMessage).ConfigureAwait(false);

        _hostLogger.Verbose("Received {@Response} with {@Metadata}", response.GetType(), response.Metadata);

        if (response.Body.ExceptionBody is not null)
        {
            _hostLogger.Debug("{@Response} contained exception {@ExceptionBody} and code {@Code}", response.GetType(), response.Body.ExceptionBody, response.Body.ReturnCode);
            HostServiceExceptionHelper.ThrowHostServiceException<RegistryServiceException>("Failed to perform task SetBytesAsync", response.Body.ExceptionBody, response.Body.ReturnCode);
        }
    }

    /// <summary>
    /// The returned array is the reply's own Value reference, not a copy.
    /// </summary>
    public async Task<byte[]> GetBytesAsync(KeyPath path, string valueName)
    {
        var requestMessage = new GetBytesRequest(_guidFactory.CreateGuid())
        {
            Body =
            {
                Path = path,
                ValueName = valueName
            }
        };

        _hostLogger.Verbose("Sending {@Request} with {@Metadata}", requestMessage.GetType(), requestMessage.Metadata);

        var response = await _systemInterfaceManager.SendMessageAsync<GetBytesRequest, GetBytesResponse>(requestMessage).ConfigureAwait(false);

        _hostLogger.Verbose("Received {@Response} with {@Metadata}", response.GetType(), response.Metadata);

        if (response.Body.ExceptionBody is not null)
        {
            _hostLogger.Debug("{@Response} contained exception {@ExceptionBody} and code {@Code}", response.GetType(), response.Body.ExceptionBody, response.Body.ReturnCode);
            HostServiceExceptionHelper.ThrowHostServiceException<RegistryServiceException>("Failed to perform task GetBytesAsync", response.Body.ExceptionBody, response.Body.ReturnCode);
        }

        // Same completion rule as the other getters: the value is read only after the
        // ExceptionBody check.
        return response.Body.Value;
    }

    /// <summary>
    /// Carries just the path and value name; the reply's Body is used only for its ExceptionBody
    /// and ReturnCode.
    /// </summary>
    public async Task DeleteValueAsync(KeyPath path, string valueName)
    {
        var requestMessage = new DeleteValueRequest(_guidFactory.CreateGuid())
        {
            Body =
            {
                Path = path,
                ValueName = valueName
            }
        };

        _hostLogger.Verbose("Sending {@Request} with {@Metadata}", requestMessage.GetType(), requestMessage.Metadata);

        var response = await _systemInterfaceManager.SendMessageAsync<DeleteValueRequest, DeleteValueResponse>(requestMessage).ConfigureAwait(false);

        _hostLogger.Verbose("Received {@Response} with {@Metadata}", response.GetType(), response.Metadata);

        if (response.Body.ExceptionBody is not null)
        {
            _hostLogger.Debug("{@Response} contained exception {@ExceptionBody} and code {@Code}", response.GetType(), response.Body.ExceptionBody, response.Body.ReturnCode);
            // On failure the operation name in the message is "DeleteValueAsync".
            HostServiceExceptionHelper.ThrowHostServiceException<RegistryServiceException>("Failed to perform task DeleteValueAsync", response.Body.ExceptionBody, response.Body.ReturnCode);
        }
    }
}
