/*
 * Defines the seven request and response pairs of the registry pipe, with their bodies. Every
 * request body derives from RegistryValueRequestBody, so each names a key and a value. Set bodies
 * add the typed Value to write, get responses add the Value read, and set and delete responses use
 * BaseResponseBody alone. The parameterless constructors give empty metadata that the JSON reader
 * overwrites; the correlation-id constructors stamp this type's TypeId.
 */
using System;
using IXVEVO.SecurityDashboard.Sdk.Services.Types.Registry;

namespace IXVEVO.SecurityDashboard.Host.Messaging.Registry
{
    // Requests and responses of the registry pipe. A request names the key by KeyPath, which the
    // elevated process validates; the value name is required there.

    public sealed class SetDWordRequest : CorrelatedMessageBase<SetDWordRequestBody>
    {
        /// <summary>
        /// Static and therefore not serialised; the wire carries this id only through
        /// Metadata.TypeId.
        /// </summary>
        public static readonly Guid TypeId = Guid.Parse("EA0D6C6B-9768-42D0-97CA-F7219F2E8BC7");

        public SetDWordRequest() : base(default, default) { }

        public SetDWordRequest(Guid correlationId) : base(TypeId, correlationId) { }
    }

    /// <summary>
    /// A write answers only with ReturnCode and ExceptionBody, and does not echo the value.
    /// </summary>
    public sealed class SetDWordResponse : CorrelatedMessageBase<BaseResponseBody>
    {
        public static readonly Guid TypeId = Guid.Parse("BCE3DA9B-53F9-4E51-B85B-CBD2ACD9C395");

        public SetDWordResponse() : base(default, default) { }

        public SetDWordResponse(Guid correlationId) : base(TypeId, correlationId) { }
    }

    /// <summary>
    /// The three get requests and DeleteValueRequest share the same body type, so their TypeId
    /// alone tells them apart on the wire.
    /// </summary>
    public sealed class GetDWordRequest : CorrelatedMessageBase<RegistryValueRequestBody>
    {
        public static readonly Guid TypeId = Guid.Parse("9A0724D1-5FB9-47C3-AB31-EB60CC28C7D6");

        public GetDWordRequest() : base(default, default) { }

        public GetDWordRequest(Guid correlationId) : base(TypeId, correlationId) { }
    }

    public sealed class GetDWordResponse : CorrelatedMessageBase<GetDWordResponseBody>
    {
        public static readonly Guid TypeId = Guid.Parse("6A0F3E1D-DDC7-460D-9A4D-5340EC0A8091");

        public GetDWordResponse() : base(default, default) { }

        public GetDWordResponse(Guid correlationId) : base(TypeId, correlationId) { }
    }

    public sealed class SetStringRequest : CorrelatedMessageBase<SetStringRequestBody>
    {
        public static readonly Guid TypeId = Guid.Parse("4D6B7C73-EB2A-4043-BCB7-D26848780A69");

        public SetStringRequest() : base(default, default) { }

        public SetStringRequest(Guid correlationId) : base(TypeId, correlationId) { }
    }

    public sealed class SetStringResponse : CorrelatedMessageBase<BaseResponseBody>
    {
        public static readonly Guid TypeId = Guid.Parse("26C6210F-9D82-4A04-9760-44BA0DF22F2D");

        public SetStringResponse() : base(default, default) { }

        public SetStringResponse(Guid correlationId) : base(TypeId, correlationId) { }
    }

    public sealed class GetStringRequest : CorrelatedMessageBase<RegistryValueRequestBody>
    {
        public static readonly Guid TypeId = Guid.Parse("027D5F61-B7CE-4B65-8717-83E98CDB2E47");

        public GetStringRequest() : base(default, default) { }

        public GetStringRequest(Guid correlationId) : base(TypeId, correlationId) { }
    }

    public sealed class GetStringResponse : CorrelatedMessageBase<GetStringResponseBody>
    {
        public static readonly Guid TypeId = Guid.Parse("E39FA673-F449-4790-8532-A640FE5C0850");

        public GetStringResponse() : base(default, default) { }

        public GetStringResponse(Guid correlationId) : base(TypeId, correlationId) { }
    }

    public sealed class SetBytesRequest : CorrelatedMessageBase<SetBytesRequestBody>
    {
        public static readonly Guid TypeId = Guid.Parse("0415908F-07B9-4453-AEA0-392DDBEAC444");

