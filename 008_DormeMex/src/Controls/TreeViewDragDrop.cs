/*
 * Extends the tree control so that clicks on an already selected node reach the assigned view, the
 * actor holder decides which nodes are selectable, and range selection stays on one level.
 */
using System.Windows.Forms;

using Aga.Controls.Tree;

using DormeMex.views;
using DormeMex.views.tree;


namespace DormeMex.Controls
{
    public class TreeViewDragDrop : TreeViewAdv
    {
		private views.TreeView _view;
		private TreeViewActorHolder actors;

		public views.TreeView _TreeView
		{
			set { _view = value; }
		}

		public TreeViewActorHolder Actors
		{
			set { actors = value; }
		}

		protected override void OnMouseClick(MouseEventArgs e)
		{
			base.OnMouseClick(e);

			// Only clicks on a node that is selected after base handling reach the view, which
			// gets a null sender.
			TreeNodeAdvMouseEventArgs mouse_args = CreateMouseArgs(e);
			if (mouse_args.Node != null && mouse_args.Node.IsSelected)
			{
				_view.OnNodeMouseClick(null, mouse_args);
			}
		}

		public override bool IsSelectionAllowedForNode(TreeNodeAdv _node)
		{
			if (_node == null) return true;

			return actors.CanSelect(_node);
		}

		public override bool CanSelectFullRangeToNode(TreeNodeAdv _node)
		{
			if (_node == null) return true;

			// A range needs an anchor; for example, a level-2 anchor refuses a level-1 target.
			return SelectionStart != null && SelectionStart.Level == _node.Level;
		}
    }
}
