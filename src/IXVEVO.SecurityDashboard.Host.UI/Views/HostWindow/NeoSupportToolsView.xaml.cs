/*
 * Code-behind for a WPF view where releasing Enter in the tree view flips a visible ToggleButton
 * named Expander, looked up in the name scope of the ContentPresenter that FindVisualParent finds
 * from the sender.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using ContentPresenter = System.Windows.Controls.ContentPresenter;

namespace IXVEVO.SecurityDashboard.Host.UI.Views.HostWindow
{
    /// <summary>
    /// Interaction logic for NeoSupportToolsView.xaml
    /// </summary>
    public partial class NeoSupportToolsView : UserControl
    {
        public NeoSupportToolsView()
        {
            InitializeComponent();
        }

        private void TreeView_KeyUp(object sender, KeyEventArgs e)
        {
            if (Key.Enter == e.Key)
            {
                var contentPresenter = sender.FindVisualParent<ContentPresenter>();
                // If no element has that name, or it is not a ToggleButton, the result is null and
                // the key is ignored.
                var expander = contentPresenter?.FindName("Expander") as ToggleButton;
                if (expander != null)
                {
                    if (expander.Visibility == Visibility.Visible)
                    {
                        // IsChecked is a nullable bool, so a null state stays null when negated.
                        expander.IsChecked = !expander.IsChecked;
                    }
                }
            }
        }
    }
}
