/*
 * Tests for grid coordinates, the merger that decides whether a selection forms one block, and the
 * model that copies a block of symbols and pastes it. Filled builds a FakePortfolio of 3-column
 * strategies and names every cell "S{s}R{r}C{c}". A pasted cell's name therefore shows the
 * strategy, row and column it came from. Each test builds Ranges selections over such a portfolio
 * and checks the result by cell names or counts.
 */
using System.Collections.Generic;
using PMAdapterInterface;
using PMAdapterInterface.portfolio;
using PortfolioCommon.grid;
using Xunit;

namespace PMAdapterInterface.Tests
{
    public class GridTests
    {
        /// <summary>
        /// Each argument is the row count of one strategy, in order.
        /// </summary>
        static FakePortfolio Filled(params int[] rows)
        {
            var pm = new FakePortfolio();
            for (int s = 0; s < rows.Length; s++)
            {
                pm.Add(rows[s], 3);
                for (int r = 0; r < rows[s]; r++)
                    for (int c = 0; c < 3; c++)
                        pm.Grid(s).Symbols[r, c] = new SymbolInfo($"S{s}R{r}C{c}");
            }
            return pm;
        }

        [Fact]
        public void GridRCOrdersRowMajorWithEndLast()
        {
            // Ordering is row-major: the row decides first, so (2,5) comes before (3,0).
            Assert.True(new GridRC(2, 5) < new GridRC(3, 0));
            Assert.True(new GridRC(3, 0) < new GridRC(3, 7));
            // A column of -1 sorts after every column in the same row.
            Assert.True(new GridRC(3, -1) > new GridRC(3, 7));
            Assert.True(new GridRC(2, 5) < GridRC.End);
            Assert.False(new GridRC(1, 1) > new GridRC(1, 1));
            // Converting to UInt64 and back gives the same coordinate, including a -1 column and
            // End.
            Assert.Equal(new GridRC(7, 9), new GridRC(new GridRC(7, 9).ToUInt64()));
            Assert.Equal(new GridRC(5, -1), new GridRC(new GridRC(5, -1).ToUInt64()));
            Assert.Equal(GridRC.End, new GridRC(GridRC.End.ToUInt64()));
            // Corners are inclusive: rows 2..4 and columns 1..3 give 3 of each.
            var r = new GridRange(new GridRC(2, 1), new GridRC(4, 3));
            Assert.Equal(3, r.RowsCount);
            Assert.Equal(3, r.ColumnsCount);
            Assert.False(r.IsSemiOpen);
            Assert.True(GridRange.Full.IsSemiOpen);
            Assert.False(new GridRange(GridRC.End, GridRC.End).IsSingleCell);
            Assert.True(new GridRange(GridRC.Start, GridRC.Start).IsSingleCell);
        }

        [Fact]
        public void MergerJoinsWholeRowBandsAcrossStrategiesAndSplitsGaps()
        {
            var pm = Filled(5, 5);
            // Strategy 0 rows 1-2 and row 4, plus strategy 1 row 0, all as full 3-column rows.
            var sel = new Ranges().Add(0, 1, 0, 2, 2).Add(0, 4, 0, 4, 2).Add(1, 0, 0, 0, 2);
            var merger = new RangesMerger(sel, pm);
            // The gap at row 3 does not stop the merge; the result keeps the three bands as
            // separate ranges.
            Assert.True(merger.IsMerged);
            var got = new List<GridRangeOwned>();
            for (int i = 0; i < merger.CurrentSelection.Count; i++) got.Add(merger.CurrentSelection[i]);
            Assert.Equal(new[] {
                new GridRangeOwned(0, new GridRange(new GridRC(1, 0), new GridRC(2, 2))),
                new GridRangeOwned(0, new GridRange(new GridRC(4, 0), new GridRC(4, 2))),
                new GridRangeOwned(1, new GridRange(new GridRC(0, 0), new GridRC(0, 2))) }, got);
        }

