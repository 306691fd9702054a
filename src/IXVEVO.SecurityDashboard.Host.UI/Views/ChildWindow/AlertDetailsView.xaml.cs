using System.Windows.Controls;

namespace IXVEVO.SecurityDashboard.Host.UI.Views.ChildWindow
{
	/// <summary>
	/// Interaction logic for AlertDetailsView.xaml
	/// </summary>
	public partial class AlertDetailsView : UserControl
	{
		/// <summary>
		/// Loads the XAML layout that lists the detail pairs.
		/// </summary>
		public AlertDetailsView()
		{
			InitializeComponent();
		}
	}
}
