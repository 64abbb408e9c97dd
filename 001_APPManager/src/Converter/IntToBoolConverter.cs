/*
 * Maps an integer count to a boolean: zero gives false, and every other value, negatives included,
 * gives true.
 */
using System;
using System.Windows.Data;

namespace APPManager.Converter
{
    class IntToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value must be a boxed int, or the cast throws.
            int count = (int)value;

            if (count == 0)
                return false;
            else
                return true;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
