// Stands in for the cell views of the grid library SourceGrid (not served): how a cell paints its background,
// border, image and text.
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using DevAge.Drawing;
using DevAge.Drawing.VisualElements;
using ContentAlignment = DevAge.Drawing.ContentAlignment;

namespace SourceGrid.Cells.Views
{
	public interface IView
	{
		/// <summary>The font of the text; null means the grid's font.</summary>
		Font Font { get; }
		Color ForeColor { get; }
	}

	/// <summary>
	/// Paints a cell: the Background element if there is one, else BackColor; then the Border; then the image
	/// and the text, each placed by its own alignment in the same rectangle.
	/// </summary>
	public abstract class ViewBase : IView
	{
		const int PadX = 2, PadY = 1;

		public Color BackColor { get; set; }
		public VisualElement Background { get; set; }
		public RectangleBorder Border { get; set; }
		public Font Font { get; set; }
		public Color ForeColor { get; set; }
		public ContentAlignment ImageAlignment { get; set; }
		public ContentAlignment TextAlignment { get; set; }

		internal void Draw(Graphics g, Rectangle r, ICell cell, Font gridFont, bool hot)
		{
			if (Background != null)
				Background.Draw(g, r, hot);
			else if (!BackColor.IsEmpty)
				using (SolidBrush brush = new SolidBrush(BackColor))
					g.FillRectangle(brush, r);
			Border.Draw(g, r);
			if (cell == null)
				return;
			Rectangle content = Rectangle.Inflate(r, -PadX, -PadY);
			if (cell.Image != null)
			{
				GraphicsState state = g.Save();
				g.SetClip(content, CombineMode.Intersect);
				g.DrawImage(cell.Image, Alignment.Place(cell.Image.Size, content, ImageAlignment));
				g.Restore(state);
			}
			// Text wider than the cell starts at its left edge and ends in an ellipsis, whatever its alignment.
			Font font = Font ?? gridFont;
			ContentAlignment alignment = TextRenderer.MeasureText(cell.DisplayText, font).Width > content.Width ? ContentAlignment.MiddleLeft : TextAlignment;
			TextRenderer.DrawText(g, cell.DisplayText, font, content, ForeColor, Alignment.TextFlags(alignment));
		}

		/// <summary>The size that shows the larger of the image and the text.</summary>
		internal Size Measure(ICell cell, Font gridFont)
		{
			Size text = TextRenderer.MeasureText(cell.DisplayText.Length == 0 ? " " : cell.DisplayText, Font ?? gridFont);
			Size image = cell.Image == null ? Size.Empty : cell.Image.Size;
			return new Size(System.Math.Max(text.Width, image.Width) + 2 * PadX + 2, System.Math.Max(text.Height, image.Height) + 2 * PadY + 2);
		}
	}

	/// <summary>The plain cell view: window colours, a light grid line, text on the left.</summary>
	public class Cell : ViewBase
	{
		internal static readonly Cell Default = new Cell();

		public Cell()
		{
			BackColor = SystemColors.Window;
			ForeColor = SystemColors.WindowText;
			Border = new RectangleBorder(new BorderLine(SystemColors.ControlLight), new BorderLine(SystemColors.ControlLight));
			TextAlignment = ContentAlignment.MiddleLeft;
			ImageAlignment = ContentAlignment.MiddleLeft;
		}
	}

	/// <summary>The header view: a column-header background, centred text.</summary>
	public class ColumnHeader : Cell
	{
		internal static new readonly ColumnHeader Default = new ColumnHeader();

		public ColumnHeader()
		{
			Background = new DevAge.Drawing.VisualElements.ColumnHeader();
			Border = RectangleBorder.NoBorder;
			ForeColor = SystemColors.ControlText;
			TextAlignment = ContentAlignment.MiddleCenter;
			ImageAlignment = ContentAlignment.MiddleCenter;
		}
	}
}
