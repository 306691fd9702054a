namespace IXVEVO.SecurityDashboard.Host.Services;

/// <summary>Emulator settings of a host program; nothing in the program reads any yet.</summary>
public sealed class EmulatorSettings
{
}
