using System.Management;

namespace IXVEVO.SecurityDashboard.ElevatedProcess.MessageHandlers.Wmi;

/// <summary>
/// The public WMI queries that the BIOS password service asks for.
/// </summary>
public interface IPublicWmiExecutor
{
    bool IsPasswordSet();

    bool ValidatePassword(string password);

    DateTime GetLastBoot();
}

/// <summary>
/// Reads the BIOS setup password state from the firmware's WMI provider and the last boot time
/// from Win32_OperatingSystem.
/// </summary>
public sealed class PublicWmiExecutor : IPublicWmiExecutor
{
    private const string BiosNamespace = "\\\\.\\root\\HP\\InstrumentedBIOS";
    private const string SetupPasswordName = "Setup Password";
    private const string Utf16Prefix = "<utf-16/>";

    public bool IsPasswordSet()
    {
        using var searcher = new ManagementObjectSearcher(
            new ManagementScope(BiosNamespace),
            new ObjectQuery($"SELECT IsSet FROM HP_BIOSPassword WHERE Name = '{SetupPasswordName}'"));

        foreach (var o in searcher.Get())
        {
            using var password = (ManagementObject) o;
            return Convert.ToUInt32(password["IsSet"]) == 1;
        }

        return false;
    }

    /// <summary>
    /// Sets the setup password to itself, authorised by the same password: the firmware accepts
    /// this only when the password is the current one, and nothing changes either way.
    /// </summary>
    public bool ValidatePassword(string password)
    {
        using var searcher = new ManagementObjectSearcher(
            new ManagementScope(BiosNamespace),
            new ObjectQuery("SELECT * FROM HP_BIOSSettingInterface"));

        foreach (var o in searcher.Get())
        {
            using var settingInterface = (ManagementObject) o;
            using var inParameters = settingInterface.GetMethodParameters("SetBIOSSetting");
            inParameters["Name"] = SetupPasswordName;
            inParameters["Value"] = Utf16Prefix + password;
            inParameters["Password"] = Utf16Prefix + password;
            using var result = settingInterface.InvokeMethod("SetBIOSSetting", inParameters, null);
            return Convert.ToUInt32(result["Return"]) == 0;
        }

        throw new ManagementException("The BIOS setting interface is not available.");
    }

    public DateTime GetLastBoot()
    {
        using var searcher = new ManagementObjectSearcher("SELECT LastBootUpTime FROM Win32_OperatingSystem");

        foreach (var o in searcher.Get())
        {
            using var operatingSystem = (ManagementObject) o;
            return ManagementDateTimeConverter.ToDateTime(operatingSystem["LastBootUpTime"].ToString());
        }

        throw new ManagementException("Win32_OperatingSystem returned no instance.");
    }
}
