/*
 * Allows one instance per session: the first caller owns a named event and waits on it, and later
 * callers signal that event so the first instance raises its main window.
 */
using System;
using System.Threading;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Threading;

namespace SecurityUpdateStatus
{
	public class AppExclusivity
	{
		// Declared at this level just for convenience of its easy access.
		protected static EventWaitHandle Event;

		public static bool Ensure(string name)
		{
			// The Local prefix scopes the event name to the current session.
			var eventName = $"Local\\{name}";
			Event = new EventWaitHandle(false, EventResetMode.AutoReset, eventName, out var isOwner);
			if (isOwner)
			{
				ThreadPool.RegisterWaitForSingleObject(Event, EventReceived, null, Timeout.Infinite, false);
			}
			else
			{
				Event.Set();
			}
			return isOwner;
		}

		public static void EventReceived(object unused, bool timedOut)
		{
			var dispatcher = Application.Current.Dispatcher;
			// The wait callback runs on a pool thread, so the window work is marshalled to the UI
			// thread.
			dispatcher.Invoke(new Action(() =>
			{
				var window = Application.Current.MainWindow;
				if (null != window)
				{
					BringToFront(window);
				}
			}));
		}

		protected static void BringToFront(Window window)
		{
			if (!window.IsVisible)
			{
				window.Show();
			}

			if (WindowState.Minimized == window.WindowState)
			{
				window.WindowState = WindowState.Normal;
			}

			window.Activate();
			if (!window.Topmost)
			{
				// Toggling Topmost on and off lifts the window above the others without leaving it
				// pinned on top.
				window.Topmost = true;
				window.Topmost = false;
			}

			window.Focus();
		}
	}
}
