/*
 * Code-behind for a WPF settings view; the constructor only loads the controls defined in its XAML
 * through InitializeComponent.
 */
using System.Windows.Controls;

namespace IXVEVO.SecurityDashboard.Host.UI.Views.HostWindow
{
    /// <summary>
    /// Interaction logic for NeoGeneralSettingsView.xaml
    /// </summary>
    public partial class NeoGeneralSettingsView : UserControl
    {
        public NeoGeneralSettingsView()
        {
            InitializeComponent();
        }
    }
}
