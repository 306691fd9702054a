namespace IXVEVO.SecurityDashboard.Host.UI.Views.ChildWindow
{
	using System.Windows.Controls;

	/// <summary>
	/// Interaction logic for AlertDetailsBasicContentView.xaml
	/// </summary>
	public partial class AlertDetailsBasicContentView : UserControl
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="AlertDetailsBasicContentView"/> class.
		/// </summary>
		public AlertDetailsBasicContentView()
		{
			// The XAML holds only an empty Grid, so this control shows nothing by itself.
			this.InitializeComponent();
		}
	}
}
