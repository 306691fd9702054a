/*
 * Code-behind for a notification user control; its constructor only loads the XAML-defined content
 * through InitializeComponent.
 */
using System.Windows.Controls;

namespace IXVEVO.SecurityDashboard.Host.UI.Views.Notifications
{
    /// <summary>
    /// Interaction logic for ModulesUnloadedNotificationView.xaml
    /// </summary>
    public partial class ModulesUnloadedNotificationView : UserControl
    {
        public ModulesUnloadedNotificationView()
        {
            InitializeComponent();
        }
    }
}
