namespace IXVEVO.SecurityDashboard.Sdk.Services.Types.Registry;

/// <summary>
/// A registry key a host service may read or write. Requests carry this value, never a free key
/// name; KeyPathValidation turns it into the key name for reading or for writing.
/// </summary>
public enum KeyPath
{
    LocalMachine,
    AgentRegistryLocation,
    HkeyLocalMachineHpWolfConfiguration,
}
