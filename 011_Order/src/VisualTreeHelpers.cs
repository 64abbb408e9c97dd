// Order.VisualTreeHelpers: visual-tree helper of the group style selectors.
using System.Windows;
using System.Windows.Media;

namespace Order
{
    public static class VisualTreeHelpers
    {
        /// <summary>The element's parent: its visual parent, else its logical parent; null at the
        /// root or for null.</summary>
        public static DependencyObject GetParentObject(DependencyObject child)
        {
            if (child == null)
                return null;
            DependencyObject parent = child is Visual || child is System.Windows.Media.Media3D.Visual3D
                ? VisualTreeHelper.GetParent(child)
                : null;
            return parent ?? LogicalTreeHelper.GetParent(child);
        }
    }
}
