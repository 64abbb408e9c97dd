// Stand-in for TCQuoteWrapperAPILib.TCQuoteAPIEx (the quote COM server's client object): what the
// quote list, the classification tree and the quote tiles use. Names come from the Symbols table,
// instrument items (e.g. "HotMonth") from InstrumentItems; the two update events are raised when
// the host publishes a change of the symbol or classification tables.
using System.Collections.Generic;

namespace TCQuoteWrapperAPILib
{
    public delegate void _ITCQuoteAPIExEvents_OnSymbolLookupUpdateEventHandler();
    public delegate void _ITCQuoteAPIExEvents_OnSymbolClassificationsUpdateEventHandler();

    public partial class TCQuoteAPIEx
    {
        public event _ITCQuoteAPIExEvents_OnSymbolLookupUpdateEventHandler OnSymbolLookupUpdate;
        public event _ITCQuoteAPIExEvents_OnSymbolClassificationsUpdateEventHandler OnSymbolClassificationsUpdate;

        /// <summary>Instrument items by "item/symbol", e.g. "HotMonth/TC.F.TWF.MTX.201511".</summary>
        public Dictionary<string, string> InstrumentItems => instrumentItems;
        static readonly Dictionary<string, string> instrumentItems = new Dictionary<string, string>();

        /// <summary>The symbol's name from the Symbols table; "" when unknown.</summary>
        public string GetSymbolName(string symbol)
        {
            lock (gate)
                return Symbols.TryGetValue(symbol, out string name) ? name : "";
        }

        /// <summary>One item of the symbol's instrument record; "" when unknown.</summary>
        public string GetInstrumentInfo(string item, string symbol)
        {
            lock (gate)
                return InstrumentItems.TryGetValue(item + "/" + symbol, out string value) ? value : "";
        }

        /// <summary>Server side of the stand-in: the symbol table has changed (told to every client).</summary>
        public void PublishSymbolLookupUpdate()
        {
            foreach (TCQuoteAPIEx client in Clients()) client.OnSymbolLookupUpdate?.Invoke();
        }

        /// <summary>Server side of the stand-in: the classification table has changed (told to every client).</summary>
        public void PublishSymbolClassificationsUpdate()
        {
            foreach (TCQuoteAPIEx client in Clients()) client.OnSymbolClassificationsUpdate?.Invoke();
        }
    }
}
