namespace DormeMex.table
{
    /// <summary>
    /// Owner ids of the option-table tabs, passed as the int owner of a GridRangeOwned
    /// (DataRangeWindow's StringsRange request).
    /// </summary>
    public static class GridTabID
    {
        public const int DataRange = 0;
        public const int MoneyManagement = 1;
    }
}
