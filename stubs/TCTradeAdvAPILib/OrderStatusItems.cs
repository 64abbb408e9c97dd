// Stand-in for TCTradeAdvAPILib.OrderStatusItems (a COM type of the platform's server; the server is not rebuilt here).
namespace TCTradeAdvAPILib
{
    public partial class OrderStatusItems
    {
    }
}
