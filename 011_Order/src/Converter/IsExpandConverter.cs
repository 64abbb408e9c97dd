// Order.Converter.IsExpandConverter: whether a position group starts expanded. The group headers'
// Expanded/Collapsed handlers record each group's state in dict under the group's name, so a group
// rebuilt by a refresh or regrouping opens as the user left it; unknown groups start expanded.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Windows.Data;

namespace Order.Converter
{
    public class IsExpandConverter : IValueConverter
    {
        public static ConcurrentDictionary<string, bool> dict = new ConcurrentDictionary<string, bool>();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value == null || !dict.TryGetValue(value.ToString(), out bool expanded) || expanded;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
