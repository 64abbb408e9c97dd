/*
 * A WPF user control that shows one trading account's details and lets the user log in or out,
 * change the password, remember the password, turn on auto-login and mark the account for
 * automatic settlement checks. The caller fills the public fields (broker ids, account, names,
 * status, BrokerType) and then calls UpdateAccountInfo, which rebuilds the broker selector, the
 * sub-account list and every button state on the dispatcher thread. Selecting a broker in the
 * selector sets select_brokerID and restores the auto-connect and password state for that broker
 * and account pair. Account state is shared through static lists on MainContent and TradeAccount,
 * and MainContent.TradeAccountAPI does the actual login, logout, auto-login and password storage.
 * Keys are built as "brokerId-account" for the remember-password, settlement and margin lists, and
 * as "brokerId,account" for the sub-account table.
 */
namespace APPManager.SystemManager
{
    using Prop = I4Framework.Prop;
    using Func = I4Framework.Func;

    using System;
    using System.IO;
    using System.Timers;
    using System.Windows;
    using System.Windows.Controls;
    using System.Collections.Generic;
    using System.Text.RegularExpressions;
    using System.Windows.Threading;
    using System.Collections.ObjectModel;
    using System.Windows.Input;
    using I4Framework;

    public partial class AccountInfoPage : System.Windows.Controls.UserControl
    {
        #region 欄位
        /// <summary>
        /// Overwritten by each new instance in the constructor, so it always refers to the most
        /// recently constructed page.
        /// </summary>
        public static AccountInfoPage self;        // 靜態實體
        /// <summary>
        /// Drives the three display branches in UpdateAccountInfo, and DoLogInOut logs out only
        /// when it is 2.
        /// </summary>
        public int status = 0;              // 口座狀態 0:Logout, 1:Logining, 2:Logined
        /// <summary>
        /// Only the value 1 reveals the settlement controls for a logged-in account; any other
        /// value hides all four of them.
        /// </summary>
        public int BrokerType;
        /// <summary>
        /// Cleared by GoPreviousPage when leaving the page; nothing else in this class reads it.
        /// </summary>
        public AccountListItem accountListItem = null;
        /// <summary>
        /// Bound once as the data grid's ItemsSource, so UpdateAccountInfo only clears and refills
        /// this same collection and the grid follows through change notifications.
        /// </summary>
        public ObservableCollection<MarginAccountItem>    marginAccountItems     = new ObservableCollection<MarginAccountItem>();
        /// <summary>
        /// The broker id chosen in the connection selector, set by comboBox_conn_SelectionChanged;
        /// a value set before UpdateAccountInfo runs picks which item is selected first.
        /// </summary>
        public string select_brokerID = "";
        /// <summary>
        /// May hold several broker ids separated by commas, one selector item each; the
        /// auto-settlement key uses this whole string, so brokerID "A,B" with account "123" gives
        /// the key "A,B-123".
        /// </summary>
        public string brokerID = "";
        public string brokerName = "";
        public string account = "";
        public string accountName = "";
        /// <summary>
        /// Holds the last password read by RestorePassword or typed at login; UpdateAccountInfo
        /// shows it in the password box when the account is logged in.
        /// </summary>
        public string password = "";
        /// <summary>
        /// "Algo" or empty hides the sub-account grid and decides which control of each paired set
        /// (autoCheck or autoCheck2, settlement or settlement2, changePwd or changePwd2)
        /// UpdateAccountInfo reveals.
        /// </summary>
        private string LoginWindowKey = "";
        #endregion

