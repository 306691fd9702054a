namespace IXVEVO.SecurityDashboard.SystemInterfaces.Uefi;

/// <summary>
/// The firmware's UEFI interface as the elevated process holds it; no caller asks it anything.
/// </summary>
public interface IUefiManager
{
}
