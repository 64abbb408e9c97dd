// Stand-in for TCTradeWrapperAPILib.NOPStock (the trade COM server's stock new-order record): the
// fields the order tickets fill are those it shares with NOPFutOpt (in NOPBase).
namespace TCTradeWrapperAPILib
{
    public partial class NOPStock : NOPBase
    {
    }
}
