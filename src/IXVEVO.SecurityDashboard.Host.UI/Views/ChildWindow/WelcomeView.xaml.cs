/*
 * Shows a welcome child window that closes when OK is clicked. On load it takes focus and moves
 * keyboard focus to the OK button.
 */
using System.Windows;
using ControlzEx;
using IXVEVO.SecurityDashboard.Host.UI.ChildWindow;

namespace IXVEVO.SecurityDashboard.Host.UI.Views.ChildWindow
{
    /// <summary>
    /// Interaction logic for WelcomeView.xaml
    /// </summary>
    public partial class WelcomeView
    {
        public WelcomeView()
        {
            InitializeComponent();
        }

        private void WelcomeView_Loaded(object sender, RoutedEventArgs e)
        {
            Focus();
            KeyboardNavigationEx.Focus(OkButton);
        }

        private void OkButtonClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
