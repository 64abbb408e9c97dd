/*
 * Turns the order ticket's buttons into orders. Each buy or sell button sets m_side (1 buy, 2
 * sell), and the market buttons also set m_orderType to 1 for that one call; all of them then go
 * through btn_ok_Click. btn_ok_Click checks that an account is present, calls NewOrder, and
 * afterwards hides the hosting OrderBoxWindow unless a later step cleared auto_close_order_window.
 * NewOrder turns the spinners and combo boxes into a numeric order type, time-in-force, slicing
 * type and disclosed quantity, then sends stock symbols to NewOrderStock and futures or options to
 * NewOrderFutureOption. NewOrderStock resolves the account, checks the sell position and the stop
 * or touch prices against the stored bid and ask, fills a NOPStock and submits it through
 * TradeAPI.NewOrder2.
 */
namespace NewOrderBox
{
    using I4Framework;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Windows;
    using System.Windows.Controls;

    public partial class OrderBox : UserControl
    {
        /// <summary>
        /// Position-effect items 3 and 4 are hidden by default and shown again only for symbols
        /// that start with TC.O.SSE. and contain .C. anywhere in the rest. The combo box must hold
        /// at least five items, because GetItemAt throws for an index past the end.
        /// </summary>
        private void ChangeCoverSetting(string symbol, int side)
        {
            ComboBoxItem item = null;
            item = this.combobox_PositionEffect.Items.GetItemAt(3) as ComboBoxItem;
            item.Visibility = Visibility.Collapsed;
            item = this.combobox_PositionEffect.Items.GetItemAt(4) as ComboBoxItem;
            item.Visibility = Visibility.Collapsed;
            if (symbol.StartsWith("TC.O.SSE.") && symbol.Contains(".C."))
            {
                ComboBoxItem item2 = this.combobox_PositionEffect.Items.GetItemAt(4) as ComboBoxItem;
                item2.Visibility = Visibility.Visible;
                ComboBoxItem item3 = this.combobox_PositionEffect.Items.GetItemAt(3) as ComboBoxItem;
                item3.Visibility = Visibility.Visible;
            }
            // If the current choice has just been hidden, the selection falls back to item 0, so
            // NewOrder does not parse the Tag of an item the user can no longer see.
            item = this.combobox_PositionEffect.SelectedItem as ComboBoxItem;
            if ((item != null) && (item.Visibility == Visibility.Collapsed))
            {
                this.combobox_PositionEffect.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// ChangeCoverSetting runs before btn_ok_Click so the position effect that NewOrder reads
        /// is already one of the visible items. m_orderType is not touched here, so the order type
        /// comes from combobox_OrderType whenever m_orderType is 0.
        /// </summary>
        private void btn_buy_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.m_side = 1;
                this.ChangeCoverSetting(this.orderData.Symbol, this.m_side);
                this.btn_ok_Click(null, null);
            }
            catch (Exception exception)
            {
                Func.SystemLogger(Define.LogStatus.SYSTEM, this, new string[] { exception.Message + Environment.NewLine + exception.StackTrace });
            }
        }

