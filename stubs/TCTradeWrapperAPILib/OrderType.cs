// Stand-in for TCTradeWrapperAPILib.OrderType (the trade COM server's enum). Values are the order
// type codes the tickets send: 1 market, 2 limit, 3 stop, 4 stop limit.
namespace TCTradeWrapperAPILib
{
    public enum OrderType
    {
        Market = 1,
        Limit = 2,
        Stop = 3,
        StopLimit = 4,
    }
}
