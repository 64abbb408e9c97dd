// Stand-in for TCTradeWrapperAPILib.ADIPosition (a position record of the trade COM server): the
// fields the position report reads. One record is one symbol of one account: Side and Quantity are
// the net holding (Quantity unsigned), SumLongQty/SumShortQty the two sides, the Available fields
// what may be closed. Prices are the server's integers scaled by 10^10 (long.MinValue = none);
// amounts and currencies are text; EndDate is yyyyMMdd.
namespace TCTradeWrapperAPILib
{
    public partial class ADIPosition
    {
        public int SumLongQty { get; set; }
        public int SumShortQty { get; set; }
        public int ShortAvailable { get; set; }
        public int Covered { get; set; }
        public int FrozenAmount { get; set; }
        public long AvgPrice { get; set; } = long.MinValue;
        public long LongAvgPrice { get; set; } = long.MinValue;
        public long ShortAvgPrice { get; set; } = long.MinValue;
        public long OpenPrice { get; set; } = long.MinValue;
        public string Exchange { get; set; } = "";
        public string EndDate { get; set; } = "";
        public string StrikePrice { get; set; } = "";
        public string CallPut { get; set; } = "";
        public string SymbolA { get; set; } = "";
        public string SymbolB { get; set; } = "";
        public string SpreadType { get; set; } = "";
        public string StrategyNo { get; set; } = "";
        public string CurrencyToClient { get; set; } = "";
        public string CurrencyToSystem { get; set; } = "";
        public string UsedMargin { get; set; } = "";
        public string Commission { get; set; } = "";
        public string SettlementPrice { get; set; } = "";
        public string PrevSettlementPrice { get; set; } = "";
        public int TodayBuyQty { get; set; }
        public int TodaySellQty { get; set; }
    }
}
