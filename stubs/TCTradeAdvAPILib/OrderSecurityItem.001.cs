// Stand-in for TCTradeAdvAPILib.OrderSecurityItem (a COM record of the advanced-trade server): an
// open-limit or open/close-delay limit on an account and symbol.
namespace TCTradeAdvAPILib
{
    public partial class OrderSecurityItem
    {
        public string AlertID { get; set; } = "";
        public string Account { get; set; } = "";
        public string Symbol { get; set; } = "";
        public int Action { get; set; }
        public int OpenLimit { get; set; }
        public int OcDelayTime { get; set; }
        public int Status { get; set; }
        public string UserKey { get; set; } = "";
    }
}
