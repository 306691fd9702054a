/*
 * Code-behind for a WPF user control that only loads its markup-defined content.
 */
#region

using System.Windows.Controls;

#endregion

namespace IXVEVO.SecurityDashboard.Host.UI.Views.HostWindow;

public partial class CloudRegistrationNotificationView : UserControl
{
    public CloudRegistrationNotificationView()
    {
        // Without this call, the control shows nothing from its XAML markup.
        InitializeComponent();
    }
}
