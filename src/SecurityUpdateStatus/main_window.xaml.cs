/*
 * Shows the status model in a window and refreshes it twice a second from a dispatcher timer
 * started on load. It also adapts the layout direction, the high-contrast brushes and the rounded
 * window corners.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Threading;
using System.Runtime.InteropServices;

namespace SecurityUpdateStatus
{
	public partial class MainWindow : Window
	{
		protected StatusModel _Model;
		protected DispatcherTimer _UpdateTimer;

		[DllImport("dwmapi.dll")]
		protected static extern long DwmSetWindowAttribute(
			IntPtr window,
			DWMWINDOWATTRIBUTE attribute,
		ref DWM_WINDOW_CORNER_PREFERENCE buffer,
			uint bufferSize);

		protected enum DWMWINDOWATTRIBUTE : uint
		{
			DWMWA_WINDOW_CORNER_PREFERENCE = 33
		}

		// Values declared here: https://docs.microsoft.com/en-us/windows/win32/api/dwmapi/ne-dwmapi-dwm_window_corner_preference
		protected enum DWM_WINDOW_CORNER_PREFERENCE: uint
		{
			DWMWCP_ROUND = 2
		}

		public MainWindow()
		{
			// The model is filled and set as DataContext before InitializeComponent, so bindings
			// have data for the first layout.
			_Model = new StatusModel();
			_Model.FromCurrent();
			this.DataContext = _Model;

			this.InitializeComponent();
			this.SetWpfStyle();
		}

		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			// The window handle that DWM needs exists only once the window is loaded, not in the
			// constructor.
			this.SetWindowStyle();
			// This constructor starts the timer at once; 1000.0 / 2.0 gives a 500 ms interval, and
			// Background priority keeps refreshes behind input and rendering.
			_UpdateTimer = new DispatcherTimer(
				TimeSpan.FromMilliseconds(1000.0 / 2.0),
				DispatcherPriority.Background,
				OnTicked, Application.Current.Dispatcher);
		}

		private void OnTicked(object sender, EventArgs e)
		{
			_Model.FromCurrent();
		}

		private void OnClosing(object sender, EventArgs e)
		{
			// Stopping the timer ends the model refreshes once the window is closing.
			_UpdateTimer.Stop();
			_UpdateTimer = null;
		}

		private void OnCloseClicked(object sender, EventArgs e)
		{
			this.Close();
		}

		protected void SetWpfStyle()
		{
			if (System.Globalization.CultureInfo.CurrentUICulture.TextInfo.IsRightToLeft)
			{
				this.FlowDirection = System.Windows.FlowDirection.RightToLeft;
			}

			if (SystemParameters.HighContrast)
			{
				// In high contrast the XAML brushes are replaced with system brushes, so the
				// headings and row shading follow the user's theme.
				this.Resources.Remove("headingProgress");
				this.Resources.Remove("headingSuccess");
				this.Resources.Remove("headingSadness");
				this.Resources.Remove("headingContent");
				this.Resources.Remove("rowShading");
				this.Resources["headingProgress"] = SystemColors.WindowBrush;
				this.Resources["headingSuccess"] = SystemColors.WindowBrush;
				this.Resources["headingSadness"] = SystemColors.WindowBrush;
				this.Resources["headingContent"] = SystemColors.WindowTextBrush;
				this.Resources["rowShading"] = SystemColors.WindowBrush;
			}
		}

		protected void SetWindowStyle()
		{
			var windowHandle = new WindowInteropHelper(Window.GetWindow(this)).Handle;
			var attribute = DWMWINDOWATTRIBUTE.DWMWA_WINDOW_CORNER_PREFERENCE;
			var preference = DWM_WINDOW_CORNER_PREFERENCE.DWMWCP_ROUND;
			// The buffer size is that of a 32-bit value, which matches the uint-based corner
			// preference enum.
			DwmSetWindowAttribute(windowHandle, attribute, ref preference, sizeof(UInt32));
		}
	}
}