        #region 建構子
        public AccountInfoPage()
        {
            InitializeComponent();
            self = this; // 設定靜態實體

            // V2
            if (MainContent.NewAppManager == "1" || MainContent.NewAppManager == "2")
            {
                // For NewAppManager "1" or "2", the group box frame is replaced by a title text
                // and a back image, and the first grid row sizes itself to the title.
                this.groupBox.Visibility = System.Windows.Visibility.Collapsed;
                this.scrollViewer.Margin = new Thickness(0);
                this.text_title.Visibility = System.Windows.Visibility.Visible;
                this.image_back.Visibility = System.Windows.Visibility.Visible;
                this.btn_back.Margin = new Thickness(0, 12, 20, -10);
                this.grid.RowDefinitions[0].Height = new GridLength(1, GridUnitType.Auto);
            }

            // 註冊事件
            this.image_back.MouseLeftButtonUp += new MouseButtonEventHandler(image_back_MouseLeftButtonUp);
            // Both buttons of the settlement pair and of the change-password pair share one
            // handler each; UpdateAccountInfo makes at most one of each pair visible depending on
            // LoginWindowKey.
            this.btn_back.Click += new RoutedEventHandler(btn_back_Click);
            this.text_password.KeyDown += new System.Windows.Input.KeyEventHandler(text_password_KeyDown);
            this.btn_settlement.Click += new RoutedEventHandler(btn_settlement_Click);
            this.btn_settlement2.Click += new RoutedEventHandler(btn_settlement_Click);
            this.btn_login.Click += new RoutedEventHandler(btn_login_Click);
            this.btn_logout.Click += new RoutedEventHandler(btn_logout_Click);
            this.btn_changePwd.Click += new RoutedEventHandler(btn_changePwd_Click);
            this.btn_changePwd2.Click += new RoutedEventHandler(btn_changePwd_Click);
            this.checkBox_rememberPwd.Click += new RoutedEventHandler(checkBox_rememberPwd_Click);
            this.checkBox_autoConnect.Click += new RoutedEventHandler(checkBox_autoConnect_Click);
            this.comboBox_conn.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(comboBox_conn_SelectionChanged);
            this.comboBox_conn.MouseLeftButtonDown += new MouseButtonEventHandler(comboBox_conn_MouseLeftButtonDown);
            this.comboBox_conn.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(comboBox_conn_PreviewMouseLeftButtonDown);
            this.checkBox_autoCheck.Click += new RoutedEventHandler(checkBox_autoCheck_Click);
            this.checkBox_autoCheck2.Click += new RoutedEventHandler(checkBox_autoCheck_Click);

            // Bound before any data arrives; later Clear and Add calls on the collection update
            // the grid without rebinding.
            this.dataGrid_account.ItemsSource = marginAccountItems;

            // Defaults to an empty string when unset, and the empty value is treated the same as
            // "Algo" below.
            LoginWindowKey = Func.GetAppGlobalPermanentData("LoginWindowKey", "", false);

            // 衍生商品板
            // AppManager Algo 版，目前下單不需要設定帳號，所以隱藏
            if (LoginWindowKey == "Algo" || LoginWindowKey == "")
            {
                this.textBlock_accountList.Visibility = System.Windows.Visibility.Collapsed;
                this.dataGrid_account.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        private void btn_changePwd_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The main window is grayed while the modal dialog is open.
                MainContent.GrayWindow(true);
                DialogWindow_ChangePassword DialogW = new DialogWindow_ChangePassword(0);
                // The dialog receives a label of the form brokerName:brokerId-account, e.g.
                // "X:A-123".
                DialogW.broker_account = brokerName + ":" + select_brokerID + "-" + account;
                DialogW.Title = Func.GetResource("APPM.k1910", "Change Password").ToString();
                DialogW.text_title.Text = DialogW.Title;
                DialogW.ShowInTaskbar = false;
                DialogW.ShowDialog();
                // The gray overlay is removed only when the dialog closes with a non-null
                // DialogResult.
                if(DialogW.DialogResult != null)
                {
                    MainContent.GrayWindow(false);
                }
            }
            catch (Exception error)
            {
                Func.SystemLogger(Define.LogStatus.ERROR, this, error.Message + Environment.NewLine + error.StackTrace);
            }
        }

        bool m_updatePassword = true;
        private void comboBox_conn_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            m_updatePassword = true;
        }

