/*
 * Lets a user edit six trade-alert and order-security limits, each an enable checkbox paired with
 * an integer up-down, either as shared defaults or for a chosen trading account and product
 * symbol. Picking an account in comboBox_account rebuilds the product list from
 * TradeAccount.dict_tradeAlertSymbolList, and picking a product runs LoadSetting. LoadSetting
 * detaches the control handlers and fills the controls, either from stored items or from common
 * properties with built-in defaults. Every control change, and the end of each LoadSetting, goes
 * through ConfirmChange. ConfirmChange records the symbol, writes common properties when the
 * shared "ALL" entry with no symbol is selected, registers other accounts, and forwards the
 * current values to TradeAccount.self. The selection lives in select_broker_acc and select_symbol,
 * the shared state in static collections on TradeAccount and Setting, and closing only hides the
 * window, so one instance and its message registration persist between showings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Xceed.Wpf.Toolkit.Primitives;
using I4Framework;
namespace APPManager.SystemManager
{
    public partial class RiskSettingWindow : Window
    {
        /// <summary>
        /// Maps a product symbol to its display name, filled by ReadProductKeyName and used when
        /// comboBox_account_SelectionChanged builds product entries; a symbol without an entry is
        /// shown as the raw symbol. Being static, it is shared by every instance and is cleared and
        /// refilled whenever a window is constructed.
        /// </summary>
        static public Dictionary<string, string> dict_product_name = new Dictionary<string, string>();

        /// <summary>
        /// Tag of the selected product entry. The empty string stands for the entry whose Tag is
        /// empty, which means "no specific symbol": ConfirmChange then records no symbol, and
        /// btn_remove_Click refuses to remove it.
        /// </summary>
        string select_symbol = "";
        /// <summary>
        /// Tag of the selected account entry: "ALL" for the shared settings, an account key, or "+"
        /// while the add-account dialog is being shown. It stays empty until the first account
        /// selection reaches comboBox_account_SelectionChanged.
        /// </summary>
        string select_broker_acc = "";

        public RiskSettingWindow()
        {
            InitializeComponent();
            Icon = Prop.MainWindow.Icon;
            // Only the "Dark" resource setting switches to the BlackWindow style; any other value
            // keeps the style from markup.
            if (MainContent.AppExtendedResources == "Dark")
            {
                Style = Func.GetResource("BlackWindow") as Style;
            }
            // Called directly here; if the template has not been applied yet, its part lookups
            // return null and the checks inside skip the wiring.
            OnApplyTemplate();

            // Closing goes to a handler that cancels it, and Loaded runs Reload, which refills the
            // account entries from the stored account list.
            Closing += new System.ComponentModel.CancelEventHandler(RiskSettingWindow_Closing);
            Loaded += new RoutedEventHandler(RiskSettingWindow_Loaded);
            btn_delete.Click += new RoutedEventHandler(btn_delete_Click);
            listBox_product.SelectionChanged += new SelectionChangedEventHandler(listBox_product_SelectionChanged);
            comboBox_account.SelectionChanged += new SelectionChangedEventHandler(comboBox_account_SelectionChanged);

            // Checkbox clicks map to the _Enable keys and up-down changes to the plain value keys.
            // LoadSetting detaches and reattaches exactly these twelve handlers, so a handler
            // added here must also be added there.
            checkBox_open_limit.Click += new RoutedEventHandler(checkBox_open_limit_Click);
            checkBox_interval.Click += new RoutedEventHandler(checkBox_interval_Click);
            checkBox_frequency.Click += new RoutedEventHandler(checkBox_frequency_Click);
            checkBox_oc_delay_time.Click += new RoutedEventHandler(checkBox_oc_delay_time_Click);
            checkBox_trades_alert.Click += new RoutedEventHandler(checkBox_trades_alert_Click);
            checkBox_trades_block.Click += new RoutedEventHandler(checkBox_trades_block_Click);

            intUpDown_open_limit.ValueChanged += new RoutedPropertyChangedEventHandler<object>(intUpDown_open_limit_ValueChanged);
            intUpDown_interval.ValueChanged += new RoutedPropertyChangedEventHandler<object>(intUpDown_interval_ValueChanged);
            intUpDown_frequency.ValueChanged += new RoutedPropertyChangedEventHandler<object>(intUpDown_frequency_ValueChanged);
            intUpDown_oc_delay_time.ValueChanged += new RoutedPropertyChangedEventHandler<object>(intUpDown_oc_delay_time_ValueChanged);
            intUpDown_trades_alert.ValueChanged += new RoutedPropertyChangedEventHandler<object>(intUpDown_trades_alert_ValueChanged);
            intUpDown_trades_block.ValueChanged += new RoutedPropertyChangedEventHandler<object>(intUpDown_trades_block_ValueChanged);

            // Subscribes this window to the "APPM_AddRiskProduct" group that OnFrameworkMessageEx
            // filters on; the finalizer removes the subscription.
            Func.RegisterMessage(this, "APPM_AddRiskProduct");

            ReadProductKeyName();
        }

        /// <summary>
        /// Each checkbox Click handler passes its _Enable key, so ConfirmChange persists the flag
        /// when applicable and resends the paired number through the same Modify call.
        /// </summary>
        void checkBox_interval_Click(object sender, RoutedEventArgs e)
        {
            ConfirmChange("TradeAlert_Interval_Enable");
        }

        void checkBox_frequency_Click(object sender, RoutedEventArgs e)
        {
            ConfirmChange("TradeAlert_Frequency_Enable");
        }

        void checkBox_trades_alert_Click(object sender, RoutedEventArgs e)
        {
            ConfirmChange("TradeAlert_TradesAlert_Enable");
        }

        void checkBox_trades_block_Click(object sender, RoutedEventArgs e)
        {
            ConfirmChange("TradeAlert_TradesBlock_Enable");
        }

        void checkBox_open_limit_Click(object sender, RoutedEventArgs e)
        {
            ConfirmChange("TradeAlert_OpenLimit_Enable");
        }

        void checkBox_oc_delay_time_Click(object sender, RoutedEventArgs e)
        {
            ConfirmChange("TradeAlert_OcDelayTime_Enable");
        }

        /// <summary>
        /// Loads dict_product_name from product_key_name.txt in the parent folder of
        /// Prop.AppUsersRootPath. Each line is split on ';', with field 0 as the symbol and field 1
        /// as the display name. Extra fields are ignored, lines with fewer than two fields are
        /// skipped, and a repeated symbol keeps the last name read; for example "X;Name;more" maps
        /// X to Name. A missing file leaves the table empty, and an exception is logged, keeping
        /// whatever lines were read before it.
        /// </summary>
        private void ReadProductKeyName()
        {
            try
            {
                // Cleared first so names from an earlier read do not linger when the file has
                // changed or is gone.
                dict_product_name.Clear();
                System.IO.DirectoryInfo parent = new System.IO.DirectoryInfo(Prop.AppUsersRootPath);
                string path = parent.Parent.FullName + "\\product_key_name.txt";
                if (System.IO.File.Exists(path))
                {
                    System.IO.StreamReader sr = new System.IO.StreamReader(path);
                    string val = null;
                    while ((val = sr.ReadLine()) != null)
                    {
                        string[] vals = val.Split(';');
                        if (vals.Length >= 2)
                        {
                            dict_product_name[vals[0]] = vals[1];
                        }
                    }
                    sr.Close();
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.SYS, this, ex.Message + "\r\n" + ex.StackTrace);
            }
        }

        /// <summary>
        /// Updates select_symbol from the selected entry's Tag and reloads the controls. A null
        /// selection, which happens while the list is being cleared or when the selected entry is
        /// removed, returns without reloading. An entry that is not a ListBoxItem or has a null Tag
        /// keeps the previous symbol but still reloads.
        /// </summary>
        void listBox_product_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (listBox_product.SelectedItem == null)
                {
                    return;
                }
                var listBoxItem = listBox_product.SelectedItem as ListBoxItem;
                if (listBoxItem != null)
                {
                    if (listBoxItem.Tag != null)
                    {
                        select_symbol = listBoxItem.Tag.ToString();
                    }
                }
                LoadSetting();
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.SYS, this, ex.Message + "\r\n" + ex.StackTrace);
            }
        }

        /// <summary>
        /// Finalizer that removes the message registration made in the constructor; because Closing
        /// only hides the window, this runs only when the instance is garbage collected.
        /// </summary>
        ~RiskSettingWindow()
        {
            Func.UnRegisterMessage(this, "APPM_AddRiskProduct");
        }
        /// <summary>
        /// Removes every alert setting of the selected account. It drops the account from
        /// list_tradeAlertAccount and saves the remaining keys comma-joined under
        /// "TradeAlertAccount". It then deletes each of the account's trade alert and order
        /// security items through TradeAccount.self, forgets its symbol list, and removes its combo
        /// entry. For example, with accounts A,B,C, deleting B saves "A,C".
        /// </summary>
        void btn_delete_Click(object sender, RoutedEventArgs e)//刪除目前帳號警示條件
        {
            try
            {
                var item = comboBox_account.SelectedItem;
                var comboBoxItem = item as ComboBoxItem;
                if (comboBoxItem != null)
                {
                    string tag = comboBoxItem.Tag.ToString();
                    if (TradeAccount.list_tradeAlertAccount.Contains(tag))
                    {
                        TradeAccount.list_tradeAlertAccount.Remove(tag);
                        Func.SetAppPermanentData("TradeAlertAccount", string.Join(",", TradeAccount.list_tradeAlertAccount));
                    }
                    if (TradeAccount.dict_tradeAlertItem.ContainsKey(tag))
                    {
                        foreach (var item3 in TradeAccount.dict_tradeAlertItem[tag])
                        {
                            TradeAccount.self.DeleteTradeAlertItem(item3);
                        }
                        // The list is cleared only after the loop has passed every item to
                        // DeleteTradeAlertItem, then the key is removed so later ContainsKey
                        // checks treat the account as having no items.
                        TradeAccount.dict_tradeAlertItem[tag].Clear();
                        TradeAccount.dict_tradeAlertItem.Remove(tag);
                    }
                    if (Setting.dict_orderSecurityItem.ContainsKey(tag))
                    {
                        foreach (var item2 in Setting.dict_orderSecurityItem[tag])
                        {
                            TradeAccount.self.DeleteOrderSecurity(item2);
                        }
                        Setting.dict_orderSecurityItem[tag].Clear();
                        Setting.dict_orderSecurityItem.Remove(tag);
                    }
                    if (TradeAccount.dict_tradeAlertSymbolList.ContainsKey(tag))
                    {
                        TradeAccount.dict_tradeAlertSymbolList.Remove(tag);
                    }
                    comboBox_account.Items.Remove(item);
                    // Selecting index 0 runs comboBox_account_SelectionChanged, so the window
                    // rebuilds the products and settings of the first entry.
                    comboBox_account.SelectedIndex = 0;
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.SYS, this, ex.Message + "\r\n" + ex.StackTrace);
            }
        }

        /// <summary>
        /// Hides rather than closes, keeping the instance and its selection for the next showing.
        /// </summary>
        void btn_cancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Hide();
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.SYS, this, ex.Message + "\r\n" + ex.StackTrace);
            }
        }


        /// <summary>
        /// Applies one control change for the current account and symbol. value_key is one of six
        /// plain keys, sent by the up-downs and by LoadSetting, or one of six _Enable keys, sent by
        /// checkbox clicks. Three steps run in order: record the symbol; then either persist a
        /// shared common property or register the account; then push the current number and
        /// checkbox state to TradeAccount.self. An up-down with no value makes Value.Value throw,
        /// and the exception is logged with the remaining steps skipped.
        /// </summary>
        private void ConfirmChange(string value_key)
        {
            try
            {
                // A non-empty symbol is added once to the account's symbol list when the account
                // is already in list_tradeAlertAccount, and otherwise to the "ALL" list; the list
                // is created on first use. comboBox_account_SelectionChanged later builds the
                // product entries from these lists.
                if (select_symbol != "")
                {
                    if (TradeAccount.list_tradeAlertAccount.Contains(select_broker_acc))
                    {
                        if (!TradeAccount.dict_tradeAlertSymbolList.ContainsKey(select_broker_acc))
                        {
                            var list = new List<string>();
                            TradeAccount.dict_tradeAlertSymbolList[select_broker_acc] = list;
                        }
                        if (!TradeAccount.dict_tradeAlertSymbolList[select_broker_acc].Contains(select_symbol))
                        {
                            TradeAccount.dict_tradeAlertSymbolList[select_broker_acc].Add(select_symbol);
                        }
                    }
                    else
                    {
                        if (!TradeAccount.dict_tradeAlertSymbolList.ContainsKey("ALL"))
                        {
                            var list = new List<string>();
                            TradeAccount.dict_tradeAlertSymbolList["ALL"] = list;
                        }
                        if (!TradeAccount.dict_tradeAlertSymbolList["ALL"].Contains(select_symbol))
                        {
                            TradeAccount.dict_tradeAlertSymbolList["ALL"].Add(select_symbol);
                        }
                    }
                }

                // Common properties are written only for "ALL" with the empty symbol, so they hold
                // the shared values that LoadSetting falls back to. "ALL" with a specific symbol
                // takes neither branch and goes straight to the Modify calls.
                if (select_broker_acc == "ALL")
                {
                    if (select_symbol == "")
                    {
                        int new_val = 0;
                        var value_bool = false;

                        // Plain keys store the up-down number as text; _Enable keys store "1" when
                        // checked and "0" otherwise, the same texts LoadSetting compares against.
                        switch (value_key)
                        {
                            case "TradeAlert_Interval":
                                new_val = intUpDown_interval.Value.Value;
                                Func.SetAppCommonProperty("TradeAlert_Interval", new_val.ToString());
                                break;
                            case "TradeAlert_Frequency":
                                new_val = intUpDown_frequency.Value.Value;
                                // Frequency is stored with a "/1000" suffix, so 5 is saved as
                                // "5/1000"; LoadSetting splits on '/' and reads back the part
                                // before it.
                                Func.SetAppCommonProperty("TradeAlert_Frequency", new_val.ToString() + "/1000");
                                break;
                            case "TradeAlert_TradesAlert":
                                new_val = intUpDown_trades_alert.Value.Value;
                                Func.SetAppCommonProperty("TradeAlert_TradesAlert", new_val.ToString());
                                break;
                            case "TradeAlert_TradesBlock":
                                new_val = intUpDown_trades_block.Value.Value;
                                Func.SetAppCommonProperty("TradeAlert_TradesBlock", new_val.ToString());
                                break;
                            case "TradeAlert_OpenLimit":
                                new_val = intUpDown_open_limit.Value.Value;
                                Func.SetAppCommonProperty("TradeAlert_OpenLimit", new_val.ToString());
                                break;
                            case "TradeAlert_OcDelayTime":
                                new_val = intUpDown_oc_delay_time.Value.Value;
                                Func.SetAppCommonProperty("TradeAlert_OcDelayTime", new_val.ToString());
                                break;


                            case "TradeAlert_Interval_Enable":
                                value_bool = checkBox_interval.IsChecked.Value;
                                new_val = value_bool ? 1 : 0;
                                Func.SetAppCommonProperty("TradeAlert_Interval_Enable", new_val.ToString());
                                break;
                            case "TradeAlert_Frequency_Enable":
                                value_bool = checkBox_frequency.IsChecked.Value;
                                new_val = value_bool ? 1 : 0;
                                Func.SetAppCommonProperty("TradeAlert_Frequency_Enable", new_val.ToString());
                                break;
                            case "TradeAlert_TradesAlert_Enable":
                                value_bool = checkBox_trades_alert.IsChecked.Value;
                                new_val = value_bool ? 1 : 0;
                                Func.SetAppCommonProperty("TradeAlert_TradesAlert_Enable", new_val.ToString());
                                break;
                            case "TradeAlert_TradesBlock_Enable":
                                value_bool = checkBox_trades_block.IsChecked.Value;
                                new_val = value_bool ? 1 : 0;
                                Func.SetAppCommonProperty("TradeAlert_TradesBlock_Enable", new_val.ToString());
                                break;
                            case "TradeAlert_OpenLimit_Enable":
                                value_bool = checkBox_open_limit.IsChecked.Value;
                                new_val = value_bool ? 1 : 0;
                                Func.SetAppCommonProperty("TradeAlert_OpenLimit_Enable", new_val.ToString());
                                break;
                            case "TradeAlert_OcDelayTime_Enable":
                                value_bool = checkBox_oc_delay_time.IsChecked.Value;
                                new_val = value_bool ? 1 : 0;
                                Func.SetAppCommonProperty("TradeAlert_OcDelayTime_Enable", new_val.ToString());
                                break;
                        }
                    }
                }
                else
                {
                    // Any other account is added to list_tradeAlertAccount and saved comma-joined
                    // the first time a change arrives for it. Empty item lists are also created
                    // for it in both dictionaries before the Modify calls below run.
                    if (!TradeAccount.list_tradeAlertAccount.Contains(select_broker_acc))
                    {
                        TradeAccount.list_tradeAlertAccount.Add(select_broker_acc);
                        Func.SetAppPermanentData("TradeAlertAccount", string.Join(",", TradeAccount.list_tradeAlertAccount));
                    }
                    if (!TradeAccount.dict_tradeAlertItem.ContainsKey(select_broker_acc))
                    {
                        var list = new List<TCTradeAccountAPILib.TradeAlertItem>();
                        TradeAccount.dict_tradeAlertItem[select_broker_acc] = list;
                    }
                    if (!Setting.dict_orderSecurityItem.ContainsKey(select_broker_acc))
                    {
                        var list = new List<TCTradeAdvAPILib.OrderSecurityItem>();
                        Setting.dict_orderSecurityItem[select_broker_acc] = list;
                    }
                }

                // Each value key and its _Enable key share one case, so either change sends the
                // current number together with the current checkbox state; IsChecked == true
                // treats an indeterminate box as disabled (0). The first four settings go to
                // ModifyTradeAlertItem and the last two to ModifyOrderSecurityItem, matching the
                // two collections LoadSetting reads them back from.
                switch (value_key)
                {
                    case "TradeAlert_Interval":
                    case "TradeAlert_Interval_Enable":
                        int tai_val = intUpDown_interval.Value.Value;
                        string tai_min = "";
                        int tai_enable = (checkBox_interval.IsChecked == true) ? 1 : 0;
                        string tai_key = "TradeAlert_Interval";
                        TradeAccount.self.ModifyTradeAlertItem(select_broker_acc, tai_val, tai_min, tai_enable, tai_key, select_symbol);
                        break;
                    case "TradeAlert_Frequency":
                    case "TradeAlert_Frequency_Enable":
                        int taf_val = 0;
                        // Frequency passes 0 as the number and carries its value in the text
                        // argument as "N/1000"; every other setting passes an empty text argument.
                        string taf_min = (intUpDown_frequency.Value.Value).ToString() + "/1000";
                        int taf_enable = (checkBox_frequency.IsChecked == true) ? 1 : 0;
                        string taf_key = "TradeAlert_Frequency";
                        TradeAccount.self.ModifyTradeAlertItem(select_broker_acc, taf_val, taf_min, taf_enable, taf_key, select_symbol);
                        break;
                    case "TradeAlert_TradesAlert":
                    case "TradeAlert_TradesAlert_Enable":
                        int tal_val = intUpDown_trades_alert.Value.Value;
                        string tal_min = "";
                        int tal_enable = (checkBox_trades_alert.IsChecked == true) ? 1 : 0;
                        string tal_key = "TradeAlert_TradesAlert";
                        TradeAccount.self.ModifyTradeAlertItem(select_broker_acc, tal_val, tal_min, tal_enable, tal_key, select_symbol);
                        break;
                    case "TradeAlert_TradesBlock":
                    case "TradeAlert_TradesBlock_Enable":
                        int tbl_val = intUpDown_trades_block.Value.Value;
                        string tbl_min = "";
                        int tbl_enable = (checkBox_trades_block.IsChecked == true) ? 1 : 0;
                        string tbl_key = "TradeAlert_TradesBlock";
                        TradeAccount.self.ModifyTradeAlertItem(select_broker_acc, tbl_val, tbl_min, tbl_enable, tbl_key, select_symbol);
                        break;
                    case "TradeAlert_OpenLimit":
                    case "TradeAlert_OpenLimit_Enable":
                        int ol_val = intUpDown_open_limit.Value.Value;
                        string ol_min = "";
                        int ol_enable = (checkBox_open_limit.IsChecked == true) ? 1 : 0;
                        string ol_key = "TradeAlert_OpenLimit";
                        TradeAccount.self.ModifyOrderSecurityItem(select_broker_acc, ol_val, ol_min, ol_enable, ol_key, select_symbol);
                        break;
                    case "TradeAlert_OcDelayTime":
                    case "TradeAlert_OcDelayTime_Enable":
                        int od_val = intUpDown_oc_delay_time.Value.Value;
                        string od_min = "";
                        int od_enable = (checkBox_oc_delay_time.IsChecked == true) ? 1 : 0;
                        string od_key = "TradeAlert_OcDelayTime";
                        TradeAccount.self.ModifyOrderSecurityItem(select_broker_acc, od_val, od_min, od_enable, od_key, select_symbol);
                        break;
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.SYS, this, ex.Message + "\r\n" + ex.StackTrace);
            }
        }

        /// <summary>
        /// Fills the six checkbox and up-down pairs for select_broker_acc and select_symbol. If the
        /// account has a trade alert item for the symbol, the values come from the stored items;
        /// otherwise they come from common properties with built-in defaults. It then runs
        /// ConfirmChange for each plain key, so the shown values are sent back through the same
        /// path a user edit takes.
        /// </summary>
        private void LoadSetting()//讀取警示條件
        {
            try
            {
                // Handlers are detached while the controls are set, because assigning Value raises
                // ValueChanged and would start a ConfirmChange for every assignment. Removing a
                // newly created delegate works because delegates compare equal by target and
                // method.
                checkBox_open_limit.Click -= new RoutedEventHandler(checkBox_open_limit_Click);
                checkBox_interval.Click -= new RoutedEventHandler(checkBox_interval_Click);
                checkBox_frequency.Click -= new RoutedEventHandler(checkBox_frequency_Click);
                checkBox_oc_delay_time.Click -= new RoutedEventHandler(checkBox_oc_delay_time_Click);
                checkBox_trades_alert.Click -= new RoutedEventHandler(checkBox_trades_alert_Click);
                checkBox_trades_block.Click -= new RoutedEventHandler(checkBox_trades_block_Click);

                intUpDown_open_limit.ValueChanged -= new RoutedPropertyChangedEventHandler<object>(intUpDown_open_limit_ValueChanged);
                intUpDown_interval.ValueChanged -= new RoutedPropertyChangedEventHandler<object>(intUpDown_interval_ValueChanged);
                intUpDown_frequency.ValueChanged -= new RoutedPropertyChangedEventHandler<object>(intUpDown_frequency_ValueChanged);
                intUpDown_oc_delay_time.ValueChanged -= new RoutedPropertyChangedEventHandler<object>(intUpDown_oc_delay_time_ValueChanged);
                intUpDown_trades_alert.ValueChanged -= new RoutedPropertyChangedEventHandler<object>(intUpDown_trades_alert_ValueChanged);
                intUpDown_trades_block.ValueChanged -= new RoutedPropertyChangedEventHandler<object>(intUpDown_trades_block_ValueChanged);

                // is_all stays true, meaning the shared values are shown, unless a trade alert
                // item of the account matches the symbol; order security items play no part in
                // this choice. For "ALL" the empty symbol always uses the shared values, while for
                // an account an item whose Symbol is the empty string also counts as a match.
                bool is_all = true;

                if (select_broker_acc == "ALL")
                {
                    // The button row is hidden for the shared "ALL" entry and shown for a specific
                    // account.
                    grid_buttons.Visibility = Visibility.Collapsed;
                }
                else
                {
                    grid_buttons.Visibility = Visibility.Visible;
                }

                if (TradeAccount.dict_tradeAlertItem.ContainsKey(select_broker_acc))
                {
                    if (select_broker_acc == "ALL")
                    {
                        var items = TradeAccount.dict_tradeAlertItem[select_broker_acc];
                        foreach (var item in items)
                        {
                            if (select_symbol != "")
                            {
                                if (item.Symbol == select_symbol)
                                {
                                    is_all = false;
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        var items = TradeAccount.dict_tradeAlertItem[select_broker_acc];
                        foreach (var item in items)
                        {
                            if (item.Symbol == select_symbol)
                            {
                                is_all = false;
                                break;
                            }
                        }
                    }
                }
                if (is_all)
                {
                    // Shared values and their defaults when unset: interval 200, frequency
                    // "5/1000", trades alert 1800, trades block 2000, open limit 10, OcDelayTime
                    // 200.
                    string interval = Func.GetAppCommonProperty("TradeAlert_Interval", "200").ToString();
                    string frequency = Func.GetAppCommonProperty("TradeAlert_Frequency", "5/1000").ToString();
                    string trades_alert = Func.GetAppCommonProperty("TradeAlert_TradesAlert", "1800").ToString();
                    string trades_block = Func.GetAppCommonProperty("TradeAlert_TradesBlock", "2000").ToString();
                    string open_limit = Func.GetAppCommonProperty("TradeAlert_OpenLimit", "10").ToString();
                    string oc_delay_time = Func.GetAppCommonProperty("TradeAlert_OcDelayTime", "200").ToString();

                    // Of the six flags, only trades alert and trades block default to enabled
                    // ("1").
                    string interval_enable = Func.GetAppCommonProperty("TradeAlert_Interval_Enable", "0").ToString();
                    string frequency_enable = Func.GetAppCommonProperty("TradeAlert_Frequency_Enable", "0").ToString();
                    string trades_alert_enable = Func.GetAppCommonProperty("TradeAlert_TradesAlert_Enable", "1").ToString();
                    string trades_block_enable = Func.GetAppCommonProperty("TradeAlert_TradesBlock_Enable", "1").ToString();
                    string open_limit_enable = Func.GetAppCommonProperty("TradeAlert_OpenLimit_Enable", "0").ToString();
                    string oc_delay_time_enable = Func.GetAppCommonProperty("TradeAlert_OcDelayTime_Enable", "0").ToString();

                    // Only the exact text "1" checks a box; any other stored text unchecks it.
                    if (interval_enable == "1")
                    {
                        checkBox_interval.IsChecked = true;
                    }
                    else
                    {
                        checkBox_interval.IsChecked = false;
                    }
                    if (frequency_enable == "1")
                    {
                        checkBox_frequency.IsChecked = true;
                    }
                    else
                    {
                        checkBox_frequency.IsChecked = false;
                    }
                    if (trades_alert_enable == "1")
                    {
                        checkBox_trades_alert.IsChecked = true;
                    }
                    else
                    {
                        checkBox_trades_alert.IsChecked = false;
                    }
                    if (trades_block_enable == "1")
                    {
                        checkBox_trades_block.IsChecked = true;
                    }
                    else
                    {
                        checkBox_trades_block.IsChecked = false;
                    }
                    if (open_limit_enable == "1")
                    {
                        checkBox_open_limit.IsChecked = true;
                    }
                    else
                    {
                        checkBox_open_limit.IsChecked = false;
                    }
                    if (oc_delay_time_enable == "1")
                    {
                        checkBox_oc_delay_time.IsChecked = true;
                    }
                    else
                    {
                        checkBox_oc_delay_time.IsChecked = false;
                    }

                    // A stored value that does not parse as an integer shows as 0, so "abc" or an
                    // empty text becomes 0.
                    int val = 0;
                    if (int.TryParse(interval, out val))
                    {
                        intUpDown_interval.Value = val;
                    }
                    else
                    {
                        intUpDown_interval.Value = 0;
                    }
                    // The number is read from the part before '/', so "5/1000" shows 5. Text
                    // without exactly one '/' leaves the up-down at its previous value, and a
                    // non-numeric first part shows 0.
                    var parse = frequency.Split('/');
                    if (parse.Length == 2)
                    {
                        if (int.TryParse(parse[0], out val))
                        {
                            intUpDown_frequency.Value = val;
                        }
                        else
                        {
                            intUpDown_frequency.Value = 0;
                        }
                    }
                    if (int.TryParse(trades_alert, out val))
                    {
                        intUpDown_trades_alert.Value = val;
                    }
                    else
                    {
                        intUpDown_trades_alert.Value = 0;
                    }
                    if (int.TryParse(trades_block, out val))
                    {
                        intUpDown_trades_block.Value = val;
                    }
                    else
                    {
                        intUpDown_trades_block.Value = 0;
                    }
                    if (int.TryParse(open_limit, out val))
                    {
                        intUpDown_open_limit.Value = val;
                    }
                    else
                    {
                        intUpDown_open_limit.Value = 0;
                    }
                    if (int.TryParse(oc_delay_time, out val))
                    {
                        intUpDown_oc_delay_time.Value = val;
                    }
                    else
                    {
                        intUpDown_oc_delay_time.Value = 0;
                    }
                }
                else
                {
                    // Items of other symbols are skipped, and each remaining item fills the first
                    // setting it fits, by its UserKey or, failing that, by which field is set. A
                    // later item for the same setting overwrites an earlier one. A setting with no
                    // matching item keeps whatever its controls showed before, since this branch
                    // resets nothing.
                    if (TradeAccount.dict_tradeAlertItem.ContainsKey(select_broker_acc))
                    {
                        var items = TradeAccount.dict_tradeAlertItem[select_broker_acc];
                        foreach (var item in items)
                        {
                            if (item.Symbol != select_symbol)//排除不同商品警示
                                continue;

                            if (item.UserKey == "TradeAlert_Interval" || (item.Interval > 0))//已成交檢查間隔
                            {
                                // An item whose Action is Define.ACTION.NEW does not fill the
                                // controls; it falls through to the next setting's test instead of
                                // ending with continue.
                                if (item.Action != (int)Define.ACTION.NEW)
                                {
                                    intUpDown_interval.Value = item.Interval;
                                    checkBox_interval.IsChecked = (item.Status == 1) ? true : false;
                                    continue;
                                }
                            }
                            // Matched by key or by a Frequency text other than "/". A text without
                            // '/' is skipped, and a non-numeric first part leaves the number
                            // unchanged but still sets the checkbox.
                            if (item.UserKey == "TradeAlert_Frequency" || (string.IsNullOrEmpty(item.Frequency) == false && item.Frequency != "" && item.Frequency != "/"))//更新報價頻率
                            {
                                if (item.Action != (int)Define.ACTION.NEW)
                                {
                                    var parse = item.Frequency.Split('/');
                                    if (parse.Length <= 1)
                                    {
                                        continue;
                                    }
                                    int val = 0;
                                    if (int.TryParse(parse[0], out val))
                                    {
                                        intUpDown_frequency.Value = val;
                                    }
                                    checkBox_frequency.IsChecked = (item.Status == 1) ? true : false;
                                    continue;
                                }
                            }
                            // Trades feeds two settings, told apart by ConditionType: 0 fills the
                            // trades-alert pair and 1 the trades-block pair.
                            if (item.UserKey == "TradeAlert_TradesAlert" || ((item.Trades > 0) && (item.ConditionType == 0)))//已成交量警示
                            {
                                if (item.Action != (int)Define.ACTION.NEW)
                                {
                                    intUpDown_trades_alert.Value = item.Trades;
                                    checkBox_trades_alert.IsChecked = (item.Status == 1) ? true : false;
                                    continue;
                                }
                            }
                            if (item.UserKey == "TradeAlert_TradesBlock" || ((item.Trades > 0) && (item.ConditionType == 1)))//已成交量下架
                            {
                                if (item.Action != (int)Define.ACTION.NEW)
                                {
                                    intUpDown_trades_block.Value = item.Trades;
                                    checkBox_trades_block.IsChecked = (item.Status == 1) ? true : false;
                                }
                            }
                        }
                    }

                    // Order security items for the symbol fill the open-limit and OcDelayTime
                    // pairs, using the same key-or-field matching and the same NEW rule.
                    if (Setting.dict_orderSecurityItem.ContainsKey(select_broker_acc))
                    {
                        var items = Setting.dict_orderSecurityItem[select_broker_acc];
                        foreach (var item in items)
                        {
                            if (item.Symbol != select_symbol)
                                continue;

                            if (item.UserKey == "TradeAlert_OpenLimit" || (item.OpenLimit > 0))
                            {
                                if (item.Action != (int)Define.ACTION.NEW)
                                {
                                    intUpDown_open_limit.Value = item.OpenLimit;
                                    checkBox_open_limit.IsChecked = (item.Status == 1) ? true : false;
                                    continue;
                                }
                            }
                            if (item.UserKey == "TradeAlert_OcDelayTime" || (item.OcDelayTime > 0))
                            {
                                if (item.Action != (int)Define.ACTION.NEW)
                                {
                                    intUpDown_oc_delay_time.Value = item.OcDelayTime;
                                    checkBox_oc_delay_time.IsChecked = (item.Status == 1) ? true : false;
                                }
                            }
                        }
                    }
                }

                // These run while the handlers are still detached, so they are the only
                // ConfirmChange runs for this reload. Each one also sends its checkbox state, so
                // the _Enable keys need no calls of their own. For "ALL" with no symbol they
                // rewrite the shared common properties; for an account they register it if it is
                // new and forward all six settings.
                ConfirmChange("TradeAlert_Interval");
                ConfirmChange("TradeAlert_Frequency");
                ConfirmChange("TradeAlert_TradesAlert");
                ConfirmChange("TradeAlert_TradesBlock");
                ConfirmChange("TradeAlert_OpenLimit");
                ConfirmChange("TradeAlert_OcDelayTime");

                // Reattached only after the pushes above, which restores updates driven by the
                // user.
                checkBox_open_limit.Click += new RoutedEventHandler(checkBox_open_limit_Click);
                checkBox_interval.Click += new RoutedEventHandler(checkBox_interval_Click);
                checkBox_frequency.Click += new RoutedEventHandler(checkBox_frequency_Click);
                checkBox_oc_delay_time.Click += new RoutedEventHandler(checkBox_oc_delay_time_Click);
                checkBox_trades_alert.Click += new RoutedEventHandler(checkBox_trades_alert_Click);
                checkBox_trades_block.Click += new RoutedEventHandler(checkBox_trades_block_Click);

                intUpDown_open_limit.ValueChanged += new RoutedPropertyChangedEventHandler<object>(intUpDown_open_limit_ValueChanged);
                intUpDown_interval.ValueChanged += new RoutedPropertyChangedEventHandler<object>(intUpDown_interval_ValueChanged);
                intUpDown_frequency.ValueChanged += new RoutedPropertyChangedEventHandler<object>(intUpDown_frequency_ValueChanged);
                intUpDown_oc_delay_time.ValueChanged += new RoutedPropertyChangedEventHandler<object>(intUpDown_oc_delay_time_ValueChanged);
                intUpDown_trades_alert.ValueChanged += new RoutedPropertyChangedEventHandler<object>(intUpDown_trades_alert_ValueChanged);
                intUpDown_trades_block.ValueChanged += new RoutedPropertyChangedEventHandler<object>(intUpDown_trades_block_ValueChanged);
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.SYS, this, ex.Message + "\r\n" + ex.StackTrace);
            }
        }

        /// <summary>
        /// Reacts to an account choice. The "+" entry opens SelectTradeAlertAccountWindow to pick
        /// an account, and any other entry rebuilds the product list for that account and reloads
        /// its settings. select_broker_acc is updated before any selection change below, so the
        /// nested LoadSetting calls already use the new account.
        /// </summary>
        void comboBox_account_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (comboBox_account.SelectedItem == null)
                {
                    return;
                }
                if (comboBox_account.SelectedItem != null)
                {
                    {
                        var item = comboBox_account.SelectedItem;
                        var comboBoxItem = item as ComboBoxItem;
                        if (comboBoxItem != null)
                        {
                            if (comboBoxItem.Tag != null)
                            {
                                // A non-ComboBoxItem or a null Tag keeps the previous account.
                                select_broker_acc = comboBoxItem.Tag.ToString();
                            }
                        }
                    }
                    if (select_broker_acc == "+")
                    {
                        SelectTradeAlertAccountWindow frm = new SelectTradeAlertAccountWindow();
                        frm.Owner = this;
                        frm.ShowDialog();
                        frm.Activate();
                        if (frm.DialogResult.HasValue)
                        {
                            if (frm.DialogResult.Value)
                            {
                                // An accepted dialog with a non-empty account selects that
                                // account's existing entry or inserts a new one; a rejected dialog
                                // or an empty account falls back to index 0. Each SelectedIndex
                                // change re-enters this handler with the chosen entry, which then
                                // loads it.
                                if (string.IsNullOrEmpty(frm.select_broker_acc) == false)
                                {
                                    int index = -1;
                                    foreach (var item in comboBox_account.Items)
                                    {
                                        var comboBoxItem = item as ComboBoxItem;
                                        if (comboBoxItem != null)
                                        {
                                            if (comboBoxItem.Tag.ToString() == frm.select_broker_acc)
                                            {
                                                index = comboBox_account.Items.IndexOf(item);
                                                break;
                                            }
                                        }
                                    }
                                    if (index < 0)
                                    {
                                        ComboBoxItem item = new ComboBoxItem();
                                        item.Content = frm.select_account_name;
                                        item.Tag = frm.select_broker_acc;
                                        // Inserting at Count - 1 places the new account just
                                        // before the last entry, so with ALL, A, + a new account B
                                        // gives ALL, A, B, +.
                                        index = comboBox_account.Items.Count - 1;
                                        comboBox_account.Items.Insert(index, item);
                                        comboBox_account.SelectedIndex = index;
                                    }
                                    else
                                    {
                                        comboBox_account.SelectedIndex = index;
                                    }
                                }
                                else
                                {
                                    comboBox_account.SelectedIndex = 0;
                                }
                            }
                            else
                            {
                                comboBox_account.SelectedIndex = 0;
                            }
                        }

                    }
                    else
                    {
                        // The selection is cleared first, so the removals below start with no
                        // selected entry. Entries whose Tag is the empty string are kept and all
                        // others removed, iterating a copied list because Items changes inside the
                        // loop.
                        listBox_product.SelectedIndex = -1;
                        foreach (ListBoxItem item in listBox_product.Items.Cast<ListBoxItem>().ToList())
                        {
                            if (item.Tag.ToString() != "")
                            {
                                listBox_product.Items.Remove(item);
                            }
                        }
                        // Selecting index 0 runs listBox_product_SelectionChanged, and so a
                        // LoadSetting, for the first kept entry before the account's symbols are
                        // added.
                        listBox_product.SelectedIndex = 0;

                        // Adds each symbol of the account's stored list once, showing its name
                        // from dict_product_name when known and the symbol itself otherwise.
                        if (TradeAccount.dict_tradeAlertSymbolList.ContainsKey(select_broker_acc))
                        {
                            var list = TradeAccount.dict_tradeAlertSymbolList[select_broker_acc];
                            foreach (var symbol in list)
                            {
                                int index = -1;
                                foreach (ListBoxItem item in listBox_product.Items)
                                {
                                    if (item.Tag.ToString() == symbol)
                                    {
                                        index = listBox_product.Items.IndexOf(item);
                                        break;
                                    }
                                }
                                if (index < 0)
                                {
                                    ListBoxItem item = new ListBoxItem();
                                    item.Foreground = Brushes.White;
                                    item.Content = symbol;
                                    if (dict_product_name.ContainsKey(symbol))
                                    {
                                        item.Content = dict_product_name[symbol];
                                    }
                                    item.Tag = symbol;
                                    listBox_product.Items.Add(item);
                                }
                            }
                        }
                        // Runs LoadSetting for the current selection after the rebuild, in
                        // addition to the run triggered by selecting index 0 above.
                        LoadSetting();
                    }
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.SYS, this, ex.Message + "\r\n" + ex.StackTrace);
            }
        }

        private void image_delete_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Rebuilds the account entries. Only the "ALL" and "+" entries are kept, then one entry is
        /// inserted for each non-blank key in TradeAccount.list_tradeAlertAccount that has a name
        /// in TradeAccount.dict_showName; accounts without a name are not listed.
        /// </summary>
        public void Reload()
        {
            try
            {
                // Setting -1 and then 0 forces a selection change even when index 0 is already
                // selected, so comboBox_account_SelectionChanged loads the first entry; this
                // happens before the account entries are rebuilt.
                comboBox_account.SelectedIndex = -1;
                comboBox_account.SelectedIndex = 0;
                foreach (ComboBoxItem item in comboBox_account.Items.Cast<ComboBoxItem>().ToList())
                {
                    if (item.Tag.ToString() != "ALL" && item.Tag.ToString() != "+")
                    {
                        comboBox_account.Items.Remove(item);
                    }
                }
                foreach (var item1 in TradeAccount.list_tradeAlertAccount)
                {
                    if (item1.Trim() != "")
                    {
                        ComboBoxItem item = new ComboBoxItem();
                        item.Tag = item1;
                        if (TradeAccount.dict_showName.ContainsKey(item1))
                        {
                            item.Content = TradeAccount.dict_showName[item1];
                            // Each insert goes to index 1, directly after the first entry, so the
                            // listed order is reversed: with ALL first and + last, accounts A, B
                            // give ALL, B, A, +.
                            comboBox_account.Items.Insert(1, item);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.SYS, this, ex.Message + "\r\n" + ex.StackTrace);
            }
        }

        void RiskSettingWindow_Loaded(object sender, RoutedEventArgs e)
        {
            Reload();
        }

        /// <summary>
        /// Cancelling the close and hiding keeps the instance alive for reuse; this path never
        /// closes the window.
        /// </summary>
        void RiskSettingWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            Hide();
            e.Cancel = true;
        }
        /// <summary>
        /// Wires the template's PART_Close button to hide the window and its PART_TITLEBAR border
        /// to drag it; a part missing from the template is skipped.
        /// </summary>
        public override void OnApplyTemplate()
        {
            var btnClose = GetTemplateChild("PART_Close") as Button;
            if (btnClose != null)
            {
                btnClose.Click += new RoutedEventHandler(btn_close_Click);
            }

            var titleBar = GetTemplateChild("PART_TITLEBAR") as Border;
            if (titleBar != null)
            {
                titleBar.MouseLeftButtonDown += new MouseButtonEventHandler(bdr_MouseLeftButtonDown);
            }

        }

        void btn_close_Click(object sender, RoutedEventArgs e)
        {
            Hide();
        }

        /// <summary>
        /// DragMove moves the window for as long as the left button stays pressed on the title bar.
        /// </summary>
        void bdr_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        /// <summary>
        /// Up-down handlers pass the plain value key. Apart from OcDelayTime, each one also wraps
        /// the call in its own log-and-continue catch, although ConfirmChange already catches
        /// internally.
        /// </summary>
        void intUpDown_interval_ValueChanged(object sender, RoutedPropertyChangedEventArgs<Object> e)
        {
            try
            {
                ConfirmChange("TradeAlert_Interval");
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.SYS, this, ex.Message + "\r\n" + ex.StackTrace);
            }
        }

        void intUpDown_frequency_ValueChanged(object sender, RoutedPropertyChangedEventArgs<Object> e)
        {
            try
            {
                ConfirmChange("TradeAlert_Frequency");
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.SYS, this, ex.Message + "\r\n" + ex.StackTrace);
            }
        }

        void intUpDown_trades_alert_ValueChanged(object sender, RoutedPropertyChangedEventArgs<Object> e)
        {
            try
            {
                ConfirmChange("TradeAlert_TradesAlert");
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.SYS, this, ex.Message + "\r\n" + ex.StackTrace);
            }
        }

        void intUpDown_trades_block_ValueChanged(object sender, RoutedPropertyChangedEventArgs<Object> e)
        {
            try
            {
                ConfirmChange("TradeAlert_TradesBlock");
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.SYS, this, ex.Message + "\r\n" + ex.StackTrace);
            }
        }

        void intUpDown_open_limit_ValueChanged(object sender, RoutedPropertyChangedEventArgs<Object> e)
        {
            try
            {
                ConfirmChange("TradeAlert_OpenLimit");
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.SYS, this, ex.Message + "\r\n" + ex.StackTrace);
            }
        }

        void intUpDown_oc_delay_time_ValueChanged(object sender, RoutedPropertyChangedEventArgs<Object> e)
        {
            ConfirmChange("TradeAlert_OcDelayTime");
        }

        /// <summary>
        /// Opens the product selection dialog modally, reusing RiskSettingProductSelectWindow.self
        /// when it is set and creating a new window otherwise. The window hosting this control
        /// becomes its parent_win and Owner. No result is read here; this class adds product
        /// entries only in OnFrameworkMessageEx and in the account rebuild.
        /// </summary>
        private void btn_add_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                RiskSettingProductSelectWindow win_product = null;
                if (RiskSettingProductSelectWindow.self == null)
                {
                    win_product = new RiskSettingProductSelectWindow();
                }
                else
                {
                    win_product = RiskSettingProductSelectWindow.self;
                }
                Window parent_win = Window.GetWindow(this);
                win_product.parent_win = parent_win;
                win_product.Owner = parent_win;
                win_product.ShowDialog();
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.SYS, this, ex.Message + "\r\n" + ex.StackTrace);
            }
        }

        /// <summary>
        /// Removes the selected product from the current account: its list entry, its trade alert
        /// and order security items through TradeAccount.self, and its place in the account's
        /// symbol list. The empty-symbol entry cannot be removed. Selection then moves to the entry
        /// before it, or to index 0 when the removed entry was first; for example, removing index 3
        /// selects 2.
        /// </summary>
        private void btn_remove_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (select_symbol == "")
                {
                    return;
                }

                int index = 0;
                foreach (ListBoxItem item in listBox_product.Items.Cast<ListBoxItem>().ToList())
                {
                    if (item.Tag.ToString() == select_symbol)
                    {
                        // Removing the selected entry clears the selection, and
                        // listBox_product_SelectionChanged returns on null, so select_symbol still
                        // names the removed symbol for the deletions below.
                        index = listBox_product.Items.IndexOf(item) - 1;
                        listBox_product.Items.Remove(item);
                    }
                }

                // Deletion is keyed by select_broker_acc, so the symbol's items are removed only
                // for the account currently shown.
                if (TradeAccount.dict_tradeAlertItem.ContainsKey(select_broker_acc))
                {
                    foreach (var items in TradeAccount.dict_tradeAlertItem[select_broker_acc])
                    {
                        if (items.Symbol == select_symbol)
                        {
                            TradeAccount.self.DeleteTradeAlertItem(items);
                        }
                    }
                }
                if (Setting.dict_orderSecurityItem.ContainsKey(select_broker_acc))
                {
                    foreach (var item in Setting.dict_orderSecurityItem[select_broker_acc])
                    {
                        if (item.Symbol == select_symbol)
                        {
                            TradeAccount.self.DeleteOrderSecurity(item);
                        }
                    }
                }
                // The symbol also leaves the stored list, so the next rebuild of this account's
                // product entries no longer shows it.
                if (TradeAccount.dict_tradeAlertSymbolList.ContainsKey(select_broker_acc) && TradeAccount.dict_tradeAlertSymbolList[select_broker_acc].Contains(select_symbol))
                {
                    TradeAccount.dict_tradeAlertSymbolList[select_broker_acc].Remove(select_symbol);
                }

                // The selection change comes last because it runs LoadSetting and may replace
                // select_symbol, which the deletions above depend on.
                if (index >= 0)
                {
                    listBox_product.SelectedIndex = index;
                }
                else
                {
                    listBox_product.SelectedIndex = 0;
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.SYS, this, ex.Message + "\r\n" + ex.StackTrace);
            }
        }

        /// <summary>
        /// Framework message callback that handles only the "APPM_AddRiskProduct" group. MsgData is
        /// "symbol,name": an existing entry with that symbol is selected, and otherwise a new entry
        /// showing the name and tagged with the symbol is added and selected. For example, "S,Name"
        /// adds an entry Name tagged S. Data without a comma fails at parse[1] only when no entry
        /// matches, and that exception is logged.
        /// </summary>
        public void OnFrameworkMessageEx(object sender, Define.MessageType MsgType, object MsgData, object Group)
        {
            try
            {
                if (Group.ToString() == "APPM_AddRiskProduct")
                {
                    var parse = MsgData.ToString().Split(',');
                    var index = -1;
                    foreach (ListBoxItem item in listBox_product.Items)
                    {
                        if (item.Tag.ToString() == parse[0])
                        {
                            index = listBox_product.Items.IndexOf(item);
                            break;
                        }
                    }
                    if (index >= 0)
                    {
                        listBox_product.SelectedIndex = index;
                    }
                    else
                    {
                        ListBoxItem item = new ListBoxItem();
                        item.Foreground = Brushes.White;
                        item.Content = parse[1];
                        item.Tag = parse[0];
                        listBox_product.Items.Add(item);
                        // Selecting the new entry runs LoadSetting, whose ConfirmChange calls
                        // record the symbol in the stored symbol lists.
                        listBox_product.SelectedItem = item;
                    }
                }

            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.SYS, this, ex.Message + "\r\n" + ex.StackTrace);
            }
        }

        /// <summary>
        /// Escape hides the window, the same as the close button.
        /// </summary>
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                Hide();
            }
        }
    }
}
