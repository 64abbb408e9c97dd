// Stand-in for I4Framework.Utilities.TreeHelper (the shell library's visual-tree helpers).
using System.Windows;
using System.Windows.Media;

namespace I4Framework.Utilities
{
    public static partial class TreeHelper
    {
        /// <summary>The nearest T at or above the element hit at point (in reference's coordinates); null if none.</summary>
        public static T TryFindFromPoint<T>(UIElement reference, Point point) where T : DependencyObject
        {
            DependencyObject element = reference?.InputHitTest(point) as DependencyObject;
            while (element != null && !(element is T))
                element = element is Visual || element is System.Windows.Media.Media3D.Visual3D
                    ? VisualTreeHelper.GetParent(element)
                    : LogicalTreeHelper.GetParent(element);
            return element as T;
        }
    }
}
