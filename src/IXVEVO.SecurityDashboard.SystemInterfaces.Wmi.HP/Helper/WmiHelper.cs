/*
 * Converts between DataIn/DataOut and WMI objects by matching public property names. CreateInput
 * builds an hpqBDataIn instance in root\wmi and copies every public DataIn property into it,
 * including the computed Size. CreateOutput reads each DataOut property from a returned object.
 */
using System.Management;

namespace IXVEVO.SecurityDashboard.SystemInterfaces.Wmi.HP.Helper;

public static class WmiHelper
{
    private const string Namespace = "root\\wmi";
    private const string ClassName = "hpqBDataIn";

    public static ManagementObject CreateInput(DataIn dataIn)
    {
        using var managementClass = new ManagementClass(Namespace, ClassName, ObjectGetOptionsHelper.Empty);
        var managementObject = managementClass.CreateInstance();
        
        foreach (var propertyInfo in dataIn.GetType().GetProperties())
            managementObject![propertyInfo.Name] = propertyInfo.GetValue(dataIn);

        // The class object is disposed on return, but the new instance is not; the caller owns it
        // and must dispose it.
        return managementObject!;
    }

    /// <summary>
    /// Gives 0 for value types such as uint and null for reference types such as byte[].
    /// </summary>
    private static object? CreateDefault(Type type) => type.IsValueType ? Activator.CreateInstance(type) : null;

    public static DataOut CreateOutput(ManagementBaseObject outData)
    {
        var dataOut = new DataOut();

        foreach (var propertyInfo in dataOut.GetType().GetProperties())
        {
            var value = CreateDefault(propertyInfo.PropertyType);
            
            // A ManagementException, for example when the object lacks the property, keeps the
            // default so the remaining properties still load.
            try
            {
                value = outData[propertyInfo.Name];
            }
            catch (ManagementException)
            {
            }
            
            propertyInfo.SetValue(dataOut, value);
        }
        
        return dataOut;
    }
}
