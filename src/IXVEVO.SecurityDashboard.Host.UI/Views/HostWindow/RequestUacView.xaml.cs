/*
 * Code-behind for a WPF user control that adds no logic beyond loading its markup.
 */
using System.Windows.Controls;

namespace IXVEVO.SecurityDashboard.Host.UI.Views.HostWindow
{
    /// <summary>
    /// Interaction logic for RequestUacView.xaml
    /// </summary>
    public partial class RequestUacView : UserControl
    {
        public RequestUacView()
        {
            // Builds the element tree from the XAML, and named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
