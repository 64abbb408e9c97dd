// Stands in for the host's portfolio engine: the drag-and-drop commands of the strategy tree. A
// command is made for what is dragged; it tells which drops a target allows (Up = before it,
// Down = after it, Into = inside it) and moves the dragged items there.
using System;
using System.Collections.Generic;
using PMAdapterInterface;
using PMAdapterInterface.commands;
using PMAdapterInterface.environment;
using PMAdapterInterface.portfolio;

namespace PortfolioManagerAdapter
{
	class DragDropCommand : IDynamicCommand
	{
		readonly PortfolioManager pm;
		readonly CommandID id;
		readonly ICurrentContext source;

		public DragDropCommand(PortfolioManager _pm, CommandID _id, ICurrentContext _source)
		{
			if (_id < CommandID.DragDropStrategy)
				throw new ArgumentException(_id + " is not a drag-and-drop command", "_id");
			pm = _pm;
			id = _id;
			source = _source;
		}

		public DropDirection GetDropDirection(ICurrentContext _target)
		{
			try
			{
				return Directions(_target);
			}
			catch (Exception)
			{
				return DropDirection.None;
			}
		}

		public void Do(ICurrentContext _target, DropDirection _destination)
		{
			if (_destination == DropDirection.None || (Directions(_target) & _destination) != _destination)
				return;
			bool after = _destination == DropDirection.Down;
			switch (id)
			{
				case CommandID.DragDropStrategy:
				{
					int s = Index(source as ICurrentStrategies), t = Index(_target as ICurrentStrategies);
					pm.MoveStrategy(s, t - (s < t ? 1 : 0) + (after ? 1 : 0));
					break;
				}
				case CommandID.DragDropSymbolList:
					pm.MoveSymbolList(Index(source as ICurrentSymbolList), Container(_target));
					break;
				case CommandID.DragDropSignalList:
					pm.MoveSignalList(Index(source as ICurrentSignalList), Container(_target));
					break;
				case CommandID.DragDropSignal:
				{
					List<SignalIdOwned> moved = pm.SortedSignals((ICurrentSignals)source);
					if (_destination == DropDirection.Into)
						pm.MoveSignals(moved, Container(_target), int.MaxValue);
					else
					{
						SignalIdOwned t = pm.SortedSignals((ICurrentSignals)_target)[0];
						pm.MoveSignals(moved, t.StrategyID, t.Id.Value + (after ? 1 : 0));
					}
					break;
				}
				case CommandID.DragDropTradeableSymbol:
				{
					List<Cell> rows = pm.Rows((ICurrentSymbols)source, true);
					if (_destination == DropDirection.Into)
						pm.MoveRows(rows, Container(_target), int.MaxValue);
					else
					{
						Cell t = pm.Cells((ICurrentSymbols)_target)[0];
						pm.MoveRows(rows, t.S, t.R + (after ? 1 : 0));
					}
					break;
				}
				case CommandID.DragDropInformationSymbol:
				{
					Cell from = pm.Cells((ICurrentSymbols)source)[0];
					Cell t = pm.Cells((ICurrentSymbols)_target)[0];
					pm.MoveInformationalTo(from, t.S, t.R, _destination == DropDirection.Into ? 0 : t.C + (after ? 1 : 0));
					break;
				}
			}
		}

		/// <summary>
		/// The strategy of a one-item strategy, symbol list or signal list context, or -1.
		/// </summary>
		int Index(ICurrentSelection<int> _sel)
		{
			return _sel == null ? -1 : pm.Single(_sel);
		}

		/// <summary>
		/// The strategy a drop into a strategy, symbol list or signal list node goes to, or -1.
		/// </summary>
		int Container(ICurrentContext _target)
		{
			if (_target is ICurrentStrategies || _target is ICurrentSymbolList || _target is ICurrentSignalList)
				return Index(_target as ICurrentSelection<int>);
			return -1;
		}

