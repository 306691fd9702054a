/*
 * Hosts a CustomDialogControl in a titled child window and gives keyboard focus to a focusable
 * element once loaded. The window closes when the hosted control raises OnClose, and that event's
 * reason is passed on as the close result. The OnClose subscription made in the constructor is
 * removed again in OnClosing.
 */
using System.ComponentModel;
using System.Linq;
using System.Windows;
using IXVEVO.SecurityDashboard.Sdk.UI.ChildWindow;
using MahApps.Metro.Controls;
using ControlzEx;

namespace IXVEVO.SecurityDashboard.Host.UI.Views.ChildWindow
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for CustomContent.xaml
    /// </summary>
    public partial class CustomContentView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CustomContentView"/> class.
        /// </summary>
        /// <param name="title">Title string</param>
        /// <param name="customContent">CustomContent</param>
        public CustomContentView(string title, CustomDialogControl customContent)
        {
            this.InitializeComponent();
            this.Title = title;
            this.CustomContentControl.Content = customContent;
            this.Loaded += this.OnLoaded;
            customContent.OnClose += this.HandleOnClose;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            this.Focus();
            // When nothing inside the window has focus yet, the code falls back to the first
            // focusable descendant of the hosted content. If there is none, focus stays on the
            // window itself.
            var target = this.FocusedElement ??
                            this.CustomContentControl.FindChildren<UIElement>().FirstOrDefault(c => c.Focusable);
            if (target != null)
            {
                KeyboardNavigationEx.Focus(target);
            }
        }

        private void HandleOnClose(object sender, object reason)
        {
            this.Close(reason);
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            // Detaches the handler so the hosted control no longer references this window. This
            // happens only if the content is still a CustomDialogControl.
            if (this.CustomContentControl.Content is CustomDialogControl customDialogControl)
            {
                customDialogControl.OnClose -= this.HandleOnClose;
            }
        }
    }
}
