/*
 * Contract for running a WMI method that takes DataIn and yields DataOut.
 */
namespace IXVEVO.SecurityDashboard.SystemInterfaces.Wmi.HP;

public interface IWmiExecutor
{
    DataOut InvokeMethod(DataIn dataIn);
}
