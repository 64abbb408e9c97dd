// Stand-in for I4Framework.Func (the shell library): image loading from a file path, as 015 uses it.
using System;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Media;
using static I4Framework.Define;

namespace I4Framework
{
    public static partial class Func
    {
        /// <summary>The image file at path (relative paths from the program folder); null when it
        /// cannot be read. The format names the file's encoding; WPF's decoder detects it itself.</summary>
        public static ImageSource GetImageFromFile(object owner, string path, ImageFormat format, bool freeze)
        {
            try
            {
                string full = Path.IsPathRooted(path) ? path : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path);
                if (!File.Exists(full))
                    return null;
                return LoadBitmap(new Uri(full, UriKind.Absolute), freeze);
            }
            catch (Exception ex)
            {
                SystemLogger(LogStatus.ERROR, owner, ex.Message);
                return null;
            }
        }
    }
}
