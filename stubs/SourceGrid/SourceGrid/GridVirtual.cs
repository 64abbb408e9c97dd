// Stands in for SourceGrid.GridVirtual of the grid library (not served): the grid control itself. It paints the
// cells with their views, keeps fixed header rows on top, scrolls (vertically by rows), keeps the selection,
// raises the controllers' events and edits cells in place.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using DevAge.ComponentModel;
using SourceGrid.Cells;
using SourceGrid.Cells.Controllers;
using SourceGrid.Cells.Editors;
using ViewBase = SourceGrid.Cells.Views.ViewBase;
using SourceGrid.Selection;

namespace SourceGrid
{
	public abstract class GridVirtual : CustomScrollControl
	{
		readonly ControllerContainer controller = new ControllerContainer();
		readonly GridSelection selection;
		int fixedRows;
		ToolTip toolTip;
		string toolTipText = "";
		EditorControlBase editor;
		bool endingEdit;
		CellContext? mouseDownContext;
		bool mouseDownSelects;
		bool dragged;
		Position hot = Position.Empty;

		protected GridVirtual()
		{
			selection = new GridSelection(this);
			BackColor = SystemColors.Window;
			MinimumWidth = 10;
			OverrideCommonCmdKey = true;
		}

		internal abstract RowsBase RowsLayout { get; }
		internal abstract ColumnsBase ColumnsLayout { get; }
		internal abstract ICell GetCell(int row, int column);

		/// <summary>Controllers that receive the events of every cell.</summary>
		public ControllerContainer Controller { get { return controller; } }
		public IGridSelection Selection { get { return selection; } }
		public GridSelectionMode SelectionMode { get; set; }
		/// <summary>When true, the grid takes Tab, Shift+Tab, Enter and Escape (through OnKeyDown) before the form does.</summary>
		public bool OverrideCommonCmdKey { get; set; }
		/// <summary>The smallest width AutoSizeCells or the user's dragging gives a column.</summary>
		public int MinimumWidth { get; set; }

		/// <summary>How many rows at the top stay in place while the others scroll.</summary>
		public int FixedRows
		{
			get { return fixedRows; }
			set { fixedRows = Math.Max(0, value); OnLayoutChanged(); }
		}

		public string ToolTipText
		{
			get { return toolTipText; }
			set
			{
				toolTipText = value ?? "";
				if (toolTip == null && toolTipText.Length > 0)
					toolTip = new ToolTip();
				if (toolTip != null)
					toolTip.SetToolTip(this, toolTipText.Length > 0 ? toolTipText : null);
			}
		}

		#region Geometry
		internal int RowCount { get { return RowsLayout == null ? 0 : RowsLayout.ItemCount; } }
		internal int ColumnCount { get { return ColumnsLayout == null ? 0 : ColumnsLayout.ItemCount; } }
		internal int DefaultRowHeight { get { return Font.Height + 6; } }
		internal Range WholeRange { get { return new Range(0, 0, RowCount - 1, ColumnCount - 1); } }
		int VisibleFixedRows { get { return Math.Min(fixedRows, RowCount); } }
		int FirstScrollRow { get { return VisibleFixedRows + (VScrollShown ? VScrollBar.Value : 0); } }
		int HScrollValue { get { return HScrollShown ? HScrollBar.Value : 0; } }
		int RowHeight(int row) { return RowsLayout.GetHeight(row); }

		int FixedHeight
		{
			get
			{
				int height = 0;
				for (int r = 0; r < VisibleFixedRows; r++)
					height += RowHeight(r);
				return height;
			}
		}

		int RowTop(int row)
		{
			int y = DisplayRectangle.Top;
			if (row < VisibleFixedRows)
			{
				for (int r = 0; r < row; r++)
					y += RowHeight(r);
				return y;
			}
			y += FixedHeight;
			int first = FirstScrollRow;
			for (int r = first; r < row; r++)
				y += RowHeight(r);
			for (int r = row; r < first; r++)
				y -= RowHeight(r);
			return y;
		}

		int ColumnLeft(int column)
		{
			int x = DisplayRectangle.Left - HScrollValue;
			for (int c = 0; c < column; c++)
				x += ColumnsLayout.GetWidth(c);
			return x;
		}

