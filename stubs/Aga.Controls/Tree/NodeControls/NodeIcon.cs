// Stands in for Aga.Controls.Tree.NodeControls.NodeIcon (tree control library, not served): draws the image
// the model node gives under DataPropertyName.
using System.Drawing;

namespace Aga.Controls.Tree.NodeControls
{
	public class NodeIcon : BindableControl
	{
		private const int DefaultSize = 16;

		internal override Size MeasureSize(TreeNodeAdv node, Font font)
		{
			Image image = GetValue(node) as Image;
			return image == null ? new Size(DefaultSize, DefaultSize) : image.Size;
		}

		internal override void Draw(TreeNodeAdv node, DrawContext context)
		{
			Image image = GetValue(node) as Image;
			if (image == null)
				return;
			Rectangle r = context.Bounds;
			int y = r.Y + (r.Height - image.Height) / 2;
			context.Graphics.DrawImage(image, new Rectangle(r.X, y, image.Width, image.Height));
		}
	}
}
