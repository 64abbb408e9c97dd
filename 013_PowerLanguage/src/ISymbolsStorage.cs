/*
 * Contract for looking up symbol records per data feed and for adding new symbol records.
 */
using ATCenterProxy.interop;

namespace PowerLanguage
{
    public interface ISymbolsStorage
    {
        MTPA_MCSymbolInfo2[] GetSymbols(string data_feed);
        MTPA_MCSymbolInfo2[] GetSymbols(string data_feed, string name);
        /// <summary>
        /// Each overload adds one more criterion to the lookup within a single data feed: name,
        /// then category, then exchange.
        /// </summary>
        MTPA_MCSymbolInfo2[] GetSymbols(string data_feed, string name, ESymbolCategory _cat);
        MTPA_MCSymbolInfo2[] GetSymbols(string data_feed, string name, ESymbolCategory _cat, string Exchange);

        int AddSymbol(MTPA_MCSymbolInfo2 symbol_info, string data_feed, ESymbolSettingsType settings_type);
    }
}