        private void comboBox_conn_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            m_updatePassword = true;
        }

        private void image_back_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            GoPreviousPage();
        }

        /// <summary>
        /// 是否自動結算
        /// </summary>
        private void checkBox_autoCheck_Click(object sender, RoutedEventArgs e)
        {
            // Whichever of the two checkboxes is visible and checked decides; a hidden checkbox is
            // ignored even if it is checked, because UpdateAccountInfo shows only one of the pair.
            try
            {
                // 是自動結算
                if((this.checkBox_autoCheck.Visibility == System.Windows.Visibility.Visible && this.checkBox_autoCheck.IsChecked == true) ||
                   (this.checkBox_autoCheck2.Visibility == System.Windows.Visibility.Visible && this.checkBox_autoCheck2.IsChecked == true))
                {
                    // The Contains checks keep the key at most once in the list, so repeated
                    // clicks never add duplicates.
                    if (!MainContent.list_autoCheckSettlement_account.Contains(brokerID + "-" + account))
                    {
                        MainContent.list_autoCheckSettlement_account.Add(brokerID + "-" + account);
                    }
                }
                else // 不是自動結算
                {
                    if (MainContent.list_autoCheckSettlement_account.Contains(brokerID + "-" + account))
                    {
                        MainContent.list_autoCheckSettlement_account.Remove(brokerID + "-" + account);
                    }
                }

                // 寫入檔案
                string filename = Prop.AppUsersRootPath + "DontShowSettlementMsg.txt";
                // The file is opened in overwrite mode and the full in-memory list is written one
                // key per line, so after each click the file mirrors the list.
                StreamWriter sw = new StreamWriter(filename);
                foreach (string s in MainContent.list_autoCheckSettlement_account)
                {
                    sw.WriteLine(s);
                }
                sw.Close();
            }
            catch (Exception error)
            {
                Func.SystemLogger(Define.LogStatus.ERROR, this, error.Message + Environment.NewLine + error.StackTrace);
            }
        }

        /// <summary>
        /// 密碼輸入完按下ENTER即可登入
        /// </summary>
        private void text_password_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Enter runs the same action as the visible button, so on a logged-in account (status
            // 2) it logs out instead of logging in.
            if(e.Key == System.Windows.Input.Key.Return)
            {
                DoLogInOut();
            }
        }

        /// <summary>
        /// 券商連線選擇
        /// </summary>
        private void comboBox_conn_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // A negative index means nothing is selected, which happens for example while
                // UpdateAccountInfo clears the items; in that case nothing is changed.
                if(this.comboBox_conn.SelectedIndex >= 0)
                {
                    ComboBoxItem item = comboBox_conn.SelectedItem as ComboBoxItem;
                    // The Tag holds the raw broker id that UpdateAccountInfo stored, not the
                    // display name.
                    this.select_brokerID = item.Tag.ToString();

                    //處理記憶密碼Check狀態
                    if(select_brokerID.ToUpper().StartsWith("ALGO"))
                    {
                        // Ids are matched after ToUpper, so "algo1" and "ALGO1" both hide the
                        // password area and the remember-password checkbox.
                        this.checkBox_rememberPwd.Visibility = System.Windows.Visibility.Collapsed;
                        this.border_password.Visibility = System.Windows.Visibility.Collapsed;
                        this.line_loginout.Visibility = System.Windows.Visibility.Collapsed;
                    }
                    else
                    {
                        this.checkBox_rememberPwd.Visibility = System.Windows.Visibility.Visible;
                        this.border_password.Visibility = System.Windows.Visibility.Visible;
                        this.line_loginout.Visibility = System.Windows.Visibility.Visible;
                    }
                    // Auto-connect is restored before the password, and RestorePassword may read
                    // the same auto-login flag again to decide the remember-password state.
                    RestoreIsAutoConnect();
                    RestorePassword();
                    // When no password was restored, the password area is shown again even for an
                    // ALGO broker, so the user can still type one.
                    if(this.text_password.Password == "")
                    {
                        this.border_password.Visibility = System.Windows.Visibility.Visible;
                        this.line_loginout.Visibility = System.Windows.Visibility.Visible;
                    }
                }
            }
            catch (Exception error)
            {
                Func.SystemLogger(Define.LogStatus.ERROR, this, error.Message + Environment.NewLine + error.StackTrace);
            }
        }

        /// <summary>
        /// 自動連線
        /// </summary>
        private void checkBox_autoConnect_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Checking auto-connect also forces remember-password on and adds the key, saving
                // only when it was not already listed; unchecking only clears auto-login and
                // leaves the remembered password alone.
                if(this.checkBox_autoConnect.IsChecked == true)
                {
                    this.checkBox_rememberPwd.IsChecked = true;
                    if (!MainContent.list_broker_acc_remember_pwd.Contains(select_brokerID + "-" + account))
                    {
                        MainContent.list_broker_acc_remember_pwd.Add(select_brokerID + "-" + account);
                        MainContent.SaveTradeAccountRememberPwd();
                    }
                    MainContent.TradeAccountAPI.SetAutoLogin(select_brokerID, account, 1);
                }
                else
                {
                    MainContent.TradeAccountAPI.SetAutoLogin(select_brokerID, account, 0);
                }
            }
            catch (Exception error)
            {
                Func.SystemLogger(Define.LogStatus.ERROR, this, error.Message + Environment.NewLine + error.StackTrace);
            }
        }

        /// <summary>
        /// 記憶密碼
        /// </summary>
        private void checkBox_rememberPwd_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only unchecking acts here; a checked box is recorded by DoLogInOut at the next
                // login.
                if(this.checkBox_rememberPwd.IsChecked == false)
                {
                    if (MainContent.list_broker_acc_remember_pwd.Contains(select_brokerID + "-" + account))
                    {
                        MainContent.list_broker_acc_remember_pwd.Remove(select_brokerID + "-" + account);
                        MainContent.SaveTradeAccountRememberPwd();
                    }

                    // Forgetting the password also turns off auto-login and asks the API to reset
                    // the stored password for this broker and account.
                    this.checkBox_autoConnect.IsChecked = false;
                    MainContent.TradeAccountAPI.SetAutoLogin(select_brokerID, account, 0);
                    MainContent.TradeAccountAPI.ResetAccountPassword(select_brokerID, account); 
                }
            }
            catch (Exception error)
            {
                Func.SystemLogger(Define.LogStatus.ERROR, this, error.Message + Environment.NewLine + error.StackTrace);
            }
        }

        /// <summary>
        /// 登出
        /// </summary>
        private void btn_logout_Click(object sender, RoutedEventArgs e)
        {
            DoLogInOut();
        }

        /// <summary>
        /// 登入
        /// </summary>
        private void btn_login_Click(object sender, RoutedEventArgs e)
        {
            DoLogInOut();
        }

        /// <summary>
        /// 結算
        /// </summary>
        private void btn_settlement_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The key string is select_brokerID-account, e.g. "A-123"; it is added to the list
                // once and passed to the settlement window.
                string url = select_brokerID + "-" + account;

                if (!MainContent.list_do_not_show_margin_center_url.Contains(url))
                {
                    MainContent.list_do_not_show_margin_center_url.Add(url);
                }
                MainContent.self.ShowSettlementWindow(url);
            }
            catch (Exception error)
            {
                Func.SystemLogger(Define.LogStatus.ERROR, this, error.Message + Environment.NewLine + error.StackTrace);
            }
        }
        #endregion

        #region -----函式區-----
        /// <summary>
        /// Leaves the account page by putting page3 back into the hosting content; the host is
        /// SystemSettingPage's Context in modes "1" and "2", otherwise MainContent's Context.
        /// </summary>
        private void GoPreviousPage()
        {
            try
            {
                accountListItem = null;

                // V2
                if (MainContent.NewAppManager == "1" || MainContent.NewAppManager == "2")
                {
                    SystemSettingPage.self.Context.Content = MainContent.page3;
                }
                else
                {
                    MainContent.self.Context.Content = MainContent.page3;
                }
            }
            catch (Exception error)
            {
                Func.SystemLogger(Define.LogStatus.ERROR, this, error.Message + Environment.NewLine + error.StackTrace);
            }
        }

        private void btn_back_Click(object sender, RoutedEventArgs e)
        {
            GoPreviousPage();
        }

        /// <summary>
        /// Runs each time the control loads and refreshes all displayed state from the shared lists
        /// and the API.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // V2
                if (MainContent.NewAppManager == "2")
                {
                    // In mode "2" the page's own back button is hidden and the main window's back
                    // button is enabled instead.
                    this.btn_back.Visibility = System.Windows.Visibility.Collapsed;
                    MainContent.self.EnableBackButton(true);
                }

                // All four settlement controls are hidden here first; UpdateAccountInfo's queued
                // work runs afterwards and reveals only the ones that apply.
                this.checkBox_autoCheck.Visibility = System.Windows.Visibility.Collapsed;
                this.btn_settlement.Visibility = System.Windows.Visibility.Collapsed;
                this.checkBox_autoCheck2.Visibility = System.Windows.Visibility.Collapsed;
                this.btn_settlement2.Visibility = System.Windows.Visibility.Collapsed;

                // The remembered-password list is reloaded before UpdateAccountInfo's queued work
                // reads it.
                MainContent.ReadTradeAccountRememberPwd();
                this.UpdateAccountInfo(); // 顯示畫面上的資料

                // 自動查帳 初始值
                if (MainContent.list_autoCheckSettlement_account.Contains(brokerID + "-" + account))
                {
                    this.checkBox_autoCheck.IsChecked = true;
                    this.checkBox_autoCheck2.IsChecked = true;
                }
                else
                {
                    this.checkBox_autoCheck.IsChecked = false;
                    this.checkBox_autoCheck2.IsChecked = false;
                }


            }
            catch(Exception error)
            {
                Func.SystemLogger(Define.LogStatus.ERROR, this, error.Message + Environment.NewLine + error.StackTrace);
            }
        }

        public void UpdateAccountInfo(bool updatePassword = false)
        {
            // Only stores the flag; the rest of the work is queued below.
            m_updatePassword = updatePassword;
            // The update is posted with BeginInvoke, so it runs on the control's dispatcher thread
            // and this method returns before the screen changes; any exception inside is logged
            // rather than thrown to the caller.
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Threading.ThreadStart(() =>
            {
                try
                {
                    // The change-password buttons start hidden and come back only for a logged-in
                    // account whose broker allows password changes.
                    this.btn_changePwd.Visibility = System.Windows.Visibility.Collapsed;
                    this.btn_changePwd2.Visibility = System.Windows.Visibility.Collapsed;

                    // The header joins the main window's btn5 caption, the account name and the
                    // broker name in full-width parentheses, e.g. "Settings > Acc1（BrokerA）".
                    this.groupBox.Header = MainContent.self.btn5.Content.ToString() + " > " + accountName + "（" + brokerName + "）";
                    this.text_title.Text = this.groupBox.Header.ToString();
                    this.text_account.Text = accountName;
                    if (status == 1) this.btn_login.Content = Func.GetResource("SM.k123", "Loging in");
                    else this.btn_login.Content = Func.GetResource("SM.k110", "Log in");

                    // 券商連線下拉選單
                    string[] array = brokerID.Split(',');
                    // The selector is shown only for more than one broker id; with a single id,
                    // e.g. "A", it stays hidden but still gets one item, which is selected so
                    // select_brokerID is set.
                    if (array.Length > 1)
                    {
                        grid_conn.Visibility = System.Windows.Visibility.Visible;
                        border_conn.Visibility = System.Windows.Visibility.Visible;
                        line_conn.Visibility = System.Windows.Visibility.Visible;
                    }
                    else
                    {
                        grid_conn.Visibility = System.Windows.Visibility.Collapsed;
                        border_conn.Visibility = System.Windows.Visibility.Collapsed;
                        line_conn.Visibility = System.Windows.Visibility.Collapsed;
                    }
                    // Clearing leaves no selection, so setting SelectedIndex below always raises
                    // SelectionChanged, and that handler updates select_brokerID and restores the
                    // password before the code below uses them.
                    this.comboBox_conn.Items.Clear();
                    int index = -1;
                    for (int i = 0; i < array.Length; i++)
                    {
                        ComboBoxItem item = new ComboBoxItem();
                        // Known ids show their display name from dict_broker_name; unknown ids
                        // show the raw id.
                        if (TradeAccount.dict_broker_name.ContainsKey(array[i]))
                        {
                            item.Content = TradeAccount.dict_broker_name[array[i]];
                        }
                        else
                        {
                            item.Content = array[i];
                        }
                        item.Tag = array[i];

                        // 初始化時有設定券商ID
                        if (select_brokerID != "" && select_brokerID == array[i])
                        {
                            // Remembers the position of a preset select_brokerID; if that id is
                            // not in the list, the first item is selected instead.
                            index = i;
                        }

                        this.comboBox_conn.Items.Add(item);
                    }
                    if (this.comboBox_conn.Items.Count > 0)
                    {
                        if (index >= 0)
                        {
                            this.comboBox_conn.SelectedIndex = index;
                        }
                        else
                        {
                            this.comboBox_conn.SelectedIndex = 0;
                        }
                    }

                    // 顯示底下的子帳號清單
                    marginAccountItems.Clear();
                    // Both sub-account displays are emptied, and the scroll viewer is hidden until
                    // new rows are added.
                    stackPanel.Children.Clear();
                    scrollViewer_accountList.Visibility = System.Windows.Visibility.Collapsed;

                    // 口座身份顯示
                    if (status == 2)
                    {
                        // Logged in: the stored password is shown read-only, only logout is
                        // enabled and the remember-password checkbox is locked.
                        this.btn_login.Visibility = System.Windows.Visibility.Collapsed;
                        this.btn_logout.Visibility = System.Windows.Visibility.Visible;
                        this.text_password.Password = password;
                        this.text_password.IsEnabled = false;
                        this.btn_login.IsEnabled = false;
                        this.btn_logout.IsEnabled = true;
                        this.checkBox_rememberPwd.IsEnabled = false;

                        // 擁有子帳號清單
                        if (TradeAccount.hash_trade_account.ContainsKey(select_brokerID + "," + account))
                        {
                            // Each entry is a comma-separated string; an entry with fewer than
                            // four fields throws IndexOutOfRangeException, which the outer catch
                            // logs, and the rest of the update is skipped.
                            List<string> list = TradeAccount.hash_trade_account[select_brokerID + "," + account] as List<string>;
                            for (int i = 0; i < list.Count; i++)
                            {
                                // split=[account],[name],[type],[status]
                                string[] split = list[i].Split(',');

                                // 顯示方式變更
                                if (LoginWindowKey != "Algo" && LoginWindowKey != "")
                                {
                                    // Outside Algo mode the rows go to the data grid with the
                                    // "DGG_" prefix removed, e.g. "DGG_12345" becomes "12345".
                                    marginAccountItems.Add(new MarginAccountItem(split[0].Replace("DGG_", ""), split[1], split[2], split[3]));
                                }
                                else
                                {
                                    // In Algo or empty mode each sub-account becomes a
                                    // TradeAccountSubAccountItem in the stack panel, with status
                                    // "2", "1" or any other value mapped to logged in, logging in
                                    // or not logged in.
                                    TradeAccountSubAccountItem t = new TradeAccountSubAccountItem();
                                    t.account = split[0];
                                    t.accountName = split[1];
                                    t.accountType = split[2];
                                    t.status = split[3];

                                    // 狀態
                                    if (t.status == "2") t.text_status.Text = Func.GetResource("SM.k143", "Logged in").ToString();    // 已登入
                                    else if (t.status == "1") t.text_status.Text = Func.GetResource("SM.k145", "Logging in").ToString(); // 連線中
                                    else t.text_status.Text = Func.GetResource("SM.k144", "Not Logged in").ToString();     // 未登入

                                    // 類型(券商類型可以為0)
                                    string type = Regex.Replace(t.accountType, ".{1}", "$0/").Trim();
                                    // The regex puts "/" after each character and the trailing
                                    // slash is cut off, so "SF" becomes "S/F" and then
                                    // "Stock/Future"; an empty type makes the Substring length -1,
                                    // which throws and is caught by the outer catch.
                                    type = type.Substring(0, type.Length - 1);
                                    type = type.Replace("S", Func.GetResource("SM.k118.S", "Stock").ToString());
                                    type = type.Replace("F", Func.GetResource("SM.k118.F", "Future").ToString());
                                    type = type.Replace("O", Func.GetResource("SM.k118.O", "Option").ToString());
                                    t.text_type.Text = type;
                                    stackPanel.Children.Add(t);
                                }
                            }

                            // Only the stack-panel display fills the stack panel, so the scroll
                            // viewer appears only in Algo or empty mode with at least one
                            // sub-account.
                            if (stackPanel.Children.Count > 0)
                            {
                                scrollViewer_accountList.Visibility = System.Windows.Visibility.Visible;
                            }
                        }

                        // Outside Algo mode the first settlement button is always shown and its
                        // auto-check box only when the common property ShowAutoCheckSettlement is
                        // "1"; in Algo or empty mode the second pair is shown.
                        if (BrokerType == 1)
                        {

                            if (LoginWindowKey != "Algo" && LoginWindowKey != "")
                            {
                                // 衍生
                                string ShowAutoCheckSettlement = Func.GetAppCommonProperty("ShowAutoCheckSettlement", "0").ToString();
                                if (ShowAutoCheckSettlement == "1")
                                {
                                    this.checkBox_autoCheck.Visibility = System.Windows.Visibility.Visible;
                                }
                                else
                                {
                                    this.checkBox_autoCheck.Visibility = System.Windows.Visibility.Collapsed;
                                }
                                this.btn_settlement.Visibility = System.Windows.Visibility.Visible;
                            }
                            else
                            {
                                this.checkBox_autoCheck2.Visibility = System.Windows.Visibility.Visible;
                                this.btn_settlement2.Visibility = System.Windows.Visibility.Visible;
                            }
                        }
                        else
                        {
                            this.checkBox_autoCheck.Visibility = System.Windows.Visibility.Collapsed;
                            this.btn_settlement.Visibility = System.Windows.Visibility.Collapsed;
                            this.checkBox_autoCheck2.Visibility = System.Windows.Visibility.Collapsed;
                            this.btn_settlement2.Visibility = System.Windows.Visibility.Collapsed;
                        }

                        // 券商修改密碼
                        if (TradeAccount.dict_broker_canChangePwd.ContainsKey(select_brokerID))
                        {
                            // Brokers missing from dict_broker_canChangePwd, or with any value
                            // other than 1, keep both change-password buttons hidden; outside Algo
                            // mode the second button is the one shown.
                            int canChangePwd = TradeAccount.dict_broker_canChangePwd[select_brokerID];
                            // 1 可以修改
                            if (canChangePwd == 1)
                            {
                                if (LoginWindowKey != "Algo" && LoginWindowKey != "")
                                {
                                    this.btn_changePwd2.Visibility = System.Windows.Visibility.Visible;
                                }
                                else
                                {
                                    this.btn_changePwd.Visibility = System.Windows.Visibility.Visible;
                                }
                            }
                        }
                    }
                    else if (status == 1)
                    {
                        // Logging in: every control is disabled, so the user cannot start a second
                        // login or log out halfway.
                        this.btn_login.Visibility = System.Windows.Visibility.Visible;
                        this.btn_logout.Visibility = System.Windows.Visibility.Collapsed;
                        this.text_password.IsEnabled = false;
                        this.btn_login.IsEnabled = false;
                        this.btn_logout.IsEnabled = false;
                        this.checkBox_rememberPwd.IsEnabled = false;
                        this.btn_login.Content = Func.GetResource("SM.k123", "Logining");
                    }
                    else
                    {
                        // Logged out: the stored password is reloaded into the box, after
                        // SelectionChanged has already done so, and the login controls are
                        // enabled.
                        this.btn_login.Visibility = System.Windows.Visibility.Visible;
                        this.btn_logout.Visibility = System.Windows.Visibility.Collapsed;
                        RestorePassword();
                        this.text_password.IsEnabled = true;
                        this.btn_login.IsEnabled = true;
                        this.btn_logout.IsEnabled = false;
                        this.checkBox_rememberPwd.IsEnabled = true;
                    }

                    // 登入的按鈕跟查核字串狀態要一致
                    if (this.btn_login.IsEnabled)
                    {
                        // This check runs only in the logged-out state, the only branch that
                        // enables the login button; status 1 enables login and logout, 0 and 2
                        // disable both with a matching label, and any other value disables them
                        // without changing the label.
                        int accountStatus = MainContent.TradeAccountAPI.GetAccountStatus(select_brokerID, account);
                        if (accountStatus == 1)
                        {
                            this.btn_login.IsEnabled = true;
                            this.btn_logout.IsEnabled = true;
                            this.checkBox_rememberPwd.IsEnabled = true;
                            this.btn_login.Content = Func.GetResource("SM.k110", "Login").ToString();
                        }
                        else
                        {
                            this.btn_login.IsEnabled = false;
                            this.btn_logout.IsEnabled = false;
                            this.checkBox_rememberPwd.IsEnabled = false;
                            
                            if(accountStatus == 0)
                            {
                                this.btn_login.Content = Func.GetResource("SM.k152", "Not reviewed").ToString();
                            }
                            else if (accountStatus == 2)
                            {
                                this.btn_login.Content = Func.GetResource("SM.k153", "Suspended").ToString();
                            }
                        }
                    }

                    // 自動查帳 更新初始值
                    if (MainContent.list_autoCheckSettlement_account.Contains(brokerID + "-" + account))
                    {
                        // The auto-check checkboxes are synced again from the shared list using
                        // the whole brokerID string.
                        this.checkBox_autoCheck.IsChecked = true;
                        this.checkBox_autoCheck2.IsChecked = true;
                    }
                    else
                    {
                        this.checkBox_autoCheck.IsChecked = false;
                        this.checkBox_autoCheck2.IsChecked = false;
                    }

                }
                catch(Exception error)
                {
                    Func.SystemLogger(Define.LogStatus.ERROR, this, error.Message + Environment.NewLine + error.StackTrace);
                }
            }));
        }

        /// <summary>
        /// An auto-login value of 1 checks the box; any other value, including an error value,
        /// unchecks it.
        /// </summary>
        private void RestoreIsAutoConnect()
        {
            try
            {
                int autoLogin = MainContent.TradeAccountAPI.GetAutoLogin(select_brokerID, account);
                if(autoLogin == 1)
                {
                    this.checkBox_autoConnect.IsChecked = true;
                }
                else
                {
                    this.checkBox_autoConnect.IsChecked = false;
                }
            }
            catch(Exception error)
            {
                Func.SystemLogger(Define.LogStatus.ERROR, this, error.Message + Environment.NewLine + error.StackTrace);
            }
        }

        private void RestorePassword()
        {
            try
            {
                // Only whether the password is empty is logged, never the password itself.
                this.password = MainContent.TradeAccountAPI.GetAccountPassword(select_brokerID, account);
                if (this.password == "")
                {
                    Func.SystemLogger(Define.LogStatus.SUCCESS, this, "GetAccountPassword(" + select_brokerID + "," + account + ") password is empty");
                }
                else
                {
                    Func.SystemLogger(Define.LogStatus.SUCCESS, this, "GetAccountPassword(" + select_brokerID + "," + account + ") OK");
                }
                // When the remember checkbox is hidden (ALGO brokers), a stored password fills the
                // box with no other check; an empty stored password leaves the box as it is.
                if (this.checkBox_rememberPwd.Visibility == System.Windows.Visibility.Collapsed)
                {
                    if (password != "")
                    {
                        this.text_password.Password = this.password;
                    }
                }
                else if (MainContent.list_broker_acc_remember_pwd.Contains(select_brokerID + "-" + account))
                {
                    this.checkBox_rememberPwd.IsChecked = true;
                    if (password != "")
                    {
                        this.text_password.Password = this.password;
                    }
                }
                else
                {
                    // 判斷自動登入的初始狀態
                    int autoLogin = MainContent.TradeAccountAPI.GetAutoLogin(select_brokerID, account);
                    // A key missing from the list but with auto-login on still counts as
                    // remembered, so the password is filled in and the key is added to the list
                    // and saved.
                    if (autoLogin == 1)
                    {
                        this.checkBox_rememberPwd.IsChecked = true;
                        if (password != "")
                        {
                            this.text_password.Password = this.password;
                        }

                        // 不在已記憶帳號的列表
                        MainContent.list_broker_acc_remember_pwd.Add(select_brokerID + "-" + account);
                        MainContent.SaveTradeAccountRememberPwd();
                    }
                    else
                    {
                        // Neither remembered nor auto-login: the box is unchecked and the password
                        // field is emptied.
                        this.checkBox_rememberPwd.IsChecked = false;
                        this.text_password.Password = "";
                    }
                }
            }
            catch(Exception error)
            {
                Func.SystemLogger(Define.LogStatus.ERROR, this, error.Message + Environment.NewLine + error.StackTrace);
            }
        }

        private void DoLogInOut()
        {
            try
            {
                // When logged in, the account is logged out and the page goes back to the previous
                // page through the back-button handler, with null arguments.
                if (status == 2)
                {
                    MainContent.TradeAccountAPI.Logout(select_brokerID, account);
                    btn_back_Click(null, null);
                }
                else
                {
                    this.password = this.text_password.Password;
                    // A prompt is shown and the login is cancelled only when both the typed
                    // password and Common.loginData.NewPwd are empty; if NewPwd is set, the empty
                    // typed password is still passed to Login.
                    if (password == "" && Common.loginData.NewPwd == "")
                    {
                        DialogWindow DialogW = new DialogWindow(34, true, "", "", true);
                        DialogW.text3.Text = Func.GetResource("APPM.k970", "Please enter password").ToString();
                        DialogW.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        DialogW.Owner = Application.Current.MainWindow;
                        DialogW.ShowDialog();
                        MainContent.GrayWindow(false);
                        return;
                    }
                    // The login button and password box are disabled before calling Login, so a
                    // second Enter or click cannot start another login while UpdateAccountInfo has
                    // not yet shown status 1.
                    this.btn_login.IsEnabled = false;
                    this.text_password.IsEnabled = false;
                    MainContent.TradeAccountAPI.Login(select_brokerID, account, password, 0);

                    // The remembered list is brought in line with the checkbox after the login
                    // call, and it is saved only when the list actually changes.
                    if (this.checkBox_rememberPwd.IsChecked == true)
                    {
                        if (!MainContent.list_broker_acc_remember_pwd.Contains(select_brokerID + "-" + account))
                        {
                            MainContent.list_broker_acc_remember_pwd.Add(select_brokerID + "-" + account);
                            MainContent.SaveTradeAccountRememberPwd();
                        }
                    }
                    else if (MainContent.list_broker_acc_remember_pwd.Contains(select_brokerID + "-" + account))
                    {
                        MainContent.list_broker_acc_remember_pwd.Remove(select_brokerID + "-" + account);
                        MainContent.SaveTradeAccountRememberPwd();
                    }
                }
            }
            catch(Exception error)
            {
                Func.SystemLogger(Define.LogStatus.ERROR, this, error.Message + Environment.NewLine + error.StackTrace);
            }
        }

        /// <summary>
        /// Clicking the stack panel area goes back to the previous page, the same as the back
        /// button.
        /// </summary>
        private void StackPanel_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            GoPreviousPage();
        }
        #endregion
    }
}
