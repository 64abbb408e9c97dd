// Stands in for Aga.Controls.Tree.NodeControls.EditableControl (tree control library, not served): a node
// control whose value can be edited in place over the tree's current node.
using System.ComponentModel;
using System.Windows.Forms;

namespace Aga.Controls.Tree.NodeControls
{
	public abstract class EditableControl : BindableControl
	{
		/// <summary>Raised before the editor appears; setting Cancel keeps it hidden.</summary>
		public event CancelEventHandler EditorShowing;

		/// <summary>Opens the editor over the tree's current node; nothing happens without one.</summary>
		public void BeginEdit()
		{
			TreeViewAdv tree = Parent;
			if (tree == null || tree.CurrentNode == null)
				return;
			TreeNodeAdv node = tree.CurrentNode;
			CancelEventArgs args = new CancelEventArgs();
			if (EditorShowing != null)
				EditorShowing(this, args);
			if (args.Cancel)
				return;
			tree.ShowEditor(this, node, CreateEditor(node));
		}

		protected abstract Control CreateEditor(TreeNodeAdv node);

		/// <summary>Writes the edited value back to the node.</summary>
		protected abstract void DoApplyChanges(TreeNodeAdv node, Control editor);

		internal void ApplyChanges(TreeNodeAdv node, Control editor)
		{
			DoApplyChanges(node, editor);
		}
	}
}
