// Stands in for Aga.Controls.Tree.TreeModel (tree control library, not served): holds the top-level nodes
// under a hidden root and tells the views showing it about every insert, removal, clear and text change.
using System;
using System.Collections.ObjectModel;

namespace Aga.Controls.Tree
{
	public class TreeModel
	{
		private readonly Node root;

		public TreeModel()
		{
			root = new Node();
			root.model = this;
		}

		internal Node Root
		{
			get { return root; }
		}

		public Collection<Node> Nodes
		{
			get { return root.Nodes; }
		}

		/// <summary>
		/// These events are internal here and name the parent Node directly; the library's
		/// TreeModel raises public ITreeModel events whose arguments carry a TreePath.
		/// </summary>
		internal event EventHandler<TreeModelEventArgs> NodeInserted;
		internal event EventHandler<TreeModelEventArgs> NodeRemoved;
		internal event EventHandler<TreeModelEventArgs> NodeChanged;
		internal event EventHandler<TreeModelEventArgs> StructureChanged;

		internal void RaiseNodeInserted(Node parent, int index, Node node)
		{
			if (NodeInserted != null)
				NodeInserted(this, new TreeModelEventArgs(parent, index, node));
		}

		internal void RaiseNodeRemoved(Node parent, int index, Node node)
		{
			if (NodeRemoved != null)
				NodeRemoved(this, new TreeModelEventArgs(parent, index, node));
		}

		internal void RaiseNodeChanged(Node node)
		{
			if (NodeChanged != null)
				NodeChanged(this, new TreeModelEventArgs(node.Parent, node.Index, node));
		}

		internal void RaiseStructureChanged(Node parent)
		{
			if (StructureChanged != null)
				StructureChanged(this, new TreeModelEventArgs(parent, -1, null));
		}
	}

	internal sealed class TreeModelEventArgs : EventArgs
	{
		public TreeModelEventArgs(Node parent, int index, Node node)
		{
			Parent = parent;
			Index = index;
			Node = node;
		}

		public Node Parent { get; private set; }
		public int Index { get; private set; }
		public Node Node { get; private set; }
	}
}
