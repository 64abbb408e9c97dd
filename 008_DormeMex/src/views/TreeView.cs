/*
 * Shows the portfolio's strategies as a tree: one StrategyTreeView per strategy draws into a
 * shared TreeModel, and grid, strategy and signal change events from the data mediator trigger a
 * full rebuild or a redraw of one strategy. Keys, right-clicks, copy, paste and drag and drop go
 * to an actor chosen per node by TreeViewActorHolder; a drag keeps its actor in dragDropActor and
 * expands a hovered collapsed node after a delay. Selection is remembered as an index path so a
 * nearby node can be reselected. Expand flags are saved as a depth-first bool list and
 * binary-serialized.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using PMAdapterInterface.commands;
using PMAdapterInterface.environment;
using PMAdapterInterface.portfolio;
using Aga.Controls.Tree;
using Aga.Controls.Tree.NodeControls;
using System.ComponentModel;
using DormeMex;
using DormeMex.Controls;
using DormeMex.commands;
using DormeMex.views.tree;
using PMAdapterInterface;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

namespace DormeMex.views
{
	public class TreeView : BaseView, IDisposable
	{
		private enum ScrollDir
		{
			None,
			Up,
			Down
		}

		[DllImport("user32.dll")]
		private static extern int SendMessage(IntPtr hWnd, int wMsg, IntPtr wParam, int lParam);

		private TreeViewDragDrop tree;
		List<StrategyTreeView> strategiesViews;

		TreeModel _model;

		/// <summary>
		/// Set only at the end of the constructor, so expand and collapse events raised while saved
		/// states are restored do not fire ExpandCollapseTree.
		/// </summary>
		bool initialized = false;

		/// <summary>
		/// Child-index path from the root to the last selected node, root first; for example [2, 0]
		/// is the first child of the third top-level node.
		/// </summary>
		List<int> prevSelectionCoords = new List<int>();

		TreeViewActorHolder actors;
		/// <summary>
		/// Actor of the node being dragged, set in tree_ItemDrag and used while dragging over nodes
		/// and on the drop.
		/// </summary>
		TreeViewActorBase dragDropActor;

		PortfolioNode highlightedNode;

		/// <summary>
		/// Hover-to-expand state: the timer starts when a drag enters a new collapsed node, and
		/// wasExpandInterval records that the interval has passed.
		/// </summary>
		Timer expandTimer = new Timer();
		TreeNodeAdv prevDragNode = null;
		bool wasExpandInterval = false;
		private ScrollDir scrollDir = ScrollDir.None;

		private Color normalBackColor;
		private Color normalForeColor;

		public TreeViewVsDataMapper Mapper
		{
			get { return mapper; }
		}
		/// <summary>
		/// One mapper instance is handed to every StrategyTreeView, so it outlives each rebuild of
		/// strategiesViews.
		/// </summary>
		TreeViewVsDataMapper mapper = new TreeViewVsDataMapper();

		public TreeView( MainForm _mainForm, IPortfolioManager _portfolioManager, TreeViewDragDrop _treeView)
			: base( _mainForm, _portfolioManager )
		{
			this.tree = _treeView;
			tree._TreeView = this;

			this.strategiesViews = new List<StrategyTreeView>();
			_model = new TreeModel();

			// FillStrategiesViews clears _model.Nodes and the strategy views draw through tree, so
			// the model is attached first.
			tree.Model = _model;

			RefreshStrategiesViews();
			FillStrategiesViews();

			tree.KeyPress += tree_KeyPress;
			tree.KeyDown += new KeyEventHandler(tree_KeyDown);

			tree.Expanded += new EventHandler<TreeViewAdvEventArgs>(tree_Expanded);
			tree.Collapsed += new EventHandler<TreeViewAdvEventArgs>(tree_Collapsed);

			// The shared node text box gets the portfolio manager and the check that allows
			// in-place editing only on strategy nodes.
			var tb = mainForm.TreeWindow.NodeTextBox;
			tb.PortfolioManager = _portfolioManager;
			tb.EditorShowing += NodeTextBox_EditorShowing;

			tree.SelectionChanged += OnSelectionChangeUIForSubscribe;

			// for dnd
			tree.DragOver += tree_DragOver;
			tree.DragDrop += tree_DragDrop;
			tree.ItemDrag += tree_ItemDrag;
			tree.QueryContinueDrag += tree_QueryContinueDrag;

			actors = new TreeViewActorHolder(_mainForm);
			tree.Actors = actors;

			// Each of the four subscriptions below has a matching UnSubscribe in Dispose.
			this.enviroment.DataMediator.Subscribe(
				PMAdapterInterface.environment.ChangesCategory.GridContentChange,
				this.GridContentChangeHandler);

            this.enviroment.DataMediator.Subscribe(
                PMAdapterInterface.environment.ChangesCategory.CurrentSelectionChange,
                this.OnSelectionChangeHandlerForSubscribe);

			this.enviroment.DataMediator.Subscribe( 
				PMAdapterInterface.environment.ChangesCategory.StrategiesCollectionChange,
				this.StrategiesCollectionChangeHandler );

			this.enviroment.DataMediator.Subscribe( 
				PMAdapterInterface.environment.ChangesCategory.SignalsCollectionChange,
				this.SignalsCollectionChangeHandler);

			// A drag must hover 1300 ms over a collapsed node before tree_QueryContinueDrag
			// expands it.
			expandTimer.Interval = 1300;
			expandTimer.Tick += expandTimer_Tick;

			// The casts assume the command collection holds these concrete command types; any
			// other type throws InvalidCastException.
			AdditioanalInitCommands();

			// Runs after the tree is filled, because loading walks the current nodes; initialized
			// is still false here, so the restore raises no ExpandCollapseTree events.
			Deserialize( mainForm.Wsp.TreeNodesStates );
			initialized = true;
		}


		void tree_Collapsed(object sender, TreeViewAdvEventArgs e)
		{
			if( initialized )
			{
				mainForm.Environment.EventsGenerators.GetGenerator(EventsID.ExpandCollapseTree).Generate(null);
			}
		}

		void tree_Expanded(object sender, TreeViewAdvEventArgs e)
		{
			if( initialized )
			{
				mainForm.Environment.EventsGenerators.GetGenerator(EventsID.ExpandCollapseTree).Generate(null);
			}
		}

		void tree_KeyDown(object sender, KeyEventArgs e)
		{
			TreeNodeAdv tn = tree.SelectedNode;
			if( tn==null )
				return;
			// Tags are expected to be PortfolioNode; a node without a tag is ignored.
			PortfolioNode tag = (PortfolioNode) tn.Tag;
			if( tag==null )
				return;

			// Any key on a tagged node first commits the selection to its actor; only Delete then
			// goes on to that actor.
			CommitSelectionChange();

			if( e.KeyCode == Keys.Delete )
				actors.GetActorForNode( tag ).OnDeleteKey();
		}

		void tree_KeyPress(object sender, KeyPressEventArgs e)
		{
		}

		void NodeTextBox_EditorShowing(object sender, CancelEventArgs e)
		{
			// Only strategy nodes can be renamed in place; the editor is cancelled for every other
			// node type.
			if(((PortfolioNode)tree.CurrentNode.Tag).ModelNodeType!=PortfolioNode.ModelType.Strategy)
				e.Cancel = true;
		}

		/// <summary>
		/// Only the mediator subscriptions are removed; the handlers attached to tree events stay
		/// in place.
		/// </summary>
		public void Dispose()
		{
			this.enviroment.DataMediator.UnSubscribe(
				PMAdapterInterface.environment.ChangesCategory.GridContentChange,
				this.GridContentChangeHandler);

			this.enviroment.DataMediator.UnSubscribe(
				PMAdapterInterface.environment.ChangesCategory.CurrentSelectionChange,
				this.OnSelectionChangeHandlerForSubscribe);

		    this.enviroment.DataMediator.UnSubscribe( 
				PMAdapterInterface.environment.ChangesCategory.StrategiesCollectionChange,
				this.StrategiesCollectionChangeHandler );

			this.enviroment.DataMediator.UnSubscribe( 
				PMAdapterInterface.environment.ChangesCategory.SignalsCollectionChange,
				this.SignalsCollectionChangeHandler);
		}

		private void AdditioanalInitCommands()
		{
			CopyByHotkeyCommand copyByHotkeyCommand = (CopyByHotkeyCommand)mainController.Commands.GetCommand( UICommandID.CopyByHotkey );
			copyByHotkeyCommand.TreeView = this;
			
			PasteByHotkeyCommand pasteByHotkeyCommand = (PasteByHotkeyCommand)mainController.Commands.GetCommand( UICommandID.PasteByHotkey );
			pasteByHotkeyCommand.TreeView = this;

			DeleteByHotkeyCommand deleteByHotkeyCommand = (DeleteByHotkeyCommand)mainController.Commands.GetCommand( UICommandID.DeleteByHotkey );
			deleteByHotkeyCommand.TreeView = this;

			var beginRenameCommand = (BeginRenameStrategyCommand)mainController.Commands.GetCommand( UICommandID.BeginRenameStrategy );
			beginRenameCommand.Editor = mainForm.TreeWindow.NodeTextBox;
		}

		/// <summary>
		/// Drop event handler
		/// </summary>
		void tree_DragDrop(object sender, DragEventArgs e)
		{
			EndDragDrop();
		}

		/// <summary>
		/// ItemDrag event handler.
		/// </summary>
		void tree_ItemDrag(object sender, ItemDragEventArgs e)
		{
			TreeViewActorBase actor;

			// e.Item holds the selected nodes, and only the first node's actor drives the drag,
			// even when several are selected.
			TreeNodeAdv[] selectedNodes = (TreeNodeAdv[])e.Item;
			PortfolioNode node = (PortfolioNode)selectedNodes[0].Tag;

			actor = this.actors.GetActorForNode( node );
			dragDropActor = actor;

			actor.TryBeginDragDrop( node );

			tree.DoDragDropSelectedNodes( DragDropEffects.Move );
		}

		/// <summary>
		/// DragOver event handler.
		/// </summary>
		void tree_DragOver(object sender, DragEventArgs e)
		{
			DropPosition dp = tree.DropPosition;
			TreeNodeAdv node = dp.Node;

			// Only drags carrying TreeNodeAdv[] over a node are judged here; for other data or
			// empty space the effect is left unchanged.
			if( e.Data.GetDataPresent( typeof(Aga.Controls.Tree.TreeNodeAdv[]) ) && node!=null )
			{
				if( dragDropActor==null )
				{
					e.Effect = DragDropEffects.None;
					return;
				}

				// The actor combines the drop position relative to the target node with that
				// node's direction; a result of None forbids the drop.
				if( dragDropActor.CalcDropDirection( tree.DropPosition.Position, dragDropActor.GetDirection( node ) ) == DropDirection.None )
				{
					e.Effect = DragDropEffects.None;
					return;
				}
				else
				{
					e.Effect = DragDropEffects.Move;
				}
				return;
			}
		}

		void tree_QueryContinueDrag(object sender, QueryContinueDragEventArgs e)
		{

			TreeNodeAdv node = tree.DropPosition.Node;
			if( node == null )
				return;

			// Moving onto a different collapsed node resets the flag and restarts the timer, but
			// only if the dragged node may become its child. Once the timer has ticked, the next
			// query expands that node.
			if( !node.IsExpanded )
			{
				if( prevDragNode != node )
				{
					expandTimer.Stop();
					wasExpandInterval = false;

					if( dragDropActor.CanBeChildOf( (PortfolioNode) node.Tag ) )
					{
						expandTimer.Start();
					}
				}

				if( wasExpandInterval )
				{
					node.Expand();
				}
			}

			// Updated on every query, so the timer restarts only when the node under the cursor
			// changes.
			prevDragNode = node;
		}

		void expandTimer_Tick(object sender, EventArgs e)
		{
			// Only sets the flag; the expansion happens in the next QueryContinueDrag call.
			wasExpandInterval = true;
		}

		private void EndDragDrop()
		{
			// The actor performs the drop with the target node and position, then the hover state
			// is reset so the next drag starts fresh.
			dragDropActor.EndDragDrop( tree.DropPosition.Node, tree.DropPosition.Position );

			expandTimer.Stop();
			wasExpandInterval = false;
		}



		/// <summary>
		/// When a node is selected, its index path is recorded. When nothing is selected, the saved
		/// path is walked down from the root to reselect the same position or the nearest one that
		/// still exists.
		/// </summary>
		protected override void OnSelectionChangeUI(object sender, EventArgs e)
		{
			CommitSelectionChangeImpl();

			TreeNodeAdv nd = tree.SelectedNode;
			if( nd != null)
			{
				prevSelectionCoords.Clear();
				// The root has Index -1, so indices are collected from the node upward, and
				// Reverse puts them root first.
				while( nd.Index!=-1 )
				{
					prevSelectionCoords.Add( nd.Index );
					nd = nd.Parent;
				}
				prevSelectionCoords.Reverse();
			}
			else
			{
				TreeNodeAdv crr = tree.Root;

				bool cutted = false;
				foreach( int i in prevSelectionCoords )
				{
					// Example: with path [1, 3] and only 2 children under the second top-level
					// node, that top-level node is selected. If the root itself has too few
					// children, its last child is selected.
					if( crr.Children.Count <= i )
					{
						if( crr.Index != -1 )
							tree.SelectedNode = crr;
						else if( crr.Children.Count != 0 )
							tree.SelectedNode = crr.Children[ crr.Children.Count-1 ];
						cutted = true;
						break;
					}
					crr = crr.Children[i];
				}

				// When the whole path still exists, the node at that position is selected again;
				// an empty path selects nothing.
				if( !cutted && prevSelectionCoords.Count != 0 )
				{
					tree.SelectedNode = crr;
				}
			}
		}

		private void ResetNonHeterogenousElements()
		{
		}

		private void SignalsCollectionChangeHandler( object data )
		{
			// Views are rebuilt and only the strategy named by the change is redrawn. EndUpdate in
			// finally resumes painting even if the redraw throws.
			this.tree.BeginUpdate();
			try
			{
				SignalChangeInfo info = (SignalChangeInfo)data;

				this.RefreshStrategiesViews();
				this.strategiesViews[ info.First.StrategyID ].Draw( new GridRangeOwned( info.First.StrategyID,
					new GridRange(GridRC.Start, GridRC.Start) ) );
			}
			finally
			{
				this.tree.EndUpdate();
			}
		}



		/// <summary>
		/// A null payload rebuilds the whole model. Otherwise, only the affected strategy's
		/// top-level node is inserted, removed or moved.
		/// </summary>
		private void StrategiesCollectionChangeHandler( object data )
		{
			this.tree.BeginUpdate();
			this.RefreshStrategiesViews();
			try
			{
				if( data == null )
				{
					this.RefreshStrategiesViews();
					this.FillStrategiesViews();
					// Returning inside try still runs finally, so EndUpdate is called.
					return;
				}


				// info.First is a strategy index. For Move, model node First is removed, then
				// strategy view Second is inserted and drawn.
				StrategyChangeInfo info = (StrategyChangeInfo)data;

				switch( info.ChangeType )
				{
					case ChangeType.Insert:
						strategiesViews[info.First].OnInsert( info.First );
						strategiesViews[info.First].Draw( new GridRangeOwned( info.First, GridRange.Full) );

						break;
					case ChangeType.Delete:
						// Only the model node is removed; strategiesViews was already rebuilt from
						// the current strategy list above.
						this._model.Nodes.RemoveAt( info.First );
						break;
					case ChangeType.Move:
						this._model.Nodes.RemoveAt( info.First );
						this.strategiesViews[info.Second].OnInsert( info.Second);
						this.strategiesViews[info.Second].Draw( new GridRangeOwned( info.Second, GridRange.Full) );
						break;
				}
			}
			finally
			{
				this.tree.EndUpdate();
			}
		}


		protected override void OnSelectionChangeHandler( object data )
		{
			var environment = mainForm.Environment;
			this.actors.OnEnvironmentSelectionChange(data);
		}

		private void GridContentChangeHandler( object data )
		{
			this.tree.BeginUpdate();

			try
			{
				// The payload's First is the changed range with its strategy ID; only that
				// strategy's view redraws that range.
				GridRangeOwned coords = ((GridRangeOwnedChanging)data).First;

				this.RefreshStrategiesViews();
				this.strategiesViews[coords.ID].Draw( coords );
			}
			finally
			{
				this.tree.EndUpdate();
			}
		}

		internal void OnNodeMouseClick( object sender, TreeNodeAdvMouseEventArgs e )
		{
			// Every click commits the selection; only the right button goes on to show the node
			// actor's menu at the click point.
			CommitSelectionChange();
			if( e.Button != MouseButtons.Right )
				return;

			TreeViewActorBase actor = this.actors.GetActorForNode( (PortfolioNode)e.Node.Tag );

			actor.ShowMenu( tree, new Point( e.X, e.Y ), e.Node );
		}

		public void NodeCopy()
		{
			// Acts only when the tree has keyboard focus and a node is selected; the node's actor
			// performs the copy.
			if( !tree.Focused )
				return;

			TreeNodeAdv tn = tree.SelectedNode;
			if( tn==null )
				return;
			
			this.actors.GetActorForNode( (PortfolioNode)tn.Tag ).TryCopy();
		}

		public void NodePaste()
		{
			// Same focus and selection conditions as NodeCopy; the node's actor performs the
			// paste.
			if( !tree.Focused )
				return;

			TreeNodeAdv tn = tree.SelectedNode;
			if( tn==null )
				return;

			this.actors.GetActorForNode( (PortfolioNode)tn.Tag ).TryPaste();
		}

		public void RefreshStrategiesViews()
		{
			// Rebuilt from scratch so that list index equals strategy index, which the change
			// handlers rely on when they index by strategy ID; the model is not touched.
			strategiesViews.Clear();
			for( int st=0; st<portfolioManager.Strategies.Count; st++)
			{
				strategiesViews.Add( new StrategyTreeView( st, portfolioManager.Strategies[st], tree, mapper )  );
			}
		}

		public void FillStrategiesViews()
		{
			// Clears every model node and redraws all strategies in full from the current
			// strategiesViews.
			this._model.Nodes.Clear();

			for( int st=0; st<strategiesViews.Count; st++)
				strategiesViews[st].Draw( new GridRangeOwned( st, GridRange.Full ) );
		}

		protected override void CommitSelectionChangeImpl()
		{
			// Tells the selected node's actor to select; nothing happens with no selection or an
			// untagged node.
			TreeNodeAdv nd = tree.SelectedNode;
			if( nd==null )
				return;

			PortfolioNode nd2 = (PortfolioNode)nd.Tag;
			if( nd2 == null )
				return;

			var actor = this.actors.GetActorForNode( nd2 );
			actor.Select();
		}

		private void SaveNodeTreeExpandState( TreeNodeAdv _node, ref List<bool> states )
		{
			// Pre-order, depth-first walk that adds one flag per node having children and skips
			// leaves. Example: root with A (children A1 leaf, A2 with a child) and leaf B gives [A
			// expanded, A2 expanded].
			foreach( TreeNodeAdv inner in _node.Children )
			{
				if( inner.Children.Count != 0 )
				{
					states.Add( inner.IsExpanded );
					
						SaveNodeTreeExpandState( inner, ref states );
				}
			}

		}

		public List<bool> SaveExpandStates()
		{
			List<bool > states = new List<bool>();
			SaveNodeTreeExpandState( tree.Root, ref states );
			return states;
		}

		public void LoadExpandStates( List<bool> _states)
		{
			int n =0;
			LoadNodeTreeExpandState( tree.Root, ref _states, ref n);
		}

		/// <summary>
		/// Must follow the same order as SaveNodeTreeExpandState; if the tree has more parent nodes
		/// than saved flags, the extra nodes are left as they are.
		/// </summary>
		private void LoadNodeTreeExpandState( TreeNodeAdv _node, ref List<bool> states, ref int _n )
		{
			foreach( TreeNodeAdv inner in _node.Children )
			{
				if( inner.Children.Count != 0 )
				{
					// A false or missing flag leaves the node as it is, and only true flags
					// expand. _n still advances for every parent node, so later flags stay aligned
					// with the save order.
					if( _n < states.Count && states[_n] )
					{
						inner.Expand();
					}
					_n++;
					LoadNodeTreeExpandState( inner, ref states, ref _n );
				}
			}
		}

		internal void Deserialize(byte[] _b)
		{
			// Null means no saved state, and the tree stays as drawn.
			if( _b == null )
				return;

			System.Runtime.Serialization.IFormatter f = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
			// The binder allows the formatter to create only List<bool> and bool types; any other
			// type in the stream raises SerializationException.
			f.Binder = new ExpandStatesBinder();
			System.IO.MemoryStream s = new System.IO.MemoryStream( _b );
			List<bool> states = (System.Collections.Generic.List<bool>)f.Deserialize( s );
			this.LoadExpandStates( states );

		}
		internal byte[] Serialize()
		{
			List<bool> states = this.SaveExpandStates();

			System.Runtime.Serialization.IFormatter f = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
			System.IO.MemoryStream s = new System.IO.MemoryStream();
			f.Serialize( s, states );

			// GetBuffer returns the stream's internal buffer, which can extend past the serialized
			// bytes; Deserialize reads one object from the start.
			return s.GetBuffer();
		}

		private sealed class ExpandStatesBinder : SerializationBinder
		{
			public override Type BindToType( string assemblyName, string typeName )
			{
				// A generic type name embeds the element type's assembly-qualified name, so
				// matching on the prefix accepts List<bool> whatever assembly version is recorded.
				if( typeName != null && typeName.StartsWith( "System.Collections.Generic.List`1[[System.Boolean,", StringComparison.Ordinal ) )
					return typeof( List<bool> );
				// bool[] is the list's backing array, which the formatter writes as a separate
				// object.
				if( typeName == "System.Boolean[]" )
					return typeof( bool[] );
				if( typeName == "System.Boolean" )
					return typeof( bool );

				throw new SerializationException( "Unexpected type in tree states: " + typeName );
			}
		}
	}
}
