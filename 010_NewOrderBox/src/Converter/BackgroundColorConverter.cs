/*
 * Maps an integer state code to a background brush for a data binding. The string converter
 * parameter chooses between a normal palette and a highlight palette. Brushes are looked up by key
 * through Func.GetResource, and conversion works in one direction only.
 */
using I4Framework;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
namespace NewOrderBox.Converter {
    class BackgroundColorConverter : IValueConverter {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            // Unboxing needs a boxed int, so a null value or any other boxed type throws here.
            int val = (int)value;
            string view = (string)parameter;
            // Views "1" and "3" get separate brushes for codes 0 to 4; an unknown code such as 7
            // falls back to the same brush as 0.
            if (view == "1" || view == "3")
            {
                if(val == 0)
                    return Func.GetResource("NewOrderBox_BG_Par", null) as System.Windows.Media.SolidColorBrush;
                else if(val == 1)
                    return Func.GetResource("NewOrderBox_BG_Up", null) as System.Windows.Media.SolidColorBrush;
                else if(val == 2)
                    return Func.GetResource("NewOrderBox_BG_Down", null) as System.Windows.Media.SolidColorBrush;
                else if(val == 3)
                    return Func.GetResource("NewOrderBox_BG_UpperLimit", null) as System.Windows.Media.SolidColorBrush;
                else if(val == 4)
                    return Func.GetResource("NewOrderBox_BG_LowerLimit", null) as System.Windows.Media.SolidColorBrush;
                else
                    return Func.GetResource("NewOrderBox_BG_Par", null) as System.Windows.Media.SolidColorBrush;
            }
            else
            {
                // Any other parameter, null included, uses the highlight palette, which gives
                // codes 3 and 4 their own brushes and every other code one shared brush.
                if(val == 3)
                    return Func.GetResource("NewOrderBox_BG_UpperLimit_Highlight", null) as System.Windows.Media.SolidColorBrush;
                else if(val == 4)
                    return Func.GetResource("NewOrderBox_BG_LowerLimit_Highlight", null) as System.Windows.Media.SolidColorBrush;
                else
                    return Func.GetResource("NewOrderBox_BG_Highlight", null) as System.Windows.Media.SolidColorBrush;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            throw new NotSupportedException();
        }
    }
}
