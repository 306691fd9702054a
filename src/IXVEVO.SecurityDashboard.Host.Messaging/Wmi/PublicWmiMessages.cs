/*
 * Defines the request and response messages of the public WMI pipe: three requests, each paired
 * with the response that answers it. Each message is a correlated message whose static TypeId
 * names its kind and whose body carries the data. A request and its response share a correlation
 * id, set through the constructor that takes one. The password check and the is-set query both
 * answer with BoolResponseBody. The last-boot query answers with a DateTime.
 */
using System;

namespace IXVEVO.SecurityDashboard.Host.Messaging.Wmi
{
    // Requests and responses of the public WMI pipe that the BIOS password service uses.

    public sealed class IsPasswordSetRequest : CorrelatedMessageBase<EmptyBody>
    {
        public static readonly Guid TypeId = Guid.Parse("C5F54A65-3122-468D-8AA7-EEEAD6EF8F79");

        /// <summary>
        /// Passes Guid.Empty as both the type id and the correlation id. Only the other constructor
        /// gives the message its TypeId.
        /// </summary>
        public IsPasswordSetRequest() : base(default, default) { }

        public IsPasswordSetRequest(Guid correlationId) : base(TypeId, correlationId) { }
    }

    public sealed class IsPasswordSetResponse : CorrelatedMessageBase<BoolResponseBody>
    {
        public static readonly Guid TypeId = Guid.Parse("A40A6728-EEC0-4491-9F16-725AEE0C5BC0");

        public IsPasswordSetResponse() : base(default, default) { }

        public IsPasswordSetResponse(Guid correlationId) : base(TypeId, correlationId) { }
    }

    public sealed class ValidatePasswordRequest : CorrelatedMessageBase<ValidatePasswordRequestBody>
    {
        public static readonly Guid TypeId = Guid.Parse("9EB18726-0C78-4F14-B947-70CC61F0CA5B");

        public ValidatePasswordRequest() : base(default, default) { }

        public ValidatePasswordRequest(Guid correlationId) : base(TypeId, correlationId) { }
    }

    public sealed class ValidatePasswordResponse : CorrelatedMessageBase<BoolResponseBody>
    {
        public static readonly Guid TypeId = Guid.Parse("DA558519-71CC-4DA7-A18E-389B40DFF034");

        public ValidatePasswordResponse() : base(default, default) { }

        public ValidatePasswordResponse(Guid correlationId) : base(TypeId, correlationId) { }
    }

    public sealed class GetLastBootRequest : CorrelatedMessageBase<EmptyBody>
    {
        public static readonly Guid TypeId = Guid.Parse("E33873B3-7D6B-4B8F-8530-EEAD04819FCE");

        public GetLastBootRequest() : base(default, default) { }

        public GetLastBootRequest(Guid correlationId) : base(TypeId, correlationId) { }
    }

    public sealed class GetLastBootResponse : CorrelatedMessageBase<GetLastBootResponseBody>
    {
        public static readonly Guid TypeId = Guid.Parse("99352A0D-ED46-4CC3-BA34-2869A7CC2C96");

        public GetLastBootResponse() : base(default, default) { }

        public GetLastBootResponse(Guid correlationId) : base(TypeId, correlationId) { }
    }

    public sealed class ValidatePasswordRequestBody
    {
        /// <summary>
        /// Starts as an empty string, not null, when the sender sets nothing.
        /// </summary>
        public string Password { get; set; } = string.Empty;
    }

    public sealed class BoolResponseBody : BaseResponseBody
    {
        /// <summary>
        /// Shared by IsPasswordSetResponse and ValidatePasswordResponse.
        /// </summary>
        public bool Value { get; set; }
    }

    public sealed class GetLastBootResponseBody : BaseResponseBody
    {
        /// <summary>
        /// Left unset, this is DateTime.MinValue.
        /// </summary>
        public DateTime Value { get; set; }
    }
}
