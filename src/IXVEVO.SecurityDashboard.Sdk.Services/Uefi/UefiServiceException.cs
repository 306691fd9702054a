/*
 * UEFI family's HostServiceException type; message, error code and inner exception pass through
 * unchanged.
 */
namespace IXVEVO.SecurityDashboard.Sdk.Services.Uefi;

public class UefiServiceException : HostServiceException
{
    public UefiServiceException(string message, uint errorCode, Exception? innerException = null)
        : base(message, errorCode, innerException)
    {
    }
}
