/*
 * Shows a WPF panel of trade accounts and keeps app-wide static caches of brokers, accounts,
 * connections, sub-account statuses, trade alerts and order security items, all fed by
 * MainContent.TradeAccountAPI callbacks. TradeAccountAPIConnect creates the API on a worker thread
 * and hooks three handlers, which run off the UI thread and pass control changes to the
 * Dispatcher. OnCommandMsg collects and saves broker names, loads and reconciles server alerts
 * once in mode "4", and shows a dialog when an alert fires. OnTradeStatus keeps the account caches
 * and panels in step with login status, and the Modify methods keep one live item per account,
 * symbol and user key.
 */
#pragma warning disable 1591

namespace APPManager.SystemManager
{
    using I4Framework;
    using TCTradeAccountAPILib;
    using static I4Framework.Define;
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Threading;
    using System.Windows.Media;
    using System.Windows.Controls.Primitives;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Data;
    using System.Data.OleDb;
    using System.Xml.Linq;
    using System.Threading;
    using Newtonsoft.Json;
    using System.Diagnostics;
    using System.Security.Cryptography;

    using Brush = System.Windows.Media.Brush;
    using Color = System.Windows.Media.Color;
    using ColorConverter = System.Windows.Media.ColorConverter;
    using ComboBox = System.Windows.Controls.ComboBox;
    using ContextMenu = System.Windows.Controls.ContextMenu;
    using DataGrid = System.Windows.Controls.DataGrid;
    using MenuItem = System.Windows.Controls.MenuItem;
    using MessageBox = System.Windows.MessageBox;
    using TextBox = System.Windows.Controls.TextBox;
    using ToggleButton = System.Windows.Controls.Primitives.ToggleButton;
    using System.Collections.Concurrent;

    public partial class TradeAccount : UserControl
    {
	/// <summary>
	/// Set by the first TradeAccount constructed and not replaced by later instances, so
	/// SetTradeAlertItem and SetOrderSecurityItem, which call through self, always act on that
	/// first instance and its caches even when invoked on another one.
	/// </summary>
	public static TradeAccount self = null;
	/// <summary>
	/// Broker ID to broker name, filled from GetBroker results in OnCommandMsg; the first name seen
	/// for an ID is kept and later ones are ignored. It is used to turn a comma-separated BrokerID
	/// into a readable name list and is written whole to broker_name.txt by SaveBrokerName.
	/// </summary>
	public static Dictionary<string, string> dict_broker_name = new Dictionary<string, string>();
	/// <summary>
	/// Keyed "BrokerID,InventorID". For a multiple login whose BrokerID is "A,B", OnTradeStatus
	/// registers one AccountListItem under "A,B,7" and also under "A,7" and "B,7" if missing, so
	/// the same item can appear under several keys and be visited more than once when iterating
	/// Values.
	/// </summary>
	public static Dictionary<string, AccountListItem> dict_account = new Dictionary<string, AccountListItem>();
	/// <summary>
	/// Uses the same "BrokerID,InventorID" keys as dict_account but is written only when
	/// MainWindowPostfix is "4"; OnTradeStatus reads it with the indexer in that mode, so it
	/// expects an entry for every dict_account key it looks up there.
	/// </summary>
	public static Dictionary<string, ConnectionData> dict_conn = new Dictionary<string, ConnectionData>();
	/// <summary>
	/// Maps "BrokerID,InventorID" to a List&lt;string&gt; of sub-account rows
	/// "Account,AccountName,AccountType,Status,BrokerID". A status 0 report for a multiple login
	/// replaces the rows of each single broker ID key with an empty list.
	/// </summary>
	public static Hashtable hash_trade_account = new Hashtable();
	/// <summary>
	/// Holds the same row list object as hash_trade_account, but keyed
	/// "BrokerID,InventorID,InventorName", so a change to one list's contents is visible through
	/// both tables.
	/// </summary>
	public static Hashtable hash_trade_account2 = new Hashtable();
	/// <summary>
	/// Groups reported with UserAdd other than 1, mapped to lists of
	/// "Account,AccountName,AccountType,Status,Mulitple,BrokerID,InvestorID,InvestorName" strings;
	/// entries are overwritten on each group update and not removed here.
	/// </summary>
	public static Hashtable hash_trade_group_default = new Hashtable();
	/// <summary>
	/// Same layout as hash_trade_group_default, but for groups whose UserAdd is 1.
	/// </summary>
	public static Hashtable hash_trade_group = new Hashtable();
	/// <summary>
	/// The CanChangePassword value from the first GetBroker result seen for each broker ID; later
	/// reports for an ID already present do not change it.
	/// </summary>
	public static Dictionary<string, int> dict_broker_canChangePwd = new Dictionary<string, int>();
	/// <summary>
	/// Keyed "BrokerID-InventorID" with the last status reported. While a key is present,
	/// OnTradeStatus only sends BindingTradeAccountResult messages for that account and stops
	/// before touching the lists; the key is removed on status 2, or on status 0 for non-login
	/// statuses.
	/// </summary>
	public static Dictionary<string, int> dict_binding_account_status = new Dictionary<string, int>();
	/// <summary>
	/// Account (or "ALL") to its cached alert items; items marked for deletion may remain in a list
	/// and are skipped by the Action check when scanned.
	/// </summary>
	public static Dictionary<string, List<TCTradeAccountAPILib.TradeAlertItem>> dict_tradeAlertItem = new Dictionary<string, List<TCTradeAccountAPILib.TradeAlertItem>>();
	/// <summary>
	/// Alert ID to item, so a TradeAlert message whose Msg carries an ID can find the matching item
	/// and its UserKey; filled both while loading from the server and by AddTradeAlertItem.
	/// </summary>
	public static Dictionary<string, TCTradeAccountAPILib.TradeAlertItem> dict_tradeAlertID = new Dictionary<string, TCTradeAccountAPILib.TradeAlertItem>();
	/// <summary>
	/// Alert ID to order security item, filled by AddOrderSecurity; OnCommandMsg looks here when an
	/// ID is not in dict_tradeAlertID.
	/// </summary>
	public static Dictionary<string, TCTradeAdvAPILib.OrderSecurityItem> dict_orderSecurityID = new Dictionary<string, TCTradeAdvAPILib.OrderSecurityItem>();
	/// <summary>
	/// Accounts named in the persisted TradeAlertAccount setting, each rewritten so the part before
	/// the first '-' becomes its broker group; during alert loading "ALL" is placed first.
	/// </summary>
	public static List<string> list_tradeAlertAccount = new List<string>();
	/// <summary>
	/// Account (or "ALL") to the distinct non-empty symbols that have live alerts, built while
	/// alerts are loaded.
	/// </summary>
	public static Dictionary<string, List<string>> dict_tradeAlertSymbolList = new Dictionary<string, List<string>>();
	/// <summary>
	/// Keyed "brokerGroup-Account" with display text "Account (AccountName)", refreshed for every
	/// sub-account each time OnTradeStatus reads a login's sub-accounts.
	/// </summary>
	public static Dictionary<string, string> dict_showName = new Dictionary<string, string>();
	/// <summary>
	/// False from the moment the alert caches are cleared until every account and symbol has been
	/// read and reconciled, then set true.
	/// </summary>
	public static bool tradeAlertItemReady = false;

        /// <summary>
        /// Broker ID to the group name returned by GetBrokerGroup, refreshed per sub-account in
        /// OnTradeStatus.
        /// </summary>
        public static Dictionary<string, string> dict_broker_group = new Dictionary<string, string>();
        /// <summary>
        /// Keyed "BrokerID-Account" with the sub-account status; when a login reports status 0 with
        /// no sub-accounts, every sub-account last recorded for it is set to 0 here.
        /// </summary>
        public static Dictionary<string, int> dict_subBrokerAcc_status = new Dictionary<string, int>();
        /// <summary>
        /// Keyed "BrokerID-InventorID" with the sub-account keys used in dict_subBrokerAcc_status.
        /// It is only replaced when at least one sub-account comes back, so the last known list
        /// stays available after logout to reset statuses.
        /// </summary>
        public static Dictionary<string, List<string>> dict_brokerAcc_subAcc = new Dictionary<string, List<string>>();

        /// <summary>
        /// Makes the alert loading block in OnCommandMsg run once per instance, on the first
        /// AddBroker message received in mode "4".
        /// </summary>
        private bool is_first_time_GetTradeAlertItemCount = true;
        private List<string> list_accLogined = new List<string>();

