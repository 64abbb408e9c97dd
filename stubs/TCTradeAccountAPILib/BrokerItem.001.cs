// Stand-in for TCTradeAccountAPILib.BrokerItem (a COM record of the platform's trade-account server).
namespace TCTradeAccountAPILib
{
    public partial class BrokerItem
    {
        public string BrokerID { get; set; } = "";
        public string BrokerName { get; set; } = "";
        public int CanChangePassword { get; set; }

        public void CopyTo(BrokerItem item)
        {
            item.BrokerID = BrokerID; item.BrokerName = BrokerName; item.CanChangePassword = CanChangePassword;
        }
    }
}
