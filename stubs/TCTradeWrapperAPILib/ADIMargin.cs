// Stand-in for TCTradeWrapperAPILib.ADIMargin (a margin row of the trade COM server, data type 2):
// one account in one currency. Every figure is text, as the margin panel shows it; an account in
// several currencies has one row per currency.
namespace TCTradeWrapperAPILib
{
    public partial class ADIMargin
    {
        public string BrokerID { get; set; } = "";
        public string Account { get; set; } = "";
        public string LoginID { get; set; } = "";
        public string BeginningBalance { get; set; } = "";
        public string PreCredit { get; set; } = "";
        public string PreMortgage { get; set; } = "";
        public string Mortgage { get; set; } = "";
        public string Deposit { get; set; } = "";
        public string Withdraw { get; set; } = "";
        public string EndingBalance { get; set; } = "";
        public string GrossPL { get; set; } = "";
        public string GrossOptionPL { get; set; } = "";
        public string OpenTradeEquity { get; set; } = "";
        public string Commission { get; set; } = "";
        public string CurrMargin { get; set; } = "";
        public string FrozenMargin { get; set; } = "";
        public string FrozenCommission { get; set; } = "";
        public string OptionPremium { get; set; } = "";
        public string FrozenCash { get; set; } = "";
        public string Credit { get; set; } = "";
        public string ExcessEquity { get; set; } = "";
        public string ReserveBalance { get; set; } = "";
        public string WithdrawQuota { get; set; } = "";
        public string PreMargin { get; set; } = "";
        public string CurrencyToClient { get; set; } = "";
        public string CurrencyToSystem { get; set; } = "";
        public string CashIn { get; set; } = "";
        public string OTEnPL { get; set; } = "";
    }
}
