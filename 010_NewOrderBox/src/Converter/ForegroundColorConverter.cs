/*
 * Maps an integer state code to a foreground brush for a data binding, using one of three palettes
 * chosen by the string converter parameter. View "1" gives codes 0 to 4 their own brushes, view
 * "3" uses buy and sell colours, and every other parameter uses highlight colours. Conversion
 * works in one direction only, and a resource that is not a SolidColorBrush comes back as null
 * through the as cast.
 */
using I4Framework;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
namespace NewOrderBox.Converter {
    class ForegroundColorConverter : IValueConverter {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            // The value must be a boxed int; null or another type throws when it is unboxed.
            int val = (int)value;
            string view = (string)parameter;
            if (view == "1") {
                if (val == 0)
                    return Func.GetResource("NewOrderBox_FG_Par", null) as System.Windows.Media.SolidColorBrush;
                else if (val == 1)
                    return Func.GetResource("NewOrderBox_FG_Up", null) as System.Windows.Media.SolidColorBrush;
                else if (val == 2)
                    return Func.GetResource("NewOrderBox_FG_Down", null) as System.Windows.Media.SolidColorBrush;
                else if (val == 3)
                    return Func.GetResource("NewOrderBox_FG_UpperLimit", null) as System.Windows.Media.SolidColorBrush;
                else if (val == 4)
                    return Func.GetResource("NewOrderBox_FG_LowerLimit", null) as System.Windows.Media.SolidColorBrush;
                else
                    return Func.GetResource("NewOrderBox_FG_Par", null) as System.Windows.Media.SolidColorBrush;
            }
            else if (view == "3") {
                // Unlike view "1", codes 3 and 4 have no brush of their own here, so they get the
                // same colour as code 0.
                if (val == 0)
                    return Func.GetResource("NewOrderBox_FG_Par", null) as System.Windows.Media.SolidColorBrush;
                else if (val == 1) {
                    Func.GetResource("NewOrderBox_FG_Buy", null);
                    return Func.GetResource("NewOrderBox_FG_Buy", null) as System.Windows.Media.SolidColorBrush;
                }
                else if (val == 2)
                    return Func.GetResource("NewOrderBox_FG_Sell", null) as System.Windows.Media.SolidColorBrush;
                else
                    return Func.GetResource("NewOrderBox_FG_Par", null) as System.Windows.Media.SolidColorBrush;
            }
            else {
                // In the highlight palette only codes 1 and 2 differ; 0, 3, 4 and any other code
                // get the plain highlight brush.
                if (val == 1)
                    return Func.GetResource("NewOrderBox_FG_Up_Highlight", null) as System.Windows.Media.SolidColorBrush;
                else if (val == 2)
                    return Func.GetResource("NewOrderBox_FG_Down_Highlight", null) as System.Windows.Media.SolidColorBrush;
                else
                    return Func.GetResource("NewOrderBox_FG_Highlight", null) as System.Windows.Media.SolidColorBrush;
            }
        }

        /// <summary>
        /// Converting back to the source is refused, so the binding must be one way.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            throw new NotSupportedException();
        }
    }
}
