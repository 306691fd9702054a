/*
 * Code-behind for the settings control: when the top-level settings tab changes, it finds the
 * nearest enclosing ScrollViewer and scrolls it back to the top-left corner.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using MahApps.Metro.Controls;

namespace IXVEVO.SecurityDashboard.Host.UI.Views.HostWindow
{
    public partial class SettingsView : UserControl
    {
        public SettingsView()
        {
            InitializeComponent();
        }

        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged bubbles, so lists or combo boxes inside a tab would also trigger a
            // scroll reset without this check.
            if (sender is TabControl tabControl
                && e.OriginalSource == SettingsTabs) // Filter out child events
            {
                // Exact type matching skips ScrollViewer subclasses; with no match, nothing
                // scrolls.
                var scrollViewer = tabControl.GetAncestors().FirstOrDefault(a => a.GetType() == typeof(ScrollViewer)) as ScrollViewer;

                if (scrollViewer != null)
                {
                    scrollViewer.ScrollToTop();
                    scrollViewer.ScrollToLeftEnd();
                }
            }
        }
    }
}
