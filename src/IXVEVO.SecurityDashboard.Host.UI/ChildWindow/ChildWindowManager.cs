using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using IXVEVO.SecurityDashboard.Host.UI.Views.ChildWindow;
using IXVEVO.SecurityDashboard.Host.UI.Views.HostWindow;
using IXVEVO.SecurityDashboard.Sdk.Services.ChildWindow;
using IXVEVO.SecurityDashboard.Sdk.UI.ChildWindow;
using static IXVEVO.SecurityDashboard.Host.UI.ChildWindow.IHostChildWindowManager;

namespace IXVEVO.SecurityDashboard.Host.UI.ChildWindow;

/// <summary>
/// Shows the host's dialogs over the open console window, in its child-window container, and
/// completes with what each dialog closed with. Callable from any thread.
/// </summary>
public sealed class ChildWindowManager : IHostChildWindowManager, IChildWindowService
{
    /// <summary>
    /// A dialog closed without choosing a button (its close button) answers Cancel.
    /// </summary>
    public async Task<MessageDialogResult> ShowMessageDialog(string title, string message, MessageDialogParameters dialogParameters)
        => await Show(() => new MessageDialogView(title, message, dialogParameters)) as MessageDialogResult
           ?? new MessageDialogResult { Response = MessageDialogResult.MessageDialogResponse.Cancel };

    public Task ShowForgotPinWindow() => Show(() => new ForgotPinView());

    public async Task<OptInResultType> ShowOptInWindow()
        => await Show(() => new OptInView()) is OptInResultType result ? result : OptInResultType.Cancel;

    public Task ShowWelcomeWindow() => Show(() => new WelcomeView());

    public Task ShowShutdownWindow(int delaySeconds) => Show(() => new ShutdownView(delaySeconds));

    public Task ShowAlertDetailsDialog(AlertDetailsDialogView dialogView) => Show(() => dialogView);

    public Task<object?> ShowCustomDialog(string title, CustomDialogControl content)
        => Show(() => new CustomContentView(title, content));

    /// <summary>
    /// The view model is the dialog's data context; true means the user chose to send.
    /// </summary>
    public async Task<bool> ShowSendReportDialog(object sendReportViewModel)
        => await Show(() => new SendReportDialogView { DataContext = sendReportViewModel }) is true;

    /// <summary>
    /// On the UI thread: adds the child window to the console's container, and removes it again
    /// once it has closed. Throws InvalidOperationException when the console is not open.
    /// </summary>
    private static Task<object?> Show(Func<NeoChildWindow> createChildWindow)
        => Application.Current.Dispatcher.Invoke(() =>
        {
            Grid container = Application.Current.Windows.OfType<RootView>().First().GetChildWindowContainer();
            NeoChildWindow childWindow = createChildWindow();
            TaskCompletionSource<object?> closed = new();
            childWindow.ClosingFinished += (_, _) =>
            {
                container.Children.Remove(childWindow);
                closed.TrySetResult(childWindow.ChildWindowResult);
            };
            container.Children.Add(childWindow);
            return closed.Task;
        });
}
