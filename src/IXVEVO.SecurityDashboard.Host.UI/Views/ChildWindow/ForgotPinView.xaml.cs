using System.Windows;
using MahApps.Metro.SimpleChildWindow;
using ControlzEx;

namespace IXVEVO.SecurityDashboard.Host.UI.Views.ChildWindow
{
    /// <summary>
    /// Dialog Box View for Forgot PIN.
    /// </summary>
    public partial class ForgotPinView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ForgotPinView" /> class.
        /// </summary>
        public ForgotPinView()
        {
            this.InitializeComponent();
        }

        private void ForgotPinView_Loaded(object sender, RoutedEventArgs e)
        {
            this.Focus();
            // With focus on the close button, one key press dismisses the dialog.
            KeyboardNavigationEx.Focus(this.CloseButton);
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // This is the dialog's only button, so it always closes with the OK reason.
            this.Close(CloseReason.OkButton);
        }
    }
}
