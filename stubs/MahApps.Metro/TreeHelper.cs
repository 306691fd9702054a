// Stand-in for MahApps.Metro.Controls.TreeHelper (MahApps.Metro is not served here): the two
// visual-tree walks the host calls, GetAncestors and FindChildren<T>.
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace MahApps.Metro.Controls;

public static class TreeHelper
{
    /// <summary>Parents of the element, nearest first, up to the root (visual parent, else logical parent).</summary>
    public static IEnumerable<DependencyObject> GetAncestors(this DependencyObject child)
    {
        DependencyObject? parent = GetParent(child);
        while (parent is not null)
        {
            yield return parent;
            parent = GetParent(parent);
        }
    }

    /// <summary>Descendants of type T, depth first (visual children, else logical children).</summary>
    public static IEnumerable<T> FindChildren<T>(this DependencyObject parent)
        where T : DependencyObject
    {
        foreach (DependencyObject child in GetChildren(parent))
        {
            if (child is T match)
            {
                yield return match;
            }

            foreach (T descendant in child.FindChildren<T>())
            {
                yield return descendant;
            }
        }
    }

    private static DependencyObject? GetParent(DependencyObject element)
        => (element is Visual or Visual3D ? VisualTreeHelper.GetParent(element) : null)
           ?? LogicalTreeHelper.GetParent(element);

    private static IEnumerable<DependencyObject> GetChildren(DependencyObject parent)
    {
        if (parent is Visual or Visual3D)
        {
            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                yield return VisualTreeHelper.GetChild(parent, i);
            }

            if (count > 0)
            {
                yield break;
            }
        }

        foreach (object child in LogicalTreeHelper.GetChildren(parent))
        {
            if (child is DependencyObject dependencyObject)
            {
                yield return dependencyObject;
            }
        }
    }
}
