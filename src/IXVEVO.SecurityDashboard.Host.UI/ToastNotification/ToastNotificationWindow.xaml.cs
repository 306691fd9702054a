/*
 * Hosts one ToastNotificationContent and pins the window to a corner of the primary screen's
 * working area. ShowToastAsync completes with the content's ChildWindowResult once it finishes
 * closing. Each size change repeats placement: the window is shown past all screens' bottom-right
 * edge, then moved to the bottom-right corner, or the bottom-left under a right-to-left UI
 * culture, with an 8-unit gap.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace IXVEVO.SecurityDashboard.Host.UI.ToastNotification
{
    public partial class ToastNotificationWindow
    {
        public ToastNotificationWindow()
        {
            this.InitializeComponent();
        }

        public async Task<object> ShowToastAsync(ToastNotificationContent toastNotificationContent)
        {
            var tcs = new TaskCompletionSource<object>();
            RoutedEventHandler onClosingFinished = null;
            // Self-removing handler. TrySetResult does not throw if the result is already set.
            onClosingFinished = (sender, args) =>
            {
                toastNotificationContent.ClosingFinished -= onClosingFinished;
                tcs.TrySetResult(toastNotificationContent.ChildWindowResult);
            };
            toastNotificationContent.ClosingFinished += onClosingFinished;
            this.ToastContent.Content = toastNotificationContent;

            return await tcs.Task;
        }

        private static void ShowWindowBottomRight(Window window, int gap)
        {
            // Showing the window off-screen first gives it a PresentationSource and real
            // ActualWidth/ActualHeight before it is placed where it can be seen.
            var offscreen = GetOffscreenBottomRight();
            window.Left = offscreen.X;
            window.Top = offscreen.Y;
            window.Show();
            var source = PresentationSource.FromVisual(window);
            //Determine the point on screen with DPI awareness
            if (source != null && source.CompositionTarget != null)
            {
                //matrix transform from device to machine, which is inverse of transform from machine to device
                System.Windows.Media.Matrix matrix = source.CompositionTarget.TransformFromDevice;
                // The corner is converted from pixels to device-independent units. At 150%
                // scaling, a right edge of 1920 px becomes 1280, and a 300-wide window with an 8
                // gap gets Left = 1280 - 300 - 8 = 972.
                if (CultureInfo.CurrentUICulture.TextInfo.IsRightToLeft)
                {
                    var corner = matrix.Transform(GetPrimaryScreenBottomLeft());
                    window.Left = corner.X + gap;
                    window.Top = corner.Y - window.ActualHeight - gap;
                }
                else
                {
                    var corner = matrix.Transform(GetPrimaryScreenBottomRight());
                    window.Left = corner.X - window.ActualWidth - gap;
                    window.Top = corner.Y - window.ActualHeight - gap;
                }
            }
    
            // This is also reached with no PresentationSource, in which case the window stays at
            // the off-screen point.
            window.Topmost = true;
        }

        private static Point GetOffscreenBottomRight()
        {
            double top = 0, left = 0;
            // Keeps the largest right and bottom bounds across all screens. For example, screens
            // ending at (1920,1080) and (3840,1200) give (3840,1200).
            foreach (var screen in System.Windows.Forms.Screen.AllScreens)
            {
                var rightBound = screen.Bounds.Right;
                var bottomBound = screen.Bounds.Bottom;
                if (left < rightBound)
                {
                    left = rightBound;
                }

                if (top < bottomBound)
                {
                    top = bottomBound;
                }
            }

            return new Point(left, top);
        }

        private static Point GetPrimaryScreenBottomLeft()
        {
            // WorkingArea excludes the taskbar, so the toast sits above it.
            var workingArea = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea;
            return new Point(workingArea.Left, workingArea.Bottom);
        }

        private static Point GetPrimaryScreenBottomRight()
        {
            var workingArea = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea;
            return new Point(workingArea.Right, workingArea.Bottom);
        }

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            ShowWindowBottomRight(this, 8);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (CultureInfo.CurrentUICulture.TextInfo.IsRightToLeft)
            {
                this.FlowDirection = FlowDirection.RightToLeft;
            }
            WindowHelper.SetRoundedCorners(Window.GetWindow(this));
        }

        private void Window_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (this.ToastContent.Content is ToastNotificationContent toastNotificationContent)
            {
                toastNotificationContent.TrySetFocus();
            }
            // Unsubscribes itself, so focus is passed to the toast only on the first keyboard
            // focus.
            this.GotKeyboardFocus -= this.Window_GotKeyboardFocus;
        }
    }
}
