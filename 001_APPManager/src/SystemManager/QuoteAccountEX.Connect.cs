// QuoteAccountEX's connection work, which QuoteAccountAPIConnect and QuoteAdvAPIConnect start on a
// thread after the member login: the quote-account and advanced-quote services are created, their
// events joined to this page's handlers, and the service list read. Written for the build.
using System;
using I4Framework;
using TCQuoteAccountAPILib;
using TCQuoteAdvAPILib;

namespace APPManager.SystemManager
{
    public partial class QuoteAccountEX
    {
        void QuoteAccountAPIConnect_ThreadWork()
        {
            try
            {
                if (MainContent.QuoteAccountAPI == null)
                {
                    MainContent.QuoteAccountAPI = new QuoteAccountAPI();
                    MainContent.QuoteAccountAPI.OnCommandMsg += quoteAcc_OnCommandMsg;
                    MainContent.QuoteAccountAPI.OnQuoteStatus += quoteAcc_OnQuoteStatus;
                }
                MainContent.QuoteAccountAPI.Connect();
                quoteAcc_OnQuoteStatus("", 0);
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.ERROR, this, new string[] { ex.Message + Environment.NewLine + ex.StackTrace });
            }
        }

        void QuoteAdvAPIConnect_ThreadWork()
        {
            try
            {
                if (MainContent.QuoteAdvAPI == null)
                {
                    MainContent.QuoteAdvAPI = new QuoteAdvAPI();
                    MainContent.QuoteAdvAPI.OnCommandMsg += quoteAdv_OnCommandMsg;
                    MainContent.QuoteAdvAPI.OnGreeksListUpadte += quoteAdv_OnGreeksListUpadte;
                }
                MainContent.QuoteAdvAPI.Connect();
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.ERROR, this, new string[] { ex.Message + Environment.NewLine + ex.StackTrace });
            }
        }
    }
}
