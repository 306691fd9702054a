/*
 * Declares one method per registry request type. Each takes its request and returns the matching
 * response: set or get a DWORD, a string or a byte array, or delete a value.
 */
using IXVEVO.SecurityDashboard.Host.Messaging.Registry;

namespace IXVEVO.SecurityDashboard.ElevatedProcess.MessageHandlers.Registry;

/// <summary>
/// Handles the requests of the registry pipe.
/// </summary>
public interface IRegistryMessageHandler : IMessageHandler
{
    SetDWordResponse HandleSetDWordRequest(SetDWordRequest request);

    GetDWordResponse HandleGetDWordRequest(GetDWordRequest request);

    SetStringResponse HandleSetStringRequest(SetStringRequest request);

    GetStringResponse HandleGetStringRequest(GetStringRequest request);

    SetBytesResponse HandleSetBytesRequest(SetBytesRequest request);

    GetBytesResponse HandleGetBytesRequest(GetBytesRequest request);

    DeleteValueResponse HandleDeleteValueRequest(DeleteValueRequest request);
}
