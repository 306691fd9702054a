using System;
using System.Buffers.Binary;
using System.IO;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace IXVEVO.SecurityDashboard.Host.Messaging
{
    /// <summary>
    /// The one wire format of both ends of the pipes: each message is a frame of a 4-byte
    /// little-endian length followed by the message as UTF-8 JSON
    /// (<c>{"Metadata":{"TypeId":…,"CorrelationId":…},"Body":{…}}</c>). A request is recognised by
    /// Metadata.TypeId; its response carries the request's Metadata.CorrelationId.
    /// </summary>
    public static class MessageWire
    {
        private static readonly JsonSerializerOptions Options = new(JsonSerializerDefaults.General);

        /// <summary>
        /// Writes one message as a frame.
        /// </summary>
        public static async Task WriteAsync(Stream stream, ICorrelatedMessage message, CancellationToken cancellationToken = default)
        {
            var json = JsonSerializer.SerializeToUtf8Bytes(message, message.GetType(), Options);
            var frame = new byte[sizeof(int) + json.Length];
            BinaryPrimitives.WriteInt32LittleEndian(frame, json.Length);
            json.CopyTo(frame, sizeof(int));
            await stream.WriteAsync(frame, cancellationToken).ConfigureAwait(false);
            await stream.FlushAsync(cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Reads the next frame; null when the other end has closed the pipe.
        /// </summary>
        public static async Task<byte[]?> ReadAsync(Stream stream, CancellationToken cancellationToken = default)
        {
            var header = new byte[sizeof(int)];
            if (!await ReadExactlyOrEndAsync(stream, header, cancellationToken).ConfigureAwait(false))
            {
                return null;
            }

            var json = new byte[BinaryPrimitives.ReadInt32LittleEndian(header)];
            if (!await ReadExactlyOrEndAsync(stream, json, cancellationToken).ConfigureAwait(false))
            {
                throw new EndOfStreamException("The pipe closed in the middle of a message.");
            }

            return json;
        }

        /// <summary>
        /// The type id and correlation id of a frame.
        /// </summary>
        public static MessageMetadata ReadMetadata(byte[] frame)
        {
            return JsonSerializer.Deserialize<Envelope>(frame, Options)?.Metadata
                ?? throw new InvalidDataException("The message carries no metadata.");
        }

        /// <summary>
        /// The message of a frame as the given message type.
        /// </summary>
        public static object Deserialize(byte[] frame, Type messageType)
        {
            return JsonSerializer.Deserialize(frame, messageType, Options)
                ?? throw new InvalidDataException($"The message is not a {messageType.Name}.");
        }

        private static async Task<bool> ReadExactlyOrEndAsync(Stream stream, byte[] buffer, CancellationToken cancellationToken)
        {
            var read = await stream.ReadAtLeastAsync(buffer, buffer.Length, throwOnEndOfStream: false, cancellationToken).ConfigureAwait(false);
            return read == buffer.Length;
        }

        private sealed class Envelope
        {
            public MessageMetadata? Metadata { get; set; }
        }
    }
}
