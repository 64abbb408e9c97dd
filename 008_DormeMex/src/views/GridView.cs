/*
 * Shows every portfolio strategy's symbol grid as its own block of rows in one shared SourceGrid,
 * under two fixed header rows, and keeps that grid in step with the environment's DataMediator.
 * RefreshStrategiesViews works out each strategy's row span and a list of start rows, and
 * FillStrategiesViews draws the blocks and trims leftover rows. Selection flows both ways. A UI
 * selection change only sets a flag, and the next mouse-up, key-up or finished edit turns the
 * selected view rows into strategy-relative ranges for the mediator. Mediator selection notices
 * are mapped back to view rows and selected. Dispose undoes the constructor's mediator, selection
 * and Verifying hooks.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DevAge.Drawing;
using DormeMex.commands;
using DormeMex.controllers;
using DormeMex.Controls;
using DormeMex.Properties;
using PMAdapterInterface;
using PMAdapterInterface.environment;
using PMAdapterInterface.portfolio;
using PortfolioCommon;
using SourceGrid;
using SourceGrid.Cells.Controllers;
using SourceGrid.Cells.Views;
using System.Linq;

namespace DormeMex.views
{
    /// <summary>
    /// Owns the shared cell views, the controllers and the row layout of all strategy blocks; the
    /// layout lists are rebuilt whole on every refresh, never patched.
    /// </summary>
    public class GridView : BaseView, IDisposable
    {
        /// <summary>
        /// Ten columns: one tradeable-symbol column followed by nine columns that the first header
        /// row groups under one spanning caption.
        /// </summary>
        public const int ColumnsCount = 10;
        readonly Color normalForeColor = Color.Blue;
        readonly Color missingSymbolForeColor = Color.Red;
        readonly Color errorRowColor = Color.Pink;
        /// <summary>
        /// Six shared cell views, chosen per cell by row parity, missing-symbol state and error-row
        /// state; they are configured once in InitCellViews and reused by every cell.
        /// </summary>
        Cell normalSymbolViewEven = new Cell();
        Cell normalSymbolViewOdd = new Cell();
        Cell errorRowSymbolView = new Cell();
        Cell missingSymbolViewEven = new Cell();
        Cell missingSymbolViewOdd = new Cell();
        Cell errorRowAndMisssingSymbolView = new Cell();

        /// <summary>
        /// Undoes the constructor's controller registration, selection subscription, mediator
        /// subscriptions and Verifying hook before disposing the grid.
        /// </summary>
        public void Dispose()
        {
            grid.Controller.RemoveController(cellsController);
            grid.Selection.SelectionChanged -= OnSelectionChangeUIForSubscribe<RangeRegionChangedEventArgs>;
            enviroment.DataMediator.UnSubscribe(ChangesCategory.CurrentSelectionChange, OnSelectionChangeHandlerForSubscribe);
            enviroment.DataMediator.UnSubscribe(ChangesCategory.GridContentChange, GridContentChangeHandler);
            enviroment.DataMediator.UnSubscribe(ChangesCategory.StrategiesCollectionChange, StrategiesCollectionChangeHandler);
            enviroment.DataMediator.UnSubscribe(ChangesCategory.GridErroneousRows, GridErroneousRowsHandler);
            enviroment.DataMediator.UnSubscribe(ChangesCategory.StrategyNameChanged, StrategyNameChangedHandler);
            mainForm.Verifying -= OnVerifying;
            grid.Dispose();
        }

        readonly GridPortfolio grid;
        Cell headerView;
        /// <summary>
        /// One view per strategy, in the same order as portfolioManager.Strategies, so a list index
        /// is also the strategy index used by the mediator.
        /// </summary>
        List<StrategyGridView> strategiesViews;
        /// <summary>
        /// First view row of each strategy, plus one trailing sentinel row past the last block;
        /// GetStrategyByPosition searches this list.
        /// </summary>
        List<int> strategiesViewsIndex;
        readonly CellsController cellsController;
        readonly HeaderController headersController;
        MainHeaderController mainHeaderController;
        SelectSymbolTextButton selectSymbolTextButton;
        Type symbolCellType;

        /// <summary>
        /// Set when the user changes the grid selection and cleared once CommitSelectionChangeImpl
        /// has pushed that selection to the mediator.
        /// </summary>
        bool wasSelectionChange;


        /// <summary>
        /// Order matters here: the cell views and command hookups come first, and
        /// mainHeaderController must exist before FillMainHeader creates header cells.
        /// headersController must exist before RefreshStrategiesViews passes it to each
        /// StrategyGridView. The initial full Reset draw of every strategy comes before the
        /// mediator subscriptions and the starting selection.
        /// </summary>
        public GridView(MainForm _mainForm, IPortfolioManager _portfolioManager, GridPortfolio _grid)
            : base(_mainForm, _portfolioManager)
        {
            
            grid = _grid;
            grid.ColumnsCount = ColumnsCount;
            strategiesViews = new List<StrategyGridView>();
            strategiesViewsIndex = new List<int>();
            grid.BorderStyle = DevAge.Drawing.BorderStyle.FixedSingle;
            InitCellViews();
            AdditioanalInitCommands();

            cellsController = new CellsController(mainForm.Environment, mainForm.MainController.Commands, this);
            grid.Controller.AddController(cellsController);

            headersController = new HeaderController(mainForm.Environment, mainForm.MainController.Commands, this);

            grid.Selection.SelectionChanged += OnSelectionChangeUIForSubscribe<RangeRegionChangedEventArgs>;

            grid.MouseUp+=new MouseEventHandler(grid_MouseUp);
            grid.KeyUp+=new KeyEventHandler(grid_KeyUp);


            mainHeaderController = new MainHeaderController(this);
            FillMainHeader();

            TuneSizes();

            // A Reset from strategy 0 over the full range makes FillStrategiesViews draw strategy
            // 0 and every strategy after it.
            GridRangeOwnedChanging change = new GridRangeOwnedChanging(0, GridRange.Full, ChangeType.Reset);
            RefreshStrategiesViews();
            FillStrategiesViews(change);
            enviroment.DataMediator.Subscribe(ChangesCategory.CurrentSelectionChange, OnSelectionChangeHandlerForSubscribe);
            enviroment.DataMediator.Subscribe(ChangesCategory.GridContentChange, GridContentChangeHandler);
            enviroment.DataMediator.Subscribe(ChangesCategory.StrategiesCollectionChange, StrategiesCollectionChangeHandler);
            enviroment.DataMediator.Subscribe(ChangesCategory.GridErroneousRows, GridErroneousRowsHandler);
            enviroment.DataMediator.Subscribe(ChangesCategory.StrategyNameChanged, StrategyNameChangedHandler);
            symbolCellType = new Cell().GetType();
            mainForm.Verifying += OnVerifying;

            // Runs last, so the mediator's selection notice finds the strategy views already
            // built.
            InitSelection();
        }

        /// <summary>
        /// Hands this view to the six navigation and clipboard commands so they can call back into
        /// the grid; each cast assumes the registered command has that exact type.
        /// </summary>
        void AdditioanalInitCommands()
        {
            ((GridSelectAllStrategySymbolsCommand)mainController.Commands.GetCommand(UICommandID.GridSelectAllStrategySymbols)).GridView = this;
            ((GoToFirstStrategyRowCommand)mainController.Commands.GetCommand(UICommandID.GoToFirstStrategyRow)).GridView = this;
            ((GoToEndStrategyRowCommand)mainController.Commands.GetCommand(UICommandID.GoToEndStrategyRow)).GridView = this;
            ((CopyByHotkeyCommand)mainController.Commands.GetCommand(UICommandID.CopyByHotkey)).GridView = this;
            ((PasteByHotkeyCommand)mainController.Commands.GetCommand(UICommandID.PasteByHotkey)).GridView = this;
            ((DeleteByHotkeyCommand)mainController.Commands.GetCommand(UICommandID.DeleteByHotkey)).GridView = this;
            grid.Commands = mainController.Commands;
        }

        /// <summary>
        /// Key-up and mouse-up are the points where a pending user selection is sent to the
        /// mediator, so dragging or holding keys sends nothing until release.
        /// </summary>
        void grid_KeyUp(object sender, KeyEventArgs e)
        {
            CommitSelectionChange();
        }

        void grid_MouseUp(object sender, MouseEventArgs e)
        {
            CommitSelectionChange();
        }

        /// <summary>
        /// Starts with a single selected cell: row 0, column 0 of strategy 0, sent through the
        /// mediator rather than set on the grid directly.
        /// </summary>
        protected void InitSelection()
        {
            List<GridRangeOwned> selectedRanges = new List<GridRangeOwned>();
            GridRange zero = new GridRange(new GridRC(0, 0), new GridRC(0, 0));
            selectedRanges.Add(new GridRangeOwned(0, zero));
            enviroment.DataMediator.SelectSymbols(selectedRanges);
        }

        /// <summary>
        /// Turns the grid's selection region into per-strategy ranges with rows counted from each
        /// strategy's first row. Example: with strategy 0 at rows 3–6 and strategy 1 at rows 8–9, a
        /// selected area spanning rows 5–9 gives strategy 0 rows 2–3 and strategy 1 rows 0–1, using
        /// whatever Intersect returns for each strategy. If an area starts at or past the sentinel
        /// row, the method returns early: nothing is sent and the flag stays set.
        /// </summary>
        protected override void CommitSelectionChangeImpl()
        {
            if (!wasSelectionChange)
            {
                return;
            }
            RangeRegion region = grid.Selection.GetSelectionRegion();
            
            List<GridRangeOwned> selectedRanges = new List<GridRangeOwned>();
            foreach (Range area in region)
            {
                int from = GetStrategyByPosition(area.Start.Row);
                if (from < 0)
                {
                    return;
                }
                int to = GetStrategyByPosition(area.End.Row);
                for (int strategyIndex = from; strategyIndex <= to; strategyIndex++)
                {
                    // Only the part of the area that overlaps this strategy's block is kept; areas
                    // that miss the block add nothing.
                    Range intersection = strategiesViews[strategyIndex].Intersect(area);
                    if(!intersection.IsEmpty())
                    {
                        int strategyFirstRow = strategiesViews[strategyIndex].ViewRange.First;
                        GridRange range = new GridRange(new GridRC(intersection.Start.Row - strategyFirstRow, intersection.Start.Column), new GridRC(intersection.End.Row - strategyFirstRow, intersection.End.Column));
                        selectedRanges.Add(new GridRangeOwned(strategyIndex, range));
                    }   
                }
            }
            enviroment.DataMediator.SelectSymbols(selectedRanges);

            wasSelectionChange = false;
        }

        public GridPortfolio Grid { get { return grid; } }

        void OnVerifying()
        {
        }
        
        /// <summary>
        /// Returns the cell's Tag, which header cells set to CellType.Header in CreateHeader.
        /// </summary>
        public object SymbolCellType(Position pos)
        {
            return grid[pos.Row, pos.Column].Tag;
        }
        
        /// <summary>
        /// The mediator data carries the strategy index in First; only that strategy's name is
        /// redrawn.
        /// </summary>
        void StrategyNameChangedHandler(object data)
        {
            int stratIndex = ((StrategyChangeInfo)data).First;
            strategiesViews[stratIndex].DrawName();
        }

        /// <summary>
        /// The last error ranges highlighted, kept so a later null notice can restore their normal
        /// look.
        /// </summary>
        IList<GridRangeOwned> prevErroneousRows;

        /// <summary>
        /// A null notice puts back the normal or missing-symbol views on the rows highlighted
        /// before. A list highlights each range pink, moves focus to column 0 of the first listed
        /// row, shows the grid window and tells the user why. The list is expected to hold at least
        /// one range, since its first entry is read.
        /// </summary>
        void GridErroneousRowsHandler(object data)
        {
            if (data == null)
            {
                if (prevErroneousRows != null && prevErroneousRows.Count != 0)
                {
                    foreach (GridRangeOwned range in prevErroneousRows)
                    {
                        strategiesViews[range.ID].HighlightGridRange(range.Range, HighlightCell);
                    }
                }
                grid.Invalidate();
                prevErroneousRows = null;
            }
            else
            {
                IList<GridRangeOwned> errRows = (IList<GridRangeOwned>)data;
                prevErroneousRows = errRows;
                foreach (GridRangeOwned range in errRows)
                {
                    strategiesViews[range.ID].HighlightGridRange(range.Range, HighlightErrorRowCell);
                }
                // View row = strategy start row + range row; e.g. start row 8 and range row 1 puts
                // focus on row 9.
                SetActivePos(new Position(strategiesViewsIndex[errRows[0].ID] + errRows[0].Range.From.Row, 0));
                grid.Invalidate();
                mainForm.GridWindow.Show();
                ProductPathInfo.MessageBox("Each tradeable symbol must have a corresponding informational symbol.");
            }
        }

        /// <summary>
        /// A null notice means the whole collection changed: the selection is cleared and every
        /// strategy is redrawn from index 0. Change and Insert redraw from the affected strategy
        /// onward, and Delete redraws from LowerMoveBound. Other change types are ignored.
        /// </summary>
        void StrategiesCollectionChangeHandler(object data)
        {
            if (data == null)
            {
                grid.Selection.ResetSelection(true);
                UpdateRange(new GridRangeOwnedChanging(0, GridRange.Full, ChangeType.Reset));
                return;
            }

            StrategyChangeInfo info = (StrategyChangeInfo)data;
            switch (info.ChangeType)
            {
                case ChangeType.Change:
                    RefreshStrategiesViews();
                    UpdateRange(new GridRangeOwnedChanging(info.First, GridRange.Full, ChangeType.Change));
                    break;
                case ChangeType.Insert:
                    RefreshStrategiesViews();
                    UpdateRange(new GridRangeOwnedChanging(info.First, GridRange.Full, ChangeType.Insert));
                    break;
                case ChangeType.Delete:
                    UpdateRange(new GridRangeOwnedChanging(info.LowerMoveBound, GridRange.Full, ChangeType.Delete));
                    break;
            }
        }
       
        /// <summary>
        /// Clears the selection under the same test FillStrategiesViews uses to redraw a strategy
        /// and all later ones; a plain Reset of a closed range keeps the selection.
        /// </summary>
        void GridContentChangeHandler(object data)
        {
            GridRangeOwnedChanging change = (GridRangeOwnedChanging)data;
            if (change.First.Range.IsSemiOpen || change.ChangeType != ChangeType.Reset)
            {
                grid.Selection.ResetSelection(true);
            }
            UpdateRange(change);
        }

        /// <summary>
        /// Row spans are rebuilt before drawing because inserted or removed rows move every later
        /// strategy's block.
        /// </summary>
        void UpdateRange(GridRangeOwnedChanging _changed)
        {
            RefreshStrategiesViews();
            FillStrategiesViews(_changed);
        }

        /// <summary>
        /// Mirrors the environment's current selection into the grid. When the symbol list is
        /// non-empty, only the first cell of strategy symbList[0] is selected. Otherwise every
        /// current range is selected. If the grid has focus but lost its active cell, the old cell
        /// gets focus back when it is still selected, otherwise the first range's start cell does.
        /// The view then scrolls to that start cell.
        /// </summary>
        protected override void OnSelectionChangeHandler(object data)
        {
            // Working copies are taken, so later changes to the environment's collections during
            // this method do not affect the loop.
            CurrentSymbols selectedSymbols = new CurrentSymbols((CurrentSymbols)mainForm.Environment.CurrentSymbols);
            List<GridRangeOwned> symbolRanges = new List<GridRangeOwned>();
            CurrentSymbolList symbList = new CurrentSymbolList((CurrentSymbolList)mainForm.Environment.CurrentSymbolList);
            if (symbList.Count != 0)
            {
                symbolRanges.Add(new GridRangeOwned(symbList[0], new GridRange(GridRC.Start, GridRC.Start)));
            }
            else
            {
                for (int i = 0; i < selectedSymbols.Count; i++)
                {
                    symbolRanges.Add(new GridRangeOwned(selectedSymbols[i].ID, selectedSymbols[i].Range));
                }
            }
            Position oldPos = grid.Selection.ActivePosition;
            // The selection is cleared before new ranges are added, so the result holds only the
            // mediator's ranges; with nothing to select, the grid is left empty.
            grid.Selection.ResetSelection(false);
            if(symbolRanges.Count==0)
            {
                return;
            }
            for(int i=0;i<symbolRanges.Count;i++)
            {
                GridRange symbolRange = symbolRanges[i].Range;
                Range viewRange = DataRangeToViewRange(symbolRange, strategiesViewsIndex[symbolRanges[i].ID]);
                grid.Selection.SelectRange(viewRange, true);
            }
            if (grid.Focused && grid.Selection.ActivePosition == Position.Empty)
            {
                if (grid.Selection.IsSelectedCell(oldPos))
                {
                    grid.Selection.Focus(oldPos, false);
                }
                else
                {
                    grid.Selection.Focus(DataRangeToViewRange(symbolRanges[0].Range, strategiesViewsIndex[symbolRanges[0].ID]).Start, false);
                    
                }
            }
            
            Range range = DataRangeToViewRange(symbolRanges[0].Range, strategiesViewsIndex[symbolRanges[0].ID]);
            AdjustScrollPosition(range.Start);
        }


        /// <summary>
        /// Adds the strategy's start row to both row bounds; e.g. data rows 1–2 with start row 8
        /// become view rows 9–10. An end row marked RowIsEnd is passed to the grid as -1 instead of
        /// being offset.
        /// </summary>
        static Range DataRangeToViewRange(GridRange srcRange, int strategyStartRow)
        {
            GridRange range;
            if(srcRange.To.RowIsEnd)
            {
                range = new GridRange(new GridRC(srcRange.From.Row + strategyStartRow, srcRange.From.Column), new GridRC(-1, srcRange.To.Column));
            }
            else
            {
                range = new GridRange(new GridRC(srcRange.From.Row + strategyStartRow, srcRange.From.Column), 
                   new GridRC(srcRange.To.Row + strategyStartRow, srcRange.To.Column));
            }
            return new Range(range.From.Row, range.From.Column, range.To.Row, range.To.Column);
        }

        /// <summary>
        /// Does nothing when the cell's row and column are already visible. Otherwise it scrolls
        /// vertically so the row lands near the bottom of the view. Example: Maximum 50 and
        /// LargeChange 11 give scrollFirst 40, RowsCount 52 gives 12 visible rows, so row 30
        /// scrolls to 18. Results below 0 are clamped to 0.
        /// </summary>
        void AdjustScrollPosition(Position pos)
        {
            Rectangle rect = grid.PositionToRectangle(pos);
            List<int> visibleRows = grid.GetVisibleRows(false);
            List<int> visibleColumns = grid.GetVisibleColumns(true);
            if (visibleRows.IndexOf(pos.Row) >= 0 && visibleColumns.IndexOf(pos.Column) >= 0)
            {
                return;
            }
            int scrollFirst = grid.VScrollBar.Maximum - (grid.VScrollBar.LargeChange - 1);
            int intervalVisible = grid.RowsCount - scrollFirst;
            int desiredScrollPosition = pos.Row - intervalVisible;
            if (desiredScrollPosition < 0)
            {
                desiredScrollPosition = 0;
            }
            grid.VScrollBar.Value = desiredScrollPosition;
        }

        protected override void OnSelectionChangeUI(object sender, EventArgs e)
        {
            Selection_SelectionChangedImpl(sender, (RangeRegionChangedEventArgs)e);
        }

        #region Selection block
        /// <summary>
        /// Ignored while the mediator has selections locked, so selection changes made while the
        /// mediator holds that lock are not sent back as user changes.
        /// </summary>
        void Selection_SelectionChangedImpl(object sender, RangeRegionChangedEventArgs e)
        {
            if (enviroment.DataMediator.AreSelectionsLocked)
            {
                return;
            }
            grid.Invalidate();
            wasSelectionChange = true;
        }

        /// <summary>
        /// When the grid lacks focus during an edit, the new value is replaced with the cell's
        /// current one, so the edit leaves the value unchanged.
        /// </summary>
        public void OnValueChanging(CellContext sender, DevAge.ComponentModel.ValueEventArgs e, bool _isEditingNow)
        {
            if (!grid.Focused)
            {
                if (_isEditingNow)
                {
                    e.Value = sender.Value;
                }
            }
        }
        #endregion

        /// <summary>
        /// Lays strategies out from row 3 down, leaving one row between the end of one block and
        /// the start of the next. Example: 4 rows then 2 rows give spans 3–6 and 8–9 and the index
        /// list [3, 8, 11], where 11 is the sentinel. With no strategies the list is just [3]. A
        /// new SelectSymbolTextButton is built and shared by all the new views.
        /// </summary>
        public void RefreshStrategiesViews()
        {
            this.selectSymbolTextButton = new SelectSymbolTextButton(mainController, this);

            int firstRow = 1;
            strategiesViews.Clear();
            strategiesViewsIndex.Clear();
            for (int i = 0; i < portfolioManager.Strategies.Count; i++)
            {
                firstRow += 2;
                IPortfolioStrategy strat = portfolioManager.Strategies[i];
                StrategyGridView strView = new StrategyGridView(i, strat, this, selectSymbolTextButton, headersController);
                strView.ViewRange.First = firstRow;
                strView.ViewRange.Second = firstRow + strat.Grid.RowCount - 1;
                
                strategiesViews.Add(strView);
                strategiesViewsIndex.Add(strView.ViewRange.First);
                
                firstRow = strView.ViewRange.Second;
            }
            strategiesViewsIndex.Add(firstRow + 2);
        }

        /// <summary>
        /// Returns the last strategy whose start row is at or below pos. With [3, 8, 11], row 5
        /// gives 0 and row 9 gives 1. Rows above the first block also give 0. Rows at or past the
        /// sentinel find nothing and give -2, which callers treat as "no strategy".
        /// </summary>
        public int GetStrategyByPosition(int pos)
        {
            int res = strategiesViewsIndex.FindIndex(val => val > pos);
            if (res == 0)
            {
                return 0;
            }
            else
            {
                return res - 1;
            }
        }

        /// <summary>
        /// Draws strategies, then removes any grid rows below the last block. Layout is suspended
        /// during this and resumed even if drawing throws.
        /// </summary>
        public void FillStrategiesViews(GridRangeOwnedChanging _owned)
        {
            try
            {
                grid.SuspendLayout();

                // A semi-open range or any non-Reset change can shift rows. In that case the named
                // strategy and every later one are redrawn in full. A closed Reset redraws only
                // the given range of that one strategy.
                if (_owned.First.Range.IsSemiOpen || _owned.ChangeType != ChangeType.Reset)
                {
                    GridRangeOwnedChanging change = new GridRangeOwnedChanging(_owned.StrategyId, GridRange.Full, ChangeType.Reset);
                    {
                        int i = change.StrategyId;
                        // A start index past the last strategy, as after deleting the final one,
                        // redraws nothing and only trims rows.
                        if (change.StrategyId < strategiesViews.Count)
                        {
                            strategiesViews[i].Draw(change.First.Range);
                            i++;
                            GridRange fullRange = GridRange.Full;
                            for (; i < strategiesViews.Count; i++)
                            {
                                strategiesViews[i].Draw(fullRange);
                            }
                        }
                    }
                }
                else
                {
                    strategiesViews[_owned.StrategyId].Draw(_owned.First.Range);
                }
                
                // With no strategies the last kept row is the last fixed header row. Example: last
                // block ending at row 9 with 14 rows removes the 4 rows from row 10 onward.
                int lastRowFilled = strategiesViews.Count > 0 ? strategiesViews[strategiesViews.Count - 1].ViewRange.Second : grid.FixedRows - 1;

                if (lastRowFilled < grid.RowsCount - 1)
                {
                    grid.Rows.RemoveRange(lastRowFilled + 1, grid.RowsCount - lastRowFilled - 1);
                }
            }
            finally
            {
                grid.ResumeLayout();
            }
        }

        /// <summary>
        /// Builds the two fixed header rows. Row one has the tradeable caption over column 0 and
        /// the informational caption spanning columns 1–9. Row two labels each column with the data
        /// resource plus its 1-based column number. headerView must be built first because
        /// CreateHeader shares it.
        /// </summary>
        void FillMainHeader()
        {
            InitHeaderCellView();
            int rc = grid.RowsCount;
            grid.Rows.Insert(rc);
            grid[rc, 0] = CreateHeader(Resources.tradeableSymbol);
            grid[rc, 1] = CreateHeader(Resources.informationalSymbol);
            grid[rc, 1].ColumnSpan = 9;
            grid.FixedRows = 2;
            rc = grid.RowsCount;
            grid.Rows.Insert(rc);
            grid[rc, 0] = CreateHeader(Resources.data + 1, Resources.symbol);
            for (int col = 1; col < ColumnsCount; col++)
            {
                grid[rc, col] = CreateHeader(Resources.data + (col + 1), Resources.symbolother);
            }
        }

        /// <summary>
        /// Returns a bitmap as wide as the measured text plus twice the image width and as tall as
        /// the taller of the two, with the image drawn at its top-left; the text itself is not
        /// drawn.
        /// </summary>
        static internal Bitmap DrawColumnHeaderImage(SourceGrid.Cells.ICell header1, Image _img, string str)
        {
            SolidBrush forecol = new SolidBrush(header1.View.ForeColor);
            Size sizeTextString = TextRenderer.MeasureText(str, header1.View.Font);
            Bitmap _origimage = new Bitmap(_img);
            int bheight = 1;
            if (_img.Height > sizeTextString.Height)
            {
                bheight = _img.Height;
            }
            else
            {
                bheight = sizeTextString.Height;
            }
            Bitmap origimage = new Bitmap(sizeTextString.Width + _img.Width * 2, bheight);
            Graphics g;
            g = Graphics.FromImage(origimage);
            g.DrawImageUnscaledAndClipped(_img, new Rectangle(0, 0, _img.Width, _img.Height));
            return origimage;
        }
       
        /// <summary>
        /// Builds a bold, centred header view from the main form's font.
        /// </summary>
        public void InitHeaderCellView1()
        {
            headerView = new Cell();
            DevAge.Drawing.VisualElements.ColumnHeader headerElement = new DevAge.Drawing.VisualElements.ColumnHeader();
            headerElement.Style = ControlDrawStyle.Normal;
            headerView.Background = new DevAge.Drawing.VisualElements.ColumnHeader();
            headerView.TextAlignment = DevAge.Drawing.ContentAlignment.MiddleCenter;
            headerView.Font = new Font(mainForm.Font, FontStyle.Bold);
        }

        /// <summary>
        /// Builds the shared header view: a linear-gradient control-coloured background, dark
        /// borders, black regular text, and text and image both centred.
        /// </summary>
        public void InitHeaderCellView()
        {
            RectangleBorder border = new RectangleBorder(new BorderLine(Color.FromKnownColor(KnownColor.ControlDarkDark)), 
                new BorderLine(Color.FromKnownColor(KnownColor.ControlDarkDark)));

            DevAge.Drawing.VisualElements.ColumnHeader headerElement = new DevAge.Drawing.VisualElements.ColumnHeader();
            headerElement.Border = border;
            headerElement.BackColor = Color.FromKnownColor(KnownColor.Control);
            headerElement.BackgroundColorStyle = BackgroundColorStyle.Linear;

            headerView = new SourceGrid.Cells.Views.ColumnHeader();
            headerView.Font = new Font(grid.Font, FontStyle.Regular);
            headerView.Background = headerElement;
            headerView.ForeColor = Color.Black;
            headerView.TextAlignment = DevAge.Drawing.ContentAlignment.MiddleCenter;
            headerView.ImageAlignment = DevAge.Drawing.ContentAlignment.MiddleCenter;
        }

        void SetMinColumnWidth()
        {
            grid.MinimumWidth = 50;
        }

        public void TuneSizes()
        {
            grid.AutoSizeCells();
            grid.Columns.StretchToFit();
            SetMinColumnWidth();
        }

        /// <summary>
        /// Header cells share one view and are tagged as headers. They cannot be selected, can be
        /// resized in width, and route clicks through mainHeaderController.
        /// </summary>
        public SourceGrid.Cells.Cell CreateHeader(string str)
        {
            SourceGrid.Cells.Cell cell = new SourceGrid.Cells.Cell(str);
            cell.Tag = CellType.Header;
            cell.View = headerView;
            cell.AddController(Unselectable.Default);
            cell.AddController(Resizable.ResizeWidth);
            cell.AddController(mainHeaderController);
            return cell;
        }

        /// <summary>
        /// Same as the text-only overload, plus an image built by DrawColumnHeaderImage from the
        /// cell's own view font and colour.
        /// </summary>
        public SourceGrid.Cells.Cell CreateHeader(string str, Image _img)
        {
            SourceGrid.Cells.Cell cell = new SourceGrid.Cells.Cell(str);
            cell.Tag = CellType.Header;
            cell.View = headerView;
            cell.AddController(Unselectable.Default);
            cell.AddController(Resizable.ResizeWidth);
            cell.AddController(mainHeaderController);
            cell.Image = DrawColumnHeaderImage(cell, _img, str);
            return cell;
        }

        /// <summary>
        /// Used as the highlight callback for StrategyGridView. Valid cells get the blue views and
        /// invalid ones the red views, and odd grid rows use the gradient-backed view of each pair.
        /// </summary>
        public void HighlightCell(int row, int column, bool valid)
        {
            if (valid)
            {
                if (row % 2 == 0)
                {
                    grid[row, column].View = normalSymbolViewEven;
                }
                else
                {
                    grid[row, column].View = normalSymbolViewOdd;
                }
            }
            else
            {

                if (row % 2 == 0)
                {
                    grid[row, column].View = missingSymbolViewEven;
                }
                else
                {
                    grid[row, column].View = missingSymbolViewOdd;
                }

            }
        }

        /// <summary>
        /// Keeps the missing-symbol distinction on error rows: a cell that currently shows the
        /// normal blue text gets the pink error view, and any other cell gets the pink
        /// error-and-missing view.
        /// </summary>
        public void HighlightErrorRowCell(int row, int column, bool valid)
        {
            if (grid[row, column].View.ForeColor == normalForeColor)
            {
                grid[row, column].View = errorRowSymbolView;
            }
            else
            {
                grid[row, column].View = errorRowAndMisssingSymbolView;
            }
        }

        /// <summary>
        /// Only the odd-row views get the gradient background; even-row views keep the default
        /// background, which produces alternating row shading.
        /// </summary>
        void InitCellViews()
        {
            normalSymbolViewOdd.Background = new DevAge.Drawing.VisualElements.BackgroundLinearGradient(Color.FromArgb(255, 234, 232, 227), Color.FromArgb(255, 255, 255, 255), 90.0f);
            missingSymbolViewOdd.Background = new DevAge.Drawing.VisualElements.BackgroundLinearGradient(Color.FromArgb(255, 234, 232, 227), Color.FromArgb(255, 255, 255, 255), 90.0f);
            normalSymbolViewOdd.ForeColor = normalForeColor;
            normalSymbolViewEven.ForeColor = normalForeColor;
            errorRowSymbolView.ForeColor = normalForeColor;
            errorRowSymbolView.BackColor = errorRowColor;
            missingSymbolViewOdd.ForeColor = missingSymbolForeColor;
            missingSymbolViewEven.ForeColor = missingSymbolForeColor;
            errorRowAndMisssingSymbolView.BackColor = errorRowColor;
        }

        public void SelectStrategyByFirstRow(int firstRowNum)
        {
            // Maps a view row to its strategy and asks the mediator to select that strategy
            // together with its symbols.
            enviroment.DataMediator.SelectStrategyWithSymbols(GetStrategyByPosition(firstRowNum));
        }

        public void SelectColumn(int num)
        {
            enviroment.DataMediator.SelectColumn(num);
        }
        
        /// <summary>
        /// Set while a symbol is picked by the text button, so the edit-end handler does not also
        /// run a manual edit; always reset when that handler finishes.
        /// </summary>
        bool editingByButton = false;
        /// <summary>
        /// Commits any pending selection first. It then compares the strategy's stored string with
        /// the cell's display text, using rows relative to the strategy start. On a difference it
        /// runs ManualEditSymbol with the typed text, then writes the stored string back into the
        /// cell. The local grid here is the strategy's string table, while this.grid is the view.
        /// </summary>
        public void OnCellEditEnded(Position _pos)
        {
            try
            {
                CommitSelectionChange();
                if (editingByButton)
                {
                    return;
                }
                int stratIndex = GetStrategyByPosition(_pos.Row);
                if (stratIndex < 0)
                {
                    return;
                }
                int r = _pos.Row - strategiesViews[stratIndex].ViewRange.First;
                ISymbolsGridStrings grid = portfolioManager.Strategies[stratIndex].Grid.Strings;
                if (grid[r, _pos.Column] != this.grid[_pos.Row, _pos.Column].DisplayText)
                {
                    mainForm.MainController.Commands.GetCommand(UICommandID.ManualEditSymbol).Do(this.grid[_pos.Row, _pos.Column].DisplayText);
                    this.grid[_pos.Row, _pos.Column].Value = grid[r, _pos.Column];
                }
            }
            finally
            {
                editingByButton = false;
            }
        }

        /// <summary>
        /// Runs the instrument-formatting command and returns the string now held at the first
        /// current symbol's cell; the command is expected to leave at least one current symbol.
        /// </summary>
        public string OnSelectSymbolTextButton()
        {
            editingByButton = true;
            mainController.Commands.GetCommand(UICommandID.FormatInstrumentsWithAdding).Do();
            GridRangeOwned range = enviroment.CurrentSymbols[0];
            return portfolioManager.Strategies[range.ID].Grid.Strings[range.Range.From.Row, range.Range.From.Column];
        }

        /// <summary>
        /// Selects every symbol of the strategy that owns the first current symbol; does nothing
        /// when no symbol is current.
        /// </summary>
        public void SelelectAllStrategySymbols()
        {
            if (enviroment.CurrentSymbols.Count == 0)
            {
                return;
            }
            enviroment.DataMediator.SelectStrategySymbols(enviroment.CurrentSymbols[0].ID);
        }

        /// <summary>
        /// Needs a non-empty selection and an active cell; moves to the first row of the active
        /// cell's strategy, keeping the column.
        /// </summary>
        public void GoToFirstStrategyRow()
        {
            RangeRegion rr = grid.Selection.GetSelectionRegion();
            if (rr.Count == 0)
            {
                return;
            }
            Position active = grid.Selection.ActivePosition;
            if (active == Position.Empty)
            {
                return;
            }
            int stratIndex = GetStrategyByPosition(active.Row);
            if (stratIndex < 0)
            {
                return;
            }
            SetActivePos(new Position(strategiesViewsIndex[stratIndex], active.Column));
        }

        /// <summary>
        /// Focuses the new cell only when it differs from the active one. If it is already active,
        /// Focus would not move the view, so the grid is scrolled to it instead.
        /// </summary>
        void SetActivePos(Position _newPos)
        {
            if(grid.Selection.ActivePosition != _newPos)
            {
                grid.Selection.Focus(_newPos, true);
            }
            else
            {
                AdjustScrollPosition(_newPos);
            }
        }

        /// <summary>
        /// Moves to the strategy's last row, start row + RowCount - 1, keeping the column; e.g.
        /// start row 8 with 2 rows gives row 9.
        /// </summary>
        public void GoToEndStrategyRow()
        {
            RangeRegion rr = grid.Selection.GetSelectionRegion();
            if (rr.Count == 0)
            {
                return;
            }
            Position active = grid.Selection.ActivePosition;
            if (active == Position.Empty)
            {
                return;
            }
            int stratIndex = GetStrategyByPosition(active.Row);
            if (stratIndex < 0)
            {
                return;
            }
            SetActivePos(new Position(strategiesViewsIndex[stratIndex] + portfolioManager.Strategies[stratIndex].Grid.RowCount - 1, active.Column));
        }
    }
}
