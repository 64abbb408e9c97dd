// Stand-in for I4Framework.Func (the shell library's services): what the app manager (001) uses
// besides the common ones: images from bytes, closing the shell's splash screen, loading a plug-in's
// control from its DLL, and the registry entry that marks an app as installed/running.
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using static I4Framework.Define;

namespace I4Framework
{
    public static partial class Func
    {
        /// <summary>The splash window the shell shows while it starts (set by the host; may be null).</summary>
        public static Window SplashScreen { get; set; }

        /// <summary>The image encoded in buffer (any format WPF decodes); null when it cannot be decoded.</summary>
        public static ImageSource ImageFromBuffer(byte[] buffer)
        {
            try
            {
                if (buffer == null || buffer.Length == 0)
                    return null;
                BitmapImage img = new BitmapImage();
                img.BeginInit();
                img.CacheOption = BitmapCacheOption.OnLoad;
                img.StreamSource = new MemoryStream(buffer);
                img.EndInit();
                img.Freeze();
                return img;
            }
            catch (Exception ex)
            {
                SystemLogger(LogStatus.ERROR, null, ex.Message);
                return null;
            }
        }

        public static void CloseSplashScreen()
        {
            Window splash = SplashScreen;
            SplashScreen = null;
            splash?.Dispatcher.BeginInvoke(new Action(splash.Close));
        }

        /// <summary>A new instance of the public type typeName from the assembly at dllPath; null
        /// when the file or type is missing or cannot be created.</summary>
        public static object LoadAssemblyClass(string dllPath, string typeName)
        {
            try
            {
                if (string.IsNullOrEmpty(dllPath) || !File.Exists(dllPath))
                    return null;
                Type type = Assembly.LoadFrom(dllPath).GetType(typeName, false);
                return type == null ? null : Activator.CreateInstance(type);
            }
            catch (Exception ex)
            {
                SystemLogger(LogStatus.ERROR, null, ex.Message);
                return null;
            }
        }

        /// <summary>Records under HKCU\Software\I4Framework\Apps the executable that an app uid runs
        /// ("temp" while it is being removed).</summary>
        public static void WriteRegistry(string uid, string value)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\I4Framework\Apps"))
                key.SetValue(uid ?? "", value ?? "");
        }
    }
}
