namespace IXVEVO.SecurityDashboard.Host.Services;

/// <summary>Security settings of a host program; nothing in the program reads any yet.</summary>
public sealed class SecuritySettings
{
}
