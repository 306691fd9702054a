/*
 * Raised for IPublicWmiService failures; message, code and inner exception pass through unchanged.
 */
namespace IXVEVO.SecurityDashboard.Sdk.Services.Wmi;

public class WmiServiceException : HostServiceException
{
    public WmiServiceException(string message, uint errorCode, Exception? innerException = null)
        : base(message, errorCode, innerException)
    {
    }
}
