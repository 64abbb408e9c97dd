// Stands in for Aga.Controls.Tree.NodeControls.NodeTextBox (tree control library, not served): a text node
// control edited in place with a TextBox. _label holds the text being edited and is written to the node by
// DoApplyChanges.
using System.Windows.Forms;

namespace Aga.Controls.Tree.NodeControls
{
	public class NodeTextBox : BaseTextControl
	{
		/// <summary>The editor's current text while an edit is open (subclasses check it before applying).</summary>
		protected string _label;

		protected override Control CreateEditor(TreeNodeAdv node)
		{
			TextBox box = new TextBox();
			box.BorderStyle = BorderStyle.FixedSingle;
			box.Text = GetLabel(node);
			_label = box.Text;
			box.TextChanged += delegate { _label = box.Text; };
			return box;
		}

		protected override void DoApplyChanges(TreeNodeAdv node, Control editor)
		{
			SetValue(node, _label);
		}
	}
}