		int SpanWidth(int column, int span)
		{
			int width = 0;
			for (int c = column; c < column + span && c < ColumnCount; c++)
				width += ColumnsLayout.GetWidth(c);
			return width;
		}

		int SpanOf(Position origin)
		{
			ICell cell = GetCell(origin.Row, origin.Column);
			return cell == null ? 1 : Math.Min(cell.ColumnSpan, ColumnCount - origin.Column);
		}

		/// <summary>The position of the cell that covers p: a cell to its left whose ColumnSpan reaches it, else p.</summary>
		internal Position OriginOf(Position p)
		{
			if (!WholeRange.Contains(p))
				return p;
			for (int c = p.Column; c >= 0; c--)
			{
				ICell cell = GetCell(p.Row, c);
				if (cell != null)
					return c + cell.ColumnSpan - 1 >= p.Column ? new Position(p.Row, c) : p;
			}
			return p;
		}

		internal Range CellRangeAt(Position p)
		{
			p = OriginOf(p);
			return new Range(p.Row, p.Column, p.Row, p.Column + SpanOf(p) - 1);
		}

		ICell CellAt(Position p)
		{
			p = OriginOf(p);
			return WholeRange.Contains(p) ? GetCell(p.Row, p.Column) : null;
		}

		/// <summary>The rectangle of the cell at position in client coordinates (scrolled out of view, it lies outside the display area).</summary>
		public Rectangle PositionToRectangle(Position position)
		{
			if (!WholeRange.Contains(position))
				return Rectangle.Empty;
			return new Rectangle(ColumnLeft(position.Column), RowTop(position.Row), SpanWidth(position.Column, SpanOf(position)), RowHeight(position.Row));
		}

		internal Position PointToPosition(Point point)
		{
			Rectangle area = DisplayRectangle;
			if (!area.Contains(point))
				return Position.Empty;
			int row = -1, y = area.Top;
			for (int r = 0; r < VisibleFixedRows && row < 0; y += RowHeight(r), r++)
				if (point.Y < y + RowHeight(r))
					row = r;
			for (int r = FirstScrollRow; r < RowCount && row < 0; y += RowHeight(r), r++)
				if (point.Y < y + RowHeight(r))
					row = r;
			int column = -1, x = area.Left - HScrollValue;
			for (int c = 0; c < ColumnCount && column < 0; x += ColumnsLayout.GetWidth(c), c++)
				if (point.X < x + ColumnsLayout.GetWidth(c))
					column = c;
			return row < 0 || column < 0 ? Position.Empty : OriginOf(new Position(row, column));
		}

		static void Classify(List<int> full, List<int> part, int index, int from, int to, int low, int high)
		{
			if (to <= low || from >= high)
				return;
			part.Add(index);
			if (from >= low && to <= high)
				full.Add(index);
		}

		/// <summary>The rows shown entirely (if none is, those shown in part); includeFixed adds the fixed rows.</summary>
		public List<int> GetVisibleRows(bool includeFixed)
		{
			Rectangle area = DisplayRectangle;
			List<int> full = new List<int>(), part = new List<int>();
			int y = area.Top;
			for (int r = 0; r < VisibleFixedRows; y += RowHeight(r), r++)
				if (includeFixed)
					Classify(full, part, r, y, y + RowHeight(r), area.Top, area.Bottom);
			int top = y;
			for (int r = FirstScrollRow; r < RowCount && y < area.Bottom; y += RowHeight(r), r++)
				Classify(full, part, r, y, y + RowHeight(r), top, area.Bottom);
			return full.Count > 0 ? full : part;
		}

		/// <summary>The columns shown entirely (if none is, those shown in part). The grid has no fixed columns.</summary>
		public List<int> GetVisibleColumns(bool includeFixed)
		{
			Rectangle area = DisplayRectangle;
			List<int> full = new List<int>(), part = new List<int>();
			int x = area.Left - HScrollValue;
			for (int c = 0; c < ColumnCount; x += ColumnsLayout.GetWidth(c), c++)
				Classify(full, part, c, x, x + ColumnsLayout.GetWidth(c), area.Left, area.Right);
			return full.Count > 0 ? full : part;
		}
		#endregion

