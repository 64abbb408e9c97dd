// Stands in for the DevAge drawing helpers of the grid library (not served): cell border lines and the enums
// 008's views set.
using System.Drawing;
using System.Windows.Forms;

namespace DevAge.Drawing
{
	/// <summary>One line of a cell border, one pixel wide. An empty colour draws nothing.</summary>
	public struct BorderLine
	{
		internal readonly Color Color;

		public BorderLine(Color color)
		{
			Color = color;
		}
	}

	/// <summary>
	/// The border of a cell: a horizontal line along its bottom edge and a vertical line along its right edge,
	/// so neighbouring cells together draw one grid line between them.
	/// </summary>
	public struct RectangleBorder
	{
		public static readonly RectangleBorder NoBorder = new RectangleBorder(new BorderLine(Color.Empty), new BorderLine(Color.Empty));

		internal readonly BorderLine Bottom;
		internal readonly BorderLine Right;

		public RectangleBorder(BorderLine bottom, BorderLine right)
		{
			Bottom = bottom;
			Right = right;
		}

		internal void Draw(Graphics g, Rectangle r)
		{
			if (!Bottom.Color.IsEmpty)
				using (Pen pen = new Pen(Bottom.Color))
					g.DrawLine(pen, r.Left, r.Bottom - 1, r.Right - 1, r.Bottom - 1);
			if (!Right.Color.IsEmpty)
				using (Pen pen = new Pen(Right.Color))
					g.DrawLine(pen, r.Right - 1, r.Top, r.Right - 1, r.Bottom - 1);
		}
	}

	/// <summary>How a background fills its rectangle: one colour, or a vertical gradient ending in it.</summary>
	public enum BackgroundColorStyle
	{
		Solid,
		Linear,
	}

	/// <summary>Where text or an image sits in a cell.</summary>
	public enum ContentAlignment
	{
		MiddleLeft,
		MiddleCenter,
	}

	/// <summary>The look of a header: at rest, or lit while the mouse is over it.</summary>
	public enum ControlDrawStyle
	{
		Normal,
		Hot,
	}

	/// <summary>The frame drawn around the grid control.</summary>
	public enum BorderStyle
	{
		None,
		FixedSingle,
	}

	internal static class Alignment
	{
		internal static Rectangle Place(Size size, Rectangle area, ContentAlignment alignment)
		{
			int x = alignment == ContentAlignment.MiddleCenter ? area.Left + (area.Width - size.Width) / 2 : area.Left;
			return new Rectangle(x, area.Top + (area.Height - size.Height) / 2, size.Width, size.Height);
		}

		internal static TextFormatFlags TextFlags(ContentAlignment alignment)
		{
			TextFormatFlags flags = TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix;
			return flags | (alignment == ContentAlignment.MiddleCenter ? TextFormatFlags.HorizontalCenter : TextFormatFlags.Left);
		}
	}
}