        public TradeAccount()
        {
            InitializeComponent();

            if (self == null)
                self = this;

            // When NewAppManager is "1" or "2" the surrounding group box is hidden and the grid
            // margin removed so the list fills the host.
            if (MainContent.NewAppManager == "1" || MainContent.NewAppManager == "2")
            {
                groupBox.Visibility = Visibility.Collapsed;
                grid.Margin = new Thickness(0);
            }

            btn_openAccount.Click += btn_openAccount_Click;
            btn_delete.Click += btn_delete_Click;
            btn_done.Click += btn_done_Click;

            string apiVer = Func.GetAppGlobalPermanentData("LoginWindowKey", "", false);
            // ShowOpenAccount "1" shows the open-account button and, only while border_notlogin is
            // visible, the delete button; any other value hides both.
            string showOpenAccount = Func.GetAppGlobalPermanentData("ShowOpenAccount", "0", false);
            if (showOpenAccount == "1")
            {
                btn_openAccount.Visibility = Visibility.Visible;
                if (border_notlogin.Visibility == Visibility.Visible)
                    btn_delete.Visibility = Visibility.Visible;
            }
            else
            {
                btn_openAccount.Visibility = Visibility.Collapsed;
                btn_delete.Visibility = Visibility.Collapsed;
            }

            try
            {
                // Cleared first so constructing again does not add entries twice. Each
                // comma-separated entry is split on '-' and its first part replaced by its broker
                // group: with GetBrokerGroup("B") returning "G", "B-2-3" becomes "G-2-3". Empty
                // entries, as in "A-1,,", are skipped.
                list_tradeAlertAccount.Clear();
                string tradeAlertAccount = Func.GetAppPermanentData("TradeAlertAccount", "");
                string[] tradeAlertAccounts = tradeAlertAccount.Split(',');
                foreach (string temp in tradeAlertAccounts)
                {
                    if (temp != "" && !list_tradeAlertAccount.Contains(temp))
                    {
                        string[] temp2 = temp.Split('-');

                        string pre = temp2[0];
                        // Before the API has been created the first part is kept as written, so
                        // the entry is stored with the raw broker ID rather than its group.
                        if (MainContent.TradeAccountAPI != null)
                            pre = MainContent.TradeAccountAPI.GetBrokerGroup(temp2[0]);

                        string value = pre;
                        for (int i = 1; i < temp2.Length; i++)
                            value = value + "-" + temp2[i];

                        list_tradeAlertAccount.Add(value);
                    }
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// 完成、取消
        /// </summary>
        private void btn_done_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Acts only while the done button is visible, which is what makes the call from
                // UserControl_Loaded with null arguments leave the layout alone when not in delete
                // mode.
                if (btn_done.Visibility != Visibility.Visible)
                    return;

                btn_openAccount.Visibility = Visibility.Visible;
                btn_delete.Visibility = Visibility.Visible;
                btn_done.Visibility = Visibility.Collapsed;
                
                // Walks dict_account rather than the panels, so items held only in the panels are
                // not reset, and an item stored under several keys is reset once per key.
                foreach (AccountListItem item in dict_account.Values)
                {
                    item.grid.Cursor = Cursors.Hand;
                    item.border_highlight.Visibility = Visibility.Visible;
                    item.image_delete.Visibility = Visibility.Collapsed;
                    item.image_arrow.Visibility = Visibility.Visible;
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// 刪除
        /// </summary>
        private void btn_delete_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                btn_openAccount.Visibility = Visibility.Collapsed;
                btn_delete.Visibility = Visibility.Collapsed;
                btn_done.Visibility = Visibility.Visible;

                #region "已登入列表"

                // The cast in the foreach expects every child of stackPanel1 to be an
                // AccountListItem; items here get no delete icon, so only entries in stackPanel2
                // can be offered for deletion.
                foreach (AccountListItem item in this.stackPanel1.Children)
                {
                    item.grid.Cursor = Cursors.Arrow;
                    item.border_highlight.Visibility = Visibility.Collapsed;
                    item.image_arrow.Visibility = Visibility.Collapsed;
                }

                #endregion

                #region "已登出列表"

                foreach (AccountListItem item in this.stackPanel2.Children)
                {
                    item.grid.Cursor = Cursors.Arrow;
                    item.border_highlight.Visibility = Visibility.Collapsed;

                    // Only items whose canDelete flag is true show the delete icon; canDelete is
                    // false when the item's brokerID occurs in the
                    // TradeAccountDeleteExceptBrokerID setting.
                    if (item.canDelete)
                        item.image_delete.Visibility = Visibility.Visible;

                    item.image_arrow.Visibility = Visibility.Collapsed;
                }

                #endregion
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }            
        }

        /// <summary>
        /// Creates the API and connects on a new thread so the UI thread is not held during
        /// Connect. Handlers are attached only when the API is first created, so repeated calls do
        /// not subscribe twice, while Connect runs on every call. The handlers then run on whatever
        /// thread the API raises them, which is why each marshals control work through the
        /// Dispatcher.
        /// </summary>
        public void TradeAccountAPIConnect()
        {
            Func.SystemLogger(LogStatus.TRACE, this, "[TradeAccountAPIConnect]");

            Thread thr_receive = new Thread(new ThreadStart(() =>
            {
                if (MainContent.TradeAccountAPI == null)
                {
                    MainContent.TradeAccountAPI = new TCTradeAccountAPILib.TradeAccountAPI();
                    MainContent.TradeAccountAPI.OnCommandMsg += TradeAccountAPI_OnCommandMsg;
                    MainContent.TradeAccountAPI.OnGroupAccountUpdate += TradeAccountAPI_OnGroupAccountUpdate;
                    MainContent.TradeAccountAPI.OnTradeStatus += TradeAccountAPI_OnTradeStatus;
                }
                MainContent.TradeAccountAPI.Connect();
            }));

            thr_receive.Start();
        }

        private void btn_openAccount_Click(object sender, RoutedEventArgs e)
        {
            MainContent.OpenTradeAccount();
        }

        /// <summary>
        /// Rebuilds group data from the lCount groups reported. Each group read with
        /// GetGroupAccount returning 1 is stored in hash_trade_group or hash_trade_group_default by
        /// its UserAdd value, and its name collected; the TradeAccountGroup panel is then brought
        /// in line on the UI thread by adding missing names and dropping names not reported.
        /// </summary>
        private void TradeAccountAPI_OnGroupAccountUpdate(int lCount)
        {
            try
            {
                Func.SystemLogger(LogStatus.TRACE, this, "[TradeAccountAPI_OnGroupAccountUpdate] lCount=" + lCount);

                List<string> list_groupName = new List<string>();
                List<string> list_groupName_default = new List<string>();
                List<string> list_groupName_all = new List<string>();

                for (int i = 0; i < lCount; i++)
                {
                    TCTradeAccountAPILib.GroupAccountItem item = new TCTradeAccountAPILib.GroupAccountItem();
                    // Groups whose GetGroupAccount result is not 1 are left out of
                    // list_groupName_all too, so their items are removed from the panel later in
                    // this update.
                    if (MainContent.TradeAccountAPI.GetGroupAccount(i, item) == 1)
                    {
                        int userAdd = item.UserAdd;
                        string groupName = item.GetGroupName();
                        int subAccountCount = item.GetSubAccountCount();

                        list_groupName_all.Add(groupName);

                        Func.SystemLogger(LogStatus.TRACE, this, groupName + " : UserAdd=" + userAdd + " GetSubAccountCount=" + subAccountCount);

                        List<string> list = new List<string>();
                        for (int j = 0; j < subAccountCount; j++)
                        {
                            TCTradeAccountAPILib.AccountItem item2 = new TCTradeAccountAPILib.AccountItem();
                            if (item.GetSubAccountItem(j, item2) == 1)
                            {
                                Func.SystemLogger(LogStatus.TRACE, this, groupName + " : Account=" + item2.Account + " AccountName=" + item2.AccountName + " AccountType=" + item2.AccountType + " Mulitple=" + item2.Mulitple + " Status=" + item2.Status + " BrokerID=" + item2.BrokerID);
                                // Each sub-account becomes one comma-joined string of eight fields
                                // in this order; a field containing a comma would shift the fields
                                // for anyone splitting it.
                                list.Add(item2.Account + "," + item2.AccountName + "," + item2.AccountType + "," + item2.Status + "," + item2.Mulitple + "," + item2.BrokerID + "," + item2.InvestorID + "," + item2.InvestorName);
                            }
                        }

                        // UserAdd 1 marks a user-added group; any other value, including 0, is
                        // treated as a default group.
                        if (userAdd == 1)
                        {
                            hash_trade_group[groupName] = list;
                            list_groupName.Add(groupName);
                        }
                        else
                        {
                            hash_trade_group_default[groupName] = list;
                            list_groupName_default.Add(groupName);
                        }
                    }
                }
                    
                // Both lists are sorted by name before display. Default groups are inserted at
                // index 0 one by one, so new defaults [A, B] end up as B, A ahead of the existing
                // items, while user groups are appended in sorted order.
                list_groupName.Sort();
                list_groupName_default.Sort();

                // The panel is changed on the UI thread; the lambda captures the three local
                // lists, which this callback no longer touches once BeginInvoke has been called.
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() =>
                {
                    try
                    {
                        foreach (string groupName in list_groupName_default)
                        {
                            bool isAdd = false;

                            // A name already in the panel is not added again, so repeated updates
                            // keep one item per group name.
                            foreach (TradeAccountGroupItem item in TradeAccountGroup.self.stackPanel.Children)
                                if (item.groupName == groupName)
                                {
                                    isAdd = true;
                                    break;
                                }

                            if (!isAdd)
                            {
                                var item = new TradeAccountGroupItem();
                                item.groupName = groupName;
                                item.userAdd = 0;

                                if (item.userAdd == 0)
                                    TradeAccountGroup.self.stackPanel.Children.Insert(0, item);
                                else
                                    TradeAccountGroup.self.stackPanel.Children.Add(item);

                                // When the group panel is in delete mode, a newly added item is
                                // given the same look as its neighbours; only user-added groups
                                // get the delete icon.
                                if (TradeAccountGroup.self.btn_done.Visibility == Visibility.Visible)
                                {
                                    item.grid.Cursor = Cursors.Arrow;
                                    item.image_arrow.Visibility = Visibility.Collapsed;

                                    if (item.userAdd == 1)
                                        item.image_delete.Visibility = Visibility.Visible;
                                }
                            }
                        }

                        foreach (string groupName in list_groupName)
                        {
                            bool isAdd = false;

                            foreach (TradeAccountGroupItem item in TradeAccountGroup.self.stackPanel.Children)
                                if (item.groupName == groupName)
                                {
                                    isAdd = true;
                                    break;
                                }

                            if (!isAdd)
                            {
                                var item = new TradeAccountGroupItem();
                                item.groupName = groupName;
                                item.userAdd = 1;

                                if (item.userAdd == 0)
                                    TradeAccountGroup.self.stackPanel.Children.Insert(0, item);
                                else
                                    TradeAccountGroup.self.stackPanel.Children.Add(item);

                                if (TradeAccountGroup.self.btn_done.Visibility == Visibility.Visible)
                                {
                                    item.grid.Cursor = Cursors.Arrow;
                                    item.image_arrow.Visibility = Visibility.Collapsed;

                                    if (item.userAdd == 1)
                                        item.image_delete.Visibility = Visibility.Visible;
                                }
                            }
                        }

                        // ToList takes a snapshot so items can be removed from Children while
                        // looping; any item whose name was not reported in this update is removed.
                        foreach (TradeAccountGroupItem item in TradeAccountGroup.self.stackPanel.Children.Cast<TradeAccountGroupItem>().ToList())
                        {
                            if (!list_groupName_all.Contains(item.groupName))
                                TradeAccountGroup.self.stackPanel.Children.Remove(item);
                        }
                    }
                    catch (Exception ex)
                    {
                        Func.SystemLogger(LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace);
                    }
                }));

                // Runs on the callback thread right after queuing the UI work, so the modify page
                // may refresh before the group panel has been updated.
                if (TradeAccountGroupModify.self != null)
                    TradeAccountGroupModify.self.UpdateAccountInfo();
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            btn_done_Click(null, null);
        }

        /// <summary>
        /// Writes every broker as one "ID,Name" line to broker_name.txt in the parent folder of
        /// Prop.AppUsersRootPath, replacing the file's earlier contents; the keys are copied first
        /// so the loop works on a fixed snapshot. Errors are logged and leave the cache unchanged.
        /// </summary>
        private void SaveBrokerName()
        {
            try
            {
                DirectoryInfo dir = new DirectoryInfo(Prop.AppUsersRootPath);
                string path = dir.Parent.FullName + @"\broker_name.txt";
                StreamWriter writer = new StreamWriter(path);

                foreach (string key in dict_broker_name.Keys.ToList())
                {
                    writer.WriteLine(key + "," + dict_broker_name[key]);
                }

                writer.Close();
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Handles command messages from the trade account API. AddBroker messages carry the broker
        /// count in MsgCode and trigger broker caching, name saving and, once in mode "4", alert
        /// loading; TradeAlert messages carry an alert ID in Msg and lead to a dialog for the
        /// matching item.
        /// </summary>
        private void TradeAccountAPI_OnCommandMsg(int MsgType, int MsgCode, string Msg)
        {
            try
            {
                // MsgType 2 with MsgCode -1 is dropped before logging.
                if (MsgType == 2 && MsgCode == -1)
                    return;

                Func.SystemLogger(LogStatus.TRACE, this, string.Format("[TradeAccountAPI_OnCommandMsg] MsgType={0}, MsgCode={1}, Msg={2}", MsgType, MsgCode, Msg));

                if (MsgType == (int)ECommMsgType.AddBroker)
                {
                    #region 停損警示 單

                    // Only the first AddBroker message in mode "4" loads alerts, so later broker
                    // updates do not clear and rebuild the alert caches.
                    if (MainContent.MainWindowPostfix == "4" && is_first_time_GetTradeAlertItemCount)
                    {
                        is_first_time_GetTradeAlertItemCount = false;

                        #region ""

                        try
                        {
                            list_tradeAlertAccount.Clear();
                            // "ALL" is put first so account-wide alerts are fetched and kept: the
                            // reconciliation below keeps an item only if its Account is "ALL" or
                            // in this list.
                            list_tradeAlertAccount.Add("ALL");
                            string tradeAlertAccount = Func.GetAppPermanentData("TradeAlertAccount", "");
                            string[] tradeAlertAccounts = tradeAlertAccount.Split(',');
                            foreach (string temp in tradeAlertAccounts)
                            {
                                if (temp != "" && !list_tradeAlertAccount.Contains(temp))
                                {
                                    string[] temp2 = temp.Split('-');

                                    string pre = temp2[0];
                                    if (MainContent.TradeAccountAPI != null)
                                        pre = MainContent.TradeAccountAPI.GetBrokerGroup(temp2[0]);

                                    string value = pre;
                                    for (int i = 1; i < temp2.Length; i++)
                                        value = value + "-" + temp2[i];

                                    list_tradeAlertAccount.Add(value);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Func.SystemLogger(LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace);
                        }

                        // Caches are cleared and tradeAlertItemReady set false before fetching, so
                        // readers can tell a partial load from a finished one.
                        dict_tradeAlertItem.Clear();
                        dict_tradeAlertSymbolList.Clear();
                        tradeAlertItemReady = false;

                        string symbolGroup = MainContent.TradeAccountAPI.GetTradeAlertSymbolList();
                        Func.SystemLogger(LogStatus.TRACE, this, "GetTradeAlertSymbolList=" + symbolGroup);

                        // Splitting an empty symbol list yields one empty symbol, so the
                        // account-level alerts stored with symbol "" are still fetched; for "X;Y"
                        // the symbols "X" and "Y" are queried for every account.
                        List<string> symbols = symbolGroup.Split(';').ToList();

                        foreach (string account in list_tradeAlertAccount)
                        {
                            foreach (string symbol in symbols)
                            {
                                int count = MainContent.TradeAccountAPI.GetTradeAlertItemCount(account, symbol);
                                Func.SystemLogger(LogStatus.TRACE, this, "[GetTradeAlertItemCount] count=" + count + " broker_acc=" + account + " symbol=" + symbol);

                                for (int i = 0; i < count; i++)
                                {
                                    TCTradeAccountAPILib.TradeAlertItem item = new TCTradeAccountAPILib.TradeAlertItem();
                                    MainContent.TradeAccountAPI.GetTradeAlert(account, symbol, i, item);
                                    Func.SystemLogger(LogStatus.TRACE, this, "[GetTradeAlert] Account=" + item.Account + " Action=" + item.Action + " AlertID=" + item.AlertID + " ConditionType=" + item.ConditionType + " Exchange=" + item.Exchange + " Frequency=" + item.Frequency + " Interval=" + item.Interval + " Side=" + item.Side + " Status=" + item.Status + " Symbol=" + item.Symbol + " SymbolType=" + item.SymbolType + " Trades=" + item.Trades + " UserKey=" + item.UserKey);

                                    // Every fetched item is recorded by ID before the checks
                                    // below, so later TradeAlert messages can still find it even
                                    // if it is deleted next.
                                    dict_tradeAlertID[item.AlertID] = item;

                                    // Items without a UserKey, and items for accounts neither
                                    // "ALL" nor in the list, are sent a delete; items not already
                                    // marked for deletion are cached by account for the Modify
                                    // methods to reuse.
                                    if (item.UserKey == null || item.UserKey == "")
                                        DeleteTradeAlertItem(item);
                                    else if (item.Account != "ALL" && !list_tradeAlertAccount.Contains(item.Account))
                                        DeleteTradeAlertItem(item);
                                    else if (item.Action != (int)ETradeAlertAction.ALERT_DELETE)
                                    {
                                        List<TCTradeAccountAPILib.TradeAlertItem> temp = null;
                                        if (dict_tradeAlertItem.ContainsKey(item.Account))
                                            temp = dict_tradeAlertItem[item.Account];
                                        else
                                            temp = new List<TCTradeAccountAPILib.TradeAlertItem>();

                                        temp.Add(item);
                                        dict_tradeAlertItem[item.Account] = temp;

                                        // Items with a symbol also record that symbol once per
                                        // account in dict_tradeAlertSymbolList.
                                        if (item.Symbol != null && item.Symbol != "")
                                        {
                                            if (list_tradeAlertAccount.Contains(item.Account))
                                            {
                                                if (!dict_tradeAlertSymbolList.ContainsKey(item.Account))
                                                {
                                                    List<string> temp_symbol = new List<string>();
                                                    dict_tradeAlertSymbolList[item.Account] = temp_symbol;
                                                }
                                                if (!dict_tradeAlertSymbolList[item.Account].Contains(item.Symbol))
                                                    dict_tradeAlertSymbolList[item.Account].Add(item.Symbol);
                                            }
                                            else
                                            {
                                                if (!dict_tradeAlertSymbolList.ContainsKey("ALL"))
                                                {
                                                    List<string> temp_symbol = new List<string>();
                                                    dict_tradeAlertSymbolList["ALL"] = temp_symbol;
                                                }
                                                if (!dict_tradeAlertSymbolList["ALL"].Contains(item.Symbol))
                                                    dict_tradeAlertSymbolList["ALL"].Add(item.Symbol);
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        tradeAlertItemReady = true;

                        // Once loading is done, the four account-wide alerts for "ALL" are brought
                        // in line with the current settings, creating, updating or deleting items
                        // as ModifyTradeAlertItem decides.
                        SetTradeAlertItem("ALL");

                        // If Setting.waiting_get_orderSecurity is set, Setting.GetOrderSecurity is
                        // called now that the alert caches are ready.
                        if (Setting.waiting_get_orderSecurity)
                        {
                            Setting.GetOrderSecurity();
                        }
                        #endregion
                    }
                    #endregion "" Group

                    //  MsgCode is count
                    for (int i = MsgCode, iCount = 0; iCount < i; iCount++)
                    {
                        // For each index below the count, a broker is read with GetBroker; only
                        // results above 0 are used, and an ID's first name and password flag are
                        // kept.
                        TCTradeAccountAPILib.BrokerItem broker = new TCTradeAccountAPILib.BrokerItem();

                        if (MainContent.TradeAccountAPI.GetBroker(iCount, broker) > 0)
                        {
                            if (!dict_broker_name.ContainsKey(broker.BrokerID))
                            {
                                Func.SystemLogger(LogStatus.TRACE, this,
                                    $"[TradeAccountAPI_OnCommandMsg] BrokerID = {broker.BrokerID}\tBrokerName = {broker.BrokerName}");
                                dict_broker_name[broker.BrokerID] = broker.BrokerName;
                            }

                            if (!dict_broker_canChangePwd.ContainsKey(broker.BrokerID))
                            {
                                dict_broker_canChangePwd[broker.BrokerID] = broker.CanChangePassword;
                            }
                        }
                    }

                    // The whole broker name cache is written after every AddBroker message, not
                    // only when a new broker was added.
                    SaveBrokerName();

                    // Broker display names are rebuilt on the UI thread from the updated cache.
                    // Each comma-separated broker ID maps to its name or, if unknown, stays as the
                    // ID: with 9999 named "X" and 8888 unknown, "9999,8888" becomes "X,8888".
                    this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new ThreadStart(() =>
                    {
                        try
                        {
                            if (MainContent.MainWindowPostfix != "4")
                            {
                                foreach (ConnectionData connData in dict_conn.Values)
                                {
                                    string brokerName = "";
                                    string[] brokerIDs = connData.BrokerID.Split(',');

                                    for (int i = 0; i < brokerIDs.Length; i++)
                                    {
                                        if (dict_broker_name.ContainsKey(brokerIDs[i]))
                                        {
                                            if (brokerName.Length > 0)
                                                brokerName += ",";

                                            brokerName += dict_broker_name[brokerIDs[i]];
                                        }
                                        else
                                        {
                                            if (brokerName.Length > 0)
                                                brokerName += ",";

                                            brokerName += brokerIDs[i];
                                        }
                                    }

                                    connData.BrokerName = brokerName;
                                }
                            }
                            else
                            {
                                // Besides brokerName, the visible second text line of each account
                                // item is set here.
                                foreach (AccountListItem item in dict_account.Values)
                                {
                                    string brokerName = "";
                                    string[] brokerIDs = item.brokerID.Split(',');

                                    for (int i = 0; i < brokerIDs.Length; i++)
                                    {
                                        if (dict_broker_name.ContainsKey(brokerIDs[i]))
                                        {
                                            if (brokerName.Length > 0)
                                                brokerName += ",";

                                            brokerName += dict_broker_name[brokerIDs[i]];
                                        }
                                        else
                                        {
                                            if (brokerName.Length > 0)
                                                brokerName += ",";

                                            brokerName += brokerIDs[i];
                                        }
                                    }

                                    item.brokerName = brokerName;
                                    item.text2.Text = brokerName;
                                }
                            }
                            
                        }
                        catch (Exception ex)
                        {
                            Func.SystemLogger(LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace);
                        }
                    }));
                }
                else if (MsgType == (int)ECommMsgType.TradeAlert)
                {
                    // Msg holds the alert ID. MsgCode -2 sets the item's Status to 1 and sends it
                    // as an update, checking trade alerts first and order security items second.
                    string alertID = Msg;

                    if (MsgCode == -2)
                    {
                        if (dict_tradeAlertID.ContainsKey(alertID))
                        {
                            dict_tradeAlertID[alertID].Status = 1;
                            UpdateTradeAlertItem(dict_tradeAlertID[alertID]);
                        }
                        else if (dict_orderSecurityID.ContainsKey(alertID))
                        {
                            dict_orderSecurityID[alertID].Status = 1;
                            UpdateOrderSecurity(dict_orderSecurityID[alertID]);
                        }
                    }

                    // A dialog is shown for the ID on the UI thread whatever the MsgCode. The
                    // dialog type follows the item's UserKey, and the [ACCOUNT] and [VALUE]
                    // placeholders in its text3 are filled, with "ALL" replaced by the APPM.k99001
                    // resource text.
                    this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new ThreadStart(() =>
                    {
                        if (dict_tradeAlertID.ContainsKey(alertID))
                        {
                            switch (dict_tradeAlertID[alertID].UserKey)
                            {
                                case "TradeAlert_Interval":
                                    DialogWindow dialog1 = new DialogWindow((int)PopUpDialogType.Trade_Alert_Interval, true);
                                    try
                                    {
                                        // If setting Owner throws, the dialog is instead centred
                                        // on screen, shown in the taskbar and titled from the
                                        // login window title resource plus the culture postfix.
                                        dialog1.Owner = Application.Current.MainWindow;
                                        if (MainContent.MainWindowPostfix == "4")
                                        {
                                            dialog1.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                                        }
                                    }
                                    catch (System.Exception)
                                    {
                                        dialog1.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                                        dialog1.ShowInTaskbar = true;
                                        dialog1.Title = Func.GetResource("App.LoginWindowTitle", Func.GetResource("App.Name").ToString()).ToString() + Func.GetAppGlobalPermanentData("Postfix." + Prop.AppCulture, "", false).ToString();
                                    }
                                    string temp = dict_tradeAlertID[alertID].Account;
                                    temp = temp.Replace("ALL", Func.GetResource("APPM.k99001").ToString());
                                    dialog1.text3.Text = dialog1.text3.Text.Replace("[ACCOUNT]", temp).Replace("[VALUE]",
                                                             dict_tradeAlertID[alertID].Interval.ToString());
                                    // ShowDialog blocks this dispatcher callback until the dialog
                                    // closes; Activate runs only after that.
                                    dialog1.ShowDialog();
                                    dialog1.Activate();
                                    break;
                                case "TradeAlert_Frequency":

                                    DialogWindow dialog2 = new DialogWindow((int) PopUpDialogType.Trade_Alert_Frequency, true);
                                    try
                                    {
                                        dialog2.Owner = Application.Current.MainWindow;
                                        if (MainContent.MainWindowPostfix == "4")
                                        {
                                            dialog2.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                                        }
                                    }
                                    catch (System.Exception)
                                    {
                                        dialog2.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                                        dialog2.ShowInTaskbar = true;
                                        dialog2.Title = Func.GetResource("App.LoginWindowTitle", Func.GetResource("App.Name").ToString()).ToString() + Func.GetAppGlobalPermanentData("Postfix." + Prop.AppCulture, "", false).ToString();
                                    }
                                    // Frequency is stored as "count/ms"; only the part before '/'
                                    // is shown, so the default "5/1000" displays as "5".
                                    string temp2 = dict_tradeAlertID[alertID].Frequency;
                                    string[] temp3 = temp2.Split('/');
                                    temp2 = temp3[0];
                                    string temp4 = dict_tradeAlertID[alertID].Account;
                                    temp4 = temp4.Replace("ALL", Func.GetResource("APPM.k99001").ToString());
                                    dialog2.text3.Text = dialog2.text3.Text.Replace("[ACCOUNT]", temp4).Replace("[VALUE]", temp2);
                                    dialog2.ShowDialog();
                                    dialog2.Activate();
                                    break;
                                case "TradeAlert_TradesAlert":

                                    DialogWindow dialog3 = new DialogWindow((int)PopUpDialogType.Trade_Alert_ByGross , true);
                                    try
                                    {
                                        dialog3.Owner = Application.Current.MainWindow;
                                        if (MainContent.MainWindowPostfix == "4")
                                        {
                                            dialog3.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                                        }
                                    }
                                    catch (System.Exception)
                                    {
                                        dialog3.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                                        dialog3.ShowInTaskbar = true;
                                        dialog3.Title = Func.GetResource("App.LoginWindowTitle", Func.GetResource("App.Name").ToString()).ToString() + Func.GetAppGlobalPermanentData("Postfix." + Prop.AppCulture, "", false).ToString();
                                    }
                                    string temp5 = dict_tradeAlertID[alertID].Account;
                                    temp5 = temp5.Replace("ALL", Func.GetResource("APPM.k99001").ToString());
                                    // TradesAlert and TradesBlock both show the item's Trades
                                    // value; only the dialog type differs.
                                    dialog3.text3.Text = dialog3.text3.Text.Replace("[ACCOUNT]", temp5).Replace("[VALUE]", dict_tradeAlertID[alertID].Trades.ToString());
                                    dialog3.ShowDialog();
                                    dialog3.Activate();
                                    break;
                                case "TradeAlert_TradesBlock":

                                    DialogWindow dialog4 = new DialogWindow((int)PopUpDialogType.Trade_Alert_TradeBlock, true);
                                    try
                                    {
                                        dialog4.Owner = Application.Current.MainWindow;
                                        if (MainContent.MainWindowPostfix == "4")
                                        {
                                            dialog4.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                                        }
                                    }
                                    catch (System.Exception)
                                    {
                                        dialog4.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                                        dialog4.ShowInTaskbar = true;
                                        dialog4.Title = Func.GetResource("App.LoginWindowTitle", Func.GetResource("App.Name").ToString()).ToString() + Func.GetAppGlobalPermanentData("Postfix." + Prop.AppCulture, "", false).ToString();
                                    }
                                    string temp6 = dict_tradeAlertID[alertID].Account;
                                    temp6 = temp6.Replace("ALL", Func.GetResource("APPM.k99001").ToString());
                                    dialog4.text3.Text = dialog4.text3.Text.Replace("[ACCOUNT]", temp6).Replace("[VALUE]", dict_tradeAlertID[alertID].Trades.ToString());
                                    dialog4.ShowDialog();
                                    dialog4.Activate();
                                    break;
                            }
                            return;
                        }
                        else if (dict_orderSecurityID.ContainsKey(alertID))
                        {
                            switch (dict_orderSecurityID[alertID].UserKey)
                            {
                                case "TradeAlert_OpenLimit":
                                    DialogWindow dialog4 = new DialogWindow((int)PopUpDialogType.Order_Open_Limit, true);
                                    try
                                    {
                                        dialog4.Owner = Application.Current.MainWindow;
                                        if (MainContent.MainWindowPostfix == "4")
                                        {
                                            dialog4.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                                        }
                                    }
                                    catch (System.Exception)
                                    {
                                        dialog4.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                                        dialog4.ShowInTaskbar = true;
                                        dialog4.Title = Func.GetResource("App.LoginWindowTitle", Func.GetResource("App.Name").ToString()).ToString() + Func.GetAppGlobalPermanentData("Postfix." + Prop.AppCulture, "", false).ToString();
                                    }
                                    string temp7 = dict_orderSecurityID[alertID].Account;
                                    temp7 = temp7.Replace("ALL", Func.GetResource("APPM.k99001").ToString());
                                    dialog4.text3.Text = dialog4.text3.Text.Replace("[ACCOUNT]", temp7).Replace("[VALUE]", dict_orderSecurityID[alertID].OpenLimit.ToString());
                                    dialog4.ShowDialog();
                                    dialog4.Activate();
                                    break;
                                // An OcDelayTime item raises no dialog.
                                case "TradeAlert_OcDelayTime":

                                    break;
                            }
                            return;
                        }
                    }));
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Processes a login status change for one broker/investor pair. BrokerID may list several
        /// brokers separated by commas for a multiple login. Binding checks run first and may end
        /// processing; status -1 removes the account from the lists; any other status creates or
        /// refreshes the account item, its connection row and sub-account caches, and updates pages
        /// showing it.
        /// </summary>
        private void TradeAccountAPI_OnTradeStatus(string BrokerID, string InventorID, string InventorName, int Status)
        {
            // A report with empty IDs and name and a status below -1 is dropped without logging.
            if (BrokerID == "" && InventorID == "" && InventorName == "" && Status < -1)
                return;

            Func.SystemLogger(LogStatus.TRACE, this, "[TradeAccountAPI_OnTradeStatus] BrokerID=" + BrokerID + " InventorID=" + InventorID + " InventorName=" + InventorName + " Status=" + Status);

            // On status 2 for an account in the auto settlement check list, the CTP_SETTLEMENT
            // topic is published with "BrokerID-InventorID,OK", on the callback thread before any
            // UI work.
            if (Status == 2 && MainContent.list_autoCheckSettlement_account.Contains(BrokerID + "-" + InventorID))
            {
                Func.SystemLogger(LogStatus.TRACE, this, "send topic CTP_SETTLEMENT lParam=0 strParam=" + BrokerID + "-" + InventorID + ",OK");
                MainContent.memberAPI.TopicPublish("CTP_SETTLEMENT", 0, BrokerID + "-" + InventorID + ",OK", "");
            }

            this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new ThreadStart(() =>
            {
                try
                {
                    string[] brokeridArr = BrokerID.Split(',');
                    if (brokeridArr.Length > 1)  //MultipleLogin
                    {
                        // Status 2 clears the binding entry for each listed broker that has one,
                        // sending one BindingTradeAccountResult per match.
                        if (Status == 2)
                        {
                            foreach (string brokerid in brokeridArr)
                            {
                                if (dict_binding_account_status.ContainsKey(brokerid + "-" + InventorID))
                                {
                                    dict_binding_account_status.Remove(brokerid + "-" + InventorID);
                                    Func.SendMessage(this, MessageType.BindingTradeAccountResult, Status, "BindingTradeAccountResult");
                                }
                            }
                        }
                        else
                        {
                            // For other statuses a BindingTradeAccountResult is sent only when the
                            // stored status changes, and status 0 drops the entry; if any listed
                            // broker had an entry, processing stops so binding accounts leave the
                            // lists alone.
                            bool isReturn = false;
                            foreach (string brokerid in brokeridArr)
                            {
                                if (dict_binding_account_status.ContainsKey(brokerid + "-" + InventorID))
                                {
                                    isReturn = true;
                                    if (dict_binding_account_status[brokerid + "-" + InventorID] != Status)
                                    {
                                        dict_binding_account_status[brokerid + "-" + InventorID] = Status;
                                        Func.SendMessage(this, MessageType.BindingTradeAccountResult, Status, "BindingTradeAccountResult");
                                    }
                                    if (Status == 0)
                                        dict_binding_account_status.Remove(brokerid + "-" + InventorID);
                                }
                            }

                            if (isReturn)
                                return;
                            // Status 0 empties the sub-account rows under each single broker key:
                            // for "A,B" and investor "7", "A,7" and "B,7" get new empty lists,
                            // while "A,B,7" is rebuilt further down.
                            if (Status == 0)
                            {
                                foreach (string id in brokeridArr)
                                {
                                    foreach (object key in hash_trade_account.Keys.Cast<object>().ToList())
                                    {
                                        if (((string)key) == id + "," + InventorID)
                                        {
                                            var list = new List<string>();
                                            hash_trade_account[key] = list;
                                        }
                                    }

                                    foreach (object key in hash_trade_account2.Keys.Cast<object>().ToList())
                                    {
                                        if (((string)key) == id + "," + InventorID + "," + InventorName)
                                        {
                                            var list = new List<string>();
                                            hash_trade_account2[key] = list;
                                        }
                                    }
                                }
                            }
                        }

                    }
                    else if (Status == 2)
                    {
                        // A single-broker status 2 clears its binding entry and reports it; unlike
                        // the other statuses, processing then goes on to the list updates.
                        if (dict_binding_account_status.ContainsKey(BrokerID + "-" + InventorID))
                        {
                            dict_binding_account_status.Remove(BrokerID + "-" + InventorID);
                            Func.SendMessage(this, MessageType.BindingTradeAccountResult, Status, "BindingTradeAccountResult");
                        }
                    }
                    else
                    {
                        bool isReturn = false;
                        if (dict_binding_account_status.ContainsKey(BrokerID + "-" + InventorID))
                        {
                            isReturn = true;
                            if (dict_binding_account_status[BrokerID + "-" + InventorID] != Status)
                            {
                                dict_binding_account_status[BrokerID + "-" + InventorID] = Status;
                                Func.SendMessage(this, MessageType.BindingTradeAccountResult, Status, "BindingTradeAccountResult");
                            }
                            if (Status == 0)
                                dict_binding_account_status.Remove(BrokerID + "-" + InventorID);
                        }

                        if (isReturn)
                            return;
                    }

                    #region "Remove"

                    // Status -1 removes matching items from the visible lists only; dict_account
                    // and dict_conn keep their entries. The match uses Contains, so BrokerID "A,B"
                    // removes entries whose broker ID is "A", "B" or "A,B".
                    if (Status == -1)
                    {
                        if (MainContent.MainWindowPostfix == "4")
                        {
                            foreach (ConnectionData connData in ConnectionWindow.connDatas.Cast<ConnectionData>().ToList())
                                if (BrokerID.Contains(connData.BrokerID) && InventorID == connData.InventorID)
                                    ConnectionWindow.connDatas.Remove(connData);

                            foreach (ConnectionData connData in ConnectionWindow.connDatas_login.Cast<ConnectionData>().ToList())
                                if (BrokerID.Contains(connData.BrokerID) && InventorID == connData.InventorID)
                                    ConnectionWindow.connDatas_login.Remove(connData);
                        }
                        else
                        {
                            foreach (AccountListItem item in this.stackPanel1.Children.Cast<AccountListItem>().ToList())
                                if (BrokerID.Contains(item.brokerID) && InventorID == item.account)
                                    this.stackPanel1.Children.Remove(item);

                            foreach (AccountListItem item in this.stackPanel2.Children.Cast<AccountListItem>().ToList())
                                if (BrokerID.Contains(item.brokerID) && InventorID == item.account)
                                    this.stackPanel2.Children.Remove(item);
                        }

                        return;
                    }

                    #endregion

                    AccountListItem newAccItem = null;
                    ConnectionData newConnData = null;

                    // A combined key already known means the item exists and only needs
                    // refreshing.
                    if (dict_account.ContainsKey(BrokerID + "," + InventorID))
                    {
                        newAccItem = dict_account[BrokerID + "," + InventorID];
                        newAccItem.brokerID = BrokerID;

                        if (MainContent.MainWindowPostfix == "4")
                        {
                            // In mode "4" the same key is read from dict_conn with the indexer,
                            // which throws if it is missing; the outer catch then logs it and the
                            // rest of the update is skipped.
                            newConnData = dict_conn[BrokerID + "," + InventorID];
                            newConnData.BrokerID = BrokerID;
                        }

                        // A broker ID that occurs anywhere in the TradeAccountDeleteExceptBrokerID
                        // setting makes the account non-deletable; this is a substring check, not
                        // a list lookup.
                        string exceptDelete = Func.GetAppGlobalPermanentData("TradeAccountDeleteExceptBrokerID", "", false);
                        if (exceptDelete.Contains(newAccItem.brokerID))
                        {
                            newAccItem.canDelete = false;

                            if (MainContent.MainWindowPostfix == "4")
                                newConnData.CanDelete = false;
                        }
                        else
                        {
                            newAccItem.canDelete = true;

                            if (MainContent.MainWindowPostfix == "4")
                                newConnData.CanDelete = true;
                        }

                        // The display name is rebuilt from the split IDs as in the AddBroker
                        // handler, so unknown brokers appear by ID.
                        string brokerName = "";
                        for (int i = 0; i < brokeridArr.Length; i++)
                        {
                            if (dict_broker_name.ContainsKey(brokeridArr[i]))
                            {
                                if (brokerName.Length > 0)
                                    brokerName += ",";

                                brokerName += dict_broker_name[brokeridArr[i]];
                            }
                            else
                            {
                                if (brokerName.Length > 0)
                                    brokerName += ",";

                                brokerName += brokeridArr[i];
                            }
                        }
                        newAccItem.brokerName = brokerName;

                        if (MainContent.MainWindowPostfix == "4")
                            newConnData.BrokerName = brokerName;

                        // In mode "4" the connection row is added to connDatas_login for status 1
                        // or 2 and to connDatas otherwise, but only if it is in neither list, so
                        // an existing row is not moved between lists here.
                        if (MainContent.MainWindowPostfix == "4")
                        {
                            newConnData.Status = Status;
                            newConnData.AutoLogin = MainContent.TradeAccountAPI.GetAutoLogin(newConnData.SelectBrokerID, newConnData.InventorID);
                            
                            if (!ConnectionWindow.connDatas_login.Contains(newConnData) && !ConnectionWindow.connDatas.Contains(newConnData))
                            {
                                if (Status == 1 || Status == 2)
                                {
                                        if (! ConnectionWindow.connDatas_login.Contains(newConnData))
                                        ConnectionWindow.connDatas_login.Add(newConnData);
                                }
                                else
                                {
                                        if (! ConnectionWindow.connDatas.Contains(newConnData))
                                        ConnectionWindow.connDatas.Add(newConnData);
                                }
                            }
                        }
                        else
                        {
                            // Status 2 moves the item to stackPanel1 and 0 or 1 to stackPanel2,
                            // each through AddToAccountList so sort order is kept; other statuses
                            // only change the stored status.
                            newAccItem.status = Status;

                            if (Status == 2)
                            {
                                if (this.stackPanel2.Children.Contains(newAccItem))
                                    this.stackPanel2.Children.Remove(newAccItem);

                                if (!this.stackPanel1.Children.Contains(newAccItem))
                                    AddToAccountList(newAccItem);
                            }
                            else if (Status == 0 || Status == 1)
                            {
                                if (this.stackPanel1.Children.Contains(newAccItem))
                                    this.stackPanel1.Children.Remove(newAccItem);

                                if (!this.stackPanel2.Children.Contains(newAccItem))
                                    AddToAccountList(newAccItem);
                            }
                        }

                        List<string> temp = new List<string>();
                        TCTradeAccountAPILib.AccountItem item = new TCTradeAccountAPILib.AccountItem();
                        // Index -1 with a null item asks for the sub-account count; each index is
                        // then read into the same AccountItem, so BrokerType and AccountType end
                        // up from the last sub-account.
                        int iCount = MainContent.TradeAccountAPI.GetAccount(BrokerID, InventorID, -1, null);
                        List<string> list_subAccount = new List<string>();

                        for (int j = 0; j < iCount; j++)
                        {
                            MainContent.TradeAccountAPI.GetAccount(BrokerID, InventorID, j, item);

                            newAccItem.BrokerType = item.BrokerType;

                            temp.Add(string.Format("{0},{1},{2},{3},{4}", item.Account, item.AccountName, item.AccountType, item.Status, item.BrokerID));

                            if (MainContent.MainWindowPostfix == "4")
                            {
                                newConnData.BrokerType = item.BrokerType;
                                newConnData.AccountType = item.AccountType;
                            }

                            list_subAccount.Add(item.BrokerID + "-" + item.Account);
                            // For sub-account "123" named "Main" under broker 9999 in group "G",
                            // this stores status under "9999-123", group "G" for 9999, and "123
                            // (Main)" under "G-123".
                            dict_subBrokerAcc_status[item.BrokerID + "-" + item.Account] = item.Status;

                            string broker_group = MainContent.TradeAccountAPI.GetBrokerGroup(item.BrokerID);
                            dict_broker_group[item.BrokerID] = broker_group;
                            dict_showName[broker_group + "-" + item.Account] = item.Account + " (" + item.AccountName + ")";
                        }

                        // Both tables get the same list object, replacing any previous rows for
                        // this login.
                        hash_trade_account[BrokerID + "," + InventorID] = temp;
                        hash_trade_account2[BrokerID + "," + InventorID + "," + InventorName] = temp;

                        // The sub-account list is only replaced when non-empty; a status 0 with
                        // none returned resets each last known sub-account status to 0, using the
                        // single broker keys for a multiple login.
                        if (list_subAccount.Count > 0)
                            dict_brokerAcc_subAcc[BrokerID + "-" + InventorID] = list_subAccount;
                        else if (Status == 0)
                        {
                            if (brokeridArr.Length > 1)
                            {
                                foreach (string id in brokeridArr)
                                {
                                    if (dict_brokerAcc_subAcc.ContainsKey(id + "-" + InventorID))
                                    {
                                        List<string> temp2 = dict_brokerAcc_subAcc[id + "-" + InventorID];

                                        foreach (string acc in temp2)
                                        {
                                            dict_subBrokerAcc_status[acc] = 0;
                                        }
                                    }
                                }
                            }
                            else if (dict_brokerAcc_subAcc.ContainsKey(BrokerID + "-" + InventorID))
                            {
                                List<string> temp2 = dict_brokerAcc_subAcc[BrokerID + "-" + InventorID];

                                foreach (string acc in temp2)
                                {
                                    dict_subBrokerAcc_status[acc] = 0;
                                }
                            }
                        }

                        // If the account info page shows this item, it is pushed the new status
                        // and names; BrokerType comes from the last sub-account read, or a fresh
                        // AccountItem when there were none.
                        if (AccountInfoPage.self != null && AccountInfoPage.self.accountListItem != null && AccountInfoPage.self.accountListItem == newAccItem)
                        {
                            AccountInfoPage.self.status = Status;
                            AccountInfoPage.self.brokerID = BrokerID;
                            AccountInfoPage.self.brokerName = brokerName;
                            AccountInfoPage.self.BrokerType = item.BrokerType;
                            AccountInfoPage.self.UpdateAccountInfo(false);
                        }

                        // The group modify page is refreshed after every status change so its
                        // account details follow.
                        if (TradeAccountGroupModify.self != null)
                            TradeAccountGroupModify.self.UpdateAccountInfo();

                        
                    }
                    else
                    {
                        // For an unknown multiple-login key, an item already stored under any
                        // single broker ID is reused for the combined key and for the single IDs
                        // still missing, so "A,B" can pick up the item first stored under "A,7".
                        if (brokeridArr.Length > 1)
                        {
                            for (int i = 0; i < brokeridArr.Length; i++)
                            {
                                if (dict_account.ContainsKey(brokeridArr[i] + "," + InventorID))
                                {
                                    newAccItem = dict_account[brokeridArr[i] + "," + InventorID];
                                    dict_account[BrokerID + "," + InventorID] = newAccItem;

                                    if (MainContent.MainWindowPostfix == "4")
                                    {
                                        newConnData = dict_conn[brokeridArr[i] + "," + InventorID];
                                        dict_conn[BrokerID + "," + InventorID] = newConnData;
                                    }

                                    for (int j = 0; j < brokeridArr.Length; j++)
                                    {
                                        if (!dict_account.ContainsKey(brokeridArr[j] + "," + InventorID))
                                        {
                                            dict_account[brokeridArr[j] + "," + InventorID] = newAccItem;

                                            if (MainContent.MainWindowPostfix == "4")
                                            {
                                                dict_conn[brokeridArr[j] + "," + InventorID] = newConnData;
                                            }
                                        }
                                    }
                                    break;
                                }
                            }
                        }

                        string brokerName = "";
                        for (int i = 0; i < brokeridArr.Length; i++)
                        {
                            if (dict_broker_name.ContainsKey(brokeridArr[i]))
                            {
                                if (brokerName.Length > 0)
                                    brokerName += ",";

                                brokerName += dict_broker_name[brokeridArr[i]];
                            }
                            else
                            {
                                if (brokerName.Length > 0)
                                    brokerName += ",";

                                brokerName += brokeridArr[i];
                            }
                        }

                        // No existing item was found, so a new one is built from the reported IDs,
                        // name and joined broker name.
                        if (newAccItem == null)
                        {
                            newAccItem = new AccountListItem();
                            newAccItem.brokerID = BrokerID;
                            newAccItem.brokerName = brokerName;
                            newAccItem.account = InventorID;
                            newAccItem.accountName = InventorName;

                            if (MainContent.MainWindowPostfix == "4")
                            {
                                newConnData = new ConnectionData(BrokerID, InventorID, InventorName, Status);
                                // AutoLogin and AccountStatus are read with SelectBrokerID and
                                // InventorID from the newly built connection data.
                                newConnData.AutoLogin = MainContent.TradeAccountAPI.GetAutoLogin(newConnData.SelectBrokerID, newConnData.InventorID);
                                newConnData.BrokerName = brokerName;
                                newConnData.AccountStatus = MainContent.TradeAccountAPI.GetAccountStatus(newConnData.SelectBrokerID, newConnData.InventorID);
                            }

                            string exceptDelete = Func.GetAppGlobalPermanentData("TradeAccountDeleteExceptBrokerID", "", false);
                            if (exceptDelete.Contains(newAccItem.brokerID))
                            {
                                newAccItem.canDelete = false;
                                if (MainContent.MainWindowPostfix == "4")
                                    newConnData.CanDelete = false;
                            }
                            else
                            {
                                newAccItem.canDelete = true;
                                if (MainContent.MainWindowPostfix == "4")
                                    newConnData.CanDelete = true;
                            }

                            if (MainContent.MainWindowPostfix == "4")
                            {
                                newConnData.Status = Status;
                                newConnData.AutoLogin = MainContent.TradeAccountAPI.GetAutoLogin(newConnData.SelectBrokerID, newConnData.InventorID);
                                
                                if (!ConnectionWindow.connDatas_login.Contains(newConnData) && !ConnectionWindow.connDatas.Contains(newConnData))
                                {
                                    if (Status == 1 || Status == 2)
                                    {
                                        if (! ConnectionWindow.connDatas_login.Contains(newConnData))
                                            ConnectionWindow.connDatas_login.Add(newConnData);
                                    }
                                    else
                                    {
                                        if (! ConnectionWindow.connDatas.Contains(newConnData))
                                            ConnectionWindow.connDatas.Add(newConnData);
                                    }
                                }
                            }
                            else
                            {
                                // A new item is shown only for status 0, 1 or 2; other statuses
                                // leave it stored but not in a panel.
                                if (Status == 2)
                                {
                                    newAccItem.status = Status;
                                    AddToAccountList(newAccItem);
                                }
                                else if (Status == 0 || Status == 1)
                                {
                                    newAccItem.status = Status;
                                    AddToAccountList(newAccItem);
                                }
                            }

                            TCTradeAccountAPILib.AccountItem item = new TCTradeAccountAPILib.AccountItem();
                            List<string> temp = new List<string>();
                            int iCount = MainContent.TradeAccountAPI.GetAccount(BrokerID, InventorID, -1, null);
                            List<string> list_subAccount = new List<string>();

                            for (int i = 0; i < iCount; i++)
                            {
                                MainContent.TradeAccountAPI.GetAccount(BrokerID, InventorID, i, item);

                                newAccItem.BrokerType = item.BrokerType;

                                // Same five-field row as in the refresh branch; the extra argument
                                // has no placeholder in the format and does not appear in the row.
                                temp.Add(string.Format("{0},{1},{2},{3},{4}", item.Account, item.AccountName, item.AccountType, item.Status, item.BrokerID, item.BrokerID));

                                if (MainContent.MainWindowPostfix == "4")
                                {
                                    newConnData.BrokerType = item.BrokerType;
                                    newConnData.AccountType = item.AccountType;
                                }

                                list_subAccount.Add(item.BrokerID + "-" + item.Account);
                                dict_subBrokerAcc_status[item.BrokerID + "-" + item.Account] = item.Status;

                                string broker_group = MainContent.TradeAccountAPI.GetBrokerGroup(item.BrokerID);
                                dict_broker_group[item.BrokerID] = broker_group;
                                dict_showName[broker_group + "-" + item.Account] = item.Account + " (" + item.AccountName + ")";
                            }

                            hash_trade_account[BrokerID + "," + InventorID] = temp;
                            hash_trade_account2[BrokerID + "," + InventorID + "," + InventorName] = temp;

                            if (list_subAccount.Count > 0)
                                dict_brokerAcc_subAcc[BrokerID + "-" + InventorID] = list_subAccount;
                            else if (Status == 0)
                            {
                                if (brokeridArr.Length > 1)
                                {
                                    foreach (string id in brokeridArr)
                                    {
                                        if (dict_brokerAcc_subAcc.ContainsKey(id + "-" + InventorID))
                                        {
                                            List<string> temp2 = dict_brokerAcc_subAcc[id + "-" + InventorID];

                                            foreach (string acc in temp2)
                                            {
                                                dict_subBrokerAcc_status[acc] = 0;
                                            }
                                        }
                                    }
                                }
                                else if (dict_brokerAcc_subAcc.ContainsKey(BrokerID + "-" + InventorID))
                                {
                                    List<string> temp2 = dict_brokerAcc_subAcc[BrokerID + "-" + InventorID];

                                    foreach (string acc in temp2)
                                    {
                                        dict_subBrokerAcc_status[acc] = 0;
                                    }
                                }
                            }

                            // The new item is registered only after its sub-accounts are read,
                            // under the full BrokerID key; missing single broker keys are added
                            // after this block.
                            dict_account[BrokerID + "," + InventorID] = newAccItem;

                            if (MainContent.MainWindowPostfix == "4")
                                dict_conn[BrokerID + "," + InventorID] = newConnData;
                        }
                        else
                        {
                            newAccItem.brokerID = BrokerID;
                            newAccItem.brokerName = brokerName;

                            if (MainContent.MainWindowPostfix == "4")
                            {
                                newConnData.BrokerID = BrokerID;
                                newConnData.BrokerName = brokerName;
                            }

                            string exceptDelete = Func.GetAppGlobalPermanentData("TradeAccountDeleteExceptBrokerID", "", false);
                            if (exceptDelete.Contains(newAccItem.brokerID))
                            {
                                newAccItem.canDelete = false;
                                if (MainContent.MainWindowPostfix == "4")
                                    newConnData.CanDelete = false;
                            }
                            else
                            {
                                newAccItem.canDelete = true;
                                if (MainContent.MainWindowPostfix == "4")
                                    newConnData.CanDelete = true;
                            }

                            if (MainContent.MainWindowPostfix == "4")
                            {
                                newConnData.Status = Status;
                                newConnData.AutoLogin = MainContent.TradeAccountAPI.GetAutoLogin(newConnData.SelectBrokerID, newConnData.InventorID);
                                if (!ConnectionWindow.connDatas_login.Contains(newConnData) && !ConnectionWindow.connDatas.Contains(newConnData))
                                {
                                    if (Status == 1 || Status == 2)
                                    {
                                        if (! ConnectionWindow.connDatas_login.Contains(newConnData))
                                            ConnectionWindow.connDatas_login.Add(newConnData);
                                    }
                                    else
                                    {
                                        if (! ConnectionWindow.connDatas.Contains(newConnData))
                                            ConnectionWindow.connDatas.Add(newConnData);
                                    }
                                }
                            }
                            else
                            {
                                // Here an item is moved only if it sits in the other panel; an
                                // item in neither panel is not added.
                                if (Status == 2)
                                {
                                    newAccItem.status = Status;

                                    if (this.stackPanel2.Children.Contains(newAccItem))
                                    {
                                        this.stackPanel2.Children.Remove(newAccItem);
                                        AddToAccountList(newAccItem);
                                    }
                                }
                                else if (Status == 0 || Status == 1)
                                {
                                    newAccItem.status = Status;

                                    if (this.stackPanel1.Children.Contains(newAccItem))
                                    {
                                        this.stackPanel1.Children.Remove(newAccItem);
                                        AddToAccountList(newAccItem);
                                    }
                                }
                            }
                            TCTradeAccountAPILib.AccountItem item = new TCTradeAccountAPILib.AccountItem();
                            List<string> temp = new List<string>();
                            int iCount = MainContent.TradeAccountAPI.GetAccount(BrokerID, InventorID, -1, null);
                            List<string> list_subAccount = new List<string>();

                            for (int i = 0; i < iCount; i++)
                            {
                                MainContent.TradeAccountAPI.GetAccount(BrokerID, InventorID, i, item);

                                newAccItem.BrokerType = item.BrokerType;

                                temp.Add(string.Format("{0},{1},{2},{3},{4}", item.Account, item.AccountName, item.AccountType, item.Status, item.BrokerID));

                                if (MainContent.MainWindowPostfix == "4")
                                {
                                    newConnData.BrokerType = item.BrokerType;
                                    newConnData.AccountType = item.AccountType;
                                }

                                list_subAccount.Add(item.BrokerID + "-" + item.Account);
                                dict_subBrokerAcc_status[item.BrokerID + "-" + item.Account] = item.Status;

                                string broker_group = MainContent.TradeAccountAPI.GetBrokerGroup(item.BrokerID);
                                dict_broker_group[item.BrokerID] = broker_group;
                                dict_showName[broker_group + "-" + item.Account] = item.Account + " (" + item.AccountName + ")";
                            }

                            hash_trade_account[BrokerID + "," + InventorID] = temp;
                            hash_trade_account2[BrokerID + "," + InventorID + "," + InventorName] = temp;

                            if (list_subAccount.Count > 0)
                                dict_brokerAcc_subAcc[BrokerID + "-" + InventorID] = list_subAccount;
                            else if (Status == 0)
                            {
                                if (brokeridArr.Length > 1)
                                {
                                    foreach (string id in brokeridArr)
                                    {
                                        if (dict_brokerAcc_subAcc.ContainsKey(id + "-" + InventorID))
                                        {
                                            List<string> temp2 = dict_brokerAcc_subAcc[id + "-" + InventorID];

                                            foreach (string acc in temp2)
                                            {
                                                dict_subBrokerAcc_status[acc] = 0;
                                            }
                                        }
                                    }
                                }
                                else if (dict_brokerAcc_subAcc.ContainsKey(BrokerID + "-" + InventorID))
                                {
                                    List<string> temp2 = dict_brokerAcc_subAcc[BrokerID + "-" + InventorID];

                                    foreach (string acc in temp2)
                                    {
                                        dict_subBrokerAcc_status[acc] = 0;
                                    }
                                }
                            }

                            if (AccountInfoPage.self != null && AccountInfoPage.self.accountListItem != null && AccountInfoPage.self.accountListItem == newAccItem)
                            {
                                AccountInfoPage.self.status = Status;
                                AccountInfoPage.self.brokerID = BrokerID;
                                AccountInfoPage.self.brokerName = brokerName;
                                AccountInfoPage.self.BrokerType = item.BrokerType;
                                AccountInfoPage.self.UpdateAccountInfo(false);
                            }

                            if (TradeAccountGroupModify.self != null)
                                TradeAccountGroupModify.self.UpdateAccountInfo();
                        }
                    }

					// For a multiple login, every single broker key still missing is pointed at
					// the same item and connection row, so a later report for one broker alone
					// finds them.
					if (brokeridArr.Length > 1)
					{
						for (int i = 0; i < brokeridArr.Length; i++)
						{
							if (!dict_account.ContainsKey(brokeridArr[i] + "," + InventorID))
							{
								dict_account[brokeridArr[i] + "," + InventorID] = newAccItem;

								if (MainContent.MainWindowPostfix == "4")
								{
									dict_conn[brokeridArr[i] + "," + InventorID] = newConnData;
								}
							}
						}
					}

					// In mode "4" quote connection status is refreshed after every handled status
					// change except -1.
					if (MainContent.MainWindowPostfix == "4")
                        QuoteAccountEX.UpdateConnectQuoteStatus();
                }
                catch (Exception ex)
                {
                    Func.SystemLogger(LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace);
                }
            }));
        }

        #region Trade Alert

        /// <summary>
        /// Builds an unsent alert item with neutral defaults. The symbol is split on '.', taking
        /// the second part as SymbolType and the third as Exchange: "AAA.F.XYZ" gives "F" and
        /// "XYZ", while "" or a symbol without dots leaves both empty.
        /// </summary>
        public TCTradeAccountAPILib.TradeAlertItem NewTradeAlertItem(string broker_acc, string symbol)
        {
            TCTradeAccountAPILib.TradeAlertItem item = new TCTradeAccountAPILib.TradeAlertItem();

            string exchange = "";
            string symbolType = "";

            if (symbol != "")
            {
                string[] symbolarr = symbol.Split('.');
                if (symbolarr.Length >= 2)
                    symbolType = symbolarr[1];

                if (symbolarr.Length >= 3)
                    exchange = symbolarr[2];
            }

            item.Account = broker_acc;
            item.Action = 0;
            item.ConditionType = (int)T_Condition.ConditionNOT;
            item.Exchange = exchange;
            item.Frequency = "";
            item.Interval = 0;
            item.Side = 0;
            item.Status = 0;
            item.Symbol = symbol;
            item.SymbolType = symbolType;
            item.Trades = 0;
            item.UserKey = "";

            return item;
        }

        /// <summary>
        /// Applies the account-wide alert settings to broker_acc: interval (default 200, off),
        /// frequency (default "5/1000", off), trades alert (default 1800, on) and trades block
        /// (default 2000, on). Each is passed with symbol "" to ModifyTradeAlertItem in that order;
        /// a setting that int.Parse cannot read throws, and the ones after it are not applied.
        /// </summary>
        public void SetTradeAlertItem(string broker_acc)
        {
            Func.SystemLogger(LogStatus.TRACE, this, "[SetTradeAlertItem] broker_acc=" + broker_acc);

            try
            {
                string interval = Func.GetAppCommonProperty("TradeAlert_Interval", "200").ToString();
                string frequency = Func.GetAppCommonProperty("TradeAlert_Frequency", "5/1000").ToString();
                string tradesAlert = Func.GetAppCommonProperty("TradeAlert_TradesAlert", "1800").ToString();
                string tradesBlock = Func.GetAppCommonProperty("TradeAlert_TradesBlock", "2000").ToString();

                string interval_e = Func.GetAppCommonProperty("TradeAlert_Interval_Enable", "0").ToString();
                string frequency_e = Func.GetAppCommonProperty("TradeAlert_Frequency_Enable", "0").ToString();
                string tradesAlert_e = Func.GetAppCommonProperty("TradeAlert_TradesAlert_Enable", "1").ToString();
                string tradesBlock_e = Func.GetAppCommonProperty("TradeAlert_TradesBlock_Enable", "1").ToString();

                if (!dict_tradeAlertItem.ContainsKey(broker_acc))
                {
                    List<TCTradeAccountAPILib.TradeAlertItem> temp_trade = new List<TCTradeAccountAPILib.TradeAlertItem>();
                    dict_tradeAlertItem[broker_acc] = temp_trade;
                }

                int value1 = int.Parse(interval);
                string value2 = "";
                int enable = interval_e == "1" ? 1 : 0;
                string valueType = "TradeAlert_Interval";

                self.ModifyTradeAlertItem(broker_acc, value1, value2, enable, valueType, "");

                // Frequency goes through the string value2 as "count/ms"; value1 is left 0 for it.
                value1 = 0;
                value2 = frequency;
                enable = frequency_e == "1" ? 1 : 0;
                valueType = "TradeAlert_Frequency";

                self.ModifyTradeAlertItem(broker_acc, value1, value2, enable, valueType, "");

                value1 = int.Parse(tradesAlert);
                value2 = "";
                enable = tradesAlert_e == "1" ? 1 : 0;
                valueType = "TradeAlert_TradesAlert";

                self.ModifyTradeAlertItem(broker_acc, value1, value2, enable, valueType, "");

                value1 = int.Parse(tradesBlock);
                value2 = "";
                enable = tradesBlock_e == "1" ? 1 : 0;
                valueType = "TradeAlert_TradesBlock";

                self.ModifyTradeAlertItem(broker_acc, value1, value2, enable, valueType, "");
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Same pattern for order security settings: open limit (default 10) and open/close delay
        /// (default 200), both off by default, applied with symbol "" through
        /// ModifyOrderSecurityItem into Setting.dict_orderSecurityItem.
        /// </summary>
        public void SetOrderSecurityItem(string broker_acc)
        {
            Func.SystemLogger(LogStatus.TRACE, this, "[SetOrderSecurityItem] broker_acc=" + broker_acc);

            try
            {
                string openLimit = Func.GetAppCommonProperty("TradeAlert_OpenLimit", "10").ToString();
                string ocDelayTime = Func.GetAppCommonProperty("TradeAlert_OcDelayTime", "200").ToString();

                string openLimit_e = Func.GetAppCommonProperty("TradeAlert_OpenLimit_Enable", "0").ToString();
                string ocDelayTime_e = Func.GetAppCommonProperty("TradeAlert_OcDelayTime_Enable", "0").ToString();

                if (!Setting.dict_orderSecurityItem.ContainsKey(broker_acc))
                {
                    List<TCTradeAdvAPILib.OrderSecurityItem> temp_tradeAdv = new List<TCTradeAdvAPILib.OrderSecurityItem>();
                    Setting.dict_orderSecurityItem[broker_acc] = temp_tradeAdv;
                }

                int value1 = int.Parse(openLimit);
                string value2 = "";
                int enable = openLimit_e == "1" ? 1 : 0;
                string valueType = "TradeAlert_OpenLimit";
                string symbol = "";

                self.ModifyOrderSecurityItem(broker_acc, value1, value2, enable, valueType, symbol);

                value1 = int.Parse(ocDelayTime);
                value2 = "";
                enable = ocDelayTime_e == "1" ? 1 : 0;
                valueType = "TradeAlert_OcDelayTime";
                symbol = "";

                self.ModifyOrderSecurityItem(broker_acc, value1, value2, enable, valueType, symbol);
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Keeps one live alert per account, symbol and UserKey. It scans the account's items not
        /// marked for deletion with the same symbol and key, deletes any that also carry another
        /// kind's value and any duplicate after the first, then updates the survivor only when its
        /// value or enable flag differs; if none survives, a new item is created, cached and sent
        /// as an add.
        /// </summary>
        public void ModifyTradeAlertItem(string broker_acc, int value1, string value2, int enable, string valueType, string symbol)
        {
            try
            {

                if (!dict_tradeAlertItem.ContainsKey(broker_acc))
                {
                    List<TCTradeAccountAPILib.TradeAlertItem> temp_trade = new List<TCTradeAccountAPILib.TradeAlertItem>();
                    dict_tradeAlertItem[broker_acc] = temp_trade;
                }

                #region

                TCTradeAccountAPILib.TradeAlertItem tempItem = null;
                 
                // DeleteTradeAlertItem only sets Action and sends the item; it stays in the list
                // without changing it during the loop and is skipped by the Action check on later
                // scans.
                foreach (TCTradeAccountAPILib.TradeAlertItem item in dict_tradeAlertItem[broker_acc])
                {
                    if (item.Action != (int)ETradeAlertAction.ALERT_DELETE && item.Symbol == symbol)
                    {
                        switch (valueType)
                        {
                            case "TradeAlert_Interval":
                                if (item.UserKey == valueType)
                                {
                                    // && binds tighter than ||, so an interval item counts as
                                    // mixed when it has a real frequency (not "" and not "/") or a
                                    // non-zero Trades; Frequency "/" with Trades 0 is kept.
                                    if (item.Frequency != "" && item.Frequency != "/" || item.Trades != 0)
                                    {
                                        DeleteTradeAlertItem(item);
                                        continue;
                                    }
                                    if (tempItem != null && tempItem.Symbol == item.Symbol && tempItem.SymbolType == item.SymbolType)
                                    {
                                        DeleteTradeAlertItem(item);
                                        continue;
                                    }
                                    tempItem = item;
                                }
                                break;

                            case "TradeAlert_Frequency":
                                if (item.UserKey == valueType)
                                {
                                    // A frequency item counts as mixed when Interval or Trades is
                                    // non-zero.
                                    if (item.Interval != 0 || item.Trades != 0)
                                    {
                                        DeleteTradeAlertItem(item);
                                        continue;
                                    }
                                    if (tempItem != null && tempItem.Symbol == item.Symbol && tempItem.SymbolType == item.SymbolType)
                                    {
                                        DeleteTradeAlertItem(item);
                                        continue;
                                    }
                                    tempItem = item;
                                }
                                break;

                            case "TradeAlert_TradesAlert":
                                if (item.UserKey == valueType)
                                {
                                    // Trades items may carry Trades; they count as mixed only for
                                    // a non-zero Interval or a real frequency.
                                    if (item.Interval != 0 || item.Frequency != "" && item.Frequency != "/")
                                    {
                                        DeleteTradeAlertItem(item);
                                        continue;
                                    }
                                    if (tempItem != null && tempItem.Symbol == item.Symbol && tempItem.SymbolType == item.SymbolType)
                                    {
                                        DeleteTradeAlertItem(item);
                                        continue;
                                    }
                                    tempItem = item;
                                }
                                break;

                            case "TradeAlert_TradesBlock":
                                if (item.UserKey == valueType)
                                {
                                    // Written as if/else instead of continue, with the same
                                    // outcome as the other cases.
                                    if (item.Interval != 0 || item.Frequency != "" && item.Frequency != "/" )
                                    {
                                        DeleteTradeAlertItem(item);
                                    }
                                    else if (tempItem != null && tempItem.Symbol == item.Symbol && tempItem.SymbolType == item.SymbolType)
                                    {
                                        DeleteTradeAlertItem(item);
                                    }
                                    else
                                        tempItem = item;
                                }
                                break;

                        }
                    }
                }

                #endregion
                // New items get the condition type for their kind: OR for interval, frequency and
                // trades block, NOT for trades alert.
                if (tempItem == null)
                {
                    tempItem = NewTradeAlertItem(broker_acc, symbol);

                    switch (valueType)
                    {
                        case "TradeAlert_Interval":
                            tempItem.Interval = value1;
                            tempItem.ConditionType = (int)T_Condition.ConditionOR;
                            break;

                        case "TradeAlert_Frequency":
                            tempItem.Frequency = value2;
                            tempItem.ConditionType = (int)T_Condition.ConditionOR;
                            break;

                        case "TradeAlert_TradesAlert":
                            tempItem.Trades = value1;
                            tempItem.ConditionType = (int)T_Condition.ConditionNOT;
                            break;

                        case "TradeAlert_TradesBlock":
                            tempItem.Trades = value1;
                            tempItem.ConditionType = (int)T_Condition.ConditionOR;
                            break;
                    }

                    tempItem.Status = enable;
                    // The UserKey is what later scans and the alert dialogs match on, so it is set
                    // before the item is sent.
                    tempItem.UserKey = valueType;

                    dict_tradeAlertItem[broker_acc].Add(tempItem);
                    AddTradeAlertItem(tempItem);
                }
                else
                {
                    // Nothing is sent when value and enable flag already match, so reapplying
                    // unchanged settings causes no API traffic.
                    bool temp = false;
                    switch (valueType)
                    {
                        case "TradeAlert_Interval":
                            if (tempItem.Interval != value1)
                            {
                                tempItem.Interval = value1;
                                temp = true;
                            }
                            break;

                        case "TradeAlert_Frequency":
                            if (tempItem.Frequency != value2)
                            {
                                tempItem.Frequency = value2;
                                temp = true;
                            }
                            break;

                        case "TradeAlert_TradesAlert":
                            if (tempItem.Trades != value1)
                            {
                                tempItem.Trades = value1;
                                temp = true;
                            } 
                            break;

                        case "TradeAlert_TradesBlock":
                            if (tempItem.Trades != value1)
                            {
                                tempItem.Trades = value1;
                                temp = true;
                            }
                            break;
                    }

                    if (tempItem.Status != enable)
                    {
                        tempItem.Status = enable;
                        temp = true;
                    }

                    if (temp)
                        UpdateTradeAlertItem(tempItem);
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Same find-or-create rule as ModifyTradeAlertItem for order security items in
        /// Setting.dict_orderSecurityItem; an item counts as mixed when the other field
        /// (OcDelayTime or OpenLimit) is non-zero, and duplicates are judged by Symbol only.
        /// </summary>
        public void ModifyOrderSecurityItem(string broker_acc, int value1, string value2, int enable, string valueType, string symbol)
        {
            try
            {
                if (!Setting.dict_orderSecurityItem.ContainsKey(broker_acc))
                {
                    List<TCTradeAdvAPILib.OrderSecurityItem> temp_tradeAdv = new List<TCTradeAdvAPILib.OrderSecurityItem>();
                    Setting.dict_orderSecurityItem[broker_acc] = temp_tradeAdv;
                }

                #region

                TCTradeAdvAPILib.OrderSecurityItem tempItem = null;
                foreach (TCTradeAdvAPILib.OrderSecurityItem item in Setting.dict_orderSecurityItem[broker_acc])
                {
                    if (item.Action != (int)ETradeAlertAction.ALERT_DELETE && item.Symbol == symbol)
                    {
                        switch (valueType)
                        {
                            case "TradeAlert_OpenLimit":
                                if (item.UserKey == valueType)
                                {
                                    if (item.OcDelayTime != 0)
                                    {
                                        DeleteOrderSecurity(item);
                                        continue;
                                    }
                                    if (tempItem != null && tempItem.Symbol == item.Symbol)
                                    {
                                        DeleteOrderSecurity(item);
                                        continue;
                                    }
                                    tempItem = item;
                                }
                                break;

                            case "TradeAlert_OcDelayTime":
                                if (item.UserKey == "TradeAlert_OcDelayTime")
                                {
                                    if (item.OpenLimit != 0)
                                    {
                                        DeleteOrderSecurity(item);
                                        continue;
                                    }
                                    if (tempItem != null && tempItem.Symbol == item.Symbol)
                                    {
                                        DeleteOrderSecurity(item);
                                        continue;
                                    }
                                    tempItem = item;
                                }

                                break;
                        }
                    }
                }
                #endregion
                if (tempItem == null)
                {
                    // New items come from Setting.NewOrderSecurityItem, get the value for their
                    // kind, the enable flag and UserKey, and are cached before AddOrderSecurity
                    // sends them.
                    tempItem = Setting.NewOrderSecurityItem(broker_acc, symbol);

                    switch (valueType)
                    {
                        case "TradeAlert_OpenLimit":
                            tempItem.OpenLimit = value1;
                            break;

                        case "TradeAlert_OcDelayTime":
                            tempItem.OcDelayTime = value1;
                            break;
                    }

                    tempItem.Status = enable;
                    tempItem.UserKey = valueType;

                    Setting.dict_orderSecurityItem[broker_acc].Add(tempItem);
                    self.AddOrderSecurity(tempItem);
                }
                else
                {
                    bool temp = false;
                    switch (valueType)
                    {
                        case "TradeAlert_OpenLimit":
                            if (tempItem.OpenLimit != value1)
                            {
                                tempItem.OpenLimit = value1;
                                temp = true;
                            }
                            break;

                        case "TradeAlert_OcDelayTime":
                            if (tempItem.OcDelayTime != value1)
                            {
                                tempItem.OcDelayTime = value1;
                                temp = true;
                            }
                            break;
                    }

                    if (tempItem.Status != enable)
                    {
                        tempItem.Status = enable;
                        temp = true;
                    }

                    if (temp)
                        self.UpdateOrderSecurity(tempItem);
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Sends the item as an add, then records it under its AlertID; the ID is read after
        /// SetOrderSecurity returns, so dict_orderSecurityID holds whatever ID the item has at that
        /// point.
        /// </summary>
        public void AddOrderSecurity(TCTradeAdvAPILib.OrderSecurityItem item)
        {
            try
            {
                item.Action = (int)ETradeAlertAction.ALERT_ADD;
                MainContent.TradeAdvAPI.SetOrderSecurity(item);
                dict_orderSecurityID[item.AlertID] = item;

                Func.SystemLogger(LogStatus.TRACE, this, "[AddOrderSecurity] Account=" + item.Account + " Action=" + item.Action + " AlertID=" + item.AlertID + " OcDelayTime=" + item.OcDelayTime + " OpenLimit=" + item.OpenLimit + " Status=" + item.Status + " Symbol=" + item.Symbol + " UserKey=" + item.UserKey);
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Sends the item as an update; the caches keep the same object, so they already reflect
        /// the changed fields.
        /// </summary>
        public void UpdateOrderSecurity(TCTradeAdvAPILib.OrderSecurityItem item)
        {
            try
            {
                item.Action = (int)ETradeAlertAction.ALERT_UPDATE;
                MainContent.TradeAdvAPI.SetOrderSecurity(item);
                Func.SystemLogger(LogStatus.TRACE, this, "[UpdateOrderSecurity] Account=" + item.Account + " Action=" + item.Action + " AlertID=" + item.AlertID + " OcDelayTime=" + item.OcDelayTime + " OpenLimit=" + item.OpenLimit + " Status=" + item.Status + " Symbol=" + item.Symbol + " UserKey=" + item.UserKey);
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Sends the item as a delete without removing it from any cache; Action ALERT_DELETE is
        /// what makes later Modify scans skip it.
        /// </summary>
        public void DeleteOrderSecurity(TCTradeAdvAPILib.OrderSecurityItem item)
        {
            try
            {
                item.Action = (int)ETradeAlertAction.ALERT_DELETE;
                MainContent.TradeAdvAPI.SetOrderSecurity(item);
                Func.SystemLogger(LogStatus.TRACE, this, "[DeleteOrderSecurity] Account=" + item.Account + " Action=" + item.Action + " AlertID=" + item.AlertID + " OcDelayTime=" + item.OcDelayTime + " OpenLimit=" + item.OpenLimit + " Status=" + item.Status + " Symbol=" + item.Symbol + " UserKey=" + item.UserKey);
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Sends the item as an add and records it by the AlertID it has after SetTradeAlert
        /// returns, so TradeAlert messages for that ID can reach it.
        /// </summary>
        public void AddTradeAlertItem(TCTradeAccountAPILib.TradeAlertItem item)
        {
            try
            {
                item.Action = (int)ETradeAlertAction.ALERT_ADD;
                MainContent.TradeAccountAPI.SetTradeAlert(item);
                dict_tradeAlertID[item.AlertID] = item;

                Func.SystemLogger(LogStatus.TRACE, this, "[AddTradeAlertItem] Account=" + item.Account + " Action=" + item.Action + " AlertID=" + item.AlertID + " ConditionType=" + item.ConditionType + " Exchange=" + item.Exchange + " Frequency=" + item.Frequency + " Interval=" + item.Interval + " Side=" + item.Side + " Status=" + item.Status + " Symbol=" + item.Symbol + " SymbolType=" + item.SymbolType + " Trades=" + item.Trades + " UserKey=" + item.UserKey);
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Used both for setting changes and for marking a triggered alert with Status 1.
        /// </summary>
        public void UpdateTradeAlertItem(TCTradeAccountAPILib.TradeAlertItem item)
        {
            try
            {
                item.Action = (int)ETradeAlertAction.ALERT_UPDATE;
                MainContent.TradeAccountAPI.SetTradeAlert(item);
                Func.SystemLogger(LogStatus.TRACE, this, "[UpdateTradeAlertItem] Account=" + item.Account + " Action=" + item.Action + " AlertID=" + item.AlertID + " ConditionType=" + item.ConditionType + " Exchange=" + item.Exchange + " Frequency=" + item.Frequency + " Interval=" + item.Interval + " Side=" + item.Side + " Status=" + item.Status + " Symbol=" + item.Symbol + " SymbolType=" + item.SymbolType + " Trades=" + item.Trades + " UserKey=" + item.UserKey);
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Only the Action field changes before sending; the item remains in dict_tradeAlertItem
        /// and dict_tradeAlertID.
        /// </summary>
        public void DeleteTradeAlertItem(TCTradeAccountAPILib.TradeAlertItem item)
        {
            try
            {
                item.Action = (int)ETradeAlertAction.ALERT_DELETE;
                MainContent.TradeAccountAPI.SetTradeAlert(item);
                Func.SystemLogger(LogStatus.TRACE, this, "[DeleteTradeAlertItem] Account=" + item.Account + " Action=" + item.Action + " AlertID=" + item.AlertID + " ConditionType=" + item.ConditionType + " Exchange=" + item.Exchange + " Frequency=" + item.Frequency + " Interval=" + item.Interval + " Side=" + item.Side + " Status=" + item.Status + " Symbol=" + item.Symbol + " SymbolType=" + item.SymbolType + " Trades=" + item.Trades + " UserKey=" + item.UserKey);
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        #endregion

        /// <summary>
        /// Inserts an item into stackPanel1 for status 2 or stackPanel2 for status 0 or 1, keeping
        /// them sorted by broker name, then account, with String.Compare. Example: with [("A","1"),
        /// ("B","5")] and new ("B","3"), "A" sets index 1, then "B" with account "5" greater than
        /// "3" sets index 1 and stops, so the item lands between them. Other statuses add nothing.
        /// </summary>
        private void AddToAccountList(AccountListItem accItem)
        {
            try
            {
                #region "已登入列表"

                if (accItem.status == 2)
                {
                    int index = -1;

                    // ToList snapshots the children; index ends one past the last item that sorts
                    // before or equal to the new one, or at the first one that sorts after it.
                    foreach (AccountListItem item in this.stackPanel1.Children.Cast<AccountListItem>().ToList())
                    {
                        int temp = String.Compare(item.brokerName, accItem.brokerName);

                        if (temp > 0)
                        {
                            index = this.stackPanel1.Children.IndexOf(item);
                            break;
                        }
                        else if (temp < 0)
                        {
                            index = this.stackPanel1.Children.IndexOf(item) + 1;
                        }
                        else
                        {
                            int temp2 = String.Compare(item.account, accItem.account);

                            if (temp2 > 0)
                            {
                                index = this.stackPanel1.Children.IndexOf(item);
                                break;
                            }
                            else if (temp2 < 0)
                            {
                                index = this.stackPanel1.Children.IndexOf(item) + 1;
                            }
                            else
                            {
                                index = this.stackPanel1.Children.IndexOf(item) + 1;
                            }
                        }
                    }

                    // An empty panel leaves index at -1, so the item is appended.
                    if (index >= 0)
                    {
                        if (index > this.stackPanel1.Children.Count - 1)
                        {
                            this.stackPanel1.Children.Add(accItem);
                        }
                        else
                        {
                            // If Insert throws, the item is appended instead so it still appears
                            // in the list.
                            try
                            {
                                this.stackPanel1.Children.Insert(index, accItem);
                            }
                            catch (Exception)
                            {
                                this.stackPanel1.Children.Add(accItem);
                            }
                        }
                    }
                    else
                    {
                        this.stackPanel1.Children.Add(accItem);
                    }
                }

                #endregion

                #region "已登出列表"

                else if (accItem.status == 1 || accItem.status == 0)
                {
                    // Same sorted insertion into stackPanel2 for status 0 or 1.
                    int index = -1;

                    foreach (AccountListItem item in this.stackPanel2.Children.Cast<AccountListItem>().ToList())
                    {
                        int temp = String.Compare(item.brokerName, accItem.brokerName);

                        if (temp > 0)
                        {
                            index = this.stackPanel2.Children.IndexOf(item);
                            break;
                        }
                        else if (temp < 0)
                        {
                            index = this.stackPanel2.Children.IndexOf(item) + 1;
                        }
                        else
                        {
                            int temp2 = String.Compare(item.account, accItem.account);

                            if (temp2 > 0)
                            {
                                index = this.stackPanel2.Children.IndexOf(item);
                                break;
                            }
                            else if (temp2 < 0)
                            {
                                index = this.stackPanel2.Children.IndexOf(item) + 1;
                            }
                            else
                            {
                                index = this.stackPanel2.Children.IndexOf(item) + 1;
                            }
                        }
                    }

                    if (index >= 0)
                    {
                        // An index past the last child appends rather than inserts.
                        if (index > this.stackPanel2.Children.Count - 1)
                        {
                            this.stackPanel2.Children.Add(accItem);
                        }
                        else
                        {
                            try
                            {
                                this.stackPanel2.Children.Insert(index, accItem);
                            }
                            catch (Exception)
                            {
                                this.stackPanel2.Children.Add(accItem);
                            }
                        }
                    }
                    else
                    {
                        this.stackPanel2.Children.Add(accItem);
                    }
                }

				#endregion
			}
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }
    }
}

#pragma warning restore 1591
