/*
 * TPM family's HostServiceException type; message, code and inner exception pass through
 * unchanged.
 */
namespace IXVEVO.SecurityDashboard.Sdk.Services.Tpm;

public class TpmServiceException : HostServiceException
{
    public TpmServiceException(string message, uint errorCode, Exception? innerException = null)
        : base(message, errorCode, innerException)
    {
    }
}
