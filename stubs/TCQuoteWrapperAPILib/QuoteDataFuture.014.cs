// Stand-in for TCQuoteWrapperAPILib.QuoteDataFuture (a futures quote record of the quote COM server):
// the fields the quote list reads besides the shared ones: the security type code (2 future), the
// best bid/ask with their volumes, the side of the last trade (FlagOfBuySell 1 sell, 2 buy, 0
// unknown) and the contract's first and last trading days as yyyymmdd numbers (0 unknown).
namespace TCQuoteWrapperAPILib
{
    public partial class QuoteDataFuture
    {
        public int SecurityType { get; set; } = 2;
        public long BestBid { get; set; } = long.MinValue;
        public long BestAsk { get; set; } = long.MinValue;
        public int BestBidVolume { get; set; }
        public int BestAskVolume { get; set; }
        public int FlagOfBuySell { get; set; }
        public int BeginDate { get; set; }
        public int EndDate { get; set; }
    }
}
