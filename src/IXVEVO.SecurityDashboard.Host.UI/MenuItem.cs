namespace IXVEVO.SecurityDashboard.Host.UI;

using System.Windows.Media;

using MahApps.Metro.Controls;

/// <summary>
/// Menu entry carrying one image per visual state. The host swaps the inherited Thumbnail between
/// these three as the selection or hover state changes.
/// </summary>
public class MenuItem : HamburgerMenuImageItem
{
    /// <summary>
    /// This thumbnail for menu item when it is not selected.
    /// </summary>
    public ImageSource? NormalThumbnail
    {
        get;
        set;
    }

    /// <summary>
    /// This thumbnail for menu item when hover over it.
    /// </summary>
    public ImageSource? HoverThumbnail
    {
        get;
        set;
    }

    /// <summary>
    /// This thumbnail for menu item when it is selected.
    /// </summary>
    public ImageSource? SelectedThumbnail
    {
        get;
        set;
    }
}
