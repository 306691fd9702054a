/*
 * Sets Desktop Window Manager attributes on a WPF window through a P/Invoke into dwmapi.dll. Both
 * methods take the native handle from WindowInteropHelper and pass a 4-byte uint by reference.
 */
using IXVEVO.SecurityDashboard.Sdk.Modules;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;


namespace IXVEVO.SecurityDashboard.Host.UI
{
    public static class WindowHelper
    {
        internal enum DWM_WINDOW_CORNER_PREFERENCE : uint
        {
            DWMWCP_ROUND = 2
        }

        internal enum DWMWINDOWATTRIBUTE : uint
        {
            DWMWA_USE_IMMERSIVE_DARK_MODE = 20,
            DWMWA_WINDOW_CORNER_PREFERENCE = 33
        }

        [DllImport("dwmapi.dll")]
        internal static extern long DwmSetWindowAttribute(nint window, DWMWINDOWATTRIBUTE attribute, ref uint buffer, uint bufferSize);

        internal static void SetDarkModeTitleBar(Window window)
        {
            // The handle is zero until the window's native window has been created, so call this
            // afterwards.
            nint windowHandle = new WindowInteropHelper(window).Handle;
            // ThemeHelper decides the value: 1 switches the title bar to dark, 0 to light.
            uint useDarkMode = ThemeHelper.UseDarkTheme() ? (uint)1 : 0;
            DwmSetWindowAttribute(windowHandle, DWMWINDOWATTRIBUTE.DWMWA_USE_IMMERSIVE_DARK_MODE, ref useDarkMode, sizeof(uint));
        }

        internal static void SetRoundedCorners(Window window)
        {
            nint windowHandle = new WindowInteropHelper(window).Handle;
            // The enum value 2 is copied into a uint so it can be passed by reference.
            uint round = (uint)DWM_WINDOW_CORNER_PREFERENCE.DWMWCP_ROUND;
            DwmSetWindowAttribute(windowHandle, DWMWINDOWATTRIBUTE.DWMWA_WINDOW_CORNER_PREFERENCE, ref round, sizeof(uint));
        }
    }
}
