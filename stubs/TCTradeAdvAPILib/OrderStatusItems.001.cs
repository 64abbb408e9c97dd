// Stand-in for TCTradeAdvAPILib.OrderStatusItems (a COM record of the advanced-trade server): the
// order-timeout alert seconds for unfilled and for market orders.
namespace TCTradeAdvAPILib
{
    public partial class OrderStatusItems
    {
        public int TimeOutSecond { get; set; }
        public int TimeOutFilledSecond { get; set; }

        public void CopyTo(OrderStatusItems item)
        {
            item.TimeOutSecond = TimeOutSecond;
            item.TimeOutFilledSecond = TimeOutFilledSecond;
        }
    }
}
