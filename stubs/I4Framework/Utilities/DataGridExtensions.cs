// Stand-in for the shell library's DataGrid helper (I4Framework.Utilities): centre a row in view.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace I4Framework.Utilities
{
    public static partial class DataGridExtensions
    {
        /// <summary>Scrolls so the item's row sits in the middle of the grid's viewport. Returns false
        /// while the row or the scroll viewer is not generated yet (it asks the grid to bring the
        /// item into view first), so callers can try again later.</summary>
        public static bool ScrollToCenterOfView(this DataGrid grid, object item)
        {
            if (grid == null || item == null)
                return false;
            DataGridRow row = grid.ItemContainerGenerator.ContainerFromItem(item) as DataGridRow;
            ScrollViewer viewer = FindDescendant<ScrollViewer>(grid);
            if (row == null || viewer == null)
            {
                if (grid.Items.Contains(item))
                    grid.ScrollIntoView(item);
                return false;
            }
            if (viewer.CanContentScroll)
            {
                // Item-based scrolling: offsets count rows.
                int index = grid.Items.IndexOf(item);
                viewer.ScrollToVerticalOffset(Math.Max(0, index - viewer.ViewportHeight / 2));
            }
            else
            {
                Point top = row.TranslatePoint(new Point(0, 0), viewer);
                viewer.ScrollToVerticalOffset(viewer.VerticalOffset + top.Y - (viewer.ViewportHeight - row.ActualHeight) / 2);
            }
            return true;
        }

        static T FindDescendant<T>(DependencyObject parent) where T : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                T found = child as T ?? FindDescendant<T>(child);
                if (found != null)
                    return found;
            }
            return null;
        }
    }
}
