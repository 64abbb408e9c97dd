// Stands in for Aga.Controls.Tree.TreeNodeAdv (tree control library, not served): the view's node for one
// model Node (its Tag), with children, parent, index, level, expand state and selection state.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Aga.Controls.Tree
{
	public class TreeNodeAdv
	{
		private readonly TreeViewAdv tree;
		private readonly object tag;
		internal readonly List<TreeNodeAdv> children = new List<TreeNodeAdv>();
		private readonly ReadOnlyCollection<TreeNodeAdv> readOnlyChildren;
		internal bool isExpanded;

		internal TreeNodeAdv(TreeViewAdv tree, object tag)
		{
			this.tree = tree;
			this.tag = tag;
			readOnlyChildren = new ReadOnlyCollection<TreeNodeAdv>(children);
		}

		/// <summary>The model node this view node shows (null for the root).</summary>
		public object Tag
		{
			get { return tag; }
		}

		public TreeNodeAdv Parent { get; internal set; }

		public ReadOnlyCollection<TreeNodeAdv> Children
		{
			get { return readOnlyChildren; }
		}

		/// <summary>Position among the parent's children; the root has -1.</summary>
		public int Index
		{
			get { return Parent == null ? -1 : Parent.children.IndexOf(this); }
		}

		/// <summary>Depth below the root: the root is 0, top-level nodes 1.</summary>
		public int Level
		{
			get { return Parent == null ? 0 : Parent.Level + 1; }
		}

		public bool IsExpanded
		{
			get { return isExpanded; }
			set { tree.SetExpanded(this, value); }
		}

		public bool IsSelected
		{
			get { return tree.IsNodeSelected(this); }
			set { tree.SetNodeSelected(this, value); }
		}

		public void Expand()
		{
			IsExpanded = true;
		}

		public void Collapse()
		{
			IsExpanded = false;
		}

		/// <summary>Expands this node and every node below it.</summary>
		public void ExpandAll()
		{
			tree.BeginUpdate();
			try
			{
				ExpandSubtree(this);
			}
			finally
			{
				tree.EndUpdate();
			}
		}

		private static void ExpandSubtree(TreeNodeAdv node)
		{
			node.IsExpanded = true;
			foreach (TreeNodeAdv child in node.children.ToArray())
				ExpandSubtree(child);
		}
	}
}
