// Order.Converter.GroupPLConverter: the day P&L total in a position group's header. It takes the
// group's Items (rows, or sub-groups when grouped on more levels) and sums DayPL over every row
// below that has one (DayPL long.MinValue means no price yet), as "N" text; "" when no row has one.
using System;
using System.Collections;
using System.Globalization;
using System.Windows.Data;

namespace Order.Converter
{
    public class GroupPLConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            decimal total = 0;
            return Sum(value as IEnumerable, ref total) ? total.ToString("N") : "";
        }

        private static bool Sum(IEnumerable items, ref decimal total)
        {
            bool any = false;
            if (items == null)
                return false;
            foreach (object item in items)
            {
                if (item is CollectionViewGroup group)
                {
                    any |= Sum(group.Items, ref total);
                }
                else if (item is PositionData pdata && pdata.DayPL != long.MinValue)
                {
                    total += pdata.DayPL;
                    any = true;
                }
            }
            return any;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
