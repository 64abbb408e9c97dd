// Stands in for SourceGrid.Position and SourceGrid.Range of the grid library (not served): a cell position and a
// rectangle of cells, as 008 builds and reads them.
using System;

namespace SourceGrid
{
	public struct Position : IEquatable<Position>
	{
		/// <summary>No position (row and column -1).</summary>
		public static readonly Position Empty = new Position(-1, -1);

		readonly int row;
		readonly int column;

		public Position(int row, int column)
		{
			this.row = row;
			this.column = column;
		}

		public int Row { get { return row; } }
		public int Column { get { return column; } }

		public static bool operator ==(Position a, Position b) { return a.row == b.row && a.column == b.column; }
		public static bool operator !=(Position a, Position b) { return !(a == b); }
		public bool Equals(Position other) { return this == other; }
		public override bool Equals(object obj) { return obj is Position && this == (Position)obj; }
		public override int GetHashCode() { return row * 397 ^ column; }
	}

	/// <summary>
	/// Cells from Start to End, both included, taken as given: a range whose End lies before its Start in rows or
	/// columns holds no cell (IsEmpty).
	/// </summary>
	public struct Range
	{
		readonly Position start;
		readonly Position end;

		public Range(int startRow, int startColumn, int endRow, int endColumn)
		{
			start = new Position(startRow, startColumn);
			end = new Position(endRow, endColumn);
		}

		public Position Start { get { return start; } }
		public Position End { get { return end; } }
		public int RowsCount { get { return end.Row - start.Row + 1; } }
		public int ColumnsCount { get { return end.Column - start.Column + 1; } }

		public bool IsEmpty()
		{
			return RowsCount <= 0 || ColumnsCount <= 0;
		}

		/// <summary>The cells both ranges hold; IsEmpty() when they do not overlap.</summary>
		public Range Intersect(Range other)
		{
			return new Range(Math.Max(start.Row, other.start.Row), Math.Max(start.Column, other.start.Column),
				Math.Min(end.Row, other.end.Row), Math.Min(end.Column, other.end.Column));
		}

		internal bool Contains(Position p)
		{
			return p.Row >= start.Row && p.Row <= end.Row && p.Column >= start.Column && p.Column <= end.Column;
		}

		internal static Range Between(Position a, Position b)
		{
			return new Range(Math.Min(a.Row, b.Row), Math.Min(a.Column, b.Column), Math.Max(a.Row, b.Row), Math.Max(a.Column, b.Column));
		}
	}
}
