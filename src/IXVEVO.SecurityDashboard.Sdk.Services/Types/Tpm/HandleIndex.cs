namespace IXVEVO.SecurityDashboard.Sdk.Services.Types.Tpm;

/// <summary>A TPM key handle index: 0 is the SIK, 1 the SRK, 2 to 15 are DSI indexes.</summary>
public enum HandleIndex : uint
{
    Sik = 0,
    Srk = 1,
}
