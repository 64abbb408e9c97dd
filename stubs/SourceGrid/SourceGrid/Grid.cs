// Stands in for SourceGrid.Grid of the grid library (not served): the grid that holds its cells, one array of
// cells per row.
using System;
using SourceGrid.Cells;

namespace SourceGrid
{
	public class Grid : GridVirtual
	{
		readonly GridRows rows;
		readonly ColumnInfoCollection columns;

		public Grid()
		{
			rows = new GridRows(this);
			columns = new ColumnInfoCollection(this);
		}

		public GridRows Rows { get { return rows; } }
		public ColumnInfoCollection Columns { get { return columns; } }
		public int RowsCount { get { return rows.Count; } }
		public CellOptimizeMode OptimizeMode { get; set; }

		public int ColumnsCount
		{
			get { return columns.Count; }
			set
			{
				foreach (RowInfo row in rows.List)
				{
					for (int c = value; c < row.Cells.Length; c++)
						DetachCell(row.Cells[c] as Cell);
					Array.Resize(ref row.Cells, Math.Max(0, value));
				}
				columns.SetCount(value);
				OnRowsChanged(0, 0);
			}
		}

		/// <summary>The cell whose own position this is (null for an empty slot or one another cell's span covers).</summary>
		public ICell this[int row, int column]
		{
			get { return rows[row].Cells[column]; }
			set { SetCell(row, column, value); }
		}

		void SetCell(int row, int column, ICell value)
		{
			RowInfo info = rows[row];
			if (column < 0 || column >= columns.Count)
				throw new ArgumentOutOfRangeException("column");
			if (info.Cells[column] == value)
				return;
			Cell cell = value as Cell;
			if (value != null && cell == null)
				throw new ArgumentException("The cells of this grid are SourceGrid.Cells.Cell objects.", "value");
			DetachCell(info.Cells[column] as Cell);
			info.Cells[column] = null;
			if (cell != null)
			{
				if (cell.Row != null)
				{
					cell.Row.Cells[cell.Column] = null;
					cell.Grid.DetachCell(cell);
				}
				info.Cells[column] = cell;
				cell.Grid = this;
				cell.Row = info;
				cell.Column = column;
				if (cell.ColumnSpan > 1)
					OnColumnSpanChanged(cell);
			}
			Invalidate();
		}

		/// <summary>Empties the slots a widened cell now covers.</summary>
		internal override void OnColumnSpanChanged(Cell cell)
		{
			for (int c = cell.Column + 1; c < cell.Column + cell.ColumnSpan && c < columns.Count; c++)
			{
				DetachCell(cell.Row.Cells[c] as Cell);
				cell.Row.Cells[c] = null;
			}
			base.OnColumnSpanChanged(cell);
		}

		internal override RowsBase RowsLayout { get { return rows; } }
		internal override ColumnsBase ColumnsLayout { get { return columns; } }

		internal override ICell GetCell(int row, int column)
		{
			return rows[row].Cells[column];
		}
	}
}
