using System;

namespace IXVEVO.SecurityDashboard.Host.UI.AppStatus;

/// <summary>
/// Pack URIs of the tray icons, one per application health. The URIs are built on each read, so
/// the pack scheme is registered by then.
/// </summary>
public static class AppStatusIcons
{
    private const string IconRoot = "pack://application:,,,/IXVEVO.SecurityDashboard.Host.UI;component/Resources/Images/";

    public static Uri DefaultTrayIconPath => new(IconRoot + "TrayIcon_Default.ico");

    public static Uri NormalTrayIconPath => new(IconRoot + "TrayIcon_Normal.ico");

    public static Uri WarningTrayIconPath => new(IconRoot + "TrayIcon_Warning.ico");

    public static Uri ErrorTrayIconPath => new(IconRoot + "TrayIcon_Error.ico");
}
