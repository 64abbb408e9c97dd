// Stands in for Aga.Controls.Tree.TreeViewAdv (tree control library, not served), written from
// 008_DormeMex's callers on plain WinForms: shows a TreeModel through its NodeControls, follows the model's
// changes, expands and collapses with events, keeps a single or multiple selection with a current node and a
// range anchor, drags its selected nodes and reports where a drop would land, and hosts in-place editors.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Aga.Controls.Tree.NodeControls;

namespace Aga.Controls.Tree
{
	/// <summary>
	/// This stub derives from ScrollableControl and scrolls through AutoScroll, unlike the
	/// library's TreeViewAdv, which derives from Control and keeps its own scroll bars.
	/// </summary>
	public class TreeViewAdv : ScrollableControl
	{
		/// <summary>
		/// Indent is a fixed 19 here; the library's TreeViewAdv has a settable Indent property
		/// whose default is 19.
		/// </summary>
		private const int Indent = 19;
		private const int GlyphSize = 8;

		private TreeModel model;
		private TreeNodeAdv root;
		private readonly Dictionary<Node, TreeNodeAdv> map = new Dictionary<Node, TreeNodeAdv>();

		private readonly List<TreeNodeAdv> selection = new List<TreeNodeAdv>();
		private readonly ReadOnlyCollection<TreeNodeAdv> readOnlySelection;
		private TreeNodeAdv currentNode;
		private TreeNodeAdv selectionStart;
		private TreeSelectionMode selectionMode = TreeSelectionMode.Single;

		private readonly List<TreeNodeAdv> rows = new List<TreeNodeAdv>();
		private bool rowsDirty = true;
		private int updateCount;
		private bool selectionChangePending;

		private readonly NodeControlCollection nodeControls;

		private DropPosition dropPosition;
		private Color dragDropMarkColor = Color.Black;
		private Color lineColor = SystemColors.ControlDark;

		private IToolTipProvider toolTipProvider;
		private ToolTip toolTip;
		private TreeNodeAdv toolTipNode;

		private EditableControl editOwner;
		private TreeNodeAdv editNode;
		private Control editor;

		private TreeNodeAdv mouseDownNode;
		private Point mouseDownPoint;
		private TreeNodeAdv pendingClickNode;

		private string searchText = string.Empty;
		private DateTime lastSearchKey;

		public TreeViewAdv()
		{
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer |
				ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
			BackColor = SystemColors.Window;
			TabStop = true;
			AutoScroll = true;
			readOnlySelection = new ReadOnlyCollection<TreeNodeAdv>(selection);
			nodeControls = new NodeControlCollection(this);
			root = CreateRoot();
		}

		#region Events

		public event EventHandler SelectionChanged;
		public event EventHandler<TreeViewAdvEventArgs> Expanded;
		public event EventHandler<TreeViewAdvEventArgs> Collapsed;
		/// <summary>Raised when the user starts dragging the selection; Item is the selected nodes as TreeNodeAdv[].</summary>
		public event ItemDragEventHandler ItemDrag;

		#endregion

		#region Properties

		/// <summary>
		/// Takes only the concrete TreeModel and subscribes to its internal events, whereas the
		/// library's Model property accepts any ITreeModel.
		/// </summary>
		public TreeModel Model
		{
			get { return model; }
			set
			{
				if (model == value)
					return;
				EndEdit(false, false);
				if (model != null)
					Unsubscribe(model);
				model = value;
				bool hadSelection = selection.Count > 0;
				selection.Clear();
				currentNode = selectionStart = mouseDownNode = pendingClickNode = null;
				dropPosition = new DropPosition();
				map.Clear();
				root = CreateRoot();
				if (model != null)
				{
					map[model.Root] = root;
					AddChildren(root, model.Root);
					model.NodeInserted += OnModelNodeInserted;
					model.NodeRemoved += OnModelNodeRemoved;
					model.NodeChanged += OnModelNodeChanged;
					model.StructureChanged += OnModelStructureChanged;
				}
				FullUpdate();
				if (hadSelection)
					RaiseSelectionChanged();
			}
		}

		/// <summary>The invisible node above the top-level nodes (Index -1).</summary>
		public TreeNodeAdv Root
		{
			get { return root; }
		}

