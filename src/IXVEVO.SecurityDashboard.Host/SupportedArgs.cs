/*
 * Slash-prefixed command-line switch strings for starting minimized to the tray, shutting down, or
 * uninstalling notifications.
 */
namespace IXVEVO.SecurityDashboard.Host
{
    public static class SupportedArgs
    {
        public static string StartMinimized { get; } = "/StartMinimizedToTray";

        public static string Shutdown { get; } = "/Shutdown";

        public static string UninstallNotifications { get; } = "/UninstallNotifications";
    }
}
