// Stand-in for TCTradeWrapperAPILib.CTCTradeAPIEx (the trade COM server's client object): the
// general query the position report sends for option exercise and give-up. The server is not
// rebuilt, so each query is kept in GeneralQueries, in order, for the host to answer.
using System;
using System.Collections.Generic;

namespace TCTradeWrapperAPILib
{
    public partial class CTCTradeAPIEx
    {
        /// <summary>Every GeneralQuery received, as "type|name|query|subType|aid".</summary>
        public readonly List<string> GeneralQueries = new List<string>();

        /// <summary>Queues a named query (e.g. "ExecEtfOptExercise" with "SYMBOL=…&amp;VOLUME=…") for
        /// the account aid ("broker-account"). Returns the query's number, or -3 when the name is
        /// empty and -2 when the account is.</summary>
        public int GeneralQuery(int type, string name, string query, int subType = 0, string aid = "")
        {
            if (String.IsNullOrEmpty(name)) return -3;
            if (String.IsNullOrEmpty(aid)) return -2;
            lock (gate)
            {
                GeneralQueries.Add(type + "|" + name + "|" + query + "|" + subType + "|" + aid);
                return GeneralQueries.Count;
            }
        }
    }
}
