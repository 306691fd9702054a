/*
 * Reply message: an unsigned return code, zero unless set, and a string payload that defaults to
 * empty.
 */
namespace IXVEVO.SecurityDashboard.SystemInterfaces.ModuleApi;

public sealed class DataOut
{
    public uint ReturnCode { get; set; }
    public string Data { get; set; }  = "";
}
