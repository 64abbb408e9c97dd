// Stand-in for TCTradeAccountAPILib.TradeAlertItem (a COM record of the platform's trade-account
// server): one trade alert on an account and symbol.
namespace TCTradeAccountAPILib
{
    public partial class TradeAlertItem
    {
        public string AlertID { get; set; } = "";
        public string Account { get; set; } = "";
        public string Symbol { get; set; } = "";
        public string SymbolType { get; set; } = "";
        public string Exchange { get; set; } = "";
        public int Action { get; set; }
        public int ConditionType { get; set; }
        public string Frequency { get; set; } = "";
        public int Interval { get; set; }
        public int Side { get; set; }
        public int Status { get; set; }
        public int Trades { get; set; }
        public string UserKey { get; set; } = "";

        public TradeAlertItem Clone() => (TradeAlertItem)MemberwiseClone();

        public void CopyTo(TradeAlertItem item)
        {
            item.AlertID = AlertID; item.Account = Account; item.Symbol = Symbol; item.SymbolType = SymbolType; item.Exchange = Exchange;
            item.Action = Action; item.ConditionType = ConditionType; item.Frequency = Frequency; item.Interval = Interval; item.Side = Side;
            item.Status = Status; item.Trades = Trades; item.UserKey = UserKey;
        }
    }
}
