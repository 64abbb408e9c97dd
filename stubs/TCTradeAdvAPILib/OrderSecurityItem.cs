// Stand-in for TCTradeAdvAPILib.OrderSecurityItem (a COM type of the platform's server; the server is not rebuilt here).
namespace TCTradeAdvAPILib
{
    public partial class OrderSecurityItem
    {
    }
}
