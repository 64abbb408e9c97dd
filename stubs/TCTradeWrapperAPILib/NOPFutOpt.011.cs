// Stand-in for TCTradeWrapperAPILib.NOPFutOpt (the trade COM server's futures/options new-order
// record): the chase field the position report's close orders fill ("tick value|ticks|1|M").
namespace TCTradeWrapperAPILib
{
    public partial class NOPFutOpt
    {
        public string ChasePrice { get; set; } = "";
    }
}
