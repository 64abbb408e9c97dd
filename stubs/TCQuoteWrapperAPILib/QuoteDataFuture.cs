// Stand-in for TCQuoteWrapperAPILib.QuoteDataFuture, a futures quote record of the quote COM server (not rebuilt).
// The fields it shares with the other quote records are in QuoteDataBase.
namespace TCQuoteWrapperAPILib
{
    public partial class QuoteDataFuture : QuoteDataBase
    {
    }
}
