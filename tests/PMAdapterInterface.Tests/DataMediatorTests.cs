/*
 * Tests of the data mediator's selection calls against an in-memory portfolio, each run inside an
 * Environment that is disposed when the test ends. Each test assigns a FakePortfolio to the
 * environment and then reads its DataMediator. It makes selections, sometimes edits the fake's
 * strategy list directly, and calls Update on a current-selection object. It then checks how
 * selections replace each other, are widened, are clamped to what remains or are dropped. Items
 * copies a Current<T> into a list so xUnit can compare whole sequences.
 */
using System.Collections.Generic;
using PMAdapterInterface;
using PortfolioCommon;
using Xunit;

namespace PMAdapterInterface.Tests
{
    public class DataMediatorTests
    {
        /// <summary>
        /// Reads the collection by index from 0 to Count-1, so the result keeps the selection's own
        /// order for Assert.Equal to compare element by element.
        /// </summary>
        static List<T> Items<T>(Current<T> c) where T : System.IComparable
        {
            var l = new List<T>();
            for (int i = 0; i < c.Count; i++) l.Add(c[i]);
            return l;
        }

        /// <summary>
        /// Argument order is strategy id, then first corner (row, column), then second corner (row,
        /// column).
        /// </summary>
        static GridRangeOwned Owned(int id, int r1, int c1, int r2, int c2) =>
            new GridRangeOwned(id, new GridRange(new GridRC(r1, c1), new GridRC(r2, c2)));

        [Fact]
        public void EachSelectionKindReplacesTheOthers()
        {
            using (var env = new Environment())
            {
                // Strategy 0 is 4 rows by 3 columns with 2 signals; strategy 1 is 6 rows by 3
                // columns with 1 signal.
                var pm = new FakePortfolio().Add(4, 3, 2).Add(6, 3, 1);
                env.PortfolioManager = pm;
                var dm = env.DataMediator;

                dm.SelectStrategy(1);
                Assert.Equal(new[] { 1 }, Items(env.CurrentStrategiesObj));

                // Selecting row 2 of strategy 1 yields the whole row, columns 0 through 2, because
                // the grid has 3 columns.
                dm.SelectTrSymbol(1, 2);
                Assert.Equal(0, env.CurrentStrategies.Count);
                Assert.Equal(new[] { Owned(1, 2, 0, 2, 2) }, Items(env.CurrentSymbolsObj));

                dm.SelectSignal(new SignalIdOwned(0, 1));
                Assert.Equal(0, env.CurrentSymbols.Count);
                Assert.Equal(1, env.CurrentSignals.Count);

                // Selecting a strategy with symbols sets both lists: strategy 0 and its single
                // cell (0,0).
                dm.SelectStrategyWithSymbols(0);
                Assert.Equal(new[] { 0 }, Items(env.CurrentStrategiesObj));
                Assert.Equal(new[] { Owned(0, 0, 0, 0, 0) }, Items(env.CurrentSymbolsObj));
                Assert.Equal(0, env.CurrentSignals.Count);

                dm.SelectSymbolList(1);
                Assert.Equal(1, env.CurrentSymbolList.Count);
                Assert.Equal(0, env.CurrentStrategies.Count + env.CurrentSymbols.Count);
            }
        }

