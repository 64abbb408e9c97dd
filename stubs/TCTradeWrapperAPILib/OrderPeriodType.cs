// Stand-in for TCTradeWrapperAPILib.OrderPeriodType (the trade COM server's time-in-force enum, the
// position report's naming): the codes the close orders send, 1 ROD, 2 IOC, 3 FOK, as the sibling
// panel writes them as literals.
namespace TCTradeWrapperAPILib
{
    public enum OrderPeriodType
    {
        ROD = 1,
        IOC = 2,
        FOK = 3,
    }
}
