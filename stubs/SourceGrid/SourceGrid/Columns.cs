// Stands in for the columns of the grid library SourceGrid (not served): ColumnsBase, ColumnInfoCollection and
// ColumnInfo, as 008 counts, sizes and stretches them.
using System;
using System.Collections;
using System.Collections.Generic;

namespace SourceGrid
{
	public abstract class ColumnsBase
	{
		internal readonly GridVirtual Grid;

		internal ColumnsBase(GridVirtual grid)
		{
			Grid = grid;
		}

		internal abstract int ItemCount { get; }
		internal abstract int GetWidth(int column);
		internal abstract void SetWidth(int column, int width);

		internal int TotalWidth
		{
			get
			{
				int total = 0;
				for (int c = 0; c < ItemCount; c++)
					total += GetWidth(c);
				return total;
			}
		}

		/// <summary>
		/// Widens the columns evenly (the last one takes the remainder) so that together they fill the width the
		/// grid shows; columns already wider than that are left alone.
		/// </summary>
		public void StretchToFit()
		{
			int count = ItemCount;
			int extra = Grid.DisplayRectangle.Width - TotalWidth;
			if (count == 0 || extra <= 0)
				return;
			for (int c = 0; c < count; c++)
				SetWidth(c, GetWidth(c) + extra / count + (c == count - 1 ? extra % count : 0));
		}
	}

	public class ColumnInfoCollection : ColumnsBase, IEnumerable<ColumnInfo>
	{
		readonly List<ColumnInfo> list = new List<ColumnInfo>();

		internal ColumnInfoCollection(GridVirtual grid) : base(grid)
		{
		}

		public int Count { get { return list.Count; } }
		public ColumnInfo this[int index] { get { return list[index]; } }

		internal void SetCount(int count)
		{
			if (count < 0)
				throw new ArgumentOutOfRangeException("count");
			while (list.Count < count)
				list.Add(new ColumnInfo(Grid));
			if (list.Count > count)
				list.RemoveRange(count, list.Count - count);
		}

		internal override int ItemCount { get { return list.Count; } }
		internal override int GetWidth(int column) { return list[column].Width; }
		internal override void SetWidth(int column, int width) { list[column].Width = width; }

		public IEnumerator<ColumnInfo> GetEnumerator() { return list.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}

	public class ColumnInfo
	{
		internal const int DefaultWidth = 80;
		readonly GridVirtual grid;
		int width = DefaultWidth;

		internal ColumnInfo(GridVirtual grid)
		{
			this.grid = grid;
		}

		public int Width
		{
			get { return width; }
			set
			{
				width = Math.Max(0, value);
				grid.OnLayoutChanged();
			}
		}
	}
}
