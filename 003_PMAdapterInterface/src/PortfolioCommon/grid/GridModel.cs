/*
 * Captures a rectangular block of SymbolInfo cells from strategy grids into a two-dimensional
 * array and writes it back into grids, with helpers that move the whole model through the
 * clipboard under a custom format. One constructor copies a whole strategy grid minus its last
 * row. The other merges the current selection and stacks its ranges vertically, keeping the result
 * only when all ranges have the same width. Apply then either spreads a single cell over every
 * selected range or pastes the block at the start of the first selected range.
 */
using System;
using System.Windows.Forms;
using PMAdapterInterface;
using PMAdapterInterface.environment;
using PMAdapterInterface.portfolio;

namespace PortfolioCommon.grid {
  [Serializable]
  public sealed class GridModel {
    //полагаемся на автогенеренный NET serializer 
    [NonSerialized]
    private const string FormatName = "AlviZo Grid Clipboard Format Name 1.0";
    private readonly SymbolInfo[,] m_symbols;

    /// <summary>
    /// Sums the row counts of all ranges and takes the column count of the first. It fails on an
    /// empty selection or when any range differs in width. Example: ranges of 2x3 and 4x3 give 6
    /// rows and 3 columns, while 2x3 and 1x2 return false.
    /// </summary>
    private static bool calc_columns_count(ICurrentSymbols _symbols, out int _rows, out int _columns) {
      _rows = 0;
      _columns = 0;
      if (_symbols.Count == 0)
        return false;
      GridRange r = _symbols[0].Range;
      _columns = r.ColumnsCount;
      _rows = r.RowsCount;
      for (int i = 1; i < _symbols.Count; i++) {
        GridRangeOwned _or = _symbols[i];
        _rows += _or.Range.RowsCount;
        if (_or.Range.ColumnsCount != _columns)
          return false;
      }
      return _rows > 0 && _columns > 0;
    } //calc_columns_count

    //вытаскивает данные из теккущего выделенного набора в согласии с правилом
    //многоконечного выделения по строкам - набор (выравнивается по ширине по самой левой колонке)
    //строки с ячейками выделенных по ctrl++ ...  приклеиваются снизу
    private static SymbolInfo[,] extract_cells(ICurrentSymbols _symbols, IPortfolioManager _pm) {
      // A 0x0 array is returned on every failure, which makes Empty true.
      SymbolInfo[,] result = new SymbolInfo[0, 0];

      int rows, columns;

      RangesMerger merger = new RangesMerger(_symbols, _pm);
      // Nothing is captured unless the merger reports that the selection could be merged.
      if (!merger.IsMerged)
        return result;

      if (!calc_columns_count(merger.CurrentSelection, out rows, out columns))
        return result;

      SymbolInfo[,] res = new SymbolInfo[rows, columns];
      IPortfolioStrategies strategies = _pm.Strategies;
      int offset = 0;
      for (int i = 0; i < merger.CurrentSelection.Count; i++) {
        GridRangeOwned _or = merger.CurrentSelection[i];
        ISymbolsGrid grid = strategies[_or.ID].Grid;
        GridRange r = _or.Range;
        // Each range is written below the previous ones, starting at column 0 of the result.
        fill_range(grid, res, offset, r);
        offset += r.RowsCount;
      }
      if (rows == offset)
        return res;
      return result;
    }

    private static void fill_range(ISymbolsGrid _grid, SymbolInfo[,] _result, int _row_offset, GridRange _range) {
      int r_start = _range.From.Row;
      int c_start = _range.From.Column;
      // The To end is inclusive unless it is flagged as the grid end. From row 2 to To row 4 gives
      // 3 rows, while an end flag on a 10-row grid gives 8.
      int r_count = (_range.To.RowIsEnd ? _grid.RowCount : _range.To.Row + 1) - r_start;
      int c_count = (_range.To.ColumnIsEnd ? _grid.ColumnCount : _range.To.Column + 1) - c_start;
      for (int r = 0; r < r_count; r++) {
        for (int c = 0; c < c_count; c++) {
          _result[r + _row_offset, c] = _grid.Symbols[r_start + r, c_start + c];
        }
      }
    }

    //стратегию сохраняем с полностью выделенными строками - т.е. без пустой строки в конце
    private static SymbolInfo[,] extract_cells(int strategy_id, IPortfolioManager _pm) {
      ISymbolsGrid grid = _pm.Strategies[strategy_id].Grid;
      // The last grid row is left out, so a grid with 5 rows yields 4.
      SymbolInfo[,] result = new SymbolInfo[grid.RowCount - 1, grid.ColumnCount];
      int rc = result.GetLength(0);
      int cc = result.GetLength(1);
      for (int r = 0; r < rc; r++) {
        for (int c = 0; c < cc; c++) {
          result[r, c] = grid.Symbols[r, c];
        }
      }
      return result;
    } //extract_cells(strategy_id, pm)

