/*
 * Code-behind for a user control whose two button handlers move keyboard focus to whichever
 * messages button has just become visible. Both handlers do nothing while the control itself has
 * no rendered size, so focus only moves once the view is actually laid out.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;



namespace IXVEVO.SecurityDashboard.Host.UI.Views.HostWindow
{
    /// <summary>
    /// Interaction logic for HomeView.xaml
    /// </summary>
    public partial class HomeView : UserControl
    {
        public HomeView()
        {
            InitializeComponent();
        }

        private void ShowMessagesButton_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Skip a re-render
            if (ActualHeight == 0 || ActualWidth == 0)
                return;

            // NewValue holds the new IsVisible value as a boxed bool, so focus moves only when the
            // button appears, not when it hides.
            if ((bool)e.NewValue)
                Keyboard.Focus(ShowMessagesButton);
        }

        private void MinimizeMessagesButton_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Skip a re-render
            if (ActualHeight == 0 || ActualWidth == 0)
                return;

            if ((bool)e.NewValue)
                Keyboard.Focus(MinimizeMessagesButton);
        }
    }
}
