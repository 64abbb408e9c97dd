// An Image that plays an animated GIF (the loading indicators in the tiles and dialogs). Written for
// the build: GifSource takes a file path or a pack URI; the frames are shown in turn with their own
// delays.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace APPManager
{
    /// <summary>
    /// Plays an animated GIF by swapping frames into the inherited Source on a DispatcherTimer. The
    /// timer runs only while the control is visible and there is more than one frame. Each frame
    /// stays on screen for its own GIF delay.
    /// </summary>
    public class GifImage : Image
    {
        /// <summary>
        /// Every change of GifSource, from XAML or from code, runs Load with the new string, so the
        /// animation restarts at frame 0. The default empty string leaves the image blank.
        /// </summary>
        public static readonly DependencyProperty GifSourceProperty = DependencyProperty.Register(
            "GifSource", typeof(string), typeof(GifImage), new PropertyMetadata("", (d, e) => ((GifImage)d).Load((string)e.NewValue)));

        /// <summary>
        /// A DispatcherTimer ticks on the UI thread, so NextFrame can set Source directly without
        /// marshalling.
        /// </summary>
        readonly DispatcherTimer timer = new DispatcherTimer();
        /// <summary>
        /// frames and delays are parallel arrays: delays[i] is how long frames[i] stays before the
        /// next tick.
        /// </summary>
        BitmapFrame[] frames = new BitmapFrame[0];
        TimeSpan[] delays = new TimeSpan[0];
        int frame;

        public GifImage()
        {
            timer.Tick += (s, e) => NextFrame();
            // Hiding the control stops the timer. Showing it again restarts the timer from the
            // current frame with the interval last set, and only when there is something to
            // animate.
            IsVisibleChanged += (s, e) => { if (IsVisible && frames.Length > 1) timer.Start(); else timer.Stop(); };
        }

        public string GifSource
        {
            get { return (string)GetValue(GifSourceProperty); }
            set { SetValue(GifSourceProperty, value); }
        }

        void Load(string source)
        {
            // The old animation is cleared before decoding, so a failed or empty source leaves a
            // blank image rather than the previous GIF.
            timer.Stop();
            frames = new BitmapFrame[0];
            Source = null;
            if (string.IsNullOrEmpty(source))
                return;
            try
            {
                // A source starting with "/" is treated as an application resource, e.g.
                // "/Images/wait.gif" becomes the pack URI with that path appended. Any other
                // string is parsed as an absolute or relative URI.
                Uri uri = source.StartsWith("/") ? new Uri("pack://application:,,," + source) : new Uri(source, UriKind.RelativeOrAbsolute);
                GifBitmapDecoder decoder = new GifBitmapDecoder(uri, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
                frames = new BitmapFrame[decoder.Frames.Count];
                delays = new TimeSpan[decoder.Frames.Count];
                for (int i = 0; i < frames.Length; i++)
                {
                    frames[i] = decoder.Frames[i];
                    // GIF delays are in hundredths of a second. 10 is the fallback when a frame
                    // carries no delay, which gives 100 ms.
                    ushort delay = 10;
                    try
                    {
                        BitmapMetadata meta = frames[i].Metadata as BitmapMetadata;
                        // Delays under 2 hundredths, including 0, are raised to 2. So 0 becomes 20
                        // ms, while a stored 7 stays 7.
                        if (meta != null && meta.ContainsQuery("/grctlext/Delay"))
                            delay = Math.Max((ushort)2, (ushort)meta.GetQuery("/grctlext/Delay"));
                    }
                    catch (Exception) { }
                    delays[i] = TimeSpan.FromMilliseconds(delay * 10);
                }
                frame = 0;
                if (frames.Length > 0)
                    Source = frames[0];
                if (frames.Length > 1 && IsVisible)
                {
                    timer.Interval = delays[0];
                    timer.Start();
                }
            }
            catch (Exception)
            {
                frames = new BitmapFrame[0];
            }
        }

        void NextFrame()
        {
            if (frames.Length == 0)
                return;
            // Wraps around: with 3 frames the sequence is 0, 1, 2, 0, and so on.
            frame = (frame + 1) % frames.Length;
            Source = frames[frame];
            // The next tick waits for the delay of the frame just shown.
            timer.Interval = delays[frame];
        }
    }
}
