// Order.GifImage: the animated loading indicator the position panels show over the grid while the
// positions reload. Setting GifSource to a GIF's URI (e.g. "pack://siteoforigin:,,,/.../loading.gif") decodes
// its frames and cycles them (a file that cannot be read leaves it empty); setting it to "" stops
// and clears the image.
using System;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using I4Framework;
using static I4Framework.Define;

namespace Order
{
    public class GifImage : Image
    {
        private GifBitmapDecoder decoder;
        private int frame;
        private readonly DispatcherTimer timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(100) };
        private string gifSource = "";

        public GifImage()
        {
            timer.Tick += (s, e) =>
            {
                frame = (frame + 1) % decoder.Frames.Count;
                Source = decoder.Frames[frame];
            };
        }

        public string GifSource
        {
            get { return gifSource; }
            set
            {
                gifSource = value ?? "";
                timer.Stop();
                decoder = null;
                Source = null;
                if (gifSource == "")
                    return;

                try
                {
                    decoder = new GifBitmapDecoder(new Uri(gifSource, UriKind.RelativeOrAbsolute),
                        BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
                }
                catch (Exception ex)
                {
                    // A missing or unreadable file leaves the indicator empty.
                    decoder = null;
                    Func.SystemLogger(LogStatus.Error, this, ex.Message);
                    return;
                }
                frame = 0;
                Source = decoder.Frames[0];
                if (decoder.Frames.Count > 1)
                    timer.Start();
            }
        }
    }
}
