/*
 * Loads a symbol, side, quantity and account into the order box, then keeps it in step with
 * quotes, positions and framework messages. SetData resets the order type, quantity steps and
 * panel visibility and drops old subscriptions. It binds a fresh OrderBoxData as DataContext,
 * fills in positions and lays out the price controls by m_type. It then calls Connect, which
 * subscribes quotes through subsymbol and rebuilds the order type list through GetOrderTypeMatrix.
 * Positions come from dict_position under "broker-account,symbol" keys. OnFrameworkMessageEx
 * applies later symbol or account changes to the same shared state.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

using TCQuoteWrapperAPILib;
using TCTradeWrapperAPILib;

using I4Framework;
using static I4Framework.Define;

using System.Diagnostics;

namespace NewOrderBox
{
    /// <summary>
    /// OrderBox.xaml 的互動邏輯
    /// </summary>
    public partial class OrderBox : UserControl
    {
        #region Public Method
        /// <summary>
        /// Rebuilds the whole box for a new order. The branches below handle type values 0, 1 and
        /// 2; any other value leaves the price controls as they were. Only OrderTypes 2 keeps
        /// Price, and the catch logs any exception, so a failure partway leaves whatever setup had
        /// already run.
        /// </summary>
        public void SetData(int type, string account, string brokerid, string symbol, int qty, int side, string underlying = "", List<string> list_account = null,int OrderTypes = 0,double Price = 0)
        {
            try
            {
                // ordertype is read again when the order type list is rebuilt: a value of 2
                // selects the second list entry instead of the first.
                if (OrderTypes == 2)
                {
                    ordertype = OrderTypes;
                    price = Price;
                }
                else
                {
                    price = 0;
                    ordertype = 0;
                    // The guard covers a combo box that is not yet filled, where setting
                    // SelectedIndex 0 would have no item to select.
                    if (combobox_OrderType != null && combobox_OrderType.Items.Count > 0)
                    {
                        combobox_OrderType.SelectedIndex = 0;
                    }
                }

                // A null list keeps the previous m_list_account, so the account choices survive
                // calls that pass no list.
                if (list_account != null)
                {
                    m_list_account = list_account;
                }
                // Depth and order type data for the old symbol are cleared first; when TradeAPI is
                // still null, GetOrderTypeMatrix returns early and would otherwise leave the old
                // entries in dict_orderTypeMatrix.
                ClearFiveData();
                dict_orderTypeMatrix.Clear();
                // A blank account or broker keeps the previous m_account or m_brokerid. However,
                // OrderBoxData and UpdatePositionQty further down receive the raw parameters.
                if (!String.IsNullOrWhiteSpace(account))
                {
                    m_account = account;
                }
                if (!String.IsNullOrWhiteSpace(brokerid))
                {
                    m_brokerid = brokerid;
                }

                m_symbol = symbol;
                symbolData.Symbol = m_symbol;
                // For "TC.S." symbols, quantities move in steps of 100, and a qty below 100 is
                // read as a count of hundreds: 3 becomes 300, while 150 stays 150. A qty of 0
                // becomes 0, and -2 becomes -200; the check below then raises both to 100.
                if (symbol.StartsWith("TC.S."))
                {
                    if (qty < 100)
                    {
                        qty = qty * 100;
                    }
                    intUpDown_qty.Increment = 100;
                    intUpDown_qty.Minimum = 100;
                    text_qty.Text = Func.GetResource("NewOrderBox.k161", "Qty").ToString();
                }
                else
                {
                    intUpDown_qty.Increment = 1;
                    intUpDown_qty.Minimum = 1;
                    text_qty.Text = Func.GetResource("NewOrderBox.k16", "Qty").ToString();
                }
                // A zero or negative quantity falls back to one increment: 100 for "TC.S."
                // symbols, otherwise 1.
                if (qty <= 0)
                {
                    qty = (int)intUpDown_qty.Increment;
                }
                m_type = type;

                #region Check visibility
                // "TC.S." symbols hide the position effect, position and stop-loss/profit panels.
                // Other symbols show them, and the stop-loss/profit panel depends on the app
                // property EnableStopLossProfit, which defaults to "1" (shown).
                if (symbol.StartsWith("TC.S."))
                {
                    text_PositionEffect.Visibility = System.Windows.Visibility.Collapsed;
                    combobox_PositionEffect.Visibility = System.Windows.Visibility.Collapsed;
                    grid_position.Visibility = System.Windows.Visibility.Collapsed;
                    grid_stopLossProfit.Visibility = System.Windows.Visibility.Collapsed;
                }
                else
                {
                    text_PositionEffect.Visibility = System.Windows.Visibility.Visible;
                    combobox_PositionEffect.Visibility = System.Windows.Visibility.Visible;
                    grid_position.Visibility = System.Windows.Visibility.Visible;

                    string EnableStopLossProfit = Func.GetAppCommonProperty("EnableStopLossProfit", "1").ToString();
                    if (EnableStopLossProfit == "1")
                    {
                        grid_stopLossProfit.Visibility = System.Windows.Visibility.Visible;
                    }
                    else
                    {
                        grid_stopLossProfit.Visibility = System.Windows.Visibility.Collapsed;
                    }
                }
                #endregion
                // unsubscribe
                UnSubProduct();
                // Subscriptions for the old symbol are dropped before symbol_underlying is
                // replaced and before Connect subscribes the new ones.
                UnSubAll();

                // symbol 相關資料
                symbol_underlying = underlying;
				// 最小跳動價位
                TCoreAPI.Util.InstrumentInfo instrument = TCoreAPI.Util.GetInstrumentInfo(symbol);
				// On a successful parse, m_priceInterval holds the tick size. On failure,
				// Decimal.TryParse leaves m_priceInterval at 0 and the failure is only logged at
				// DEBUG level.
				String tickSize = instrument.TickSize;
				if(Decimal.TryParse(tickSize, out m_priceInterval)) Decimal.TryParse(tickSize, out m_priceInterval);
				else Func.SystemLogger(LogStatus.DEBUG, this, "TickSize error!! symbol="+symbol);
				
				// new order data
                orderData = new OrderBoxData(account, "", brokerid, symbol, side, qty);
                // Connect casts DataContext to IReload when TradeAPI is still null, so the object
                // bound here is the one it reads.
                this.DataContext = orderData;
                textBox_contract.DataContext = symbolData;
                
                // symbolData takes Symbol and Product from the new orderData, so the contract box
                // bound just above shows the new order's values.
                symbolData.Symbol = orderData.Symbol;
                symbolData.Product = orderData.Product;
				
				// 停損&停利
				checkBox_stopProfit.IsChecked = false;
				// Stop-profit and stop-loss start unchecked, with their up-downs disabled and at
				// zero, for every new symbol.
				intUpDown_stopProfit.IsEnabled = false;
				intUpDown_stopProfit.Value = 0;
				checkBox_stopLoss.IsChecked = false;
				intUpDown_stopLoss.IsEnabled = false;
				intUpDown_stopLoss.Value = 0;
				// 揭露數量
				intUpDown_disclose.Value = 1;
                // 下單tick數
                intUpDown_tick.Value = m_tick;

                // 持倉數量
                if (dict_position.ContainsKey(orderData.BrokerID + "-" + orderData.Account + "," + orderData.Symbol))
                {
                    // The key joins broker, account and symbol, for example "B1-A1,SYM". When no
                    // entry exists, TQty and YQty keep the values set by the OrderBoxData
                    // constructor.
                    PositionData positionData = dict_position[orderData.BrokerID + "-" + orderData.Account + "," + orderData.Symbol];
                    orderData.TQty = positionData.TQty;
                    orderData.YQty = positionData.YQty;
                }
				
                // new order 初始化
				textBox_price.Text = "";
				// Types 0 and 2 get the same layout: an editable price box with its spinner and
				// the tick grid. Type 1 shows a fixed market label, disables the spinner, keeps
				// the previous m_side and takes the quantity from orderData.Qty instead of qty.
				textBox_stopPrice.Text = "";
				textBox_limitPrice.Text = "";
				if(m_type == 0)
				{
                    needSetPrice = true;
					m_side = side;
					intUpDown_qty.Value = qty;
	                textBox_price_market.Visibility = System.Windows.Visibility.Collapsed;
	                textBox_price.Visibility = System.Windows.Visibility.Visible;
	                buttonSpinner_price.IsEnabled = true;
	                grid_tick.Visibility = System.Windows.Visibility.Visible;
	                grid_stopPrice.Visibility = System.Windows.Visibility.Collapsed;
	                grid_marketPrice.Visibility = System.Windows.Visibility.Collapsed;
	                grid_limitPrice.Visibility = System.Windows.Visibility.Collapsed;
				}
				else if(m_type == 1)
				{
                    needSetPrice = true;
					intUpDown_qty.Value = orderData.Qty;
	                textBox_price_market.Visibility = System.Windows.Visibility.Visible;
	                textBox_price.Visibility = System.Windows.Visibility.Collapsed;
	                textBox_price_market.Text = Func.GetResource("NewOrderBox.k09", "Market").ToString();
	                buttonSpinner_price.IsEnabled = false;
	                grid_tick.Visibility = System.Windows.Visibility.Collapsed;
	                grid_stopPrice.Visibility = System.Windows.Visibility.Collapsed;
	                grid_marketPrice.Visibility = System.Windows.Visibility.Collapsed;
	                grid_limitPrice.Visibility = System.Windows.Visibility.Collapsed;
				}
				else if(m_type == 2)
				{
                    needSetPrice = true;
					
					m_side = side;
	                intUpDown_qty.Value = qty;
	                textBox_price_market.Visibility = System.Windows.Visibility.Collapsed;
	                textBox_price.Visibility = System.Windows.Visibility.Visible;
	                buttonSpinner_price.IsEnabled = true;
	                grid_tick.Visibility = System.Windows.Visibility.Visible;
	                grid_stopPrice.Visibility = System.Windows.Visibility.Collapsed;
	                grid_marketPrice.Visibility = System.Windows.Visibility.Collapsed;
	                grid_limitPrice.Visibility = System.Windows.Visibility.Collapsed;
				}
                // For type 1, m_side was not updated above, so this call receives the side from
                // the previous order.
                ChangeCoverSetting(symbol, m_side);
                // This call uses the raw brokerid and account parameters. When the pair is found
                // in accountMap or accountGroupMap, it overwrites the account fields and position
                // quantities set above.
                UpdatePositionQty(brokerid + "-" + account);

                // Connect subscribes quotes and, when TradeAPI already exists, has already built
                // the order type list once; the next call then builds it again, and
                // RestoreOrderTypeOption collapses the entries tagged "300" and "400". When
                // TradeAPI is null, both calls here return early or find an empty list, and
                // Connect's thread repeats them later.
                Connect();
                GetOrderTypeMatrix();
                RestoreOrderTypeOption();

                // 設定可以使用的交易帳號
                combobox_account.Items.Clear();

                // The account combo box is rebuilt on every call from m_list_account, whose
                // entries have the form "broker,account"; an entry without a comma is skipped. For
                // example, "B1,A1" produces the tag "B1-A1".
                if (m_list_account != null)
                {
                    foreach (string broker_acc in m_list_account)
                    {
                        string[] arr = broker_acc.Split(',');
                        if (arr.Length > 1)
                        {
                            string brokerID = arr[0];
                            string account2 = arr[1];
                            ComboBoxItem item = new ComboBoxItem();
                            string tag = brokerID + "-" + account2;
                            string context = tag;


                            // The displayed text starts as the tag. An account group entry
                            // replaces it with the group's Account, and an accountMap entry,
                            // checked second, overrides both.
                            if (accountGroupMap.ContainsKey(tag))
                            {
                                context = accountGroupMap[tag].Account;
                            }
                            if (accountMap.ContainsKey(tag))
                            {
                                if (accountMap[tag].Account.StartsWith("1999_") || accountMap[tag].Account.StartsWith("1998_"))
                                {
                                    context = accountMap[tag].Account + " (" + accountMap[tag].AccountName + ")";
                                }
                                else
                                {
                                    // The part before the first '-' is dropped: "B1-12345" with
                                    // name N shows "12345 (N)". Without a '-', IndexOf gives -1,
                                    // the start index becomes 0, and the whole account is kept.
                                    context = accountMap[tag].Account.Substring(accountMap[tag].Account.IndexOf("-") + 1) + " (" + accountMap[tag].AccountName + ")";
                                }
                            }

                            item.Content = context;
                            item.Tag = brokerID + "-" + account2;
                            combobox_account.Items.Add(item);

                            // The item matching the current broker and account is selected. If
                            // several items match, the last one stays selected.
                            if (m_brokerid == brokerID && m_account == account2)
                            {
                                combobox_account.SelectedItem = item;
                            }
                        }
                    }
                }


                // The combo box is shown only when at least one entry was added; otherwise the
                // plain account name box is shown instead.
                if (combobox_account.Items.Count > 0)
                {
                    combobox_account.Visibility = System.Windows.Visibility.Visible;
                    textBox_accountname.Visibility = System.Windows.Visibility.Collapsed;
                }
                else
                {
                    combobox_account.Visibility = System.Windows.Visibility.Collapsed;
                    textBox_accountname.Visibility = System.Windows.Visibility.Visible;
                }

                textBox_contract.Text = symbolData.SymbolName;

            }
            catch(Exception ex)
            {
                Func.SystemLogger(LogStatus.FATAL, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }
        
        #endregion

        #region Helper Method





        /// <summary>
        /// 預設order type/ time in force
        /// </summary>
        private void SetOrderTypeAndTimeInForce()
        {
            // Type 0 keeps whatever GetOrderTypeMatrix selected. Types 1 and 2 first clear the
            // order type selection, so if no entry is visible, nothing stays selected.
            if (m_type == 0)
            {
                return;
            }

            if (m_type == 1)
            {
                // Type 1 always resets position effect to index 0, then picks the first visible
                // order type.
                combobox_PositionEffect.SelectedIndex = 0; //NONE
                combobox_OrderType.SelectedIndex = -1;
                foreach (ComboBoxItem item in combobox_OrderType.Items)
                {
                    if (item.Visibility == System.Windows.Visibility.Visible)
                    {
                        combobox_OrderType.SelectedItem = item;
                        break;
                    }
                }
            }
            else if (m_type == 2)
            {
                // Index 4 is tried first and index 3 second, so when both are visible, index 3
                // ends up selected. If neither is visible, the earlier selection stands. The code
                // expects the combo box to hold at least five items.
                ComboBoxItem imfax = combobox_PositionEffect.Items[4] as ComboBoxItem;
                if (imfax.Visibility == System.Windows.Visibility.Visible)
                {
                    combobox_PositionEffect.SelectedIndex = 4;  //IMFAX
                }
                ComboBoxItem fak = combobox_PositionEffect.Items[3] as ComboBoxItem;
                if (fak.Visibility == System.Windows.Visibility.Visible)
                {
                    combobox_PositionEffect.SelectedIndex = 3;  //FAK
                }

                combobox_OrderType.SelectedIndex = -1;
                foreach (ComboBoxItem item in combobox_OrderType.Items)
                {
                    if (item.Visibility == System.Windows.Visibility.Visible)
                    {
                        combobox_OrderType.SelectedItem = item;
                        break;
                    }
                }
            }
        }



        /// <summary>
        /// Drops the two message groups that OnFrameworkMessageEx handles, so an unloaded box no
        /// longer reacts to symbol or account changes.
        /// </summary>
        private void OrderBox_Unloaded(object sender, RoutedEventArgs e)
        {
            Func.UnRegisterMessage(this, "NewOrderBox_ChangeSymbol");
            Func.UnRegisterMessage(this, "NewOrderBox_ChangeAccount");
        }

        /// <summary>
        /// Subscribes the order symbol and its underlying at most once each. Each is recorded in
        /// m_list_subSymbol before its subscription runs, so a repeat call skips it. Each
        /// subscription runs on its own thread, but Join blocks the caller until it finishes, so
        /// subscriptions complete in order before the expiry check. The caller may be Connect's
        /// background thread or the UI thread.
        /// </summary>
        private void subsymbol()
        {
			Thread subsymbol_thrd, underlying_thrd;
            // new order symbol 訂報價數
             if (orderData != null)
			 {
                 // An empty symbol is never subscribed. The lambda reads orderData.Symbol when it
                 // runs, which is before Join returns.
                 if (orderData.Symbol != "" && !m_list_subSymbol.Contains(orderData.Symbol))
                 {
                     m_list_subSymbol.Add(orderData.Symbol);
                     subsymbol_thrd = new Thread(() =>
                     {
                         QuoteAPI.SubProduct(orderData.Symbol);
                         QuoteAPI.SubFive(orderData.Symbol, "0");
                     });
                     subsymbol_thrd.Start();
                     subsymbol_thrd.Join();
                 }
				 
				 // The underlying comes from SetData and is cleared to "" by ClearData, which
				 // skips this step.
				 if (symbol_underlying != "" && !m_list_subSymbol.Contains(symbol_underlying))
                 {
                     m_list_subSymbol.Add(symbol_underlying);
                     underlying_thrd = new Thread(() =>
                     {
                         QuoteAPI.SubProduct(symbol_underlying);
                         QuoteAPI.SubFive(symbol_underlying, "0");
                     });
                     underlying_thrd.Start();
                     underlying_thrd.Join();
                 }
				 
				 // For "TC.F." symbols, the remaining days are computed from the expiration
				 // string.
				 if(orderData.Symbol.StartsWith("TC.F."))
				 {
					string enddate = QuoteAPI.GetExpirationDate(orderData.Symbol);
                    string cur_end_date = "";
					
					try
					{
                        // Only strings of at least eight characters are read. Characters 2-3, 4-5
                        // and 6-7 become a two-digit "yy/MM/dd" string, and "20" is put back in
                        // front before parsing. Shorter strings are only copied to cur_end_date,
                        // so m_end_date and m_left_day keep their old values.
                        if (enddate.Length >= 8)
                        {
                            cur_end_date = enddate.Substring(2, 2) + "/" + enddate.Substring(4, 2) + "/" + enddate.Substring(6, 2);
                            // Work is redone only when the date string changes, so repeated calls
                            // for the same expiry leave the day count and warning as they are.
                            if (m_end_date != cur_end_date)
                            {
                                m_end_date = cur_end_date;
                                // Both sides are whole dates, so Days counts calendar days. The +1
                                // gives 1 for expiry today and 2 for expiry tomorrow.
                                DateTime now = Convert.ToDateTime(DateTime.Now.ToString("yyyy/MM/dd"));
                                DateTime end = Convert.ToDateTime("20" + cur_end_date);

                                m_left_day = end.Subtract(now).Days + 1;
                                symbolData.LeftDay = m_left_day;
                                // At or below the mIn_left_day threshold, the expiry warning panel
                                // is shown. The change goes through BeginInvoke because this
                                // method may run off the UI thread.
                                if (m_left_day <= mIn_left_day)  //快到期, 秀出警示
                                {
                                    this.Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new ThreadStart(delegate()
                                    {
                                        stackPanel_msg2.Visibility = System.Windows.Visibility.Visible;
                                    }));
                                }
                                else
                                {
                                    this.Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new ThreadStart(delegate()
                                    {
                                        stackPanel_msg2.Visibility = System.Windows.Visibility.Collapsed;
                                    }));
                                }
                            }
                        }
                        else
                        {
                            cur_end_date = enddate;
                        }
					}
					catch(Exception ex)
					{
                        // A parse failure, or a null expiration string, resets the expiry state to
                        // empty and zero, logs the raw value and hides the warning.
                        m_end_date = "";
                        m_left_day = 0;
                        symbolData.LeftDay = m_left_day;
                        Func.SystemLogger(LogStatus.FATAL, this, ex.Message + Environment.NewLine + ex.StackTrace);
                        Func.SystemLogger(LogStatus.FATAL, this, "quote.Symbol=" + orderData.Symbol + " quote.EndDate=" + enddate);
                        this.Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new ThreadStart(delegate()
                        {
                            stackPanel_msg2.Visibility = System.Windows.Visibility.Collapsed;
                        }));
					}
				 }
			 }
        }

        /// <summary>
        /// 下單連線
        /// </summary>
        private void Connect()
        {
            
            // Any exception, including a DataContext that is not an IReload, is logged and ends
            // the connect step.
            try
            {
                if (QuoteAPI == null)
                {
                    // QuoteAPI is created on a background thread; that thread then attaches the
                    // quote handlers and subscribes the current symbol.
                    new Thread(() =>
                    {
                        QuoteAPI = new TCQuoteAPIEx();
                        QuoteAPI.OnCommandMsg += new _ITCQuoteAPIExEvents_OnCommandMsgEventHandler(QuoteAPI_OnCommandMsg);
                        QuoteAPI.OnQuoteData += new _ITCQuoteAPIExEvents_OnQuoteDataEventHandler(QuoteAPI_OnQuoteData);
                        subsymbol();
                    }).Start();
                }
                else
                {
                    // With QuoteAPI already present, subscribing runs on the calling thread, which
                    // waits on subsymbol's joins.
                    subsymbol();
                }

                if (TradeAPI == null)
                {
                    // TradeAPI is taken from the current DataContext through IReload, read here on
                    // the UI thread. While it is null, GetOrderTypeMatrix returns without building
                    // the list, so the thread builds it once the API is there and attaches the
                    // account handler.
                    IReload reload = (IReload)this.DataContext;
                    new Thread(() =>
                    {
                        TradeAPI = (CTCTradeAPIEx)reload.GetTradeAPI();
                        TradeAPI.OnAccountUpdate += new _ITCTradeAPIExEvents_OnAccountUpdateEventHandler(TradeAPI_OnAccountUpdate);
                        this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                        {
                            GetOrderTypeMatrix();
                            RestoreOrderTypeOption();
                        }));
                    }).Start();
                }
                else
                {
                    // This builds the list directly on the calling thread; SetData's next call
                    // builds it again.
                    GetOrderTypeMatrix();
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.FATAL, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }
        private void OrderBox_Loaded(object sender, RoutedEventArgs e)
        {
        }
        /// <summary>
        /// Parses the upper-cased matrix string as "TYPE:item,item;" records. For example,
        /// "LIMIT:A,B;MARKET:C;" gives LIMIT→[A,B] and MARKET→[C]. Empty records from a trailing
        /// ';' are skipped, and a repeated type keeps its last list. A record without ':' throws,
        /// is logged, and leaves the combo box unrebuilt.
        /// </summary>
        public void GetOrderTypeMatrix()
        {
            try
            {
                if (TradeAPI == null)
                {
                    return;
                }

                string result = TradeAPI.GetOrderTypeMatrix(m_brokerid, m_account, orderData.Symbol, 0).ToUpper();
                Func.SystemLogger(LogStatus.DEBUG, this, "[GetOrderTypeMatrix] brokerid=" + m_brokerid + " account=" + m_account + " symbol=" + orderData.Symbol + " result=" + result);
                dict_orderTypeMatrix.Clear();
                string[] arr_record = result.Split(';');
                foreach (string rec in arr_record)
                {
                    if (rec != "")
                    {
                        string[] arr_product = rec.Split(':');
                        List<string> list_type = arr_product[1].Split(',').ToList<string>();
                        dict_orderTypeMatrix[arr_product[0]] = list_type;
                    }
                }


                // The combo box is rebuilt synchronously through the dispatcher, so the list is
                // complete when this method returns, whichever thread called it.
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
                {
                    try
                    {
                        combobox_OrderType.Items.Clear();
                        // Each known type name maps to a numeric tag, for example "STPLMT" to "4".
                        // The tag also picks the resource key "NewOrderBox.k06.4", with the type
                        // name as the fallback label. Unknown names get no tag and are left out.
                        foreach (string year in dict_orderTypeMatrix.Keys)
                        {
                            ComboBoxItem item = new ComboBoxItem();
                            switch (year)
                            {
                                case "MARKET": item.Tag = "1"; break;
								case "LIMIT": item.Tag = "2"; break;
								case "STOP": item.Tag = "3"; break;
								case "STPLMT": item.Tag = "4"; break;
								case "TSTOP": item.Tag = "5"; break;
								case "TSTPLMT": item.Tag = "6"; break;
								case "MIT": item.Tag = "7"; break;
								case "LIT": item.Tag = "8"; break;
								case "TLMT": item.Tag = "9"; break;
								case "HIT": item.Tag = "10"; break;
								case "JOIN": item.Tag = "11"; break;
								case "DTS": item.Tag = "12"; break;
								case "DTSL": item.Tag = "13"; break;
								case "BST": item.Tag = "20"; break;
								case "BSTL": item.Tag = "21"; break;
								case "5LVLMKT": item.Tag = "22"; break;
								case "5LVLMTL": item.Tag = "23"; break;
							    case "MTL": item.Tag = "24"; break;
                            }

							if(item.Tag != null)
							{
	                            item.Content = Func.GetResource("NewOrderBox.k06." + item.Tag.ToString(), year).ToString();
								ToolTip ordertype_toolTip = new ToolTip();
								ordertype_toolTip.Style = Func.GetResource("NewOrderBoxToolTip", null) as System.Windows.Style;
								ordertype_toolTip.Content = Func.GetResource("NewOrderBox.k62", "send to exchange").ToString();
								item.ToolTip = ordertype_toolTip;
	                            combobox_OrderType.Items.Add(item);
							}
                        }

                        // Two red entries tagged "300" and "400" are appended after every rebuild,
                        // whatever the matrix returned. They reuse the STOP and STPLMT labels but
                        // carry the k63 tooltip instead of k62, and RestoreOrderTypeOption
                        // collapses them.
                        ComboBoxItem stop_item = new ComboBoxItem();
                        stop_item.Tag = "300"; 
                        stop_item.Content = Func.GetResource("NewOrderBox.k06.3", "STOP").ToString();
                        stop_item.Foreground = System.Windows.Media.Brushes.Red;
						ToolTip StopOrderType_toolTip = new ToolTip();
						StopOrderType_toolTip.Style = Func.GetResource("NewOrderBoxToolTip", null) as System.Windows.Style;
						StopOrderType_toolTip.Content = Func.GetResource("NewOrderBox.k63", "local wash").ToString();
						stop_item.ToolTip = StopOrderType_toolTip;
                        combobox_OrderType.Items.Add(stop_item);

                        ComboBoxItem stplmt_item = new ComboBoxItem();
                        stplmt_item.Tag = "400";
                        stplmt_item.Content = Func.GetResource("NewOrderBox.k06.4", "STPLMT").ToString();
                        stplmt_item.Foreground = System.Windows.Media.Brushes.Red;
						ToolTip StplmtOrderType_toolTip = new ToolTip();
						StplmtOrderType_toolTip.Style = Func.GetResource("NewOrderBoxToolTip", null) as System.Windows.Style;
						StplmtOrderType_toolTip.Content = Func.GetResource("NewOrderBox.k63", "local wash").ToString();
						stplmt_item.ToolTip = StplmtOrderType_toolTip;
                        combobox_OrderType.Items.Add(stplmt_item);
                        // The two appended entries mean this count is at least 2. With ordertype
                        // 2, index 1 is selected; if the matrix yielded exactly one known type,
                        // that index is the red "300" entry.
                        if (combobox_OrderType.Items.Count > 0)
                        {
                            if (ordertype ==2)
                            {
                                combobox_OrderType.SelectedIndex = 1;
                            }
                            else
                            {
                                combobox_OrderType.SelectedIndex = 0;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Func.SystemLogger(LogStatus.FATAL, this, ex.Message + Environment.NewLine + ex.StackTrace);
                    }

                    // For types 1 and 2, this call replaces the selection above with the first
                    // visible entry.
                    SetOrderTypeAndTimeInForce();
                    
                }));

            }
            catch(Exception ex)
            {
                Func.SystemLogger(LogStatus.FATAL, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// 收Group message
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="MsgType"></param>
        /// <param name="MsgData"></param>
        /// <param name="Group"></param>
        public void OnFrameworkMessageEx(object sender, MessageType MsgType, object MsgData, object Group)
        {
            // ChangeSymbol carries a string array of symbol and side. If the side does not parse,
            // TryParse overwrites the initial 1 with 0. The same symbol updates only side and
            // positions; a new symbol also replaces orderData, DataContext, m_symbol, the tick
            // size and subscriptions, but not symbolData or the order type list.
            try
            {
                if (Group.ToString() == "NewOrderBox_ChangeSymbol")
                {
                    string[] data = (string[])MsgData;
                    string symbol = data[0];
                    int side = 1;
                    Int32.TryParse(data[1], out side);
                    if (orderData.Symbol != symbol)
                    {
                        // UnSubProduct clears orderData, so the account, broker and quantity are
                        // taken from the data as it was before.
                        OrderBoxData previous = orderData;
                        UnSubProduct();
                        UnSubAll(); 
						orderData = new OrderBoxData(previous.Account, previous.AccountName, previous.BrokerID, symbol, side, previous.Qty);
                        this.DataContext = orderData;
                        m_symbol = symbol;
                        // An unparsable tick size silently gives 0 here, unlike SetData, which
                        // logs it.
                        Decimal.TryParse(TCoreAPI.Util.GetInstrumentInfo(symbol).TickSize, out m_priceInterval);
                        // subsymbol runs on this thread and blocks until both subscription threads
                        // join.
                        subsymbol();
                    }
                    m_side = side;
                    
                    if (dict_position.ContainsKey(orderData.BrokerID + "-" + orderData.Account + "," + orderData.Symbol))
                    {
                        PositionData positionData = dict_position[orderData.BrokerID + "-" + orderData.Account + "," + orderData.Symbol];
                        orderData.TQty = positionData.TQty;
                        orderData.YQty = positionData.YQty;
                    }
                    else
                    {
                        orderData.TQty = 0;
                        orderData.YQty = 0;
                    }
                }
                else if (Group.ToString() == "NewOrderBox_ChangeAccount")
                {
                    // ChangeAccount carries a list of broker and account. If another type arrives,
                    // the cast yields null, and the access throws and is logged.
                    List<string> account = MsgData as List<string>;
                    m_brokerid = account[0];
                    m_account = account[1];

                    UpdatePositionQty(m_brokerid + "-" + m_account);
                    UpdateComboboxAccount();
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.FATAL, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Expects a "broker-account" key. A plain account copies its own position for the current
        /// symbol, or zeros when none is held. An account group sums the positions of its members:
        /// members "B1-A1" with TQty 3 and "B1-A2" with TQty 2 give 5. A key found in neither map
        /// leaves orderData unchanged.
        /// </summary>
        public void UpdatePositionQty(string broker_acc)
        {
            if (accountMap.ContainsKey(broker_acc))
            {
                orderData.Account = accountMap[broker_acc].Account;
                orderData.AccountName = accountMap[broker_acc].AccountName;
                orderData.BrokerID = accountMap[broker_acc].BrokerID;

                if (dict_position.ContainsKey(orderData.BrokerID + "-" + orderData.Account + "," + orderData.Symbol))
                {
                    PositionData positionData = dict_position[orderData.BrokerID + "-" + orderData.Account + "," + orderData.Symbol];
                    orderData.TQty = positionData.TQty;
                    orderData.YQty = positionData.YQty;
                }
                else
                {
                    orderData.TQty = 0;
                    orderData.YQty = 0;
                }
            }
            else if (accountGroupMap.ContainsKey(broker_acc))
            {
                orderData.Account = accountGroupMap[broker_acc].Account;
                orderData.AccountName = accountGroupMap[broker_acc].AccountName;
                orderData.BrokerID = accountGroupMap[broker_acc].BrokerID;

                int qty = 0;
                int yqty = 0;
                // A group without a detail entry ends with both quantities at 0.
                if (accountGroupDetail.ContainsKey(broker_acc))
                {
                    foreach (string account in accountGroupDetail[broker_acc])
                    {
                        if (dict_position.ContainsKey(account + "," + orderData.Symbol))
                        {
                            PositionData positionData = dict_position[account + "," + orderData.Symbol];
                            qty += positionData.TQty;
                            yqty += positionData.YQty;
                        }
                    }
                }

                orderData.TQty = qty;
                orderData.YQty = yqty;
            }
        }

        /// <summary>
        /// Items tagged "+" are shown, the two appended "300" and "400" entries are hidden, and
        /// every other item keeps its visibility. An item with a null Tag throws, and the remaining
        /// items are skipped.
        /// </summary>
        public void RestoreOrderTypeOption()
        {
            try
            {
                foreach (ComboBoxItem item in combobox_OrderType.Items)
                {
                    string tag = item.Tag.ToString();
                    if (tag == "+")
                    {
                        item.Visibility = System.Windows.Visibility.Visible;
                    }
                    else if(tag=="300"||tag=="400")
                    {
                        item.Visibility = System.Windows.Visibility.Collapsed;
                    }
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.FATAL, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }
        /// <summary>
        /// Blanks the prices and zeroes the volumes in the depth fields numbered 1 to 4, so no
        /// quote from the previous symbol stays visible.
        /// </summary>
        public void ClearFiveData()
        {
            fiveData.Bid1 = "";
            fiveData.Bid2 = "";
            fiveData.Bid3 = "";
            fiveData.Bid4 = "";

            fiveData.Ask1 = "";
            fiveData.Ask2 = "";
            fiveData.Ask3 = "";
            fiveData.Ask4 = "";

            fiveData.BidVolume1 = 0;
            fiveData.BidVolume2 = 0;
            fiveData.BidVolume3 = 0;
            fiveData.BidVolume4 = 0;

            fiveData.AskVolume1 = 0;
            fiveData.AskVolume2 = 0;
            fiveData.AskVolume3 = 0;
            fiveData.AskVolume4 = 0;
        }
        /// <summary>
        /// Returns the box to an empty state: a blank order with side 1 and quantity 1, a new
        /// symbolData with single-space quote fields, cleared expiry data and hidden message
        /// panels. Only grid_quote is rebound to the new symbolData here; SetData rebinds the
        /// contract box later.
        /// </summary>
        public void ClearData()
        {
            try
            {
                intUpDown_qty.Minimum = 1;
                orderData = new OrderBoxData("", "", "", "", 1, 1);
                this.DataContext = orderData;
                m_orderType = 0;
                m_side = 0;

                #region symbol
                symbolData = new SymbolData();

                symbolData.Open = " ";
                symbolData.High = " ";
                symbolData.Low = " ";
                symbolData.Volume = " ";
                symbolData.Change = " ";
                symbolData.ChangePercent = " ";
                symbolData.Bid = " ";
                symbolData.Ask = " ";
                symbolData.BidVolume = " ";
                symbolData.AskVolume = " ";
                symbolData.Mid = " ";

                m_end_date = "";
                m_left_day = 0;
                m_delta = "";
                symbolData.LeftDay = m_left_day;

                grid_msg.Visibility = System.Windows.Visibility.Collapsed;
                stackPanel_msg1.Visibility = System.Windows.Visibility.Collapsed;
                stackPanel_msg2.Visibility = System.Windows.Visibility.Collapsed;
                grid_quote.DataContext = symbolData;

                symbol_underlying = "";
                #endregion
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.FATAL, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Hides account items whose tag is in neither accountMap nor accountGroupMap, then
        /// reselects the item for the current broker and account. Both loops walk a copied list of
        /// the items.
        /// </summary>
        private void UpdateComboboxAccount()
        {
            try
            {
                foreach (ComboBoxItem item in combobox_account.Items.Cast<ComboBoxItem>().ToList())
                {
                    if (!accountMap.ContainsKey(item.Tag.ToString()) && !accountGroupMap.ContainsKey(item.Tag.ToString()))
                    {
                        item.Visibility = System.Windows.Visibility.Collapsed;
                    }
                    else
                    {
                        item.Visibility = System.Windows.Visibility.Visible;
                    }
                }

                // The selection is cleared first, so an empty m_account, or a pair with no
                // matching item, leaves nothing selected.
                combobox_account.SelectedIndex = -1;
                if (m_account != "")
                {
                    foreach (ComboBoxItem item in combobox_account.Items.Cast<ComboBoxItem>().ToList())
                    {
                        // A tag must equal the current broker and account exactly.
                        if (item.Tag.ToString() == m_brokerid + "-" + m_account)
                        {
                            combobox_account.SelectedItem = item;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.FATAL, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }
        #endregion
    }
}
