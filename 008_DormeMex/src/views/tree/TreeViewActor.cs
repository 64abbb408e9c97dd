/*
 * TreeViewActorBase ties one kind of tree node to its popup menu and commands. Copy and paste run
 * only when the command is enabled. Drag-and-drop runs through a dynamic command: it is created
 * from the selection at drag start, asked for allowed directions while hovering, and disposed at
 * drop. The constructor registers each actor with the holder. StrategyActor maps strategy nodes to
 * CurrentStrategyContext by node index.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Aga.Controls.Tree;
using DormeMex.commands;
using DormeMex.controllers;
using DormeMex.Controls;
using DormeMex.menus;
using PMAdapterInterface.commands;
using PMAdapterInterface.environment;
using PortfolioCommon;

namespace DormeMex.views.tree {
	public abstract class TreeViewActorBase {
		private readonly TreePopupMenuBase popupMenu;
		protected TreeViewActorHolder holder;
		protected Environment env;
		protected TreeViewDragDrop tree;
		protected TreeModel model;

		private readonly UICommandID copyCommandId, pasteCommandId;
		private readonly UICommandID dragCommandId;
		private IDynamicCommand dragDropCommand;
		private MainController mainController;

		public abstract ICurrentContext GetContextForNode(Node _node);
		public abstract ICurrentContext GetSelectionAsCurrentContext();
		public abstract void Select();
		public abstract bool CanBeChildOf(Node _node);
		public abstract void OnEnvironmentSelectionChangeImpl(object newSelection);
		public abstract ICurrentContext GetEnvironmentContext();

		public TreeViewActorBase(ActorContext _ctx, TreePopupMenuBase _popupMenu, UICommandID _copyCommandId, UICommandID _pasteCommandId, UICommandID _dragCommandId) {
			this.popupMenu = _popupMenu;
			copyCommandId = _copyCommandId;
			pasteCommandId = _pasteCommandId;
			dragCommandId = _dragCommandId;

			mainController = _ctx.ctr;
			holder = _ctx.holder;
			env = _ctx.env;
			tree = _ctx.tree;
			// A null model gives a null field; a model of any other type makes this cast throw.
			model = (TreeModel)tree.Model;

			// Registration happens during construction, before any subclass constructor body has
			// run.
			holder.Add(this);
		}

		public virtual void ShowMenu(Control control, Point pos, TreeNodeAdv _node) {
			popupMenu.Show(control, pos, _node);
		}

		public virtual void OnDeleteKey() {
			popupMenu.OnDeleteKey();
		}

		public void TryCopy() {
			ICommand cmd = mainController.Commands.GetCommand(copyCommandId);
			if (cmd.Enabled)
				cmd.Do();
		}

		public void TryPaste() {
			ICommand cmd = mainController.Commands.GetCommand(pasteCommandId);
			if (cmd.Enabled)
				cmd.Do();
		}

		public void TryBeginDragDrop(Node _node) {
			// The context is taken from the selection at drag start, so GetDirection and
			// EndDragDrop later act on what was selected when dragging began.
			dragDropCommand = mainController.Commands.CreateDynamicCommand(dragCommandId, GetSelectionAsCurrentContext());
		}

		public void EndDragDrop(TreeNodeAdv _node, NodePosition _pos) {
			// With a null target node or no drag command there is nothing to drop; the command is
			// still cleared.
			if (!IsDragActive(_node)) {
				FinalizeDragDrop();
				return;
			}
			ICurrentContext context = holder.GetContextForNode((PortfolioNode)_node.Tag);
			try {
				DropDirection direction = CalcDropDirection(_pos, dragDropCommand.GetDropDirection(context));
				if (direction != DropDirection.None) {
					dragDropCommand.Do(context, direction);
				}
			}
			finally {
				// Runs even if GetDropDirection or Do throws, so the dynamic command is always
				// disposed and reset after a drop attempt.
				FinalizeDragDrop();
			}
		}

		private bool IsDragActive(TreeNodeAdv _node) {
			return _node != null && dragDropCommand != null;
		}

		/// <summary>
		/// Keeps only the allowed flag that matches the drop position. For example, Before with
		/// allowed Up|Into gives Up, while After with the same allowed set gives None.
		/// </summary>
		public DropDirection CalcDropDirection(NodePosition _pos, DropDirection _dirCan) {
			if (_pos == NodePosition.Before && (_dirCan & DropDirection.Up) != 0)
				return _dirCan & DropDirection.Up;
			if (_pos == NodePosition.After && (_dirCan & DropDirection.Down) != 0)
				return _dirCan & DropDirection.Down;
			if (_pos == NodePosition.Inside && (_dirCan & DropDirection.Into) != 0)
				return _dirCan & DropDirection.Into;
			return DropDirection.None;
		}

		public DropDirection GetDirection(TreeNodeAdv _node) {
			if (!IsDragActive(_node))
				return DropDirection.None;
			return dragDropCommand.GetDropDirection(holder.GetContextForNode((PortfolioNode)_node.Tag));
		}

		private void FinalizeDragDrop() {
			if (dragDropCommand != null)
				dragDropCommand.Dispose();
			dragDropCommand = null;
		}

		public void OnEnvironmentSelectionChange(ICurrentContext newSelection) {
			//если новая селекция пуста - сбрасываем выделение
			if (newSelection != null && newSelection.Count == 0) {
				tree.SelectedNode = null;
				return;
			}
			//если деревом управляет другой актор - выходим без возмущений
			if (GetEnvironmentContext().Count == 0)
				return;
			OnEnvironmentSelectionChangeImpl(newSelection);
		}

		public virtual bool CanSelect(Node _node) {
			return false;
			//no select by default
		}
	}

	public class StrategyActor : TreeViewActorBase {
		public StrategyActor(ActorContext _ctx, TreePopupMenuBase _popupMenu, UICommandID _copyCommandId, UICommandID _pasteCommandId, UICommandID _dragCommandId):
			base(_ctx, _popupMenu, _copyCommandId, _pasteCommandId, _dragCommandId) {
		}

		public override ICurrentContext GetContextForNode(Node _node) {
			return new CurrentStrategyContext(_node.Index);
		}

		public override void Select() {
			// Only the first selected node's index is used; this throws if nothing is selected.
			env.DataMediator.SelectStrategyWithSymbols(tree.SelectedNodes[0].Index);
		}

		public override bool CanBeChildOf(Node _node) {
			return false;
			//нет дочерних элементов
		}

		public override void OnEnvironmentSelectionChangeImpl(object newSelection) {
			// Treats the first current strategy number as an index into the root's children, so
			// the order of strategies and tree nodes must match.
			tree.SelectedNode = tree.Root.Children[env.CurrentStrategies[0]];
		}

		public override ICurrentContext GetEnvironmentContext() {
			return env.CurrentStrategies;
		}

		public override ICurrentContext GetSelectionAsCurrentContext() {
			// Throws if no node is selected, since SelectedNode is null then.
			return new CurrentStrategyContext(tree.SelectedNode.Index);
		}
	}
}
