// Stand-in for TCQuoteWrapperAPILib.QuoteDataOption (an option quote record of the quote COM
// server): the contract's last trading day as the number yyyymmdd, which the order ticket reads.
namespace TCQuoteWrapperAPILib
{
    public partial class QuoteDataOption
    {
        public int EndDate { get; set; }
    }
}
