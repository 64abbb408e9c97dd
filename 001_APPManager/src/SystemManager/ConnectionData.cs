// One trade-account login as the connections list shows it (postfix "4" layout): the TradeAccount
// page keeps the instances up to date from the trade-account server. Written for the build from its
// callers.
using System.ComponentModel;

namespace APPManager.SystemManager
{
    public class ConnectionData : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        void Notify(string name) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

        public ConnectionData(string brokerID, string inventorID, string inventorName, int status)
        {
            _BrokerID = brokerID;
            // A login of several brokers ("A,B") logs in through its first broker.
            SelectBrokerID = brokerID.Split(',')[0];
            InventorID = inventorID;
            InventorName = inventorName;
            _Status = status;
        }

        string _BrokerID;
        public string BrokerID { get { return _BrokerID; } set { _BrokerID = value; Notify("BrokerID"); } }
        public string SelectBrokerID { get; set; }
        public string InventorID { get; set; }
        public string InventorName { get; set; }
        string _BrokerName = "";
        public string BrokerName { get { return _BrokerName; } set { _BrokerName = value; Notify("BrokerName"); } }
        public int BrokerType { get; set; }
        public string AccountType { get; set; } = "";
        int _Status;
        /// <summary>0 logged out, 1 logging in, 2 logged in; -1 removed.</summary>
        public int Status { get { return _Status; } set { _Status = value; Notify("Status"); } }
        public int AccountStatus { get; set; }
        public int AutoLogin { get; set; }
        public string Password { get; set; } = "";
        public bool CanDelete { get; set; } = true;
        bool _QuoteEnable;
        public bool QuoteEnable { get { return _QuoteEnable; } set { _QuoteEnable = value; Notify("QuoteEnable"); } }
        bool _QuoteChecked;
        public bool QuoteChecked { get { return _QuoteChecked; } set { _QuoteChecked = value; Notify("QuoteChecked"); } }
    }
}
