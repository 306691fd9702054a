/*
 * Builds two lists of navigation items whose commands publish a page message on the message queue,
 * then gives each item four images (current, normal, hover and selected) taken from one of four
 * themed URI sets. The constructor builds both lists, applies the first set of images and then
 * subscribes to system preference changes. When ThemeHelper reports that a changed category
 * affects the theme, UpdateThumbnails runs again. It rebuilds every image and restores the
 * highlighted tile from RootViewModel's SelectedMenuItemIndex, which it reads through the view
 * manager. UpdateThumbnails reads both lists, so it must not run before the constructor has
 * assigned them.
 */
namespace IXVEVO.SecurityDashboard.Host.UI;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media.Imaging;

using IXVEVO.Honeycomb.Sdk.Win10.Messaging.InProcess;
using IXVEVO.SecurityDashboard.Host.Services.Messages;
using IXVEVO.SecurityDashboard.Host.UI.Views.HostWindow;
using IXVEVO.SecurityDashboard.Sdk.Modules;
using IXVEVO.SecurityDashboard.Sdk.UI;

using MahApps.Metro.Controls;

using Microsoft.Win32;

/// <summary>
/// Builds the side navigation items and keeps their thumbnails in step with the system theme. Every
/// URI below points to a pack resource in this assembly. The high-contrast variants differ from the
/// plain ones only in their Selected image, which is White or Black instead of Blue or Cyan.
/// </summary>
public class Menu : IMenu
{
    /// <summary>
    /// Read only in the constructor, where each PublishCommand binds one of its Publish methods as
    /// a parameterless Action. The commands keep using this same queue instance for as long as they
    /// live.
    /// </summary>
    private readonly IMessageQueue _messageQueue;
    /// <summary>
    /// Used only when the theme changes, to look up RootViewModel and find which upper tile to
    /// highlight again. Nothing reads it during the first build.
    /// </summary>
    private readonly IViewManager _viewManager;

