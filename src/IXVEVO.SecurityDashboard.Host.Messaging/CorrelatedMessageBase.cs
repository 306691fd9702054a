using System;
using System.Text.Json.Serialization;

namespace IXVEVO.SecurityDashboard.Host.Messaging
{
    /// <summary>
    /// Identifies a message on the pipe: its type and the correlation id that pairs a response with
    /// its request.
    /// </summary>
    public sealed class MessageMetadata
    {
        public Guid TypeId { get; set; }

        public Guid CorrelationId { get; set; }
    }

    /// <summary>
    /// A message that crosses the pipe between the host and the elevated process.
    /// </summary>
    public interface ICorrelatedMessage
    {
        MessageMetadata Metadata { get; }
    }

    /// <summary>
    /// Base of every request and response. The body is never null: it is created with the message
    /// and may be replaced as a whole.
    /// </summary>
    public abstract class CorrelatedMessageBase<TBody> : ICorrelatedMessage where TBody : new()
    {
        protected CorrelatedMessageBase(Guid typeId, Guid correlationId)
        {
            Metadata = new MessageMetadata { TypeId = typeId, CorrelationId = correlationId };
        }

        public MessageMetadata Metadata { get; set; }

        [JsonIgnore]
        public Guid CorrelationId => Metadata.CorrelationId;

        public TBody Body { get; set; } = new();
    }
}
