namespace IXVEVO.SecurityDashboard.Sdk.UI;

/// <summary>
/// The SDK's name for the host's window manager. The host imports it under this name; no member is
/// called through it.
/// </summary>
public interface IWindowManager
{
}
