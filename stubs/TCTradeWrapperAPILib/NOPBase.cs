// Not a type of TCTradeWrapperAPILib: the stand-in's common base of NOPStock and NOPFutOpt, the fields
// of the trade COM server's new-order records that the order tickets fill in both (the parts name
// only the two records). Prices are the server's scaled integers as text, or fill-relative forms
// such as "FILLED+10T" for follow-up orders.
namespace TCTradeWrapperAPILib
{
    public abstract partial class NOPBase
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