		DropDirection Directions(ICurrentContext _target)
		{
			const DropDirection around = DropDirection.Up | DropDirection.Down;
			switch (id)
			{
				case CommandID.DragDropStrategy:
				{
					int s = Index(source as ICurrentStrategies), t = Index(_target as ICurrentStrategies);
					return s >= 0 && t >= 0 && s != t ? around : DropDirection.None;
				}
				case CommandID.DragDropSymbolList:
				{
					int s = Index(source as ICurrentSymbolList), t = Container(_target);
					bool ok = s >= 0 && t >= 0 && s != t && !(_target is ICurrentSignalList) && pm.Strategy(s).FilledRows().Count != 0;
					return ok ? DropDirection.Into : DropDirection.None;
				}
				case CommandID.DragDropSignalList:
				{
					int s = Index(source as ICurrentSignalList), t = Container(_target);
					bool ok = s >= 0 && t >= 0 && s != t && !(_target is ICurrentSymbolList) && pm.Strategy(s).SignalNames.Count != 0;
					return ok ? DropDirection.Into : DropDirection.None;
				}
				case CommandID.DragDropSignal:
				{
					List<SignalIdOwned> moved = pm.SortedSignals((ICurrentSignals)source);
					if (moved.Count == 0)
						return DropDirection.None;
					if (_target is ICurrentSignals)
					{
						List<SignalIdOwned> t = pm.SortedSignals((ICurrentSignals)_target);
						return t.Count == 1 && !moved.Contains(t[0]) ? around : DropDirection.None;
					}
					return Container(_target) >= 0 && !(_target is ICurrentSymbolList) ? DropDirection.Into : DropDirection.None;
				}
				case CommandID.DragDropTradeableSymbol:
				{
					List<Cell> rows = pm.Rows((ICurrentSymbols)source, true);
					if (rows.Count == 0)
						return DropDirection.None;
					if (_target is ICurrentSymbols)
					{
						List<Cell> t = pm.Cells((ICurrentSymbols)_target);
						bool ok = t.Count == 1 && t[0].C == 0 && pm.Strategy(t[0].S).HasTradeable(t[0].R)
							&& !rows.Exists(r => r.S == t[0].S && r.R == t[0].R);
						return ok ? around : DropDirection.None;
					}
					return Container(_target) >= 0 && !(_target is ICurrentSignalList) ? DropDirection.Into : DropDirection.None;
				}
				case CommandID.DragDropInformationSymbol:
				{
					List<Cell> src = pm.Cells((ICurrentSymbols)source);
					List<Cell> t = _target is ICurrentSymbols ? pm.Cells((ICurrentSymbols)_target) : new List<Cell>();
					if (src.Count != 1 || src[0].C < 1 || t.Count != 1)
						return DropDirection.None;
					Cell from = src[0], to = t[0];
					if (PortfolioStrategy.IsEmpty(pm.Strategy(from.S).Rows[from.R][from.C]))
						return DropDirection.None;
					SymbolInfo[] row = pm.Strategy(to.S).Rows[to.R];
					bool sameRow = from.S == to.S && from.R == to.R;
					if (to.C == 0)
						return pm.Strategy(to.S).HasTradeable(to.R) && !sameRow && PortfolioManager.FreeSlot(row) >= 0 ? DropDirection.Into : DropDirection.None;
					bool ok = to.C != from.C || !sameRow;
					return ok && !PortfolioStrategy.IsEmpty(row[to.C]) && (sameRow || PortfolioManager.FreeSlot(row) >= 0) ? around : DropDirection.None;
				}
			}
			return DropDirection.None;
		}

		public void Dispose()
		{
		}
	}

	public partial class PortfolioManager
	{
		/// <summary>
		/// Moves the filled rows of one strategy's symbol list to the end of another's.
		/// </summary>
		internal void MoveSymbolList(int _from, int _to)
		{
			List<Cell> rows = new List<Cell>();
			for (int r = 0; r < strategies[_from].RowCount; r++)
				if (!strategies[_from].IsRowEmpty(r))
					rows.Add(new Cell(_from, r, 0));
			MoveRows(rows, _to, int.MaxValue);
		}