        [Fact]
        public void MergerRefusesPartialRowsOtherColumnsAndEmptySelections()
        {
            var pm = Filled(5, 5);
            // An empty selection does not merge.
            Assert.False(new RangesMerger(new Ranges(), pm).IsMerged);
            // Row 2 covers only column 0 while row 0-1 spans columns 0-2, so the rows are partial
            // and do not merge.
            Assert.False(new RangesMerger(new Ranges().Add(0, 0, 0, 1, 2).Add(0, 2, 0, 2, 0), pm).IsMerged);
            // The second range starts at column 1 instead of 0, so the columns differ and the
            // merge is refused.
            Assert.False(new RangesMerger(new Ranges().Add(0, 0, 0, 0, 2).Add(1, 0, 1, 0, 2), pm).IsMerged);
            // A single cell merges into a one-range selection.
            var single = new Ranges().Add(1, 3, 1, 3, 1);
            var m = new RangesMerger(single, pm);
            Assert.True(m.IsMerged);
            Assert.Equal(1, m.CurrentSelection.Count);
        }

        [Fact]
        public void ModelExtractsMergedBlockAndAppliesItAtTheTarget()
        {
            var pm = Filled(4, 4);
            // Rows 1-2 of strategy 0 and row 3 of strategy 1, columns 1-2 each, stack into a 3-row
            // by 2-column block.
            var model = new GridModel(new Ranges().Add(0, 1, 1, 2, 2).Add(1, 3, 1, 3, 2), pm);
            Assert.Equal(3, model.Symbols.GetLength(0));
            Assert.Equal(2, model.Symbols.GetLength(1));
            // Block cell [2,1] is the last stacked row (strategy 1, row 3) and the second column
            // (grid column 2).
            Assert.Equal("S1R3C2", model.Symbols[2, 1].Name_);
            Assert.False(model.IsSingle);

            // Pasted as a block at (0,2): the third column is cut at the grid's edge.
            model.Apply(new Ranges().Add(1, 0, 2, 0, 2), pm);
            // Block column 0, taken from grid column 1, lands in target column 2.
            Assert.Equal("S0R1C1", pm.Grid(1).Name(0, 2));
            Assert.Equal("S0R2C1", pm.Grid(1).Name(1, 2));
            Assert.Equal("S1R3C1", pm.Grid(1).Name(2, 2));
            // Column 1, left of the paste target, keeps its original name.
            Assert.Equal("S1R0C1", pm.Grid(1).Name(0, 1));
        }

        [Fact]
        public void SingleCellModelFillsEverySelectedRangeAndMismatchGivesEmpty()
        {
            var pm = Filled(3, 3, 3);
            // A one-cell model holding S0R0C0.
            var one = new GridModel(new Ranges().Add(0, 0, 0, 0, 0), pm);
            Assert.True(one.IsSingle);
            // The cell is copied into every cell of each range: strategy 1 rows 0-1 columns 1-2
            // and strategy 2 cell (2,0).
            one.Apply(new Ranges().Add(1, 0, 1, 1, 2).Add(2, 2, 0, 2, 0), pm);
            Assert.Equal("S0R0C0", pm.Grid(1).Name(1, 2));
            Assert.Equal("S0R0C0", pm.Grid(2).Name(2, 0));
            // Cell (2,1) of strategy 1 lies outside the pasted ranges and keeps its own name.
            Assert.Equal("S1R2C1", pm.Grid(1).Name(2, 1));

            // An open end reaches the grid's last row and column.
            one.Apply(new Ranges().Add(2, 1, 1, -1, -1), pm);
            Assert.Equal("S0R0C0", pm.Grid(2).Name(2, 2));
            // Column 0 is left of the open range starting at column 1, so it is untouched.
            Assert.Equal("S2R1C0", pm.Grid(2).Name(1, 0));

            // The two ranges are 2 and 3 columns wide, so no common block exists and the model is
            // empty.
            Assert.True(new GridModel(new Ranges().Add(0, 0, 0, 0, 1).Add(1, 0, 0, 0, 2), pm).Empty);

            // A whole strategy is taken without its last (new-symbol) row.
            var whole = new GridModel(2, pm);
            // Strategy 2 has 3 rows, so the model takes 2 of them across all 3 columns.
            Assert.Equal(2, whole.Symbols.GetLength(0));
            Assert.Equal(3, whole.Symbols.GetLength(1));
        }
    }
}
