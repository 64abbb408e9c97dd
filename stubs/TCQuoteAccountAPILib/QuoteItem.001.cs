// Stand-in for TCQuoteAccountAPILib.QuoteItem (a COM record of the quote-account server): one quote service.
namespace TCQuoteAccountAPILib
{
    public partial class QuoteItem
    {
        public string QuoteID { get; set; } = "";
        public string QuoteName { get; set; } = "";
        public string QuoteGroup { get; set; } = "";
        public string BrokerGroupName { get; set; } = "";
        public string LoginID { get; set; } = "";
        public string MemoCode { get; set; } = "";
        public int NeedPassword { get; set; }
        public int IsBackup { get; set; }
        public int IsDefault { get; set; }
        public int Status { get; set; }

        public void CopyTo(QuoteItem item)
        {
            item.QuoteID = QuoteID; item.QuoteName = QuoteName; item.QuoteGroup = QuoteGroup; item.BrokerGroupName = BrokerGroupName;
            item.LoginID = LoginID; item.MemoCode = MemoCode; item.NeedPassword = NeedPassword; item.IsBackup = IsBackup;
            item.IsDefault = IsDefault; item.Status = Status;
        }
    }
}
