/*
 * Shows a caller-supplied CustomToastControl under a title inside a child window. The window
 * closes when the control raises OnClose or the close button is clicked. Auto-close is always
 * enabled, and the autoClose flag only chooses the delay. TrySetFocus moves keyboard focus into
 * the toast.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using IXVEVO.SecurityDashboard.Sdk.UI.ToastNotification;
using MahApps.Metro.Controls;
using MahApps.Metro.SimpleChildWindow;

namespace IXVEVO.SecurityDashboard.Host.UI.ToastNotification
{
    public partial class ToastNotificationContent : MahApps.Metro.SimpleChildWindow.ChildWindow
    {
        public ToastNotificationContent(string title, CustomToastControl customToastControl, bool autoClose = true)
        {
            this.InitializeComponent();

            this.TitleTextBlock.Text = title;
            this.CustomToastContent.Content = customToastControl;
            EventHandler<object> onClose = null;
            // Declared as null first so the lambda can refer to itself. It unsubscribes before
            // closing, so the control keeps no link to this window after the first close. The
            // event argument is passed on to Close.
            onClose = (sender, reason) =>
            {
                customToastControl.OnClose -= onClose;
                this.Close(reason);
            };
            customToastControl.OnClose += onClose;
            this.IsAutoCloseEnabled = true;
            // With autoClose true the delay is 5000 ms. With false it is 300000 ms, so the toast
            // still closes after five minutes.
            this.AutoCloseInterval = autoClose ? Convert.ToInt64(TimeSpan.FromSeconds(5).TotalMilliseconds) : Convert.ToInt64(TimeSpan.FromMinutes(5).TotalMilliseconds);
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        public void TrySetFocus()
        {
            this.Focus();
            // Falls back to the first focusable descendant when the window has no focused element.
            UIElement uiElement = this.FocusedElement
                                  ?? this.FindChildren<UIElement>().FirstOrDefault(c => c.Focusable);
            uiElement?.Focus();
        }
    }
}
