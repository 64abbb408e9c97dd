// Stand-in for the trade-account server's OnCommandMsg message types that the app manager tests.
namespace TCTradeAccountAPILib
{
    public enum ECommMsgType
    {
        AddBroker = 1,
        TradeAlert = 2,
    }
}
