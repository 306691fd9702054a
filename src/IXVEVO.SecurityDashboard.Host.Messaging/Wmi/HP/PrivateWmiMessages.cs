using System;

namespace IXVEVO.SecurityDashboard.Host.Messaging.Wmi.HP
{
    // Requests and responses of the private WMI pipe: one firmware method call through the
    // elevated process's IWmiExecutor.

    public sealed class InvokeWmiMethodRequest : CorrelatedMessageBase<InvokeWmiMethodRequestBody>
    {
        public static readonly Guid TypeId = Guid.Parse("E57181D0-01AC-479F-BEA7-4EF199EA1BD5");

        public InvokeWmiMethodRequest() : base(default, default) { }

        public InvokeWmiMethodRequest(Guid correlationId) : base(TypeId, correlationId) { }
    }

    public sealed class InvokeWmiMethodResponse : CorrelatedMessageBase<InvokeWmiMethodResponseBody>
    {
        public static readonly Guid TypeId = Guid.Parse("CB6ACA24-5490-4E74-A77E-99648F994896");

        public InvokeWmiMethodResponse() : base(default, default) { }

        public InvokeWmiMethodResponse(Guid correlationId) : base(TypeId, correlationId) { }
    }

    /// <summary>
    /// The method name and the fields of the firmware's DataIn.
    /// </summary>
    public sealed class InvokeWmiMethodRequestBody
    {
        public string Method { get; set; } = string.Empty;

        public uint Command { get; set; }

        public uint CommandType { get; set; }

        public byte[] Data { get; set; } = Array.Empty<byte>();
    }

    /// <summary>
    /// ReturnCode carries the firmware's rwReturnCode; Data its output data.
    /// </summary>
    public sealed class InvokeWmiMethodResponseBody : BaseResponseBody
    {
        public byte[]? Data { get; set; }
    }
}
