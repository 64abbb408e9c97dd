// Stand-in for TCoreAPI.Quote (the platform-core quote helper; not rebuilt here): opens a client of
// the quote server stand-in and (un)subscribes symbols on it.
using TCQuoteWrapperAPILib;

namespace TCoreAPI
{
    public static partial class Quote
    {
        /// <summary>A new client; like every client, it reaches the one quote server, so what a
        /// host publishes through any client reaches it.</summary>
        public static TCQuoteAPIEx Conn() => new TCQuoteAPIEx();

        /// <summary>Security type from the symbol's family prefix (TC.S. stock, TC.F. future, TC.O. option).</summary>
        public static SecurityType SecurityTypeOf(string symbol)
        {
            if (symbol.StartsWith("TC.O.")) return SecurityType.stOption;
            if (symbol.StartsWith("TC.F.")) return SecurityType.stFutures;
            return SecurityType.stStock;
        }

        public static void SubSymbol(TCQuoteAPIEx api, int type, string symbol) =>
            api.SubscribeQuote(symbol, SecurityTypeOf(symbol), DataType.dtQuote);

        public static void UnSubSymbol(TCQuoteAPIEx api, int type, string symbol) =>
            api.UnSubscribeQuote(symbol, SecurityTypeOf(symbol), DataType.dtQuote);

        public static void SubGreeks(TCQuoteAPIEx api, string symbol, string param) =>
            api.SubscribeQuote(symbol, SecurityTypeOf(symbol), DataType.dtOptionGreeks);

        public static void UnSubGreeks(TCQuoteAPIEx api, string symbol, string param) =>
            api.UnSubscribeQuote(symbol, SecurityTypeOf(symbol), DataType.dtOptionGreeks);
    }
}
