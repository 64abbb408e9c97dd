// Stand-in for TCQuoteWrapperAPILib.QuoteDataStock (a stock quote record of the quote COM server):
// the fields the quote list reads besides the shared ones: the security type code (1 stock) and the
// side of the last trade (FlagOfBuySell 1 sell, 2 buy, 0 unknown).
namespace TCQuoteWrapperAPILib
{
    public partial class QuoteDataStock
    {
        public int SecurityType { get; set; } = 1;
        public int FlagOfBuySell { get; set; }
    }
}
