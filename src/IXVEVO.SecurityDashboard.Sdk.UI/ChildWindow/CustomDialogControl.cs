using System.Windows.Controls;

namespace IXVEVO.SecurityDashboard.Sdk.UI.ChildWindow;

/// <summary>
/// Content that a module shows in a host dialog. Close asks the dialog around it to close with the
/// given result.
/// </summary>
public class CustomDialogControl : UserControl
{
    public event EventHandler<object>? OnClose;

    public void Close(object result) => OnClose?.Invoke(this, result);
}
