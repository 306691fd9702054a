/*
 * Handles two notification actions by delegating to injected services: one opens the cloud
 * registration URL in a browser when one is available and then postpones the registration, and the
 * other closes it.
 */
using IXVEVO.SecurityDashboard.Host.Services.AgentState;
using IXVEVO.SecurityDashboard.Sdk.Services.Browser;
using Stylet;

namespace IXVEVO.SecurityDashboard.Host.UI.Views.Notifications
{
	public sealed class CloudRegistrationNotificationViewModel : Screen
	{
		private readonly ICloudRegistration _cloudRegistration;
		private readonly IBrowserNavigate _browserNavigate;

		public CloudRegistrationNotificationViewModel(ICloudRegistration cloudRegistration,
			IBrowserNavigate browserNavigate)
		{
			_cloudRegistration = cloudRegistration;
			_browserNavigate = browserNavigate;
		}

		public void ActivateCommand()
		{
			var uri = _cloudRegistration.GetURL();
			// With no URL nothing opens, yet Postpone below still runs.
			if (uri != null)
			{
				_browserNavigate.OpenUrl(uri);
			}

			_cloudRegistration.Postpone();
		}

		public void CloseCommand()
		{
			_cloudRegistration.Close();
		}

	} // End of class
} // End of namespace
