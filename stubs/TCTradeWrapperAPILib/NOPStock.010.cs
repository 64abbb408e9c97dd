// Stand-in for TCTradeWrapperAPILib.NOPStock (the trade COM server's stock new-order record): the
// fields the order tickets fill. Prices are the server's scaled integers as text.
namespace TCTradeWrapperAPILib
{
    public partial class NOPStock
    {
        public string BrokerID { get; set; } = "";
        public string Account { get; set; } = "";
        public string Symbol { get; set; } = "";
        public int Side { get; set; }
        public int OrderType { get; set; }
        public int TimeInForce { get; set; }
        public int OrderQty { get; set; }
        public string Price { get; set; } = "";
        public string StopPrice { get; set; } = "";
        public string TouchPrice { get; set; } = "";
        public int TouchField { get; set; }
        public int TouchCondition { get; set; }
        public int Synthetic { get; set; }
        public string ExtCommands { get; set; } = "";
        public string Strategy { get; set; } = "";
        public string UserKey1 { get; set; } = "";
        public string UserKey2 { get; set; } = "";
        public string UserKey3 { get; set; } = "";
    }
}
