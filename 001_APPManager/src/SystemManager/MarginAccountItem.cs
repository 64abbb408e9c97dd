// One sub-account row of the AccountInfoPage grid: account, name, type, status. Written for the build.
namespace APPManager.SystemManager
{
    public class MarginAccountItem
    {
        public MarginAccountItem(string account, string name, string type, string status)
        {
            Account = account;
            Name = name;
            Type = type;
            Status = status;
        }

        public string Account { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
        public string Status { get; set; }
    }
}
