// Stand-in for TCTradeWrapperAPILib.EnumCTUAPIAccountDataType (the trade COM server's enum): the
// OnAccountUpdate / GetAccountData data types, 1 accounts, 7 positions, 2 margin rows (ADIMargin),
// 3 order reports (ADIReport), 31 group accounts.
namespace TCTradeWrapperAPILib
{
    public enum EnumCTUAPIAccountDataType
    {
        ADATA_TYPE_ACC_MASK = 1,
        ADATA_TYPE_ACC_POSITION = 7,
        ADATA_TYPE_ACC_MARGIN = 2,
        ADATA_TYPE_ACC_REPORT = 3,
        ADATA_TYPE_GROUP_ACC = 31,
    }
}
