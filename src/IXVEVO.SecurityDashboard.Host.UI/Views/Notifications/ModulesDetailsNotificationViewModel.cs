using System.Windows.Controls;
using IXVEVO.SecurityDashboard.Host.UI.Resources;
using IXVEVO.SecurityDashboard.Sdk.Services.ChildWindow;
using IXVEVO.SecurityDashboard.Sdk.UI.ChildWindow;
using Stylet;
using IViewManager = IXVEVO.SecurityDashboard.Sdk.UI.IViewManager;

namespace IXVEVO.SecurityDashboard.Host.UI.Views.Notifications
{
    /// <summary>
    /// A notification-area entry whose Details opens the view of <typeparamref name="TDetailsViewModel"/>
    /// in a child window.
    /// </summary>
    public abstract class ModulesDetailsNotificationViewModel<TDetailsViewModel> : Screen
    {
        private readonly IViewManager _viewManager;
        private readonly IChildWindowService _childWindowService;

        protected ModulesDetailsNotificationViewModel(IViewManager viewManager, IChildWindowService childWindowService)
        {
            _viewManager = viewManager;
            _childWindowService = childWindowService;
        }

        public async Task ShowDetails()
        {
            var detailsView = (CustomDialogControl)_viewManager.CreateAndBindViewForModelIfNecessary(
                _viewManager.GetViewModel<TDetailsViewModel>());

            await _childWindowService.ShowCustomDialog(Strings.WarningWindowName, detailsView);

            // The details view model is a single instance, so its view is shown again next time;
            // it is taken out of the closed window so it can be placed in a new one.
            if (detailsView.Parent is ContentControl closedWindowContent)
            {
                closedWindowContent.Content = null;
            }
        }
    }
}
