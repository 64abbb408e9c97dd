// Stand-in for TCTradeWrapperAPILib.ADIPosition (a position record of the trade COM server): the
// fields the order tickets read. Side 1 is long, 2 short.
namespace TCTradeWrapperAPILib
{
    public partial class ADIPosition
    {
        public string BrokerID { get; set; } = "";
        public string Account { get; set; } = "";
        public string Symbol { get; set; } = "";
        public string Security { get; set; } = "";
        public string Month { get; set; } = "";
        public int Side { get; set; }
        public int Quantity { get; set; }
        public int TodayLongQty { get; set; }
        public int TodayShortQty { get; set; }
        public int YdLongQty { get; set; }
        public int YdShortQty { get; set; }
        public int LongAvailable { get; set; }
    }
}
