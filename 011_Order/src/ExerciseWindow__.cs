/*
 * Shows a dialog for exercising or giving up a long option position and sends the chosen action to
 * the trade API. On load it scans the shared Order.Common.list_all_position for shown positions
 * whose exercise visibility 1 or 3 is visible. It fills the account box with their distinct
 * broker/account pairs and preselects the pair of the position passed in. Picking an account
 * refills the position box, and picking a position replaces the data field, resets the quantity
 * and sets buttons and hints by direction, option style, days left and exchange. The OK and
 * give-up buttons build a query string from data and the spinner and send it with a broker-account
 * id to ExecEtfOptExercise.
 */
namespace Order
{
    using I4Framework;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Input;
    using Xceed.Wpf.Toolkit;
    using TCoreAPI;

    public partial class ExerciseWindow : Window
    {
        /// <summary>
        /// Position the buttons act on; it starts as the constructor argument and is replaced each
        /// time a position is picked in combobox_position.
        /// </summary>
        private PositionData data;

        public ExerciseWindow(PositionData pd)
        {
            InitializeComponent();

            this.Owner = Application.Current.MainWindow;

            data = pd;

            // The controls are filled only after the window loads: the Loaded handler fills the
            // account box, and its selection change fills the position box.
            Loaded += new RoutedEventHandler(ExerciseWindow_Loaded);
            btn_ok.Click += new RoutedEventHandler(btn_ok_Click);
            btn_giveUp.Click += new RoutedEventHandler(btn_giveUp_Click);
            btn_cancel.Click += new RoutedEventHandler(btn_cancel_Click);
            combobox_position.SelectionChanged += new SelectionChangedEventHandler(combobox_position_SelectionChanged);
            combobox_account.SelectionChanged += new SelectionChangedEventHandler(combobox_account_SelectionChanged);

            // The dark skin switches to the BlackWindow style; OnApplyTemplate hooks its close
            // button and title bar when the template has them.
            if (Order.Common.AppExtendedResources == "Dark")//黑皮肤
            {
                Style = Func.GetResource("BlackWindow") as Style;
            }
        }

        /// <summary>
        /// Gives up (ACTIONTYPE=2) the spinner quantity for data, asking for confirmation first
        /// when ValueType is 1. The finally block closes the window in every case, including when
        /// the user declines or TradeAPI is null.
        /// </summary>
        void btn_giveUp_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (data.ValueType == 1)
                {
                    var w = new TCoreAPI.DialogWindow(false);
                    w.Owner = Application.Current.MainWindow;
                    w.txtBlock1.Text = Func.GetResource("ExerciseWindow.k09", "").ToString();
                    w.ShowDialog();
                    // Only an explicit false result stops here; a null DialogResult lets the
                    // request go ahead.
                    if (w.DialogResult != null && w.DialogResult != true)
                        return;
                }

