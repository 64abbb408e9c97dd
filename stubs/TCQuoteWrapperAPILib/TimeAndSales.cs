// Stand-in for TCQuoteWrapperAPILib.TimeAndSales and TimeAndSalesItem (the quote COM server's
// time-and-sales record, OnQuoteData DataType 2): the trades of one symbol, oldest first. GetItem
// copies trade index into the caller's item, as the COM record fills an item object.
using System.Collections.Generic;

namespace TCQuoteWrapperAPILib
{
    public partial class TimeAndSalesItem
    {
        public long TradingPrice { get; set; } = long.MinValue;
        public long Bid { get; set; } = long.MinValue;
        public long Ask { get; set; } = long.MinValue;
    }

    public partial class TimeAndSales
    {
        public string Symbol { get; set; }
        public readonly List<TimeAndSalesItem> Items = new List<TimeAndSalesItem>();

        public int ItemCount
        {
            get { return Items.Count; }
        }

        public void GetItem(int index, TimeAndSalesItem item)
        {
            TimeAndSalesItem source = Items[index];
            item.TradingPrice = source.TradingPrice;
            item.Bid = source.Bid;
            item.Ask = source.Ask;
        }
    }
}
