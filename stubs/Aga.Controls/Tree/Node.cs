// Stands in for Aga.Controls.Tree.Node (tree control library, not served): a model node with text, tag,
// parent, index and child nodes; every change is reported to the TreeModel it belongs to.
using System.Collections.ObjectModel;

namespace Aga.Controls.Tree
{
	public class Node
	{
		private readonly NodeCollection nodes;
		private Node parent;
		private string text;
		// Set only on a model's hidden root node.
		internal TreeModel model;

		public Node() : this(string.Empty)
		{
		}

		public Node(string text)
		{
			this.text = text;
			nodes = new NodeCollection(this);
		}

		public string Text
		{
			get { return text; }
			set
			{
				if (text == value)
					return;
				text = value;
				TreeModel m = FindModel();
				if (m != null)
					m.RaiseNodeChanged(this);
			}
		}

		public object Tag { get; set; }

		/// <summary>The node holding this one; a model's top-level nodes are held by its root (Index -1).</summary>
		public Node Parent
		{
			get { return parent; }
		}

		/// <summary>Position among the parent's nodes, -1 when the node has no parent.</summary>
		public int Index
		{
			get { return parent == null ? -1 : parent.nodes.IndexOf(this); }
		}

		public Collection<Node> Nodes
		{
			get { return nodes; }
		}

		internal TreeModel FindModel()
		{
			Node n = this;
			while (n.parent != null)
				n = n.parent;
			return n.model;
		}

		private sealed class NodeCollection : Collection<Node>
		{
			private readonly Node owner;

			public NodeCollection(Node owner)
			{
				this.owner = owner;
			}

			protected override void InsertItem(int index, Node item)
			{
				// A node lives under one parent only: inserting it elsewhere moves it.
				if (item.parent != null)
				{
					Node oldParent = item.parent;
					oldParent.nodes.Remove(item);
					if (index > Count)
						index = Count;
				}
				base.InsertItem(index, item);
				item.parent = owner;
				TreeModel m = owner.FindModel();
				if (m != null)
					m.RaiseNodeInserted(owner, index, item);
			}

			protected override void RemoveItem(int index)
			{
				Node item = this[index];
				base.RemoveItem(index);
				item.parent = null;
				TreeModel m = owner.FindModel();
				if (m != null)
					m.RaiseNodeRemoved(owner, index, item);
			}

			protected override void SetItem(int index, Node item)
			{
				RemoveItem(index);
				InsertItem(index, item);
			}

			protected override void ClearItems()
			{
				foreach (Node n in this)
					n.parent = null;
				base.ClearItems();
				TreeModel m = owner.FindModel();
				if (m != null)
					m.RaiseStructureChanged(owner);
			}
		}
	}
}
