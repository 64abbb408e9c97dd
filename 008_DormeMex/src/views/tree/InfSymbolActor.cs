/*
 * Tree actor for information-entry nodes, which sit under an instrument node and two levels
 * further below a strategy node. It turns a node back into a grid cell: the row comes from the
 * parent's Tag, the column from the node's own Tag, and the strategy from the index of the node
 * three levels up. That cell is handed on as a symbols context or to the data mediator.
 */
using System;
using System.Windows.Forms;
using Aga.Controls.Tree;
using DormeMex.commands;
using DormeMex.menus;
using PMAdapterInterface;
using PMAdapterInterface.environment;
using PortfolioCommon;

namespace DormeMex.views.tree
{
	public class InfSymbolActor : TreeViewActorBase
	{
		public InfSymbolActor(ActorContext _ctx, TreePopupMenuBase _popupMenu, UICommandID _copyCommandId, UICommandID _pasteCommandId, UICommandID _dragCommandId)
			: base(_ctx, _popupMenu, _copyCommandId, _pasteCommandId, _dragCommandId)
		{
		}

	
		public override ICurrentContext GetContextForNode(Node _node)
		{
			// For example, a node tagged 3 under an instrument tagged 2 in strategy branch 1 gives
			// the single-cell range (2,3) owned by strategy 1.
			GridRC rc = new GridRC((int)_node.Parent.Tag, (int)_node.Tag);
			GridRangeOwned o = new GridRangeOwned(
				_node.Parent.Parent.Parent.Index,
				new GridRange(rc, rc)
			);
			return new CurrentSymbolsContext(o);
		}


		public override void Select()
		{	
			// A selected TreeNodeAdv carries the model Node in its Tag.
			Node node = (Node)tree.SelectedNodes[0].Tag;
			env.DataMediator.SelectInfSymbol(node.Parent.Parent.Parent.Index, (int)node.Parent.Tag, (int)node.Tag);
		}


		public override bool CanBeChildOf(Node _node)
		{
			PortfolioNode.ModelType nodeType = PortfolioNode.NodeType(_node);
			if (nodeType == PortfolioNode.ModelType.SymbolList 
				|| nodeType == PortfolioNode.ModelType.InfSymbol
				|| nodeType == PortfolioNode.ModelType.TrSymbol)
				return true;
			return false;
		}

		public override void OnEnvironmentSelectionChangeImpl(object newSelection){}

		public override ICurrentContext GetEnvironmentContext()
		{
			return env.CurrentSymbols;
		}
		
		public override void OnDeleteKey()
		{
			// These values are read before base.OnDeleteKey runs, so they describe the node
			// selected when the key was pressed.
			int deletedColumn = (int)((Node)tree.SelectedNode.Tag).Tag;
			int strategyIndex = tree.SelectedNode.Parent.Parent.Parent.Index;
			int symbolRow = (int)((Node)tree.SelectedNode.Parent.Tag).Tag;
			base.OnDeleteKey();
			//if there are no rows for this strategy then just select node and return
			if (!env.DataMediator.SelectNextNonEmptyInfSymbol(strategyIndex, symbolRow, deletedColumn))
				tree.SelectedNode = tree.SelectedNode.Parent;
		}

		public override ICurrentContext GetSelectionAsCurrentContext()
		{
			return GetContextForNode((Node)tree.SelectedNode.Tag);
		}

	}
}