                // Value.Value throws if the spinner is empty; the exception is logged and the
                // window still closes.
                int longQty = intUpDown_qty.Value.Value;
                if (ToggleButtons.TradeAPI != null)
                {
                    // Example: symbol S, spinner 3 and SumLongQty 5 give
                    // SYMBOL=S&VOLUME=3&ACTIONTYPE=2&LONGQTY=5.
                    var qstr =
                        "SYMBOL=" + data.Symbol +
                        "&VOLUME=" + longQty +
                        "&ACTIONTYPE=" + 2 +
                        "&LONGQTY=" + data.SumLongQty;

                    // The account id joins BrokerID and Account with '-', the same form used for
                    // the account box tags.
                    var aid = data.BrokerID + "-" + data.Account;
                    ToggleButtons.TradeAPI.GeneralQuery(0, "ExecEtfOptExercise", qstr, subType: 1, aid: aid);
                    Func.SystemLogger(Define.LogStatus.Debug, this, new[] { "TradeAPI.GeneralQuery ExecEtfOptExercise " + qstr + " " + aid });
                }
            }
            catch (Exception ee)
            {
                Func.SystemLogger(Define.LogStatus.Error, this, new[] { ee.Message + Environment.NewLine + ee.StackTrace });
            }
            finally
            {
                Close();
            }
        }

        void combobox_position_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Items.Clear in the account handler raises this event with no selection, which
                // returns here.
                var cbi = combobox_position.SelectedItem as ComboBoxItem;
                if (cbi == null)
                    return;
                var pd = cbi.Tag as PositionData;
                data = pd;
                this.DataContext = data;

                // The quantity defaults to the whole available long amount.
                intUpDown_qty.Value = data.LongAvailable;

                var pos = cbi.Content.ToString();
                // Item text starts with "-" whenever SumLongQty is not above zero, so such
                // positions can be neither exercised nor given up. Minimum and the give-up
                // button's visibility are left as the previous selection set them.
                if (pos.StartsWith("-"))//空头
                {
                    btn_ok.IsEnabled = false;
                    btn_giveUp.IsEnabled = false;
                    text_msg.Visibility = Visibility.Collapsed;
                    text_msg2.Visibility = Visibility.Visible;
                }
                else
                {
                    // For style "0" both actions are enabled only when LeftDay equals 1; any other
                    // count shows text_msg and disables them. Other styles are always enabled.
                    if (pd.OptionStyle == "0")
                    {
                        const int day = 1;//紧靠交易日：行权申报时间在到期日之后的下一个交易日发出

                        if (pd.LeftDay == day)
                        {
                            btn_ok.IsEnabled = true;
                            btn_giveUp.IsEnabled = true;
                            text_msg.Visibility = Visibility.Collapsed;
                            text_msg2.Visibility = Visibility.Collapsed;
                        }
                        else
                        {
                            {
                                btn_ok.IsEnabled = false;
                                btn_giveUp.IsEnabled = false;
                                text_msg.Visibility = Visibility.Visible;
                                text_msg2.Visibility = Visibility.Collapsed;
                            }
                        }
                    }
                    else
                    {
                        btn_ok.IsEnabled = true;
                        btn_giveUp.IsEnabled = true;
                        text_msg.Visibility = Visibility.Collapsed;
                        text_msg2.Visibility = Visibility.Collapsed;
                    }

                    //大商所
                    if (pd.Symbol.Contains(".DCE."))
                    {
                        // For .DCE. symbols the give-up button is hidden and the spinner may reach
                        // 0, which btn_ok_Click sends as a give-up of the whole position.
                        // Elsewhere the minimum is 1, so OK always exercises.
                        btn_giveUp.Visibility = Visibility.Collapsed;
                        text_msg3.Visibility = Visibility.Visible;
                        text_msg4.Visibility = Visibility.Collapsed;
                        intUpDown_qty.Minimum = 0;
                    }
                    else
                    {
                        btn_giveUp.Visibility = Visibility.Visible;
                        text_msg3.Visibility = Visibility.Collapsed;
                        text_msg4.Visibility = Visibility.Visible;
                        intUpDown_qty.Minimum = 1;
                    }
                }

            }
            catch (Exception ee)
            {
                Func.SystemLogger(Define.LogStatus.Error, this, new[] { ee.Message + Environment.NewLine + ee.StackTrace });
            }
        }

        void ExerciseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                var list_account = new List<string>();//所有持有该持仓账户
                // ToList takes a snapshot, so the loop reads a copy of the shared list's current
                // entries.
                foreach (var v in Order.Common.list_all_position.ToList())
                {
                    if (!v.IsShow)
                        continue;

                    if (v.ExerciseVisibility1 != Visibility.Visible
                        && v.ExerciseVisibility3 != Visibility.Visible)
                    {
                        continue;
                    }

                    {
                        // Pairs are keyed as "BrokerID,Account" to remove duplicates and are split
                        // back on ',' below.
                        string s1 = v.BrokerID + "," + v.Account;
                        if (!list_account.Contains(s1))
                            list_account.Add(s1);
                    }
                }

                list_account.Sort();

                foreach (var v in list_account)
                {
                    var cbi = new ComboBoxItem();
                    var sa = v.Split(',');
                    var broker = sa[0];
                    var account = sa[1];

                    cbi.Tag = broker + "-" + account;

                    // Accounts starting with 1998_ or 1999_ are shown as they are. Others show
                    // their second '-' segment, so "A-B-C" shows "B", and an account without '-'
                    // is shown whole.
                    if (account.StartsWith("1998_") || account.StartsWith("1999_"))
                    {
                        cbi.Content = account;
                    }
                    else
                    {
                        var sa1 = account.Split('-');
                        if (sa1.Length > 1)
                            cbi.Content = sa1[1];
                        else
                            cbi.Content = account;
                    }

                    combobox_account.Items.Add(cbi);

                    // Selecting the matching pair raises combobox_account_SelectionChanged, which
                    // fills the position box. If no pair matches, nothing is selected and the
                    // position box stays empty.
                    if (data.BrokerID == broker && data.Account == account)
                        combobox_account.SelectedItem = cbi;
                }

                Icon = Application.Current.MainWindow.Icon;
            }
            catch (Exception ee)
            {
                Func.SystemLogger(Define.LogStatus.Error, this, new[] { ee.Message + Environment.NewLine + ee.StackTrace });
            }
        }

        void combobox_account_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                var cbi = combobox_account.SelectedItem as ComboBoxItem;

                int default_index = -1;
                // Clearing first means switching accounts never leaves the previous account's
                // positions listed.
                combobox_position.Items.Clear();

                if (cbi != null)
                {
                    foreach (var v in Order.Common.list_all_position.ToList())
                    {
                        if (cbi.Tag.ToString() == v.BrokerID + "-" + v.Account)
                        {
                            // Together with the checks below, only shown positions with visibility
                            // 1 or 3 visible pass. This matches the Loaded filter, so an account
                            // from an unchanged list yields at least one entry.
                            if (v.ExerciseVisibility1 != Visibility.Visible
                                && v.ExerciseVisibility2 != Visibility.Visible
                                && v.ExerciseVisibility3 != Visibility.Visible
                                && v.ExerciseVisibility4 != Visibility.Visible)
                            {
                                continue;
                            }

                            if (!v.IsShow)
                                continue;

                            if (v.ExerciseVisibility1 != Visibility.Visible
                                && v.ExerciseVisibility3 != Visibility.Visible)
                            {
                                continue;
                            }

                            var item = new ComboBoxItem();
                            item.Tag = v;
                            // Example: SumLongQty 3 with Product P gives "+3 P"; 0 gives "-0 P",
                            // which the position handler treats as not long.
                            item.Content = (v.SumLongQty > 0 ? "+": "-") + v.SumLongQty + " " + v.Product;
                            combobox_position.Items.Add(item);

                            // Keeps the entry that equals data (compared with ==) so the position
                            // passed in stays selected; otherwise the first entry is chosen below.
                            if (v == data)
                            {
                                default_index = combobox_position.Items.Count - 1;
                            }

                        }
                    }

                    // Setting SelectedIndex raises combobox_position_SelectionChanged, which
                    // replaces data with the chosen entry.
                    if (default_index >= 0)
                        combobox_position.SelectedIndex = default_index;
                    else if (combobox_position.Items.Count > 0)
                        combobox_position.SelectedIndex = 0;
                }
            }
            catch (Exception ee)
            {
                Func.SystemLogger(Define.LogStatus.Error, this, new[] { ee.Message + Environment.NewLine + ee.StackTrace });
            }
        }

        void btn_cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        void btn_ok_Click(object sender, RoutedEventArgs e)
        {
            bool isShowMessage = false;

            try
            {
                // With nothing available, a message dialog is shown and isShowMessage keeps the
                // window open. Every other path closes it in finally, including a declined
                // confirmation.
                if (data.LongAvailable <= 0)
                {
                    isShowMessage = true;
                    var w = new DialogWindow(10, true, "", "")
                    {
                        Owner = this,
                    };

                    w.ShowDialog();
                    return;
                }

                int longQty = intUpDown_qty.Value.Value;

                // A quantity of 0 is reachable only when Minimum is 0 (.DCE. symbols). It is sent
                // as a give-up of the whole position, with VOLUME set to SumLongQty, not the 0
                // entered.
                if (longQty == 0)
                {
                    if (data.ValueType == 1)
                    {
                        var w = new TCoreAPI.DialogWindow(false);
                        w.Owner = Application.Current.MainWindow;
                        w.txtBlock1.Text = Func.GetResource("ExerciseWindow.k09", "").ToString();
                        w.ShowDialog();
                        if (w.DialogResult != null && w.DialogResult != true)
                            return;
                    }

                    if (ToggleButtons.TradeAPI != null)
                    {
                        var qstr =
                            "SYMBOL=" + data.Symbol +
                            "&VOLUME=" + data.SumLongQty +
                            "&ACTIONTYPE=" + 2 +
                            "&LONGQTY=" + data.SumLongQty;

                        var aid = data.BrokerID + "-" + data.Account;
                        ToggleButtons.TradeAPI.GeneralQuery(0, "ExecEtfOptExercise", qstr, subType:1, aid: aid);
                        Func.SystemLogger(Define.LogStatus.Debug, this, new[] { "TradeAPI.GeneralQuery ExecEtfOptExercise " + qstr + " " + aid });
                    }
                }
                else//行权
                {
                    // Exercise path (ACTIONTYPE=1) with VOLUME from the spinner; when ValueType is
                    // 2, the k08 text asks for confirmation first.
                    if (data.ValueType == 2)
                    {
                        var w = new TCoreAPI.DialogWindow(false);
                        w.Owner = Application.Current.MainWindow;
                        w.txtBlock1.Text = Func.GetResource("ExerciseWindow.k08", "").ToString();
                        w.ShowDialog();
                        if (w.DialogResult != null && w.DialogResult != true)
                            return;
                    }

                    // A ticked auto-exercise box marks the request with AUTOEXERCISE=1.
                    if (checkBox_autoExercise.IsChecked == true)
                    {
                        if (ToggleButtons.TradeAPI != null)
                        {
                            var qstr =
                                "SYMBOL=" + data.Symbol +
                                "&VOLUME=" + longQty +
                                "&ACTIONTYPE=" + 1 +
                                "&LONGQTY=" + data.SumLongQty +
                                "&AUTOEXERCISE=1";

                            var aid = data.BrokerID + "-" + data.Account;
                            ToggleButtons.TradeAPI.GeneralQuery(0, "ExecEtfOptExercise", qstr, subType: 1, aid: aid);
                            Func.SystemLogger(Define.LogStatus.Debug, this, new[] { "TradeAPI.GeneralQuery ExecEtfOptExercise " + qstr + " " + aid });
                        }
                    }
                    else
                    {
                        if (ToggleButtons.TradeAPI != null)
                        {
                            // Example: spinner 2 and SumLongQty 5 give
                            // SYMBOL=S&VOLUME=2&ACTIONTYPE=1&LONGQTY=5.
                            var qstr =
                                "SYMBOL=" + data.Symbol +
                                "&VOLUME=" + longQty +
                                "&ACTIONTYPE=" + 1 +
                                "&LONGQTY=" + data.SumLongQty;

                            var aid = data.BrokerID + "-" + data.Account;
                            ToggleButtons.TradeAPI.GeneralQuery(0, "ExecEtfOptExercise", qstr, subType: 1, aid: aid);
                            Func.SystemLogger(Define.LogStatus.Debug, this, new[] { "TradeAPI.GeneralQuery ExecEtfOptExercise " + qstr + " " + aid });
                        }
                    }
                }
            }
            catch (Exception ee)
            {
                Func.SystemLogger(Define.LogStatus.Error, this, new[] { ee.Message + Environment.NewLine + ee.StackTrace });
            }
            finally
            {
                if (!isShowMessage)
                    Close();
            }
        }

        /// <summary>
        /// A style such as BlackWindow can replace the standard frame, so the close button and
        /// title bar parts are looked up by name, and each is wired only if present.
        /// </summary>
        public override void OnApplyTemplate()
        {
            try
            {
                var btn_close = GetTemplateChild("PART_Close") as Button;
                if (btn_close != null)
                    btn_close.Click += new RoutedEventHandler(btn_close_Click);

                var bdr = GetTemplateChild("PART_TITLEBAR") as Border;
                if (bdr != null)
                    bdr.MouseLeftButtonDown += new MouseButtonEventHandler(bdr_MouseLeftButtonDown);
            }
            catch (Exception ee)
            {
                Func.SystemLogger(Define.LogStatus.Error, this, new[] { ee.Message + Environment.NewLine + ee.StackTrace });
            }
        }

        void bdr_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Dragging the custom title bar moves the window; this event guarantees the left
            // button is down, as DragMove needs.
            DragMove();
        }

        void btn_close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Clamps typed text to the range from the spinner Minimum to data.LongAvailable; text that
        /// fails to parse counts as 0 and is raised to Minimum. Example: LongAvailable 5 and typed
        /// 8 give 5; Minimum 1 and typed 0 give 1.
        /// </summary>
        void intUpDown_qty_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                int qty = 0;
                int.TryParse(intUpDown_qty.Text, out qty);
                if (qty > data.LongAvailable)
                {
                    qty = data.LongAvailable;
                    intUpDown_qty.Value = qty;
                    intUpDown_qty.Text = qty.ToString();
                    // The key is marked handled only when the value was clamped.
                    e.Handled = true;
                }
                else if (qty < intUpDown_qty.Minimum.Value)
                {
                    qty = intUpDown_qty.Minimum.Value;
                    intUpDown_qty.Value = qty;
                    intUpDown_qty.Text = qty.ToString();
                    e.Handled = true;
                }
            }
            catch (Exception ee)
            {
                Func.SystemLogger(Define.LogStatus.Error, this, new[] { ee.Message + Environment.NewLine + ee.StackTrace });
            }
        }

        void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // Escape closes the window without sending anything, like Cancel.
            if (e.Key == Key.Escape)
                Close();
        }
    }
}