		#region Layout and scrolling
		internal void OnLayoutChanged()
		{
			if (!IsLayoutSuspended)
				UpdateScrollBars();
			if (editor != null)
				editor.EditorControl.Bounds = EditorBounds(editor.Editing.Value.Position);
			Invalidate();
		}

		/// <summary>After count rows were inserted at index (count &gt; 0) or removed from it (count &lt; 0); count 0: columns changed.</summary>
		internal void OnRowsChanged(int index, int count)
		{
			if (count != 0)
				selection.OnRowsMoved(index, count);
			selection.Clip();
			if (!WholeRange.Contains(hot))
				hot = Position.Empty;
			OnLayoutChanged();
		}

		static int MaxValue(ScrollBar bar)
		{
			return Math.Max(bar.Minimum, bar.Maximum - bar.LargeChange + 1);
		}

		static void SetScroll(ScrollBar bar, int maximum, int largeChange, int smallChange)
		{
			int value = Math.Min(bar.Value, Math.Max(0, maximum - largeChange + 1));
			if (bar.Value != value)
				bar.Value = value;
			bar.Maximum = maximum;
			bar.LargeChange = largeChange;
			bar.SmallChange = smallChange;
		}

		/// <summary>
		/// Shows a scroll bar where the content does not fit. The vertical one counts scrolling rows: Maximum is
		/// their count - 1 and LargeChange the number that fits at the end, so its highest value shows the last row
		/// at the bottom. The horizontal one counts pixels.
		/// </summary>
		internal override void UpdateScrollBars()
		{
			if (RowsLayout == null || ColumnsLayout == null || IsLayoutSuspended)
				return;
			Rectangle inner = InnerRectangle;
			int vw = SystemInformation.VerticalScrollBarWidth, hh = SystemInformation.HorizontalScrollBarHeight;
			int totalWidth = ColumnsLayout.TotalWidth, totalHeight = 0, fixedHeight = FixedHeight;
			for (int r = 0; r < RowCount; r++)
				totalHeight += RowHeight(r);
			bool needV = false, needH = false;
			for (int pass = 0; pass < 2; pass++)
			{
				needH = totalWidth > inner.Width - (needV ? vw : 0);
				needV = totalHeight > inner.Height - (needH ? hh : 0);
			}
			PlaceScrollBars(needV, needH);
			Rectangle area = DisplayRectangle;
			if (needV)
			{
				int available = area.Height - fixedHeight, page = 0, sum = 0;
				for (int r = RowCount - 1; r >= VisibleFixedRows; r--)
				{
					sum += RowHeight(r);
					if (sum > available)
						break;
					page++;
				}
				SetScroll(VScrollBar, Math.Max(0, RowCount - VisibleFixedRows - 1), Math.Max(1, page), 1);
			}
			else
				SetScroll(VScrollBar, 0, 1, 1);
			if (needH)
				SetScroll(HScrollBar, totalWidth - 1, Math.Max(1, area.Width), 16);
			else
				SetScroll(HScrollBar, 0, 1, 1);
		}

		internal override void OnScrollPositionChanged()
		{
			EndEditing(false);
			Invalidate();
		}

		/// <summary>Scrolls the least that shows the cell entirely (as far as it fits).</summary>
		internal void ScrollIntoView(Position p)
		{
			if (!WholeRange.Contains(p))
				return;
			Rectangle area = DisplayRectangle;
			if (VScrollShown && p.Row >= VisibleFixedRows)
			{
				int first = FirstScrollRow;
				if (p.Row < first)
					first = p.Row;
				else
				{
					int available = area.Height - FixedHeight, sum = 0;
					for (int r = first; r <= p.Row; r++)
						sum += RowHeight(r);
					for (; sum > available && first < p.Row; first++)
						sum -= RowHeight(first);
				}
				VScrollBar.Value = Math.Min(first - VisibleFixedRows, MaxValue(VScrollBar));
			}
			if (HScrollShown)
			{
				int left = ColumnLeft(p.Column) + HScrollBar.Value - area.Left;
				int right = left + SpanWidth(p.Column, SpanOf(p));
				int value = HScrollBar.Value;
				if (right > value + area.Width)
					value = right - area.Width;
				if (left < value)
					value = left;
				HScrollBar.Value = Math.Max(0, Math.Min(value, MaxValue(HScrollBar)));
			}
		}

