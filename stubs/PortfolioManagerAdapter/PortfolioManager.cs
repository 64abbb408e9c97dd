// Stands in for the host's portfolio engine: the portfolio manager that 008 drives through 003's
// IPortfolioManager. It keeps the portfolio in memory, raises 003's EventsID events after every
// change and reads the environment's current selections.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using PMAdapterInterface;
using PMAdapterInterface.commands;
using PMAdapterInterface.environment;
using PMAdapterInterface.portfolio;
using PortfolioCommon;

namespace PortfolioManagerAdapter
{
	/// <summary>
	/// A cell of the portfolio: strategy, row, column.
	/// </summary>
	struct Cell
	{
		public int S, R, C;
		public Cell(int _s, int _r, int _c) { S = _s; R = _r; C = _c; }
	}

	public partial class PortfolioManager : IPortfolioManager, IPortfolioStrategies
	{
		readonly IEnvironment env;
		readonly PortfolioClipboard clipboard;
		List<PortfolioStrategy> strategies = new List<PortfolioStrategy>();
		readonly SymbolsCommonSettings settings = new SymbolsCommonSettings();
		readonly PortfolioProperties properties = new PortfolioProperties();
		readonly DefaultSymbolInfo defaults;
		List<RunRecord> runs = new List<RunRecord>();
		readonly CommandsCollection commands;

		/// <summary>
		/// Set while the grid shows rows reported erroneous; the marks are cleared before the next
		/// change, while the views still match them.
		/// </summary>
		bool errorsShown;
		/// <summary>
		/// Outcome of the last VerifyRequest, for the BackTest or Optimize that follows it.
		/// </summary>
		bool? verifiedWithErrors;

		internal const string NoDataFeed = "none (stand-in engine)";

		internal PortfolioManager(IEnvironment _env, PortfolioClipboard _clipboard, PortfolioData _data)
		{
			env = _env;
			clipboard = _clipboard;
			defaults = new DefaultSymbolInfo(env, _data == null ? new SymbolInfo("", NoDataFeed) : _data.Defaults);
			if (_data == null)
			{
				strategies.Add(new PortfolioStrategy(this, "Strategy1"));
			}
			else
			{
				strategies = _data.Strategies;
				foreach (PortfolioStrategy s in strategies)
				{
					s.Attach(this);
					s.Normalize();
				}
				// 003's rule for a loaded data range: dates come back only where anchored.
				settings.AssignOnSerialize(_data.Settings);
				properties.Assign(_data.Properties);
				runs = _data.Runs ?? new List<RunRecord>();
			}
			commands = new CommandsCollection(this);
			Listen(true);
		}

		internal byte[] Serialize()
		{
			PortfolioData data = new PortfolioData();
			data.Strategies = strategies;
			data.Settings = settings;
			data.Properties = properties;
			data.Defaults = defaults.Defaults;
			data.Runs = runs;
			MemoryStream stream = new MemoryStream();
			new BinaryFormatter().Serialize(stream, data);
			return stream.ToArray();
		}

		internal static PortfolioData Deserialize(byte[] _bytes)
		{
			return (PortfolioData)new BinaryFormatter().Deserialize(new MemoryStream(_bytes));
		}

		#region IPortfolioManager

		public ICommandsCollection Commands { get { return commands; } }
		public IPortfolioStrategies Strategies { get { return this; } }
		public ISymbolsProperties SymbolsCommonSettings { get { return settings; } }
		public IPortfolioProperties PortfolioProperties { get { return properties; } }
		public IDefaultSymbolsInfo DefaultSymbolInfo { get { return defaults; } }

		public int Count { get { return strategies.Count; } }
		public IPortfolioStrategy this[int index] { get { return strategies[index]; } }

		public void Dispose()
		{
			Listen(false);
			commands.Dispose();
			defaults.Dispose();
		}

		#endregion

		internal IEnvironment Environment { get { return env; } }
		internal PortfolioClipboard Clipboard { get { return clipboard; } }
		internal PortfolioStrategy Strategy(int _index) { return strategies[_index]; }
		internal int IndexOf(PortfolioStrategy _s) { return strategies.IndexOf(_s); }
		internal bool ValidStrategy(int _index) { return _index >= 0 && _index < strategies.Count; }

		#region Events

		internal void Raise(EventsID _id, object _data)
		{
			env.EventsGenerators.GetGenerator(_id).Generate(_data);
		}

		/// <summary>
		/// Events that 008 raises with no ChangesCategory of their own: the engine hears them on
		/// their generators. Edits of settings, of the tree's expand states and of the portfolio
		/// properties mark the workspace changed; a new, loaded or saved workspace renames it.
		/// </summary>
		void Listen(bool _on)
		{
			Hook(EventsID.WorkspaceSettingsChanged, OnWorkspaceEdited, _on);
			Hook(EventsID.Portfolio_editing, OnWorkspaceEdited, _on);
			Hook(EventsID.ExpandCollapseTree, OnWorkspaceEdited, _on);
			Hook(EventsID.WorkspacePortfolioManager, OnWorkspaceReplaced, _on);
			Hook(EventsID.VerifyRequest, OnVerifyRequest, _on);
		}

