// Stand-in for TCTradeWrapperAPILib.OrderType (the trade COM server's enum). Values are the order
// type codes the tickets send: 1 market, 2 limit, 3 stop, 4 stop limit; the position report also
// sends 20 BST and 22 five-level market (its sibling panel writes the same codes as literals).
namespace TCTradeWrapperAPILib
{
    public enum OrderType
    {
        Market = 1,
        Limit = 2,
        Stop = 3,
        StopLimit = 4,
        MARKET = 1,
        LIMIT = 2,
        BST = 20,
        FiveLevelMarket = 22,
    }
}
