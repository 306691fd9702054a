/*
 * Empty implementation of IUefiManager, holding no state or members.
 */
namespace IXVEVO.SecurityDashboard.SystemInterfaces.Uefi;

public sealed class UefiManager : IUefiManager
{
}
