// Stand-in for I4Framework.Prop (the shell library's global properties): the shell's shared quote
// and trade connections, which the tickets and reports join. Each is opened on first use.
using TCQuoteWrapperAPILib;
using TCTradeWrapperAPILib;

namespace I4Framework
{
    public static partial class Prop
    {
        static readonly object apiGate = new object();
        static TCQuoteAPIEx quoteAPI;
        static CTCTradeAPIEx tradeAPI;

        public static TCQuoteAPIEx QuoteAPI
        {
            get { lock (apiGate) return quoteAPI ?? (quoteAPI = new TCQuoteAPIEx()); }
            set { lock (apiGate) quoteAPI = value; }
        }

        public static CTCTradeAPIEx TradeAPI
        {
            get { lock (apiGate) return tradeAPI ?? (tradeAPI = new CTCTradeAPIEx()); }
            set { lock (apiGate) tradeAPI = value; }
        }
    }
}