        [Fact]
        public void SymbolSelectionsAreWidenedOrScannedByTheirRules()
        {
            using (var env = new Environment())
            {
                // No signal count is passed, so each strategy gets Add's default of 0.
                var pm = new FakePortfolio().Add(4, 3).Add(6, 3);
                env.PortfolioManager = pm;
                var dm = env.DataMediator;

                // A selection covering only column 1 of rows 1-2 is widened to full rows, columns
                // 0 through 2.
                dm.SelectTrSymbols(new List<GridRangeOwned> { Owned(0, 1, 1, 2, 1) });
                Assert.Equal(new[] { Owned(0, 1, 0, 2, 2) }, Items(env.CurrentSymbolsObj));

                // A column selection spans every strategy, from row 0 to each grid's last row: row
                // 3 for the 4-row grid and row 5 for the 6-row grid.
                dm.SelectColumn(2);
                Assert.Equal(new[] { Owned(0, 0, 2, 3, 2), Owned(1, 0, 2, 5, 2) }, Items(env.CurrentSymbolsObj));

                // Every cell of strategy 1 is still empty, so the scan finds nothing and returns
                // false.
                Assert.False(dm.SelectNextNonEmptyTrSymbol(1, 0));
                pm.Grid(1).Symbols[4, 0] = new PMAdapterInterface.portfolio.SymbolInfo("MSFT");
                // With row 4 filled, the scan succeeds and selects that single cell, (4,0)-(4,0).
                Assert.True(dm.SelectNextNonEmptyTrSymbol(1, 1));
                Assert.Equal(new[] { Owned(1, 4, 0, 4, 0) }, Items(env.CurrentSymbolsObj));

                // The strategy's symbols are its whole grid, (0,0) through (5,2) for 6 rows and 3
                // columns.
                dm.SelectStrategySymbols(1);
                Assert.Equal(new[] { Owned(1, 0, 0, 5, 2) }, Items(env.CurrentSymbolsObj));
            }
        }

        [Fact]
        public void UpdateClampsSelectionsToWhatIsLeft()
        {
            using (var env = new Environment())
            {
                var pm = new FakePortfolio().Add(4, 3, 2).Add(6, 3, 1).Add(2, 3, 3);
                env.PortfolioManager = pm;
                var dm = env.DataMediator;

                // The last range starts at row 3, past the 2 rows of strategy 2, and it is absent
                // from the expected result after Update.
                dm.SelectSymbols(new List<GridRangeOwned> { Owned(1, 1, 0, 5, 1), Owned(2, 0, 0, 1, 0), Owned(2, 3, 0, 3, 0) });
                // The list is edited directly rather than through the mediator, so only the Update
                // call brings the selection in line with it.
                pm.List.RemoveAt(2);
                pm.List[1] = new FakeStrategy(3, 3, 1);
                env.CurrentSymbolsObj.Update();
                // Strategy 2 is gone: its ranges move to strategy 1, and rows are cut to its 3 rows.
                Assert.Equal(new[] { Owned(1, 1, 0, 2, 1), Owned(1, 0, 0, 1, 0) }, Items(env.CurrentSymbolsObj));

                // Two 5-row strategies with 2 signals each become indices 2 and 3, after strategy
                // 0 (2 signals) and the replaced strategy 1 (1 signal).
                pm.Add(5, 3, 2).Add(5, 3, 2);
                dm.SelectSignals(new List<SignalIdOwned> { new SignalIdOwned(0, 1), new SignalIdOwned(3, 1), new SignalIdOwned(1, 4) });
                // With index 3 removed, signal (3,1) moves to strategy 2, the last one left.
                // Signal (1,4) is dropped because strategy 1 has only 1 signal.
                pm.List.RemoveAt(3);
                env.CurrentStrategiesObj.Update();
                Assert.Equal(new[] { new SignalIdOwned(0, 1), new SignalIdOwned(2, 1) }, Items(env.DataMediator.currentSignalsObj));
            }
        }

        [Fact]
        public void UpdateDropsSelectionsWhenNoStrategyIsLeft()
        {
            using (var env = new Environment())
            {
                var pm = new FakePortfolio().Add(4, 3, 2);
                env.PortfolioManager = pm;
                env.DataMediator.SelectSignal(new SignalIdOwned(0, 1));
                // Clearing every strategy leaves nothing to clamp to, so Update empties the signal
                // selection.
                pm.List.Clear();
                env.CurrentStrategiesObj.Update();
                Assert.Equal(0, env.CurrentSignals.Count);

                pm.Add(4, 3, 2);
                env.DataMediator.SelectTrSymbol(0, 1);
                // The same happens to symbol selections once no strategy is left.
                pm.List.Clear();
                env.CurrentSymbolsObj.Update();
                Assert.Equal(0, env.CurrentSymbols.Count);
            }
        }
    }
}