		internal void ResizeColumnByUser(int column, int width)
		{
			ColumnsLayout.SetWidth(column, Math.Max(MinimumWidth, width));
		}

		ViewBase ViewOf(ICell cell)
		{
			return (cell == null ? null : cell.View as ViewBase) ?? Cells.Views.Cell.Default;
		}

		internal int MeasureRowHeight(int row)
		{
			int height = 0;
			for (int c = 0; c < ColumnCount; c++)
			{
				ICell cell = GetCell(row, c);
				if (cell != null)
					height = Math.Max(height, ViewOf(cell).Measure(cell, Font).Height);
			}
			return height;
		}

		/// <summary>Gives every column the width of its widest single-column cell and every row the height of its tallest cell.</summary>
		public void AutoSizeCells()
		{
			SuspendLayout();
			try
			{
				for (int c = 0; c < ColumnCount; c++)
				{
					int width = 0;
					for (int r = 0; r < RowCount; r++)
					{
						ICell cell = GetCell(r, c);
						if (cell != null && cell.ColumnSpan == 1)
							width = Math.Max(width, ViewOf(cell).Measure(cell, Font).Width);
					}
					if (width > 0)
						ColumnsLayout.SetWidth(c, Math.Max(width, MinimumWidth));
				}
				for (int r = 0; r < RowCount; r++)
					RowsLayout.AutoSizeRow(r);
			}
			finally
			{
				ResumeLayout();
			}
		}
		#endregion

		#region Painting
		public void InvalidateCell(Position position)
		{
			if (IsLayoutSuspended)
				return;
			Rectangle r = PositionToRectangle(OriginOf(position));
			if (!r.IsEmpty)
				Invalidate(r);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			using (SolidBrush brush = new SolidBrush(BackColor))
				g.FillRectangle(brush, ClientRectangle);
			Rectangle area = DisplayRectangle;
			if (area.Width > 0 && area.Height > 0 && ColumnCount > 0)
			{
				GraphicsState state = g.Save();
				g.SetClip(area);
				int y = area.Top;
				for (int r = 0; r < VisibleFixedRows; y += RowHeight(r), r++)
					PaintRow(g, r, y, area);
				g.SetClip(Rectangle.FromLTRB(area.Left, Math.Min(y, area.Bottom), area.Right, area.Bottom));
				for (int r = FirstScrollRow; r < RowCount && y < area.Bottom; y += RowHeight(r), r++)
					PaintRow(g, r, y, area);
				g.Restore(state);
			}
			base.OnPaint(e);
		}

		void PaintRow(Graphics g, int row, int y, Rectangle area)
		{
			int x = area.Left - HScrollValue;
			for (int c = 0; c < ColumnCount;)
			{
				ICell cell = GetCell(row, c);
				int span = cell == null ? 1 : Math.Min(cell.ColumnSpan, ColumnCount - c);
				int width = SpanWidth(c, span);
				Rectangle r = new Rectangle(x, y, width, RowHeight(row));
				if (width > 0 && r.Right > area.Left && r.Left < area.Right)
					PaintCell(g, r, new Position(row, c), cell);
				x += width;
				c += span;
			}
		}

