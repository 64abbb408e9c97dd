// Stand-in for TCTradeWrapperAPILib.NOPStock (the trade COM server's stock new-order record): the
// fields the position report's close orders fill or log. ChasePrice is "tick value|ticks|1|M", a
// limit that follows the market by that many ticks.
namespace TCTradeWrapperAPILib
{
    public partial class NOPStock
    {
        public string Exchange { get; set; } = "";
        public string Security { get; set; } = "";
        public string ChasePrice { get; set; } = "";
    }
}
