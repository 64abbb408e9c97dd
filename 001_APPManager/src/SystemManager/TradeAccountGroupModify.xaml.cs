/*
 * Shows one trade account group for preview or editing. With userAdd 0 it lists a preset group's
 * accounts read-only. Otherwise it lists the user group's accounts checked, followed by every
 * other known account unchecked, so the user can rename the group, pick members and set
 * multipliers. Loading and the reset button both call UpdateAccountInfo, which queues a rebuild of
 * stackPanel from the TradeAccount tables. OK turns the checked rows into a "|"-separated string,
 * replaces the group through TradeAccountAPI and returns to page10. Callers set groupItem and
 * userAdd before the control loads, because the rebuild reads both.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Ink;
using Newtonsoft.Json;
using CefSharp;
using CefSharp.Wpf;
using Microsoft.Win32;
using System.Diagnostics;
using System.Windows.Threading;
using System.Management;
using TCoreAPI;
using I4Framework;
using APPManager.UserManager;
namespace APPManager.SystemManager
{
    public partial class TradeAccountGroupModify : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Static handle to the most recently constructed instance; each new instance overwrites it
        /// in the constructor.
        /// </summary>
        public static TradeAccountGroupModify self;
        /// <summary>
        /// Group row being edited. The rebuild uses its groupName to choose which group's accounts
        /// to list, and OK renames it in place. When null, no group rows are listed and OK only
        /// adds a group.
        /// </summary>
        public TradeAccountGroupItem groupItem = null;
        /// <summary>
        /// Mode flag shared by all instances: 0 previews a preset group read-only, and any other
        /// value edits a user group. It is read when the queued rebuild runs, not when
        /// UpdateAccountInfo is called.
        /// </summary>
        public static int userAdd;
        public TradeAccountGroupModify()
        {
            InitializeComponent();
            self = this;

            // In the newer layouts (values "1" and "2") the group box frame is hidden, a title and
            // back arrow are shown instead, and the first grid row sizes to its content.
            if (MainContent.NewAppManager == "1" || MainContent.NewAppManager == "2")
            {
                groupBox.Visibility = Visibility.Hidden;
                text_title.Visibility = Visibility.Visible;
                image_back.Visibility = Visibility.Visible;
                grid.RowDefinitions[0].Height = new GridLength(1, GridUnitType.Auto);
            }

            image_back.MouseLeftButtonUp += image_back_MouseLeftButtonUp;
            checkBox_all.Click += checkBox_all_Click;
            // OK, reset and cancel are hidden in preview mode and on unload, so these handlers
            // only fire while an editable group is shown.
            btn_ok.Click += btn_ok_Click;
            btn_reset.Click += btn_reset_Click;
            btn_cancel.Click += btn_cancel_Click;
            Loaded += TradeAccountGroupModify_Loaded;
            Unloaded += TradeAccountGroupModify_Unloaded;

            // The dark theme uses the white variant of the back arrow image.
            if (MainContent.AppExtendedResources == "Dark")
            {
                image_back.Source = (ImageSource)Func.GetImageFromFile(this, Prop.AppDictionariesRPath + "Images/previous_page_white.png", System.Drawing.Imaging.ImageFormat.Png, true);
            }
        }

        /// <summary>
        /// Runs when the control leaves the visual tree, for example after GoPreviousPage swaps
        /// page10 into the host. It hides the action buttons and drops all rows, so the next
        /// rebuild starts from an empty list.
        /// </summary>
        void TradeAccountGroupModify_Unloaded(object sender, RoutedEventArgs e)
        {
            try
            {
                btn_ok.Visibility = Visibility.Hidden;
                btn_cancel.Visibility = Visibility.Hidden;
                btn_reset.Visibility = Visibility.Hidden;
                stackPanel.Children.Clear();
            }
            catch (Exception ex) { Func.SystemLogger(Define.LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace); }
        }
        void btn_cancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                GoPreviousPage();
            }
            catch (Exception ex) { Func.SystemLogger(Define.LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace); }
        }
        /// <summary>
        /// Reset discards unsaved changes by rebuilding the rows from the stored TradeAccount
        /// tables.
        /// </summary>
        void btn_reset_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                UpdateAccountInfo();
            }
            catch (Exception ex) { Func.SystemLogger(Define.LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace); }
        }
        /// <summary>
        /// Saves by deleting the group under its old name and adding it again under the current
        /// name with the checked accounts.
        /// </summary>
        void btn_ok_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The removal must use the old name, so it runs before groupItem.groupName is
                // overwritten below. When groupItem is null nothing is removed, and the add below
                // creates a new group.
                if (groupItem != null)
                {
                    MainContent.TradeAccountAPI.RemoveGroupAccount(groupItem.groupName);
                    Func.SystemLogger(Define.LogStatus.SYS, this, "TradeAccountAPI.RemoveGroupAccount GroupName=" + groupItem.groupName);
                }
                String groupName = textBox_name.Text;
                if (groupItem != null)
                {
                    groupItem.groupName = groupName;
                    // Also relabels the row on the group list page, so the new name shows when
                    // that page returns.
                    groupItem.text1.Text = groupName;
                }
                // Each checked row contributes brokerID:account:accountType:multiplier, and rows
                // are joined by "|". For example, rows B1/A1/SF/2 and B2/A2/O/1 give
                // "B1:A1:SF:2|B2:A2:O:1". If no row is checked, the group is added with an empty
                // string.
                String accountList = "";

                // The cast assumes stackPanel holds only TradeAccountSelectItem rows, which is how
                // UpdateAccountInfo fills it.
                foreach (TradeAccountSelectItem item in stackPanel.Children)
                {
                    if (item.checkBox.IsChecked == true && item.checkBox.IsChecked != null)
                    {
                        if (accountList.Length > 0)
                        {
                            accountList += "|";
                        }
                        accountList += item.brokerID + ":" + item.account + ":" + item.accountType + ":" + item.intUpDown_multiplier.Value;
                    }
                }
                MainContent.TradeAccountAPI.AddGroupAccount(groupName, accountList);
                Func.SystemLogger(Define.LogStatus.SYS, this, "TradeAccountAPI.AddGroupAccount GroupName=" + groupName + " AccountList=" + accountList);
                GoPreviousPage();
            }
            catch (Exception ex) { Func.SystemLogger(Define.LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace); }
        }
        /// <summary>
        /// Copies the header check box state to each row, so unchecking the header unchecks them
        /// all.
        /// </summary>
        void checkBox_all_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                foreach (TradeAccountSelectItem item in stackPanel.Children)
                {
                    item.checkBox.IsChecked = checkBox_all.IsChecked;
                }
            }
            catch (Exception ex) { Func.SystemLogger(Define.LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace); }
        }

        /// <summary>
        /// The work is queued on the UI dispatcher at Normal priority and runs later, so the rows
        /// are not rebuilt yet when this returns. Any exception inside is logged, and the rows
        /// added before it stay in place.
        /// </summary>
        public void UpdateAccountInfo()
        {
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() =>
            {
                try
                {
                    // Preview mode hides every editing control, so a preset group can only be
                    // viewed.
                    if (userAdd == 0)
                    {
                        checkBox_all.Visibility = Visibility.Hidden;
                        textBox_name.IsEnabled = false;//套用群的群名不允許設定
                        text_multiple.Visibility = Visibility.Hidden;
                        btn_ok.Visibility = Visibility.Hidden;//參數設定中心只需做預覽
                        btn_cancel.Visibility = Visibility.Hidden;
                        btn_reset.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        checkBox_all.Visibility = Visibility.Visible;
                        textBox_name.IsEnabled = true;//自行設定的群可修改群名
                        text_multiple.Visibility = Visibility.Visible;
                        btn_ok.Visibility = Visibility.Visible;
                        btn_cancel.Visibility = Visibility.Visible;
                        btn_reset.Visibility = Visibility.Visible;
                    }

                    if (groupItem != null)
                    {
                        textBox_name.Text = groupItem.groupName;
                    }

                    // Rows are rebuilt from scratch each time, so edits not saved through OK are
                    // lost.
                    stackPanel.Children.Clear();

                    if (userAdd == 0)
                    {
                        // Group names are dictionary keys, so at most one entry matches, and the
                        // loop breaks after filling it.
                        foreach (String groupName in TradeAccount.hash_trade_group_default.Keys)
                        {
                            if (groupItem != null && groupItem.groupName == groupName)
                            {
                                // Each entry needs at least eight comma-separated fields in the
                                // order noted below. With fewer, indexing throws and the catch
                                // ends the rebuild.
                                List<String> account2List = (List<String>)TradeAccount.hash_trade_group_default[groupName];
                                foreach (String account2 in account2List)
                                {
                                    //account,accountName,accountType,status,multiplier,brokerID,inventorID,inventorName
                                    String[] secs = account2.Split(',');
                                    String account = secs[0];
                                    String accountName = secs[1];
                                    String accountType = secs[2];
                                    String status = secs[3];
                                    int multiplier = 1; int.TryParse(secs[4], out multiplier);
                                    String brokerID = secs[5];
                                    String inventorID = secs[6];
                                    String inventorName = secs[7];

                                    TradeAccountSelectItem item = new TradeAccountSelectItem();
                                    item.inventorID = inventorID;
                                    item.inventorName = inventorName;
                                    item.brokerID = brokerID;
                                    item.account = account;
                                    item.accountName = accountName;
                                    item.accountType = accountType;
                                    // A live status keyed "brokerID-account" takes precedence over
                                    // the status stored in the entry.
                                    if (TradeAccount.dict_subBrokerAcc_status.ContainsKey(brokerID + "-" + account))
                                    {
                                        item.status = "" + TradeAccount.dict_subBrokerAcc_status[brokerID + "-" + account];
                                    }
                                    else
                                    {
                                        item.status = status;
                                    }
                                    item.intUpDown_multiplier.Value = multiplier;
                                    // Status "2" shows logged in, "1" shows logging in, and any
                                    // other value shows not logged in.
                                    if (item.status == "2")
                                    {
                                        item.text4.Text = "" + Func.GetResource("SM.k143", "Logged in");//已連線
                                    }
                                    else if (item.status == "1")
                                    {
                                        item.text4.Text = "" + Func.GetResource("SM.k145", "Logging in");//登入中
                                    }
                                    else
                                    {
                                        item.text4.Text = "" + Func.GetResource("SM.k144", "Not Logged in");//未登入
                                    }

                                    //加上分隔符
                                    String seperateAccountType = Regex.Replace(item.accountType, @".{1}", "$0/").Trim();
                                    // The Regex above appends "/" after each type letter, and this
                                    // drops the trailing slash, so "SF" becomes "S/F/" and then
                                    // "S/F". The Replace calls then give "Stock/Future" with the
                                    // default resources. An empty type makes Substring throw,
                                    // which ends the rebuild in the catch.
                                    seperateAccountType = seperateAccountType.Substring(0, seperateAccountType.Length - 1);
                                    seperateAccountType = seperateAccountType.Replace("S", "" + Func.GetResource("SM.k118.S", "Stock"));//股票
                                    seperateAccountType = seperateAccountType.Replace("F", "" + Func.GetResource("SM.k118.F", "Future"));//期貨
                                    seperateAccountType = seperateAccountType.Replace("O", "" + Func.GetResource("SM.k118.O", "Option"));//選擇權
                                    item.text5.Text = seperateAccountType;
                                    // Preset rows hide their check box and multiplier, so they can
                                    // be neither selected nor scaled.
                                    item.checkBox.Visibility = Visibility.Hidden;//預設群只做預覽
                                    item.intUpDown_multiplier.Visibility = Visibility.Hidden;
                                    stackPanel.Children.Add(item);
                                }
                                break;
                            }
                        }
                    }
                    else
                    {
                        foreach (String groupName in TradeAccount.hash_trade_group.Keys)
                        {
                            if (groupItem != null && groupItem.groupName == groupName)
                            {
                                // Parsed the same way as the preset branch, but these rows keep an
                                // editable check box and multiplier.
                                List<String> account2List = (List<String>)TradeAccount.hash_trade_group[groupName];
                                foreach (String account2 in account2List)
                                {
                                    //account,accountName,accountType,status,multiplier,brokerID,inventorID,inventorName
                                    String[] secs = account2.Split(',');
                                    String account = secs[0];
                                    String accountName = secs[1];
                                    String accountType = secs[2];
                                    String status = secs[3];
                                    int multiplier = 1; int.TryParse(secs[4], out multiplier);
                                    String brokerID = secs[5];
                                    String inventorID = secs[6];
                                    String inventorName = secs[7];

                                    TradeAccountSelectItem item = new TradeAccountSelectItem();
                                    item.inventorID = inventorID;
                                    item.inventorName = inventorName;
                                    item.brokerID = brokerID;
                                    item.account = account;
                                    item.accountName = accountName;
                                    item.accountType = accountType;
                                    if (TradeAccount.dict_subBrokerAcc_status.ContainsKey(brokerID + "-" + account))
                                    {
                                        item.status = "" + TradeAccount.dict_subBrokerAcc_status[brokerID + "-" + account];
                                    }
                                    else
                                    {
                                        item.status = status;
                                    }
                                    item.intUpDown_multiplier.Value = multiplier;
                                    if (item.status == "2")
                                    {
                                        item.text4.Text = "" + Func.GetResource("SM.k143", "Logged in");//已連線
                                    }
                                    else if (item.status == "1")
                                    {
                                        item.text4.Text = "" + Func.GetResource("SM.k145", "Logging in");//登入中
                                    }
                                    else
                                    {
                                        item.text4.Text = "" + Func.GetResource("SM.k144", "Not Logged in");//未登入
                                    }

                                    //加上分隔符
                                    String seperateAccountType = Regex.Replace(item.accountType, @".{1}", "$0/").Trim();
                                    seperateAccountType = seperateAccountType.Substring(0, seperateAccountType.Length - 1);
                                    seperateAccountType = seperateAccountType.Replace("S", "" + Func.GetResource("SM.k118.S", "Stock"));//股票
                                    seperateAccountType = seperateAccountType.Replace("F", "" + Func.GetResource("SM.k118.F", "Future"));//期貨
                                    seperateAccountType = seperateAccountType.Replace("O", "" + Func.GetResource("SM.k118.O", "Option"));//選擇權
                                    item.text5.Text = seperateAccountType;

                                    // Current members start checked, and only checked rows are
                                    // saved by OK.
                                    item.checkBox.IsChecked = true;
                                    stackPanel.Children.Add(item);
                                }
                                break;
                            }
                        }

                        //再加入沒出現在群裡的 account
                        foreach (String subBrokerAccountList in TradeAccount.hash_trade_account2.Keys)
                        {
                            // Keys of hash_trade_account2 hold "brokerID,inventorID,inventorName",
                            // and each value lists "account,accountName,accountType,status"
                            // entries. Every account not already listed is appended so the user
                            // can add it to the group.
                            String[] secs = subBrokerAccountList.Split(',');
                            String brokerID = secs[0];
                            String inventorID = secs[1];
                            String inventorName = secs[2];

                            List<String> account2List = (List<String>)TradeAccount.hash_trade_account2[subBrokerAccountList];
                            foreach (String account2 in account2List)
                            {
                                String[] secs2 = account2.Split(',');
                                String account = secs2[0];
                                String accountName = secs2[1];
                                String accountType = secs2[2];
                                String status = secs2[3];

                                // Only the account field is compared, so an account number already
                                // listed under another broker is not appended again.
                                bool isFind = false;
                                foreach (TradeAccountSelectItem item in stackPanel.Children)
                                {
                                    if (item.account == account)
                                    {
                                        isFind = true;
                                        break;
                                    }
                                }
                                if (!isFind)
                                {
                                    // These rows are not checked here and get no multiplier, so
                                    // both keep the row control's starting values.
                                    TradeAccountSelectItem item = new TradeAccountSelectItem();
                                    item.inventorID = inventorID;
                                    item.inventorName = inventorName;
                                    item.brokerID = brokerID;
                                    item.account = account;
                                    item.accountName = accountName;
                                    item.accountType = accountType;
                                    if (TradeAccount.dict_subBrokerAcc_status.ContainsKey(brokerID + "-" + account))
                                    {
                                        item.status = "" + TradeAccount.dict_subBrokerAcc_status[brokerID + "-" + account];
                                    }
                                    else
                                    {
                                        item.status = status;
                                    }
                                    if (item.status == "2")
                                    {
                                        item.text4.Text = "" + Func.GetResource("SM.k143", "Logged in");//已連線
                                    }
                                    else if (item.status == "1")
                                    {
                                        item.text4.Text = "" + Func.GetResource("SM.k145", "Logging in");//登入中
                                    }
                                    else
                                    {
                                        item.text4.Text = "" + Func.GetResource("SM.k144", "Not Logged in");//未登入
                                    }

                                    //加上分隔符
                                    String seperateAccountType = Regex.Replace(item.accountType, @".{1}", "$0/").Trim();
                                    seperateAccountType = seperateAccountType.Substring(0, seperateAccountType.Length - 1);
                                    seperateAccountType = seperateAccountType.Replace("S", "" + Func.GetResource("SM.k118.S", "Stock"));//股票
                                    seperateAccountType = seperateAccountType.Replace("F", "" + Func.GetResource("SM.k118.F", "Future"));//期貨
                                    seperateAccountType = seperateAccountType.Replace("O", "" + Func.GetResource("SM.k118.O", "Option"));//選擇權
                                    item.text5.Text = seperateAccountType;

                                    stackPanel.Children.Add(item);
                                }
                            }
                        }
                    }

                    // Syncs the header check box with the rows just built.
                    UpdateCheckAllStatus();
                }
                catch (Exception e) { Func.SystemLogger(Define.LogStatus.ERROR, this, e.Message + Environment.NewLine + e.StackTrace); }
            }));
        }

        /// <summary>
        /// Each time the control is shown, the rows are rebuilt from the current tables.
        /// </summary>
        void TradeAccountGroupModify_Loaded(object sender, RoutedEventArgs e)
        {
            UpdateAccountInfo();
        }

        void image_back_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            GoPreviousPage();
        }

        /// <summary>
        /// Returns to page10 by putting it into whichever host shows this control: the separate
        /// group window when MainWindowPostfix is "4", the settings page in the newer layouts, and
        /// otherwise the main window's content area. Replacing the content unloads this control.
        /// </summary>
        void GoPreviousPage()
        {
            try
            {
                if (MainContent.MainWindowPostfix == "4")
                {
                    MainContent.tradeAccountGroupWin.border.Child = MainContent.page10;
                }
                else if (MainContent.NewAppManager == "1" || MainContent.NewAppManager == "2")
                {
                    SystemSettingPage.self.Context.Content = MainContent.page10;
                }
                else
                {
                    MainContent.self.Context.Content = MainContent.page10;
                }
            }
            catch (Exception e) { Func.SystemLogger(Define.LogStatus.ERROR, this, e.Message + Environment.NewLine + e.StackTrace); }
        }

        /// <summary>
        /// The header ends up checked unless some row is explicitly unchecked. An empty list, or
        /// rows whose IsChecked is null, leave it checked.
        /// </summary>
        public void UpdateCheckAllStatus()
        {
            try
            {
                bool isAllSelect = true;
                foreach (TradeAccountSelectItem item in stackPanel.Children)
                {
                    if (item.checkBox.IsChecked == false)
                    {
                        isAllSelect = false;
                        break;
                    }
                }
                checkBox_all.IsChecked = isAllSelect;
            }
            catch (Exception e) { Func.SystemLogger(Define.LogStatus.ERROR, this, e.Message + Environment.NewLine + e.StackTrace); }
        }

        /// <summary>
        /// Clicking the stack panel navigates back in the same way as the back arrow.
        /// </summary>
        void StackPanel_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            GoPreviousPage();
        }
    }
}
