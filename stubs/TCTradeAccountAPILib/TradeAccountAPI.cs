// Stand-in for TCTradeAccountAPILib.TradeAccountAPI, the client object of the platform's trade-account
// COM server (the server is not rebuilt here). It keeps brokers, accounts, account groups and trade
// alerts in memory as the host fills them; Login/Logout report the login state through OnTradeStatus,
// apart from the review state the host publishes. With no host data every list is empty.
using System.Collections.Generic;
using System.Linq;

namespace TCTradeAccountAPILib
{
    public delegate void _ITradeAccountAPIEvents_OnCommandMsgEventHandler(int MsgType, int MsgCode, string Msg);
    public delegate void _ITradeAccountAPIEvents_OnGroupAccountUpdateEventHandler(int lCount);
    public delegate void _ITradeAccountAPIEvents_OnTradeStatusEventHandler(string BrokerID, string InventorID, string InventorName, int Status);

    public partial class TradeAccountAPI
    {
        public event _ITradeAccountAPIEvents_OnCommandMsgEventHandler OnCommandMsg;
        public event _ITradeAccountAPIEvents_OnGroupAccountUpdateEventHandler OnGroupAccountUpdate;
        public event _ITradeAccountAPIEvents_OnTradeStatusEventHandler OnTradeStatus;

        readonly object gate = new object();
        /// <summary>Brokers known to the server (filled by the host).</summary>
        public readonly List<BrokerItem> Brokers = new List<BrokerItem>();
        /// <summary>Broker id to broker group (filled by the host); a broker with none is its own group.</summary>
        public readonly Dictionary<string, string> BrokerGroups = new Dictionary<string, string>();
        /// <summary>Sub-accounts by "BrokerID,InventorID" login (filled by the host).</summary>
        public readonly Dictionary<string, List<AccountItem>> Accounts = new Dictionary<string, List<AccountItem>>();
        readonly Dictionary<string, string> passwords = new Dictionary<string, string>();
        readonly Dictionary<string, int> autoLogin = new Dictionary<string, int>();
        /// <summary>Review state by "BrokerID,Account" (filled by the host): 1 may log in, 0 not reviewed,
        /// 2 suspended. An account with none published counts as reviewed.</summary>
        public readonly Dictionary<string, int> ReviewStatus = new Dictionary<string, int>();
        readonly List<GroupAccountItem> groups = new List<GroupAccountItem>();
        readonly List<TradeAlertItem> alerts = new List<TradeAlertItem>();
        bool connected;

        static string Key(string broker, string account) => broker + "," + account;

        public int Connect()
        {
            connected = true;
            return 1;
        }

        public void Disconnect() => connected = false;

        public string GetBrokerGroup(string brokerID)
        {
            lock (gate) return BrokerGroups.TryGetValue(brokerID ?? "", out string g) ? g : brokerID;
        }

        /// <summary>Copies broker index into item; 1 when it exists, 0 otherwise.</summary>
        public int GetBroker(int index, BrokerItem item)
        {
            lock (gate)
            {
                if (index < 0 || index >= Brokers.Count) return 0;
                Brokers[index].CopyTo(item);
                return 1;
            }
        }

        /// <summary>With index -1 the number of sub-accounts of the login; else copies one into item (1) or 0.</summary>
        public int GetAccount(string brokerID, string inventorID, int index, AccountItem item)
        {
            lock (gate)
            {
                Accounts.TryGetValue(Key(brokerID, inventorID), out List<AccountItem> list);
                list = list ?? new List<AccountItem>();
                if (index < 0) return list.Count;
                if (index >= list.Count || item == null) return 0;
                list[index].CopyTo(item);
                return 1;
            }
        }

        /// <summary>The account's review state (not its login state).</summary>
        public int GetAccountStatus(string brokerID, string account)
        {
            lock (gate) return ReviewStatus.TryGetValue(Key(brokerID, account), out int s) ? s : 1;
        }

        public string GetAccountPassword(string brokerID, string account)
        {
            lock (gate) return passwords.TryGetValue(Key(brokerID, account), out string p) ? p : "";
        }

