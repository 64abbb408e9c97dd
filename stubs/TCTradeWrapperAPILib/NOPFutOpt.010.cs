// Stand-in for TCTradeWrapperAPILib.NOPFutOpt (the trade COM server's futures/options new-order
// record): the fields the order tickets fill besides those it shares with NOPStock (in NOPBase).
namespace TCTradeWrapperAPILib
{
    public partial class NOPFutOpt : NOPBase
    {
        public int PositionEffect { get; set; }
        public int SlicedType { get; set; }
        public int DiscloseQty { get; set; }
        public string GroupID { get; set; } = "";
        public int GroupType { get; set; }
    }
}
