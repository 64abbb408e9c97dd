/*
 * Decides whether a symbol selection spread over several strategy grids is made of whole rows over
 * matching columns, and if so rebuilds it as runs of consecutive rows per strategy. The
 * constructor does all the work. It builds one StrategyInterval per strategy and merges each
 * selected range into the interval of its owner. It then finds the lowest and highest strategies
 * touched and checks their intervals. IsMerged reports the outcome, and CurrentSelection returns
 * either the rebuilt selection or the original one unchanged.
 */
using PMAdapterInterface;
using PMAdapterInterface.environment;
using PMAdapterInterface.portfolio;
using System.Collections.Generic;

namespace PortfolioCommon.grid
{
	public class RangesMerger
	{
		IPortfolioStrategies m_strategies;
		ICurrentSymbols m_ranges;
		bool m_is_merged = false;
		readonly List<StrategyInterval> m_Intervals = new List<StrategyInterval>();

		void PrepareIntervals()
		{
			// Interval i belongs to strategy i. FirstInterval later indexes this list by a range's
			// owner ID, so each ID must be a strategy index between 0 and Count - 1.
			for (int i = 0; i < m_strategies.Count; i++)
			{
				m_Intervals.Add(new StrategyInterval(m_strategies[i].Grid));
			}

		}
		public RangesMerger(ICurrentSymbols _ranges, IPortfolioManager _pm)
		{
			m_strategies = _pm.Strategies;
			m_ranges = _ranges;
			PrepareIntervals();

			// The order matters: ranges must be merged into intervals before CheckStrategies reads
			// IsInitialized.
			int first_interval_index = FirstInterval();
			int last_interval_index = CheckStrategies(first_interval_index);

			if (m_is_merged)
				m_is_merged = Check_Intervals(first_interval_index, last_interval_index);

			// Only a successful check replaces the caller's selection with the rebuilt one.
			if (m_is_merged)
				m_ranges = new _ICurrentSelectionImpl(m_Intervals);
		}

		public bool IsMerged
		{
			get { return m_is_merged; }
		}
		public ICurrentSymbols CurrentSelection
		{
			get { return m_ranges; }
		}

		private int FirstInterval()
		{
			// With an empty selection this stays -1, which CheckStrategies treats as not merged.
			int first_interval_index = -1;
			for (int range_index = 0; range_index < m_ranges.Count; range_index++)
			{
				GridRangeOwned current_range = m_ranges[range_index];

				GridRange range = current_range.Range;
				if (0 == range_index)
					first_interval_index = current_range.ID;
				else
					first_interval_index = System.Math.Min(first_interval_index, current_range.ID);

				m_Intervals[current_range.ID].Merge(range);
			}
			return first_interval_index;
		}

		private int CheckStrategies(int from)
		{
			// If no later interval is initialized, `to` stays equal to `from`, which selects the
			// single-strategy path in Check_Intervals.
			int to = from;
			if (from < 0)
				m_is_merged = false;
			else
			{
				m_is_merged = true;
				// `to` ends at the highest touched strategy. For example, if strategies 0 and 2
				// are touched, `to` is 2, and the untouched strategy 1 is skipped later.
				for (int i = from; i < m_Intervals.Count; i++)
				{
					if (m_Intervals[i].IsInitialized)
						to = i;
				}
			}
			return to;
		}

		/// <summary>
		/// Column bounds of the first interval. Check_Intervals sets them, and only then can
		/// Check_Columns compare against them.
		/// </summary>
		int _from_col = -1, _to_col = -1;
		bool Check_Columns(GridRange range)
		{
			if (_from_col != range.From.Column)
				return false;
			else if (_to_col != range.To.Column)
				return false;
			return true;
		}

		bool Check_Intervals(int from, int to)
		{
			// With a single strategy, only full-row selection is required and no column comparison
			// is done.
			if (from == to)
				return m_Intervals[from].IsCorossLineSelection();
			_from_col = m_Intervals[from].MergedInterval.From.Column;
			_to_col = m_Intervals[from].MergedInterval.To.Column;
			if (!m_Intervals[from].IsCorossLineSelection())
				return false;

			if (!Check_Columns(m_Intervals[to].MergedInterval))
				return false;

			if (!m_Intervals[to].IsCorossLineSelection())
				return false;

			// Strategies between the ends that have no selection are skipped. Every touched one
			// must match the columns and select whole rows.
			for (int i = from + 1; i < to; i++)
			{
				if (m_Intervals[i].IsInitialized)
				{
					if (!Check_Columns(m_Intervals[i].MergedInterval))
						return false;

					if (!m_Intervals[i].IsCorossLineSelection())
						return false;
				}
			}
			return true;
		}
		/// <summary>
		/// The rebuilt selection: for each initialized interval, it emits one range per run of
		/// consecutive fully selected rows, spanning the interval's merged columns.
		/// </summary>
		class _ICurrentSelectionImpl : ICurrentSymbols
		{
			GridRange NewRange(int start_row, int end_row, StrategyInterval _interval)
			{
				return new GridRange(new GridRC(start_row, _interval.MergedInterval.From.Column),
									 new GridRC(end_row, _interval.MergedInterval.To.Column)
									 );
			}
			readonly List<GridRangeOwned> m_grid_ranges = new List<GridRangeOwned>(); 

			public _ICurrentSelectionImpl(List<StrategyInterval> _Intervals)
			{
				for (int strategy_iterator = 0; strategy_iterator < _Intervals.Count; strategy_iterator++)
				{
					if (_Intervals[strategy_iterator].IsInitialized)
					{
						int first_row = _Intervals[strategy_iterator].MergedInterval.From.Row;
						// Example: merged rows 2..6 with rows 2, 3, 5 and 6 selected. Row 4 closes
						// the run 2..3, row 5 starts a new run, and the tail after the loop adds
						// 5..6.
						int last_row = first_row;
						for (int iterator = first_row; iterator <= _Intervals[strategy_iterator].MergedInterval.To.Row; iterator++)
						{
							if (_Intervals[strategy_iterator].IsSelectedRow(iterator))
							{
								if (-1 == first_row)
								{
									first_row = iterator;
									last_row = first_row;
								}
								else
								{
									last_row = iterator;
								}
							}
							else
							{
								if (-1 != first_row)
									m_grid_ranges.Add(new GridRangeOwned(strategy_iterator, NewRange(first_row, last_row, _Intervals[strategy_iterator])));
								// -1 marks that no run is currently open.
								first_row = -1;
							}
						}
						// Adds a run that reaches the last row, since no unselected row followed
						// to close it.
						if (-1 != first_row)
							m_grid_ranges.Add(new GridRangeOwned(strategy_iterator, NewRange(first_row, last_row, _Intervals[strategy_iterator])));
					}
				}
			}
			#region ICurrentSelection<GridRangeOwned> Members

			public int Count
			{
				get { return m_grid_ranges.Count; }
			}
			public GridRangeOwned this[int index]
			{
				get { return m_grid_ranges[index]; }
			}
			#endregion
		}
	}
}
