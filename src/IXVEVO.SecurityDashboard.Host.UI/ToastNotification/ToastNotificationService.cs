/*
 * Shows each toast in its own new window: the window is shown on the UI thread, the toast content
 * is awaited, and the window is then closed on the UI thread.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using IXVEVO.SecurityDashboard.Sdk.UI.ToastNotification;

namespace IXVEVO.SecurityDashboard.Host.UI.ToastNotification
{
    public sealed class ToastNotificationService : IToastNotificationService
    {
        public async Task<object?> ShowToastNotificationAsync(string title, CustomToastControl customToastControl, bool autoClose = true)
        {
            var toastWindow = new ToastNotificationWindow();

            try
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    // make the window visible before ShowToastAsync is called, without this the GetBoundingClientRect returns 0
                    toastWindow.Show();
                });
                return await toastWindow.ShowToastAsync(new ToastNotificationContent(title, customToastControl, autoClose));
            }
            catch (Exception)
            {
                // Any exception from showing or awaiting the toast becomes a null result.
                return null;
            }
            finally
            {
                // This runs after success or failure, so each call closes the window it created.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    toastWindow.Close();
                });
            }
        }
    }
}
