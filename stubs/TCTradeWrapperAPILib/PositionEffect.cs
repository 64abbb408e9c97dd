// Stand-in for TCTradeWrapperAPILib.PositionEffect (the trade COM server's enum). Values are the
// codes the tickets send; 4 (auto) is also what the position report sends as a literal.
namespace TCTradeWrapperAPILib
{
    public enum PositionEffect
    {
        Open = 1,
        Close = 2,
        DayTrade = 3,
        Auto = 4,
    }
}
