using System;
using System.Globalization;
using System.Windows;
using I4Framework;
using static I4Framework.Define;

namespace CommonControl
{
    /// <summary>
    /// Keeps the host main window where the user left it, for the components (the quote list and
    /// the T-quote board) that create it: the position and/or the size are restored from the
    /// component's permanent data and saved again whenever they change. Keys as the app manager
    /// uses them: WindowPositionX/Y, WindowWidth/WindowHeight.
    /// </summary>
    public class MainControl
    {
        private readonly bool keepPosition;
        private readonly bool keepSize;

        public MainControl(bool keepPosition, bool keepSize)
        {
            this.keepPosition = keepPosition;
            this.keepSize = keepSize;
            try
            {
                Window window = Application.Current?.MainWindow;
                if (window == null)
                    return;
                Restore(window);
                if (keepPosition)
                    window.LocationChanged += (s, e) => Save(window);
                if (keepSize)
                    window.SizeChanged += (s, e) => Save(window);
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.Error, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        private void Restore(Window window)
        {
            double x, y, width, height;
            if (keepPosition && Read("WindowPositionX", out x) && Read("WindowPositionY", out y))
            {
                // Only a position that is still on the screen is taken back.
                if (x >= SystemParameters.VirtualScreenLeft && x < SystemParameters.VirtualScreenLeft + SystemParameters.VirtualScreenWidth
                    && y >= SystemParameters.VirtualScreenTop && y < SystemParameters.VirtualScreenTop + SystemParameters.VirtualScreenHeight)
                {
                    window.Left = x;
                    window.Top = y;
                }
            }
            if (keepSize && Read("WindowWidth", out width) && Read("WindowHeight", out height) && width > 0 && height > 0)
            {
                window.Width = width;
                window.Height = height;
            }
        }

        private void Save(Window window)
        {
            if (window.WindowState != WindowState.Normal)
                return;
            if (keepPosition)
            {
                Func.SetAppPermanentData("WindowPositionX", window.Left.ToString(CultureInfo.InvariantCulture));
                Func.SetAppPermanentData("WindowPositionY", window.Top.ToString(CultureInfo.InvariantCulture));
            }
            if (keepSize)
            {
                Func.SetAppPermanentData("WindowWidth", window.ActualWidth.ToString(CultureInfo.InvariantCulture));
                Func.SetAppPermanentData("WindowHeight", window.ActualHeight.ToString(CultureInfo.InvariantCulture));
            }
        }

        private static bool Read(string key, out double value)
        {
            return double.TryParse(Func.GetAppPermanentData(key, ""), NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        }
    }
}
