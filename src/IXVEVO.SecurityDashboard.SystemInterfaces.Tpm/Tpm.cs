using IXVEVO.SecurityDashboard.Sdk.Services.Types.Tpm;

namespace IXVEVO.SecurityDashboard.SystemInterfaces.Tpm;

/// <summary>
/// Plain stand-in for the TPM device: clearing keys needs a TPM 2.0 command encoder, which would
/// outgrow its one caller, so every call fails and nothing is cleared.
/// </summary>
public sealed class Tpm : ITpm
{
    public void ClearAllKeys(HandleIndex index) =>
        throw new NotSupportedException($"Clearing the TPM keys of handle index {index} needs a TPM command encoder, which this build does not hold.");
}
