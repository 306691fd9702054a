using IXVEVO.SecurityDashboard.Host.UI.Views.ChildWindow;
using IXVEVO.SecurityDashboard.Sdk.Services.ChildWindow;
using IViewManager = IXVEVO.SecurityDashboard.Sdk.UI.IViewManager;

namespace IXVEVO.SecurityDashboard.Host.UI.Views.Notifications
{
    /// <summary>
    /// The notification-area entry for modules that are not supported; Details opens
    /// ModulesUnsupportedDetailsView in a child window.
    /// </summary>
    public sealed class ModulesUnsupportedNotificationViewModel : ModulesDetailsNotificationViewModel<ModulesUnsupportedDetailsViewModel>
    {
        public ModulesUnsupportedNotificationViewModel(IViewManager viewManager, IChildWindowService childWindowService)
            : base(viewManager, childWindowService)
        {
        }
    }
}
