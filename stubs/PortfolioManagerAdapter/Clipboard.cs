// Stands in for the host's portfolio engine: the engine's own clipboard of symbols and signals
// (not the system clipboard), with the copy and paste work of the portfolio. Symbol blocks are
// held as 003's GridModel.
using System.Collections.Generic;
using PMAdapterInterface;
using PMAdapterInterface.environment;
using PMAdapterInterface.portfolio;
using PortfolioCommon;
using PortfolioCommon.grid;

namespace PortfolioManagerAdapter
{
	enum ClipKind { None, Cells, Rows, SymbolList, Signals, SignalList }

	class PortfolioClipboard
	{
		public ClipKind Kind;
		public GridModel Block;
		public List<string> Signals;

		public bool HoldsRows { get { return Kind == ClipKind.Rows || Kind == ClipKind.SymbolList; } }
		public bool HoldsSymbols { get { return Kind == ClipKind.Cells || HoldsRows; } }
		public bool HoldsSignals { get { return Kind == ClipKind.Signals || Kind == ClipKind.SignalList; } }

		public void Clear()
		{
			Kind = ClipKind.None;
			Block = null;
			Signals = null;
		}
	}

	public partial class PortfolioManager
	{
		void PutBlock(ClipKind _kind, GridModel _block)
		{
			if (_block.Empty)
				return;
			clipboard.Clear();
			clipboard.Kind = _kind;
			clipboard.Block = _block;
			Raise(EventsID.ClipBoardContentChange, null);
		}

		void PutSignals(ClipKind _kind, List<string> _names)
		{
			clipboard.Clear();
			clipboard.Kind = _kind;
			clipboard.Signals = _names;
			Raise(EventsID.ClipBoardContentChange, null);
		}

		internal void CopyCells()
		{
			PutBlock(ClipKind.Cells, new GridModel(env.CurrentSymbols, this));
		}

		internal void CopyRows()
		{
			List<GridRangeOwned> ranges = new List<GridRangeOwned>();
			foreach (Cell row in Rows(env.CurrentSymbols, false))
				ranges.Add(RowRange(row.S, row.R));
			PutBlock(ClipKind.Rows, new GridModel(new CurrentSymbolsContext(ranges), this));
		}

		internal void CopySymbolList(int _s)
		{
			PutBlock(ClipKind.SymbolList, new GridModel(_s, this));
		}

		internal void CopySignals(ICurrentSignals _sel)
		{
			List<string> names = new List<string>();
			foreach (SignalIdOwned id in SortedSignals(_sel))
				names.Add(strategies[id.StrategyID].SignalNames[id.Id.Value]);
			PutSignals(ClipKind.Signals, names);
		}

		internal void CopySignalList(int _s)
		{
			PutSignals(ClipKind.SignalList, new List<string>(strategies[_s].SignalNames));
		}

		/// <summary>
		/// Inserts the copied rows before row _at of strategy _s (at the end when _at is past the
		/// last filled row).
		/// </summary>
		internal void PasteRows(int _s, int _at)
		{
			SymbolInfo[,] block = clipboard.Block.Symbols;
			List<SymbolInfo[]> rows = new List<SymbolInfo[]>();
			for (int r = 0; r < block.GetLength(0); r++)
			{
				SymbolInfo[] row = new SymbolInfo[PortfolioStrategy.Columns];
				for (int c = 0; c < block.GetLength(1) && c < PortfolioStrategy.Columns; c++)
					row[c] = block[r, c];
				rows.Add(row);
			}
			InsertRows(_s, _at, rows);
		}

		/// <summary>
		/// Pastes into the grid selection by 003's GridModel rule: one symbol fills every selected
		/// cell, a block goes to the first selected cell.
		/// </summary>
		internal void PasteCells()
		{
			ICurrentSymbols sel = env.CurrentSymbols;
			List<int> touched = new List<int>();
			for (int i = 0; i < sel.Count; i++)
				if (!touched.Contains(sel[i].ID) && (clipboard.Block.IsSingle || i == 0))
					touched.Add(sel[i].ID);
			BeforeChange();
			Dictionary<int, int> oldCounts = new Dictionary<int, int>();
			foreach (int s in touched)
				oldCounts[s] = strategies[s].RowCount;
			clipboard.Block.Apply(sel, this);
			int firstRow = sel[0].Range.From.Row;
			foreach (int s in touched)
				GridRowsChanged(s, oldCounts[s], ChangeType.Change, s == sel[0].ID ? firstRow : 0);
		}

		internal void PasteSignals(int _s)
		{
			AddSignals(_s, clipboard.Signals);
		}

		/// <summary>
		/// A strategy takes copied rows into its symbol list and copied signals into its signal
		/// list.
		/// </summary>
		internal void PasteToStrategy(int _s)
		{
			if (clipboard.HoldsRows)
				PasteRows(_s, strategies[_s].RowCount);
			else if (clipboard.HoldsSignals)
				PasteSignals(_s);
		}
	}
}