        public void ResetAccountPassword(string brokerID, string account)
        {
            lock (gate) passwords.Remove(Key(brokerID, account));
        }

        public int GetAutoLogin(string brokerID, string account)
        {
            lock (gate) return autoLogin.TryGetValue(Key(brokerID, account), out int a) ? a : 0;
        }

        public void SetAutoLogin(string brokerID, string account, int value)
        {
            lock (gate) autoLogin[Key(brokerID, account)] = value;
        }

        /// <summary>Records the password and reports the account as logged in (status 2).</summary>
        public int Login(string brokerID, string account, string password, int type)
        {
            if (!connected) return 0;
            lock (gate) passwords[Key(brokerID, account)] = password ?? "";
            OnTradeStatus?.Invoke(brokerID, account, account, 2);
            return 1;
        }

        public void Logout(string brokerID, string account)
        {
            OnTradeStatus?.Invoke(brokerID, account, account, 0);
        }

        /// <summary>Copies group index into item; 1 when it exists, 0 otherwise.</summary>
        public int GetGroupAccount(int index, GroupAccountItem item)
        {
            lock (gate)
            {
                if (index < 0 || index >= groups.Count) return 0;
                groups[index].CopyTo(item);
                return 1;
            }
        }

        /// <summary>Adds (or replaces) a user group; accountList is "|"-separated
        /// "broker:account:accountType:multiplier" entries. Names come from the known sub-accounts.</summary>
        public void AddGroupAccount(string groupName, string accountList)
        {
            int count;
            lock (gate)
            {
                groups.RemoveAll(g => g.GetGroupName() == groupName);
                GroupAccountItem group = new GroupAccountItem { UserAdd = 1 };
                group.SetGroup(groupName, (accountList ?? "").Split('|').Where(s => s != "").Select(s =>
                {
                    string[] f = s.Split(':');
                    AccountItem item = new AccountItem();
                    Accounts.Values.SelectMany(l => l).FirstOrDefault(a => a.BrokerID == f[0] && a.Account == f[1])?.CopyTo(item);
                    item.BrokerID = f[0];
                    item.Account = f[1];
                    item.AccountType = f[2];
                    item.Mulitple = int.TryParse(f[3], out int m) ? m : 1;
                    return item;
                }));
                groups.Add(group);
                count = groups.Count;
            }
            OnGroupAccountUpdate?.Invoke(count);
        }

        public void RemoveGroupAccount(string groupName)
        {
            int count;
            lock (gate)
            {
                groups.RemoveAll(g => g.GetGroupName() == groupName);
                count = groups.Count;
            }
            OnGroupAccountUpdate?.Invoke(count);
        }

        /// <summary>Adds, updates or deletes the alert by its Action (0/1 add, 2 update, 3 delete).</summary>
        public void SetTradeAlert(TradeAlertItem item)
        {
            lock (gate)
            {
                alerts.RemoveAll(a => a.AlertID == item.AlertID && item.AlertID != "");
                if (item.Action != (int)ETradeAlertAction.ALERT_DELETE)
                    alerts.Add(item.Clone());
            }
        }

        /// <summary>"account,symbol;account,symbol;…" of the stored alerts.</summary>
        public string GetTradeAlertSymbolList()
        {
            lock (gate) return string.Join(";", alerts.Select(a => a.Account + "," + a.Symbol).Distinct());
        }

        public int GetTradeAlertItemCount(string account, string symbol)
        {
            lock (gate) return alerts.Count(a => a.Account == account && a.Symbol == symbol);
        }

        public int GetTradeAlert(string account, string symbol, int index, TradeAlertItem item)
        {
            lock (gate)
            {
                List<TradeAlertItem> list = alerts.Where(a => a.Account == account && a.Symbol == symbol).ToList();
                if (index < 0 || index >= list.Count) return 0;
                list[index].CopyTo(item);
                return 1;
            }
        }

        /// <summary>Server side of the stand-in: raises OnCommandMsg as the server would.</summary>
        public void RaiseCommandMsg(int msgType, int msgCode, string msg) => OnCommandMsg?.Invoke(msgType, msgCode, msg);
    }
}
