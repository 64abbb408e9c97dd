using System;
using System.Windows.Controls;
using System.Windows.Data;

namespace APPManager.Converter
{
    class TreeViewLineConverter : IValueConverter
    {
        /// <summary>
        /// Returns true if it's the last child of the parent item.
        /// </summary>
        /// <param name="value">TreeViewItem for which to determine isLast.</param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The item must already be a generated container inside an ItemsControl. The result is
            // true only when its index equals Count - 1, for example index 2 of 3 items.
            TreeViewItem item = (TreeViewItem)value;
            ItemsControl parent = ItemsControl.ItemsControlFromItemContainer(item);
            return parent.ItemContainerGenerator.IndexFromContainer(item) == parent.Items.Count - 1;
        }


        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
