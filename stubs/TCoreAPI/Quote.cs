// Stand-in for TCoreAPI.Quote (the platform-core quote helper; not rebuilt here): opens a client of
// the quote server stand-in and (un)subscribes symbols on it.
using System.Collections.Generic;
using TCQuoteWrapperAPILib;

namespace TCoreAPI
{
    public static partial class Quote
    {
        /// <summary>Every client opened by Conn, so a host can publish data to them.</summary>
        public static readonly List<TCQuoteAPIEx> Connections = new List<TCQuoteAPIEx>();

        public static TCQuoteAPIEx Conn()
        {
            TCQuoteAPIEx api = new TCQuoteAPIEx();
            lock (Connections) Connections.Add(api);
            return api;
        }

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
