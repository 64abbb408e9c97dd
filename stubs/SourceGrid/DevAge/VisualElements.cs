// Stands in for the DevAge visual elements of the grid library (not served): the backgrounds 008 gives its cell
// views (a solid colour, a linear gradient, a column-header look).
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace DevAge.Drawing.VisualElements
{
	/// <summary>Something that paints the background of a cell.</summary>
	public abstract class VisualElement
	{
		internal abstract void Draw(Graphics g, Rectangle r, bool hot);
	}

	public class BackgroundSolid : VisualElement
	{
		readonly Color color;

		public BackgroundSolid(Color color)
		{
			this.color = color;
		}

		internal override void Draw(Graphics g, Rectangle r, bool hot)
		{
			using (SolidBrush brush = new SolidBrush(color))
				g.FillRectangle(brush, r);
		}
	}

	public class BackgroundLinearGradient : VisualElement
	{
		readonly Color first;
		readonly Color second;
		readonly float angle;

		public BackgroundLinearGradient(Color first, Color second, float angle)
		{
			this.first = first;
			this.second = second;
			this.angle = angle;
		}

		internal override void Draw(Graphics g, Rectangle r, bool hot)
		{
			using (LinearGradientBrush brush = new LinearGradientBrush(r, first, second, angle))
				g.FillRectangle(brush, r);
		}
	}

	/// <summary>A column-header background: a solid or top-lit fill of BackColor, lighter while hot, with its own border.</summary>
	public class ColumnHeader : VisualElement
	{
		public ColumnHeader()
		{
			BackColor = SystemColors.Control;
			BackgroundColorStyle = BackgroundColorStyle.Linear;
			Border = new RectangleBorder(new BorderLine(SystemColors.ControlDark), new BorderLine(SystemColors.ControlDark));
			Style = ControlDrawStyle.Normal;
		}

		public Color BackColor { get; set; }
		public BackgroundColorStyle BackgroundColorStyle { get; set; }
		public RectangleBorder Border { get; set; }
		public ControlDrawStyle Style { get; set; }

		internal override void Draw(Graphics g, Rectangle r, bool hot)
		{
			bool lit = hot || Style == ControlDrawStyle.Hot;
			Color color = lit ? ControlPaint.LightLight(BackColor) : BackColor;
			if (BackgroundColorStyle == BackgroundColorStyle.Linear)
				using (LinearGradientBrush brush = new LinearGradientBrush(r, lit ? Color.White : ControlPaint.LightLight(color), color, 90f))
					g.FillRectangle(brush, r);
			else
				using (SolidBrush brush = new SolidBrush(color))
					g.FillRectangle(brush, r);
			Border.Draw(g, r);
		}
	}
}
