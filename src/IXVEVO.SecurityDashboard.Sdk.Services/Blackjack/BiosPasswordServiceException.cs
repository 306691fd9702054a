/*
 * Blackjack's own HostServiceException type; message, error code and inner exception pass through
 * unchanged.
 */
namespace IXVEVO.SecurityDashboard.Sdk.Services.Blackjack;

public class BiosPasswordServiceException : HostServiceException
{
    public BiosPasswordServiceException(string message, uint errorCode, Exception? innerException = null)
        : base(message, errorCode, innerException)
    {
    }
}
