// Stand-in for TCTradeWrapperAPILib.TradeSide (the trade COM server's order-side enum, the position
// report's naming): 1 buy, 2 sell.
namespace TCTradeWrapperAPILib
{
    public enum TradeSide
    {
        Buy = 1,
        Sell = 2,
    }
}
