// Stand-in for TCTradeWrapperAPILib.FunctionType (the trade COM server's command enum, the position
// report's naming): the NewOrder2 command codes, 8 stock order (NOPStock), 9 futures/options order
// (NOPFutOpt).
namespace TCTradeWrapperAPILib
{
    public enum FunctionType
    {
        NewStock = 8,
        NewFutOpt = 9,
    }
}
