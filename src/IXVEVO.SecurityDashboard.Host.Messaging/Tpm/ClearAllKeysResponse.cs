using System;

namespace IXVEVO.SecurityDashboard.Host.Messaging.Tpm
{
    /// <summary>
    /// Response to <see cref="ClearAllKeysRequest"/>
    /// </summary>
    public sealed class ClearAllKeysResponse : CorrelatedMessageBase<ClearAllKeysResponseBody>
    {
        /// <summary>
        /// Type ID.
        /// </summary>
        public static readonly Guid TypeId = Guid.Parse("EBAC699B-0C4B-4B08-B390-10300A4F27B4");

        /// <summary>
        /// Parameterless form leaves type ID and correlation ID empty until they are assigned.
        /// </summary>
        public ClearAllKeysResponse() : base(default, default) { }

        /// <summary>
        /// Reuse the request's correlation ID here so the sender can match this response.
        /// </summary>
        public ClearAllKeysResponse(Guid correlationId) : base(TypeId, correlationId) { }
    }

    /// <summary>
    /// Response body for <see cref="ClearAllKeysResponse"/>
    /// </summary>
    public sealed class ClearAllKeysResponseBody:BaseResponseBody
    {
    }
}
