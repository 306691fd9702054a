/*
 * Turns a HostServiceException into a localized, user-facing message. GetErrorStringHelper checks
 * the exception's runtime type (TPM, registry, UEFI, WMI or task scheduler) and passes it to that
 * type's TryParse, which knows a fixed set of error codes. When the type is not listed or its
 * parser does not recognize the code, the result falls back to Strings.DefaultErrorMessage
 * formatted with the numeric error code. The instance method implementing both interfaces only
 * forwards to the static helper.
 */
using IXVEVO.SecurityDashboard.Host.UI.Resources;
using IXVEVO.SecurityDashboard.Sdk.Services;
using IXVEVO.SecurityDashboard.Sdk.Services.Registry;
using IXVEVO.SecurityDashboard.Sdk.Services.TaskScheduler;
using IXVEVO.SecurityDashboard.Sdk.Services.Tpm;
using IXVEVO.SecurityDashboard.Sdk.Services.Uefi;
using IXVEVO.SecurityDashboard.Sdk.Services.Wmi;
using System;

namespace IXVEVO.SecurityDashboard.Host.UI.ErrorMessages;

[Obsolete("This implementation is no longer needed for Modules to get the translated message from a HostServiceException; see HostServiceException.ErrorMessage")]
public sealed class ServiceErrorParser : IXVEVO.SecurityDashboard.Sdk.UI.ErrorMessages.IServiceErrorParser, IXVEVO.SecurityDashboard.Sdk.Services.IServiceErrorParser
{
    /// <summary>
    /// Obsolete with error set to true, so direct calls on this class fail to compile, while
    /// GetErrorStringHelper stays usable.
    /// </summary>
    [Obsolete("This implementation is no longer needed for Modules to get the translated message from a HostServiceException; see HostServiceException.ErrorMessage", true)]
    public string GetErrorString(HostServiceException exception)    // This function signature is the same in both the
    {                                                               // Host and UI services, just with a different namespace
        return GetErrorStringHelper(exception);
    }

    public static string GetErrorStringHelper(HostServiceException exception)
    {
        // Stays null unless a parser matched, which selects the fallback on the last line.
        string? errorMessage = null;
        if (exception is TpmServiceException tpm)
        {
            if (TpmServiceErrorParser.TryParse(tpm, out string tpmMessage))
            {
                errorMessage = tpmMessage;
            }
        }
        else if (exception is RegistryServiceException registry)
        {
            if (RegistryServiceErrorParser.TryParse(registry, out string registryMessage))
            {
                errorMessage = registryMessage;
            }
        }
        else if (exception is UefiServiceException uefi)
        {
            if (UefiServiceErrorParser.TryParse(uefi, out string uefiMessage))
            {
                errorMessage = uefiMessage;
            }
        }
        else if (exception is WmiServiceException wmi)
        {
            if (WmiServiceErrorParser.TryParse(wmi, out string wmiMessage))
            {
                errorMessage = wmiMessage;
            }
        }
        else if (exception is TaskSchedulerServiceException taskScheduler)
        {
            if (TaskSchedulerServiceErrorParser.TryParse(taskScheduler, out string taskSchedulerMessage))
            {
                errorMessage = taskSchedulerMessage;
            }
        }

        // A null exception fails every type test and formats uint.MaxValue (4294967295) as the
        // code.
        return errorMessage ?? string.Format(Strings.DefaultErrorMessage, exception?.ErrorCode ?? uint.MaxValue);
    }
}

/// <summary>
/// Maps known TPM error codes to resource strings.
/// </summary>
public static class TpmServiceErrorParser
{
    internal static bool TryParse(TpmServiceException tpm, out string message)
    {
        // Starting empty makes the return value depend only on whether a case matched: for
        // example, 0x98E yields InvalidPinError and true, while an unlisted code such as 0x86
        // leaves it empty and returns false.
        message = string.Empty;
        switch (tpm.ErrorCode)
        {
            // Stacked case labels give several codes the same message.
            case 0x85:
            case 0x8028400F:
                message = Strings.TpmDisabledError;
                break;
            case 0x8E:
            case 0x98E:
                message = Strings.InvalidPinError;
                break;
            case 0x9F:
                message = Strings.TpmClearedError;
                break;
        }
        // Success is derived from the message itself, so an empty resource string would also
        // report no match.
        return !string.IsNullOrEmpty(message);
    }
}
