// Stand-in for I4Framework.Utilities.CursorHelper (the shell library's cursor helper): a cursor drawn
// from an element, used as the drag image of the quote list and the quote tiles. The element is
// rendered at the given dpi into a PNG that is wrapped in an in-memory .cur file with the hotspot.
using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace I4Framework.Utilities
{
    public static partial class CursorHelper
    {
        public static Cursor CreateCursor(UIElement element, int xHotSpot, int yHotSpot, double dpiX, double dpiY)
        {
            // An element outside any window (a drag image) is laid out here at its own size.
            if (element.RenderSize.Width <= 0 || element.RenderSize.Height <= 0)
            {
                element.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                element.Arrange(new Rect(element.DesiredSize));
                element.UpdateLayout();
            }
            Size size = element.RenderSize;
            int width = Math.Max(1, Math.Min(256, (int)Math.Ceiling(size.Width * dpiX / 96)));
            int height = Math.Max(1, Math.Min(256, (int)Math.Ceiling(size.Height * dpiY / 96)));

            // Drawn through a VisualBrush so an element placed in a window is drawn at 0,0.
            DrawingVisual visual = new DrawingVisual();
            using (DrawingContext dc = visual.RenderOpen())
                dc.DrawRectangle(new VisualBrush(element), null, new Rect(size));
            RenderTargetBitmap bitmap = new RenderTargetBitmap(width, height, dpiX, dpiY, PixelFormats.Pbgra32);
            bitmap.Render(visual);

            MemoryStream png = new MemoryStream();
            PngBitmapEncoder encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmap));
            encoder.Save(png);

            MemoryStream cur = new MemoryStream();
            BinaryWriter w = new BinaryWriter(cur);
            w.Write((short)0);                  // reserved
            w.Write((short)2);                  // type: cursor
            w.Write((short)1);                  // one image
            w.Write((byte)(width & 0xFF));      // 256 is written as 0
            w.Write((byte)(height & 0xFF));
            w.Write((byte)0);                   // no palette
            w.Write((byte)0);                   // reserved
            w.Write((short)xHotSpot);
            w.Write((short)yHotSpot);
            w.Write((int)png.Length);
            w.Write(22);                        // image data follows the 6 + 16 byte header
            w.Write(png.ToArray());
            w.Flush();
            cur.Position = 0;
            return new Cursor(cur);
        }
    }
}
