// Stands in for the host's portfolio engine: the in-memory strategies, their symbol grids and
// their signals, kept in plain lists. No symbol lookup or data feed is behind them.
using System;
using System.Collections.Generic;
using PMAdapterInterface;
using PMAdapterInterface.environment;
using PMAdapterInterface.portfolio;
using PortfolioCommon;

namespace PortfolioManagerAdapter
{
	/// <summary>
	/// One strategy: a name, a symbol grid (column 0 tradeable, 1..9 informational, always one
	/// empty row last for new entries), a list of signals and free-form properties text.
	/// </summary>
	[Serializable]
	public class PortfolioStrategy : IPortfolioStrategy
	{
		public const int Columns = 10;
		public const int MaxNameLength = 64;

		string name;
		internal List<SymbolInfo[]> Rows = new List<SymbolInfo[]>();
		internal List<string> SignalNames = new List<string>();
		internal string Properties = "";

		[NonSerialized] PortfolioManager owner;
		[NonSerialized] SymbolsGrid grid;
		[NonSerialized] SignalsCollection signals;

		public PortfolioStrategy(PortfolioManager _owner, string _name)
		{
			name = _name;
			Attach(_owner);
			Normalize();
		}

		internal void Attach(PortfolioManager _owner)
		{
			owner = _owner;
			grid = new SymbolsGrid(this);
			signals = new SignalsCollection(this);
		}

		internal PortfolioStrategy Clone(string _name)
		{
			PortfolioStrategy copy = new PortfolioStrategy(owner, _name);
			copy.Rows = new List<SymbolInfo[]>();
			foreach (SymbolInfo[] row in Rows)
				copy.Rows.Add((SymbolInfo[])row.Clone());
			copy.SignalNames = new List<string>(SignalNames);
			copy.Properties = Properties;
			return copy;
		}

		public ISymbolsGrid Grid { get { return grid; } }

		public ISignalsCollection Signals { get { return signals; } }

		/// <summary>
		/// Renaming (the tree's in-place editor sets this) tells the views through
		/// StrategyNameChanged.
		/// </summary>
		public string Name
		{
			get { return name; }
			set
			{
				if (name == value)
					return;
				owner.BeforeChange();
				name = value;
				owner.Raise(EventsID.StrategyNameChanged, new StrategyChangeInfo(owner.IndexOf(this), ChangeType.Change));
			}
		}

		internal void SetNameSilently(string _name) { name = _name; }

		public int NameLength { get { return MaxNameLength; } }

		internal int RowCount { get { return Rows.Count; } }

		internal static bool IsEmpty(SymbolInfo _symbol)
		{
			return string.IsNullOrEmpty(_symbol.Name_);
		}

		internal bool IsRowEmpty(int _row)
		{
			foreach (SymbolInfo s in Rows[_row])
				if (!IsEmpty(s))
					return false;
			return true;
		}

		internal bool HasTradeable(int _row)
		{
			return _row >= 0 && _row < Rows.Count && !IsEmpty(Rows[_row][0]);
		}

		internal bool HasInformational(int _row)
		{
			for (int c = 1; c < Columns; c++)
				if (!IsEmpty(Rows[_row][c]))
					return true;
			return false;
		}

		internal bool IsLastRow(int _row)
		{
			return _row == Rows.Count - 1;
		}

		internal void EnsureRow(int _row)
		{
			while (Rows.Count <= _row)
				Rows.Add(new SymbolInfo[Columns]);
		}

		/// <summary>
		/// Leaves exactly one empty row at the end.
		/// </summary>
		internal void Normalize()
		{
			while (Rows.Count > 1 && IsRowEmpty(Rows.Count - 1) && IsRowEmpty(Rows.Count - 2))
				Rows.RemoveAt(Rows.Count - 1);
			if (Rows.Count == 0 || !IsRowEmpty(Rows.Count - 1))
				Rows.Add(new SymbolInfo[Columns]);
		}

		/// <summary>
		/// Rows that hold something, the trailing empty row left out.
		/// </summary>
		internal List<SymbolInfo[]> FilledRows()
		{
			List<SymbolInfo[]> result = new List<SymbolInfo[]>();
			for (int r = 0; r < Rows.Count; r++)
				if (!IsRowEmpty(r))
					result.Add(Rows[r]);
			return result;
		}

		internal bool HasTradeableSymbols()
		{
			for (int r = 0; r < Rows.Count; r++)
				if (HasTradeable(r))
					return true;
			return false;
		}
	}

	/// <summary>
	/// The grid of one strategy, seen as strings, symbols and attributes.
	/// </summary>
	class SymbolsGrid : ISymbolsGrid, ISymbolsGridStrings, ISymbolsGridAttributes
	{
		readonly PortfolioStrategy strategy;
		readonly SymbolsView symbols;

		public SymbolsGrid(PortfolioStrategy _strategy)
		{
			strategy = _strategy;
			symbols = new SymbolsView(_strategy);
		}

		public ISymbolsGridStrings Strings { get { return this; } }
		public ISymbolsGridSymbols Symbols { get { return symbols; } }
		public ISymbolsGridAttributes Attributes { get { return this; } }
		public int RowCount { get { return strategy.RowCount; } }
		public int ColumnCount { get { return PortfolioStrategy.Columns; } }

		string ISymbolsGridStrings.this[int row, int column]
		{
			get { return strategy.Rows[row][column].Name_ ?? ""; }
		}

		string ISymbolsGridStrings.this[GridRC rc]
		{
			get { return strategy.Rows[rc.Row][rc.Column].Name_ ?? ""; }
		}

		/// <summary>
		/// A named symbol with no data feed is one the engine could not resolve: shown as missing.
		/// </summary>
		SymbolAttributes ISymbolsGridAttributes.this[GridRC rc]
		{
			get
			{
				SymbolInfo s = strategy.Rows[rc.Row][rc.Column];
				return new SymbolAttributes(true, PortfolioStrategy.IsEmpty(s) || !s.Empty);
			}
		}

		/// <summary>
		/// Writing past the last row adds rows (003's GridModel pastes blocks this way); the
		/// command that writes tidies the rows and tells the views.
		/// </summary>
		class SymbolsView : ISymbolsGridSymbols
		{
			readonly PortfolioStrategy strategy;
			public SymbolsView(PortfolioStrategy _strategy) { strategy = _strategy; }

			public SymbolInfo this[int row, int column]
			{
				get { return strategy.Rows[row][column]; }
				set
				{
					strategy.EnsureRow(row);
					strategy.Rows[row][column] = value;
				}
			}
		}
	}

	class SignalsCollection : ISignalsCollection
	{
		readonly PortfolioStrategy strategy;
		public SignalsCollection(PortfolioStrategy _strategy) { strategy = _strategy; }
		public int Count { get { return strategy.SignalNames.Count; } }
		public ISignal this[int index] { get { return new Signal(strategy.SignalNames[index]); } }
	}

	class Signal : ISignal
	{
		readonly string name;
		public Signal(string _name) { name = _name; }
		public string Name { get { return name; } }
	}

	/// <summary>
	/// A back-test or optimization run as recorded: when, and the text of what it was given.
	/// </summary>
	[Serializable]
	class RunRecord
	{
		public bool Optimization;
		public DateTime At;
		public string Report;
	}

	/// <summary>
	/// Everything Serialize writes and Create(env, bytes) reads back.
	/// </summary>
	[Serializable]
	class PortfolioData
	{
		public List<PortfolioStrategy> Strategies;
		public SymbolsCommonSettings Settings;
		public PortfolioProperties Properties;
		public SymbolInfo Defaults;
		public List<RunRecord> Runs;
	}
}
