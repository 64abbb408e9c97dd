/*
 * Draws one strategy's block in the shared symbol grid. The block starts at grid row
 * viewRange.First - 1, which holds a header cell spanning all grid columns with the strategy icon
 * and name; strategy row k is shown at grid row viewRange.First + k. Draw rebuilds a requested
 * range of rows cell by cell from the strategy's strings and validity attributes, and recreates
 * any grid row whose first cell has the wrong column span. HighlightGridRange maps a strategy
 * range onto grid rows the same way and calls a highlighter for each cell. The header cell style
 * is built once in the constructor.
 */
using System.Collections.Generic;
using PortfolioCommon;
using SourceGrid;
using SourceGrid.Cells;
using SourceGrid.Cells.Controllers;
using SourceGrid.Cells.Editors;
using SourceGrid.Cells.Views;
using SourceGrid.Selection;
using System.Windows.Forms;
using DormeMex.Properties;
using DevAge.Drawing;
using DevAge.Drawing.VisualElements;
using System.Drawing;
using PMAdapterInterface;
using PMAdapterInterface.portfolio;
using DormeMex.controllers;

namespace DormeMex.views
{
    class StrategyGridView
    {
        /// <summary>
        /// Receives the grid row, grid column and a validity flag for one cell.
        /// </summary>
        public delegate void CellHeighlighter(int row, int column, bool valid);

        private int num;
        /// <summary>
        /// First is the grid row of the strategy's first symbol row, with the header one row above
        /// it; Intersect uses Second as the block's last row.
        /// </summary>
        private Pair<int> viewRange;
        private IPortfolioStrategy strategyData;
        private readonly Grid grid;
        private readonly GridView gridView;
        private readonly SelectSymbolTextButton selectSymbolTextButton;
        private readonly HeaderController headerController;
        /// <summary>
        /// Static, so the height measured for the first header drawn is reused for every strategy
        /// header in every instance.
        /// </summary>
        static private int strategyHeaderHeight =0;
        private SourceGrid.Cells.Views.Cell headerView = null;

        public StrategyGridView(int _num, IPortfolioStrategy _strategyData, GridView _gridView, SelectSymbolTextButton _selectSymbolTextButton, HeaderController _headerController)
        {
            num = _num;
            StrategyData = _strategyData;
            grid = _gridView.Grid;
            gridView = _gridView;
            selectSymbolTextButton = _selectSymbolTextButton;
            viewRange = new Pair<int>();
            headerController = _headerController;
            InitHeaderCellView();
        }

        public Pair<int> ViewRange
        {
            get
            {
                return viewRange;
            }
            set
            {
                viewRange = value;
            }
        }

        public IPortfolioStrategy StrategyData
        {
            get
            {
                return strategyData;
            }
            set
            {
                strategyData = value;
            }
        }

        public void DrawName()
        {
            // Only the header cell's image and value are refreshed; the row itself is not rebuilt.
            int r = viewRange.First - 1;
            grid[r, 0].Image = GridView.DrawColumnHeaderImage(grid[r, 0], Resources.strategy, StrategyData.Name);
            grid[r, 0].Value = StrategyData.Name;
        }

        public void Draw(PMAdapterInterface.GridRange _range)
        {
            ISymbolsGrid sgrid = StrategyData.Grid;
            int srows = sgrid.RowCount;
            // An empty strategy grid draws nothing, not even the header row.
            if(srows==0)
                return;

            int row = viewRange.First-1;
            GridRC src = _range.From;
            // The header row is redrawn only when the range starts at strategy row 0.
            if (src.Row == 0)
            {
                DrawHeaderRow(row);
            }

            GridRC r = new GridRC();
            int cols = sgrid.ColumnCount;
            // A semi-open range runs to the last strategy row; otherwise To.Row is inclusive, so
            // From.Row 2 and To.Row 4 draw strategy rows 2, 3 and 4.
            int toRow = _range.IsSemiOpen ? srows : _range.To.Row + 1;

            // Example: with First 10 and From.Row 2, row becomes 11 here and the first data row
            // drawn is 12, which is First + 2.
            row += _range.From.Row;
            for (r.Row = _range.From.Row; r.Row < toRow; r.Row++)
            {
                row++;
                // Data rows need a span of 1, so a grid row still holding a spanning header cell
                // is recreated.
                ReplaceRow(row, 1);
                for (r.Column = 0; r.Column < cols; r.Column++)
                {
                    string str = sgrid.Strings[r];
                    // A new cell replaces whatever was there, and every cell shares the same
                    // symbol text editor.
                    grid[row, r.Column] = new SourceGrid.Cells.Cell(str, selectSymbolTextButton);
                    gridView.HighlightCell(row, r.Column, sgrid.Attributes[r].Valid);
                    grid[row, r.Column].Value = str;
                }
            }
        }

