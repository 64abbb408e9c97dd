// Stand-in for TCTradeWrapperAPILib.EnumSide (the trade COM server's enum): 1 buy, 2 sell.
namespace TCTradeWrapperAPILib
{
    public enum EnumSide
    {
        SIDE_BUY = 1,
        SIDE_SELL = 2,
    }
}