    /// <summary>
    /// Each property returns the same literal on every read, so a BitmapImage built from it always
    /// points at the same resource. In the plain light set, hover and selected share the Blue
    /// image, so a selected tile looks the same as a hovered one.
    /// </summary>
    private static string HomeNormalLightIconUri => "pack://application:,,,/IXVEVO.SecurityDashboard.Host.UI;component/Resources/Images/Home_Grey.png";
    private static string HomeHoverLightIconUri => "pack://application:,,,/IXVEVO.SecurityDashboard.Host.UI;component/Resources/Images/Home_Blue.png";
    private static string HomeSelectedLightIconUri => "pack://application:,,,/IXVEVO.SecurityDashboard.Host.UI;component/Resources/Images/Home_Blue.png";
    /// <summary>
    /// The plain dark set uses White for normal and Cyan for both hover and selected.
    /// </summary>
    private static string HomeNormalDarkIconUri => "pack://application:,,,/IXVEVO.SecurityDashboard.Host.UI;component/Resources/Images/Home_White.png";
    private static string HomeHoverDarkIconUri => "pack://application:,,,/IXVEVO.SecurityDashboard.Host.UI;component/Resources/Images/Home_Cyan.png";
    private static string HomeSelectedDarkIconUri => "pack://application:,,,/IXVEVO.SecurityDashboard.Host.UI;component/Resources/Images/Home_Cyan.png";
    /// <summary>
    /// The high-contrast light set reuses the normal light Grey and Blue images. Only the selected
    /// image changes, to White.
    /// </summary>
    private static string HomeNormalHighContrastLightIconUri => "pack://application:,,,/IXVEVO.SecurityDashboard.Host.UI;component/Resources/Images/Home_Grey.png";
    /// <summary>
    /// The hover image is the same Blue file as in the plain light set.
    /// </summary>
    private static string HomeHoverHighContrastLightIconUri => "pack://application:,,,/IXVEVO.SecurityDashboard.Host.UI;component/Resources/Images/Home_Blue.png";
    private static string HomeSelectedHighContrastLightIconUri => "pack://application:,,,/IXVEVO.SecurityDashboard.Host.UI;component/Resources/Images/Home_White.png";
    /// <summary>
    /// The high-contrast dark set reuses the dark White and Cyan images. Only the selected image
    /// changes, to Black.
    /// </summary>
    private static string HomeNormalHighContrastDarkIconUri => "pack://application:,,,/IXVEVO.SecurityDashboard.Host.UI;component/Resources/Images/Home_White.png";
    /// <summary>
    /// The hover image is the same Cyan file as in the plain dark set.
    /// </summary>
    private static string HomeHoverHighContrastDarkIconUri => "pack://application:,,,/IXVEVO.SecurityDashboard.Host.UI;component/Resources/Images/Home_Cyan.png";
    private static string HomeSelectedHighContrastDarkIconUri => "pack://application:,,,/IXVEVO.SecurityDashboard.Host.UI;component/Resources/Images/Home_Black.png";
    /// <summary>
    /// The Alerts, Settings, Help and About groups repeat the Home layout exactly, twelve URIs per
    /// item, with only the file prefix changed. A new theme or colour therefore needs one entry in
    /// each group.
    /// </summary>
    private static string AlertsNormalLightIconUri => "pack://application:,,,/IXVEVO.SecurityDashboard.Host.UI;component/Resources/Images/Alert_Grey.png";
    private static string AlertsHoverLightIconUri => "pack://application:,,,/IXVEVO.SecurityDashboard.Host.UI;component/Resources/Images/Alert_Blue.png";
    private static string AlertsSelectedLightIconUri => "pack://application:,,,/IXVEVO.SecurityDashboard.Host.UI;component/Resources/Images/Alert_Blue.png";
    private static string AlertsNormalDarkIconUri => "pack://application:,,,/IXVEVO.SecurityDashboard.Host.UI;component/Resources/Images/Alert_White.png";
    private static string AlertsHoverDarkIconUri => "pack://application:,,,/IXVEVO.SecurityDashboard.Host.UI;component/Resources/Images/Alert_Cyan.png";
    private static string AlertsSelectedDarkIconUri => "pack://application:,,,/IXVEVO.SecurityDashboard.Host.UI;component/Resources/Images/Alert_Cyan.png";
    private static string AlertsNormalHighContrastLightIconUri => "pack://application:,,,/IXVEVO.SecurityDashboard.Host.UI;component/Resources/Images/Alert_Grey.png";
    private static string AlertsHoverHighContrastLightIconUri => "pack://application:,,,/IXVEVO.SecurityDashboard.Host.UI;component/Resources/Images/Alert_Blue.png";
    private static string AlertsSelectedHighContrastLightIconUri => "pack://application:,,,/IXVEVO.SecurityDashboard.Host.UI;component/Resources/Images/Alert_White.png";
    private static string AlertsNormalHighContrastDarkIconUri => "pack://application:,,,/IXVEVO.SecurityDashboard.Host.UI;component/Resources/Images/Alert_White.png";
    private static string AlertsHoverHighContrastDarkIconUri => "pack://application:,,,/IXVEVO.SecurityDashboard.Host.UI;component/Resources/Images/Alert_Cyan.png";
    private static string AlertsSelectedHighContrastDarkIconUri => "pack://application:,,,/IXVEVO.SecurityDashboard.Host.UI;component/Resources/Images/Alert_Black.png";
    /// <summary>
    /// Settings images use the Cog_ file prefix, not a name matching the item.
    /// </summary>
    private static string SettingsNormalLightIconUri => "pack://application:,,,/IXVEVO.SecurityDashboard.Host.UI;component/Resources/Images/Cog_Grey.png";
    private static string SettingsHoverLightIconUri => "pack://application:,,,/IXVEVO.SecurityDashboard.Host.UI;component/Resources/Images/Cog_Blue.png";
    private static string SettingsSelectedLightIconUri => "pack://application:,,,/IXVEVO.SecurityDashboard.Host.UI;component/Resources/Images/Cog_Blue.png";
    private static string SettingsNormalDarkIconUri => "pack://application:,,,/IXVEVO.SecurityDashboard.Host.UI;component/Resources/Images/Cog_White.png";
    private static string SettingsHoverDarkIconUri => "pack://application:,,,/IXVEVO.SecurityDashboard.Host.UI;component/Resources/Images/Cog_Cyan.png";
    private static string SettingsSelectedDarkIconUri => "pack://application:,,,/IXVEVO.SecurityDashboard.Host.UI;component/Resources/Images/Cog_Cyan.png";
    private static string SettingsNormalHighContrastLightIconUri => "pack://application:,,,/IXVEVO.SecurityDashboard.Host.UI;component/Resources/Images/Cog_Grey.png";
    private static string SettingsHoverHighContrastLightIconUri => "pack://application:,,,/IXVEVO.SecurityDashboard.Host.UI;component/Resources/Images/Cog_Blue.png";
    private static string SettingsSelectedHighContrastLightIconUri => "pack://application:,,,/IXVEVO.SecurityDashboard.Host.UI;component/Resources/Images/Cog_White.png";
    private static string SettingsNormalHighContrastDarkIconUri => "pack://application:,,,/IXVEVO.SecurityDashboard.Host.UI;component/Resources/Images/Cog_White.png";
    private static string SettingsHoverHighContrastDarkIconUri => "pack://application:,,,/IXVEVO.SecurityDashboard.Host.UI;component/Resources/Images/Cog_Cyan.png";
    private static string SettingsSelectedHighContrastDarkIconUri => "pack://application:,,,/IXVEVO.SecurityDashboard.Host.UI;component/Resources/Images/Cog_Black.png";
    /// <summary>
    /// Help images keep the Help_ prefix. These URIs end up on a LowerItems entry, not an
    /// UpperItems one.
    /// </summary>
    private static string HelpNormalLightIconUri => "pack://application:,,,/IXVEVO.SecurityDashboard.Host.UI;component/Resources/Images/Help_Grey.png";
    private static string HelpHoverLightIconUri => "pack://application:,,,/IXVEVO.SecurityDashboard.Host.UI;component/Resources/Images/Help_Blue.png";
    private static string HelpSelectedLightIconUri => "pack://application:,,,/IXVEVO.SecurityDashboard.Host.UI;component/Resources/Images/Help_Blue.png";
    private static string HelpNormalDarkIconUri => "pack://application:,,,/IXVEVO.SecurityDashboard.Host.UI;component/Resources/Images/Help_White.png";
    private static string HelpHoverDarkIconUri => "pack://application:,,,/IXVEVO.SecurityDashboard.Host.UI;component/Resources/Images/Help_Cyan.png";
    private static string HelpSelectedDarkIconUri => "pack://application:,,,/IXVEVO.SecurityDashboard.Host.UI;component/Resources/Images/Help_Cyan.png";
    private static string HelpNormalHighContrastLightIconUri => "pack://application:,,,/IXVEVO.SecurityDashboard.Host.UI;component/Resources/Images/Help_Grey.png";
    private static string HelpHoverHighContrastLightIconUri => "pack://application:,,,/IXVEVO.SecurityDashboard.Host.UI;component/Resources/Images/Help_Blue.png";
    private static string HelpSelectedHighContrastLightIconUri => "pack://application:,,,/IXVEVO.SecurityDashboard.Host.UI;component/Resources/Images/Help_White.png";
    private static string HelpNormalHighContrastDarkIconUri => "pack://application:,,,/IXVEVO.SecurityDashboard.Host.UI;component/Resources/Images/Help_White.png";
    private static string HelpHoverHighContrastDarkIconUri => "pack://application:,,,/IXVEVO.SecurityDashboard.Host.UI;component/Resources/Images/Help_Cyan.png";
    private static string HelpSelectedHighContrastDarkIconUri => "pack://application:,,,/IXVEVO.SecurityDashboard.Host.UI;component/Resources/Images/Help_Black.png";
    /// <summary>
    /// About images use the Info_ file prefix, so the file name does not match the menu label.
    /// </summary>
    private static string AboutNormalLightIconUri => "pack://application:,,,/IXVEVO.SecurityDashboard.Host.UI;component/Resources/Images/Info_Grey.png";
    private static string AboutHoverLightIconUri => "pack://application:,,,/IXVEVO.SecurityDashboard.Host.UI;component/Resources/Images/Info_Blue.png";
    private static string AboutSelectedLightIconUri => "pack://application:,,,/IXVEVO.SecurityDashboard.Host.UI;component/Resources/Images/Info_Blue.png";
    private static string AboutNormalDarkIconUri => "pack://application:,,,/IXVEVO.SecurityDashboard.Host.UI;component/Resources/Images/Info_White.png";
    private static string AboutHoverDarkIconUri => "pack://application:,,,/IXVEVO.SecurityDashboard.Host.UI;component/Resources/Images/Info_Cyan.png";
    private static string AboutSelectedDarkIconUri => "pack://application:,,,/IXVEVO.SecurityDashboard.Host.UI;component/Resources/Images/Info_Cyan.png";
    private static string AboutNormalHighContrastLightIconUri => "pack://application:,,,/IXVEVO.SecurityDashboard.Host.UI;component/Resources/Images/Info_Grey.png";
    private static string AboutHoverHighContrastLightIconUri => "pack://application:,,,/IXVEVO.SecurityDashboard.Host.UI;component/Resources/Images/Info_Blue.png";
    private static string AboutSelectedHighContrastLightIconUri => "pack://application:,,,/IXVEVO.SecurityDashboard.Host.UI;component/Resources/Images/Info_White.png";
    private static string AboutNormalHighContrastDarkIconUri => "pack://application:,,,/IXVEVO.SecurityDashboard.Host.UI;component/Resources/Images/Info_White.png";
    private static string AboutHoverHighContrastDarkIconUri => "pack://application:,,,/IXVEVO.SecurityDashboard.Host.UI;component/Resources/Images/Info_Cyan.png";
    private static string AboutSelectedHighContrastDarkIconUri => "pack://application:,,,/IXVEVO.SecurityDashboard.Host.UI;component/Resources/Images/Info_Black.png";

