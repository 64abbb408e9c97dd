// Stand-in for TCTradeAccountAPILib.AccountItem (a COM record of the platform's trade-account server):
// the fields the app manager reads.
namespace TCTradeAccountAPILib
{
    public partial class AccountItem
    {
        public string BrokerID { get; set; } = "";
        public string Account { get; set; } = "";
        public string AccountName { get; set; } = "";
        public string AccountType { get; set; } = "";
        public int BrokerType { get; set; }
        public string InvestorID { get; set; } = "";
        public string InvestorName { get; set; } = "";
        public int Mulitple { get; set; }
        public int Status { get; set; }

        public void CopyTo(AccountItem item)
        {
            item.BrokerID = BrokerID; item.Account = Account; item.AccountName = AccountName; item.AccountType = AccountType;
            item.BrokerType = BrokerType; item.InvestorID = InvestorID; item.InvestorName = InvestorName; item.Mulitple = Mulitple; item.Status = Status;
        }
    }
}
