// Stand-in for TCMemberLoginAPILib.MemberLoginAPI, the client object of the platform's member-login
// COM server (sign-in, topics, general services; the server is not rebuilt here). A plain stand-in:
// Connect succeeds, Login signs in any non-empty member id and password and reports the member as
// logged in (OnMemberStatus 1, OnCommandMsg 4 "service keys ready", then 2/9 "core ready"), or
// refuses an empty one (OnCommandMsg 2/10 "login failed"); Disconnect and CoreQuit report the member
// logged out (OnMemberStatus 0) and the core disconnected (OnCommandMsg 2/0); topics
// are kept per subscription and only the host side (RaiseTopic) sends topic data. Entitlements stay unpaid: the member holds no
// paid service key, so GetAppServiceKeyList answers "," (a list of empty entries: it names no
// service, no service key is part of it, and it is not empty, since the app manager skips its key
// check on an empty list) and every DoSomething permission read gives nothing.
using System.Collections.Generic;

namespace TCMemberLoginAPILib
{
    public delegate void _IMemberLoginAPIEvents_OnCommandMsgEventHandler(int MsgType, int MsgCode, string MsgString);
    public delegate void _IMemberLoginAPIEvents_OnMemberStatusEventHandler(string MemberID, int Status);
    public delegate void _IMemberLoginAPIEvents_OnTopicDataEventHandler(string Topic, int lParam, string strParam);

    public partial class MemberLoginAPI
    {
        public event _IMemberLoginAPIEvents_OnCommandMsgEventHandler OnCommandMsg;
        public event _IMemberLoginAPIEvents_OnMemberStatusEventHandler OnMemberStatus;
        public event _IMemberLoginAPIEvents_OnTopicDataEventHandler OnTopicData;

        readonly object gate = new object();
        readonly HashSet<string> topics = new HashSet<string>();
        readonly Dictionary<string, string> generalService = new Dictionary<string, string>();
        /// <summary>Every topic published, in order (topic, lParam, data), for the host to read.</summary>
        public readonly List<KeyValuePair<string, string>> Published = new List<KeyValuePair<string, string>>();
        /// <summary>Trade accounts handed to the service with the member login.</summary>
        public readonly List<string> TradeAccounts = new List<string>();
        string memberID = "";
        bool connected;

        /// <summary>Connects to the platform core named sysName on host; 1 on success.</summary>
        public int Connect(string host, string sysName)
        {
            connected = true;
            OnCommandMsg?.Invoke(2, 1, "");
            return 1;
        }

        public void Disconnect()
        {
            bool wasConnected = connected;
            string id = memberID;
            connected = false;
            memberID = "";
            if (id != "")
                OnMemberStatus?.Invoke(id, 0);
            if (wasConnected)
                OnCommandMsg?.Invoke(2, 0, "");
        }

        /// <summary>Asks the core to quit; the stand-in disconnects.</summary>
        public void CoreQuit() => Disconnect();

        /// <summary>Signs the member in; 1 when the request was taken. The result comes as events.</summary>
        public int Login(string id, string password, string server, int loginType)
        {
            if (!connected)
                return 0;
            if (string.IsNullOrEmpty(id) || string.IsNullOrEmpty(password))
            {
                OnCommandMsg?.Invoke(2, 10, "Login failed (-14)");
                return 1;
            }
            memberID = id;
            OnMemberStatus?.Invoke(id, 1);
            OnCommandMsg?.Invoke(4, 0, "");   // the member's service keys are ready
            OnCommandMsg?.Invoke(2, 9, "");   // the core is ready: the app manager may go on
            return 1;
        }

        public void Logout()
        {
            string id = memberID;
            memberID = "";
            OnMemberStatus?.Invoke(id, 0);
        }

        public void TopicSub(string topic)
        {
            lock (gate) topics.Add(topic);
        }

        public int TopicPublish(string topic, int lParam, string strParam, ref object result)
        {
            result = null;
            lock (gate) Published.Add(new KeyValuePair<string, string>(topic, lParam + "," + strParam));
            return connected ? 1 : 0;
        }

        public int TopicPublish(string topic, int lParam, string strParam, string extra)
        {
            object result = null;
            return TopicPublish(topic, lParam, strParam, ref result);
        }

        /// <summary>Host side of the stand-in: delivers topic data to a subscribed client.</summary>
        public void RaiseTopic(string topic, int lParam, string strParam)
        {
            bool subscribed;
            lock (gate) subscribed = topics.Contains(topic);
            if (subscribed)
                OnTopicData?.Invoke(topic, lParam, strParam);
        }

        /// <summary>Numbered requests to the core. Permission reads (2 request, 3 read back) answer
        /// null: the member has no paid permissions. Other requests are accepted.</summary>
        public int DoSomething(int function, int param, string name, ref object value)
        {
            if (function == 3)
                value = null;
            return connected ? 1 : 0;
        }

        /// <summary>The member's paid service keys, comma separated: none (",").</summary>
        public string GetAppServiceKeyList(string filter) => ",";

        public string GetGeneralService(string key)
        {
            lock (gate) return generalService.TryGetValue(key ?? "", out string v) ? v : "";
        }

        public void SetGeneralService(string key, string value)
        {
            lock (gate) generalService[key ?? ""] = value ?? "";
        }

        public void AddTradeAccount(string server, string account, string password, string encode)
        {
            lock (gate) TradeAccounts.Add(server + "," + account);
        }

        public string MemberID => memberID;
    }
}