		void PaintCell(Graphics g, Rectangle r, Position p, ICell cell)
		{
			ViewOf(cell).Draw(g, r, cell, Font, p == hot);
			if (cell != null && selection.IsSelectedCell(p) && CanFocusCell(p))
				using (SolidBrush brush = new SolidBrush(Color.FromArgb(80, SystemColors.Highlight)))
					g.FillRectangle(brush, r);
			if (p == selection.ActivePosition)
				using (Pen pen = new Pen(Focused ? SystemColors.Highlight : SystemColors.ControlDark, 2))
					g.DrawRectangle(pen, r.X + 1, r.Y + 1, r.Width - 2, r.Height - 2);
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

		#region Cells and controllers
		void Raise(CellContext context, Action<ControllerBase> action)
		{
			if (context.Cell == null)
				return;
			foreach (ControllerBase c in context.Cell.Controller.Items)
				action(c);
			foreach (ControllerBase c in controller.Items)
				action(c);
		}

		CellContext ContextAt(Position p)
		{
			p = OriginOf(p);
			return new CellContext(this, p, WholeRange.Contains(p) ? GetCell(p.Row, p.Column) : null);
		}

		/// <summary>
		/// A cell can be made active or selected by the user unless it is a header (Cells.ColumnHeader) or it or the
		/// grid has a controller that forbids it (Unselectable).
		/// </summary>
		internal bool CanFocusCell(Position p)
		{
			ICell cell = CellAt(p);
			if (cell == null || cell is Cells.ColumnHeader)
				return false;
			foreach (ControllerBase c in cell.Controller.Items)
				if (!c.CanReceiveFocus)
					return false;
			foreach (ControllerBase c in controller.Items)
				if (!c.CanReceiveFocus)
					return false;
			return true;
		}

		internal void ChangeCellValue(Cell cell, object value)
		{
			CellContext context = new CellContext(this, cell.Position, cell);
			ValueEventArgs e = new ValueEventArgs(value);
			Raise(context, c => c.OnValueChanging(context, e));
			cell.StoreValue(e.Value);
			InvalidateCell(context.Position);
		}

		internal void DetachCell(Cell cell)
		{
			if (cell == null)
				return;
			if (IsEditing(cell))
				EndEditing(true);
			if (cell.Position == hot)
				hot = Position.Empty;
			cell.Grid = null;
			cell.Row = null;
		}

		internal virtual void OnColumnSpanChanged(Cell cell)
		{
			Invalidate();
		}
		#endregion

		#region Editing
		internal bool IsEditingSomething { get { return editor != null; } }

		internal bool IsEditing(ICell cell)
		{
			return editor != null && cell != null && editor.Editing.Value.Cell == cell;
		}

		Rectangle EditorBounds(Position p)
		{
			return Rectangle.Intersect(PositionToRectangle(p), DisplayRectangle);
		}

		bool StartEditingBy(Position p, EditableMode mode, char? typed)
		{
			Cell cell = CellAt(p) as Cell;
			EditorControlBase cellEditor = cell == null ? null : cell.Editor as EditorControlBase;
			if (cellEditor == null || (cellEditor.EditableMode & mode) == 0 || !CanFocusCell(p))
				return false;
			return StartEditing(OriginOf(p), typed);
		}

		bool StartEditing(Position p, char? typed)
		{
			EndEditing(false);
			// Ending the previous edit may have rebuilt the cells, so the cell is looked up again.
			Cell cell = CellAt(p) as Cell;
			EditorControlBase cellEditor = cell == null ? null : cell.Editor as EditorControlBase;
			if (cellEditor == null)
				return false;
			if (selection.ActivePosition != p)
				selection.Focus(p, false);
			ScrollIntoView(p);
			CellContext context = new CellContext(this, p, cell);
			Control control = cellEditor.EditorControl;
			control.Visible = false;
			if (control.Parent != this)
				Controls.Add(control);
			control.Bounds = EditorBounds(p);
			editor = cellEditor;
			cellEditor.StartingEdit(context, typed);
			control.Leave += OnEditorLeave;
			control.Visible = true;
			control.BringToFront();
			cellEditor.FocusControl();
			Raise(context, c => c.OnEditStarted(context, EventArgs.Empty));
			return true;
		}

		void OnEditorLeave(object sender, EventArgs e)
		{
			// Focus is on its way elsewhere. The edit ends once it has arrived (a click on the grid ends it first,
			// in OnMouseDown); if it went to another control, the grid does not take it back.
			EditorControlBase leaving = editor;
			if (leaving != null && sender == leaving.EditorControl && IsHandleCreated)
				BeginInvoke((MethodInvoker)delegate
				{
					if (editor == leaving && !leaving.EditorControl.ContainsFocus)
						EndEditing(false, false);
				});
		}

		/// <summary>
		/// Ends the edit under way: keyboard focus comes back to the grid if the editor had it, the edited value is
		/// stored unless cancel, the editor is hidden and the controllers get OnEditEnded.
		/// </summary>
		internal void EndEditing(bool cancel)
		{
			EndEditing(cancel, true);
		}

		void EndEditing(bool cancel, bool refocus)
		{
			if (editor == null || endingEdit)
				return;
			endingEdit = true;
			try
			{
				EditorControlBase ending = editor;
				Control control = ending.EditorControl;
				if (refocus && control.ContainsFocus)
					Focus();
				if (!cancel)
					ending.ApplyEdit();
				CellContext context = ending.Editing.Value;
				ending.Editing = null;
				editor = null;
				control.Leave -= OnEditorLeave;
				control.Visible = false;
				Controls.Remove(control);
				Raise(context, c => c.OnEditEnded(context, EventArgs.Empty));
			}
			finally
			{
				endingEdit = false;
			}
		}
		#endregion

		#region Keyboard
		Position FirstFocusable()
		{
			for (int r = VisibleFixedRows; r < RowCount; r++)
				for (int c = 0; c < ColumnCount; c++)
					if (CanFocusCell(new Position(r, c)))
						return OriginOf(new Position(r, c));
			return Position.Empty;
		}

		/// <summary>Moves the active cell to the next cell the user can select in the direction; extend selects up to it.</summary>
		bool MoveActive(int dRow, int dColumn, bool extend)
		{
			Position from = selection.ActivePosition;
			if (from == Position.Empty)
			{
				// No active cell yet: the first selected cell becomes active, else the first cell the user may select.
				RangeRegion region = selection.GetSelectionRegion();
				Position first = region.Count > 0 && CanFocusCell(region[0].Start) ? region[0].Start : FirstFocusable();
				return first != Position.Empty && selection.Focus(first, region.Count == 0);
			}
			int row = from.Row, column = dColumn > 0 ? from.Column + SpanOf(from) - 1 : from.Column;
			while (true)
			{
				row += dRow;
				column += dColumn;
				if (!WholeRange.Contains(new Position(row, column)))
					return false;
				Position p = OriginOf(new Position(row, column));
				if (p != from && CanFocusCell(p))
				{
					if (extend)
						selection.ExtendTo(p);
					else
						selection.Focus(p, true);
					return true;
				}
			}
		}

		protected override bool IsInputKey(Keys keyData)
		{
			switch (keyData & Keys.KeyCode)
			{
				case Keys.Up:
				case Keys.Down:
				case Keys.Left:
				case Keys.Right:
				case Keys.PageUp:
				case Keys.PageDown:
					return true;
			}
			return base.IsInputKey(keyData);
		}

		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			if (OverrideCommonCmdKey && (keyData == Keys.Tab || keyData == (Keys.Shift | Keys.Tab) || keyData == Keys.Return || keyData == Keys.Escape))
			{
				KeyEventArgs e = new KeyEventArgs(keyData);
				OnKeyDown(e);
				if (e.Handled)
					return true;
			}
			return base.ProcessCmdKey(ref msg, keyData);
		}