		public Collection<NodeControl> NodeControls
		{
			get { return nodeControls; }
		}

		public TreeSelectionMode SelectionMode
		{
			get { return selectionMode; }
			set
			{
				selectionMode = value;
				if (value == TreeSelectionMode.Single && selection.Count > 1)
				{
					selection.RemoveRange(1, selection.Count - 1);
					RaiseSelectionChanged();
				}
			}
		}

		/// <summary>The first selected node; setting it makes it the only selected node (null clears the selection).</summary>
		public TreeNodeAdv SelectedNode
		{
			get { return selection.Count > 0 ? selection[0] : null; }
			set
			{
				if (value == null)
				{
					if (selection.Count == 0)
						return;
					selection.Clear();
					RaiseSelectionChanged();
					return;
				}
				currentNode = value;
				selectionStart = value;
				if (selection.Count == 1 && selection[0] == value)
					return;
				selection.Clear();
				selection.Add(value);
				ScrollIntoView(value);
				RaiseSelectionChanged();
			}
		}

		public ReadOnlyCollection<TreeNodeAdv> SelectedNodes
		{
			get { return readOnlySelection; }
		}

		/// <summary>The node with the keyboard cursor: the last one clicked, moved to or selected.</summary>
		public TreeNodeAdv CurrentNode
		{
			get { return currentNode; }
		}

		/// <summary>The anchor of a Shift range selection.</summary>
		protected TreeNodeAdv SelectionStart
		{
			get { return selectionStart; }
		}

		/// <summary>Where the item dragged over the tree would land; Node is null outside a drag or over empty space.</summary>
		public DropPosition DropPosition
		{
			get { return dropPosition; }
		}

		public Color DragDropMarkColor
		{
			get { return dragDropMarkColor; }
			set { dragDropMarkColor = value; Invalidate(); }
		}

		public Color LineColor
		{
			get { return lineColor; }
			set { lineColor = value; Invalidate(); }
		}

		public IToolTipProvider DefaultToolTipProvider
		{
			get { return toolTipProvider; }
			set
			{
				toolTipProvider = value;
				toolTipNode = null;
				if (toolTip != null)
					toolTip.SetToolTip(this, null);
			}
		}

		/// <summary>
		/// Row height follows the font in this stub (a 13-pixel font gives max(13,16) + 4 = 20),
		/// while the library's RowHeight is a settable property defaulting to 16.
		/// </summary>
		private int RowHeight
		{
			get { return Math.Max(Font.Height, 16) + 4; }
		}

		#endregion

		#region Selection rules (overridable)

		/// <summary>Asked before a node joins an existing selection (Ctrl+click, Shift range); when refused the
		/// node is selected alone.</summary>
		public virtual bool IsSelectionAllowedForNode(TreeNodeAdv node)
		{
			return true;
		}

		/// <summary>Asked before a Shift range is selected from SelectionStart to the node.</summary>
		public virtual bool CanSelectFullRangeToNode(TreeNodeAdv node)
		{
			return selectionStart != null;
		}

		#endregion

		#region Update

		public void BeginUpdate()
		{
			updateCount++;
		}

		/// <summary>Ends one BeginUpdate; the last one lays the rows out again, repaints and raises a selection
		/// change held back meanwhile.</summary>
		public void EndUpdate()
		{
			if (updateCount == 0)
				return;
			if (--updateCount > 0)
				return;
			FullUpdate();
			if (selectionChangePending)
			{
				selectionChangePending = false;
				OnSelectionChanged();
			}
		}

		internal void FullUpdate()
		{
			rowsDirty = true;
			if (updateCount > 0)
				return;
			EnsureRows();
			int width = 0;
			foreach (TreeNodeAdv node in rows)
				width = Math.Max(width, RowContentRight(node));
			AutoScrollMinSize = new Size(width + 2, rows.Count * RowHeight);
			Invalidate();
		}

		private void EnsureRows()
		{
			if (!rowsDirty)
				return;
			rows.Clear();
			AddRows(root);
			rowsDirty = false;
		}

		private void AddRows(TreeNodeAdv parent)
		{
			foreach (TreeNodeAdv child in parent.children)
			{
				rows.Add(child);
				if (child.isExpanded)
					AddRows(child);
			}
		}

		#endregion

