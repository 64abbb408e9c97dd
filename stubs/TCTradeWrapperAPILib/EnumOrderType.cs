// Stand-in for TCTradeWrapperAPILib.EnumOrderType (the trade COM server's enum, newer naming): the
// same codes as OrderType.
namespace TCTradeWrapperAPILib
{
    public enum EnumOrderType
    {
        ORDTYPE_MARKET = 1,
        ORDTYPE_LIMIT = 2,
        ORDTYPE_STOP = 3,
        ORDTYPE_STOPLIMIT = 4,
    }
}
