/*
 * Holds a send-report dialog's state: a message, empty by default, and whether the user is
 * managed.
 */
namespace IXVEVO.SecurityDashboard.Host.UI.Views.ChildWindow
{
    public class SendReportDialogViewModel
    {
        public string Message { get; set; } = "";

        public SendReportDialogViewModel(bool managedUser)
        {
            ManagedUser = managedUser;
        }

        public bool ManagedUser { get; set; }
    }
}
