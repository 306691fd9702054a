/*
 * A MessageNotification made from an id and an action message, passing an empty string as the
 * middle base argument.
 */
using IXVEVO.SecurityDashboard.Sdk.Modules;

namespace IXVEVO.SecurityDashboard.Host.UI.Views.HostWindow
{
    public sealed class AlertNotification : MessageNotification
    {
        public AlertNotification(string notificationId, string actionMessage)
            : base(notificationId, "", actionMessage)
        {
        }
    }
}
