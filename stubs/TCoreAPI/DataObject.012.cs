// Stand-in for TCoreAPI.DataObject (the platform-core message payload): the security code that the
// embedded order box shows with the month.
namespace TCoreAPI
{
    public partial class DataObject
    {
        public string Security { get; set; }
    }
}
