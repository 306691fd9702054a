namespace IXVEVO.SecurityDashboard.Host.UI;

/// <summary>
/// The service that owns the console window (ShowMainWindow) is registered under this name.
/// </summary>
public interface IConsoleWindowState
{
}
