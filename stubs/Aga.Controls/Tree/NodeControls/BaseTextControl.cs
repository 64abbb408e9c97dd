// Stands in for Aga.Controls.Tree.NodeControls.BaseTextControl (tree control library, not served): a node
// control drawing the bound value as text.
using System.Drawing;
using System.Windows.Forms;

namespace Aga.Controls.Tree.NodeControls
{
	public abstract class BaseTextControl : EditableControl
	{
		public string GetLabel(TreeNodeAdv node)
		{
			object value = GetValue(node);
			return value == null ? string.Empty : value.ToString();
		}

		internal override Size MeasureSize(TreeNodeAdv node, Font font)
		{
			Size s = TextRenderer.MeasureText(GetLabel(node), font, Size.Empty, TextFormatFlags.NoPrefix);
			return new Size(s.Width + 2, s.Height);
		}

		internal override void Draw(TreeNodeAdv node, DrawContext context)
		{
			Color color = context.Selected && context.TreeFocused ? SystemColors.HighlightText : SystemColors.ControlText;
			TextRenderer.DrawText(context.Graphics, GetLabel(node), context.Font, context.Bounds, color,
				TextFormatFlags.NoPrefix | TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.SingleLine);
		}
	}
}
