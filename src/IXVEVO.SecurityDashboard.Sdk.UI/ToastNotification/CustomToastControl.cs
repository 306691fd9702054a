using System.Windows.Controls;

namespace IXVEVO.SecurityDashboard.Sdk.UI.ToastNotification;

/// <summary>
/// Content that a module shows in a host toast. Close asks the toast to close with the given
/// result.
/// </summary>
public class CustomToastControl : UserControl
{
    public event EventHandler<object>? OnClose;

    public void Close(object result) => OnClose?.Invoke(this, result);
}
