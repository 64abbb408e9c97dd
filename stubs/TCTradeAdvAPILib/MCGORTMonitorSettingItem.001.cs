// Stand-in for TCTradeAdvAPILib.MCGORTMonitorSettingItem (a COM record of the advanced-trade server):
// which MCgo real-time monitor messages are on (1) or off (0).
namespace TCTradeAdvAPILib
{
    public partial class MCGORTMonitorSettingItem
    {
        public int Enable { get; set; }
        public int TradeInfo { get; set; }
        public int FillInfo { get; set; }
        public int QuoteInfo { get; set; }
        public int ReportInfo { get; set; }
        public int SignalInfo { get; set; }

        public void CopyTo(MCGORTMonitorSettingItem item)
        {
            item.Enable = Enable; item.TradeInfo = TradeInfo; item.FillInfo = FillInfo;
            item.QuoteInfo = QuoteInfo; item.ReportInfo = ReportInfo; item.SignalInfo = SignalInfo;
        }
    }
}
