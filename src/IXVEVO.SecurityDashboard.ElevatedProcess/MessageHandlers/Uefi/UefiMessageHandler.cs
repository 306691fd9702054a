using IXVEVO.SecurityDashboard.SystemInterfaces.Uefi;

namespace IXVEVO.SecurityDashboard.ElevatedProcess.MessageHandlers.Uefi;

/// <summary>
/// Serves the UEFI pipe. No request type exists for it, so any message that arrives ends the
/// receive loop with an error.
/// </summary>
public sealed class UefiMessageHandler : IUefiMessageHandler
{
    private readonly IUefiManager _uefiManager;

    public UefiMessageHandler(IUefiManager uefiManager)
    {
        _uefiManager = uefiManager;
    }
}
