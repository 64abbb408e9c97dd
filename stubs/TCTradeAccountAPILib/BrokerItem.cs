// Stand-in for TCTradeAccountAPILib.BrokerItem (a COM type of the platform's server; the server is not rebuilt here).
namespace TCTradeAccountAPILib
{
    public partial class BrokerItem
    {
    }
}