		#region Model following

		private TreeNodeAdv CreateRoot()
		{
			TreeNodeAdv r = new TreeNodeAdv(this, null);
			r.isExpanded = true;
			return r;
		}

		private void Unsubscribe(TreeModel m)
		{
			m.NodeInserted -= OnModelNodeInserted;
			m.NodeRemoved -= OnModelNodeRemoved;
			m.NodeChanged -= OnModelNodeChanged;
			m.StructureChanged -= OnModelStructureChanged;
		}

		private TreeNodeAdv CreateSubtree(Node node)
		{
			TreeNodeAdv adv = new TreeNodeAdv(this, node);
			map[node] = adv;
			AddChildren(adv, node);
			return adv;
		}

		private void AddChildren(TreeNodeAdv adv, Node node)
		{
			foreach (Node child in node.Nodes)
			{
				TreeNodeAdv c = CreateSubtree(child);
				c.Parent = adv;
				adv.children.Add(c);
			}
		}

		/// <summary>Forgets a removed subtree: its nodes leave the selection and every reference held here.</summary>
		private void DetachSubtree(TreeNodeAdv adv)
		{
			map.Remove((Node)adv.Tag);
			if (selection.Remove(adv))
				RaiseSelectionChanged();
			if (currentNode == adv)
				currentNode = null;
			if (selectionStart == adv)
				selectionStart = null;
			if (mouseDownNode == adv)
				mouseDownNode = null;
			if (pendingClickNode == adv)
				pendingClickNode = null;
			if (dropPosition.Node == adv)
				dropPosition = new DropPosition();
			if (editNode == adv)
				EndEdit(false, false);
			foreach (TreeNodeAdv child in adv.children)
				DetachSubtree(child);
		}

		private void OnModelNodeInserted(object sender, TreeModelEventArgs e)
		{
			TreeNodeAdv parent;
			if (!map.TryGetValue(e.Parent, out parent))
				return;
			TreeNodeAdv adv = CreateSubtree(e.Node);
			adv.Parent = parent;
			parent.children.Insert(Math.Min(e.Index, parent.children.Count), adv);
			FullUpdate();
		}

		private void OnModelNodeRemoved(object sender, TreeModelEventArgs e)
		{
			TreeNodeAdv adv;
			if (!map.TryGetValue(e.Node, out adv))
				return;
			adv.Parent.children.Remove(adv);
			DetachSubtree(adv);
			adv.Parent = null;
			FullUpdate();
		}

		private void OnModelStructureChanged(object sender, TreeModelEventArgs e)
		{
			TreeNodeAdv parent;
			if (!map.TryGetValue(e.Parent, out parent))
				return;
			foreach (TreeNodeAdv child in parent.children.ToArray())
			{
				DetachSubtree(child);
				child.Parent = null;
			}
			parent.children.Clear();
			AddChildren(parent, e.Parent);
			FullUpdate();
		}

		private void OnModelNodeChanged(object sender, TreeModelEventArgs e)
		{
			FullUpdate();
		}

		#endregion

		#region Expand, selection

		internal void SetExpanded(TreeNodeAdv node, bool value)
		{
			if (node == root || node.isExpanded == value)
				return;
			node.isExpanded = value;
			if (!value && editNode != null && IsAncestor(node, editNode))
				EndEdit(false, false);
			FullUpdate();
			if (value)
			{
				if (Expanded != null)
					Expanded(this, new TreeViewAdvEventArgs(node));
			}
			else if (Collapsed != null)
				Collapsed(this, new TreeViewAdvEventArgs(node));
		}

		private static bool IsAncestor(TreeNodeAdv ancestor, TreeNodeAdv node)
		{
			for (TreeNodeAdv p = node.Parent; p != null; p = p.Parent)
				if (p == ancestor)
					return true;
			return false;
		}

		internal bool IsNodeSelected(TreeNodeAdv node)
		{
			return selection.Contains(node);
		}

		internal void SetNodeSelected(TreeNodeAdv node, bool value)
		{
			if (value)
			{
				if (selection.Contains(node))
					return;
				if (selectionMode == TreeSelectionMode.Single)
					selection.Clear();
				selection.Add(node);
				currentNode = node;
				if (selectionStart == null)
					selectionStart = node;
				RaiseSelectionChanged();
			}
			else if (selection.Remove(node))
				RaiseSelectionChanged();
		}

