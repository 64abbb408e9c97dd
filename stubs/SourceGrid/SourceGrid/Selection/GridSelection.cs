// Stands in for the selection API of the grid library SourceGrid (not served): the selected ranges of a grid and
// its active (focused) cell.
using System;
using System.Collections.Generic;

namespace SourceGrid.Selection
{
	public interface IGridSelection
	{
		/// <summary>Raised after the selected ranges changed.</summary>
		event EventHandler<RangeRegionChangedEventArgs> SelectionChanged;
		/// <summary>The active cell, which keyboard moves and edits start from; Position.Empty when none.</summary>
		Position ActivePosition { get; }
		/// <summary>Makes the cell the active cell and scrolls it into view; resetSelection leaves only it selected.</summary>
		bool Focus(Position position, bool resetSelection);
		RangeRegion GetSelectionRegion();
		bool IsSelectedCell(Position position);
		/// <summary>Clears the selection; keepFocusCell keeps the active cell (selected), otherwise it is cleared too.</summary>
		void ResetSelection(bool keepFocusCell);
		void SelectCell(Position position, bool select);
		void SelectRange(Range range, bool select);
	}

	internal sealed class GridSelection : IGridSelection
	{
		readonly GridVirtual grid;
		readonly List<Range> ranges = new List<Range>();
		Position active = Position.Empty;
		/// <summary>Where a Shift or drag extension starts from.</summary>
		Position anchor = Position.Empty;

		internal GridSelection(GridVirtual grid)
		{
			this.grid = grid;
		}

		public event EventHandler<RangeRegionChangedEventArgs> SelectionChanged;

		public Position ActivePosition { get { return active; } }

		public RangeRegion GetSelectionRegion()
		{
			return new RangeRegion(ranges);
		}

		public bool IsSelectedCell(Position position)
		{
			foreach (Range r in ranges)
				if (r.Contains(position))
					return true;
			return false;
		}

		public void ResetSelection(bool keepFocusCell)
		{
			List<Range> before = new List<Range>(ranges);
			ranges.Clear();
			if (keepFocusCell && active != Position.Empty)
				ranges.Add(grid.CellRangeAt(active));
			else
				active = anchor = Position.Empty;
			Changed(before);
		}

		public void SelectCell(Position position, bool select)
		{
			SelectRange(grid.CellRangeAt(position), select);
		}

		public void SelectRange(Range range, bool select)
		{
			range = range.Intersect(grid.WholeRange);
			if (range.IsEmpty())
				return;
			List<Range> before = new List<Range>(ranges);
			if (select)
				ranges.Add(range);
			else
				Subtract(range);
			Changed(before);
		}

		public bool Focus(Position position, bool resetSelection)
		{
			if (!grid.CanFocusCell(position))
				return false;
			position = grid.OriginOf(position);
			if (active != position && grid.IsEditingSomething)
				grid.EndEditing(false);
			active = anchor = position;
			if (resetSelection)
			{
				List<Range> before = new List<Range>(ranges);
				ranges.Clear();
				ranges.Add(grid.CellRangeAt(position));
				Changed(before);
			}
			grid.ScrollIntoView(position);
			grid.Invalidate();
			return true;
		}

		/// <summary>Selects from the anchor to position (whole rows in GridSelectionMode.Row) and makes it active.</summary>
		internal void ExtendTo(Position position)
		{
			position = grid.OriginOf(position);
			if (anchor == Position.Empty)
				anchor = active == Position.Empty ? position : active;
			Range range = Range.Between(anchor, position);
			if (grid.SelectionMode == GridSelectionMode.Row)
				range = new Range(range.Start.Row, 0, range.End.Row, grid.WholeRange.End.Column);
			List<Range> before = new List<Range>(ranges);
			ranges.Clear();
			ranges.Add(range);
			active = position;
			grid.ScrollIntoView(position);
			Changed(before);
		}

		/// <summary>Adds the cell to the selection, or takes it out when selected, and makes it active.</summary>
		internal void Toggle(Position position)
		{
			position = grid.OriginOf(position);
			bool selected = IsSelectedCell(position);
			active = anchor = position;
			SelectCell(position, !selected);
			grid.Invalidate();
		}

		void Subtract(Range cut)
		{
			List<Range> kept = new List<Range>();
			foreach (Range r in ranges)
			{
				Range x = r.Intersect(cut);
				if (x.IsEmpty())
				{
					kept.Add(r);
					continue;
				}
				kept.Add(new Range(r.Start.Row, r.Start.Column, x.Start.Row - 1, r.End.Column));
				kept.Add(new Range(x.End.Row + 1, r.Start.Column, r.End.Row, r.End.Column));
				kept.Add(new Range(x.Start.Row, r.Start.Column, x.End.Row, x.Start.Column - 1));
				kept.Add(new Range(x.Start.Row, x.End.Column + 1, x.End.Row, r.End.Column));
			}
			ranges.Clear();
			ranges.AddRange(kept.FindAll(r => !r.IsEmpty()));
		}

		/// <summary>
		/// Keeps the selection on the same cells when count rows are inserted at index (count &gt; 0) or removed from
		/// it (count &lt; 0): rows below move, and what lay in removed rows is dropped.
		/// </summary>
		internal void OnRowsMoved(int index, int count)
		{
			List<Range> before = new List<Range>(ranges);
			ranges.Clear();
			foreach (Range r in before)
			{
				Range moved = new Range(MoveRow(r.Start.Row, index, count, false), r.Start.Column, MoveRow(r.End.Row, index, count, true), r.End.Column);
				if (!moved.IsEmpty())
					ranges.Add(moved);
			}
			active = MovePosition(active, index, count);
			anchor = MovePosition(anchor, index, count);
			Changed(before);
		}

		static int MoveRow(int row, int index, int count, bool isEnd)
		{
			if (row < index)
				return row;
			if (count > 0)
				return row + count;
			if (row >= index - count)
				return row + count;
			return isEnd ? index - 1 : index;
		}

		static Position MovePosition(Position p, int index, int count)
		{
			if (p == Position.Empty || p.Row < index)
				return p;
			if (count < 0 && p.Row < index - count)
				return Position.Empty;
			return new Position(p.Row + count, p.Column);
		}

		/// <summary>Drops ranges and the active cell that lie past the grid's end after rows or columns went away.</summary>
		internal void Clip()
		{
			Range whole = grid.WholeRange;
			if (active != Position.Empty && !whole.Contains(active))
				active = anchor = Position.Empty;
			List<Range> before = new List<Range>(ranges);
			ranges.Clear();
			foreach (Range r in before)
				if (!r.Intersect(whole).IsEmpty())
					ranges.Add(r.Intersect(whole));
			Changed(before);
		}

		void Changed(List<Range> before)
		{
			bool same = before.Count == ranges.Count;
			for (int i = 0; same && i < ranges.Count; i++)
				same = before[i].Start == ranges[i].Start && before[i].End == ranges[i].End;
			grid.Invalidate();
			if (!same && SelectionChanged != null)
				SelectionChanged(grid, new RangeRegionChangedEventArgs());
		}
	}
}
