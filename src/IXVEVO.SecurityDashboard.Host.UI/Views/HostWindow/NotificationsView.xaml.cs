/*
 * WPF user control code-behind whose constructor just loads the layout defined in its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace IXVEVO.SecurityDashboard.Host.UI.Views.HostWindow
{
    public partial class NotificationsView : UserControl
    {
        public NotificationsView()
        {
            // Without this call, XAML-declared elements are never created.
            this.InitializeComponent();
        }
    }
}
