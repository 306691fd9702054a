/*
 * At startup, exits at once if another instance already runs; otherwise it creates and shows the
 * main window.
 */
using System.Windows;

namespace SecurityUpdateStatus
{
	public partial class App : Application
	{
		protected System.Threading.EventWaitHandle ShowEvent;

		private void OnStartup(object sender, StartupEventArgs e)
		{
			if (!AppExclusivity.Ensure("A1F782FD-4C6F-459D-A5CA-0EBA1D6D0C9D"))
			{
				// Don't allow a second instance to start.
				Shutdown(0);
				return;
			}

			var mainWindow = new MainWindow();
			mainWindow.Show();
		}
	}
}