    /// <summary>
    /// Each upper item's Command and each lower item's OptionsCommand publishes the message of its
    /// page; RootViewModel shows the page and selects the item.
    /// </summary>
    public Menu(IMessageQueue messageQueue, IViewManager viewManager)
    {
        // Both fields are assigned before the lists are built because the list initializers read
        // _messageQueue to bind the Publish methods. Moving this below them would dereference an
        // unassigned field.
        _messageQueue = messageQueue;
        // Stored but not consulted here. The view model is looked up only later, when a theme
        // refresh needs the selected index.
        _viewManager = viewManager;

        // The order here is significant. The refresh step indexes this list with
        // SelectedMenuItemIndex, so Dashboard is 0, SecurityAlerts is 1 and Settings is 2.
        // Reordering the entries would highlight a different tile after a theme change.
        UpperItems = new List<MenuItem>
        {
            new() { Label = Resources.Strings.MenuItem_Dashboard, Command = new PublishCommand(_messageQueue.Publish<HomeMessage>) },
            new() { Label = Resources.Strings.MenuItem_SecurityAlerts, Command = new PublishCommand(_messageQueue.Publish<AlertsMessage>) },
            new() { Label = Resources.Strings.MenuItem_Settings, Command = new PublishCommand(_messageQueue.Publish<SettingsMessage>) },
        };

        // These items set OptionsCommand instead of Command. Because the selection fix-up indexes
        // only UpperItems, neither Help nor About is ever re-highlighted after a theme change.
        LowerItems = new List<OptionsMenuItem>
        {
            new() { Label = Resources.Strings.MenuItem_Help, OptionsCommand = new PublishCommand(_messageQueue.Publish<HelpMessage>) },
            new() { Label = Resources.Strings.MenuItem_About, OptionsCommand = new PublishCommand(_messageQueue.Publish<AboutMessage>) },
        };

        // Called with the default false, so on startup the Home tile shows its selected image. It
        // has to come after both lists are assigned, because it searches them by label.
        UpdateThumbnails();
        // Subscribed only after the lists and images exist, so the handler can never run against
        // lists that are not yet assigned.
        SystemEvents.UserPreferenceChanged += SystemEvents_UserPreferenceChanged;
    }

