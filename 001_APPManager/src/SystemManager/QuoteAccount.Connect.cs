// QuoteAccount's visibility handler: when the page is shown, its handlers are joined to the
// quote-account service (once) and the service list is read again. Written for the build.
using System.Windows;

namespace APPManager.SystemManager
{
    public partial class QuoteAccount
    {
        bool joined = false;

        void QuoteAccount_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!IsVisible || MainContent.QuoteAccountAPI == null)
                return;
            if (!joined)
            {
                joined = true;
                MainContent.QuoteAccountAPI.OnCommandMsg += quoteAcc_OnCommandMsg;
                MainContent.QuoteAccountAPI.OnQuoteStatus += quoteAcc_OnQuoteStatus;
            }
            quoteAcc_OnQuoteStatus("", 0);
        }
    }
}