		private void RaiseSelectionChanged()
		{
			Invalidate();
			if (updateCount > 0)
				selectionChangePending = true;
			else
				OnSelectionChanged();
		}

		private void OnSelectionChanged()
		{
			if (SelectionChanged != null)
				SelectionChanged(this, EventArgs.Empty);
		}

		/// <summary>Ctrl+click: removes a selected node, or adds one the rules allow (else selects it alone).</summary>
		private void ToggleNode(TreeNodeAdv node)
		{
			if (node.IsSelected)
			{
				if (selection.Count > 1)
				{
					selection.Remove(node);
					currentNode = node;
					RaiseSelectionChanged();
				}
				return;
			}
			if (!IsSelectionAllowedForNode(node))
			{
				SelectedNode = node;
				return;
			}
			selection.Add(node);
			currentNode = node;
			selectionStart = node;
			RaiseSelectionChanged();
		}

		/// <summary>Shift: selects the visible nodes from the anchor to the node that are on the anchor's level
		/// and allowed by IsSelectionAllowedForNode.</summary>
		private void SelectRange(TreeNodeAdv node)
		{
			EnsureRows();
			int from = rows.IndexOf(selectionStart);
			int to = rows.IndexOf(node);
			if (from < 0 || to < 0 || !CanSelectFullRangeToNode(node))
			{
				SelectedNode = node;
				return;
			}
			TreeNodeAdv anchor = selectionStart;
			selection.Clear();
			selection.Add(anchor);
			int step = to >= from ? 1 : -1;
			for (int i = from + step; i != to + step; i += step)
			{
				TreeNodeAdv n = rows[i];
				if (n.Level == anchor.Level && (n == node || IsSelectionAllowedForNode(n)))
					selection.Add(n);
			}
			currentNode = node;
			ScrollIntoView(node);
			RaiseSelectionChanged();
		}

		private void ScrollIntoView(TreeNodeAdv node)
		{
			if (updateCount > 0)
				return;
			EnsureRows();
			int index = rows.IndexOf(node);
			if (index < 0)
				return;
			int rh = RowHeight;
			int top = index * rh;
			int viewTop = -AutoScrollPosition.Y;
			int viewHeight = ClientSize.Height;
			if (top < viewTop)
				AutoScrollPosition = new Point(-AutoScrollPosition.X, top);
			else if (top + rh > viewTop + viewHeight && viewHeight > rh)
				AutoScrollPosition = new Point(-AutoScrollPosition.X, top + rh - viewHeight);
		}

		#endregion

		#region Geometry

		private TreeNodeAdv GetNodeAt(Point p)
		{
			EnsureRows();
			int y = p.Y - AutoScrollPosition.Y;
			if (y < 0)
				return null;
			int index = y / RowHeight;
			return index < rows.Count ? rows[index] : null;
		}

		private int RowTop(TreeNodeAdv node)
		{
			EnsureRows();
			int index = rows.IndexOf(node);
			return index < 0 ? -1 : index * RowHeight + AutoScrollPosition.Y;
		}

		private int NodeLeft(TreeNodeAdv node)
		{
			return AutoScrollPosition.X + (node.Level - 1) * Indent;
		}

		private bool IsOnGlyph(TreeNodeAdv node, int x)
		{
			int left = NodeLeft(node);
			return node.children.Count > 0 && x >= left && x < left + Indent;
		}

		/// <summary>Places each node control of a row, left to right, for a row whose top is at y.</summary>
		private List<KeyValuePair<NodeControl, Rectangle>> LayoutRow(TreeNodeAdv node, int y)
		{
			List<KeyValuePair<NodeControl, Rectangle>> result = new List<KeyValuePair<NodeControl, Rectangle>>();
			int x = NodeLeft(node) + Indent;
			int rh = RowHeight;
			foreach (NodeControl nc in nodeControls)
			{
				x += nc.LeftMargin;
				Size size = nc.MeasureSize(node, Font);
				result.Add(new KeyValuePair<NodeControl, Rectangle>(nc, new Rectangle(x, y, size.Width, rh)));
				x += size.Width;
			}
			return result;
		}

