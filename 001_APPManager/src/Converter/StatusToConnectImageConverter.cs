/*
 * Maps an integer status to an image read from the application's Images folder. The value 1 gives
 * connect.png, and every other value gives disconnect.png.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;
using I4Framework;

namespace APPManager.Converter
{
    class StatusToConnectImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value must be a boxed int, or the cast throws.
            int data = (int)value;

            if (data == 1)
            {
                // The path is Prop.AppDictionariesRPath followed by Images/connect.png, read as
                // PNG through Func.GetImageFromFile.
                return 
                Func.GetImageFromFile(this,
                   Prop.AppDictionariesRPath + "Images/connect.png",
                      System.Drawing.Imaging.ImageFormat.Png,true);
            }
            else
            {
                return 
                   Func.GetImageFromFile(this,
                      Prop.AppDictionariesRPath + "Images/disconnect.png",
                         System.Drawing.Imaging.ImageFormat.Png, true);
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way binding only; converting back throws.
            throw new NotImplementedException();
        }
    }
}
