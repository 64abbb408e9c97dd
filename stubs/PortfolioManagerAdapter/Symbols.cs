// Stands in for the host's portfolio engine: the work on the symbol grids (edit, format, insert,
// clear, remove, move, import, export). Symbol pickers are one plain name prompt; import and export
// use a text file of comma-separated names, one row per line.
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using PMAdapterInterface;
using PMAdapterInterface.portfolio;

namespace PortfolioManagerAdapter
{
	public partial class PortfolioManager
	{
		internal void ManualEdit(string _text)
		{
			List<Cell> cells = SelectedCells();
			if (cells.Count == 0)
				return;
			Cell first = cells[0];
			if ((strategies[first.S].Rows[first.R][first.C].Name_ ?? "") == (_text ?? "").Trim())
				return;
			SetCells(new List<Cell> { first }, old => MakeSymbol(old, _text));
		}

		/// <summary>
		/// Names the selected cells: with adding, empty cells too; without, only the named ones.
		/// </summary>
		internal void FormatSymbols(bool _adding)
		{
			List<Cell> cells = _adding ? SelectedCells() : SelectedFilledCells();
			string name = Dialogs.AskName(env, "Symbol", FirstName(cells));
			if (!string.IsNullOrEmpty(name))
				SetCells(cells, old => MakeSymbol(old, name));
		}

		internal List<Cell> SelectedTradeableCells()
		{
			List<Cell> rows = Rows(env.CurrentSymbols, false);
			return rows.FindAll(c => strategies[c.S].HasTradeable(c.R));
		}

		internal void FormatTradeable()
		{
			List<Cell> cells = SelectedTradeableCells();
			string name = Dialogs.AskName(env, "Tradeable symbol", FirstName(cells));
			if (!string.IsNullOrEmpty(name))
				SetCells(cells, old => MakeSymbol(old, name));
		}

		string FirstName(List<Cell> _cells)
		{
			foreach (Cell c in _cells)
			{
				string n = strategies[c.S].Rows[c.R][c.C].Name_;
				if (!string.IsNullOrEmpty(n))
					return n;
			}
			return "";
		}

		/// <summary>
		/// Where a new tradeable symbol goes: the end of the selected symbol list or strategy, else
		/// before the first selected grid row.
		/// </summary>
		internal Cell? InsertPosition()
		{
			int s = SelectedSymbolList >= 0 ? SelectedSymbolList : SelectedStrategy;
			if (s >= 0)
				return new Cell(s, strategies[s].RowCount - 1, 0);
			List<Cell> cells = SelectedCells();
			if (cells.Count == 0)
				return null;
			return cells[0];
		}

		internal void InsertTradeable()
		{
			Cell at = InsertPosition().Value;
			string name = Dialogs.AskName(env, "Tradeable symbol", "");
			if (name == null)
				return;
			SymbolInfo[] row = new SymbolInfo[PortfolioStrategy.Columns];
			row[0] = MakeSymbol(new SymbolInfo(), name);
			int r = InsertRows(at.S, at.R, new List<SymbolInfo[]> { row });
			env.CurrentSymbols.SelectAsync(RowRange(at.S, r));
		}

		internal static int FreeSlot(SymbolInfo[] _row)
		{
			for (int c = 1; c < PortfolioStrategy.Columns; c++)
				if (PortfolioStrategy.IsEmpty(_row[c]))
					return c;
			return -1;
		}

		/// <summary>
		/// The selected row when it has a tradeable symbol and a free informational column.
		/// </summary>
		internal Cell? RowForInformational()
		{
			Cell? row = SingleRow();
			if (row == null || !strategies[row.Value.S].HasTradeable(row.Value.R)
				|| FreeSlot(strategies[row.Value.S].Rows[row.Value.R]) < 0)
				return null;
			return row;
		}

		internal void InsertInformational()
		{
			Cell row = RowForInformational().Value;
			string name = Dialogs.AskName(env, "Informational symbol", "");
			if (string.IsNullOrEmpty(name))
				return;
			Cell cell = new Cell(row.S, row.R, FreeSlot(strategies[row.S].Rows[row.R]));
			SetCells(new List<Cell> { cell }, old => MakeSymbol(old, name));
		}

		internal void ClearCells()
		{
			SetCells(SelectedFilledCells(), old => new SymbolInfo());
		}

		/// <summary>
		/// Inserts rows before row _at (never after the empty row kept last) and returns where they
		/// went.
		/// </summary>
		internal int InsertRows(int _s, int _at, List<SymbolInfo[]> _rows)
		{
			BeforeChange();
			PortfolioStrategy st = strategies[_s];
			int old = st.RowCount;
			int at = Math.Max(0, Math.Min(_at, st.RowCount - 1));
			st.Rows.InsertRange(at, _rows);
			GridRowsChanged(_s, old, ChangeType.Insert, at);
			return at;
		}

		/// <summary>
		/// Removes rows given sorted by strategy and row, one event per strategy.
		/// </summary>
		internal void RemoveRows(List<Cell> _rows)
		{
			if (_rows.Count == 0)
				return;
			BeforeChange();
			Dictionary<int, int> oldCounts = new Dictionary<int, int>();
			Dictionary<int, int> firstRows = new Dictionary<int, int>();
			for (int i = _rows.Count - 1; i >= 0; i--)
			{
				Cell row = _rows[i];
				if (!oldCounts.ContainsKey(row.S))
					oldCounts[row.S] = strategies[row.S].RowCount;
				firstRows[row.S] = row.R;
				strategies[row.S].Rows.RemoveAt(row.R);
			}
			foreach (KeyValuePair<int, int> s in oldCounts)
				GridRowsChanged(s.Key, s.Value, ChangeType.Delete, firstRows[s.Key]);
		}

