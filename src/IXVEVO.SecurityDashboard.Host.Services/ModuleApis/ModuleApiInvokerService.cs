/*
 * Declares the host's sealed implementation of IModuleApiInvoker, with no members of its own.
 */
using IXVEVO.SecurityDashboard.Sdk.Services.ModuleApi;

namespace IXVEVO.SecurityDashboard.Host.Services.ModuleApis
{
    public sealed class ModuleApiInvokerService : IModuleApiInvoker
    {
    }
}
