using System;
using IXVEVO.SecurityDashboard.SystemInterfaces.ModuleApi;

namespace IXVEVO.SecurityDashboard.Host.Messaging.ModuleApi
{
    // Requests and responses of the module-API pipe: a DataIn for an elevated module's
    // IModuleApiExecutor, answered with its DataOut.

    public sealed class InvokeModuleApiRequest : CorrelatedMessageBase<DataIn>
    {
        public static readonly Guid TypeId = Guid.Parse("78A8FD29-6306-453B-AC4A-C5084B656EE7");

        public InvokeModuleApiRequest() : base(default, default) { }

        public InvokeModuleApiRequest(Guid correlationId) : base(TypeId, correlationId) { }
    }

    public sealed class InvokeModuleApiResponse : CorrelatedMessageBase<InvokeModuleApiResponseBody>
    {
        public static readonly Guid TypeId = Guid.Parse("90F08B00-5CED-4095-AC9D-0F92784D78C7");

        public InvokeModuleApiResponse() : base(default, default) { }

        public InvokeModuleApiResponse(Guid correlationId) : base(TypeId, correlationId) { }
    }

    /// <summary>
    /// ReturnCode carries DataOut.ReturnCode; Data carries DataOut.Data.
    /// </summary>
    public sealed class InvokeModuleApiResponseBody : BaseResponseBody
    {
        public string Data { get; set; } = string.Empty;
    }
}
