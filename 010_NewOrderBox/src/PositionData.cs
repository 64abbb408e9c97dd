namespace NewOrderBox
{
    /// <summary>
    /// One position row kept in OrderBox.dict_position under "BrokerID-Account,Symbol": signed
    /// net quantity, today's and earlier net quantities, and the long quantity available to sell.
    /// </summary>
    public class PositionData
    {
        public string BrokerID = "";
        public string Account = "";
        public string Symbol = "";
        public int Qty;
        public int TQty;
        public int YQty;
        public int Available;
    }
}
