// Stand-in for TCQuoteWrapperAPILib.SecurityType (the quote COM server's enum). Values are the
// SecurityType codes of OnQuoteData that callers switch on: 1 stock, 2 future, 3 option.
namespace TCQuoteWrapperAPILib
{
    public enum SecurityType
    {
        stStock = 1,
        stFutures = 2,
        stOption = 3,
        Stock = 1,
        Future = 2,
        Option = 3,
    }
}
