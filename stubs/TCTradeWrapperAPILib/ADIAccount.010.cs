// Stand-in for TCTradeWrapperAPILib.ADIAccount (an account record of the trade COM server): the
// fields the order tickets read. A group account lists its members as "broker:account" entries.
using System.Collections.Generic;

namespace TCTradeWrapperAPILib
{
    public partial class ADIAccount
    {
        public string BrokerID { get; set; } = "";
        public string Account { get; set; } = "";
        public string AccountName { get; set; } = "";
        public int Status { get; set; }

        /// <summary>Member accounts of a group account, each "broker:account".</summary>
        public List<string> SubAccounts { get; } = new List<string>();

        public int GetSubAccountCount()
        {
            return SubAccounts.Count;
        }

        public string GetSubAccountData(int index)
        {
            return SubAccounts[index];
        }
    }
}
