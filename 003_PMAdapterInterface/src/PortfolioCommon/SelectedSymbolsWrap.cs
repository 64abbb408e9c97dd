/*
 * Turns a selection of grid ranges into a flat list with one entry per cell, each holding the
 * strategy ID, row, column and the SymbolInfo found there, so the symbols can be edited and
 * written back. The first constructor expands every range of an ICurrentSymbols and sorts the
 * cells by row, then column. The second constructor takes a ready list as it is. Apply stores each
 * entry's Symbol back into the cell it came from.
 */
using System;
using System.Collections.Generic;
using PMAdapterInterface;
using PMAdapterInterface.environment;
using PMAdapterInterface.portfolio;

namespace PortfolioCommon
{
	public class SelectedSymbol
	{
		private int m_row;
		private int m_col;
		private int m_StrategyID;
		private SymbolInfo m_Symbol;

		public SelectedSymbol(int strategyID, int row, int col,
		                      SymbolInfo symbol)
		{
			m_StrategyID = strategyID;
			m_row = row;
			m_col = col;
			m_Symbol = symbol;
		}

		public int StrategyID { get { return m_StrategyID; } }

		public int Row { get { return m_row; } }

		public int Col { get { return m_col; } }

		public SymbolInfo Symbol { get { return m_Symbol; } set { m_Symbol = value; } }
	}

	/// <summary>
	/// Wrap for collection of SelectedSymbol
	/// </summary>
	public class SelectedSymbolsWrap
	{
    	IPortfolioStrategies m_strategies = null;

    	List<SelectedSymbol>  m_current_selection = new List<SelectedSymbol>();

    	/// <summary>
    	/// Ranges are expanded in selection order and then sorted once. The sort compares only row
    	/// and column, so cells from different strategies at the same position count as equal.
    	/// </summary>
    	public SelectedSymbolsWrap(ICurrentSymbols _symbols, IPortfolioManager _pm)
    	{
    		m_strategies = _pm.Strategies;
    		
    		for (int i=0; i < _symbols.Count; i++)
    		{
    			GridRangeOwned owned = _symbols[i];
    			ISymbolsGrid grid = m_strategies[owned.ID].Grid;
    			GridRange range = owned.Range;
    			extract_range(owned.ID, grid, range);
    		}
            
    		sort_selection();
    	}
        
    	/// <summary>
    	/// Keeps the caller's list itself, unsorted, so later changes made through either reference
    	/// are seen by both.
    	/// </summary>
    	public SelectedSymbolsWrap(IPortfolioManager _pm, List<SelectedSymbol> symbol_list) 
        {
            this.m_strategies = _pm.Strategies;
            this.m_current_selection = symbol_list;
        }

    	public List<SelectedSymbol> SelectedSymbols
    	{
    		get
    		{
    		    return m_current_selection;
    		}
            set
            {
                this.m_current_selection = value;
            }
    	}

        
    	/// <summary>
    	/// Writes back every entry, including unchanged ones; calling EraseEmptySymbols first keeps
    	/// empty symbols from being written.
    	/// </summary>
    	public void Apply()
    	{
    		foreach (SelectedSymbol symbol in m_current_selection)
    		{
    			ISymbolsGrid grid = m_strategies[symbol.StrategyID].Grid;
    			grid.Symbols[symbol.Row,symbol.Col] = symbol.Symbol;
    		}
    	}

    	#region private staff
    	
        public void EraseEmptySymbols()
        {
            // Advances i only when the entry stays, because RemoveAt shifts the next entry into
            // slot i.
            int i = 0;
            while (i < m_current_selection.Count)
            {
                SymbolInfo si = (m_current_selection[i]).Symbol;
                if (si.Empty)
                    m_current_selection.RemoveAt(i);
                else
                    i++;
            }

            foreach (SelectedSymbol ss in m_current_selection)
            {
                if (ss.Symbol.Empty)
                    m_current_selection.Remove(ss);
            }
        }
        
    	/// <summary>
    	/// Orders by row first and column second, ignoring strategy ID.
    	/// </summary>
    	private static int compare_items_by_cell(SelectedSymbol left, SelectedSymbol right)
    	{
    		if (left.Row < right.Row)
    		{
    			return -1;
    		}
    		if (left.Row > right.Row)
    		{
    			return 1;
    		}
    		if (left.Col < right.Col)
    		{
    			return -1;
    		}
    		if (left.Col > right.Col)
    		{
    			return 1;
    		}
    		return 0;
    	}
        
    	void sort_selection()
    	{
    		m_current_selection.Sort(compare_items_by_cell);
    	}

    	/// <summary>
    	/// Both ends are inclusive, hence the +1; e.g. rows 1..2 and columns 0..1 add four cells in
    	/// the order (1,0), (1,1), (2,0), (2,1).
    	/// </summary>
    	void extract_range(int strategyID, ISymbolsGrid _grid, GridRange _range)
    	{
    		int rstart=_range.From.Row,rend=_range.To.Row+1;
    		int cstart=_range.From.Column,cend=_range.To.Column+1;

    		for (int i=rstart;i<rend;i++)
    		{
    			for (int j=cstart;j<cend;j++)
    			{
    				m_current_selection.Add(new SelectedSymbol(strategyID, i, j,
    				                                           _grid.Symbols[i, j]));
    			}
    		}
    	}
        #endregion
    }
}
