/*
 * Tree actor for the signal-list node, child 1 of a strategy node. Its context and selection carry
 * only the strategy index, taken from the parent node's index. An environment selection is shown
 * by selecting child 1 of the first strategy in the current signal list.
 */
using Aga.Controls.Tree;
using PortfolioCommon;

using DormeMex.commands;
using DormeMex.menus;
using PMAdapterInterface;
using PMAdapterInterface.environment;

namespace DormeMex.views.tree
{
	public class SignalListActor : TreeViewActorBase
	{
		public SignalListActor(ActorContext _ctx, TreePopupMenuBase _popupMenu, UICommandID _copyCommandId, UICommandID _pasteCommandId, UICommandID _dragCommandId)
			: base(_ctx, _popupMenu, _copyCommandId, _pasteCommandId, _dragCommandId)
		{
		}

		public override ICurrentContext GetContextForNode(Node _node)
		{
			// The parent of a signal-list node is the strategy node, so its index identifies the
			// strategy.
			return new CurrentSignalListContext(_node.Parent.Index);
		}


		public override void Select()
		{	
			Node node = (Node)tree.SelectedNodes[0].Tag;
			env.DataMediator.SelectSignalList(node.Parent.Index);
		}


		public override bool CanBeChildOf(Node _node)
		{
			PortfolioNode.ModelType nodeType = PortfolioNode.NodeType(_node);
			return nodeType == PortfolioNode.ModelType.Strategy;
		}

		public override void OnEnvironmentSelectionChangeImpl(object newSelection)
		{
			// Only the first entry is used; it indexes the strategy under the root, and child 1 of
			// that strategy is its signal list.
			tree.SelectedNode = tree.Root.Children[env.CurrentSignalList[0]].Children[1];
		}

		public override PMAdapterInterface.environment.ICurrentContext GetEnvironmentContext()
		{
			return env.CurrentSignalList;
		}

		public override ICurrentContext GetSelectionAsCurrentContext()
		{
			return new CurrentSignalListContext(tree.SelectedNode.Parent.Index);
		}
	}
}
