// Stand-in for TCTradeWrapperAPILib.PositionEffectType (the trade COM server's enum, the position
// report's naming): 4 AUTO lets the server pick open or close, 11 OPEN is the leg a close sends past
// the closable quantity (the sibling panel writes 4 and 11 as literals).
namespace TCTradeWrapperAPILib
{
    public enum PositionEffectType
    {
        AUTO = 4,
        OPEN = 11,
    }
}
