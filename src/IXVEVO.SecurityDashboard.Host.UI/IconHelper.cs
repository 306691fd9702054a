/*
 * Loads stock icons out of the system imageres.dll as GDI+ bitmaps and turns them into frozen WPF
 * BitmapSource objects. LoadIconBitmap picks an index for the IconType and hands it to
 * GetIconBitmapFromFile, which extracts one icon of the requested size.
 * ConvertBitmapToBitmapSource then converts the result, and each native handle is released in a
 * finally block.
 */
namespace IXVEVO.SecurityDashboard.Host.UI;

using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

public class IconHelper
{
    [DllImport("Shell32.dll")]
    private static extern int ExtractIconEx(string libName , int iconIndex , IntPtr[] largeIcon , IntPtr[] smallIcon , uint nIcons);

    [DllImport("user32.dll")]
    private static extern bool DestroyIcon(IntPtr hIcon);

    [DllImport("gdi32.dll")]
    private static extern bool DeleteObject(IntPtr hObject);

    public enum IconSize
    {
        SmallIcon,
        LargeIcon
    }

    public enum IconType
    {
        UacShield,
        WarningShield,
        ExeFile
    }


    /// <param name="index">Can be negative, in which case it denotes an identifier.</param>
    private static Bitmap?GetIconBitmapFromFile(string filePath , int index , IconSize iconSize)
    {
        const uint iconCount = 1;

        var iconHandles = new IntPtr[iconCount];
        // Only the array for the requested size is passed and the other stays null, so
        // ExtractIconEx fills just the one slot of iconHandles.
        var largeIconPtrs = iconSize == IconSize.LargeIcon
            ? iconHandles
            : null;
        var smallIconPtrs = iconSize == IconSize.SmallIcon
            ? iconHandles
            : null;
        // ExtractIconEx returns the number of icons extracted, so zero or less yields null before
        // any handle exists to release.
        if (ExtractIconEx(filePath, index, largeIconPtrs, smallIconPtrs, iconCount) <= 0)
        {
            return null;
        }

        try
        {
            var icon = Icon.FromHandle(iconHandles[0]);
            return icon?.ToBitmap();
        }
        finally
        {
            // The extracted handle is destroyed after ToBitmap, even when the conversion throws.
            DestroyIcon(iconHandles[0]);
        }
    }


    public static BitmapSource?ConvertBitmapToBitmapSource(Bitmap?bitmap)
    {
        BitmapSource?bitmapSource = null;
        if (bitmap == null)
        {
            return null;
        }

        // GetHbitmap creates a GDI bitmap the caller owns, which is why DeleteObject runs in
        // finally.
        var hBitmap = bitmap.GetHbitmap();

        try
        {
            bitmapSource = Imaging.CreateBitmapSourceFromHBitmap(
                hBitmap,
                IntPtr.Zero,
                Int32Rect.Empty,
                BitmapSizeOptions.FromEmptyOptions());
            bitmapSource.Freeze();
        }
        finally
        {
            DeleteObject(hBitmap);
        }

        return bitmapSource;
    }
    public static Bitmap?LoadIconBitmap(IconType iconType , IconSize iconSize)
    {
        var systemDir = Environment.SystemDirectory;
        var filePath = Path.Combine(systemDir, "imageres.dll");
        int index;

        // An IconType outside these three cases returns null without opening the file.
        switch (iconType)
        {
            case IconType.UacShield:
                index = -78;
                break;
            case IconType.WarningShield:
                index = -107;
                break;
            case IconType.ExeFile:
                index = -15;
                break;
            default:
                return null;
        }

        return GetIconBitmapFromFile(filePath, index, iconSize);
    }
}
