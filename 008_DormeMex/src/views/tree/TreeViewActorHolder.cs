/*
 * Routes tree events to one actor per node kind. An actor is chosen either by the node's model
 * type or by the runtime type of an environment context. The constructor builds six actors with
 * their menus and command IDs, but keeps no references to them; the list is filled only through
 * Add. The fixed indexes below therefore assume Add was called in construction order: strategy 0,
 * instrument 1, information entry 2, signal list 3, signal 4, symbol list 5.
 */
using System.Collections.Generic;
using Aga.Controls.Tree;
using DormeMex.commands;
using DormeMex.menus;
using PMAdapterInterface;
using PMAdapterInterface.environment;
using PortfolioCommon;

namespace DormeMex.views.tree
{
	public class TreeViewActorHolder
	{
		private readonly List<TreeViewActorBase> actors = new List<TreeViewActorBase>();

		public TreeViewActorHolder(MainForm _mainForm)
		{
			IEnvironment environment = _mainForm.Environment;
			ICommandsCollection commands = _mainForm.MainController.Commands;
			// Every actor shares this context, which carries the controller, this holder, the
			// environment and the tree control.
			ActorContext ctx = new ActorContext(_mainForm.MainController, this, (Environment)_mainForm.Environment,_mainForm.TreeWindow.Tree);

			new StrategyActor(ctx,new TreeStrategyPopupMenu(environment, commands, UICommandID.RemoveStrategy), 
                  UICommandID.Empty, UICommandID.PasteToStrategy, UICommandID.DragDropStrategy);
			new TrSymbolActor(ctx,new TreeTrSymbolPopupMenu(environment, commands, UICommandID.RemoveTradeableInstrument), 
                  new TreeMultiTrSymbolPopupMenu(environment, commands, UICommandID.RemoveTradeableInstrument), UICommandID.CopySymbolsRow, 
                  UICommandID.PasteToTradeableSymbol, UICommandID.DragDropTradeableSymbol);
			new InfSymbolActor(ctx, new TreeInfSymbolPopupMenu(environment, commands, UICommandID.ClearInstrument), 
                  UICommandID.CopyGridSymbolsToClipboard, UICommandID.Empty, UICommandID.DragDropInformationSymbol);
			new SignalListActor(ctx, new TreeSignalsPopupMenu(environment, commands), 
                  UICommandID.CopySignalList, UICommandID.PasteToSignalList,UICommandID.DragDropSignalList);
			new SignalActor(ctx, new TreeSignalPopupMenu(environment, commands, UICommandID.RemoveSignal),
                  new TreeMultiSignalPopupMenu(environment, commands, UICommandID.RemoveTradeableInstrument), 
                  UICommandID.CopySignal, UICommandID.Empty, UICommandID.DragDropSignal);
			new SymbolListActor(ctx, new TreeSymbolListPopupMenu(environment, commands), 
                  UICommandID.CopySymbolList, UICommandID.PasteToSymbolList, UICommandID.DragDropSymbolList);
		}

		public void Add(TreeViewActorBase _actor)
		{
			actors.Add(_actor);
		}

		public TreeViewActorBase GetActorForNode(Node _node)
		{
			switch (PortfolioNode.NodeType(_node))
			{
					// The indexes must follow the order in which actors were added; reordering the
					// constructor calls would send nodes to the wrong actor.
					case PortfolioNode.ModelType.Strategy: return actors[0];
					case PortfolioNode.ModelType.SymbolList: return actors[5];
					case PortfolioNode.ModelType.SignalList: return actors[3];
					case PortfolioNode.ModelType.TrSymbol: return actors[1];
					case PortfolioNode.ModelType.InfSymbol: return actors[2];
					case PortfolioNode.ModelType.Signal: return actors[4];
				default: return null;
			}
		}

		public TreeViewActorBase GetActorForContext(ICurrentContext _ctx)
		{
			if (_ctx as CurrentStrategyContext != null) return actors[0];
			// A symbols context always goes to the instrument actor, even for an information cell;
			// that actor selects the matching child when the range's column is not 0.
			if (_ctx as CurrentSymbolsContext != null) return actors[1];
			if (_ctx as CurrentSignalsContext != null) return actors[4];
			if (_ctx as CurrentSymbolListContext != null) return actors[5];
			if (_ctx as CurrentSignalListContext != null) return actors[3];
			return null;
		}


		public ICurrentContext GetContextForNode(Node _node)
		{
			return GetActorForNode(_node).GetContextForNode(_node);
		}

		public ICurrentContext GetSelectionAsCurrentContext(Node _node)
		{
			return  GetActorForNode(_node).GetSelectionAsCurrentContext();
		}

		public void OnEnvironmentSelectionChange(object data)
		{
			// A null notification is broadcast to every actor; otherwise only the actor for the
			// context's type is notified.
			if (data != null)
				GetActorForContext(data as ICurrentContext).OnEnvironmentSelectionChange(data as ICurrentContext);
			else
				OnEnvironmentSelectionChangeAll();
		}

		private void OnEnvironmentSelectionChangeAll()
		{
			foreach (TreeViewActorBase e in actors)
				e.OnEnvironmentSelectionChange(null);
		}

		public bool CanSelect(TreeNodeAdv _node)
		{
			// A null node is always selectable; otherwise the decision is passed to the actor for
			// the model Node held in the tree node's Tag.
			return _node == null ? true: GetActorForNode((Node)_node.Tag).CanSelect((Node)_node.Tag);
		}
	}
}
