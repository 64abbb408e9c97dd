// Stand-in for TCQuoteWrapperAPILib.TCQuoteAPIEx, the quote COM server's client object (the server
// is not rebuilt). It keeps the subscriptions, answers lookups from in-memory tables the host fills
// (Classifications, ExpirationDates, Symbols), and raises OnQuoteData for subscribed symbols when
// the host publishes data through Publish. With no host data it answers empty. As with the real
// server, every client reaches one server: the tables are shared and what is published through
// any client reaches every client; subscriptions and event handlers stay per client.
using System;
using System.Collections.Generic;
using System.Linq;

namespace TCQuoteWrapperAPILib
{
    public delegate void _ITCQuoteAPIExEvents_OnCommandMsgEventHandler(int MsgType, int MsgCode, string MsgString);
    public delegate void _ITCQuoteAPIExEvents_OnQuoteDataEventHandler(int SecurityType, int DataType, object QuoteData);

    public partial class TCQuoteAPIEx
    {
        static readonly object gate = new object();
        static readonly List<WeakReference<TCQuoteAPIEx>> clients = new List<WeakReference<TCQuoteAPIEx>>();
        static readonly Dictionary<string, string> classifications = new Dictionary<string, string>();
        static readonly Dictionary<string, string> expirationDates = new Dictionary<string, string>();
        static readonly Dictionary<string, string> symbols = new Dictionary<string, string>();

        public TCQuoteAPIEx()
        {
            lock (gate) clients.Add(new WeakReference<TCQuoteAPIEx>(this));
        }

        /// <summary>The clients still alive, to which the server delivers.</summary>
        static TCQuoteAPIEx[] Clients()
        {
            lock (gate)
            {
                clients.RemoveAll(w => !w.TryGetTarget(out _));
                return clients.Select(w => w.TryGetTarget(out TCQuoteAPIEx c) ? c : null).Where(c => c != null).ToArray();
            }
        }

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
        public Dictionary<string, string> Classifications => classifications;
        /// <summary>yyyymmdd expiry by symbol.</summary>
        public Dictionary<string, string> ExpirationDates => expirationDates;
        /// <summary>Display names by symbol, answered by SymbolLookup as "symbol,name".</summary>
        public Dictionary<string, string> Symbols => symbols;

        readonly HashSet<string> quoteSubs = new HashSet<string>();
        readonly HashSet<string> greeksSubs = new HashSet<string>();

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

        /// <summary>Server side of the stand-in: delivers data for a symbol to OnQuoteData of every
        /// client subscribed to it.</summary>
        public void Publish(SecurityType securityType, DataType dataType, string symbol, object quoteData)
        {
            foreach (TCQuoteAPIEx client in Clients())
                if (client.IsSubscribed(symbol, dataType))
                    client.OnQuoteData?.Invoke((int)securityType, (int)dataType, quoteData);
        }

        /// <summary>Server side of the stand-in: connection and command messages, to every client.</summary>
        public void PublishCommand(int msgType, int msgCode, string msgString)
        {
            foreach (TCQuoteAPIEx client in Clients())
                client.commandMsg?.Invoke(msgType, msgCode, msgString);
        }
    }
}
