using System.Windows;
using System.Windows.Media;

namespace IXVEVO.SecurityDashboard.Host.UI.Views.HostWindow
{
    /// <summary>
    /// Provides useful Extension methods for UI Elements and the WPF Visual Tree
    /// </summary>
    public static class VisualTreeExtensions
    {
        /// <summary>
        /// Finds visual parent of the specified DepedencyObject 
        /// </summary>
        /// <typeparam name="T">Expected Parent Type</typeparam>
        /// <param name="item">Item whose parent is to be retrieved</param>
        /// <returns>The visual parent of the specified dependency object or first ancestor of corresponding type</returns>
        public static T FindVisualParent<T>(this object item)
            where T : DependencyObject
        {
            // Anything that is not a DependencyObject, including null, ends the search with null.
            if (item is DependencyObject dependencyObject)
            {
                // GetParent returns null at the root, and the recursive call then returns null
                // through the check above.
                var parent = VisualTreeHelper.GetParent(dependencyObject);
                // If we have reached the root of the element in visual tree return null.
                if (parent is not T treeParent)
                {
                    // Not the requested type yet, so keep climbing one level at a time.
                    return parent.FindVisualParent<T>();
                }

                return treeParent;
            }

            return default(T);
        }
    }
}
