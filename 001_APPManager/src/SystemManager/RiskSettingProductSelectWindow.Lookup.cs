// The quote connection of the risk-setting symbol picker: ConnectQuoteAPI opens it on a thread and
// joins its events (the symbol tree is built when the classification table is ready), DoSymbolLookup
// fills the contract box's list. Written for the build.
using System;
using System.Threading;
using I4Framework;

namespace APPManager.SystemManager
{
    public partial class RiskSettingProductSelectWindow
    {
        void ConnectQuoteAPI()
        {
            try
            {
                QuoteAPI = TCoreAPI.Quote.Conn();
                QuoteAPI.OnCommandMsg += QuoteAPI_OnCommandMsg;
                QuoteAPI.OnSymbolClassificationsUpdate += QuoteAPI_OnSymbolClassificationsUpdate;
                // Builds the tree at once if the table is already there; the server may also
                // announce it later.
                QuoteAPI_OnSymbolClassificationsUpdate();
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.Error, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>Fills symbolList with the symbols the quote server finds for keyword ("symbol,name").</summary>
        void DoSymbolLookup(string keyword)
        {
            symbolList.Clear();
            if (QuoteAPI == null || string.IsNullOrWhiteSpace(keyword))
                return;
            foreach (string entry in QuoteAPI.SymbolLookup(0, keyword.Trim(), false))
            {
                int comma = entry.IndexOf(',');
                symbolList.Add(new SymbolLookupData
                {
                    ID = comma < 0 ? entry : entry.Substring(0, comma),
                    Name = comma < 0 ? entry : entry.Substring(comma + 1),
                });
            }
        }
    }
}
