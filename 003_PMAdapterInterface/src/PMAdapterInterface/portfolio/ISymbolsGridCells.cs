namespace PMAdapterInterface.portfolio
{
    /// <summary>
    /// String valued cells of a symbols grid, by row and column or by GridRC.
    /// </summary>
    public interface ISymbolsGridStrings
    {
        string this[int row, int column] { get; }
        string this[GridRC rc] { get; }
    }

    /// <summary>
    /// Symbol valued cells of a symbols grid.
    /// </summary>
    public interface ISymbolsGridSymbols
    {
        SymbolInfo this[int row, int column] { get; set; }
    }

    /// <summary>
    /// Attribute cells of a symbols grid.
    /// </summary>
    public interface ISymbolsGridAttributes
    {
        SymbolAttributes this[GridRC rc] { get; }
    }
}
