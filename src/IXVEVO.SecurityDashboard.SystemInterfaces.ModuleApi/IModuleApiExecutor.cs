/*
 * Contract that takes one DataIn request and synchronously returns one DataOut reply.
 */
namespace IXVEVO.SecurityDashboard.SystemInterfaces.ModuleApi;

public interface IModuleApiExecutor
{
    DataOut InvokeMethod(DataIn message);
}
