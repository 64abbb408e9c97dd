// Stand-in for TCoreAPI.DataObject (the platform-core message payload): the security type code and
// the exchange that the quote list puts in its ChangeSymbol and AlertSetting messages.
namespace TCoreAPI
{
    public partial class DataObject
    {
        public string SecurityType { get; set; }
        public string Exchange { get; set; }
    }
}
