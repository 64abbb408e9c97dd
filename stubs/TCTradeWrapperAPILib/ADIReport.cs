// Stand-in for TCTradeWrapperAPILib.ADIReport (an order report of the trade COM server, data type 3):
// the latest state of one order. Side is "1" buy / "2" sell; prices are the server's integers scaled
// by 10^10 (long.MinValue = none); Date is yyyyMMdd, Time HHmmss.
namespace TCTradeWrapperAPILib
{
    public partial class ADIReport
    {
        public string Date { get; set; } = "";
        public string Time { get; set; } = "";
        public string BrokerID { get; set; } = "";
        public string Account { get; set; } = "";
        public string ReportID { get; set; } = "";
        public string OrderID { get; set; } = "";
        public string Symbol { get; set; } = "";
        public string SymbolA { get; set; } = "";
        public string SymbolB { get; set; } = "";
        public string SpreadType { get; set; } = "";
        public string Side { get; set; } = "";
        public int PositionEffect { get; set; }
        public string Status { get; set; } = "";
        public int OriginalQty { get; set; }
        public int OrderQty { get; set; }
        public int CumQty { get; set; }
        public int LeavesQty { get; set; }
        public long Price { get; set; } = long.MinValue;
        public long StopPrice { get; set; } = long.MinValue;
        public long AvgPrice { get; set; } = long.MinValue;
        public int OrderType { get; set; }
        public int TimeInForce { get; set; }
        public int ExecType { get; set; }
        public string ExecTypeText { get; set; } = "";
        public int ErrorCode { get; set; }
        public string Trader { get; set; } = "";
        public string StrikePrice { get; set; } = "";
        public string CallPut { get; set; } = "";
        public string Group { get; set; } = "";
        public string TouchCondition { get; set; } = "";
        public int SlicedType { get; set; }
        public string Strategy { get; set; } = "";
        public string UserKey1 { get; set; } = "";
        public string COND { get; set; } = "";
        public string ItsOdSeq { get; set; } = "";
    }
}
