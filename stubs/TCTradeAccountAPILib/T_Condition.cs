// Stand-in for the trade-account server's alert condition codes (TradeAlertItem.ConditionType).
namespace TCTradeAccountAPILib
{
    public enum T_Condition
    {
        ConditionOR = 0,
        ConditionNOT = 1,
    }
}
