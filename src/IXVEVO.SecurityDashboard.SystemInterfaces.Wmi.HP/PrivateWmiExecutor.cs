/*
 * Runs a named method on an instance of the WMI class hpqBIntM in root\wmi. InvokeMethod keeps the
 * last enumerated instance and fills the method's InData parameter with an object built from
 * DataIn. It then calls the method named by DataIn.GetMethod and maps the returned OutData to
 * DataOut. The chosen instance is disposed whether the call succeeds or throws.
 */
using System.Management;
using IXVEVO.SecurityDashboard.SystemInterfaces.Wmi.HP.Helper;

namespace IXVEVO.SecurityDashboard.SystemInterfaces.Wmi.HP;

public sealed class PrivateWmiExecutor : IWmiExecutor
{
    private const string Namespace = "root\\wmi";
    private const string ClassName = "hpqBIntM";

    public DataOut InvokeMethod(DataIn dataIn)
    {
        ManagementObject? instance = null;

        using (var managementClass = new ManagementClass(Namespace, ClassName, ObjectGetOptionsHelper.Empty))
        using (var instances = managementClass.GetInstances())
        {
            // Only the last instance enumerated is kept; the ones before it are disposed.
            foreach (var managementObject in instances.Cast<ManagementObject>())
            {
                instance?.Dispose();
                instance = managementObject;
            }
        }
        
        try
        {
            using var inParameters = instance!.GetMethodParameters(dataIn.GetMethod());
            using var input = WmiHelper.CreateInput(dataIn);
            
            inParameters["InData"] = input;
            
            using var result = instance.InvokeMethod(dataIn.GetMethod(), inParameters, InvokeMethodOptionsHelper.Empty);
            
            // CreateOutput copies every value out before result is disposed at the end of the
            // block.
            return WmiHelper.CreateOutput((ManagementBaseObject) result["OutData"]);
        }
        finally
        {
            instance?.Dispose();
        }
    }
}