        public SetBytesRequest() : base(default, default) { }

        public SetBytesRequest(Guid correlationId) : base(TypeId, correlationId) { }
    }

    public sealed class SetBytesResponse : CorrelatedMessageBase<BaseResponseBody>
    {
        public static readonly Guid TypeId = Guid.Parse("1ADE2873-8BAD-404F-AC71-543308CC2BE8");

        public SetBytesResponse() : base(default, default) { }

        public SetBytesResponse(Guid correlationId) : base(TypeId, correlationId) { }
    }

    public sealed class GetBytesRequest : CorrelatedMessageBase<RegistryValueRequestBody>
    {
        public static readonly Guid TypeId = Guid.Parse("B9E10339-EA62-4CB1-ACCD-9508C6E3C9DA");

        public GetBytesRequest() : base(default, default) { }

        public GetBytesRequest(Guid correlationId) : base(TypeId, correlationId) { }
    }

    public sealed class GetBytesResponse : CorrelatedMessageBase<GetBytesResponseBody>
    {
        public static readonly Guid TypeId = Guid.Parse("3029FEA9-C057-44AA-ABC6-52AF255D5B9D");

        public GetBytesResponse() : base(default, default) { }

        public GetBytesResponse(Guid correlationId) : base(TypeId, correlationId) { }
    }

    /// <summary>
    /// Uses the plain value body, which holds just the key and the name of the value to remove.
    /// </summary>
    public sealed class DeleteValueRequest : CorrelatedMessageBase<RegistryValueRequestBody>
    {
        public static readonly Guid TypeId = Guid.Parse("1C1F0D43-95E8-4D25-9F41-8C21DED5135C");

        public DeleteValueRequest() : base(default, default) { }

        public DeleteValueRequest(Guid correlationId) : base(TypeId, correlationId) { }
    }

    public sealed class DeleteValueResponse : CorrelatedMessageBase<BaseResponseBody>
    {
        public static readonly Guid TypeId = Guid.Parse("FC0CE1B3-6445-4AE4-94A3-AA712DAA9F50");

        public DeleteValueResponse() : base(default, default) { }

        public DeleteValueResponse(Guid correlationId) : base(TypeId, correlationId) { }
    }

    /// <summary>
    /// Not sealed because the three set bodies extend it; the get and delete requests use it as it
    /// is.
    /// </summary>
    public class RegistryValueRequestBody
    {
        public KeyPath Path { get; set; }

        /// <summary>
        /// Declared nullable, so the JSON reader accepts a request without it, and the check
        /// happens on the elevated side.
        /// </summary>
        public string? ValueName { get; set; }
    }

    public sealed class SetDWordRequestBody : RegistryValueRequestBody
    {
        /// <summary>
        /// A uint covers the whole DWORD range, 0 to 4294967295, so no sign conversion is needed.
        /// </summary>
        public uint Value { get; set; }
    }

    public sealed class SetStringRequestBody : RegistryValueRequestBody
    {
        /// <summary>
        /// An omitted Value deserialises as an empty string, not null.
        /// </summary>
        public string Value { get; set; } = string.Empty;
    }

    public sealed class SetBytesRequestBody : RegistryValueRequestBody
    {
        /// <summary>
        /// Defaults to an empty array. System.Text.Json carries a byte[] as a base64 string.
        /// </summary>
        public byte[] Value { get; set; } = Array.Empty<byte>();
    }

    public sealed class GetDWordResponseBody : BaseResponseBody
    {
        /// <summary>
        /// Starts at 0, which is also a legal DWORD, so a failed read cannot be told from a zero by
        /// Value alone; check ReturnCode first.
        /// </summary>
        public uint Value { get; set; }
    }

    public sealed class GetStringResponseBody : BaseResponseBody
    {
        /// <summary>
        /// Nullable, unlike SetStringRequestBody.Value, so a response can carry no string at all,
        /// which differs from an empty one.
        /// </summary>
        public string? Value { get; set; }
    }

    public sealed class GetBytesResponseBody : BaseResponseBody
    {
        /// <summary>
        /// Starts empty, so a response whose Value is never set carries a zero-length array rather
        /// than null.
        /// </summary>
        public byte[] Value { get; set; } = Array.Empty<byte>();
    }
}
