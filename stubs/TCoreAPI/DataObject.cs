// Stand-in for TCoreAPI.DataObject (the platform-core message payload passed between components).
namespace TCoreAPI
{
    public partial class DataObject
    {
        public string Symbol { get; set; }
        public string SecurityName { get; set; }
        public string Price { get; set; }
        public string Qty { get; set; }
        public string Side { get; set; }
        public string CallPut { get; set; }
        public string StrikePrice { get; set; }
        public string Month { get; set; }
    }
}
