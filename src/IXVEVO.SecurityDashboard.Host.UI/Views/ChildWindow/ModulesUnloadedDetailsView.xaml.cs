/*
 * Code-behind for a dialog with a single OK button. Clicking that button closes the dialog by
 * calling CustomDialogControl.Close with the result true.
 */
using IXVEVO.SecurityDashboard.Sdk.UI.ChildWindow;
using System.Windows;

namespace IXVEVO.SecurityDashboard.Host.UI.Views.ChildWindow
{
    /// <summary>
    ///     Interaction logic for ModulesUnloadedDetailsView.xaml
    /// </summary>
    public partial class ModulesUnloadedDetailsView : CustomDialogControl
    {
        public ModulesUnloadedDetailsView()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            Close(true);
        }
    }
}
