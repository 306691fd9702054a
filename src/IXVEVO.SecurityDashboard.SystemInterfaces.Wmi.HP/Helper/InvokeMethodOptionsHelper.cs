/*
 * Gives a new default InvokeMethodOptions on each access, for WMI method calls.
 */
using System.Management;

namespace IXVEVO.SecurityDashboard.SystemInterfaces.Wmi.HP.Helper;

public static class InvokeMethodOptionsHelper
{
    public static InvokeMethodOptions Empty => new();
}
