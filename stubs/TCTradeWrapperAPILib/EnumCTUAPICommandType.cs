// Stand-in for TCTradeWrapperAPILib.EnumCTUAPICommandType (the trade COM server's enum): the
// NewOrder2 command codes, 8 for a stock order (NOPStock) and 9 for futures/options (NOPFutOpt).
namespace TCTradeWrapperAPILib
{
    public enum EnumCTUAPICommandType
    {
        TRADE_NEW_ORDER_STOCK = 8,
        TRADE_NEW_ORDER = 9,
    }
}
