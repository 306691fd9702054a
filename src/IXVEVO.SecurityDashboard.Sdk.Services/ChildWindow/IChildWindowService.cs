using IXVEVO.SecurityDashboard.Sdk.UI.ChildWindow;

namespace IXVEVO.SecurityDashboard.Sdk.Services.ChildWindow;

/// <summary>
/// Shows a module's or the host's own content in a dialog over the host's main window. Built into
/// the WPF Sdk.UI assembly, beside the control it takes.
/// </summary>
public interface IChildWindowService
{
    /// <summary>
    /// Completes when the dialog has closed, with the result the content closed it with, or null.
    /// </summary>
    Task<object?> ShowCustomDialog(string title, CustomDialogControl content);
}
