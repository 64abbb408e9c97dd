/*
 * Tree actor for the instruments-list node, child 0 of a strategy node. Contexts and selection
 * carry only the strategy index, which is the parent node's index. An environment selection maps
 * back to child 0 of the first strategy in the current symbol list.
 */
using Aga.Controls.Tree;
using PortfolioCommon;

using DormeMex.commands;
using DormeMex.menus;
using PMAdapterInterface;
using PMAdapterInterface.environment;

namespace DormeMex.views.tree
{
	public class SymbolListActor : TreeViewActorBase
	{
		public SymbolListActor(ActorContext _ctx, TreePopupMenuBase _popupMenu, UICommandID _copyCommandId, UICommandID _pasteCommandId, UICommandID _dragCommandId)
			: base(_ctx, _popupMenu, _copyCommandId, _pasteCommandId, _dragCommandId)
		{
		}

		public override ICurrentContext GetContextForNode(Node _node)
		{
			return new CurrentSymbolListContext(_node.Parent.Index);
		}


		public override void Select()
		{	
			Node node = (Node)tree.SelectedNodes[0].Tag;
			// Selecting the list asks the mediator to select the list together with its
			// instruments for that strategy.
			env.DataMediator.SelectSymbolListWithSymbols(node.Parent.Index);
		}


		public override bool CanBeChildOf(Node _node)
		{
			PortfolioNode.ModelType nodeType = PortfolioNode.NodeType(_node);
			return nodeType == PortfolioNode.ModelType.Strategy;
		}

		public override void OnEnvironmentSelectionChangeImpl(object newSelection)
		{
			// Only the first entry is used, as the strategy index; child 0 of that strategy is its
			// instruments list.
			tree.SelectedNode = tree.Root.Children[env.CurrentSymbolList[0]].Children[0];
		}

		public override ICurrentContext GetEnvironmentContext()
		{
			return env.CurrentSymbolList;
		}

		public override ICurrentContext GetSelectionAsCurrentContext()
		{
			return new CurrentSymbolListContext(tree.SelectedNode.Parent.Index);
		}
	}
}
