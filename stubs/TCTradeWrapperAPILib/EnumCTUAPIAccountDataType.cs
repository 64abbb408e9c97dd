// Stand-in for TCTradeWrapperAPILib.EnumCTUAPIAccountDataType (the trade COM server's enum): the
// OnAccountUpdate / GetAccountData data types, 1 accounts, 7 positions.
namespace TCTradeWrapperAPILib
{
    public enum EnumCTUAPIAccountDataType
    {
        ADATA_TYPE_ACC_MASK = 1,
        ADATA_TYPE_ACC_POSITION = 7,
    }
}