    public GridModel(int strategy_id, IPortfolioManager _pm) {
      m_symbols = extract_cells(strategy_id, _pm);
    }

    public GridModel(ICurrentSymbols _symbols, IPortfolioManager _pm) {
      m_symbols = extract_cells(_symbols, _pm);
    } //GridModel(ICurrentSymbols  _symbols, IPortfolioManager _pm)

    //клетки не созданы - нет информации для сохранения/восстановления состояния
    public bool Empty {
      get {
        if (m_symbols == null)
          return true;
        return (0 == m_symbols.Length);
      }
    }
    /// <summary>
    /// True only for a 1x1 model.
    /// </summary>
    public bool IsSingle {
      get {
        if (Empty)
          return false;
        if (1 < Symbols.GetLength(0) || 1 < Symbols.GetLength(1))
          return false;
        return true;
      }
    }

    public SymbolInfo[,] Symbols {
      get { return m_symbols; }
    }

    public void Apply(ICurrentSymbols _symbols, IPortfolioManager _pm) {
      //все применения КАЖДЫЙ отдельный символ вставляеться
      //индивидуально, дым - отдельный диапазон дыма множественного выделения
      if (IsSingle)
        ApplySingle(_symbols, _pm);
      //набор символов приклеивается "блоком"
      else ApplyBlock(_symbols[0], _pm);
    }
    private void ApplyBlock(GridRangeOwned _insert_pos, IPortfolioManager _pm) {
      ISymbolsGrid grid = _pm.Strategies[_insert_pos.ID].Grid;
      GridRC pos = _insert_pos.Range.From;
      int column_offset = pos.Column;
      // Columns that would run past the grid's right edge are dropped: a 5-wide block pasted at
      // column 6 of an 8-column grid writes 2 columns.
      int new_c_count = Math.Min(Symbols.GetLength(1), grid.ColumnCount - column_offset);

      for (int r = 0; r < Symbols.GetLength(0); r++) {
        for (int c = 0; c < new_c_count; c++) {
          grid.Symbols[r + pos.Row, c + column_offset] = Symbols[r, c];
        }
      }
    }
    //обобщение на произвольные выделенные области - на самом деле описано как разброс
    //одного саммого дипазма
    private void ApplySingle(ICurrentSymbols _symbols, IPortfolioManager _pm) {
      IPortfolioStrategies strategies = _pm.Strategies;
      SymbolInfo v = Symbols[0, 0];
      // The one cell is written into every cell of every selected range, across all strategies
      // those ranges belong to.
      for (int i = 0; i < _symbols.Count; i++) {
        GridRangeOwned _or = _symbols[i];
        ISymbolsGrid grid = strategies[_or.ID].Grid;
        apply_range(grid, _or.Range, v);
      }
    }

    private static void apply_range(ISymbolsGrid _grid, GridRange _range, SymbolInfo _symbol) {
      ISymbolsGridSymbols symbols = _grid.Symbols;
      // Uses the same inclusive-To and end-flag rule as fill_range.
      int r_end = _range.To.RowIsEnd ? _grid.RowCount : _range.To.Row + 1;
      int c_end = _range.To.ColumnIsEnd ? _grid.ColumnCount : _range.To.Column + 1;
      for (int r = _range.From.Row; r < r_end; r++) {
        for (int c = _range.From.Column; c < c_end; c++) {
          symbols[r, c] = _symbol;
        }
      }
    }

    //для упрощения механизма взаимодействия ограничиваемся только полями с
    //сериалзовывемыми данными 	

    //при этом общем clipboard для буфера обмена результата существенно
    //различаются
    public static void SaveMeToClipboard(GridModel _grid) {
      Clipboard.SetData(FormatName, _grid);
    }
    public static GridModel RestoreMeFromClipboard() {
      return (GridModel)Clipboard.GetData(FormatName);
    }
    public static bool IsMeInClipboard() {
      bool im_in = false;
      try {
        // Any exception from the clipboard query is treated as the format being absent.
        im_in = Clipboard.ContainsData(FormatName);
      } catch(Exception) {
      }
      return im_in;
    } //IsMeInClipBoard
  } //GridModel
} //PortfolioCommon.grid
