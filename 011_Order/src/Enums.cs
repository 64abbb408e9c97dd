// Order's own codes: the owner kinds of SetGroupWindow, the position query results shown as dialog
// numbers, and the price types of the position panels' ClosePosition (0 market, 3 five-level
// market, 4 BST; its other cases, 1 and 2, are the dialog's bid/ask prices). The numbers are the
// ones UserControl4_1 writes as literals.
namespace Order
{
    public enum WindowType
    {
        OrderReport = 1,
        PositionReport = 2,
    }

    public enum PositionResult
    {
        QUERY_TIMEOUT = 8,
    }

    public enum DealPriceType
    {
        Market = 0,
        FiveLevelMarket = 3,
        BST = 4,
    }
}
