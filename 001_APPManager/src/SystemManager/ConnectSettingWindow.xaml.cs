/*
 * Lets the user view and change the login options for one trading account held in a ConnectionData
 * object, which is also the window's DataContext. The constructor fills a broker combo box from
 * BrokerID. Each selection change writes SelectBrokerID back to the data, then reloads the
 * auto-login flag and the saved password through MainContent.TradeAccountAPI. The check boxes add
 * or remove "broker-inventor" keys in lists shared on MainContent and save those lists. The login,
 * OK and close actions end the dialog with DialogResult true. Which controls can be edited depends
 * on data.Status: 0 allows editing, 1 locks it, and 2 allows only auto-login.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using I4Framework;
namespace APPManager.SystemManager
{
    /// <summary>
    /// ConnectSettingWindow.xaml 的互動邏輯
    /// </summary>
    public partial class ConnectSettingWindow : Window
    {
        /// <summary>
        /// Account being edited. The handlers write SelectBrokerID, Password and AutoLogin straight
        /// into this object, so the caller's reference shows the changes after the dialog closes.
        /// </summary>
        public ConnectionData data = null;

        public ConnectSettingWindow(ConnectionData connData)
        {
            InitializeComponent();
            data = connData;
            this.DataContext = data;
            btn_ok.Click += new RoutedEventHandler(btn_ok_Click);
            btn_login.Click += new RoutedEventHandler(btn_login_Click);
            // SelectionChanged is attached before the items are filled below. The selections made
            // during construction therefore already run the handler, which sets SelectBrokerID and
            // restores the password before the window loads.
            comboBox_connection.SelectionChanged += new SelectionChangedEventHandler(comboBox_connection_SelectionChanged);
            passwordBox.PasswordChanged += new RoutedEventHandler(passwordBox_PasswordChanged);
            image_close.MouseLeftButtonUp += new MouseButtonEventHandler(image_close_MouseLeftButtonUp);
            stackPanel_settlement.MouseLeftButtonUp += new MouseButtonEventHandler(stackPanel_settlement_MouseLeftButtonUp);
            image_changePwd.MouseLeftButtonUp += new MouseButtonEventHandler(image_changePwd_MouseLeftButtonUp);
            this.Loaded += new RoutedEventHandler(ConnectSettingWindow_Loaded);

            // The auto-settlement key uses the full BrokerID, which may be a comma list, not the
            // selected broker. checkBox_autoSettlement_Click builds the key the same way, so the
            // two agree.
            if (MainContent.list_autoCheckSettlement_account.Contains(data.BrokerID + "-" + data.InventorID))
                checkBox_autoSettlement.IsChecked = true;
            else
                checkBox_autoSettlement.IsChecked = false;

            // A comma after the first character marks several brokers for one account. The picker
            // is then shown and each ID gets an item; for example "B2,B1" gives items B1 then B2
            // after sorting. A comma at index 0 falls to the single-broker branch.
            if (data.BrokerID.IndexOf(",") > 0)
            {
                text_connection.Visibility = Visibility.Visible;
                comboBox_connection.Visibility = Visibility.Visible;

                List<string> ids = data.BrokerID.Split(',').ToList();
                ids.Sort();
                foreach (string id in ids)
                {
                    // Tag keeps the raw broker ID for SelectionChanged. Content shows the name
                    // from dict_broker_name when that ID is known, otherwise the ID itself.
                    ComboBoxItem item = new ComboBoxItem();
                    item.Tag = id;
                    if (TradeAccount.dict_broker_name.ContainsKey(id))
                        item.Content = TradeAccount.dict_broker_name[id].ToString();
                    else
                        item.Content = id;
                    this.comboBox_connection.Items.Add(item);
                    // 設定初始選項
                    if (data.SelectBrokerID != null && data.SelectBrokerID == id)
                        comboBox_connection.SelectedItem = item;
                }
            }
            else
            {
                // With one broker the picker stays hidden but still gets one item, so the
                // selection logic and SelectBrokerID work the same way in both cases.
                text_connection.Visibility = Visibility.Collapsed;
                comboBox_connection.Visibility = Visibility.Collapsed;
                ComboBoxItem item = new ComboBoxItem();
                item.Tag = data.BrokerID;
                if (TradeAccount.dict_broker_name.ContainsKey(data.BrokerID))
                    item.Content = TradeAccount.dict_broker_name[data.BrokerID].ToString();
                else
                    item.Content = data.BrokerID;
                this.comboBox_connection.Items.Add(item);
                // 設定初始選項
                if (data.SelectBrokerID != null && data.SelectBrokerID == data.BrokerID)
                    comboBox_connection.SelectedItem = item;
            }

            // When SelectBrokerID matched no item (null or unknown), the first item is chosen.
            // This raises SelectionChanged, which sets SelectBrokerID to that broker.
            if (comboBox_connection.SelectedIndex < 0)
                comboBox_connection.SelectedIndex = 0;

            // The border colour only follows activation when MainWindowPostfix is "4".
            if (MainContent.MainWindowPostfix == "4")
            {
                this.Activated += new EventHandler(ConnectSettingWindow_Activated);
                this.Deactivated += new EventHandler(ConnectSettingWindow_Deactivated);
            }

            // A non-zero Status hides the login button, leaving only OK and close to end the
            // dialog.
            if (data.Status != 0) 
            {
                btn_login.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Grays the main window and opens the change-password dialog modally for
        /// "name:broker-inventor". The gray is removed only when that dialog ends with a
        /// DialogResult value.
        /// </summary>
        private void image_changePwd_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                MainContent.GrayWindow(true);
                DialogWindow_ChangePassword window = new DialogWindow_ChangePassword(0);
                window.broker_account = data.BrokerName + ":" + data.SelectBrokerID + "-" + data.InventorID;
                window.Title = Func.GetResource("APPM.k1910", "Change Password").ToString();
                window.text_title.Text = window.Title;
                window.Owner = this;
                window.ShowInTaskbar = false;
                window.ShowDialog();
                if (window.DialogResult.HasValue)
                {
                    MainContent.GrayWindow(false);
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        void btn_login_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // An empty password leaves the dialog open and does nothing. Otherwise
                // DialogResult true closes the dialog and DoLogInOut receives the same data
                // object.
                if (data.Password == "")
                    return;

                this.DialogResult = true;
                MainContent.connWin.DoLogInOut(data);
            }
            catch (Exception ex)
            {
                Func.SystemLogger(this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        void stackPanel_settlement_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // The account key is added to list_do_not_show_margin_center_url at most once,
                // before the settlement window is opened for the selected broker and inventor.
                string broker_acc = data.SelectBrokerID + "-" + data.InventorID;
                if (!MainContent.list_do_not_show_margin_center_url.Contains(broker_acc))
                    MainContent.list_do_not_show_margin_center_url.Add(broker_acc);

                MainContent.self.ShowSettlementWindow(data.SelectBrokerID + "-" + data.InventorID);
            }
            catch (Exception ex)
            {
                Func.SystemLogger(this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        void image_close_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Closing through the image reports true, the same result as OK and login.
            this.DialogResult = true;
        }

        void passwordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                // Copies every change at once, so data.Password always follows the box. Clearing
                // the box in code also runs this handler and empties data.Password.
                data.Password = passwordBox.Password;
            }
            catch (Exception ex)
            {
                Func.SystemLogger(this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        void ConnectSettingWindow_Deactivated(object sender, EventArgs e)
        {
            border.BorderBrush = Func.GetResource("WindowDeactivatedBorderBrush") as SolidColorBrush;
        }

        void ConnectSettingWindow_Activated(object sender, EventArgs e)
        {
            border.BorderBrush = Func.GetResource("WindowActivatedBorderBrush") as SolidColorBrush;
        }

        void comboBox_connection_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (comboBox_connection.SelectedIndex < 0)
                    return;

                ComboBoxItem item = comboBox_connection.SelectedItem as ComboBoxItem;

                string str_borkder_id = item.Tag.ToString();
                data.SelectBrokerID = str_borkder_id;
                // Brokers starting with ALGO in any letter case, or inventor IDs starting with
                // y000, get no password entry. The remember box is Hidden, the password controls
                // are collapsed and grid row 3 shrinks to height 0. Other accounts get the
                // controls back and a 10-unit row.
                if (str_borkder_id.ToUpper().StartsWith("ALGO") || data.InventorID.StartsWith("y000"))
                {
                    checkBox_rememberPwd.Visibility = Visibility.Hidden;
                    passwordBox.Visibility = Visibility.Collapsed;
                    text_password.Visibility = Visibility.Collapsed;
                    grid.RowDefinitions[3].Height = new GridLength(0);
                }
                else
                {
                    checkBox_rememberPwd.Visibility = Visibility.Visible;
                    passwordBox.Visibility = Visibility.Visible;
                    text_password.Visibility = Visibility.Visible;
                    grid.RowDefinitions[3].Height = new GridLength(10);
                }

                // Order matters: RestoreIsAutoConnect may add this account to the
                // remember-password list, and RestorePassword then reads that list to check the
                // box and fill in the password.
                RestoreIsAutoConnect();
                RestorePassword();

                // If no password was restored, the box is shown again, even for accounts whose
                // password controls were just collapsed.
                if (passwordBox.Password == "")
                    passwordBox.Visibility = Visibility.Visible;
            }
            catch (Exception ex)
            {
                Func.SystemLogger(this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        void ConnectSettingWindow_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Repeats the constructor's auto-settlement check once the window has loaded.
                if (MainContent.list_autoCheckSettlement_account.Contains(data.BrokerID + "-" + data.InventorID))
                    checkBox_autoSettlement.IsChecked = true;
                else
                    checkBox_autoSettlement.IsChecked = false;

                // Status 0 allows all editing. Status 1 locks auto-login, remember and password.
                // Status 2 leaves only auto-login changeable. Any other value changes nothing
                // here.
                if (data.Status == 0)
                {
                    checkBox_autoLogin.IsEnabled = true;
                    checkBox_rememberPwd.IsEnabled = true;
                    passwordBox.IsEnabled = true;
                }
                else if (data.Status == 1)
                {
                    checkBox_autoLogin.IsEnabled = false;
                    checkBox_rememberPwd.IsEnabled = false;
                    passwordBox.IsEnabled = false;
                }
                else if (data.Status == 2)
                {
                    checkBox_autoLogin.IsEnabled = true;
                    checkBox_rememberPwd.IsEnabled = false;
                    passwordBox.IsEnabled = false;
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(this, ex.Message + Environment.NewLine + ex.StackTrace);
            }

        }

        void btn_ok_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                data.Password = passwordBox.Password;
            }
            catch (Exception ex)
            {
                Func.SystemLogger(this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
            // DialogResult is set outside the try, so the dialog closes even if copying the
            // password throws.
            this.DialogResult = true;
        }

        private void checkBox_autoLogin_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Turning auto-login on also ticks remember-password and records the account in
                // the shared list, saving only when it is newly added. Setting IsChecked in code
                // does not raise checkBox_rememberPwd_Click. The flag is then stored through
                // SetAutoLogin as 1 or 0.
                if (checkBox_autoLogin.IsChecked == true)
                {
                    checkBox_rememberPwd.IsChecked = true;

                    if (!MainContent.list_broker_acc_remember_pwd.Contains(data.SelectBrokerID + "-" + data.InventorID))
                    {
                        MainContent.list_broker_acc_remember_pwd.Add(data.SelectBrokerID + "-" + data.InventorID);
                        MainContent.SaveTradeAccountRememberPwd();
                    }
                    MainContent.TradeAccountAPI.SetAutoLogin(data.SelectBrokerID, data.InventorID, 1);
                }
                else
                {
                    MainContent.TradeAccountAPI.SetAutoLogin(data.SelectBrokerID, data.InventorID, 0);
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        private void checkBox_rememberPwd_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (checkBox_rememberPwd.IsChecked == true)
                {
                    if(!MainContent.list_broker_acc_remember_pwd.Contains(data.SelectBrokerID + "-" + data.InventorID))
                    {
                        MainContent.list_broker_acc_remember_pwd.Add(data.SelectBrokerID + "-" + data.InventorID);
                        MainContent.SaveTradeAccountRememberPwd();
                    }
                }
                else
                {
                    // Unchecking removes the account from the list and saves only if it was there.
                    // It then turns auto-login off, keeping the rule from checkBox_autoLogin_Click
                    // that auto-login implies a remembered password.
                    if (MainContent.list_broker_acc_remember_pwd.Contains(data.SelectBrokerID + "-" + data.InventorID))
                    {
                        MainContent.list_broker_acc_remember_pwd.Remove(data.SelectBrokerID + "-" + data.InventorID);
                        MainContent.SaveTradeAccountRememberPwd();
                    }

                    checkBox_autoLogin.IsChecked = false;
                    MainContent.TradeAccountAPI.SetAutoLogin(data.SelectBrokerID, data.InventorID, 0);

                    // The stored password is reset, and both data.Password and the box are
                    // emptied.
                    MainContent.TradeAccountAPI.ResetAccountPassword(data.SelectBrokerID, data.InventorID); // 清除密碼
                    data.Password = "";
                    passwordBox.Password = "";
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        private void checkBox_autoSettlement_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (checkBox_autoSettlement.IsChecked == true)
                {
                    // The key is added or removed at most once, so the list never holds duplicates
                    // from this handler.
                    if (!MainContent.list_autoCheckSettlement_account.Contains(data.BrokerID + "-" + data.InventorID))
                        MainContent.list_autoCheckSettlement_account.Add(data.BrokerID + "-" + data.InventorID);
                }
                else
                {
                    if (MainContent.list_autoCheckSettlement_account.Contains(data.BrokerID + "-" + data.InventorID))
                        MainContent.list_autoCheckSettlement_account.Remove(data.BrokerID + "-" + data.InventorID);
                }

                // save
                string path = Prop.AppUsersRootPath + "DontShowSettlementMsg.txt";
                // StreamWriter with a path overwrites the file, so each click rewrites the full
                // list, one key per line.
                StreamWriter sw = new StreamWriter(path);
                foreach (string acc in MainContent.list_autoCheckSettlement_account)
                    sw.WriteLine(acc);
                sw.Close();
            }
            catch (Exception ex)
            {
                Func.SystemLogger(this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        private void RestoreIsAutoConnect()
        {
            try
            {
                // Copies the stored auto-login flag into data.AutoLogin and the check box. A value
                // of 1 also records the account as remembering its password and saves that list;
                // any other value clears the box.
                int ret = MainContent.TradeAccountAPI.GetAutoLogin(data.SelectBrokerID, data.InventorID);
                data.AutoLogin = ret;
                if (ret == 1)
                {
                    checkBox_autoLogin.IsChecked = true;
                    if (!MainContent.list_broker_acc_remember_pwd.Contains(data.SelectBrokerID + "-" + data.InventorID))
                    {
                        MainContent.list_broker_acc_remember_pwd.Add(data.SelectBrokerID + "-" + data.InventorID);
                        MainContent.SaveTradeAccountRememberPwd();
                    }
                }
                else
                {
                    checkBox_autoLogin.IsChecked = false;
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        private void RestorePassword()
        {
            try
            {
                // Decides what the password box and the remember box show for the selected broker
                // and inventor.
                string pwd = MainContent.TradeAccountAPI.GetAccountPassword(data.SelectBrokerID, data.InventorID);
                // The log records only whether the stored password is empty, never the password
                // itself.
                if (pwd == "")
                    Func.SystemLogger(Define.LogStatus.Debug, this, "GetAccountPassword(" + data.SelectBrokerID + "," + data.InventorID + ") password is empty");
                else
                    Func.SystemLogger(Define.LogStatus.Debug, this, "GetAccountPassword(" + data.SelectBrokerID + "," + data.InventorID + ") OK");

                // Hidden counts as not visible, so the no-password accounts from SelectionChanged
                // receive the stored password without the remember list being touched.
                if (checkBox_rememberPwd.Visibility != Visibility.Visible)
                {
                    if (pwd != "")
                        passwordBox.Password = pwd;
                }
                else
                {
                    // A remembered account gets the box ticked and the stored password. An account
                    // not in the list but with auto-login 1 is treated the same way and is added
                    // and saved. Any other account has its stored password reset and the fields
                    // cleared.
                    if (MainContent.list_broker_acc_remember_pwd.Contains(data.SelectBrokerID + "-" + data.InventorID))
                    {
                        checkBox_rememberPwd.IsChecked = true;
                        if (pwd != "")
                            passwordBox.Password = pwd;
                    }
                    else
                    {
                        int ret = MainContent.TradeAccountAPI.GetAutoLogin(data.SelectBrokerID, data.InventorID);
                        if (ret == 1)
                        {
                            checkBox_rememberPwd.IsChecked = true;
                            if (pwd != "")
                                passwordBox.Password = pwd;
                            MainContent.list_broker_acc_remember_pwd.Add(data.SelectBrokerID + "-" + data.InventorID);
                            MainContent.SaveTradeAccountRememberPwd();
                        }
                        else
                        {
                            checkBox_rememberPwd.IsChecked = false;
                            MainContent.TradeAccountAPI.ResetAccountPassword(data.SelectBrokerID, data.InventorID); // 清除密碼
                            data.Password = "";
                            passwordBox.Password = "";
                        }
                    }
                }
                // Status 2 writes a fixed string into the box, replacing whatever was restored
                // above.
                if (data.Status == 2)
                    passwordBox.Password = "xxxxxxxxxx";                

                // The change-password icon is shown only for Status 2 when the broker's entry in
                // dict_broker_canChangePwd is 1. This method never hides it.
                if (data.Status == 2 && TradeAccount.dict_broker_canChangePwd.ContainsKey(data.SelectBrokerID))
                {
                    int ret = TradeAccount.dict_broker_canChangePwd[data.SelectBrokerID];
                    if (ret == 1)
                        image_changePwd.Visibility = Visibility.Visible;
                }
                
            }
            catch (Exception ex)
            {
                Func.SystemLogger(this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

    }
}
