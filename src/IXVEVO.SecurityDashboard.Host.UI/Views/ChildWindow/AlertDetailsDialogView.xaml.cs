using System.Windows;
using System.Windows.Automation;
using System.Windows.Media;
using ControlzEx;

namespace IXVEVO.SecurityDashboard.Host.UI.Views.ChildWindow
{
    /// <summary>
    /// Dialog Box View for Alert details
    /// </summary>
    public partial class AlertDetailsDialogView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AlertDetailsDialogView"/> class.
        /// </summary>
        /// <param name="alertIcon">Image of the Alert Icon</param>
        /// <param name="alertIconDesc">Description of the Alert Icon</param>
        /// <param name="alertText">Alert Briefing</param>
        /// <param name="alertTime">Occurrence time of the alert</param>
        /// <param name="alertContent">Alert content</param>
        public AlertDetailsDialogView(ImageSource alertIcon, string alertIconDesc, string alertText, string alertTime, UIElement alertContent)
        {
            this.InitializeComponent();

            // Set image
            this.AlertTypeIcon.Source = alertIcon;
            // An Image has no text of its own, so the description becomes its automation name for
            // screen readers.
            this.AlertTypeIcon.SetValue(AutomationProperties.NameProperty, alertIconDesc);

            // Set headers
            this.AlertText.Text = alertText;
            this.AlertTime.Text = alertTime;

            // Set content
            this.AlertContent.Content = alertContent;
        }

        private void AlertDetailsDialog_Loaded(object sender, RoutedEventArgs e)
        {
            // Focus the window first so that the next call can move keyboard focus inside it.
            this.Focus();
            // Start keyboard users on the close button, the dialog's only action.
            KeyboardNavigationEx.Focus(this.CloseButton);
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