		void Hook(EventsID _id, ChangesHandler _handler, bool _on)
		{
			IEventGenerator g = env.EventsGenerators.GetGenerator(_id);
			if (_on)
				g.Changes += _handler;
			else
				g.Changes -= _handler;
		}

		void OnWorkspaceEdited(object _data)
		{
			Raise(EventsID.WorkspaceChange, null);
		}

		void OnWorkspaceReplaced(object _data)
		{
			Raise(EventsID.WorkspaceNameChange, null);
		}

		void OnVerifyRequest(object _data)
		{
			verifiedWithErrors = ReportErroneousRows();
		}

		/// <summary>
		/// Called before every change of the portfolio: a verify made before it no longer holds.
		/// </summary>
		internal void BeforeChange()
		{
			verifiedWithErrors = null;
			if (errorsShown)
			{
				errorsShown = false;
				Raise(EventsID.GridErroneousRows, null);
			}
		}

		/// <summary>
		/// Rows whose tradeable symbol has no informational symbol.
		/// </summary>
		internal List<GridRangeOwned> ErroneousRows()
		{
			List<GridRangeOwned> result = new List<GridRangeOwned>();
			for (int s = 0; s < strategies.Count; s++)
			{
				PortfolioStrategy st = strategies[s];
				for (int r = 0; r < st.RowCount; r++)
					if (st.HasTradeable(r) && !st.HasInformational(r))
						result.Add(new GridRangeOwned(s, new GridRange(new GridRC(r, 0), new GridRC(r, PortfolioStrategy.Columns - 1))));
			}
			return result;
		}

		/// <summary>
		/// Reports erroneous rows to the grid; true when there were some.
		/// </summary>
		internal bool ReportErroneousRows()
		{
			BeforeChange();
			List<GridRangeOwned> rows = ErroneousRows();
			if (rows.Count == 0)
				return false;
			errorsShown = true;
			Raise(EventsID.GridErroneousRows, rows);
			return true;
		}

		/// <summary>
		/// A run goes ahead only without erroneous rows; those are reported once, by the verify
		/// that 008 requests first or else here.
		/// </summary>
		internal bool CheckBeforeRun()
		{
			bool? verified = verifiedWithErrors;
			verifiedWithErrors = null;
			if (verified.HasValue)
				return !verified.Value;
			return !ReportErroneousRows();
		}

		/// <summary>
		/// Tells the views that the grid of one strategy changed. Rows from _r0 on moved, or the row
		/// count changed: the strategy is redrawn from that row on. Otherwise only the cells
		/// between the two corners were rewritten.
		/// </summary>
		internal void GridChanged(int _s, int _oldRowCount, ChangeType _type, int _r0, int _c0, int _r1, int _c1)
		{
			PortfolioStrategy st = strategies[_s];
			st.Normalize();
			if (_type != ChangeType.Reset || st.RowCount != _oldRowCount || _r1 >= st.RowCount)
			{
				ChangeType type = _type == ChangeType.Reset ? ChangeType.Change : _type;
				int from = Math.Max(0, Math.Min(_r0, st.RowCount - 1));
				Raise(EventsID.GridContentChange, new GridRangeOwnedChanging(_s, new GridRange(new GridRC(from, 0), GridRC.End), type));
			}
			else
			{
				Raise(EventsID.GridContentChange, new GridRangeOwnedChanging(_s, new GridRange(new GridRC(_r0, _c0), new GridRC(_r1, _c1)), ChangeType.Reset));
			}
		}

		internal void GridRowsChanged(int _s, int _oldRowCount, ChangeType _type, int _fromRow)
		{
			GridChanged(_s, _oldRowCount, _type, _fromRow, 0, _fromRow, 0);
		}

		/// <summary>
		/// Rewrites cells and tells the views, one event per strategy touched.
		/// </summary>
		internal void SetCells(List<Cell> _cells, Func<SymbolInfo, SymbolInfo> _value)
		{
			if (_cells.Count == 0)
				return;
			BeforeChange();
			Dictionary<int, int[]> bounds = new Dictionary<int, int[]>();
			Dictionary<int, int> oldCounts = new Dictionary<int, int>();
			foreach (Cell cell in _cells)
			{
				PortfolioStrategy st = strategies[cell.S];
				if (!oldCounts.ContainsKey(cell.S))
				{
					oldCounts[cell.S] = st.RowCount;
					bounds[cell.S] = new int[] { cell.R, cell.C, cell.R, cell.C };
				}
				int[] b = bounds[cell.S];
				b[0] = Math.Min(b[0], cell.R); b[1] = Math.Min(b[1], cell.C);
				b[2] = Math.Max(b[2], cell.R); b[3] = Math.Max(b[3], cell.C);
				st.EnsureRow(cell.R);
				st.Rows[cell.R][cell.C] = _value(st.Rows[cell.R][cell.C]);
			}
			foreach (KeyValuePair<int, int[]> b in bounds)
				GridChanged(b.Key, oldCounts[b.Key], ChangeType.Reset, b.Value[0], b.Value[1], b.Value[2], b.Value[3]);
		}

