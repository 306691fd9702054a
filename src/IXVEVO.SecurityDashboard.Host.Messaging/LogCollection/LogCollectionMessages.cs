/*
 * Defines the request and response pairs of the log-collection pipe, each type fixing its own
 * TypeId and body type. The parameterless constructors leave Metadata empty; MessageWire's JSON
 * reader then overwrites it from the frame, because Metadata has a public setter. The
 * correlation-id constructors stamp the type's TypeId when a message is built to send.
 */
using System;
using System.Collections.Generic;

namespace IXVEVO.SecurityDashboard.Host.Messaging.LogCollection
{
    // Requests and responses of the log-collection pipe: collect the log bundles, delete given
    // bundles, clear the log files.

    public sealed class CollectBundleRequest : CorrelatedMessageBase<EmptyBody>
    {
        /// <summary>
        /// Static, so it is not serialised. On the wire the type is known only by Metadata.TypeId,
        /// which only the correlation-id constructor sets from this field.
        /// </summary>
        public static readonly Guid TypeId = Guid.Parse("A7935195-A9E8-487C-AEB2-0C39F7853D6E");

        /// <summary>
        /// Leaves Metadata.TypeId as Guid.Empty, so a message built this way is not recognised by
        /// type unless Metadata is filled in afterwards.
        /// </summary>
        public CollectBundleRequest() : base(default, default) { }

        public CollectBundleRequest(Guid correlationId) : base(TypeId, correlationId) { }
    }

    /// <summary>
    /// Its body derives from BaseResponseBody, so besides Locations it carries ReturnCode and
    /// ExceptionBody.
    /// </summary>
    public sealed class CollectBundleResponse : CorrelatedMessageBase<CollectBundleResponseBody>
    {
        public static readonly Guid TypeId = Guid.Parse("62C42575-CA5B-48BC-870D-643CC3FDFA9C");

        public CollectBundleResponse() : base(default, default) { }

        public CollectBundleResponse(Guid correlationId) : base(TypeId, correlationId) { }
    }

    /// <summary>
    /// The only request of this pipe that carries data: the names of the bundles to delete.
    /// </summary>
    public sealed class DeleteBundleRequest : CorrelatedMessageBase<DeleteBundleRequestBody>
    {
        public static readonly Guid TypeId = Guid.Parse("D854E9D6-1A1F-41D9-824F-A5F680F23BAE");

        public DeleteBundleRequest() : base(default, default) { }

        public DeleteBundleRequest(Guid correlationId) : base(TypeId, correlationId) { }
    }

    /// <summary>
    /// Deleting and clearing report only success or failure, so both responses use BaseResponseBody
    /// directly.
    /// </summary>
    public sealed class DeleteBundleResponse : CorrelatedMessageBase<BaseResponseBody>
    {
        public static readonly Guid TypeId = Guid.Parse("F35975BE-F249-49BF-8A4D-AE68CEC966E8");

        public DeleteBundleResponse() : base(default, default) { }

        public DeleteBundleResponse(Guid correlationId) : base(TypeId, correlationId) { }
    }

    public sealed class ClearLogsRequest : CorrelatedMessageBase<EmptyBody>
    {
        public static readonly Guid TypeId = Guid.Parse("F411C5C4-453B-4A27-9706-0CB398B32912");

        public ClearLogsRequest() : base(default, default) { }

        public ClearLogsRequest(Guid correlationId) : base(TypeId, correlationId) { }
    }

    public sealed class ClearLogsResponse : CorrelatedMessageBase<BaseResponseBody>
    {
        public static readonly Guid TypeId = Guid.Parse("91A43555-1DB8-45C8-A906-7E8398C776D8");

        public ClearLogsResponse() : base(default, default) { }

        public ClearLogsResponse(Guid correlationId) : base(TypeId, correlationId) { }
    }

    public sealed class DeleteBundleRequestBody
    {
        /// <summary>
        /// Starts as an empty list, so a request whose JSON omits LogBundles names no bundle
        /// instead of holding null.
        /// </summary>
        public IList<string> LogBundles { get; set; } = new List<string>();
    }

    public sealed class CollectBundleResponseBody : BaseResponseBody
    {
        /// <summary>
        /// Paths of the collected log bundles.
        /// </summary>
        public IList<string> Locations { get; set; } = new List<string>();
    }
}
