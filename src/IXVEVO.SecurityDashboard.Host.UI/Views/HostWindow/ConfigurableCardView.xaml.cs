using System.Windows.Controls;

namespace IXVEVO.SecurityDashboard.Host.UI.Views.HostWindow
{
    /// <summary>
    /// Interaction logic for ConfigurableCardView.xaml
    /// </summary>
    public partial class ConfigurableCardView : UserControl
    {
        /// <summary>
        /// The constructor
        /// </summary>
        public ConfigurableCardView()
        {
            // Loads the XAML markup; without this call the card shows nothing at all.
            this.InitializeComponent();
        }
    }
}
