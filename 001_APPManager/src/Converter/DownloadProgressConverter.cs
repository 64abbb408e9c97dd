/*
 * Turns a numeric percentage into a horizontal brush for a progress fill. The left part up to the
 * progress point gets a solid fixed color, and the rest is transparent.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;

namespace APPManager.Converter
{
    class DownloadProgressConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value must be a boxed double. Dividing by 100 maps it into the 0–1 offset range
            // that gradient stops use, so 40 becomes 0.4.
            double progress = (double)value / 100;

            // At exactly zero no brush is built and a transparent Color is returned.
            if (progress == 0)
                return Colors.Transparent;

            string BorderBrush = (string)parameter;

            LinearGradientBrush linBr = new LinearGradientBrush();

            // Two stops share the offset progress, so the color ends sharply there instead of
            // blending. With 0.4, the stops at 0 and 0.4 are colored and the stops at 0.4 and 1
            // are transparent, filling 40% of the width.
            if (progress >= 0)
            {
                // Points (0,0) to (1,0) run the gradient left to right across the element.
                linBr.StartPoint = new System.Windows.Point(0, 0);
                linBr.EndPoint = new System.Windows.Point(1, 0);
                linBr.GradientStops.Add(new GradientStop((Color)ColorConverter.ConvertFromString("#286BCC"), 0));
                linBr.GradientStops.Add(new GradientStop((Color)ColorConverter.ConvertFromString("#286BCC"), progress));
                linBr.GradientStops.Add(new GradientStop(Colors.Transparent, progress));
                linBr.GradientStops.Add(new GradientStop(Colors.Transparent, 1));
            }
            else
            {
                // Reached only for negative values, which give a fully transparent brush.
                linBr.StartPoint = new System.Windows.Point(0, 0);
                linBr.EndPoint = new System.Windows.Point(1, 0);
                linBr.GradientStops.Add(new GradientStop(Colors.Transparent, 0));
                linBr.GradientStops.Add(new GradientStop(Colors.Transparent, 1));
            }

            return linBr;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way binding only; converting back throws.
            throw new NotImplementedException();
        }
    }
}
