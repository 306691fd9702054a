/*
 * Closes the send-report child window with true from Send and false from Cancel. When the dialog
 * loads, it takes focus and then moves keyboard focus to the message text box.
 */
using System.Windows;
using System.Windows.Controls;
using ControlzEx;
using IXVEVO.SecurityDashboard.Host.UI.ChildWindow;

namespace IXVEVO.SecurityDashboard.Host.UI.Views.ChildWindow
{
    public partial class SendReportDialogView
    {
        public SendReportDialogView()
        {
            InitializeComponent();
        }

        private void SendReportButton_Click(object sender, RoutedEventArgs e)
        {
            Close(true);
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            Close(false);
        }

        private void SendReportDialog_Loaded(object sender, RoutedEventArgs e)
        {
            Focus();
            KeyboardNavigationEx.Focus(MessageTextBox);
        }
    }
}
