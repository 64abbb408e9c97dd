// Stand-in for TCQuoteWrapperAPILib.DataType (the quote COM server's enum). Values are the
// DataType codes of OnQuoteData that callers compare: 1 quote, 6 option greeks.
namespace TCQuoteWrapperAPILib
{
    public enum DataType
    {
        dtQuote = 1,
        dtOptionGreeks = 6,
    }
}
