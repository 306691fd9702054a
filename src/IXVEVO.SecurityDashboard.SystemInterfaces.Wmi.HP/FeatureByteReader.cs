/*
 * Reads one BIOS setting through WMI. It queries HP_BIOSSetting in the local
 * root\HP\InstrumentedBIOS namespace for names containing "Feature Byte" and returns the Value of
 * the first match, or an empty string if none is found.
 */
using System.Management;

namespace IXVEVO.SecurityDashboard.SystemInterfaces.Wmi.HP;

public sealed class FeatureByteReader : IFeatureByteReader
{
    public string GetFeatureByte()
    {
        var featureByte = string.Empty;

        var scope = new ManagementScope("\\\\.\\root\\HP\\InstrumentedBIOS");
        var query = new ObjectQuery("SELECT * FROM HP_BIOSSetting WHERE Name LIKE '%Feature Byte%'");

        using var searcher = new ManagementObjectSearcher(scope, query);
        using var results = searcher.Get();

        foreach (var o in results)
        {
            using var managementObject = (ManagementObject) o;

            // Only the first object whose Name contains the text is used, because the loop breaks
            // after it.
            if (!managementObject["Name"].ToString()!.Contains("Feature Byte")) continue;
            featureByte = managementObject.GetPropertyValue("Value").ToString() ?? string.Empty;
            break;
        }

        return featureByte;
    }
}