		private int RowContentRight(TreeNodeAdv node)
		{
			List<KeyValuePair<NodeControl, Rectangle>> parts = LayoutRow(node, 0);
			int right = NodeLeft(node) + Indent - AutoScrollPosition.X;
			return parts.Count == 0 ? right : parts[parts.Count - 1].Value.Right - AutoScrollPosition.X;
		}

		protected TreeNodeAdvMouseEventArgs CreateMouseArgs(MouseEventArgs e)
		{
			return new TreeNodeAdvMouseEventArgs(e, GetNodeAt(e.Location));
		}

		#endregion

		#region Mouse

		protected override void OnMouseDown(MouseEventArgs e)
		{
			if (!Focused)
				Focus();
			TreeNodeAdv node = GetNodeAt(e.Location);
			if (node != null)
			{
				if (e.Button == MouseButtons.Left && IsOnGlyph(node, e.X))
					node.IsExpanded = !node.IsExpanded;
				else if (e.Button == MouseButtons.Left)
				{
					bool multi = selectionMode == TreeSelectionMode.Multi;
					if (multi && (ModifierKeys & Keys.Control) != 0)
						ToggleNode(node);
					else if (multi && (ModifierKeys & Keys.Shift) != 0)
						SelectRange(node);
					else if (node.IsSelected && selection.Count > 1)
					{
						// Keeps the selection for a drag; a click without a drag selects the node alone on mouse up.
						pendingClickNode = node;
						currentNode = node;
					}
					else
						SelectedNode = node;
					mouseDownNode = node;
					mouseDownPoint = e.Location;
				}
				else if (e.Button == MouseButtons.Right)
				{
					if (!node.IsSelected)
						SelectedNode = node;
					else
						currentNode = node;
				}
			}
			base.OnMouseDown(e);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			if (mouseDownNode != null && (e.Button & MouseButtons.Left) != 0)
			{
				Size drag = SystemInformation.DragSize;
				if (Math.Abs(e.X - mouseDownPoint.X) > drag.Width / 2 || Math.Abs(e.Y - mouseDownPoint.Y) > drag.Height / 2)
				{
					TreeNodeAdv node = mouseDownNode;
					mouseDownNode = null;
					pendingClickNode = null;
					if (node.IsSelected && ItemDrag != null)
						ItemDrag(this, new ItemDragEventArgs(MouseButtons.Left, selection.ToArray()));
				}
			}
			UpdateToolTip(e.Location);
			base.OnMouseMove(e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			if (pendingClickNode != null && GetNodeAt(e.Location) == pendingClickNode)
				SelectedNode = pendingClickNode;
			pendingClickNode = null;
			mouseDownNode = null;
			base.OnMouseUp(e);
		}

		protected override void OnMouseDoubleClick(MouseEventArgs e)
		{
			TreeNodeAdv node = GetNodeAt(e.Location);
			if (node != null && e.Button == MouseButtons.Left && node.children.Count > 0 && !IsOnGlyph(node, e.X))
				node.IsExpanded = !node.IsExpanded;
			base.OnMouseDoubleClick(e);
		}

		private void UpdateToolTip(Point p)
		{
			if (toolTipProvider == null)
				return;
			TreeNodeAdv node = GetNodeAt(p);
			if (node == toolTipNode)
				return;
			toolTipNode = node;
			string text = null;
			if (node != null)
				foreach (KeyValuePair<NodeControl, Rectangle> part in LayoutRow(node, RowTop(node)))
					if (part.Value.Contains(p))
						text = toolTipProvider.GetToolTip(node, part.Key);
			if (toolTip == null)
				toolTip = new ToolTip();
			toolTip.SetToolTip(this, text);
		}

		#endregion

		#region Keyboard

		protected override bool IsInputKey(Keys keyData)
		{
			switch (keyData & Keys.KeyCode)
			{
				case Keys.Up:
				case Keys.Down:
				case Keys.Left:
				case Keys.Right:
				case Keys.Home:
				case Keys.End:
					return true;
			}
			return base.IsInputKey(keyData);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			if (e.Handled)
				return;
			EnsureRows();
			if (rows.Count == 0)
				return;
			int index = currentNode == null ? -1 : rows.IndexOf(currentNode);
			TreeNodeAdv target = null;
			bool range = false;
			switch (e.KeyCode)
			{
				case Keys.Down:
					target = rows[Math.Min(index + 1, rows.Count - 1)];
					range = true;
					break;
				case Keys.Up:
					target = rows[Math.Max(index - 1, 0)];
					range = true;
					break;
				case Keys.Home:
					target = rows[0];
					range = true;
					break;
				case Keys.End:
					target = rows[rows.Count - 1];
					range = true;
					break;
				case Keys.Left:
					if (currentNode != null)
					{
						if (currentNode.isExpanded && currentNode.children.Count > 0)
							currentNode.IsExpanded = false;
						else if (currentNode.Parent != root && currentNode.Parent != null)
							target = currentNode.Parent;
					}
					break;
				case Keys.Right:
					if (currentNode != null && currentNode.children.Count > 0)
					{
						if (!currentNode.isExpanded)
							currentNode.IsExpanded = true;
						else
							target = currentNode.children[0];
					}
					break;
				default:
					return;
			}
			e.Handled = true;
			if (target == null)
				return;
			if (range && e.Shift && selectionMode == TreeSelectionMode.Multi && selectionStart != null)
				SelectRange(target);
			else
				SelectedNode = target;
		}

		/// <summary>Incremental search: letters typed within a second of each other select the next node whose
		/// value (of a node control with IncrementalSearchEnabled) starts with them.</summary>
		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			base.OnKeyPress(e);
			if (e.Handled || char.IsControl(e.KeyChar))
				return;
			BindableControl searchControl = null;
			foreach (NodeControl nc in nodeControls)
			{
				BindableControl bc = nc as BindableControl;
				if (bc != null && bc.IncrementalSearchEnabled)
				{
					searchControl = bc;
					break;
				}
			}
			if (searchControl == null)
				return;
			DateTime now = DateTime.Now;
			if ((now - lastSearchKey).TotalMilliseconds > 1000)
				searchText = string.Empty;
			lastSearchKey = now;
			searchText += e.KeyChar;
			EnsureRows();
			if (rows.Count == 0)
				return;
			int start = currentNode == null ? 0 : rows.IndexOf(currentNode);
			if (start < 0)
				start = 0;
			// A first letter looks past the current node; further letters may keep it.
			int offset = searchText.Length == 1 ? 1 : 0;
			for (int i = 0; i < rows.Count; i++)
			{
				TreeNodeAdv n = rows[(start + offset + i) % rows.Count];
				object value = searchControl.GetValue(n);
				if (value != null && value.ToString().StartsWith(searchText, StringComparison.CurrentCultureIgnoreCase))
				{
					SelectedNode = n;
					break;
				}
			}
			e.Handled = true;
		}

