// Stand-in for the trade-account server's alert action codes (TradeAlertItem.Action / OrderSecurityItem.Action).
namespace TCTradeAccountAPILib
{
    public enum ETradeAlertAction
    {
        ALERT_NONE = 0,
        ALERT_ADD = 1,
        ALERT_UPDATE = 2,
        ALERT_DELETE = 3,
    }
}