        /// <summary>
        /// Setting m_orderType to 1 sends NewOrder down the order-type-matrix path instead of
        /// reading combobox_OrderType. The reset to 0 still runs when the order fails, because
        /// btn_ok_Click logs its own exceptions. ChangeCoverSetting is not called on this path, so
        /// the position effect stays as the user left it.
        /// </summary>
        private void btn_buyMarket_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.m_side = 1;
                this.m_orderType = 1;
                this.btn_ok_Click(null, null);
                this.m_orderType = 0;
            }
            catch (Exception exception)
            {
                Func.SystemLogger(Define.LogStatus.SYSTEM, this, new string[] { exception.Message + Environment.NewLine + exception.StackTrace });
            }
        }

        /// <summary>
        /// This acts only when the control sits directly in an OrderBoxWindow. The window is hidden
        /// rather than closed, after both the product subscription and all other subscriptions have
        /// been dropped.
        /// </summary>
        private void btn_cancel_Click(object sender, RoutedEventArgs e)
        {
            OrderBoxWindow parent = this.Parent as OrderBoxWindow;
            if (parent != null)
            {
                this.UnSubProduct();
                this.UnSubAll();
                parent.Hide();
                if (Application.Current.MainWindow.Visibility == Visibility.Visible)
                {
                    // The short pause comes before focus goes back to the main window, and it
                    // happens only while the main window is visible.
                    System.Threading.Thread.Sleep(10);
                    Application.Current.MainWindow.Activate();
                }
            }
        }

        private void btn_ok_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // An order needs an account in orderData, and also either a selected account item
                // or a typed account name; if either is missing, the user is asked to log in.
                if ((this.orderData.Account == "") || ((this.combobox_account.SelectedItem == null) && (this.textBox_accountname.Text == "")))
                {
                    TCoreAPI.DialogWindow window = new TCoreAPI.DialogWindow(false) {
                        SizeToContent = SizeToContent.Manual,
                        Height = 150.0,
                        Width = 300.0
                    };
                    window.checkBox.Visibility = Visibility.Collapsed;
                    Window parent = this.Parent as Window;
                    if (parent != null)
                    {
                        window.Owner = parent;
                    }
                    else
                    {
                        window.Owner = Application.Current.MainWindow;
                    }
                    window.btn_no.Visibility = Visibility.Collapsed;
                    window.txtBlock1.Text = Func.GetResource("NewOrderBox.k36", "Please login account.").ToString();
                    // ShowDialog blocks until the user confirms. The parent is then closed rather
                    // than hidden, and this happens for any parent Window, not only an
                    // OrderBoxWindow.
                    window.ShowDialog();
                    if (parent != null)
                    {
                        this.UnSubAll();
                        parent.Close();
                    }
                }
                else
                {
                    this.NewOrder();
                    // NewOrder sets this flag to true first. NewOrderStock clears it when a price
                    // check refuses the order or when the user declines a market order, so the
                    // ticket stays open in those cases. A zero quantity or a symbol outside TC.S.,
                    // TC.F. and TC.O. leaves the flag true, so the window hides with nothing sent.
                    if (this.auto_close_order_window)
                    {
                        OrderBoxWindow parent = this.Parent as OrderBoxWindow;
                        if (parent != null)
                        {
                            this.UnSubAll();
                            parent.Hide();
                            if (Application.Current.MainWindow.Visibility == Visibility.Visible)
                            {
                                System.Threading.Thread.Sleep(10);
                                Application.Current.MainWindow.Activate();
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                Func.SystemLogger(Define.LogStatus.SYSTEM, this, new string[] { exception.Message + Environment.NewLine + exception.StackTrace });
            }
        }

        private void btn_sell_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.m_side = 2;
                this.ChangeCoverSetting(this.orderData.Symbol, this.m_side);
                this.btn_ok_Click(null, null);
            }
            catch (Exception exception)
            {
                Func.SystemLogger(Define.LogStatus.SYSTEM, this, new string[] { exception.Message + Environment.NewLine + exception.StackTrace });
            }
        }

        private void btn_sellMarket_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.m_side = 2;
                this.m_orderType = 1;
                this.btn_ok_Click(null, null);
                this.m_orderType = 0;
            }
            catch (Exception exception)
            {
                Func.SystemLogger(Define.LogStatus.SYSTEM, this, new string[] { exception.Message + Environment.NewLine + exception.StackTrace });
            }
        }

        private string GetGUID()
        {
            // Format "N" gives 32 hexadecimal digits with no hyphens or braces.
            return Guid.NewGuid().ToString("N");
        }

        /// <summary>
        /// Runs after btn_ok_Click has checked the account. Every read of a spinner Value.Value or
        /// a combo-box Tag throws when the control is empty or unselected; the catch then logs the
        /// exception and no order is sent.
        /// </summary>
        private void NewOrder()
        {
            try
            {
                // Set before any other step, so an exception later in this method still leaves the
                // window set to auto-close.
                this.auto_close_order_window = true;
                int qty = this.intUpDown_qty.Value.Value;
                ComboBoxItem selectedItem = this.combobox_PositionEffect.SelectedItem as ComboBoxItem;
                // The position effect is the integer stored in the selected item's Tag; a Tag that
                // is not a number makes int.Parse throw.
                int positionEffect = int.Parse(selectedItem.Tag.ToString());
                int orderType = this.m_orderType;
                int slicedType = 0;
                int discloseQty = 0;
                int timeInForce = 0;
                string timeInForceTag = "";
                int tick = this.intUpDown_tick.Value.Value;
                ComboBoxItem timeInForceItem = this.combobox_TimeInForce.SelectedItem as ComboBoxItem;
                timeInForceTag = timeInForceItem.Tag.ToString();
                // 0 means the limit buy and sell buttons were used, so both the order type and the
                // time-in-force come from the combo boxes. A TIF tag that is not in the switch
                // leaves timeInForce at 0.
                if (orderType == 0)
                {
                    ComboBoxItem orderTypeItem = this.combobox_OrderType.SelectedItem as ComboBoxItem;
                    orderType = int.Parse(orderTypeItem.Tag.ToString());
                    switch (timeInForceTag)
                    {
                        case "ROD":
                            timeInForce = 1;
                            break;

                        case "IOC":
                            timeInForce = 2;
                            break;

                        case "FOK":
                            timeInForce = 3;
                            break;

                        case "GTC":
                            timeInForce = 4;
                            break;

                        case "GTD":
                            timeInForce = 5;
                            break;

                        case "OPG":
                            timeInForce = 6;
                            break;

                        case "TFXQ":
                            timeInForce = 8;
                            break;

                        // Iceberg is sent as ROD with slicing enabled; the settings chosen here
                        // are reset again by the block after the if/else.
                        case "Iceberg":
                            timeInForce = 1;
                            slicedType = 1;
                            discloseQty = this.intUpDown_disclose.Value.Value;
                            break;
                    }
                }
                else if (orderType == 1)
                {
                    // Argument 0 asks for the matrix of order types and their allowed
                    // time-in-force values, upper-cased so that the key and value checks below
                    // match.
                    string str2 = TradeAPI.GetOrderTypeMatrix(this.orderData.BrokerID, this.orderData.Account, this.orderData.Symbol, 0).ToUpper();
                    this.dict_orderTypeMatrix.Clear();
                    string[] strArray = str2.Split(new char[] { ';' });
                    foreach (string str3 in strArray)
                    {
                        if (str3 != "")
                        {
                            string[] strArray2 = str3.Split(new char[] { ':' });
                            // Each matrix entry has the form TYPE:TIF,TIF, and entries are joined
                            // by ';'. For example, "MARKET:ROD,IOC;LIMIT:ROD" gives MARKET → [ROD,
                            // IOC]. An entry without ':' throws on strArray2[1], and the catch
                            // below drops the whole order. The field dictionary is cleared before
                            // it is filled, so keys from earlier calls do not stay in it.
                            List<string> list = strArray2[1].Split(new char[] { ',' }).ToList<string>();
                            this.dict_orderTypeMatrix[strArray2[0]] = list;
                        }
                    }
                    // Keys are tried in a fixed order: MARKET, then 5LVLMKT (type 22), then BST
                    // (type 20). In each list ROD wins over IOC, and IOC over FOK. For example,
                    // "LIMIT:ROD;5LVLMKT:IOC,FOK" gives orderType 22 with timeInForce 2. If none
                    // of the three keys is present, orderType stays 1 and timeInForce stays 0.
                    if (this.dict_orderTypeMatrix.ContainsKey("MARKET"))
                    {
                        List<string> list2 = this.dict_orderTypeMatrix["MARKET"];
                        if (list2.Contains("ROD"))
                        {
                            timeInForce = 1;
                        }
                        else if (list2.Contains("IOC"))
                        {
                            timeInForce = 2;
                        }
                        else if (list2.Contains("FOK"))
                        {
                            timeInForce = 3;
                        }
                    }
                    else if (this.dict_orderTypeMatrix.ContainsKey("5LVLMKT"))
                    {
                        orderType = 22;
                        List<string> list3 = this.dict_orderTypeMatrix["5LVLMKT"];
                        if (list3.Contains("ROD"))
                        {
                            timeInForce = 1;
                        }
                        else if (list3.Contains("IOC"))
                        {
                            timeInForce = 2;
                        }
                        else if (list3.Contains("FOK"))
                        {
                            timeInForce = 3;
                        }
                    }
                    else if (this.dict_orderTypeMatrix.ContainsKey("BST"))
                    {
                        orderType = 20;
                        List<string> list4 = this.dict_orderTypeMatrix["BST"];
                        if (list4.Contains("ROD"))
                        {
                            timeInForce = 1;
                        }
                        else if (list4.Contains("IOC"))
                        {
                            timeInForce = 2;
                        }
                        else if (list4.Contains("FOK"))
                        {
                            timeInForce = 3;
                        }
                    }
                }
                // This applies on both the limit and market paths. An Iceberg choice always ends
                // as ROD with the disclosed quantity from the spinner.
                if (timeInForceTag == "Iceberg")
                {
                    // The slicing type is chosen by comparing the item's displayed text with the
                    // localized k64 resource: a match gives 4, and any other text gives 1.
                    if (timeInForceItem.Content.ToString() == Func.GetResource("NewOrderBox.k64", "拆单").ToString())
                    {
                        slicedType = 4;
                    }
                    else
                    {
                        slicedType = 1;
                    }
                    discloseQty = this.intUpDown_disclose.Value.Value;
                    timeInForce = 1;
                }
                // Orders with a quantity of zero or less are dropped here without a message.
                if (qty > 0)
                {
                    // The instrument class comes from the symbol prefix: TC.S. goes to the stock
                    // path, while TC.F. and TC.O. share the futures and options path.
                    if (this.orderData.Symbol.StartsWith("TC.S."))
                    {
                        this.NewOrderStock(qty, this.m_side, orderType, timeInForce, tick);
                    }
                    else if (this.orderData.Symbol.StartsWith("TC.F.") || this.orderData.Symbol.StartsWith("TC.O."))
                    {
                        this.NewOrderFutureOption(qty, this.m_side, positionEffect, orderType, timeInForce, tick, slicedType, discloseQty);
                    }
                }
            }
            catch (Exception exception)
            {
                Func.SystemLogger(Define.LogStatus.SYSTEM, this, new string[] { exception.Message + Environment.NewLine + exception.StackTrace });
            }
        }

        /// <summary>
        /// Returns early, without sending, at any failed check. It clears auto_close_order_window
        /// only for the price-rule refusals and for a declined market order. For the
        /// missing-account and short-position cases it leaves the flag true.
        /// </summary>
        private void NewOrderStock(int qty, int side, int OrderType, int TimeInForce, int tick)
        {
            try
            {
                this.auto_close_order_window = true;
                string brokerID = this.orderData.BrokerID;
                string account = this.orderData.Account;
                // A selected account item overrides orderData. Its Tag is looked up first in
                // accountGroupMap and then in accountMap, so accountMap wins when both maps hold
                // the key.
                if ((this.combobox_account.Items.Count > 0) && (this.combobox_account.SelectedItem != null))
                {
                    ComboBoxItem selectedItem = this.combobox_account.SelectedItem as ComboBoxItem;
                    string key = selectedItem.Tag.ToString();
                    if (accountGroupMap.ContainsKey(key))
                    {
                        brokerID = accountGroupMap[key].BrokerID;
                        account = accountGroupMap[key].Account;
                    }
                    if (accountMap.ContainsKey(key))
                    {
                        brokerID = accountMap[key].BrokerID;
                        account = accountMap[key].Account;
                    }
                }
                else if (this.textBox_accountname.Text == "")
                {
                    return;
                }
                // The broker and account must both be non-empty after resolution, or nothing is
                // sent.
                if ((account == "") || (brokerID == ""))
                {
                    return;
                }
                // A sell needs held stock. Positions are keyed as broker-account,symbol; for
                // example, broker "B", account "123" and symbol "TC.S.X" give "B-123,TC.S.X".
                if (side == 2)
                {
                    int num = 0;
                    int num2 = 0;
                    if (dict_position.ContainsKey(brokerID + "-" + account + "," + this.orderData.Symbol))
                    {
                        PositionData data = dict_position[brokerID + "-" + account + "," + this.orderData.Symbol];
                        num = data.Qty;
                        num2 = data.Available;
                    }
                    // A missing position counts as Qty 0 and is refused. A position is also
                    // refused when Available is below the order quantity, for example Available
                    // 500 against qty 1000.
                    if ((num <= 0) || (num2 < qty))
                    {
                        TCoreAPI.DialogWindow window = new TCoreAPI.DialogWindow(false) {
                            SizeToContent = SizeToContent.Manual,
                            Height = 150.0,
                            Width = 300.0
                        };
                        window.checkBox.Visibility = Visibility.Collapsed;
                        Window parent = this.Parent as Window;
                        if (parent != null)
                        {
                            window.Owner = parent;
                        }
                        else
                        {
                            window.Owner = Application.Current.MainWindow;
                        }
                        window.btn_no.Visibility = Visibility.Collapsed;
                        window.txtBlock1.Text = Func.GetResource("NewOrderBox.k35", "Available position not enough.").ToString();
                        window.ShowDialog();
                        // Here too the parent window is closed, not hidden, after the warning.
                        if (parent != null)
                        {
                            this.UnSubAll();
                            parent.Close();
                        }
                        return;
                    }
                }
                TCTradeWrapperAPILib.NOPStock stock = new TCTradeWrapperAPILib.NOPStock();
                stock.Symbol = this.orderData.Symbol;
                stock.BrokerID = brokerID;
                stock.Account = account;
                stock.OrderQty = qty;
                // UserKey1 carries the member ID and UserKey3 tags the order as coming from the
                // ticket; UserKey2 is filled just before submission.
                stock.UserKey1 = TCoreAPI.Member.MemberID;
                stock.UserKey3 = "OrderTicket";
                stock.TimeInForce = TimeInForce;
                stock.OrderType = OrderType;
                stock.Side = side;
                // The price checks below run only when both a bid and an ask have been stored.
                // Without a quote, stop and touch prices are sent unchecked.
                if ((this.m_ask > 0L) && (this.m_bid > 0L))
                {
                    // For stop-style types, a buy stop must not be below the ask and a sell stop
                    // must not be above the bid. For example, with the ask at 10.50, a buy stop at
                    // 10.40 is refused with k53. Literal \n sequences in the resource text become
                    // real line breaks.
                    int[] values = new int[] { 3, 4, 5, 6, 12, 13, 300, 400 };
                    if (values.Contains<int>(OrderType))
                    {
                        long num3 = TCoreAPI.Util.ConvertToTrade(this.orderData.Symbol, this.textBox_stopPrice.Text);
                        if (stock.Side == 1)
                        {
                            if (num3 < this.m_ask)
                            {
                                ((Window) new TCoreAPI.DialogWindow(false) { Owner = (Window) base.Parent, txtBlock1 = { Text = Func.GetResource("NewOrderBox.k53", "").ToString().Replace(@"\n", "\r\n") }, btn_no = { Visibility = Visibility.Collapsed } }).ShowDialog();
                                this.auto_close_order_window = false;
                                return;
                            }
                        }
                        else if ((stock.Side == 2) && (num3 > this.m_bid))
                        {
                            ((Window) new TCoreAPI.DialogWindow(false) { Owner = (Window) base.Parent, txtBlock1 = { Text = Func.GetResource("NewOrderBox.k54", "").ToString().Replace(@"\n", "\r\n") }, btn_no = { Visibility = Visibility.Collapsed } }).ShowDialog();
                            this.auto_close_order_window = false;
                            return;
                        }
                    }
                    // For the touch types 7 and 8 the rule is the reverse: a buy touch price above
                    // the ask is refused (k55), and so is a sell touch price below the bid (k56).
                    int[] numArray2 = new int[] { 7, 8 };
                    if (numArray2.Contains<int>(OrderType))
                    {
                        long num4 = TCoreAPI.Util.ConvertToTrade(this.orderData.Symbol, this.textBox_stopPrice.Text);
                        if (stock.Side == 1)
                        {
                            if (num4 > this.m_ask)
                            {
                                ((Window) new TCoreAPI.DialogWindow(false) { Owner = (Window) base.Parent, txtBlock1 = { Text = Func.GetResource("NewOrderBox.k55", "").ToString().Replace(@"\n", "\r\n") }, btn_no = { Visibility = Visibility.Collapsed } }).ShowDialog();
                                this.auto_close_order_window = false;
                                return;
                            }
                        }
                        else if ((stock.Side == 2) && (num4 < this.m_bid))
                        {
                            ((Window) new TCoreAPI.DialogWindow(false) { Owner = (Window) base.Parent, txtBlock1 = { Text = Func.GetResource("NewOrderBox.k56", "").ToString().Replace(@"\n", "\r\n") }, btn_no = { Visibility = Visibility.Collapsed } }).ShowDialog();
                            this.auto_close_order_window = false;
                            return;
                        }
                    }
                    // These types carry both a stop and a limit. A buy limit below its stop, or a
                    // sell limit above it, is refused; for example, a buy with stop 10.50 and
                    // limit 10.40 stops here. Types 4 and 400 show k57/k58, and the others show
                    // k59/k60.
                    int[] numArray3 = new int[] { 4, 6, 8, 13, 400 };
                    if (numArray3.Contains<int>(OrderType))
                    {
                        long num5 = TCoreAPI.Util.ConvertToTrade(this.orderData.Symbol, this.textBox_stopPrice.Text);
                        long num6 = TCoreAPI.Util.ConvertToTrade(this.orderData.Symbol, this.textBox_limitPrice.Text);
                        if (stock.Side == 1)
                        {
                            if (num6 < num5)
                            {
                                TCoreAPI.DialogWindow window2 = new TCoreAPI.DialogWindow(false) {
                                    Owner = (Window) base.Parent
                                };
                                if (OrderType == 4 || OrderType == 400)
                                {
                                    window2.txtBlock1.Text = Func.GetResource("NewOrderBox.k57", "").ToString().Replace(@"\n", "\r\n");
                                }
                                else
                                {
                                    window2.txtBlock1.Text = Func.GetResource("NewOrderBox.k59", "").ToString().Replace(@"\n", "\r\n");
                                }
                                window2.btn_no.Visibility = Visibility.Collapsed;
                                window2.ShowDialog();
                                this.auto_close_order_window = false;
                                return;
                            }
                        }
                        else if ((stock.Side == 2) && (num6 > num5))
                        {
                            TCoreAPI.DialogWindow window3 = new TCoreAPI.DialogWindow(false) {
                                Owner = (Window) base.Parent
                            };
                            if (OrderType == 4 || OrderType == 400)
                            {
                                window3.txtBlock1.Text = Func.GetResource("NewOrderBox.k58", "").ToString().Replace(@"\n", "\r\n");
                            }
                            else
                            {
                                window3.txtBlock1.Text = Func.GetResource("NewOrderBox.k60", "").ToString().Replace(@"\n", "\r\n");
                            }
                            window3.btn_no.Visibility = Visibility.Collapsed;
                            window3.ShowDialog();
                            this.auto_close_order_window = false;
                            return;
                        }
                    }
                }
                // The switch uses the order type as chosen on screen. Types 300 and 400 are
                // rewritten on stock to 3 and 4, with Synthetic set to 1, while the checks above
                // still see 300 and 400.
                switch (OrderType)
                {
                    // Market orders carry price "0". The query with argument 6 returns "FALSE"
                    // when a confirmation is needed. Only an explicit false from that dialog
                    // aborts the order and keeps the ticket open; true or no result lets it go
                    // ahead.
                    case 1:
                    {
                        stock.Price = "0"; 
                        string str4 = TradeAPI.GetOrderTypeMatrix(stock.BrokerID, stock.Account, stock.Symbol, 6).ToUpper();
                        if (str4.ToUpper() == "FALSE")
                        {
                            string symbolName = TCoreAPI.Util.GetSymbolName(stock.Symbol);
                            Window window4 = TCoreAPI.Util.ShowDialogMessage(1, symbolName, Window.GetWindow(this));
                            if (window4.DialogResult.HasValue)
                            {
                                bool? dialogResult = window4.DialogResult;
                                if (!dialogResult.GetValueOrDefault() && dialogResult.HasValue)
                                {
                                    this.auto_close_order_window = false;
                                    return;
                                }
                            }
                        }
                        break;
                    }
                    // The limit price is the typed price plus tick offsets. The tick size is
                    // scaled by 10^10; for example, a size of "0.05" gives 500,000,000 per tick,
                    // so tick 2 adds 1,000,000,000. An unparsable tick size leaves d at 0, and the
                    // offset is then 0.
                    case 2:
                    {
                        long num = TCoreAPI.Util.ConvertToTrade(this.orderData.Symbol, this.textBox_price.Text);
                        decimal d = new decimal(0);
                        decimal.TryParse(TCoreAPI.Util.GetInstrumentInfo(this.orderData.Symbol).TickSize, out d);
                        long num8 = (long) (d * 10000000000M);
                        num += tick * num8;
                        stock.Price = num.ToString();
                        break;
                    }
                    // Type 3 is a native stop-market order: the stop price comes from the stop
                    // box, the price is 0, and TouchField is 1.
                    case 3:
                    {
                        stock.Synthetic = 0;
                        long num9 = TCoreAPI.Util.ConvertToTrade(this.orderData.Symbol, this.textBox_stopPrice.Text);
                        stock.StopPrice = num9.ToString();
                        stock.Price = "0";
                        stock.TouchField= 1;
                        break;
                    }
                    // Type 4 is a native stop-limit order: it takes its stop from the stop box and
                    // its limit from the limit-price box.
                    case 4:
                    {
                        stock.Synthetic = 0;
                        long num10 = TCoreAPI.Util.ConvertToTrade(this.orderData.Symbol, this.textBox_stopPrice.Text);
                        stock.StopPrice = num10.ToString();
                        long num11 = TCoreAPI.Util.ConvertToTrade(this.orderData.Symbol, this.textBox_limitPrice.Text);
                        stock.Price = num11.ToString();
                        stock.TouchField = 1;
                        break;
                    }
                    // 300 and 400 are the synthetic forms of 3 and 4 and carry the same price
                    // fields.
                    case 300:
                    {
                        stock.OrderType = 3;
                        stock.Synthetic = 1;
                        long num16 = TCoreAPI.Util.ConvertToTrade(this.orderData.Symbol, this.textBox_stopPrice.Text);
                        stock.StopPrice = num16.ToString();
                        stock.Price = "0";
                        stock.TouchField = 1;
                        break;
                    }
                    case 400:
                    {
                        stock.OrderType = 4;
                        stock.Synthetic = 1;
                        long num17 = TCoreAPI.Util.ConvertToTrade(this.orderData.Symbol, this.textBox_stopPrice.Text);
                        stock.StopPrice = num17.ToString();
                        long num18 = TCoreAPI.Util.ConvertToTrade(this.orderData.Symbol, this.textBox_limitPrice.Text);
                        stock.Price = num18.ToString();
                        stock.TouchField = 1;
                        break;
                    }
                    // Types 5, 6, 12 and 13 set only TouchField in this method; no price or stop
                    // price is assigned to them here.
                    case 5:
                        stock.TouchField = 1;
                        break;

                    case 6:
                        stock.TouchField = 1;
                        break;

                    // Touch orders put the stop box into TouchPrice instead of StopPrice. Type 7
                    // uses condition 4 with no limit price, and type 8 adds the limit price with
                    // condition 2.
                    case 7:
                    {
                        long num12 = TCoreAPI.Util.ConvertToTrade(this.orderData.Symbol, this.textBox_stopPrice.Text);
                        stock.TouchPrice = num12.ToString();
                        stock.TouchField = 1;
                        stock.TouchCondition = 4;
                        break;
                    }
                    case 8:
                    {
                        long num13 = TCoreAPI.Util.ConvertToTrade(this.orderData.Symbol, this.textBox_stopPrice.Text);
                        stock.TouchPrice = num13.ToString();
                        long num14 = TCoreAPI.Util.ConvertToTrade(this.orderData.Symbol, this.textBox_limitPrice.Text);
                        stock.Price = num14.ToString();
                        stock.TouchField = 1;
                        stock.TouchCondition = 2;
                        break;
                    }
                    case 12:
                        stock.TouchField = 1;
                        break;

                    case 13:
                        stock.TouchField = 1;
                        break;

                    // Types 20 through 24 (0x14–0x18), which include the BST and 5LVLMKT choices
                    // from NewOrder, are sent with price "0".
                    case 20:
                        stock.Price = "0";
                        break;

                    case 0x15:
                        stock.Price = "0";
                        break;

                    case 0x16:
                        stock.Price = "0";
                        break;

                    case 0x17:
                        stock.Price = "0";
                        break;

                    case 0x18:
                        stock.Price = "0";
                        break;
                }
                // UserKey2 becomes compact JSON, for example {"MSG":"Buy Qty=1000"}. Any side
                // other than 1 or 2 leaves only the quantity text.
                string str5 = "";
                if (side == 1)
                {
                    str5 = "Buy";
                }
                else if (side == 2)
                {
                    str5 = "Sell";
                }
                str5 = str5 + " Qty=" + qty;
                JObject obj2 = new JObject();
                obj2["MSG"] = str5;
                stock.UserKey2 = obj2.ToString(Newtonsoft.Json.Formatting.None, new Newtonsoft.Json.JsonConverter[0]);

                if (TradeAPI != null)
                {
                    // The first argument of NewOrder2 is the constant 8. The return code and all
                    // order fields are logged before the result is checked.
                    int num15 = TradeAPI.NewOrder2(8, stock);
                    Func.SystemLogger(Define.LogStatus.DBG, this, new string[] { 
                        "[New Order] ret=" + num15 + " ●[Symbol]" + stock.Symbol.ToString() + 
                        " ●[BrokerID]" + stock.BrokerID.ToString() + " ●[Account]" + stock.Account.ToString() + 
                        " ●[OrderQty]" + stock.OrderQty.ToString() + " ●[UserKey1]" + stock.UserKey1.ToString() + 
                        " ●[UserKey2]" + stock.UserKey2.ToString() + " ●[UserKey3]" + stock.UserKey3.ToString() + 
                        " ●[Side]" + stock.Side.ToString() + " ●[OrderType]" + stock.OrderType.ToString() + 
                        " ●[TimeInForce]" + stock.TimeInForce.ToString() + " ●[Price]" + stock.Price.ToString() + 
                        " ●[StopPrice]" + stock.StopPrice.ToString() + " ●[ExtCommands]" + stock.ExtCommands.ToString() + 
                        " ●[Synthetic]" + stock.Synthetic.ToString()
                    });
                    // A negative return is turned into text with GetNewOrderErrorMsg, then logged
                    // and shown. auto_close_order_window stays true, so the ticket still hides
                    // once the user dismisses the message.
                    if (num15 < 0)
                    {
                        string newOrderErrorMsg = TCoreAPI.Util.GetNewOrderErrorMsg(num15);
                        Func.SystemLogger(Define.LogStatus.DBG, this, new string[] { "[New Order] error message = " + newOrderErrorMsg });
                        ((Window) new TCoreAPI.DialogWindow(false) { Owner = (Window) base.Parent, txtBlock1 = { Text = newOrderErrorMsg }, checkBox = { Visibility = Visibility.Collapsed }, btn_no = { Visibility = Visibility.Collapsed } }).ShowDialog();
                    }
                }
            }
            catch (Exception exception)
            {
                Func.SystemLogger(Define.LogStatus.SYSTEM, this, new string[] { exception.Message + Environment.NewLine + exception.StackTrace });
            }
        }
    }
}
