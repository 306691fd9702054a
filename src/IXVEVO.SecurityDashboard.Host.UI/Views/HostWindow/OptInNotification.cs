/*
 * A MessageNotification built from an id and an action message, with an empty string as its middle
 * base argument.
 */
using IXVEVO.SecurityDashboard.Sdk.Modules;

namespace IXVEVO.SecurityDashboard.Host.UI.Views.HostWindow
{
    public sealed class OptInNotification : MessageNotification
    {
        public OptInNotification(string notificationId, string actionMessage)
            : base(notificationId, "", actionMessage)
        {
        }
    }
}