		#endregion

		#region Drag and drop

		/// <summary>Starts dragging the selected nodes, as a TreeNodeAdv[], and returns when the drop is over.</summary>
		public void DoDragDropSelectedNodes(DragDropEffects allowedEffects)
		{
			if (selection.Count == 0)
				return;
			try
			{
				DoDragDrop(selection.ToArray(), allowedEffects);
			}
			finally
			{
				ClearDropPosition();
			}
		}

		protected override void OnDragEnter(DragEventArgs e)
		{
			UpdateDropPosition(e);
			base.OnDragEnter(e);
		}

		protected override void OnDragOver(DragEventArgs e)
		{
			UpdateDropPosition(e);
			base.OnDragOver(e);
		}

		protected override void OnDragLeave(EventArgs e)
		{
			ClearDropPosition();
			base.OnDragLeave(e);
		}

		protected override void OnDragDrop(DragEventArgs e)
		{
			UpdateDropPosition(e);
			base.OnDragDrop(e);
			ClearDropPosition();
		}

		private void UpdateDropPosition(DragEventArgs e)
		{
			Point p = PointToClient(new Point(e.X, e.Y));
			int rh = RowHeight;
			// Near the top or bottom edge the tree scrolls by a row so far nodes can be reached.
			if (p.Y < rh / 2 && AutoScrollPosition.Y < 0)
				AutoScrollPosition = new Point(-AutoScrollPosition.X, Math.Max(0, -AutoScrollPosition.Y - rh));
			else if (p.Y > ClientSize.Height - rh / 2)
				AutoScrollPosition = new Point(-AutoScrollPosition.X, -AutoScrollPosition.Y + rh);
			DropPosition dp = new DropPosition();
			dp.Node = GetNodeAt(p);
			if (dp.Node != null)
			{
				int dy = (p.Y - AutoScrollPosition.Y) % rh;
				dp.Position = dy < rh / 4 ? NodePosition.Before : dy >= rh - rh / 4 ? NodePosition.After : NodePosition.Inside;
			}
			if (dp.Node != dropPosition.Node || dp.Position != dropPosition.Position)
			{
				dropPosition = dp;
				Invalidate();
			}
		}