		/// <summary>
		/// Takes the rows out (sorted by strategy and row) and puts them, in order, before row _at
		/// of strategy _to as it was before they left.
		/// </summary>
		internal void MoveRows(List<Cell> _rows, int _to, int _at)
		{
			BeforeChange();
			Dictionary<int, int> oldCounts = new Dictionary<int, int>();
			Dictionary<int, int> firstRows = new Dictionary<int, int>();
			oldCounts[_to] = strategies[_to].RowCount;
			List<SymbolInfo[]> moved = new List<SymbolInfo[]>();
			int at = Math.Min(_at, strategies[_to].RowCount - 1);
			for (int i = _rows.Count - 1; i >= 0; i--)
			{
				Cell row = _rows[i];
				if (!oldCounts.ContainsKey(row.S))
					oldCounts[row.S] = strategies[row.S].RowCount;
				firstRows[row.S] = row.R;
				moved.Insert(0, strategies[row.S].Rows[row.R]);
				strategies[row.S].Rows.RemoveAt(row.R);
				if (row.S == _to && row.R < at)
					at--;
			}
			at = Math.Max(0, Math.Min(at, strategies[_to].RowCount - 1));
			strategies[_to].Rows.InsertRange(at, moved);
			firstRows[_to] = firstRows.ContainsKey(_to) ? Math.Min(firstRows[_to], at) : at;
			foreach (KeyValuePair<int, int> s in oldCounts)
				GridRowsChanged(s.Key, s.Value, ChangeType.Move, firstRows[s.Key]);
			List<GridRangeOwned> selection = new List<GridRangeOwned>();
			for (int i = 0; i < moved.Count; i++)
				selection.Add(RowRange(_to, at + i));
			env.CurrentSymbols.SelectAsync(selection);
		}

		internal void MoveSignalList(int _from, int _to)
		{
			List<SignalIdOwned> all = new List<SignalIdOwned>();
			for (int i = 0; i < strategies[_from].SignalNames.Count; i++)
				all.Add(new SignalIdOwned(_from, i));
			MoveSignals(all, _to, int.MaxValue);
		}

		/// <summary>
		/// Takes the signals out (sorted) and puts them, in order, before signal _at of strategy _to
		/// as it was before they left.
		/// </summary>
		internal void MoveSignals(List<SignalIdOwned> _signals, int _to, int _at)
		{
			BeforeChange();
			List<int> touched = new List<int> { _to };
			List<string> moved = new List<string>();
			int at = Math.Min(_at, strategies[_to].SignalNames.Count);
			for (int i = _signals.Count - 1; i >= 0; i--)
			{
				SignalIdOwned s = _signals[i];
				if (!touched.Contains(s.StrategyID))
					touched.Add(s.StrategyID);
				moved.Insert(0, strategies[s.StrategyID].SignalNames[s.Id.Value]);
				strategies[s.StrategyID].SignalNames.RemoveAt(s.Id.Value);
				if (s.StrategyID == _to && s.Id.Value < at)
					at--;
			}
			strategies[_to].SignalNames.InsertRange(at, moved);
			foreach (int s in touched)
				Raise(EventsID.SignalsCollectionChange, new SignalChangeInfo(s, ChangeType.Reset));
			List<SignalIdOwned> selection = new List<SignalIdOwned>();
			for (int i = 0; i < moved.Count; i++)
				selection.Add(new SignalIdOwned(_to, at + i));
			env.CurrentSignals.SelectAsync(selection);
		}

		/// <summary>
		/// Moves an informational symbol into row _row of strategy _to: at column _column (shifting
		/// neighbours toward a free column), or into the first free column when _column is 0.
		/// </summary>
		internal void MoveInformationalTo(Cell _from, int _to, int _row, int _column)
		{
			BeforeChange();
			SymbolInfo[] source = strategies[_from.S].Rows[_from.R];
			SymbolInfo[] target = strategies[_to].Rows[_row];
			SymbolInfo symbol = source[_from.C];
			source[_from.C] = new SymbolInfo();
			int column = _column == 0 ? InsertIntoSlots(target, FreeSlot(target), symbol) : InsertIntoSlots(target, _column, symbol);
			if (column < 0)
			{
				source[_from.C] = symbol;
				return;
			}
			int last = PortfolioStrategy.Columns - 1;
			if (_from.S == _to)
				GridChanged(_to, strategies[_to].RowCount, ChangeType.Reset, Math.Min(_from.R, _row), 1, Math.Max(_from.R, _row), last);
			else
			{
				GridChanged(_from.S, strategies[_from.S].RowCount, ChangeType.Reset, _from.R, 1, _from.R, last);
				GridChanged(_to, strategies[_to].RowCount, ChangeType.Reset, _row, 1, _row, last);
			}
			env.CurrentSymbols.SelectAsync(CellRange(_to, _row, column));
		}
	}
}
