/*
 * Tree actor for signal nodes, which sit in child 1 of a strategy node. A signal is identified by
 * its strategy node's index together with its own index among the signal nodes. It builds contexts
 * from single or multiple selected nodes and mirrors environment signal selections back onto the
 * tree. It also picks the single or multi popup menu depending on how many signals are current.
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
	public class SignalActor : TreeViewActorBase
	{
		private TreePopupMenuBase multiPopupMenu;
		public SignalActor(ActorContext _ctx, TreePopupMenuBase _popupMenu, TreePopupMenuBase  _multiPopupMenu, UICommandID _copyCommandId, UICommandID _pasteCommandId, UICommandID _dragCommandId)
			: base(_ctx, _popupMenu, _copyCommandId, _pasteCommandId, _dragCommandId)
		{
			this.multiPopupMenu = _multiPopupMenu;
		}

		public override void ShowMenu(Control control, Point pos, TreeNodeAdv _node)
		{
			// The single-item menu is used only when exactly one signal is current; zero or
			// several current signals use the multi menu.
			if (env.CurrentSignals.Count == 1)
				base.ShowMenu(control, pos, _node);
			else
				multiPopupMenu.Show(control,pos,_node);
		}

		public override ICurrentContext GetContextForNode(Node _node)
		{
			// The signal is identified by its position in the signal list, and Parent.Parent is
			// the strategy node.
			SignalIdOwned s = new SignalIdOwned(_node.Parent.Parent.Index, _node.Index);
			return new CurrentSignalsContext(s);
		}


		private List<SignalIdOwned> ExtractSelectionFromTree()
		{
			List<SignalIdOwned> list = new List<SignalIdOwned>();
			foreach (TreeNodeAdv n in tree.SelectedNodes)
			{
				SignalIdOwned s = new SignalIdOwned(n.Parent.Parent.Index, n.Index);
				list.Add(s);
			}
			return list;
		}

		public override ICurrentContext GetSelectionAsCurrentContext()
		{
			
			return new CurrentSignalsContext(ExtractSelectionFromTree());
		}


		public override void Select()
		{
			List<SignalIdOwned> list = new List<SignalIdOwned>();
			foreach (TreeNodeAdv n in tree.SelectedNodes)
			{
				// The strategy index comes from the TreeNodeAdv parent chain, while the signal
				// index is read from the model Node held in its Tag.
				Node node = (Node)n.Tag;
				list.Add(new SignalIdOwned(n.Parent.Parent.Index, node.Index));
			}
			env.DataMediator.SelectSignals(list);
		}


		public override bool CanBeChildOf(Node _node)
		{
			PortfolioNode.ModelType nodeType = PortfolioNode.NodeType(_node);
			return nodeType == PortfolioNode.ModelType.SignalList
				|| nodeType == PortfolioNode.ModelType.Strategy;
		}

		public override void OnEnvironmentSelectionChangeImpl(object newSelection)
		{
			// Clears the selection and then marks every current signal through root, strategy,
			// signals list (child 1), and signal index.
			tree.SelectedNode = null;
			for (int i = 0; i < env.CurrentSignals.Count; i++)
			{
				SignalIdOwned owned = env.CurrentSignals[i];
				tree.Root.Children[owned.StrategyID].Children[1].Children[owned.Id.Value].IsSelected = true;
			}
		}

		public override PMAdapterInterface.environment.ICurrentContext GetEnvironmentContext()
		{
			return env.CurrentSignals;
		}

		public override bool CanSelect(Node _node)
		{
			// While any signal is current, selection is allowed without consulting the base rule.
			if (env.CurrentSignals.Count != 0)
				return true;
			
			return base.CanSelect(_node);
		}
	}
}
