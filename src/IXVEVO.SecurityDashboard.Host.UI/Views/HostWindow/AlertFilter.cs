using Stylet;

namespace IXVEVO.SecurityDashboard.Host.UI.Views.HostWindow
{
    /// <summary>
    /// AlertFilter is a ViewModel for filters.
    /// </summary>
    public class AlertFilter : PropertyChangedBase
    {
        /// <summary>
        /// Setting IsChecked raises PropertyChanged, which the alerts screen listens to in order to
        /// re-run its view filter; only one filter is expected to be checked at a time.
        /// </summary>
        private bool _isChecked;
        private int _totalAlerts;

        /// <summary>
        /// Gets the accessible name of the filter, made of its alert count and name.
        /// </summary>
        public string AccessibleName => TotalAlerts + " " + Name;

        /// <summary>
        /// Gets or sets the number of Alerts in this filter.
        /// </summary>
        public int TotalAlerts
        {
            get => _totalAlerts;
            set
            {
                if (SetAndNotify(ref _totalAlerts, value))
                {
                    NotifyOfPropertyChange(nameof(AccessibleName));
                }
            }
        }

        /// <summary>
        /// Gets or sets whether a filter is selected.
        /// </summary>
        public bool IsChecked
        {
            get => _isChecked;
            set => SetAndNotify(ref _isChecked, value);
        }

        /// <summary>
        /// Gets or sets the name of the filter.
        /// </summary>
        public string Name { get; set; } = "";
    }
}
