/*
 * Code-behind for a WPF user control whose constructor only loads the control's XAML-defined
 * content.
 */
using System.Windows.Controls;

namespace IXVEVO.SecurityDashboard.Host.UI.Views.Notifications
{
	/// <summary>
	/// Interaction logic for CloudRegistrationNotificationView.xaml
	/// </summary>
	public partial class CloudRegistrationNotificationView : UserControl
	{
		public CloudRegistrationNotificationView()
		{
			// Must run before any element named in the XAML is used.
			InitializeComponent();
		}
	}
}
