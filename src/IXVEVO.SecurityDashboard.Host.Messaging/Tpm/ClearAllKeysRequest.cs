using System;
using IXVEVO.SecurityDashboard.Sdk.Services.Types.Tpm;

namespace IXVEVO.SecurityDashboard.Host.Messaging.Tpm
{
    /// <summary>
    /// Request to clear all keys in TPM
    /// </summary>
    public sealed class ClearAllKeysRequest : CorrelatedMessageBase<ClearAllKeysRequestBody>
    {
        /// <summary>
        /// Type ID
        /// </summary>
        public static readonly Guid TypeId = Guid.Parse("53A1C5C0-E51D-4979-874F-068263F727F0");

        /// <summary>
        /// Parameterless form passes an empty type ID and empty correlation ID, so the message only
        /// becomes meaningful once those are filled in afterwards.
        /// </summary>
        public ClearAllKeysRequest() : base(default, default) { }

        /// <summary>
        /// The correlation ID is what pairs the matching response back to this request.
        /// </summary>
        public ClearAllKeysRequest(Guid correlationId) : base(TypeId, correlationId) { }
    }

    public sealed class ClearAllKeysRequestBody
    {
        /// <summary>
        /// Index. 0 is for SIK, 1 is for SRK, and 2 - 15 are for DSI index
        /// </summary>
        public HandleIndex Index { get; set; }

    }
}
