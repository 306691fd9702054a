/*
 * Code-behind for the support tools view. Its tree view key handler lets Enter toggle the expander
 * of the focused item, the same as clicking it.
 */
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace IXVEVO.SecurityDashboard.Host.UI.Views.HostWindow;

public partial class SettingsSupportToolsView : UserControl
{
    public SettingsSupportToolsView()
    {
        InitializeComponent();
    }
    private void TreeView_KeyUp(object sender, KeyEventArgs e)
    {
        if(e.Key is Key.Enter)
        {
            ContentPresenter? contentPresenter = sender.FindVisualParent<ContentPresenter>();
            // The toggle is found by the name "Expander" in the enclosing ContentPresenter's
            // scope; it is changed only when visible, so items without children are left alone.
            if ( contentPresenter?.FindName("Expander") is ToggleButton toggleButton && toggleButton.Visibility == System.Windows.Visibility.Visible)
            {
                // An indeterminate (null) state stays null; true and false are flipped.
                toggleButton.IsChecked = toggleButton.IsChecked == null ? null : !(bool)toggleButton.IsChecked;
            }
        }
    }
}
