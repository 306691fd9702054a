using IXVEVO.SecurityDashboard.Host.UI.Views.ChildWindow;
using IXVEVO.SecurityDashboard.Sdk.Services.ChildWindow;
using IViewManager = IXVEVO.SecurityDashboard.Sdk.UI.IViewManager;

namespace IXVEVO.SecurityDashboard.Host.UI.Views.Notifications
{
    /// <summary>
    /// The notification-area entry for modules that were unloaded; Details opens
    /// ModulesUnloadedDetailsView in a child window.
    /// </summary>
    public sealed class ModulesUnloadedNotificationViewModel : ModulesDetailsNotificationViewModel<ModulesUnloadedDetailsViewModel>
    {
        public ModulesUnloadedNotificationViewModel(IViewManager viewManager, IChildWindowService childWindowService)
            : base(viewManager, childWindowService)
        {
        }
    }
}
