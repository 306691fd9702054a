using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using IXVEVO.Honeycomb.Sdk.Win10.Messaging.OutOfProcess;
using IXVEVO.SecurityDashboard.Host.Messaging;

namespace IXVEVO.SecurityDashboard.ElevatedProcess.MessageHandlers;

/// <summary>
/// A handler of one pipe's requests. Every Handle…Request method that the handler's interfaces
/// declare answers the request type it takes, recognised on the pipe by that type's TypeId.
/// </summary>
public interface IMessageHandler
{
    /// <summary>
    /// Reads each request from the pipe, answers it with the handler's method for its type and
    /// writes the response back, until the host closes the pipe.
    /// </summary>
    async Task ReceiveMessagesAsync(NamedPipeClient client)
    {
        var handleMethods = GetHandleMethods(GetType());

        while (await MessageWire.ReadAsync(client.Stream).ConfigureAwait(false) is { } frame)
        {
            var metadata = MessageWire.ReadMetadata(frame);
            if (!handleMethods.TryGetValue(metadata.TypeId, out var handleMethod))
            {
                throw new InvalidDataException($"No handler on {client.PipeName} for message type {metadata.TypeId}");
            }

            var request = MessageWire.Deserialize(frame, handleMethod.GetParameters()[0].ParameterType);
            var response = (ICorrelatedMessage)handleMethod.Invoke(this, new[] { request })!;
            await MessageWire.WriteAsync(client.Stream, response).ConfigureAwait(false);
        }
    }

    private static Dictionary<Guid, MethodInfo> GetHandleMethods(Type handlerType)
    {
        return handlerType.GetInterfaces()
            .SelectMany(x => x.GetMethods())
            .Where(x => x.Name.StartsWith("Handle", StringComparison.Ordinal) && x.GetParameters().Length == 1)
            .ToDictionary(x => (Guid)x.GetParameters()[0].ParameterType.GetField("TypeId", BindingFlags.Public | BindingFlags.Static)!.GetValue(null)!);
    }
}
