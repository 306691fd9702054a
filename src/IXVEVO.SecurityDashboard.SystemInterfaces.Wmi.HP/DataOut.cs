/*
 * Receives a method's results, which WmiHelper.CreateOutput fills by property name.
 */
namespace IXVEVO.SecurityDashboard.SystemInterfaces.Wmi.HP;

public sealed class DataOut
{
    public uint rwReturnCode { get; set; }

    public byte[] Data { get; set; }
}
