// Stand-in for TCTradeWrapperAPILib.CTCTradeAPIEx, the trade COM server's client object (the server
// is not rebuilt). It keeps the account data the host publishes (PublishAccountData: 1 accounts,
// 7 positions, 31 group accounts), hands rows out through GetAccountData, answers order-type
// queries from the OrderTypeMatrix table the host fills, and accepts new orders into Orders.
// A handler attached to OnAccountUpdate is first told about the data already held, the way a
// freshly connected client receives the server's current lists. Position updates (7) are told
// once per account (accMask "broker-account", that account's row count) and then once for all
// rows (accMask "").
using System;
using System.Collections.Generic;

namespace TCTradeWrapperAPILib
{
    public delegate void _ITCTradeAPIExEvents_OnAccountUpdateEventHandler(int dataType, string accMask, int itemCount);

    public partial class CTCTradeAPIEx
    {
        readonly object gate = new object();
        readonly Dictionary<int, List<object>> accountData = new Dictionary<int, List<object>>();
        _ITCTradeAPIExEvents_OnAccountUpdateEventHandler accountUpdate;

        /// <summary>Answers of GetOrderTypeMatrix keyed "queryType|symbol", with "queryType|" as
        /// the answer for any symbol. Query 0 is "TYPE:TIF,TIF;…", query 6 "TRUE"/"FALSE" for
        /// market orders.</summary>
        public readonly Dictionary<string, string> OrderTypeMatrix = new Dictionary<string, string>();

        /// <summary>Every order accepted by NewOrder2, in order; the return value is its number.</summary>
        public readonly List<object> Orders = new List<object>();

        public event _ITCTradeAPIExEvents_OnAccountUpdateEventHandler OnAccountUpdate
        {
            add
            {
                List<int> held;
                lock (gate)
                {
                    accountUpdate += value;
                    held = new List<int>(accountData.Keys);
                }
                foreach (int dataType in held)
                    Notify(value, dataType);
            }
            remove
            {
                lock (gate) accountUpdate -= value;
            }
        }

        /// <summary>Server side of the stand-in: replaces the rows of one data type and tells the
        /// handlers.</summary>
        public void PublishAccountData(int dataType, IEnumerable<object> rows)
        {
            _ITCTradeAPIExEvents_OnAccountUpdateEventHandler handlers;
            lock (gate)
            {
                accountData[dataType] = new List<object>(rows);
                handlers = accountUpdate;
            }
            if (handlers != null)
                Notify(handlers, dataType);
        }

        void Notify(_ITCTradeAPIExEvents_OnAccountUpdateEventHandler handler, int dataType)
        {
            List<KeyValuePair<string, int>> calls = new List<KeyValuePair<string, int>>();
            lock (gate)
            {
                List<object> rows = accountData[dataType];
                if (dataType == 7)
                {
                    Dictionary<string, int> perMask = new Dictionary<string, int>();
                    foreach (object r in rows)
                        perMask[MaskOf(r)] = perMask.TryGetValue(MaskOf(r), out int n) ? n + 1 : 1;
                    foreach (KeyValuePair<string, int> kv in perMask)
                        calls.Add(kv);
                }
                calls.Add(new KeyValuePair<string, int>("", rows.Count));
            }
            foreach (KeyValuePair<string, int> call in calls)
                handler(dataType, call.Key, call.Value);
        }

        /// <summary>Copies row index of dataType into data (an ADIAccount or ADIPosition). A
        /// non-empty accMask ("broker-account") counts only that account's rows. Returns 0, or -1
        /// when there is no such row.</summary>
        public int GetAccountData(int dataType, int index, string accMask, object data)
        {
            object row = null;
            lock (gate)
            {
                if (accountData.TryGetValue(dataType, out List<object> rows))
                {
                    List<object> picked = rows.FindAll(r => String.IsNullOrEmpty(accMask) || MaskOf(r) == accMask);
                    if (index >= 0 && index < picked.Count)
                        row = picked[index];
                }
            }
            if (row == null || row.GetType() != data.GetType())
                return -1;
            foreach (System.Reflection.PropertyInfo p in row.GetType().GetProperties())
                if (p.CanWrite)
                    p.SetValue(data, p.GetValue(row));
            if (row is ADIAccount from)
            {
                ((ADIAccount)data).SubAccounts.Clear();
                ((ADIAccount)data).SubAccounts.AddRange(from.SubAccounts);
            }
            return 0;
        }

        static string MaskOf(object row)
        {
            if (row is ADIAccount a) return a.BrokerID + "-" + a.Account;
            if (row is ADIPosition p) return p.BrokerID + "-" + p.Account;
            return "";
        }

        public string GetOrderTypeMatrix(string brokerID, string account, string symbol, int queryType)
        {
            lock (gate)
            {
                if (OrderTypeMatrix.TryGetValue(queryType + "|" + symbol, out string s)) return s;
                if (OrderTypeMatrix.TryGetValue(queryType + "|", out s)) return s;
            }
            return "";
        }

        /// <summary>Command 8 takes a NOPStock, 9 a NOPFutOpt. Returns the order's number (1, 2, …)
        /// or a negative code: -1 wrong command or record, -2 no broker or account, -3 no symbol,
        /// -4 quantity not above 0, -5 side other than 1 or 2.</summary>
        public int NewOrder2(int commandType, object order)
        {
            if (!(commandType == 8 && order is NOPStock) && !(commandType == 9 && order is NOPFutOpt))
                return -1;
            NOPBase o = (NOPBase)order;
            if (String.IsNullOrEmpty(o.BrokerID) || String.IsNullOrEmpty(o.Account)) return -2;
            if (String.IsNullOrEmpty(o.Symbol)) return -3;
            if (o.OrderQty <= 0) return -4;
            if (o.Side != 1 && o.Side != 2) return -5;
            lock (gate)
            {
                // A copy is kept, since callers reuse the record for follow-up orders.
                object copy = Activator.CreateInstance(order.GetType());
                foreach (System.Reflection.PropertyInfo p in order.GetType().GetProperties())
                    if (p.CanWrite)
                        p.SetValue(copy, p.GetValue(order));
                Orders.Add(copy);
                return Orders.Count;
            }
        }
    }
}
