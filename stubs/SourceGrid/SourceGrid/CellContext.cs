// Stands in for SourceGrid.CellContext of the grid library (not served): a cell with its grid and position, as
// handed to controllers and editors.
using SourceGrid.Cells;

namespace SourceGrid
{
	public struct CellContext
	{
		public GridVirtual Grid;
		public Position Position;
		internal ICell Cell;

		internal CellContext(GridVirtual grid, Position position, ICell cell)
		{
			Grid = grid;
			Position = position;
			Cell = cell;
		}

		/// <summary>The cells the cell covers: its position and the columns its ColumnSpan adds.</summary>
		public Range CellRange
		{
			get { return new Range(Position.Row, Position.Column, Position.Row, Position.Column + (Cell == null ? 1 : Cell.ColumnSpan) - 1); }
		}

		public object Value { get { return Cell == null ? null : Cell.Value; } }

		/// <summary>Ends the edit of this cell, if it is being edited; cancel drops the typed value.</summary>
		public void EndEdit(bool cancel)
		{
			if (Grid != null && Grid.IsEditing(Cell))
				Grid.EndEditing(cancel);
		}
	}
}
