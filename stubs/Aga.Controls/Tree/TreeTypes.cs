// Stands in for the small types of Aga.Controls.Tree (tree control library, not served) that 008_DormeMex
// uses: selection mode, drop position, event arguments, tooltip provider and the column a node control
// may belong to.
using System;
using System.Windows.Forms;
using Aga.Controls.Tree.NodeControls;

namespace Aga.Controls.Tree
{
	public enum TreeSelectionMode
	{
		Single,
		Multi
	}

	/// <summary>Where a dragged item would land relative to the node under the cursor.</summary>
	public enum NodePosition
	{
		Inside,
		Before,
		After
	}

	public struct DropPosition
	{
		public TreeNodeAdv Node { get; set; }
		public NodePosition Position { get; set; }
	}

	public class TreeViewAdvEventArgs : EventArgs
	{
		public TreeViewAdvEventArgs(TreeNodeAdv node)
		{
			Node = node;
		}

		public TreeNodeAdv Node { get; private set; }
	}

	public class TreeNodeAdvMouseEventArgs : MouseEventArgs
	{
		public TreeNodeAdvMouseEventArgs(MouseEventArgs args, TreeNodeAdv node)
			: base(args.Button, args.Clicks, args.X, args.Y, args.Delta)
		{
			Node = node;
		}

		/// <summary>The node under the mouse, null over empty space.</summary>
		public TreeNodeAdv Node { get; private set; }
	}

	/// <summary>Gives the tooltip text for a node; the tree shows it while the mouse rests on the node.</summary>
	public interface IToolTipProvider
	{
		string GetToolTip(TreeNodeAdv node, NodeControl nodeControl);
	}

	/// <summary>A column of a multi-column tree. This stand-in draws one column; node controls with no
	/// ParentColumn (as 008 sets them) are drawn in it.</summary>
	public class TreeColumn
	{
	}
}
