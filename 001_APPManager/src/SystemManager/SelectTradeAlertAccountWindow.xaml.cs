/*
 * Shows a modal list of trade accounts and lets the user tick exactly one of them, leaving the
 * choice in two public fields for the caller. On load it reads every account string from
 * TradeAccount.hash_trade_account, turns each into a broker-group key, and adds one checkbox per
 * distinct key. A checkbox click records the ticked account and unticks the rest. OK, Cancel, the
 * template close button and Escape end the dialog through DialogResult, and the caller reads
 * select_broker_acc and select_account_name afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using I4Framework;

namespace APPManager.SystemManager
{
    public partial class SelectTradeAlertAccountWindow : Window
    {
        /// <summary>
        /// Broker-group key of the ticked account, such as "G-A01". Empty when nothing is ticked.
        /// </summary>
        public string select_broker_acc = "";
        /// <summary>
        /// Display text of the ticked checkbox ("accountNo (accountName)"), not the bare account
        /// name. Empty when nothing is ticked.
        /// </summary>
        public string select_account_name = "";
        public SelectTradeAlertAccountWindow()
        {
            InitializeComponent();
            // The dark style is set before OnApplyTemplate runs, so the template parts it looks up
            // come from the style in use.
            if (MainContent.AppExtendedResources == "Dark")
            {
                this.Style = Func.GetResource("BlackWindow", null) as Style;
            }
            OnApplyTemplate();
            this.Loaded += SelectTradeAlertAccountWindow_Loaded;
            btn_ok.Click += btn_ok_Click;
            btn_cancel.Click += btn_cancel_Click;
        }

        private void btn_cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void btn_ok_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window opened with ShowDialog. The caller then reads
            // the two public fields, which may still be empty if no box is ticked.
            DialogResult = true;
        }

        private void SelectTradeAlertAccountWindow_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                List<string> addedAccounts = new List<string>();
                // The keys are copied to a list first, so the loop does not enumerate the shared
                // table directly.
                foreach (string key in TradeAccount.hash_trade_account.Keys.Cast<string>().ToList())
                {
                    List<string> accounts = (List<string>)TradeAccount.hash_trade_account[key];
                    foreach (string account in accounts.ToList())
                    {
                        // Each entry is comma-separated: field 0 is the account number, field 1
                        // the name and field 4 the broker. An entry with fewer than five fields
                        // throws; the catch below logs it, and the accounts after it are not
                        // added.
                        string[] fields = account.Split(',');
                        string accountNo = fields[0];
                        string accountName = fields[1];
                        string broker = fields[4];
                        string brokerGroup = MainContent.TradeAccountAPI.GetBrokerGroup(broker);
                        // The same account number can appear under several keys. Accounts are
                        // merged per broker group, for example broker group "G" and account "A01"
                        // give "G-A01", and only the first occurrence gets a checkbox.
                        string brokerAccount = brokerGroup + "-" + accountNo;
                        if (!addedAccounts.Contains(brokerAccount))
                        {
                            CheckBox checkBox = new CheckBox();
                            TextBlock textBlock = new TextBlock();
                            textBlock.Text = accountNo + " (" + accountName + ")";
                            checkBox.Margin = new Thickness(5, 2, 5, 2);
                            checkBox.Content = textBlock;
                            // The key is kept in Tag so checkBox_Click can return it without
                            // parsing the label again.
                            checkBox.Tag = brokerAccount;
                            checkBox.Foreground = Func.GetResource("DataGridFG", null) as SolidColorBrush;
                            checkBox.Click += checkBox_Click;
                            stackPanel.Children.Add(checkBox);
                            addedAccounts.Add(brokerAccount);
                        }
                    }
                }
            }
            catch (Exception error)
            {
                Func.SystemLogger(Define.LogStatus.ERROR, this, error.Message + Environment.NewLine + error.StackTrace);
            }
        }

        private void checkBox_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Both fields are cleared first, so unticking the current box leaves no selection.
                select_broker_acc = "";
                select_account_name = "";
                CheckBox checkBox = sender as CheckBox;
                if (checkBox.IsChecked == true)
                {
                    select_broker_acc = checkBox.Tag.ToString();
                    TextBlock textBlock = checkBox.Content as TextBlock;
                    select_account_name = textBlock.Text;
                    // The other boxes are unticked in code. Setting IsChecked does not raise
                    // Click, so this loop does not re-enter the handler and clear the fields just
                    // set.
                    foreach (CheckBox item in stackPanel.Children)
                    {
                        if (item != checkBox)
                        {
                            item.IsChecked = false;
                        }
                    }
                }
            }
            catch (Exception error)
            {
                Func.SystemLogger(Define.LogStatus.ERROR, this, error.Message + Environment.NewLine + error.StackTrace);
            }
        }

        public override void OnApplyTemplate()
        {
            // GetTemplateChild returns null until a template is applied, so each part is wired
            // only when it is found.
            Button closeButton = this.GetTemplateChild("PART_Close") as Button;
            if (closeButton != null)
            {
                closeButton.Click += btn_close_Click;
            }
            Border titleBar = this.GetTemplateChild("PART_TITLEBAR") as Border;
            if (titleBar != null)
            {
                titleBar.MouseLeftButtonDown += bdr_MouseLeftButtonDown;
            }
        }

        private void btn_close_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void bdr_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        /// <summary>
        /// Escape goes through the close handler, which sets DialogResult to false in the same way
        /// Cancel does.
        /// </summary>
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                btn_close_Click(null, null);
            }
        }
    }
}
