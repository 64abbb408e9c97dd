/*
 * Position data source filtered by profile, account and symbol, with no date-time interval filter.
 */
namespace PowerLanguage.TradeManager
{
    public interface IPositions : IDataSource<Position>
    {
        IListFilter<string> ProfileFltr { get; }
        IListFilter<string> AccountFltr { get; }
        IListFilter<string> SymbolFltr { get; }
    }    
}