		/// <summary>
		/// The nearest row above (-1) or below (+1) with a tradeable symbol, or -1.
		/// </summary>
		internal int TradeableNeighbour(Cell _row, int _step)
		{
			PortfolioStrategy st = strategies[_row.S];
			if (!st.HasTradeable(_row.R))
				return -1;
			for (int r = _row.R + _step; r >= 0 && r < st.RowCount; r += _step)
				if (st.HasTradeable(r))
					return r;
			return -1;
		}

		internal void MoveTradeable(int _step)
		{
			Cell row = SingleRow().Value;
			int other = TradeableNeighbour(row, _step);
			BeforeChange();
			PortfolioStrategy st = strategies[row.S];
			SymbolInfo[] t = st.Rows[row.R];
			st.Rows[row.R] = st.Rows[other];
			st.Rows[other] = t;
			GridChanged(row.S, st.RowCount, ChangeType.Reset, Math.Min(row.R, other), 0, Math.Max(row.R, other), PortfolioStrategy.Columns - 1);
			env.CurrentSymbols.SelectAsync(RowRange(row.S, other));
		}

		/// <summary>
		/// The nearest informational column left (-1) or right (+1) of the selected informational
		/// symbol that holds a symbol, or -1.
		/// </summary>
		internal int InformationalNeighbour(Cell _cell, int _step)
		{
			SymbolInfo[] row = strategies[_cell.S].Rows[_cell.R];
			if (_cell.C < 1 || PortfolioStrategy.IsEmpty(row[_cell.C]))
				return -1;
			for (int c = _cell.C + _step; c >= 1 && c < PortfolioStrategy.Columns; c += _step)
				if (!PortfolioStrategy.IsEmpty(row[c]))
					return c;
			return -1;
		}

		internal void MoveInformational(int _step)
		{
			Cell cell = SingleCell().Value;
			int other = InformationalNeighbour(cell, _step);
			BeforeChange();
			PortfolioStrategy st = strategies[cell.S];
			SymbolInfo[] row = st.Rows[cell.R];
			SymbolInfo t = row[cell.C];
			row[cell.C] = row[other];
			row[other] = t;
			GridChanged(cell.S, st.RowCount, ChangeType.Reset, cell.R, Math.Min(cell.C, other), cell.R, Math.Max(cell.C, other));
			env.CurrentSymbols.SelectAsync(CellRange(cell.S, cell.R, other));
		}

		/// <summary>
		/// Puts a symbol into the informational columns of a row at column _pos (1..10, 10 meaning
		/// after the last), shifting neighbours toward the nearest free column. Returns the column
		/// it went to, or -1 when the row is full.
		/// </summary>
		internal static int InsertIntoSlots(SymbolInfo[] _row, int _pos, SymbolInfo _symbol)
		{
			for (int e = _pos; e < PortfolioStrategy.Columns; e++)
			{
				if (PortfolioStrategy.IsEmpty(_row[e]))
				{
					for (int c = e; c > _pos; c--)
						_row[c] = _row[c - 1];
					_row[_pos] = _symbol;
					return _pos;
				}
			}
			for (int e = _pos - 1; e >= 1; e--)
			{
				if (PortfolioStrategy.IsEmpty(_row[e]))
				{
					for (int c = e; c < _pos - 1; c++)
						_row[c] = _row[c + 1];
					_row[_pos - 1] = _symbol;
					return _pos - 1;
				}
			}
			return -1;
		}

		internal void ExportInstrumentList(int _s)
		{
			SaveFileDialog dialog = new SaveFileDialog();
			dialog.Title = "Export instrument list (stand-in engine: names, comma-separated, one row per line)";
			dialog.Filter = "Instrument list (*.txt)|*.txt|All files (*.*)|*.*";
			dialog.DefaultExt = ".txt";
			if (dialog.ShowDialog(Dialogs.Owner(env)) != DialogResult.OK)
				return;
			List<string> lines = new List<string>();
			foreach (SymbolInfo[] row in strategies[_s].FilledRows())
			{
				int last = row.Length - 1;
				while (last > 0 && PortfolioStrategy.IsEmpty(row[last]))
					last--;
				string[] names = new string[last + 1];
				for (int c = 0; c <= last; c++)
					names[c] = row[c].Name_ ?? "";
				lines.Add(string.Join(",", names));
			}
			File.WriteAllLines(dialog.FileName, lines.ToArray());
		}

		internal void ImportInstrumentList(int _s)
		{
			OpenFileDialog dialog = new OpenFileDialog();
			dialog.Title = "Import instrument list (stand-in engine: names, comma-separated, one row per line)";
			dialog.Filter = "Instrument list (*.txt)|*.txt|All files (*.*)|*.*";
			if (dialog.ShowDialog(Dialogs.Owner(env)) != DialogResult.OK)
				return;
			List<SymbolInfo[]> rows = new List<SymbolInfo[]>();
			foreach (string line in File.ReadAllLines(dialog.FileName))
			{
				if (line.Trim().Length == 0)
					continue;
				string[] names = line.Split(',');
				SymbolInfo[] row = new SymbolInfo[PortfolioStrategy.Columns];
				for (int c = 0; c < names.Length && c < row.Length; c++)
					row[c] = MakeSymbol(new SymbolInfo(), names[c]);
				rows.Add(row);
			}
			if (rows.Count != 0)
				InsertRows(_s, strategies[_s].RowCount, rows);
		}
	}
}
