/*
 * ChartPoint holds a chart position by time or bar number plus a price, with value equality over
 * all three fields. DrawContext wraps a GDI+ Graphics built from a device-context handle, together
 * with the rectangles and environment for one draw. Callers must call Free to dispose that
 * Graphics.
 */
using System;
using System.Drawing;

namespace PowerLanguage {
    public struct ChartPoint {
        public ChartPoint(DateTime time, double price) : this() {
            Time = time;
            Price = price;
        }
        /// <summary>
        /// Time is set to DateTime.MinValue so that a bar-based point carries no real time.
        /// </summary>
        public ChartPoint(int barNumber, double price) : this() {
            Time = DateTime.MinValue;
            BarNumber = barNumber;
            Price = price;
        }
        /// <summary>
        /// Leaves BarNumber null. new ChartPoint(Double.MinValue) therefore equals Empty, because
        /// all three fields match.
        /// </summary>
        public ChartPoint(double price) : this() {
            Time = DateTime.MinValue;
            Price = price;
        }

        public DateTime Time { get; set; }
        public int? BarNumber { get; set; }
        public double Price { get; set; }

        static readonly ChartPoint s_empty = new ChartPoint
        {
            Time = DateTime.MinValue,
            BarNumber = null,
            Price = Double.MinValue
        };
        public static ChartPoint Empty { get { return s_empty; } }

        public bool Equals(ChartPoint other)
        {
            // Nullable Equals treats two null bar numbers as equal. Double.Equals treats NaN as
            // equal to NaN, which == does not.
            return other.Time.Equals(Time) && other.Price.Equals(Price) && other.BarNumber.Equals(BarNumber);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            // Only a boxed ChartPoint can compare equal.
            if (obj.GetType() != typeof (ChartPoint)) return false;
            return Equals((ChartPoint) obj);
        }

        public override int GetHashCode()
        {
            unchecked {
                // Mixes the three field hashes by multiply and xor. The unchecked block lets the
                // multiply wrap, and a null BarNumber hashes as 0.
                var result = Time.GetHashCode();
                result = (result*397) ^ Price.GetHashCode();
                result = (result*397) ^ BarNumber.GetHashCode();
                return result;
            }
        }

        public static bool operator ==(ChartPoint left, ChartPoint right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(ChartPoint left, ChartPoint right)
        {
            return !left.Equals(right);
        }

        public override string ToString()
        {
            return string.Format("Time: {0}, BarNumber: {1}, Price: {2}", Time, BarNumber, Price);
        }
    }
    public sealed  class DrawContext {
        public readonly Graphics graphics;

        public readonly RectangleF FullRect;
        public readonly RectangleF DrawRect;
        public RectangleF DirtyRect;
        public bool ReDraw;

        public readonly bool FinalDraw;

        public readonly IDrawDataEnviroment Environment;
        public readonly Color BackGround;

        /// <summary>
        /// The graphics argument is a device-context handle. Graphics.FromHdc draws onto it until
        /// Free disposes the Graphics.
        /// </summary>
        public DrawContext(IntPtr graphics, RectangleF fullRect, RectangleF drawRect, IDrawDataEnviroment evnironment, bool finalDraw, Color backGround)
        {
            this.graphics = Graphics.FromHdc(graphics);
            FullRect = fullRect;
            DrawRect = drawRect;
            Environment = evnironment;

            FinalDraw = finalDraw;
            BackGround = backGround;

            // DirtyRect starts as the whole draw area and ReDraw as false. Both stay writable, so
            // drawers can narrow the area or ask for a redraw.
            DirtyRect = drawRect;
            ReDraw = false;
        }

        public void Free()
        {
            graphics.Dispose();
        }
    }
}
