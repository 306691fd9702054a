using IXVEVO.SecurityDashboard.Sdk.Services.Types.Tpm;

namespace IXVEVO.SecurityDashboard.SystemInterfaces.Tpm;

/// <summary>
/// The machine's TPM as the elevated process uses it.
/// </summary>
public interface ITpm
{
    /// <summary>
    /// Clears the keys held under the given handle index.
    /// </summary>
    void ClearAllKeys(HandleIndex index);
}
