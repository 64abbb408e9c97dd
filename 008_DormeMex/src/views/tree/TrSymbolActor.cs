/*
 * Tree actor for instrument nodes, which sit in child 0 of a strategy node. Each node stands for
 * the column 0 cell of the grid row stored in its Tag, owned by the strategy whose index is two
 * levels up. Selections, whether from the tree or the environment, are converted between these
 * nodes and grid ranges. When an environment range points at a column other than 0, the matching
 * information child is selected instead of the instrument node.
 */
using System.Windows.Forms;
using Aga.Controls.Tree;
using System.Collections.Generic;
using DormeMex.commands;
using DormeMex.menus;
using PMAdapterInterface;
using PMAdapterInterface.environment;
using PortfolioCommon;
using System.Drawing;

namespace DormeMex.views.tree
{
	public class TrSymbolActor : TreeViewActorBase
	{
		private TreePopupMenuBase multiPopupMenu;
		public TrSymbolActor(ActorContext _ctx, TreePopupMenuBase _popupMenu, TreePopupMenuBase  _multiPopupMenu, UICommandID _copyCommandId, UICommandID _pasteCommandId, UICommandID _dragCommandId)
			: base(_ctx, _popupMenu, _copyCommandId, _pasteCommandId, _dragCommandId)
		{
			this.multiPopupMenu = _multiPopupMenu;
		}

		public override void ShowMenu(Control control, Point pos, TreeNodeAdv _node)
		{
			if (env.CurrentSymbols.Count == 1)
				base.ShowMenu(control, pos, _node);
			else
                multiPopupMenu.Show(control,pos,_node);
		}

		public override ICurrentContext GetContextForNode(Node _node)
		{
			// The row comes from the Tag rather than the node index, because empty rows take no
			// slot in the tree.
			GridRC rc = new GridRC((int)_node.Tag, 0);
			GridRangeOwned o = new GridRangeOwned(
				_node.Parent.Parent.Index, 
				new GridRange(rc, rc)
			);
			return new CurrentSymbolsContext(o);
		}


		private List<GridRangeOwned> ExtractSelectionFromTree()
		{
			List<GridRangeOwned> list = new List<GridRangeOwned>();
			foreach (TreeNodeAdv n in tree.SelectedNodes)
			{
				// Each selected TreeNodeAdv yields a single-cell range at column 0 of its row.
				GridRC rc = new GridRC((int)((Node)n.Tag).Tag, 0);
				GridRangeOwned o = new GridRangeOwned(
					n.Parent.Parent.Index,
					new GridRange(rc, rc)
				);
				list.Add(o);
			}
			return list;
		}
		public override ICurrentContext GetSelectionAsCurrentContext()
		{
			
			return new CurrentSymbolsContext(ExtractSelectionFromTree());
		}


		public override void Select()
		{	
			env.DataMediator.SelectTrSymbols(ExtractSelectionFromTree());
		}


		public override bool CanBeChildOf(Node _node)
		{
			PortfolioNode.ModelType nodeType = PortfolioNode.NodeType(_node);
			return nodeType == PortfolioNode.ModelType.SymbolList
				|| nodeType == PortfolioNode.ModelType.Strategy;
		}

		public override void OnEnvironmentSelectionChangeImpl(object newSelection)
		{
			// A strategy or symbol-list selection takes precedence, so instrument selections are
			// not mirrored while either is current.
			if (env.CurrentStrategies.Count != 0 || env.CurrentSymbolList.Count != 0)
				return;
			
			// Only the first current range is mirrored.
			GridRangeOwned owned = env.CurrentSymbols[0];
			TreeNodeAdv pNode = FindTrSymbolNodeByRowId(owned);
			if (pNode != null)
			{
				GridRange range = owned.Range;
				GridRC rc = range.From;
				// Column 0 selects the instrument itself; otherwise the child whose Tag equals the
				// column is selected, and if none matches the selection is left as cleared.
				if ((rc.Column == 0))
					tree.SelectedNode = pNode;
				else
					foreach (TreeNodeAdv n in pNode.Children)
						if ((int)((PortfolioNode)n.Tag).Tag == owned.Range.From.Column)
							tree.SelectedNode = n;
			}
			else 
				tree.SelectedNode = null;
		}

		private TreeNodeAdv FindTrSymbolNodeByRowId(GridRangeOwned _owned)
		{
			// A row's node can sit at a view index at or below its row number, because empty rows
			// are skipped. The search therefore starts at that row and walks down. For example, if
			// row 2 is empty, row 5 sits at slot 4: i = 5 fails the check and i = 4 matches.
			for (int i = _owned.Range.From.Row; i >= 0; i--)
				if (i < tree.Root.Children[_owned.ID].Children[0].Children.Count)
					if ((int)((PortfolioNode)tree.Root.Children[_owned.ID].Children[0].Children[i].Tag).Tag == _owned.Range.From.Row) 
						return tree.Root.Children[_owned.ID].Children[0].Children[i];
			return null;
		}

		public override ICurrentContext GetEnvironmentContext()
		{
			return env.CurrentSymbols;
		}

		public override void OnDeleteKey()
		{
			// The row and the parent list are captured before deletion; if no non-empty instrument
			// remains to select, the selection falls back to the list node.
			int deletedRow = (int)((Node)tree.SelectedNode.Tag).Tag;
			TreeNodeAdv symbolListNode = tree.SelectedNode.Parent;
			base.OnDeleteKey();
			//if there are no rows for this strategy then just select node and return
			if (!env.DataMediator.SelectNextNonEmptyTrSymbol(symbolListNode.Parent.Index, deletedRow))
				tree.SelectedNode = symbolListNode;
		}

		public override bool CanSelect(Node _node)
		{
			// No instrument is selectable while a strategy or symbol list is current; a current
			// range starting at column 0 allows it.
			if (env.CurrentStrategies.Count != 0 || env.CurrentSymbolList.Count != 0)
				return false;
			if (env.CurrentSymbols.Count != 0)
				if (env.CurrentSymbols[0].Range.From.Column == 0)	
					return true;
			return base.CanSelect(_node);
		}

	}
}
