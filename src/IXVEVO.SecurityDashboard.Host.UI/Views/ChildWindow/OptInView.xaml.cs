/*
 * Code-behind for an opt-in dialog. On load it focuses the dialog and then its Accept button. The
 * "not now" button closes the dialog with OptInResultType.Decline, and the accept button closes it
 * with OptInResultType.Accept.
 */
using System.Windows;

using static IXVEVO.SecurityDashboard.Host.UI.ChildWindow.IHostChildWindowManager;

namespace IXVEVO.SecurityDashboard.Host.UI.Views.ChildWindow
{
    public partial class OptInView
    {
        public OptInView()
            : base()
        {
            InitializeComponent();
        }

        private void OptInView_Loaded(object sender, RoutedEventArgs e)
        {
            Focus();
            ControlzEx.KeyboardNavigationEx.Focus(AcceptButton);
        }

        private void NotNowButtonClick(object sender, RoutedEventArgs e)
        {
            Close(OptInResultType.Decline);
        }

        private void AcceptButtonClick(object sender, RoutedEventArgs e)
        {
            Close(OptInResultType.Accept);
        }
    }
}
