/*
 * TPM service contract with no members, so it offers no calls.
 */
namespace IXVEVO.SecurityDashboard.Sdk.Services.Tpm
{
    public interface ITpmService
    {
    }
}
