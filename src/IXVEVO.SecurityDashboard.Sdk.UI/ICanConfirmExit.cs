namespace IXVEVO.SecurityDashboard.Sdk.UI;

/// <summary>
/// A settings page that can hold unsaved changes. The host's settings page asks it before another
/// page is shown or the settings are left.
/// </summary>
public interface ICanConfirmExit
{
    /// <summary>True when the page holds changes that leaving it would lose.</summary>
    bool ConfirmExit();
}
