/*
 * Declares a plot line whose Set overloads store a value with an optional Color or KnownColor and
 * width, and whose Values, Colors and Widths arrays expose those per-bar attributes.
 */
namespace PowerLanguage
{
    using System;
   using System.Drawing;

   /// <summary>
   /// Объект для построения.
   /// </summary>
   public interface IPlotObject : IPlotObjectBase<double>
   {
      void Set(double val, Color color, int width);
      void Set(double val, KnownColor color, int width);
      /// <summary>
      /// From here on, each overload takes barsAgo before the value, and each Color form has a
      /// matching KnownColor form.
      /// </summary>
      void Set(int barsAgo, double val);
      void Set(int barsAgo, double val, Color color);
      void Set(int barsAgo, double val, KnownColor color);
      void Set(int barsAgo, double val, Color color, int width);
      void Set(int barsAgo, double val, KnownColor color, int width);

      /// <summary>
      /// Значения линии.
      /// </summary>
      IPlotAttributesArray<double> Values { get; }
      /// <summary>
      /// Цвета линии.
      /// </summary>
      IPlotAttributesArray<Color> Colors { get; }
      /// <summary>
      /// Толщины линии.
      /// </summary>
      IPlotAttributesArray<Int32> Widths { get; }
   }
}
