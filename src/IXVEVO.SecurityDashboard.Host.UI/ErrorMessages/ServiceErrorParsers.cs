using IXVEVO.SecurityDashboard.Sdk.Services.Registry;
using IXVEVO.SecurityDashboard.Sdk.Services.TaskScheduler;
using IXVEVO.SecurityDashboard.Sdk.Services.Uefi;
using IXVEVO.SecurityDashboard.Sdk.Services.Wmi;

namespace IXVEVO.SecurityDashboard.Host.UI.ErrorMessages;

// The parsers beside TpmServiceErrorParser. The host's strings hold texts for TPM codes only, so
// these services recognise no code of their own: every code falls to the default message.

public static class RegistryServiceErrorParser
{
    internal static bool TryParse(RegistryServiceException registry, out string message)
    {
        message = string.Empty;
        return false;
    }
}

public static class UefiServiceErrorParser
{
    internal static bool TryParse(UefiServiceException uefi, out string message)
    {
        message = string.Empty;
        return false;
    }
}

public static class WmiServiceErrorParser
{
    internal static bool TryParse(WmiServiceException wmi, out string message)
    {
        message = string.Empty;
        return false;
    }
}

public static class TaskSchedulerServiceErrorParser
{
    internal static bool TryParse(TaskSchedulerServiceException taskScheduler, out string message)
    {
        message = string.Empty;
        return false;
    }
}
