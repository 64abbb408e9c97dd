/*
 * Runs an order-entry control for one symbol and account. The constructor loads styles, binds the
 * quote grids, attaches the inputs' event handlers, fills the form through SetData, and registers
 * for symbol and account change messages. The handlers below keep the inputs consistent with each
 * other and with the chosen account: quantity is snapped to its increment or reset to a minimum,
 * the account combo box resolves broker and account IDs, and price spinners step by one tick
 * through Util.GetPriceByTick. The stop-loss and stop-profit check boxes share one "don't show
 * again" preference and seed their distance from GetDefaultTick. Each handler catches its own
 * exceptions and passes them to Func.SystemLogger.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using TCQuoteWrapperAPILib;
using TCTradeWrapperAPILib;
using TCoreAPI;
using I4Framework;
using Xceed.Wpf.Toolkit;

namespace NewOrderBox
{
    public partial class OrderBox : UserControl
    {
        public TCQuoteAPIEx QuoteAPI;

        private int price_list_flag = 0;
        private int m_side = 0;
        private int m_orderType = 0;
        private string OrderType = "";
        /// <summary>
        /// The price spinners read this symbol for the tick step, while the quantity and
        /// default-tick code read orderData.Symbol instead, so both must name the same contract.
        /// </summary>
        public string m_symbol = "";
        public string symbol_underlying = "";
        /// <summary>
        /// Parsed as a number only in GetDefaultTick; an empty or unparsable value counts as 0,
        /// which makes the default tick 0.
        /// </summary>
        private string price_underlying = "";
        private string m_brokerid = "";
        private string m_account = "";
        private string keyname = "";
        private string lockacc = "";
        private string lockbroker = "";
        public OrderBoxData orderData;
        private decimal m_priceInterval;
        private Dictionary<String, List<String>> dict_orderTypeMatrix = new Dictionary<String, List<String>>();
        private int m_type = 0;
        private string m_end_date = "";
        private int m_left_day = -1;
        private string m_delta = "";
        private double min_delta = 0.05;
        private int mIn_left_day = 7;

        /// <summary>
        /// Red and green are only fallbacks; the constructor replaces both with theme resources,
        /// and the `as` cast leaves a field null if a resource is missing or is not a
        /// SolidColorBrush.
        /// </summary>
        private SolidColorBrush brush_up = Brushes.Red;
        private SolidColorBrush brush_down = Brushes.Green;

        private bool Bconn = false;
        private List<string> m_list_subSymbol = new List<string>();
        private ObservableCollection<SymbolLookupData> symbolList;

        private int ordertype = 0;
        private double price = 0;
        private long m_tradingPrice = 0, m_bid = 0, m_ask = 0;

        /// <summary>
        /// Stays null unless the constructor is given a list.
        /// </summary>
        private List<string> m_list_account;

        private bool needSetPrice = false;

        private bool auto_close_order_window = true;

        /// <summary>
        /// The arguments reach SetData only after every handler is attached, so any control values
        /// SetData changes already pass through those handlers. m_account and m_brokerid are set
        /// just before SetData, which receives the same account and broker.
        /// </summary>
        public OrderBox(int type, string account, string brokerid, string symbol, int qty, int side, String underlying = "", List<String> list_account = null, int OrderTypes = 0, double Price = 0)
        {
            // Must run first: it creates the named controls that the rest of the constructor binds
            // and subscribes to.
            this.InitializeComponent();
            Func.LoadResourceDictionary("pack://application:,,,/NewOrderBox;component/Styles.xaml");

            // A null list leaves m_list_account null, and that null is what SetData receives.
            if (list_account != null)
            {
                m_list_account = list_account;
            }

            // The autocomplete box shows this collection, so items added to it later show up in
            // the drop-down without rebinding.
            symbolList = new ObservableCollection<SymbolLookupData>();
            textBox_contract.ItemsSource = symbolList;

            brush_up = (Func.GetResource("NewOrderBox_FG_Up", null) as SolidColorBrush);
            brush_down = (Func.GetResource("NewOrderBox_FG_Down", null) as SolidColorBrush);
            grid_lastFive.DataContext = fiveData;
            grid_quote.DataContext = symbolData;

            this.textBox_contract.Populating += this.textBox_contract_Populating;
            this.textBox_contract.DropDownClosing += this.textBox_contract_DropDownClosing;
            this.textBox_contract.PreviewKeyDown += this.textBox_contract_PreviewKeyDown;

            this.Loaded += this.OrderBox_Loaded;
            this.Unloaded += this.OrderBox_Unloaded;
            btn_buy.Click += btn_buy_Click;
            btn_sell.Click += btn_sell_Click;
            btn_buyMarket.Click += btn_buyMarket_Click;
            btn_sellMarket.Click += btn_sellMarket_Click;
            btn_priceList1.Click += btn_priceList1_Click;
            btn_priceList2.Click += btn_priceList2_Click;
            btn_priceList3.Click += btn_priceList3_Click;
            intUpDown_tick.ValueChanged += intUpDown_tick_ValueChanged;
            combobox_PositionEffect.SelectionChanged += combobox_PositionEffect_SelectionChanged;
            combobox_OrderType.SelectionChanged += combobox_OrderType_SelectionChanged;
            combobox_TimeInForce.SelectionChanged += combobox_TimeInForce_SelectionChanged;
            combobox_account.SelectionChanged += combobox_account_SelectionChanged;
            buttonSpinner_price.Spin += buttonSpinner_price_Spin;
            buttonSpinner_stopPrice.Spin += buttonSpinner_stopPrice_Spin;
            buttonSpinner_limitPrice.Spin += buttonSpinner_limitPrice_Spin;
            checkBox_stopLoss.Click += checkBox_stopLoss_Click;
            checkBox_stopProfit.Click += checkBox_stopProfit_Click;
            floatingTip.MouseLeave += floatingTip_MouseLeave;
            intUpDown_qty.ValueChanged += intUpDown_qty_ValueChanged;
            intUpDown_qty.KeyUp += intUpDown_qty_KeyUp;

            this.m_account = account;
            this.m_brokerid = brokerid;
            SetData(type, account, brokerid, symbol, qty, side, underlying, m_list_account, OrderTypes, Price);

            // Centres the floating tip on its target, shifted 30 units to the right.
            floatingTip.HorizontalOffset = 30;
            floatingTip.Placement = PlacementMode.Center;

            // Registers this control for two named messages, one for symbol changes and one for
            // account changes.
            Func.RegisterMessage(this, "NewOrderBox_ChangeSymbol", false);
            Func.RegisterMessage(this, "NewOrderBox_ChangeAccount", false);
        }

        /// <summary>
        /// Corrects the quantity as soon as a key is released, if the text is not a positive
        /// integer.
        /// </summary>
        private void intUpDown_qty_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                int num = 0;
                // Unparsable or empty text leaves num at 0, so it falls into the reset branch
                // below.
                int.TryParse(intUpDown_qty.Text, out num);
                if (num <= 0)
                {
                    // Example: clearing the box for a "TC.S." symbol resets it to 100; for any
                    // other symbol the reset value is 1. Both orderData.Qty and the visible text
                    // get the new value.
                    if (orderData.Symbol.StartsWith("TC.S."))
                        num = 100;
                    else
                        num = 1;
                    orderData.Qty = num;
                    intUpDown_qty.Text = num.ToString();
                    e.Handled = true;
                }
            }
            catch (Exception e2)
            {
                Func.SystemLogger(Define.LogStatus.ERROR, this, e2.Message + Environment.NewLine + e2.StackTrace);
            }
        }

        /// <summary>
        /// Maps the selected item's Tag to a broker and account, then refreshes what depends on
        /// them.
        /// </summary>
        private void combobox_account_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (combobox_account.SelectedItem == null)
                {
                    return;
                }

                ComboBoxItem comboBoxItem = combobox_account.SelectedItem as ComboBoxItem;
                if (comboBoxItem != null)
                {
                    // The Tag is the key into both account maps.
                    string aggrId = comboBoxItem.Tag.ToString();
                    if (accountGroupMap.ContainsKey(aggrId))
                    {
                        this.m_brokerid = accountGroupMap[aggrId].BrokerID;
                        this.m_account = accountGroupMap[aggrId].Account;
                    }

                    // Checked after accountGroupMap, so when both maps hold the key, the values
                    // from accountMap win. If neither map holds it, the previous broker and
                    // account stay.
                    if (accountMap.ContainsKey(aggrId))
                    {
                        this.m_brokerid = accountMap[aggrId].BrokerID;
                        this.m_account = accountMap[aggrId].Account;
                    }

                    // Runs after both lookups so it sees the resolved IDs. The position key is
                    // "broker-account"; for example, broker B1 and account A9 give "B1-A9".
                    GetOrderTypeMatrix();
                    UpdatePositionQty(m_brokerid + "-" + m_account);
                }
            }
            catch (Exception e2)
            {
                Func.SystemLogger(Define.LogStatus.ERROR, this, e2.Message + Environment.NewLine + e2.StackTrace);
            }
        }

        private void combobox_TimeInForce_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                ComboBoxItem comboBoxItem = combobox_TimeInForce.SelectedItem as ComboBoxItem;
                // Only the "Iceberg" time-in-force shows the iceberg inputs; any other choice
                // collapses them.
                if (comboBoxItem.Tag.ToString() == "Iceberg")
                    stackPanel_iceberg.Visibility = Visibility.Visible;
                else
                    stackPanel_iceberg.Visibility = Visibility.Collapsed;
            }
            catch (Exception e2)
            {
                Func.SystemLogger(Define.LogStatus.ERROR, this, e2.Message + Environment.NewLine + e2.StackTrace);
            }
        }

        /// <summary>
        /// Rounds the quantity to the nearest multiple of the control's Increment, with a floor of
        /// one increment.
        /// </summary>
        private void intUpDown_qty_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // With an increment of 1 every integer is already a multiple, so no rounding is
            // needed.
            if (this.intUpDown_qty.Increment == 1 && this.intUpDown_qty.Increment != null)
                return;
            // Assigning Value below raises ValueChanged again, so the handler is detached to stop
            // it calling itself. It is reattached after the try/catch, so it comes back even when
            // an exception is logged.
            intUpDown_qty.ValueChanged -= intUpDown_qty_ValueChanged;
            try
            {
                int num = (int)this.intUpDown_qty.Value;
                double num2 = (double)num;
                int? increment = this.intUpDown_qty.Increment;
                double num3 = num2 / (double)increment.Value;
                // Example: increment 100 and value 250 give 2.5, which rounds away from zero to 3,
                // so the quantity becomes 300.
                num3 = Math.Round(num3, 0, MidpointRounding.AwayFromZero);
                increment = this.intUpDown_qty.Increment;
                num = (int)num3 * increment.Value;
                increment = this.intUpDown_qty.Increment;
                // Example: value 40 with increment 100 rounds to 0, so the box is set to 100
                // instead. A result equal to the increment takes this branch too, with the same
                // value.
                if (num <= increment.GetValueOrDefault() && increment != null)
                {
                    Xceed.Wpf.Toolkit.IntegerUpDown numericUpDown = this.intUpDown_qty;
                    increment = this.intUpDown_qty.Increment;
                    int? nullable = increment;
                    int? nullable2 = nullable.HasValue ? nullable.GetValueOrDefault() : new int?();
                    numericUpDown.Value = nullable2;
                }
                else
                    this.intUpDown_qty.Value = new int?(num);
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
            this.intUpDown_qty.ValueChanged += intUpDown_qty_ValueChanged;

        }

        /// <summary>
        /// Estimates a one-day price move in ticks from implied volatility. Futures use the move
        /// itself, options use a delta-gamma estimate of the move, and every other symbol gets 0.
        /// </summary>
        private int GetDefaultTick()
        {
            try
            {
                double iv = 0;
                // IV arrives as text such as "25%". The percent sign is removed and the number
                // divided by 100, so "25%" becomes 0.25; text that cannot be parsed gives 0.
                double.TryParse(orderData.IV.Replace("%", ""), out iv);
                iv = iv / 100.0;
                // Scales annual volatility to one day with the square root of 365 days: 0.25 /
                // 19.105 ≈ 0.01309.
                double dailyVol = iv / Math.Sqrt(365);
                double underlyingPrice = 0;
                double.TryParse(price_underlying, out underlyingPrice);
                // Example: underlying 100 with that volatility moves about 1.309 in a day.
                double move = (underlyingPrice) * dailyVol;
                if (orderData.Symbol.StartsWith("TC.F."))
                {
                    // The cast truncates toward zero, so 1.309 becomes 1.
                    return (int)move;
                }
                else if (orderData.Symbol.StartsWith("TC.O."))
                {
                    double delta = 0;
                    double.TryParse(orderData.Delta, out delta);
                    delta = Math.Abs(delta);
                    double gamma = 0;
                    double.TryParse(orderData.Gamma, out gamma);
                    // Example: move 1.309, delta 0.5 and gamma 0.1 give 0.6545 + 0.5 × 1.713 × 0.1
                    // ≈ 0.740, which truncates to 0. Delta uses its absolute value, so puts and
                    // calls give the same distance.
                    return (int)(move * delta + 0.5 * Math.Pow(move, 2) * gamma);
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception e2)
            {
                Func.SystemLogger(Define.LogStatus.ERROR, this, e2.Message + Environment.NewLine + e2.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Enables or disables the stop-profit distance to match the check box. On checking, it may
        /// ask for confirmation, then seeds the distance from GetDefaultTick.
        /// </summary>
        private void checkBox_stopProfit_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ((UIElement)this.intUpDown_stopProfit).IsEnabled = ((bool)this.checkBox_stopProfit.IsChecked);
                bool? isChecked = this.checkBox_stopProfit.IsChecked;
                if (isChecked.GetValueOrDefault() && isChecked.HasValue)
                {
                    // A missing preference counts as "0", so the alert shows until the user opts
                    // out. Stop-loss reads the same key, so opting out in either box silences
                    // both.
                    string str = Func.GetAppCommonProperty("DontShowStopLossProfitOrderAlert", "0").ToString();
                    if (str == "0")
                    {
                        DialogWindow dialog = new DialogWindow(false);
                        dialog.Width = 450.0;
                        dialog.Height = 250.0;
                        // The owner cast only works when the control's Parent is a Window. Any
                        // other parent throws here, and the catch logs the error with the box left
                        // enabled and checked.
                        dialog.Owner = (Window)this.Parent;
                        // Turns literal backslash-n sequences in the resource text into real line
                        // breaks.
                        dialog.txtBlock1.Text = Func.GetResource("NewOrderBox.k30", (object)"").ToString().Replace("\\n", "\r\n");
                        dialog.checkBox.Content = Func.GetResource("NewOrderBox.k31", (object)"Don't show this message next time").ToString();
                        dialog.checkBox.Visibility = Visibility.Visible;
                        dialog.checkBox.Margin = new Thickness(22.0, -5.0, 0.0, 20.0);
                        dialog.ShowDialog();
                        bool? dialogResult = dialog.DialogResult;
                        if (dialogResult.GetValueOrDefault() & dialogResult.HasValue)
                        {
                            // The default is set only after the user confirms, and the opt-out is
                            // saved only in that case.
                            this.intUpDown_stopProfit.Value = GetDefaultTick();
                            bool? isChecked1 = dialog.checkBox.IsChecked;
                            if (isChecked1.GetValueOrDefault() & isChecked1.HasValue)
                                Func.SetAppCommonProperty("DontShowStopLossProfitOrderAlert", "1", false);
                        }
                        else
                        {
                            // Cancelling the dialog undoes the check: the box is cleared, the
                            // input disabled, and the distance set to 0.
                            this.intUpDown_stopProfit.IsEnabled = false;
                            this.checkBox_stopProfit.IsChecked = new bool?(false);
                            this.intUpDown_stopProfit.Value = 0;
                        }
                    }
                    else
                        this.intUpDown_stopProfit.Value = GetDefaultTick();
                }
                else
                    this.intUpDown_stopProfit.Value = 0;
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }
        /// <summary>
        /// Same flow as stop-profit for the stop-loss distance, with the same alert text and the
        /// same preference key.
        /// </summary>
        private void checkBox_stopLoss_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ((UIElement)this.intUpDown_stopLoss).IsEnabled = ((bool)this.checkBox_stopLoss.IsChecked);
                bool? isChecked = this.checkBox_stopLoss.IsChecked;
                if (isChecked.GetValueOrDefault() && isChecked.HasValue)
                {
                    string str = Func.GetAppCommonProperty("DontShowStopLossProfitOrderAlert", "0").ToString();
                    if (str == "0")
                    {
                        DialogWindow dialog = new DialogWindow(false);
                        dialog.Width = 450.0;
                        dialog.Height = 250.0;
                        dialog.Owner = (Window)this.Parent;
                        dialog.txtBlock1.Text = Func.GetResource("NewOrderBox.k30", (object)"").ToString().Replace("\\n", "\r\n");
                        dialog.checkBox.Content = Func.GetResource("NewOrderBox.k31", (object)"Don't show this message next time").ToString();
                        dialog.checkBox.Visibility = Visibility.Visible;
                        dialog.checkBox.Margin = new Thickness(22.0, -5.0, 0.0, 20.0);
                        dialog.ShowDialog();
                        bool? dialogResult = dialog.DialogResult;
                        if (dialogResult.GetValueOrDefault() & dialogResult.HasValue)
                        {
                            this.intUpDown_stopLoss.Value = GetDefaultTick();
                            bool? isChecked1 = dialog.checkBox.IsChecked;
                            if (isChecked1.GetValueOrDefault() & isChecked1.HasValue)
                                Func.SetAppCommonProperty("DontShowStopLossProfitOrderAlert", "1", false);
                        }
                        else
                        {
                            this.intUpDown_stopLoss.IsEnabled = false;
                            this.checkBox_stopLoss.IsChecked = new bool?(false);
                            this.intUpDown_stopLoss.Value = 0;
                        }
                    }
                    else
                        this.intUpDown_stopLoss.Value = GetDefaultTick();
                }
                else
                    this.intUpDown_stopLoss.Value = 0;
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Moves the limit price one tick up or down for the current symbol.
        /// </summary>
        private void buttonSpinner_limitPrice_Spin(object sender, SpinEventArgs e)
        {
            try
            {
                int tick = 0;
                if (e.Direction == SpinDirection.Increase)
                {
                    tick = 1;
                }
                else
                {
                    tick = -1;
                }
                decimal price = 0;
                // An unparsable price counts as 0, so the first spin steps from 0.
                decimal.TryParse(this.textBox_limitPrice.Text, out price);
                // The tick size is looked up through m_symbol, not orderData.Symbol.
                decimal newPrice = Util.GetPriceByTick(m_symbol, price, tick);
                this.textBox_limitPrice.Text = newPrice.ToString();
            }
            catch (Exception e2)
            {
                Func.SystemLogger(Define.LogStatus.ERROR, this, e2.Message + Environment.NewLine + e2.StackTrace);
            }
        }

        /// <summary>
        /// Moves the stop price one tick up or down, in the same way as the limit price.
        /// </summary>
        private void buttonSpinner_stopPrice_Spin(object sender, SpinEventArgs e)
        {
            try
            {
                int tick = 0;
                if (e.Direction == SpinDirection.Increase)
                {
                    tick = 1;
                }
                else
                {
                    tick = -1;
                }
                decimal price = 0;
                decimal.TryParse(this.textBox_stopPrice.Text, out price);
                decimal newPrice = Util.GetPriceByTick(m_symbol, price, tick);
                this.textBox_stopPrice.Text = newPrice.ToString();
            }
            catch (Exception e2)
            {
                Func.SystemLogger(Define.LogStatus.ERROR, this, e2.Message + Environment.NewLine + e2.StackTrace);
            }

        }

        /// <summary>
        /// Moves the main order price one tick up or down; an empty box starts from 0.
        /// </summary>
        private void buttonSpinner_price_Spin(object sender, SpinEventArgs e)
        {
            try
            {
                int tick = 0;
                if (e.Direction == SpinDirection.Increase)
                {
                    tick = 1;
                }
                else
                {
                    tick = -1;
                }
                decimal price = 0;
                decimal.TryParse(this.textBox_price.Text, out price);
                decimal newPrice = Util.GetPriceByTick(m_symbol, price, tick);
                this.textBox_price.Text = newPrice.ToString();
            }
            catch (Exception e2)
            {
                Func.SystemLogger(Define.LogStatus.ERROR, this, e2.Message + Environment.NewLine + e2.StackTrace);
            }

        }

        /// <summary>
        /// Copies the tick input into m_tick whenever it changes. If the value is empty, the cast
        /// throws and the error is logged, so m_tick keeps its last value.
        /// </summary>
        private void intUpDown_tick_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            try
            {
                m_tick = (int)this.intUpDown_tick.Value;
            }
            catch (Exception e2)
            {
                Func.SystemLogger(Define.LogStatus.ERROR, this, e2.Message + Environment.NewLine + e2.StackTrace);
            }
        }
    }
}
