/*
 * Extends IChildWindowManager with async methods for the opt-in, welcome, shutdown, alert-details
 * and send-report windows; opt-in returns an OptInResultType and send-report a bool.
 */
using IXVEVO.SecurityDashboard.Host.UI.Views.ChildWindow;
using IXVEVO.SecurityDashboard.Sdk.UI.ChildWindow;
using System.Threading.Tasks;

namespace IXVEVO.SecurityDashboard.Host.UI.ChildWindow
{
    public interface IHostChildWindowManager : IChildWindowManager
    {
        /// <summary>
        /// Show optin windoww
        /// </summary>
        Task<OptInResultType> ShowOptInWindow();

        Task ShowWelcomeWindow();

        Task ShowShutdownWindow(int delaySeconds);

        Task ShowAlertDetailsDialog(AlertDetailsDialogView dialogView);

        Task<bool> ShowSendReportDialog(object sendReportViewModel);

        public enum OptInResultType
        {
            /// <summary>
            /// As the zero member, Cancel is also default(OptInResultType).
            /// </summary>
            Cancel = 0,
            Decline = 1,
            Accept = 2,
        }
    }
}
