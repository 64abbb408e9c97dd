// Stand-in for TCQuoteWrapperAPILib.TCQuoteAPIEx, the quote COM server's client object (the server
// is not rebuilt). It keeps the subscriptions, answers lookups from in-memory tables the host fills
// (Classifications, ExpirationDates, Symbols), and raises OnQuoteData for subscribed symbols when
// the host publishes data through Publish. With no host data it answers empty.
using System;
using System.Collections.Generic;

namespace TCQuoteWrapperAPILib
{
    public delegate void _ITCQuoteAPIExEvents_OnCommandMsgEventHandler(int MsgType, int MsgCode, string MsgString);
    public delegate void _ITCQuoteAPIExEvents_OnQuoteDataEventHandler(int SecurityType, int DataType, object QuoteData);

    public partial class TCQuoteAPIEx
    {
        _ITCQuoteAPIExEvents_OnCommandMsgEventHandler commandMsg;

        /// <summary>A handler attached here is first told the connection status, type 2 code 1
        /// (connected), as a client that has just advised the server is: the stand-in's in-process
        /// connection is always up. It arrives on a pool thread, as the server's events do; as with
        /// a server's event call, an exception of the handler goes back to the caller (here: is
        /// dropped) and does not end the program.</summary>
        public event _ITCQuoteAPIExEvents_OnCommandMsgEventHandler OnCommandMsg
        {
            add
            {
                lock (gate) commandMsg += value;
                System.Threading.ThreadPool.QueueUserWorkItem(_ =>
                {
                    try { value(2, 1, ""); }
                    catch (Exception) { }
                });
            }
            remove
            {
                lock (gate) commandMsg -= value;
            }
        }

        public event _ITCQuoteAPIExEvents_OnQuoteDataEventHandler OnQuoteData;

        /// <summary>"symbol,name|symbol,name|…" answers keyed by the five classification levels joined with '/'.</summary>
        public readonly Dictionary<string, string> Classifications = new Dictionary<string, string>();
        /// <summary>yyyymmdd expiry by symbol.</summary>
        public readonly Dictionary<string, string> ExpirationDates = new Dictionary<string, string>();
        /// <summary>Display names by symbol, answered by SymbolLookup as "symbol,name".</summary>
        public readonly Dictionary<string, string> Symbols = new Dictionary<string, string>();

        readonly HashSet<string> quoteSubs = new HashSet<string>();
        readonly HashSet<string> greeksSubs = new HashSet<string>();
        readonly object gate = new object();

        public string GetSymbolClassifications(string level1, string level2, string level3, string level4, string level5)
        {
            lock (gate)
                return Classifications.TryGetValue(string.Join("/", level1, level2, level3, level4, level5), out string s) ? s : "";
        }

        public string GetExpirationDate(string symbol)
        {
            lock (gate)
                return ExpirationDates.TryGetValue(symbol, out string d) ? d : "";
        }

        /// <summary>Symbols starting with text, each as "symbol,name", from Symbols and from the
        /// "symbol,name" entries of the classification answers.</summary>
        public List<string> SymbolLookup(int type, string text, bool exact)
        {
            List<string> result = new List<string>();
            lock (gate)
            {
                Dictionary<string, string> known = new Dictionary<string, string>();
                foreach (string answer in Classifications.Values)
                    foreach (string entry in answer.Split('|'))
                    {
                        string[] parts = entry.Split(',');
                        if (parts.Length > 1)
                            known[parts[0]] = parts[1];
                    }
                foreach (KeyValuePair<string, string> kv in Symbols)
                    known[kv.Key] = kv.Value;
                foreach (KeyValuePair<string, string> kv in known)
                    if (exact ? kv.Key == text : kv.Key.StartsWith(text, StringComparison.OrdinalIgnoreCase))
                        result.Add(kv.Key + "," + kv.Value);
            }
            return result;
        }

        /// <summary>Topics go to the platform's other programs; there are none here, so nothing answers.</summary>
        public int TopicPublish(string topic, int type, string data, ref object result)
        {
            result = null;
            return 0;
        }

        public void SubscribeQuote(string symbol, SecurityType securityType, DataType dataType)
        {
            lock (gate) (dataType == DataType.dtOptionGreeks ? greeksSubs : quoteSubs).Add(symbol);
        }

        public void UnSubscribeQuote(string symbol, SecurityType securityType, DataType dataType)
        {
            lock (gate) (dataType == DataType.dtOptionGreeks ? greeksSubs : quoteSubs).Remove(symbol);
        }

        public bool IsSubscribed(string symbol, DataType dataType)
        {
            lock (gate) return (dataType == DataType.dtOptionGreeks ? greeksSubs : quoteSubs).Contains(symbol);
        }

        /// <summary>Server side of the stand-in: delivers data for a subscribed symbol to OnQuoteData.</summary>
        public void Publish(SecurityType securityType, DataType dataType, string symbol, object quoteData)
        {
            if (IsSubscribed(symbol, dataType))
                OnQuoteData?.Invoke((int)securityType, (int)dataType, quoteData);
        }

        /// <summary>Server side of the stand-in: connection and command messages.</summary>
        public void PublishCommand(int msgType, int msgCode, string msgString) => commandMsg?.Invoke(msgType, msgCode, msgString);
    }
}
