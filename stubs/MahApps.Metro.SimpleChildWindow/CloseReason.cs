// Stand-in for the close-reason enum of MahApps.Metro.SimpleChildWindow (not served here). It holds
// the values the host's views pass to ChildWindow.Close, which differ from the published library's.
namespace MahApps.Metro.SimpleChildWindow;

public enum CloseReason
{
    OkButton,
    CancelButton,
    ProgrammaticClose,
    UserClosing
}