        public void HighlightGridRange(PMAdapterInterface.GridRange _range, CellHeighlighter _h)
        {
            int row = viewRange.First - 1;
            GridRC r = new GridRC();
            int cols = strategyData.Grid.ColumnCount;
            // To.Row is taken as inclusive here whatever IsSemiOpen says, and the strategy's
            // column count bounds the columns.
            int toRow = _range.To.Row + 1;
            row += _range.From.Row;
            for (r.Row = _range.From.Row; r.Row < toRow; r.Row++)
            {
                row++;
                for (r.Column = 0; r.Column < cols; r.Column++)
                {
                    // Every call passes true as the validity flag.
                    _h(row, r.Column, true);
                }
            }
        }

        private void ReplaceRow(int row, int neededColumnsSpan)
        {
            // A row at or past the current count is inserted fresh, with no span check.
            if (row >= grid.Rows.Count)
            {
                grid.Rows.Insert(row);
                return;
            }

            SourceGrid.Cells.ICell cell = grid[row, 0];
            // A row whose first cell spans a different number of columns is removed and inserted
            // empty, so rows can switch between header and data; a null first cell leaves the row
            // in place.
            if (cell != null && cell.ColumnSpan != neededColumnsSpan)
            {
                grid.Rows.Remove(row);
                grid.Rows.Insert(row);
            }
        }

        private void DrawHeaderRow(int row)
        {
            ReplaceRow(row, GridView.ColumnsCount);
            SourceGrid.Cells.ColumnHeader header = new SourceGrid.Cells.ColumnHeader(StrategyData.Name);
            header.View = headerView;
            header.AutomaticSortEnabled = false;
            header.Tag = CellType.Header;

            grid[row, 0] = header;
            grid[row, 0].ColumnSpan = GridView.ColumnsCount;

            grid[row, 0].Controller.AddController(headerController);

            header.Image = GridView.DrawColumnHeaderImage(header, Resources.strategy, StrategyData.Name);
            // Only the first header drawn is auto-sized; later headers copy its measured height.
            if (strategyHeaderHeight == 0)
            {
                grid.Rows.AutoSizeRow(row);
                strategyHeaderHeight = grid.Rows[row].Height;
            }
            grid.Rows[row].Height = strategyHeaderHeight;

            grid[row, 0].Value = StrategyData.Name;
        }

        private void InitHeaderCellView1()
        {
            headerView = new SourceGrid.Cells.Views.Cell();
            headerView.Background = new BackgroundSolid(Color.LightBlue);
            headerView.ForeColor = Color.FromKnownColor(KnownColor.ActiveCaptionText);
            headerView.TextAlignment = DevAge.Drawing.ContentAlignment.MiddleCenter;
            headerView.Border = RectangleBorder.NoBorder;
            headerView.Font = new Font(grid.Font, FontStyle.Bold);
        }

        /// <summary>
        /// The header style uses a linear control-colour background, a dark border, a regular font
        /// and centred text and image.
        /// </summary>
        private void InitHeaderCellView()
        {
            DevAge.Drawing.RectangleBorder headerBorder = 
                new DevAge.Drawing.RectangleBorder( new DevAge.Drawing.BorderLine(Color.FromKnownColor(KnownColor.ControlDarkDark))
                    , new DevAge.Drawing.BorderLine(Color.FromKnownColor(KnownColor.ControlDarkDark)));

            DevAge.Drawing.VisualElements.ColumnHeader headerBackground = new DevAge.Drawing.VisualElements.ColumnHeader();
            headerBackground.Border = headerBorder;
            headerBackground.BackColor = Color.FromKnownColor(KnownColor.Control);
            headerBackground.BackgroundColorStyle = DevAge.Drawing.BackgroundColorStyle.Linear;

            headerView = new SourceGrid.Cells.Views.Cell();
            headerView.Font = new Font(grid.Font, FontStyle.Regular);
            headerView.Background = headerBackground;
            headerView.ForeColor = Color.Black;
            headerView.ImageAlignment = DevAge.Drawing.ContentAlignment.MiddleCenter;
            headerView.TextAlignment = DevAge.Drawing.ContentAlignment.MiddleCenter;
        }

        public Range Intersect(Range range)
        {
            // Builds a range over grid rows First through Second and columns 0 through 10, then
            // returns its overlap with the given range; the header row at First - 1 lies outside
            // it.
            Range r = new Range(viewRange.First, 0, viewRange.Second, 10);
            return r.Intersect(range);
        }
    }
}
