// Stand-in for TCTradeAccountAPILib.GroupAccountItem (a COM record of the platform's trade-account
// server): a named group of sub-accounts.
using System.Collections.Generic;
using System.Linq;

namespace TCTradeAccountAPILib
{
    public partial class GroupAccountItem
    {
        string groupName = "";
        List<AccountItem> subAccounts = new List<AccountItem>();

        /// <summary>1 for a group the user added, 0 for the server's default groups.</summary>
        public int UserAdd { get; set; }

        public string GetGroupName() => groupName;
        public int GetSubAccountCount() => subAccounts.Count;

        /// <summary>Copies sub-account index into item; 1 when it exists, 0 otherwise.</summary>
        public int GetSubAccountItem(int index, AccountItem item)
        {
            if (index < 0 || index >= subAccounts.Count) return 0;
            subAccounts[index].CopyTo(item);
            return 1;
        }

        public void SetGroup(string name, IEnumerable<AccountItem> accounts)
        {
            groupName = name ?? "";
            subAccounts = accounts.ToList();
        }

        public void CopyTo(GroupAccountItem item)
        {
            item.UserAdd = UserAdd;
            item.SetGroup(groupName, subAccounts);
        }
    }
}
