using System.Collections.Generic;
using PMAdapterInterface;
using PMAdapterInterface.commands;
using PMAdapterInterface.environment;
using PMAdapterInterface.portfolio;

namespace PMAdapterInterface.Tests
{
    // A minimal in-memory portfolio for driving 003's selection and grid rules.
    class FakeGrid : ISymbolsGrid, ISymbolsGridStrings, ISymbolsGridSymbols, ISymbolsGridAttributes
    {
        /// <summary>
        /// Indexed [row, column]; cells start unset until a test writes a SymbolInfo into them.
        /// </summary>
        readonly SymbolInfo[,] cells;
        public FakeGrid(int rows, int columns) { cells = new SymbolInfo[rows, columns]; }
        public ISymbolsGridStrings Strings => this;
        public ISymbolsGridSymbols Symbols => this;
        public ISymbolsGridAttributes Attributes => this;
        public int RowCount => cells.GetLength(0);
        public int ColumnCount => cells.GetLength(1);
        string ISymbolsGridStrings.this[int r, int c] => cells[r, c].Name_ ?? "";
        string ISymbolsGridStrings.this[GridRC rc] => cells[rc.Row, rc.Column].Name_ ?? "";
        SymbolInfo ISymbolsGridSymbols.this[int r, int c] { get => cells[r, c]; set => cells[r, c] = value; }
        /// <summary>
        /// Every cell reports the same attributes, built with two true flags.
        /// </summary>
        SymbolAttributes ISymbolsGridAttributes.this[GridRC rc] => new SymbolAttributes(true, true);
        /// <summary>
        /// Lets asserts read a cell's name without going through an interface view.
        /// </summary>
        public string Name(int r, int c) => cells[r, c].Name_;
    }

    class FakeStrategy : IPortfolioStrategy, ISignalsCollection
    {
        /// <summary>
        /// Only the signal count is kept; the indexer returns null for any index.
        /// </summary>
        public FakeStrategy(int rows, int columns, int signals) { Grid = new FakeGrid(rows, columns); Count = signals; }
        public ISymbolsGrid Grid { get; }
        public ISignalsCollection Signals => this;
        public string Name { get; set; }
        public int NameLength => 64;
        public int Count { get; }
        public ISignal this[int index] => null;
    }

    class FakePortfolio : IPortfolioManager, IPortfolioStrategies
    {
        public readonly List<FakeStrategy> List = new List<FakeStrategy>();
        /// <summary>
        /// Returns the portfolio itself so strategies can be chained; signals default to 0.
        /// </summary>
        public FakePortfolio Add(int rows, int columns, int signals = 0) { List.Add(new FakeStrategy(rows, columns, signals)); return this; }
        /// <summary>
        /// Casts back to FakeGrid so tests can write cells and read names directly.
        /// </summary>
        public FakeGrid Grid(int i) => (FakeGrid)List[i].Grid;
        /// <summary>
        /// Members the tests do not need return null.
        /// </summary>
        public ICommandsCollection Commands => null;
        public IPortfolioStrategies Strategies => this;
        public ISymbolsProperties SymbolsCommonSettings => null;
        public IPortfolioProperties PortfolioProperties => null;
        public IDefaultSymbolsInfo DefaultSymbolInfo => null;
        public int Count => List.Count;
        public IPortfolioStrategy this[int index] => List[index];
        public void Dispose() { }
    }

    class Ranges : List<GridRangeOwned>, ICurrentSymbols
    {
        /// <summary>
        /// Returns the list itself so ranges can be chained in one expression.
        /// </summary>
        public Ranges Add(int id, int r1, int c1, int r2, int c2)
        {
            Add(new GridRangeOwned(id, new GridRange(new GridRC(r1, c1), new GridRC(r2, c2))));
            return this;
        }
    }
}
