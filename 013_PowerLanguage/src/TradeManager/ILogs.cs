/*
 * Log data source with filters by symbol, by source and by date-time interval.
 */
namespace PowerLanguage.TradeManager
{
    public interface ILogs : IDataSource<Log>
    {
        IListFilter<string> SymbolFltr { get; }
        IListFilter<string> SourceFltr { get; }
        IDateTimeFilter IntervalFltr { get; }
    }    
}