		/// <summary>
		/// A symbol named _name: a named symbol keeps its other settings, an empty cell takes the
		/// default symbol settings. An empty name empties the cell.
		/// </summary>
		internal SymbolInfo MakeSymbol(SymbolInfo _old, string _name)
		{
			_name = (_name ?? "").Trim();
			if (_name.Length == 0)
				return new SymbolInfo();
			SymbolInfo s = PortfolioStrategy.IsEmpty(_old) ? defaults.Defaults : _old;
			s.Name_ = _name;
			return s;
		}

		#endregion

		#region Current selections

		internal ICurrentSymbolsEx CurrentSymbols { get { return env.CurrentSymbols; } }

		/// <summary>
		/// The only selected strategy, or -1. Strategy, symbol list and signal list selections are
		/// all strategy indexes.
		/// </summary>
		internal int Single(ICurrentSelection<int> _sel)
		{
			if (_sel.Count != 1 || !ValidStrategy(_sel[0]))
				return -1;
			return _sel[0];
		}

		internal int SelectedStrategy { get { return Single(env.CurrentStrategies); } }
		internal int SelectedSymbolList { get { return Single(env.CurrentSymbolList); } }
		internal int SelectedSignalList { get { return Single(env.CurrentSignalList); } }

		/// <summary>
		/// The cells of a symbols selection, clipped to the grids, each once, in selection order.
		/// </summary>
		internal List<Cell> Cells(ICurrentSymbols _sel)
		{
			List<Cell> result = new List<Cell>();
			HashSet<long> seen = new HashSet<long>();
			for (int i = 0; i < _sel.Count; i++)
			{
				GridRangeOwned o = _sel[i];
				if (!ValidStrategy(o.ID))
					continue;
				PortfolioStrategy st = strategies[o.ID];
				GridRange range = o.Range;
				int r1 = range.To.RowIsEnd ? st.RowCount - 1 : Math.Min(range.To.Row, st.RowCount - 1);
				int c1 = range.To.ColumnIsEnd ? PortfolioStrategy.Columns - 1 : Math.Min(range.To.Column, PortfolioStrategy.Columns - 1);
				for (int r = Math.Max(0, range.From.Row); r <= r1; r++)
					for (int c = Math.Max(0, range.From.Column); c <= c1; c++)
						if (seen.Add(((long)o.ID << 40) | ((long)r << 8) | (long)c))
							result.Add(new Cell(o.ID, r, c));
			}
			return result;
		}

		internal List<Cell> SelectedCells() { return Cells(env.CurrentSymbols); }

		internal List<Cell> SelectedFilledCells()
		{
			return SelectedCells().FindAll(c => !PortfolioStrategy.IsEmpty(strategies[c.S].Rows[c.R][c.C]));
		}

		/// <summary>
		/// Rows touched by a symbols selection (only through column 0 when _tradeableOnly), without
		/// the empty row kept last, sorted by strategy and row.
		/// </summary>
		internal List<Cell> Rows(ICurrentSymbols _sel, bool _tradeableOnly)
		{
			List<Cell> result = new List<Cell>();
			foreach (Cell c in Cells(_sel))
			{
				if (_tradeableOnly && c.C != 0)
					continue;
				if (strategies[c.S].IsLastRow(c.R))
					continue;
				if (!result.Exists(x => x.S == c.S && x.R == c.R))
					result.Add(new Cell(c.S, c.R, 0));
			}
			result.Sort((a, b) => a.S != b.S ? a.S.CompareTo(b.S) : a.R.CompareTo(b.R));
			return result;
		}

		/// <summary>
		/// The single selected cell, or null when the selection is not exactly one cell.
		/// </summary>
		internal Cell? SingleCell()
		{
			List<Cell> cells = SelectedCells();
			if (cells.Count != 1)
				return null;
			return cells[0];
		}

		/// <summary>
		/// The single selected row (one strategy, one row, whatever columns), or null.
		/// </summary>
		internal Cell? SingleRow()
		{
			List<Cell> rows = Rows(env.CurrentSymbols, false);
			if (rows.Count != 1)
				return null;
			return rows[0];
		}

		internal static GridRangeOwned RowRange(int _s, int _r)
		{
			return new GridRangeOwned(_s, new GridRange(new GridRC(_r, 0), new GridRC(_r, PortfolioStrategy.Columns - 1)));
		}

		internal static GridRangeOwned CellRange(int _s, int _r, int _c)
		{
			return new GridRangeOwned(_s, new GridRange(new GridRC(_r, _c), new GridRC(_r, _c)));
		}

		#endregion
	}
}
