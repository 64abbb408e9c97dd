using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace TQuote
{
    /// <summary>
    /// Text brush for the board's colour codes (Common.getColorType and the greek signs):
    /// 0 par, 1 up, 2 down, 3 upper limit, 4 lower limit. Declared in Styles.xaml as
    /// foreColorConverter; the brushes can be set there.
    /// </summary>
    public class ForeColorConverter : IValueConverter
    {
        public Brush Par { get; set; } = Brushes.Black;
        public Brush Up { get; set; } = Brushes.Red;
        public Brush Down { get; set; } = Brushes.Green;
        public Brush UpperLimit { get; set; } = Brushes.DarkRed;
        public Brush LowerLimit { get; set; } = Brushes.DarkGreen;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (value is int code ? code : 0)
            {
                case 1: return Up;
                case 2: return Down;
                case 3: return UpperLimit;
                case 4: return LowerLimit;
                default: return Par;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
