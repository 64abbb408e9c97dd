/*
 * Canvas that reports the size of its content for layout: each FrameworkElement child is measured,
 * the largest bottom and right edges become the desired size, and every measure pass sends the
 * OptionTrader_ChangePLChartOffset2 message. Any exception is logged and yields a zero size.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using I4Framework;
using static I4Framework.Define;

namespace TQuote
{
    public class ZoomableCanvasControl : Canvas
    {
        /// <summary>
        /// Points the default style key at this type, so a style defined for it is looked up
        /// instead of Canvas's.
        /// </summary>
        static ZoomableCanvasControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ZoomableCanvasControl),
            new FrameworkPropertyMetadata(typeof(ZoomableCanvasControl)));
        }

        /// <summary>
        /// Unlike a plain Canvas, which asks for no space, this returns the children's extent so a
        /// surrounding scroll viewer can scroll to them.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            try
            {
                double bottom = 0;
                double right = 0;

                foreach (var item in this.Children)
                {
                    var fe = item as FrameworkElement;

                    if (fe != null)
                    {
                        fe.Measure(constraint);

                        // Top 10 plus height 40 gives 50. A child without Canvas.Top or Left set
                        // counts as placed at 0.
                        bottom = Math.Max(bottom, (double.IsNaN(GetTop(fe)) ? 0 : GetTop(fe)) + fe.DesiredSize.Height);
                        right = Math.Max(right, (double.IsNaN(GetLeft(fe)) ? 0 : GetLeft(fe)) + fe.DesiredSize.Width);
                    }
                }
                // Sent on each successful measure, after the extents are known and before the size
                // is returned.
                Func.SendMessage(this, MessageType.Default, "", "OptionTrader_ChangePLChartOffset2");
                return new Size(right, bottom);
            }
            catch (Exception ex)
            {
                Func.SystemLogger(
                LogStatus.Fail,
                this,
                ex.Message + Environment.NewLine + ex.StackTrace);
                // A default Size is 0 by 0, so after a failure the canvas asks for no space.
                return new Size();
            }
        }
    }
}
