using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using IXVEVO.SecurityDashboard.Sdk.Modules;

namespace IXVEVO.SecurityDashboard.Host.UI;

/// <summary>
/// Builds the application-wide resources that the views look up, for the theme the system uses
/// now. Called at start and again whenever the theme changes.
/// </summary>
public static class Styles
{
    public static void Initialize(Application application)
    {
        ResourceDictionary resources = application.Resources;
        resources["BooleanToVisibilityConverter"] = new BooleanToVisibilityConverter();

        // High contrast takes the system's own colours; otherwise a dark or light palette.
        bool dark = ThemeHelper.UseDarkTheme() || ThemeHelper.UseHighContrastDarkTheme();
        bool highContrast = SystemParameters.HighContrast;
        resources["BackgroundBrush"] = highContrast ? SystemColors.WindowBrush : Frozen(dark ? Color.FromRgb(0x1F, 0x1F, 0x1F) : Colors.White);
        resources["ForegroundBrush"] = highContrast ? SystemColors.WindowTextBrush : Frozen(dark ? Colors.White : Color.FromRgb(0x1F, 0x1F, 0x1F));
        resources["AccentBrush"] = highContrast ? SystemColors.HighlightBrush : Frozen(dark ? Color.FromRgb(0x4C, 0xC2, 0xFF) : Color.FromRgb(0x00, 0x67, 0xC0));
        resources["OverlayBrush"] = Frozen(Color.FromArgb(0x80, 0x00, 0x00, 0x00));
    }

    private static SolidColorBrush Frozen(Color color)
    {
        var brush = new SolidColorBrush(color);
        brush.Freeze();
        return brush;
    }
}
