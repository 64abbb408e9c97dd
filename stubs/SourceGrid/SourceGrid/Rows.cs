// Stands in for the rows of the grid library SourceGrid (not served): RowsBase, RowInfoCollection, GridRows and
// RowInfo, as 008 inserts, removes and sizes them.
using System;
using System.Collections.Generic;
using SourceGrid.Cells;

namespace SourceGrid
{
	public abstract class RowsBase
	{
		internal readonly GridVirtual Grid;

		internal RowsBase(GridVirtual grid)
		{
			Grid = grid;
		}

		internal abstract int ItemCount { get; }
		internal abstract int GetHeight(int row);
		internal abstract void SetHeight(int row, int height);

		/// <summary>Gives the row the height its tallest cell needs.</summary>
		public void AutoSizeRow(int row)
		{
			int height = Grid.MeasureRowHeight(row);
			if (height > 0)
				SetHeight(row, height);
		}
	}

	public class RowInfoCollection : RowsBase
	{
		internal readonly List<RowInfo> List = new List<RowInfo>();

		internal RowInfoCollection(GridVirtual grid) : base(grid)
		{
		}

		public int Count { get { return List.Count; } }
		public RowInfo this[int index] { get { return List[index]; } }

		/// <summary>Removes the row and its cells; the rows below move up.</summary>
		public void Remove(int index)
		{
			RemoveRows(index, 1);
		}

		internal void RemoveRows(int start, int count)
		{
			if (start < 0 || count < 0 || start + count > List.Count)
				throw new ArgumentOutOfRangeException("start");
			for (int i = start; i < start + count; i++)
				foreach (ICell cell in List[i].Cells)
					Grid.DetachCell(cell as Cell);
			List.RemoveRange(start, count);
			Reindex(start);
			Grid.OnRowsChanged(start, -count);
		}

		internal void Reindex(int from)
		{
			for (int i = from; i < List.Count; i++)
				List[i].Index = i;
		}

		internal override int ItemCount { get { return List.Count; } }
		internal override int GetHeight(int row) { return List[row].Height; }
		internal override void SetHeight(int row, int height) { List[row].Height = height; }
	}

	public class GridRows : RowInfoCollection
	{
		internal GridRows(Grid grid) : base(grid)
		{
		}

		/// <summary>Inserts an empty row at index (index == Count appends); the rows below move down.</summary>
		public void Insert(int index)
		{
			if (index < 0 || index > List.Count)
				throw new ArgumentOutOfRangeException("index");
			List.Insert(index, new RowInfo(Grid, ((Grid)Grid).ColumnsCount));
			Reindex(index);
			Grid.OnRowsChanged(index, 1);
		}

		public void RemoveRange(int startIndex, int count)
		{
			RemoveRows(startIndex, count);
		}
	}

	public class RowInfo
	{
		readonly GridVirtual grid;
		int height;
		internal int Index;
		internal ICell[] Cells;

		internal RowInfo(GridVirtual grid, int columns)
		{
			this.grid = grid;
			height = grid.DefaultRowHeight;
			Cells = new ICell[columns];
		}

		public int Height
		{
			get { return height; }
			set
			{
				height = Math.Max(1, value);
				grid.OnLayoutChanged();
			}
		}
	}
}
