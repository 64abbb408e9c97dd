// Stand-in for TCQuoteWrapperAPILib.QuoteDataType (the quote COM server's enum, the embedded order
// box's naming of OnQuoteData's DataType): market data is code 1, as DataType.dtQuote.
namespace TCQuoteWrapperAPILib
{
    public enum QuoteDataType
    {
        Marketdata_Data = 1,
    }
}
