/*
 * Order data source with filters for profile, account, symbol, order state and date-time interval.
 */
using ATCenterProxy.interop;

namespace PowerLanguage.TradeManager
{
    public interface IOrders : IDataSource<Order>
    {
        IListFilter<string> ProfileFltr { get; }
        IListFilter<string> AccountFltr { get; }
        IListFilter<string> SymbolFltr { get; }
        /// <summary>
        /// The other list filters take strings, but this one takes ETM_FilterOrdersStates values.
        /// </summary>
        IListFilter<ETM_FilterOrdersStates> StatesFilter { get; }
        IDateTimeFilter IntervalFltr { get; }
    }    
}
