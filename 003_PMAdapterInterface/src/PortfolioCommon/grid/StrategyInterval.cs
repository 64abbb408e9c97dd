/*
 * Tracks, for one strategy's symbol grid, which cells are selected and the bounding rectangle of
 * every range merged so far. Each incoming range has open ends resolved against the grid size, and
 * its cells are marked in a boolean map sized to the grid when the interval is created. The
 * rectangle grows to cover each merged range. The row checks read the map within the rectangle's
 * columns to tell whether a row is fully selected, partly selected or not selected at all.
 */
using PMAdapterInterface;
using PMAdapterInterface.portfolio;

namespace PortfolioCommon.grid
{
	public class StrategyInterval
	{
		private GridRange m_range;
		/// <summary>
		/// Stays false until the first range is merged. Until then Reset leaves both corners at
		/// (-1, -1).
		/// </summary>
		private bool is_initialized = false;
		private ISymbolsGrid m_grid;
		private bool[,] m_select_map;

		public StrategyInterval(ISymbolsGrid _grid)
		{
			InitSelectMap(_grid);
			Reset();
		}
		public StrategyInterval(GridRange range, ISymbolsGrid _grid)
		{
			InitSelectMap(_grid);
			Initialize(current(range));
		}

		public void Merge(GridRange other_range)
		{
			// Resolving the range also marks its cells, so this must happen before the rectangle
			// is widened.
			GridRange current_range = current(other_range);

			if (is_initialized)
			{
				// Example: (2,1)-(3,4) merged with (5,0)-(6,2) gives (2,0)-(6,4).
				m_range.From = new GridRC(System.Math.Min(m_range.From.Row, current_range.From.Row),
								   System.Math.Min(m_range.From.Column, current_range.From.Column));
				m_range.To = new GridRC(System.Math.Max(m_range.To.Row, current_range.To.Row),
								 System.Math.Max(m_range.To.Column, current_range.To.Column));
			}
			else
			{
				Initialize(current_range);
			}
		}
		private GridRange current(GridRange other_range)
		{
			GridRange range = new GridRange(other_range.From, other_range.To);

			int last_row;

			// When the To row marks the grid's end, the last row index RowCount - 1 is used, so
			// the marking loop has concrete bounds. Columns are handled the same way below.
			if (!range.To.RowIsEnd)
				last_row = range.To.Row;
			else
				last_row = m_grid.RowCount - 1;

			int last_column;
			if (!range.To.ColumnIsEnd)
				last_column = range.To.Column;
			else
				last_column = m_grid.ColumnCount - 1;

			range.To = new GridRC(last_row, last_column);

			// Marks every cell of the resolved range as selected. Nothing is ever unmarked.
			for (int row = range.From.Row; row <= range.To.Row; row++)
			{
				for (int column = range.From.Column; column <= range.To.Column; column++)
					m_select_map[row, column] = true;
			}
			return range;
		}
		public GridRange MergedInterval
		{
			get { return m_range; }
		}

		public bool IsInitialized
		{
			get { return is_initialized; }
		}

		public bool IsFirstRowSelected
		{
			get { return 0 == m_range.From.Row; }
		}
		public bool IsLastRowSelected
		{
			// Compared against the grid's current row count.
			get { return m_range.To.Row == (m_grid.RowCount - 1); }
		}

		public bool IsSelectedRow(int row_number)
		{
			// Only the rectangle's columns are checked. Selected cells outside them are ignored.
			for (int column = m_range.From.Column; column <= m_range.To.Column; column++)
			{
				if (!m_select_map[row_number, column])
					return false;
			}
			return true;
		}

		bool IsNotSelectedRow(int row_number)
		{
			for (int column = m_range.From.Column; column <= m_range.To.Column; column++)
			{
				if (m_select_map[row_number, column])
					return false;
			}
			return true;
		}

		/// <summary>
		/// The first column of each row decides which test applies. Example: with rectangle columns
		/// 0..4, a row marked at 0..4 passes, while a row marked only at 2..3 fails, because column
		/// 0 is unmarked but other cells are marked.
		/// </summary>
		public bool IsCorossLineSelection()
		{
			if (!IsInitialized)
				return false;

			for (int row = m_range.From.Row; row <= m_range.To.Row; row++)
			{
				if (m_select_map[row, m_range.From.Column])
				{
					if (!IsSelectedRow(row))
						return false;
				}
				else
				{
					if (!IsNotSelectedRow(row))
						return false;
				}
			}
			return true;
		}

		private void Reset()
		{
			m_range.From = new GridRC(-1, -1);
			m_range.To = new GridRC(-1, -1);
			is_initialized = false;
		}
		private void Initialize(GridRange range)
		{
			m_range = new GridRange(range.From, range.To);
			is_initialized = true;
		}

		private void InitSelectMap(ISymbolsGrid _grid)
		{
			m_grid = _grid;
			// The map is sized once to the grid's current dimensions, and every later row and
			// column index is read against it.
			m_select_map = new bool[m_grid.RowCount, m_grid.ColumnCount];
		}
	}
}
