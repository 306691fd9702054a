using System.Windows.Controls;

namespace IXVEVO.SecurityDashboard.Host.UI.Views.HostWindow
{
    /// <summary>
    /// Interaction logic for NavigationView.xaml
    /// </summary>
    public partial class NavigationView : UserControl
    {
        /// <summary>
        /// The constructor
        /// </summary>
        public NavigationView()
        {
            // Must run before any code touches elements named in the XAML.
            this.InitializeComponent();
        }
    }
}
