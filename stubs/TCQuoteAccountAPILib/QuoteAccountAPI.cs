// Stand-in for TCQuoteAccountAPILib.QuoteAccountAPI, the client object of the platform's quote-account
// COM server (the server is not rebuilt here). It lists the quote services the host fills in Quotes;
// Login/Logout change a service's status and raise OnQuoteStatus.
using System.Collections.Generic;

namespace TCQuoteAccountAPILib
{
    public delegate void _IQuoteAccountAPIEvents_OnCommandMsgEventHandler(int MsgType, int MsgCode, string Msg);
    public delegate void _IQuoteAccountAPIEvents_OnQuoteStatusEventHandler(string QuoteID, int Status);

    public partial class QuoteAccountAPI
    {
        public event _IQuoteAccountAPIEvents_OnCommandMsgEventHandler OnCommandMsg;
        public event _IQuoteAccountAPIEvents_OnQuoteStatusEventHandler OnQuoteStatus;

        /// <summary>The quote services the server offers (filled by the host).</summary>
        public readonly List<QuoteItem> Quotes = new List<QuoteItem>();
        readonly object gate = new object();
        bool connected;

        public int Connect()
        {
            connected = true;
            return 1;
        }

        public void Disconnect() => connected = false;

        /// <summary>With index -1 the number of services; else copies one into item and returns 1 (0 when absent).</summary>
        public int GetList(int index, QuoteItem item)
        {
            lock (gate)
            {
                if (index < 0) return Quotes.Count;
                if (index >= Quotes.Count || item == null) return 0;
                Quotes[index].CopyTo(item);
                return 1;
            }
        }

        public int Login(string quoteID, string loginID, string password)
        {
            if (!connected) return 0;
            SetStatus(quoteID, loginID, 1);
            return 1;
        }

        public void Logout(string quoteID) => SetStatus(quoteID, null, 0);

        void SetStatus(string quoteID, string loginID, int status)
        {
            QuoteItem found = null;
            lock (gate)
                foreach (QuoteItem q in Quotes)
                    if (q.QuoteID == quoteID)
                    {
                        q.Status = status;
                        if (loginID != null) q.LoginID = loginID;
                        found = q;
                    }
            if (found != null)
                OnQuoteStatus?.Invoke(found.QuoteID, status);
        }

        /// <summary>Server side of the stand-in: raises OnCommandMsg as the server would.</summary>
        public void RaiseCommandMsg(int msgType, int msgCode, string msg) => OnCommandMsg?.Invoke(msgType, msgCode, msg);
    }
}
