/*
 * Code-behind for a grid of alerts. Row focus and row mouse-down both pass the row's bound alert
 * to one helper, which finds the alert's position in the grid's items and sets the grid's
 * selection and current item. A row double-click asks the view model in DataContext to show
 * details.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IXVEVO.SecurityDashboard.Host.UI.Views.HostWindow
{
    /// <summary>
    /// Interaction logic for SecurityAlertsView.xaml
    /// </summary>
    public partial class SecurityAlertsView : UserControl
    {
        public SecurityAlertsView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Expects DataContext to be a SecurityAlertsViewModel; any other type makes the cast
        /// throw.
        /// </summary>
        private void DataGridRow_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ((SecurityAlertsViewModel)this.DataContext).ShowDetails();
        }

        // Helper method to select row, called from multiple event handlers
        private void SelectAlert(AlertItem alertItem)
        {
            int alertIndex = 0;
            // Walks ItemsSource in order to turn the item into an index; the match is by
            // reference, so an item not in the list leaves the selection unchanged.
            foreach (var item in alertsTable.ItemsSource)
            {
                if (alertItem == item)
                {
                    alertsTable.SelectedIndex = alertIndex;
                    alertsTable.CurrentItem = alertItem;
                    break;
                }
                ++alertIndex;
            }
        }

        private void DataGridRow_GotFocus(object sender, RoutedEventArgs e)
        {
            if (sender is DataGridRow row)
            {
                if (row.DataContext is AlertItem alertItem)
                {
                    SelectAlert(alertItem);
                }
            }
        }

        private void DataGridRow_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Unlike the focus handler, this casts directly, so the sender must be a DataGridRow
            // bound to an AlertItem.
            AlertItem currentItem = (AlertItem)((DataGridRow)sender).DataContext;
            SelectAlert(currentItem);
        }
    }
}
