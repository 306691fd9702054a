/*
 * Code-behind for a notification user control; its constructor only loads the XAML-defined content
 * through InitializeComponent.
 */
using System.Windows.Controls;


namespace IXVEVO.SecurityDashboard.Host.UI.Views.Notifications
{
    /// <summary>
    /// Interaction logic for ModulesUnsupportedNotificationView.xaml
    /// </summary>
    public partial class ModulesUnsupportedNotificationView : UserControl
    {
        public ModulesUnsupportedNotificationView()
        {
            InitializeComponent();
        }
    }
}
