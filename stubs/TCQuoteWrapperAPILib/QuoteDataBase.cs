// Not a type of TCQuoteWrapperAPILib: the stand-in's common base of QuoteDataStock, QuoteDataFuture and
// QuoteDataOption, the fields the three quote records of the quote COM server share (the parts name
// only the three records). Prices are the server's scaled integers (long.MinValue = no value); the
// parts convert them with TCoreAPI.Util.ConvertToDisplay.
namespace TCQuoteWrapperAPILib
{
    public abstract partial class QuoteDataBase
    {
        public string Symbol { get; set; }
        public string SecurityName { get; set; }
        public string Security { get; set; }
        public string Exchange { get; set; }
        public string Month { get; set; }
        public long Bid { get; set; } = long.MinValue;
        public long Ask { get; set; } = long.MinValue;
        public long Bid1 { get; set; } = long.MinValue;
        public long Bid2 { get; set; } = long.MinValue;
        public long Bid3 { get; set; } = long.MinValue;
        public long Bid4 { get; set; } = long.MinValue;
        public long Bid5 { get; set; } = long.MinValue;
        public long Bid6 { get; set; } = long.MinValue;
        public long Bid7 { get; set; } = long.MinValue;
        public long Bid8 { get; set; } = long.MinValue;
        public long Bid9 { get; set; } = long.MinValue;
        public long Ask1 { get; set; } = long.MinValue;
        public long Ask2 { get; set; } = long.MinValue;
        public long Ask3 { get; set; } = long.MinValue;
        public long Ask4 { get; set; } = long.MinValue;
        public long Ask5 { get; set; } = long.MinValue;
        public long Ask6 { get; set; } = long.MinValue;
        public long Ask7 { get; set; } = long.MinValue;
        public long Ask8 { get; set; } = long.MinValue;
        public long Ask9 { get; set; } = long.MinValue;
        public long TradingPrice { get; set; } = long.MinValue;
        public long ReferencePrice { get; set; } = long.MinValue;
        public long OpeningPrice { get; set; } = long.MinValue;
        public long HighPrice { get; set; } = long.MinValue;
        public long LowPrice { get; set; } = long.MinValue;
        public long YClosedPrice { get; set; } = long.MinValue;
        public long UpperLimitPrice { get; set; } = long.MinValue;
        public long LowerLimitPrice { get; set; } = long.MinValue;
        public long SettlementPrice { get; set; } = long.MinValue;
        public long Change { get; set; } = long.MinValue;
        public long TradeVolume { get; set; }
        public long YTradeVolume { get; set; }
        public int BidVolume { get; set; }
        public int AskVolume { get; set; }
        public int BidVolume1 { get; set; }
        public int BidVolume2 { get; set; }
        public int BidVolume3 { get; set; }
        public int BidVolume4 { get; set; }
        public int BidVolume5 { get; set; }
        public int BidVolume6 { get; set; }
        public int BidVolume7 { get; set; }
        public int BidVolume8 { get; set; }
        public int BidVolume9 { get; set; }
        public int AskVolume1 { get; set; }
        public int AskVolume2 { get; set; }
        public int AskVolume3 { get; set; }
        public int AskVolume4 { get; set; }
        public int AskVolume5 { get; set; }
        public int AskVolume6 { get; set; }
        public int AskVolume7 { get; set; }
        public int AskVolume8 { get; set; }
        public int AskVolume9 { get; set; }
        public int TradeQuantity { get; set; }
        public int OpenInterest { get; set; }
        public int YOpenInterest { get; set; }
        public int FilledTime { get; set; }
        public int TradeDate { get; set; }
    }
}
