namespace IXVEVO.SecurityDashboard.Sdk.UI.ChildWindow;

/// <summary>
/// Shows dialogs inside the host's main window.
/// </summary>
public interface IChildWindowManager
{
    /// <summary>
    /// Completes with the response of the button the user chose; closing the dialog any other way
    /// gives Cancel.
    /// </summary>
    Task<MessageDialogResult> ShowMessageDialog(string title, string message, MessageDialogParameters dialogParameters);

    Task ShowForgotPinWindow();

    /// <summary>
    /// Says which text a busy-wait dialog shows.
    /// </summary>
    enum BusyWaitType
    {
        BUSY_WAIT_TYPE_SAVE,
        BUSY_WAIT_TYPE_LOAD,
    }
}
