// Stand-in for TCoreAPI.Quote (the platform-core quote helper): the symbol lookup of the quote list
// and the quote tiles, which look up full symbols; each answer is "symbol,name".
using System.Collections.Generic;
using TCQuoteWrapperAPILib;

namespace TCoreAPI
{
    public static partial class Quote
    {
        public static List<string> SymbolLookup(TCQuoteAPIEx api, int type, string symbol) =>
            api.SymbolLookup(type, symbol, true);
    }
}
