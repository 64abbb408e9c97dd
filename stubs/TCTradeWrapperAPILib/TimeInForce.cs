// Stand-in for TCTradeWrapperAPILib.TimeInForce (the trade COM server's enum). Values are the codes
// the tickets send: 1 ROD (day), 2 IOC, 3 FOK, 8 TFXQ.
namespace TCTradeWrapperAPILib
{
    public enum TimeInForce
    {
        Day = 1,
        IOC = 2,
        FillOrKill = 3,
        TFXQ = 8,
    }
}
