/*
 * Raised for IRegistryService failures; message, code and inner exception pass to the base
 * unchanged.
 */
namespace IXVEVO.SecurityDashboard.Sdk.Services.Registry;

public class RegistryServiceException : HostServiceException
{
    public RegistryServiceException(string message, uint errorCode, Exception? innerException = null)
        : base(message, errorCode, innerException)
    {
    }
}
