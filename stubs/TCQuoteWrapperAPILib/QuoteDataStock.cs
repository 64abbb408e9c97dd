// Stand-in for TCQuoteWrapperAPILib.QuoteDataStock, a stock quote record of the quote COM server (not rebuilt).
// The fields it shares with the other quote records are in QuoteDataBase.
namespace TCQuoteWrapperAPILib
{
    public partial class QuoteDataStock : QuoteDataBase
    {
    }
}
