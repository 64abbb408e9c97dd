// Stand-in for TCQuoteWrapperAPILib.TCQuoteAPIEx (the quote COM server's client object): the
// product subscriptions of the order ticket. Depth levels arrive inside the quote records
// (Bid1…/Ask1…), so SubFive subscribes the quote stream as well.
namespace TCQuoteWrapperAPILib
{
    public partial class TCQuoteAPIEx
    {
        /// <summary>The symbol's quote stream, and for an option (TC.O.) its greeks as well.</summary>
        public void SubProduct(string symbol)
        {
            SecurityType type = ProductType(symbol);
            SubscribeQuote(symbol, type, DataType.dtQuote);
            if (type == SecurityType.stOption)
                SubscribeQuote(symbol, type, DataType.dtOptionGreeks);
        }

        public void SubFive(string symbol, string param)
        {
            SubscribeQuote(symbol, ProductType(symbol), DataType.dtQuote);
        }

        static SecurityType ProductType(string symbol)
        {
            if (symbol.StartsWith("TC.O.")) return SecurityType.stOption;
            if (symbol.StartsWith("TC.F.")) return SecurityType.stFutures;
            return SecurityType.stStock;
        }
    }
}