		private void ClearDropPosition()
		{
			if (dropPosition.Node == null)
				return;
			dropPosition = new DropPosition();
			Invalidate();
		}

		#endregion

		#region Editing

		internal void ShowEditor(EditableControl owner, TreeNodeAdv node, Control newEditor)
		{
			EndEdit(false, false);
			ScrollIntoView(node);
			int top = RowTop(node);
			Rectangle bounds = Rectangle.Empty;
			if (top >= 0)
				foreach (KeyValuePair<NodeControl, Rectangle> part in LayoutRow(node, top))
					if (part.Key == owner)
						bounds = part.Value;
			if (bounds.IsEmpty)
			{
				newEditor.Dispose();
				return;
			}
			editOwner = owner;
			editNode = node;
			editor = newEditor;
			editor.Bounds = new Rectangle(bounds.X, bounds.Y, Math.Max(bounds.Width + 30, 80), bounds.Height);
			editor.KeyDown += OnEditorKeyDown;
			editor.LostFocus += OnEditorLostFocus;
			Controls.Add(editor);
			editor.Focus();
			TextBox box = editor as TextBox;
			if (box != null)
				box.SelectAll();
		}

		private void OnEditorKeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Escape)
			{
				e.Handled = true;
				e.SuppressKeyPress = true;
				EndEdit(e.KeyCode == Keys.Enter, true);
			}
		}

		private void OnEditorLostFocus(object sender, EventArgs e)
		{
			// Ends the edit once the focus has settled, so the owner sees where it went.
			Control lost = (Control)sender;
			BeginInvoke((MethodInvoker)delegate
			{
				if (editor == lost)
					EndEdit(true, false);
			});
		}

		/// <summary>Closes the editor; with apply the owner writes the value back. With focusTree the tree takes
		/// the focus first (Enter and Escape keys).</summary>
		private void EndEdit(bool apply, bool focusTree)
		{
			if (editor == null)
				return;
			Control ed = editor;
			EditableControl owner = editOwner;
			TreeNodeAdv node = editNode;
			editor = null;
			editOwner = null;
			editNode = null;
			ed.KeyDown -= OnEditorKeyDown;
			ed.LostFocus -= OnEditorLostFocus;
			if (focusTree)
				Focus();
			Controls.Remove(ed);
			try
			{
				if (apply && node.Tag != null && map.ContainsKey((Node)node.Tag))
					owner.ApplyChanges(node, ed);
			}
			finally
			{
				ed.Dispose();
				Invalidate();
			}
		}

		#endregion

		#region Painting

		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			using (SolidBrush back = new SolidBrush(BackColor))
				g.FillRectangle(back, e.ClipRectangle);
			EnsureRows();
			int rh = RowHeight;
			int oy = AutoScrollPosition.Y;
			int first = Math.Max(0, (e.ClipRectangle.Top - oy) / rh);
			int last = Math.Min(rows.Count - 1, (e.ClipRectangle.Bottom - oy) / rh);
			using (Pen linePen = new Pen(lineColor))
			{
				linePen.DashStyle = DashStyle.Dot;
				for (int i = first; i <= last; i++)
					DrawRow(g, rows[i], oy + i * rh, linePen);
			}
			DrawDropMark(g);
			base.OnPaint(e);
		}

		private void DrawRow(Graphics g, TreeNodeAdv node, int top, Pen linePen)
		{
			int rh = RowHeight;
			int left = NodeLeft(node);
			int midY = top + rh / 2;
			int cx = left + Indent / 2;
			TreeNodeAdv parent = node.Parent;
			bool hasNext = parent != null && node.Index < parent.children.Count - 1;
			bool firstTop = parent == root && node.Index == 0;

			g.DrawLine(linePen, cx, firstTop ? midY : top, cx, hasNext ? top + rh : midY);
			g.DrawLine(linePen, cx, midY, left + Indent - 2, midY);
			for (TreeNodeAdv p = parent; p != null && p != root; p = p.Parent)
				if (p.Parent != null && p.Index < p.Parent.children.Count - 1)
				{
					int px = NodeLeft(p) + Indent / 2;
					g.DrawLine(linePen, px, top, px, top + rh);
				}

			if (node.children.Count > 0)
			{
				Rectangle box = new Rectangle(cx - GlyphSize / 2, midY - GlyphSize / 2, GlyphSize, GlyphSize);
				g.FillRectangle(SystemBrushes.Window, box);
				g.DrawRectangle(SystemPens.ControlDarkDark, box);
				g.DrawLine(SystemPens.ControlText, box.Left + 2, midY, box.Right - 2, midY);
				if (!node.isExpanded)
					g.DrawLine(SystemPens.ControlText, cx, box.Top + 2, cx, box.Bottom - 2);
			}

			bool selected = selection.Contains(node);
			Rectangle textArea = Rectangle.Empty;
			DrawContext context = new DrawContext();
			context.Graphics = g;
			context.Font = Font;
			context.Selected = selected;
			context.TreeFocused = Focused;
			foreach (KeyValuePair<NodeControl, Rectangle> part in LayoutRow(node, top))
			{
				if (part.Key is BaseTextControl)
				{
					textArea = textArea.IsEmpty ? part.Value : Rectangle.Union(textArea, part.Value);
					if (selected)
						using (SolidBrush sel = new SolidBrush(Focused ? SystemColors.Highlight : SystemColors.Control))
							g.FillRectangle(sel, part.Value);
				}
				context.Bounds = part.Value;
				part.Key.Draw(node, context);
			}
			if (node == currentNode && Focused && !textArea.IsEmpty)
				ControlPaint.DrawFocusRectangle(g, textArea);
		}

		private void DrawDropMark(Graphics g)
		{
			TreeNodeAdv node = dropPosition.Node;
			if (node == null)
				return;
			int top = RowTop(node);
			if (top < 0)
				return;
			int rh = RowHeight;
			int left = NodeLeft(node) + Indent;
			int right = Math.Max(RowContentRight(node) + AutoScrollPosition.X, left + 20);
			using (Pen pen = new Pen(dragDropMarkColor, 2))
			{
				switch (dropPosition.Position)
				{
					case NodePosition.Before:
						g.DrawLine(pen, left, top + 1, right, top + 1);
						break;
					case NodePosition.After:
						g.DrawLine(pen, left, top + rh - 1, right, top + rh - 1);
						break;
					default:
						g.DrawRectangle(pen, left, top + 1, right - left, rh - 2);
						break;
				}
			}
		}

		protected override void OnFontChanged(EventArgs e)
		{
			base.OnFontChanged(e);
			FullUpdate();
		}

		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus(e);
			Invalidate();
		}

		protected override void OnLostFocus(EventArgs e)
		{
			base.OnLostFocus(e);
			Invalidate();
		}

		#endregion

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (model != null)
					Unsubscribe(model);
				if (toolTip != null)
					toolTip.Dispose();
			}
			base.Dispose(disposing);
		}

		private sealed class NodeControlCollection : Collection<NodeControl>
		{
			private readonly TreeViewAdv tree;

			public NodeControlCollection(TreeViewAdv tree)
			{
				this.tree = tree;
			}

			protected override void InsertItem(int index, NodeControl item)
			{
				base.InsertItem(index, item);
				item.Parent = tree;
				tree.FullUpdate();
			}

			protected override void RemoveItem(int index)
			{
				this[index].Parent = null;
				base.RemoveItem(index);
				tree.FullUpdate();
			}

			protected override void SetItem(int index, NodeControl item)
			{
				this[index].Parent = null;
				base.SetItem(index, item);
				item.Parent = tree;
				tree.FullUpdate();
			}

			protected override void ClearItems()
			{
				foreach (NodeControl nc in this)
					nc.Parent = null;
				base.ClearItems();
				tree.FullUpdate();
			}
		}
	}
}