		/// <summary>
		/// While editing: Enter stores the edit, Escape drops it, Tab stores it and moves right (Shift: left).
		/// Otherwise arrows and Page Up/Down move the active cell (Shift extends the selection), Tab moves right or
		/// left, F2 starts an edit.
		/// </summary>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			if (e.Handled)
				return;
			if (editor != null)
			{
				switch (e.KeyCode)
				{
					case Keys.Return: EndEditing(false); break;
					case Keys.Escape: EndEditing(true); break;
					case Keys.Tab: EndEditing(false); MoveActive(0, e.Shift ? -1 : 1, false); break;
					default: return;
				}
				e.Handled = true;
				return;
			}
			int page = VScrollShown ? VScrollBar.LargeChange : RowCount;
			switch (e.KeyCode)
			{
				case Keys.Up: MoveActive(-1, 0, e.Shift); break;
				case Keys.Down: MoveActive(1, 0, e.Shift); break;
				case Keys.Left: MoveActive(0, -1, e.Shift); break;
				case Keys.Right: MoveActive(0, 1, e.Shift); break;
				case Keys.PageUp: for (int i = 0; i < page && MoveActive(-1, 0, e.Shift); i++) { } break;
				case Keys.PageDown: for (int i = 0; i < page && MoveActive(1, 0, e.Shift); i++) { } break;
				case Keys.Tab: MoveActive(0, e.Shift ? -1 : 1, false); break;
				case Keys.F2: StartEditingBy(selection.ActivePosition, EditableMode.F2Key, null); break;
				default: return;
			}
			e.Handled = true;
		}

		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			base.OnKeyPress(e);
			if (!e.Handled && editor == null && !char.IsControl(e.KeyChar)
				&& StartEditingBy(selection.ActivePosition, EditableMode.AnyKey, e.KeyChar))
				e.Handled = true;
		}
		#endregion

		#region Mouse
		/// <summary>
		/// Ends an edit under way (storing it) and focuses the grid, raises the cell's OnMouseDown, then a left click
		/// on a cell the user may select makes it the active cell: Shift extends the selection, Control toggles it.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			EndEditing(false);
			if (!Focused)
				Focus();
			Position p = PointToPosition(e.Location);
			mouseDownContext = null;
			mouseDownSelects = dragged = false;
			if (p != Position.Empty)
			{
				CellContext context = ContextAt(p);
				mouseDownContext = context;
				Raise(context, c => c.OnMouseDown(context, e));
				if (e.Button == MouseButtons.Left && !Resizable.ResizeWidth.IsWidthResizing && CanFocusCell(p))
				{
					mouseDownSelects = true;
					if ((ModifierKeys & Keys.Shift) != 0)
						selection.ExtendTo(p);
					else if ((ModifierKeys & Keys.Control) != 0)
						selection.Toggle(p);
					else
						selection.Focus(p, true);
				}
			}
			base.OnMouseDown(e);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (e.Button == MouseButtons.Left && mouseDownContext.HasValue)
			{
				CellContext down = mouseDownContext.Value;
				Raise(down, c => c.OnMouseMove(down, e));
				Position over = PointToPosition(e.Location);
				if (mouseDownSelects && !Resizable.ResizeWidth.IsWidthResizing && over != Position.Empty
					&& over != selection.ActivePosition && CanFocusCell(over))
				{
					dragged = true;
					selection.ExtendTo(over);
				}
				return;
			}
			Position p = PointToPosition(e.Location);
			if (p != hot)
			{
				LeaveHotCell();
				hot = p;
				InvalidateCell(hot);
			}
			if (hot != Position.Empty)
			{
				CellContext context = ContextAt(hot);
				Raise(context, c => c.OnMouseMove(context, e));
			}
		}

		void LeaveHotCell()
		{
			Cursor = Cursors.Default;
			if (hot == Position.Empty)
				return;
			Position old = hot;
			hot = Position.Empty;
			InvalidateCell(old);
			CellContext context = ContextAt(old);
			Raise(context, c => c.OnMouseLeave(context, EventArgs.Empty));
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			LeaveHotCell();
			base.OnMouseLeave(e);
		}

		/// <summary>Raises OnMouseUp for the cell the mouse went down on; a plain click on the active cell starts an edit (EditableMode.Focus).</summary>
		protected override void OnMouseUp(MouseEventArgs e)
		{
			// The MouseUp event comes first, so a handler of the grid (008's GridView publishes the selection
			// there) has run before a cell controller opens a modal context menu.
			base.OnMouseUp(e);
			if (mouseDownContext.HasValue)
			{
				CellContext down = mouseDownContext.Value;
				mouseDownContext = null;
				bool wasResizing = Resizable.ResizeWidth.IsWidthResizing;
				Raise(down, c => c.OnMouseUp(down, e));
				if (e.Button == MouseButtons.Left && mouseDownSelects && !dragged && !wasResizing && ModifierKeys == Keys.None
					&& PointToPosition(e.Location) == down.Position && selection.ActivePosition == down.Position)
					StartEditingBy(down.Position, EditableMode.Focus, null);
			}
		}

		protected override void OnMouseDoubleClick(MouseEventArgs e)
		{
			base.OnMouseDoubleClick(e);
			if (e.Button == MouseButtons.Left && editor == null)
				StartEditingBy(PointToPosition(e.Location), EditableMode.DoubleClick, null);
		}

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			base.OnMouseWheel(e);
			if (VScrollShown)
				VScrollBar.Value = Math.Max(0, Math.Min(VScrollBar.Value - Math.Sign(e.Delta) * 3, MaxValue(VScrollBar)));
		}
		#endregion

		protected override void Dispose(bool disposing)
		{
			if (disposing && toolTip != null)
				toolTip.Dispose();
			base.Dispose(disposing);
		}
	}
}
