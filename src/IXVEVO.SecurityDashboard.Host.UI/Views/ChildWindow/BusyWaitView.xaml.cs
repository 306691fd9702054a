using System.Windows;
using IXVEVO.SecurityDashboard.Host.UI.Resources;
using IXVEVO.SecurityDashboard.Sdk.UI.ChildWindow;

namespace IXVEVO.SecurityDashboard.Host.UI.Views.ChildWindow
{
    /// <summary>
    /// Interaction logic for BusyWaitView.xaml
    /// </summary>
    public partial class BusyWaitView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BusyWaitView"/> class.
        /// </summary>
        /// <param name="busyWaitType">BusyWait Type</param>
        public BusyWaitView(IChildWindowManager.BusyWaitType busyWaitType)
        {
            this.InitializeComponent();
            // Only the save type shows the saving text, and every other type shows the loading
            // text.
            this.Description.Text = busyWaitType == IChildWindowManager.BusyWaitType.BUSY_WAIT_TYPE_SAVE
                                        ? Strings.ProgressSavingText
                                        : Strings.ProgressLoadingText;
        }
    }
}