    /// <summary>
    /// Items are located by their localized Label, not by position. A renamed resource string means
    /// that item silently gets no thumbnails.
    /// </summary>
    public IList<MenuItem> UpperItems { get; private set; }

    /// <summary>
    /// Searched by Label just like UpperItems. Its entries receive themed images but are never the
    /// target of the selection restore.
    /// </summary>
    public IList<OptionsMenuItem> LowerItems { get; private set; }

    /// <summary>
    /// Raised by SystemEvents on a preference change. Only categories that ThemeHelper flags cause
    /// a refresh.
    /// </summary>
    private void SystemEvents_UserPreferenceChanged(object sender , UserPreferenceChangedEventArgs e)
    {
        // Preference categories that ThemeHelper does not flag return straight away, without
        // rebuilding any images.
        if (ThemeHelper.RequiresThemeChange(e.Category))
        {
            // Passes true so that the previously selected item is restored afterwards, instead of
            // leaving Home marked as selected.
            UpdateThumbnails(true);
        }
    }

    /// <summary>
    /// Chooses the icon set for the current theme and reapplies it to every known tile. With
    /// highContrastRefresh false, Home is shown as selected; with true, the selection is re-derived
    /// from the root view model.
    /// </summary>
    private void UpdateThumbnails(bool highContrastRefresh = false)
    {
        // Light is the default and is used when no other theme check matches.
        var homeThumbnailPath = HomeNormalLightIconUri;
        var homeThumbnailHoverPath = HomeHoverLightIconUri;
        var homeThumbnailSelectedPath = HomeSelectedLightIconUri;

        // Every item has three paths, for normal, hover and selected. All fifteen are overwritten
        // together by whichever theme branch below matches.
        var alertsThumbnailPath = AlertsNormalLightIconUri;
        var alertsThumbnailHoverPath = AlertsHoverLightIconUri;
        var alertsThumbnailSelectedPath = AlertsSelectedLightIconUri;

        var settingsThumbnailPath = SettingsNormalLightIconUri;
        var settingsThumbnailHoverPath = SettingsHoverLightIconUri;
        var settingsThumbnailSelectedPath = SettingsSelectedLightIconUri;

        var helpThumbnailPath = HelpNormalLightIconUri;
        var helpThumbnailHoverPath = HelpHoverLightIconUri;
        var helpThumbnailSelectedPath = HelpSelectedLightIconUri;

        var aboutThumbnailPath = AboutNormalLightIconUri;
        var aboutThumbnailHoverPath = AboutHoverLightIconUri;
        var aboutThumbnailSelectedPath = AboutSelectedLightIconUri;

        // The check order matters. High-contrast dark is tested before high-contrast light, and
        // both before plain dark, so the first match wins.
        if (ThemeHelper.UseHighContrastDarkTheme())
        {
            // Traced for Home under high-contrast dark: normal is Home_White, hover is Home_Cyan
            // and selected is Home_Black. On a refresh the tile's current image becomes
            // Home_White, until the fix-up at the end swaps in Home_Black if Home is the selected
            // tile.
            homeThumbnailPath = HomeNormalHighContrastDarkIconUri;
            homeThumbnailHoverPath = HomeHoverHighContrastDarkIconUri;
            homeThumbnailSelectedPath = HomeSelectedHighContrastDarkIconUri;

            alertsThumbnailPath = AlertsNormalHighContrastDarkIconUri;
            alertsThumbnailHoverPath = AlertsHoverHighContrastDarkIconUri;
            alertsThumbnailSelectedPath = AlertsSelectedHighContrastDarkIconUri;

            settingsThumbnailPath = SettingsNormalHighContrastDarkIconUri;
            settingsThumbnailHoverPath = SettingsHoverHighContrastDarkIconUri;
            settingsThumbnailSelectedPath = SettingsSelectedHighContrastDarkIconUri;

            helpThumbnailPath = HelpNormalHighContrastDarkIconUri;
            helpThumbnailHoverPath = HelpHoverHighContrastDarkIconUri;
            helpThumbnailSelectedPath = HelpSelectedHighContrastDarkIconUri;

            aboutThumbnailPath = AboutNormalHighContrastDarkIconUri;
            aboutThumbnailHoverPath = AboutHoverHighContrastDarkIconUri;
            aboutThumbnailSelectedPath = AboutSelectedHighContrastDarkIconUri;
        }
        else if (ThemeHelper.UseHighContrastLightTheme())
        {
            // Under high-contrast light, Home becomes Home_Grey for normal, Home_Blue for hover
            // and Home_White for selected. The same three-colour pattern applies to each other
            // item.
            homeThumbnailPath = HomeNormalHighContrastLightIconUri;
            homeThumbnailHoverPath = HomeHoverHighContrastLightIconUri;
            homeThumbnailSelectedPath = HomeSelectedHighContrastLightIconUri;

            alertsThumbnailPath = AlertsNormalHighContrastLightIconUri;
            alertsThumbnailHoverPath = AlertsHoverHighContrastLightIconUri;
            alertsThumbnailSelectedPath = AlertsSelectedHighContrastLightIconUri;

            settingsThumbnailPath = SettingsNormalHighContrastLightIconUri;
            settingsThumbnailHoverPath = SettingsHoverHighContrastLightIconUri;
            settingsThumbnailSelectedPath = SettingsSelectedHighContrastLightIconUri;

            helpThumbnailPath = HelpNormalHighContrastLightIconUri;
            helpThumbnailHoverPath = HelpHoverHighContrastLightIconUri;
            helpThumbnailSelectedPath = HelpSelectedHighContrastLightIconUri;

            aboutThumbnailPath = AboutNormalHighContrastLightIconUri;
            aboutThumbnailHoverPath = AboutHoverHighContrastLightIconUri;
            aboutThumbnailSelectedPath = AboutSelectedHighContrastLightIconUri;
        }
        else if (ThemeHelper.UseDarkTheme())
        {
            // Under plain dark, Home becomes Home_White for normal and Home_Cyan for both hover
            // and selected, matching the dark URI properties.
            homeThumbnailPath = HomeNormalDarkIconUri;
            homeThumbnailHoverPath = HomeHoverDarkIconUri;
            homeThumbnailSelectedPath = HomeSelectedDarkIconUri;

            alertsThumbnailPath = AlertsNormalDarkIconUri;
            alertsThumbnailHoverPath = AlertsHoverDarkIconUri;
            alertsThumbnailSelectedPath = AlertsSelectedDarkIconUri;

            settingsThumbnailPath = SettingsNormalDarkIconUri;
            settingsThumbnailHoverPath = SettingsHoverDarkIconUri;
            settingsThumbnailSelectedPath = SettingsSelectedDarkIconUri;

            helpThumbnailPath = HelpNormalDarkIconUri;
            helpThumbnailHoverPath = HelpHoverDarkIconUri;
            helpThumbnailSelectedPath = HelpSelectedDarkIconUri;

            aboutThumbnailPath = AboutNormalDarkIconUri;
            aboutThumbnailHoverPath = AboutHoverDarkIconUri;
            aboutThumbnailSelectedPath = AboutSelectedDarkIconUri;
        }

        // A missing tile is skipped. This lets the method run against a menu that lacks some
        // entries.
        var homeTile =
            UpperItems.FirstOrDefault(x => x.Label == Resources.Strings.MenuItem_Dashboard);

        // FirstOrDefault returns null when no item's Label equals the resource string. In that
        // case all four Home images are left untouched.
        if (homeTile != null)
        {
            // On first build Home starts in its selected image. On a refresh it is reset to normal
            // like the others, and the selected tile is fixed up at the end.
            homeTile.Thumbnail =
                new BitmapImage(new Uri(highContrastRefresh
                                            ? homeThumbnailPath
                                            : homeThumbnailSelectedPath));

            // Every assignment creates its own BitmapImage, so Thumbnail and NormalThumbnail are
            // separate objects even when their URI is the same. On the first build in the light
            // theme, for example, Thumbnail is Home_Blue while NormalThumbnail is Home_Grey.
            homeTile.NormalThumbnail = new BitmapImage(new Uri(homeThumbnailPath));
            homeTile.HoverThumbnail = new BitmapImage(new Uri(homeThumbnailHoverPath));
            homeTile.SelectedThumbnail = new BitmapImage(new Uri(homeThumbnailSelectedPath));
        }

        // The label comparison uses string equality, which is ordinal and case-sensitive. The
        // label has to match the resource value exactly.
        var alertsTile =
            UpperItems.FirstOrDefault(x => x.Label == Resources.Strings.MenuItem_SecurityAlerts);

        if (alertsTile != null)
        {
            // The current image starts from the normal state. Hover and selection then swap in the
            // stored variants.
            alertsTile.Thumbnail = new BitmapImage(new Uri(alertsThumbnailPath));
            // The normal image is assigned to both Thumbnail and NormalThumbnail, so Alerts never
            // starts out highlighted, whether on the first build or a refresh.
            alertsTile.NormalThumbnail = new BitmapImage(new Uri(alertsThumbnailPath));
            alertsTile.HoverThumbnail = new BitmapImage(new Uri(alertsThumbnailHoverPath));
            alertsTile.SelectedThumbnail = new BitmapImage(new Uri(alertsThumbnailSelectedPath));
        }

        var settingsTile =
            UpperItems.FirstOrDefault(x => x.Label == Resources.Strings.MenuItem_Settings);

        if (settingsTile != null)
        {
            // Settings follows the Alerts pattern: it starts in its normal image, and the selected
            // variant is stored for later use.
            settingsTile.Thumbnail = new BitmapImage(new Uri(settingsThumbnailPath));
            settingsTile.NormalThumbnail = new BitmapImage(new Uri(settingsThumbnailPath));
            settingsTile.HoverThumbnail = new BitmapImage(new Uri(settingsThumbnailHoverPath));
            settingsTile.SelectedThumbnail = new BitmapImage(new Uri(settingsThumbnailSelectedPath));
        }

        // Help and About are searched for in LowerItems, not UpperItems.
        var helpTile =
            LowerItems.FirstOrDefault(x => x.Label == Resources.Strings.MenuItem_Help);

        if (helpTile != null)
        {
            // Help is set up like the upper tiles, but it can become highlighted only through
            // whatever consumes SelectedThumbnail, never through the fix-up below.
            helpTile.Thumbnail = new BitmapImage(new Uri(helpThumbnailPath));
            helpTile.NormalThumbnail = new BitmapImage(new Uri(helpThumbnailPath));
            helpTile.HoverThumbnail = new BitmapImage(new Uri(helpThumbnailHoverPath));
            helpTile.SelectedThumbnail = new BitmapImage(new Uri(helpThumbnailSelectedPath));
        }

        var aboutTile =
            LowerItems.FirstOrDefault(x => x.Label == Resources.Strings.MenuItem_About);

        if (aboutTile != null)
        {
            // About mirrors Help. Because its images come from the Info_ files, its label and its
            // file prefix differ.
            aboutTile.Thumbnail = new BitmapImage(new Uri(aboutThumbnailPath));
            aboutTile.NormalThumbnail = new BitmapImage(new Uri(aboutThumbnailPath));
            aboutTile.HoverThumbnail = new BitmapImage(new Uri(aboutThumbnailHoverPath));
            aboutTile.SelectedThumbnail = new BitmapImage(new Uri(aboutThumbnailSelectedPath));
        }

        // This must run after every tile has been reset to its normal image, or it would be
        // overwritten. It looks only in UpperItems, so the index has to be in that list's range.
        if (highContrastRefresh)
        {
            // An index outside UpperItems, such as minus one, throws here.
            var selectedTile = UpperItems[_viewManager.GetViewModel<RootViewModel>().SelectedMenuItemIndex];
            // Reuses the SelectedThumbnail just built, so the highlight matches the new theme.
            selectedTile.Thumbnail = selectedTile.SelectedThumbnail;
        }
    }

    /// <summary>
    /// Wraps one captured Publish delegate as a WPF command. The primary-constructor parameter is
    /// the only state it holds.
    /// </summary>
    private sealed class PublishCommand(Action publish) : ICommand
    {
        /// <summary>
        /// Handlers added to this event are discarded. CanExecute is constant, so there is never a
        /// change to signal.
        /// </summary>
        public event EventHandler? CanExecuteChanged
        {
            add { }
            remove { }
        }

        /// <summary>
        /// Always true, so any control bound to this command stays enabled.
        /// </summary>
        public bool CanExecute(object? parameter) => true;

        /// <summary>
        /// The parameter is ignored. Each execution calls the captured Publish once, which posts
        /// one page message to the queue.
        /// </summary>
        public void Execute(object? parameter) => publish();
    }
}
