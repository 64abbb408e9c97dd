namespace PMAdapterInterface.portfolio
{
    /// <summary>
    /// This is basic type of the symbols grid.
    /// </summary>
    public interface ISymbolsGrid
    {
        /// <summary>
        /// Access string valued cells.
        /// </summary>
        ISymbolsGridStrings Strings { get;}
        
        /// <summary>
        /// Access object valued cells.
        /// </summary>
        ISymbolsGridSymbols Symbols { get;}
        
        /// <summary>
        /// Access attributes cells.
        /// </summary>
        ISymbolsGridAttributes Attributes { get;}

        /// <summary>
        /// Rows in the grid.
        /// </summary>
        int RowCount { get;}

        /// <summary>
        /// Columns in the grid.
        /// </summary>
        int ColumnCount { get; }    
    }

}
