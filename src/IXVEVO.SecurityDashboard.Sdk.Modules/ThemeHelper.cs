using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace IXVEVO.SecurityDashboard.Sdk.Modules;

/// <summary>
/// Reads the Windows colour theme: the apps light/dark setting from the registry and the
/// high-contrast setting through SystemParametersInfo. Windows only.
/// </summary>
public static class ThemeHelper
{
    private const string PersonalizeKey = @"HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\Themes\Personalize";
    private const string AppsUseLightThemeValue = "AppsUseLightTheme";

    private const uint SPI_GETHIGHCONTRAST = 0x0042;
    private const uint HCF_HIGHCONTRASTON = 0x00000001;
    private const int COLOR_WINDOW = 5;

    /// <summary>True when apps use the dark theme and high contrast is off.</summary>
    public static bool UseDarkTheme()
    {
        if (IsHighContrastOn())
        {
            return false;
        }

        // A missing value means the light theme, which is the Windows default.
        return Registry.GetValue(PersonalizeKey, AppsUseLightThemeValue, 1) is int useLightTheme && useLightTheme == 0;
    }

    /// <summary>True when high contrast is on with a dark window background.</summary>
    public static bool UseHighContrastDarkTheme() => IsHighContrastOn() && IsWindowColorDark();

    /// <summary>True when high contrast is on with a light window background.</summary>
    public static bool UseHighContrastLightTheme() => IsHighContrastOn() && !IsWindowColorDark();

    /// <summary>
    /// True for the preference categories through which Windows reports a change of the
    /// light/dark setting (General), of high contrast (Accessibility), of system colours (Color) or
    /// of the visual style (VisualStyle).
    /// </summary>
    public static bool RequiresThemeChange(UserPreferenceCategory category)
    {
        return category is UserPreferenceCategory.General
            or UserPreferenceCategory.Accessibility
            or UserPreferenceCategory.Color
            or UserPreferenceCategory.VisualStyle;
    }

    private static bool IsHighContrastOn()
    {
        var highContrast = new HIGHCONTRASTW { cbSize = (uint)Marshal.SizeOf<HIGHCONTRASTW>() };
        return SystemParametersInfoW(SPI_GETHIGHCONTRAST, highContrast.cbSize, ref highContrast, 0)
            && (highContrast.dwFlags & HCF_HIGHCONTRASTON) != 0;
    }

    private static bool IsWindowColorDark()
    {
        // COLORREF is 0x00BBGGRR; the background counts as dark below half luminance.
        uint color = GetSysColor(COLOR_WINDOW);
        double luminance = (0.299 * (color & 0xFF)) + (0.587 * ((color >> 8) & 0xFF)) + (0.114 * ((color >> 16) & 0xFF));
        return luminance < 128;
    }

    [StructLayout(LayoutKind.Sequential)]
    private struct HIGHCONTRASTW
    {
        public uint cbSize;
        public uint dwFlags;
        public IntPtr lpszDefaultScheme;
    }

    [DllImport("user32.dll")]
    [return: MarshalAs(UnmanagedType.Bool)]
    private static extern bool SystemParametersInfoW(uint uiAction, uint uiParam, ref HIGHCONTRASTW pvParam, uint fWinIni);

    [DllImport("user32.dll")]
    private static extern uint GetSysColor(int nIndex);
}
