// Stands in for Aga.Controls.Tree.NodeControls.NodeControl (tree control library, not served): one piece
// drawn in each row of the tree (an icon, a text), placed left to right after its LeftMargin.
using System.Drawing;

namespace Aga.Controls.Tree.NodeControls
{
	public abstract class NodeControl
	{
		private int leftMargin;

		public int LeftMargin
		{
			get { return leftMargin; }
			set
			{
				leftMargin = value;
				if (Parent != null)
					Parent.FullUpdate();
			}
		}

		public TreeColumn ParentColumn { get; set; }

		/// <summary>The tree whose NodeControls hold this control.</summary>
		internal TreeViewAdv Parent { get; set; }

		internal abstract Size MeasureSize(TreeNodeAdv node, Font font);

		internal abstract void Draw(TreeNodeAdv node, DrawContext context);
	}

	internal sealed class DrawContext
	{
		public Graphics Graphics;
		public Rectangle Bounds;
		public Font Font;
		public bool Selected;
		public bool TreeFocused;
	}
}
