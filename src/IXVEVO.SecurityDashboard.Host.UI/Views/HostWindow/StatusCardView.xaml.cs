/*
 * Passes a left click on the card to the bound StatusCardViewModel's Configure, except for the
 * button release that ends a double click, which a flag set by the preview double-click handler
 * suppresses.
 */
using System.Windows.Input;
using System.Windows.Controls;

namespace IXVEVO.SecurityDashboard.Host.UI.Views.HostWindow
{
    /// <summary>
    /// Interaction logic for StatusCardView.xaml
    /// </summary>
    public partial class StatusCardView : UserControl
    {
        private bool _isDoubleClick = false;
        public StatusCardView()
        {
            InitializeComponent();
        }

        private void UIElement_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Only call configure if not a double click event
            if (!_isDoubleClick)
            {
                if (DataContext is StatusCardViewModel viewModel)
                {
                    viewModel.Configure();
                }
            }

            // Cleared on every release, so only the one release right after a double click is
            // skipped.
            _isDoubleClick = false;
        }

        private void UIElement_OnPreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            _isDoubleClick = true;
        }
    }
}
