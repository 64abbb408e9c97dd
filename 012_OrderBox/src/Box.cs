/*
 * Runs a WPF order-entry box for stocks, futures and options. Quote events come from a static
 * quote API that every box shares. Each box keeps only quotes for its own symbol, writes them into
 * the PriceData object bound as DataContext, and colors them against the reference and limit
 * prices. Clicking a price copies it into the current order form. Framework messages change the
 * account or the symbol, which unsubscribes the old symbol, subscribes the new one, then rebuilds
 * the position list, the order form and the form's symbol through SetOrderType, SetUCType and
 * SetTickSize, in that order. NewOrder reads the form, account, side, quantity, time in force and
 * position choice into an order and sends it through the static trade API, whose account and
 * position events refill the shared account dictionary and this box's position map.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using TCoreAPI;
using I4Framework;
using static I4Framework.Define;
using System.Windows.Threading;
using TCQuoteWrapperAPILib;
using TCTradeWrapperAPILib;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Windows.Input;
using ProductSelector;

namespace OrderBox
{
    /// <summary>
    /// Box.xaml 的互動邏輯
    /// </summary>
    public partial class Box : UserControl, BoxInterface
    {
        #region Public Member
        /// <summary>
        /// 報價API
        /// </summary>
        public static TCQuoteAPIEx QuoteAPI = null;
        /// <summary>
        /// 交易API
        /// </summary>
        public static CTCTradeAPIEx TradeAPI = null;

        /// <summary>
        /// IsBuy
        /// </summary>
        public bool IsBuy
        {
            // IsChecked is a nullable bool, so comparing it with true makes an unset state count
            // as sell, the same way NewOrder and btn_pop_Click read it.
            get { return this.radio_buy.IsChecked == true; }
        }

        //商品交易所
        public string m_exchange = "";

        /// <summary>
        /// 商品代號
        /// </summary>
        public string m_symbol = "";

        //買賣權
        public string m_callput = "";

        //履約價
        public string m_strikeprice = "";

        /// <summary>
        /// 顯示商品代號
        /// </summary>
        public string m_showid = "";

        /// <summary>
        /// 買賣別
        /// </summary>
        public string m_side = "";

        //價格       
        public string m_price = "";

        /// <summary>
        /// 帳號
        /// </summary>
        public string m_account = "";

        /// <summary>
        /// 商品名稱
        /// </summary>
        public string m_name = "";

        //數量
        public string m_qty = "";

        //到期月
        public string m_month = "";

        //分母
        public string m_deno = "1";

        //倉位訊息
        public Dictionary<string, ADIPosition> positionMap = new Dictionary<string, ADIPosition>();

        //帳戶訊息
        public static Dictionary<string, ADIAccount> m_accountDict = new Dictionary<string, ADIAccount>();
        
        #endregion

        #region Private Member

        //是否鎖定商品
        private bool m_lockSymbol = false;

        //是否鎖定帳號
        private bool m_lockAccount = false;

        //是否同意吃價廣告     
        private bool m_agree = false;

        //是否吃價
        private bool m_washPrice = false;

        //TYPE介面    
        private UserControl m_uc_type = null;

        //OrderType
        private int m_type = 1;

        /// <summary>
        /// 是否彈出
        /// </summary>
        public bool m_isPopBox = false;

        //報價資訊
        private PriceData PD;

        //最小刻度單位
        public decimal m_priceInterval;

        //是否已掛上報價/交易事件
        private bool m_quoteJoined = false;
        /// <summary>
        /// Each box sets its own flag once its handlers are attached, so UserControl_Loaded starts
        /// a connect thread only while the flag is still false, even though the API objects
        /// themselves are static and shared by every box.
        /// </summary>
        private bool m_tradeJoined = false;


        #endregion

        #region Constructor

        /// <summary>
        /// Builds the bound price data, wires every control handler and reads two app settings. An
        /// exception anywhere is logged, and the box stays wired only as far as the constructor
        /// got.
        /// </summary>
        public Box()
        {
            try
            {
                InitializeComponent();
                Func.LoadResourceDictionary("pack://application:,,,/OrderBox;component/Styles.xaml");

                //初始化報價欄位
                PD = new PriceData();
                // Prices start as the text "0" and foregrounds as black, so the bound cells show
                // something before the first quote. The ChangeSymbol handler resets the same
                // fields to "0" when the symbol changes.
                PD.LastPrice = "0";
                PD.AskPrice = "0";
                PD.BidPrice = "0";
                PD.UpLimit = "0";
                PD.DnLimit = "0";
                PD.LastFgColor = Brushes.Black;
                PD.AskFgColor = Brushes.Black;
                PD.BidFgColor = Brushes.Black;

                // XAML bindings read prices, colors, ID and name from this one object. Quote and
                // symbol handlers only replace its properties, never the object, so the
                // DataContext set here stays in use for the life of the box.
                this.DataContext = PD;

                //生成彈出視窗
                if (PopWindow.self == null)
                    PopWindow.self = new PopWindow();


                //彈出視窗事件           
                btn_lockAccount.Click += new RoutedEventHandler(btn_lockAccount_Click);
                btn_lockSymbol.Click += new RoutedEventHandler(btn_lockSymbol_Click);
                btn_pop.Click += new RoutedEventHandler(btn_pop_Click);
                btn_auto.Click += new RoutedEventHandler(btn_auto_Click);

                // Each price cell passes its current displayed text to SetPrice, which stores it
                // and fills the matching field of the active order form.
                text_uplimit.MouseLeftButtonUp += new MouseButtonEventHandler(text_uplimit_MouseLeftButtonUp);
                text_askprice.MouseLeftButtonUp += new MouseButtonEventHandler(text_askprice_MouseLeftButtonUp);
                text_lastprice.MouseLeftButtonUp += new MouseButtonEventHandler(text_lastprice_MouseLeftButtonUp);
                text_bidprice.MouseLeftButtonUp += new MouseButtonEventHandler(text_bidprice_MouseLeftButtonUp);
                text_dnlimit.MouseLeftButtonUp += new MouseButtonEventHandler(text_dnlimit_MouseLeftButtonUp);

                // The handlers are attached before radio_type1 is checked, so checking it already
                // runs radio_type_Checked and builds the Type1 form. Because m_symbol is still
                // empty, SetUCType returns before any wash-price alert.
                radio_type1.Checked += new RoutedEventHandler(radio_type_Checked);
                radio_type2.Checked += new RoutedEventHandler(radio_type_Checked);
                radio_type3.Checked += new RoutedEventHandler(radio_type_Checked);
                radio_type4.Checked += new RoutedEventHandler(radio_type_Checked);
                radio_type1.IsChecked = true;

                radio_buy.Checked += new RoutedEventHandler(radio_buysell_Checked);
                radio_sell.Checked += new RoutedEventHandler(radio_buysell_Checked);

                // NewOrder maps these texts to TimeInForce values by their text. SetUCType clears
                // and refills this list each time it builds a form.
                combobox_tif.Items.Add("ROD");
                combobox_tif.Items.Add("IOC");
                combobox_tif.Items.Add("FOK");
                combobox_tif.SelectedIndex = 0;

                combobox_account.SelectionChanged += new SelectionChangedEventHandler(combobox_account_SelectionChanged);
                btn_findSymbol.Click += new RoutedEventHandler(btn_findSymbol_Click);

                // A stored "1" means the wash-price alert was accepted before, so SetUCType shows
                // the notice without asking again. SetUCType writes this setting when the user
                // agrees.
                if (Func.GetAppProperty("AlreadyAgreeOrderBoxAlert", "0").ToString() == "1")
                    this.m_agree = true;

                // "1" turns on the wash-price (local limit/stop) mode that SetUCType and NewOrder
                // test.
                this.m_washPrice = Func.GetAppProperty("OrderBoxWashPrice", "0").ToString() == "1";


                // Apart from the clean-up at the end of NewOrder, unloading is the only place
                // where a box drops its message registrations.
                this.Unloaded += Box_Unloaded;
            }
            catch (Exception error)
            {
                Func.SystemLogger(LogStatus.ERROR, this, error.Message + Environment.NewLine + error.StackTrace);
            }
        }

        private void Box_Unloaded(object sender, RoutedEventArgs e)
        {
            // Only a pop-up box drops its three message registrations here. Other boxes keep
            // theirs after they unload.
            if (this.m_isPopBox)
            {
                Func.UnRegisterMessage(this, "ChangeAccount");
                Func.UnRegisterMessage(this, "ChangeSymbol");
                Func.UnRegisterMessage(this, "OrderBox_FindSymbol");
            }

            GC.Collect();
        }
        #endregion

        #region ButtonClickEvent
        /// <summary>
        /// 彈出下單視窗: shows the shared PopWindow with its box preset from this box's symbol,
        /// account, side, quantity and price. A pop-up box, or a box with no symbol yet, has
        /// nothing to pop out.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_pop_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.m_isPopBox || this.m_symbol == "")
                    return;

                PopWindow pop = PopWindow.self;
                pop.m_exchange = this.m_exchange;
                pop.m_symbol = this.m_symbol;
                pop.m_name = this.m_name;
                ComboBoxItem cbi = combobox_account.SelectedItem as ComboBoxItem;
                // The account comes from the selected item's Tag, with m_account as the fallback
                // when nothing is selected. The side is "1" for buy and "2" for sell, the same
                // codes UserControl_Loaded reads back from m_side.
                pop.m_account = (cbi != null) ? (cbi.Tag as ADIAccount).Account : this.m_account;
                pop.m_side = (this.radio_buy.IsChecked == true) ? "1" : "2";
                pop.m_qty = this.decimalUpDown_qty.Text;
                // m_price is the text that SetPrice last stored, not the form's current field, so
                // a price typed into the form by hand is not passed on here.
                pop.m_price = this.m_price;
                pop.m_open_by_message = false;
                pop.ShowBox(this.m_month, this.m_strikeprice, this.m_callput);
            }
            catch (Exception error)
            {
                Func.SystemLogger(LogStatus.ERROR, this, error.Message + Environment.NewLine + error.StackTrace);
            }
        }

        /// <summary>
        /// 自動倉位按鈕
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_auto_Click(object sender, RoutedEventArgs e)
        {
            // While auto is on, the position list is disabled and NewOrder takes the position
            // effect from btn_auto.Tag. With auto off, NewOrder reads the Tag of the selected
            // position item.
            if (btn_auto.IsChecked == true)
            {
                this.combobox_position.IsEnabled = false;
            }
            else
            {
                this.combobox_position.IsEnabled = true;
            }
        }

        /// <summary>
        /// 查詢商品
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_findSymbol_Click(object sender, RoutedEventArgs e)
        {
            // MainWindow.ShowWindow is called only while the symbol is unlocked. Locking the
            // symbol also disables this button.
            if (!this.m_lockSymbol)
            {
                MainWindow.ShowWindow(1, null, I4Framework.Prop.MainWindow, false);
            }
        }
        #endregion

        #region RadioButtonCheckEvent
        /// <summary>
        /// Buy Sell RadioButton改變事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void radio_buysell_Checked(object sender, RoutedEventArgs e)
        {
            // Only the stop-limit forms react to a side change: m_type 4 for whole prices and 42
            // for fractions. Their stop field is refilled from m_price, the last price SetPrice
            // stored. All other forms keep their fields as they are.
            if (m_type == 4)
            {
                // Writing an empty string first makes the text change even when m_price equals the
                // text already there, so any TextChanged handling in the form runs for the new
                // side.
                if (m_price != "")
                {
                    ((Type4)m_uc_type).textbox_stopPrice.Text = "";
                    ((Type4)m_uc_type).textbox_stopPrice.Text = m_price;
                }
            }
            else if (m_type == 42)
            {               
                if (m_price != "")
                {
                    ((Type4_2)m_uc_type).textbox_stopPrice.Text = "";
                    ((Type4_2)m_uc_type).textbox_stopPrice2.Text = "";
                    // For the fraction form, m_price holds a whole part, a space, a numerator, a
                    // slash and a denominator. For example, "12 3/8" puts "12" in the first stop
                    // field and "3" in the second.
                    string[] price = m_price.Split(' ');
                    ((Type4_2)m_uc_type).textbox_stopPrice.Text = price[0];
                    string[] a = price[1].Split('/');
                    ((Type4_2)m_uc_type).textbox_stopPrice2.Text = a[0];
                }
            }
        }


        /// <summary>
        /// Order Type Radio Event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void radio_type_Checked(object sender, RoutedEventArgs e)
        {
            // SetUCType has to run first, because it creates the form that SetTickSize then passes
            // the symbol to. Checked fires only for the newly checked button, so each type change
            // rebuilds the form once.
            SetUCType();
            SetTickSize();
        }
        #endregion

        #region ComboBoxEvent
        /// <summary>
        /// 帳號改變事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void combobox_account_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The position shown depends on the selected account, so it is recomputed for the
            // current symbol. CheckPosition returns at once while no symbol is set.
            CheckPosition(m_symbol);
        }
        #endregion

        #region UserControlLoadedEvent
        /// <summary>
        /// OrderBox now loaded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Both APIs are static and shared by every Box. Each Box joins them once, on a
            // background thread, so loading is not blocked.
            try
            {
                //連接API
                if (!m_quoteJoined)
                    new System.Threading.Thread(delegate() { ConnectQuoteAPI(); }).Start();

                // The trade connection has its own flag, so a box whose quote handlers are already
                // attached can still join trade events on a later load.
                if (!m_tradeJoined)
                    new System.Threading.Thread(delegate() { ConnectTradeAPI(); }).Start();

                //註冊
                Func.RegisterMessage(this, "ChangeAccount");
                // These three names are the GroupID values that OnFrameworkMessageEx switches on.
                // Every box registers them, whether it is a pop-up or not.
                Func.RegisterMessage(this, "ChangeSymbol");
                Func.RegisterMessage(this, "OrderBox_FindSymbol");

                //玻璃視窗
                if (this.m_exchange != "" && this.m_symbol != "" && this.m_isPopBox)
                {
                    // A pop-up box whose exchange and symbol are set before loading builds its
                    // display ID, subscription, position list and form here. For options, the ID
                    // joins exchange, month, strike and call/put, with no space between strike and
                    // call/put: strike "100" and "C" give "100C".
                    if (this.m_symbol.StartsWith("TC.O."))
                    {
                        PD.ID = this.m_exchange + " " + this.m_month + " " + this.m_strikeprice + this.m_callput;
                    }
                    else
                    {
                        PD.ID = this.m_exchange + " " + this.m_month;
                    }
                    
                    PD.Name = this.m_name;
                    SubQuote();
                    SetOrderType();
                    SetUCType();
                    SetTickSize();
                    // Accounts come from the static dictionary that any box's account event fills.
                    // They are added only while the list is still empty, and only those with
                    // Status 2. With m_account empty, index 0 is selected again on each item, so
                    // the first item stays selected. Otherwise the matching account is selected,
                    // and if none matches, nothing is.
                    if (this.combobox_account.Items.Count == 0)
                    {
                        foreach (ADIAccount a in m_accountDict.Values)
                        {
                            if (a.Status == 2)
                            {
                                ComboBoxItem cbi = new ComboBoxItem();
                                cbi.Content = (a.Account + " (" + a.AccountName + ")");
                                cbi.Tag = a;
                                combobox_account.Items.Add(cbi);

                                if (this.m_account == "")
                                {
                                    this.combobox_account.SelectedIndex = 0;
                                }
                                else
                                {
                                    if (m_account == a.Account)
                                        this.combobox_account.SelectedIndex = combobox_account.Items.IndexOf(cbi);
                                }
                            }
                        }
                    }
                }

                // m_side "1" checks buy and "2" checks sell, and either one raises
                // radio_buysell_Checked. Any other value leaves the radio buttons unchanged.
                if (this.m_side == "1")
                {
                    this.radio_buy.IsChecked = true;
                }
                else if (this.m_side == "2")
                {
                    this.radio_sell.IsChecked = true;
                }

                if (this.m_qty != "")
                {
                    // decimal.Parse throws on text that is not a number. That exception lands in
                    // the catch below and is only logged, after the steps above have already run.
                    this.decimalUpDown_qty.Value = decimal.Parse(this.m_qty);
                }
            }
            catch (Exception error)
            {
                Func.SystemLogger(LogStatus.ERROR, this, error.Message + Environment.NewLine + error.StackTrace);
            }
        }
        #endregion
   
        #region API
        /// <summary>
        /// 連接報價API: takes the shell's shared quote connection and attaches this box's quote
        /// handlers; a symbol chosen before the connection was there is subscribed now.
        /// </summary>
        private void ConnectQuoteAPI()
        {
            try
            {
                // This runs on the background thread that UserControl_Loaded starts. Each
                // connecting box overwrites the static field with the shell's instance and adds
                // its own handlers, so every quote event reaches every connected box, and each
                // handler filters by its own symbol.
                Box.QuoteAPI = Prop.QuoteAPI;
                this.m_quoteJoined = true;
                Box.QuoteAPI.OnCommandMsg += new _ITCQuoteAPIExEvents_OnCommandMsgEventHandler(QuoteAPI_OnCommandMsg);
                Box.QuoteAPI.OnQuoteData += new _ITCQuoteAPIExEvents_OnQuoteDataEventHandler(QuoteAPI_OnQuoteData);
                // SubQuote does nothing while QuoteAPI is null, so a symbol set before the
                // connection existed was never subscribed. This call subscribes it now.
                if (this.m_symbol != "")
                    SubQuote();
            }
            catch (Exception error)
            {
                Func.SystemLogger(LogStatus.ERROR, this, error.Message + Environment.NewLine + error.StackTrace);
            }
        }

        /// <summary>
        /// 連接交易API: takes the shell's shared trade connection and attaches this box's account
        /// and position handler.
        /// </summary>
        private void ConnectTradeAPI()
        {
            try
            {
                // As on the quote side, every box adds its own OnAccountUpdate handler to the
                // shared instance, so each account event is processed once for each connected box.
                Box.TradeAPI = Prop.TradeAPI;
                this.m_tradeJoined = true;
                Box.TradeAPI.OnAccountUpdate += new _ITCTradeAPIExEvents_OnAccountUpdateEventHandler(TradeAPI_OnAccountUpdate);
            }
            catch (Exception error)
            {
                Func.SystemLogger(LogStatus.ERROR, this, error.Message + Environment.NewLine + error.StackTrace);
            }
        }

        /// <summary>
        /// 根據模式選擇倉位
        /// </summary>
        /// <param name="e"></param>
        private void SetOrderType()
        {
            try
            {
                // The list is rebuilt for every symbol. m_exchange "TWF" changes only the label of
                // the second item, whose tag is "O" either way. NewOrder maps the tags A, O, C and
                // CT to position effects.
                this.combobox_position.Items.Clear();
                ComboBoxItem cbi1 = new ComboBoxItem();
                cbi1.Tag = "A";
                cbi1.Content = Func.GetResource("OrderBox.K101", "自动").ToString();
                this.combobox_position.Items.Add(cbi1); //(Auto)

                ComboBoxItem cbi2 = new ComboBoxItem();
                if (this.m_exchange == "TWF")
                {
                    cbi2.Tag = "O";
                    cbi2.Content = Func.GetResource("OrderBox.K102", "新仓").ToString();//(New Position)

                }
                else
                {
                    cbi2.Tag = "O";
                    cbi2.Content = Func.GetResource("OrderBox.K103", "开仓").ToString();//(Open)
                }

                this.combobox_position.Items.Add(cbi2);

                ComboBoxItem cbi3 = new ComboBoxItem();
                cbi3.Tag = "C";
                cbi3.Content = Func.GetResource("OrderBox.K104", "平仓").ToString();//(Close)
                this.combobox_position.Items.Add(cbi3);

                ComboBoxItem cbi4 = new ComboBoxItem();
                cbi4.Tag = "CT";
                cbi4.Content = Func.GetResource("OrderBox.K105", "平今").ToString();//(Day Close)
                this.combobox_position.Items.Add(cbi4);
                
                // Index 0 is the "A" item, so a new symbol starts on the Auto position effect
                // whenever the auto toggle is off.
                this.combobox_position.SelectedIndex = 0;

                // NewOrder reads this tag while btn_auto is checked. "NoDayTrade" gives the Auto
                // position effect and "DayTrade" gives DayTrade.
                this.btn_auto.Tag = "NoDayTrade";
                this.btn_auto.Content = Func.GetResource("OrderBox.K107", "自").ToString();//(Auto)
                //TIF
                this.combobox_tif.Visibility = Visibility.Visible;

                if (this.combobox_position.Items.Count == 1)
                {
                    this.combobox_position.Visibility = Visibility.Hidden;
                }
                else
                {
                    this.combobox_position.Visibility = Visibility.Visible;
                }

               
            }
            catch (Exception error)
            {
                Func.SystemLogger(LogStatus.ERROR, this, error.Message + Environment.NewLine + error.StackTrace);
            }
        }
        /// <summary>
        /// TradeAPI Event
        /// </summary>
        /// <param name="dataType"></param>
        /// <param name="accMask"></param>
        /// <param name="itemCount"></param>
        private void TradeAPI_OnAccountUpdate(int dataType, string accMask, int itemCount)
        {
            try
            {
                // Only data types 1 and 7 are handled. Any other type is ignored.
                switch (dataType)
                {
                    case 1:
                        #region 帳戶讀取
                        // The account list is rebuilt on the UI thread because it touches
                        // combobox_account. The delegate captures itemCount and reads it when the
                        // dispatcher runs it.
                        this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(
                         delegate()
                         {
                             try
                             {
                                 // m_accountDict is static, so clearing it here empties the
                                 // account source that every box and pop-up reads, until the loop
                                 // below refills it.
                                 m_accountDict.Clear();
                                 combobox_account.Items.Clear();
                                 if (itemCount > 0)
                                 {
                                     //重新讀取帳戶
                                     for (int i = 0; i < itemCount; i++)
                                     {
                                         ADIAccount adiAccount = new ADIAccount();
                                         // Each index is read into a new ADIAccount. Accounts are
                                         // keyed by Account, so a repeated account number keeps
                                         // only the entry read last.
                                         TradeAPI.GetAccountData(1, i, "", adiAccount);

                                         m_accountDict[adiAccount.Account] = adiAccount;
                                     }


                                     foreach (ADIAccount a in m_accountDict.Values)
                                     {
                                         // Only accounts with Status 2 are offered. The others
                                         // stay in the dictionary but never appear in the list.
                                         if (a.Status == 2)
                                         {
                                             ComboBoxItem cbi = new ComboBoxItem();
                                             cbi.Content = (a.Account + " (" + a.AccountName + ")");
                                             cbi.Tag = a;
                                             combobox_account.Items.Add(cbi);
                                         }
                                     }

                                     // A remembered m_account is selected again if it is still
                                     // offered. If it is no longer offered, no item is selected.
                                     // With no remembered account, the first item is selected and
                                     // its number becomes m_account.
                                     if (this.m_account != "")
                                     {
                                         for (int i = 0; i < combobox_account.Items.Count; i++)
                                         {
                                             ADIAccount account = (combobox_account.Items[i] as ComboBoxItem).Tag as ADIAccount;
                                             if (account.Account == this.m_account)
                                             {
                                                 this.combobox_account.SelectedIndex = i;
                                                 break;
                                             }
                                         }

                                     }
                                     else if (this.combobox_account.Items.Count > 0)
                                     {
                                         this.combobox_account.SelectedIndex = 0;
                                         ComboBoxItem cb = combobox_account.SelectedItem as ComboBoxItem;
                                         this.m_account = (cb.Tag as ADIAccount).Account;
                                     }

                                 }
                             }
                             catch (Exception error)
                             {
                                 Func.SystemLogger(LogStatus.ERROR, this, error.Message);
                             }
                         }
                        ));
                        #endregion
                        break;
                    case 7:
                        #region 倉位讀取
                        // Unlike the account case, this runs directly on the thread that raised
                        // the event. The map is cleared and refilled in full, keyed
                        // "Account,Security,Month,Side", so a later entry with the same four
                        // values replaces an earlier one. CheckPosition reads this map.
                        positionMap.Clear();
                        for (int i = 0; i < itemCount; i++)
                        {
                            ADIPosition adiPosition = new ADIPosition();
                            TradeAPI.GetAccountData(dataType, i, "", adiPosition);

                            String key = String.Format("{0},{1},{2},{3}",
                            adiPosition.Account, adiPosition.Security, adiPosition.Month, adiPosition.Side);
                            this.positionMap[key] = adiPosition;
                        }
                        #endregion
                        break;
                    default:
                        break;
                }
            }
            catch (Exception error)
            {
                Func.SystemLogger(LogStatus.ERROR, this, error.Message + Environment.NewLine + error.StackTrace);
            }

        }

        /// <summary>
        /// Quote API Event
        /// </summary>
        /// <param name="MsgType"></param>
        /// <param name="MsgCode"></param>
        /// <param name="MsgString"></param>
        private void QuoteAPI_OnCommandMsg(int MsgType, int MsgCode, string MsgString)
        {
            // The reconnect message makes each box subscribe its own symbol again. The disconnect
            // message does nothing here.
            if (MsgType == 2)
            {
                if (MsgCode == 0) //報價連線中斷
                {

                }
                else if (MsgCode == 1)  //報價連線成功
                {
                    if (Box.QuoteAPI != null)
                    {
                        if (this.m_symbol != "")
                        {
                            Quote.SubSymbol(Box.QuoteAPI, 1, this.m_symbol);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Quote API Data
        /// </summary>
        /// <param name="SecurityType"></param>
        /// <param name="DataType"></param>
        /// <param name="QuoteData"></param>
        public void QuoteAPI_OnQuoteData(Int32 SecurityType, Int32 DataType, Object QuoteData)
        {
            try
            {
                // Only market-data updates are handled. Every box's handler sees every quote, so
                // each branch returns at once unless the quote's Symbol equals m_symbol. Prices
                // are formatted for display with ConvertToDisplay2 and colored by SetTextColor
                // against the reference and limit prices.
                if (DataType == ((Int32)QuoteDataType.Marketdata_Data))
                {
                    switch (SecurityType)
                    {
                        case ((Int32)TCQuoteWrapperAPILib.SecurityType.Stock):
                            QuoteDataStock StockQuote = (QuoteDataStock)QuoteData;
                            if (StockQuote.Symbol != m_symbol) return;
                            PD.ID = StockQuote.Security;
                            string[] exchange = m_symbol.Split('.');
                            PD.LastPrice = TCoreAPI.Util.ConvertToDisplay2(StockQuote.Symbol, StockQuote.TradingPrice, true, 0);
                            PD.BidPrice = TCoreAPI.Util.ConvertToDisplay2(StockQuote.Symbol, StockQuote.Bid, true, 0);
                            PD.AskPrice = TCoreAPI.Util.ConvertToDisplay2(StockQuote.Symbol, StockQuote.Ask, true, 0);
                            PD.UpLimit = TCoreAPI.Util.ConvertToDisplay2(StockQuote.Symbol, StockQuote.UpperLimitPrice, true, 0);
                            PD.DnLimit = TCoreAPI.Util.ConvertToDisplay2(StockQuote.Symbol, StockQuote.LowerLimitPrice, true, 0);
                            SetTextColor("Last", StockQuote.TradingPrice, StockQuote.ReferencePrice, StockQuote.UpperLimitPrice, StockQuote.LowerLimitPrice);
                            SetTextColor("Bid", StockQuote.Bid, StockQuote.ReferencePrice, StockQuote.UpperLimitPrice, StockQuote.LowerLimitPrice);
                            SetTextColor("Ask", StockQuote.Ask, StockQuote.ReferencePrice, StockQuote.UpperLimitPrice, StockQuote.LowerLimitPrice);
                            break;
                        case ((Int32)TCQuoteWrapperAPILib.SecurityType.Future):
                            QuoteDataFuture FutureQuote = (QuoteDataFuture)QuoteData;
                            if (FutureQuote.Symbol != m_symbol) return;
                            // Futures show security and month. This branch is the only one that
                            // calls CheckPosition, so the shown position is refreshed on every
                            // futures quote for this symbol.
                            PD.ID = FutureQuote.Security + " " + FutureQuote.Month;
                            string[] exchange2 = m_symbol.Split('.');
                            PD.LastPrice = TCoreAPI.Util.ConvertToDisplay2(FutureQuote.Symbol, FutureQuote.TradingPrice, true, 0);
                            PD.BidPrice = TCoreAPI.Util.ConvertToDisplay2(FutureQuote.Symbol, FutureQuote.Bid, true, 0);
                            PD.AskPrice = TCoreAPI.Util.ConvertToDisplay2(FutureQuote.Symbol, FutureQuote.Ask, true, 0);
                            PD.UpLimit = TCoreAPI.Util.ConvertToDisplay2(FutureQuote.Symbol, FutureQuote.UpperLimitPrice, true, 0);
                            PD.DnLimit = TCoreAPI.Util.ConvertToDisplay2(FutureQuote.Symbol, FutureQuote.LowerLimitPrice, true, 0);
                            SetTextColor("Last", FutureQuote.TradingPrice, FutureQuote.ReferencePrice, FutureQuote.UpperLimitPrice, FutureQuote.LowerLimitPrice);
                            SetTextColor("Bid", FutureQuote.Bid, FutureQuote.ReferencePrice, FutureQuote.UpperLimitPrice, FutureQuote.LowerLimitPrice);
                            SetTextColor("Ask", FutureQuote.Ask, FutureQuote.ReferencePrice, FutureQuote.UpperLimitPrice, FutureQuote.LowerLimitPrice);
                            CheckPosition(FutureQuote.Symbol);
                            break;
                        case ((Int32)TCQuoteWrapperAPILib.SecurityType.Option):
                            QuoteDataOption OptQuote = (QuoteDataOption)QuoteData;
                            if (OptQuote.Symbol != m_symbol) return;
                            // The option ID puts the displayed strike and the call/put text
                            // together with no space, matching the ID built in UserControl_Loaded.
                            PD.ID = OptQuote.Security + " " + OptQuote.Month + " " + Util.ConvertToDisplay2(OptQuote.Symbol, OptQuote.StrikePrice, true, 0) + OptQuote.CallPut;
                            string[] exchange3 = m_symbol.Split('.');
                            PD.LastPrice = TCoreAPI.Util.ConvertToDisplay2(OptQuote.Symbol, OptQuote.TradingPrice, true, 0);
                            PD.BidPrice = TCoreAPI.Util.ConvertToDisplay2(OptQuote.Symbol, OptQuote.Bid, true, 0);
                            PD.AskPrice = TCoreAPI.Util.ConvertToDisplay2(OptQuote.Symbol, OptQuote.Ask, true, 0);
                            PD.UpLimit = TCoreAPI.Util.ConvertToDisplay2(OptQuote.Symbol, OptQuote.UpperLimitPrice, true, 0);
                            PD.DnLimit = TCoreAPI.Util.ConvertToDisplay2(OptQuote.Symbol, OptQuote.LowerLimitPrice, true, 0);
                            SetTextColor("Last", OptQuote.TradingPrice, OptQuote.ReferencePrice, OptQuote.UpperLimitPrice, OptQuote.LowerLimitPrice);
                            SetTextColor("Bid", OptQuote.Bid, OptQuote.ReferencePrice, OptQuote.UpperLimitPrice, OptQuote.LowerLimitPrice);
                            SetTextColor("Ask", OptQuote.Ask, OptQuote.ReferencePrice, OptQuote.UpperLimitPrice, OptQuote.LowerLimitPrice);
                            break;
                        default:
                            break;
                    }
                }
            }
            catch (Exception error)
            {
                Func.SystemLogger(LogStatus.ERROR, this, error.StackTrace);
            }
        }       

        #endregion

        #region PriceColumnMouseEvent
        /// <summary>
        /// 漲停價格
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void text_uplimit_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            SetPrice(PD.UpLimit);
        }


        /// <summary>
        /// 成交價格
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void text_lastprice_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            SetPrice(PD.LastPrice);
        }

        /// <summary>
        /// 委賣買入價格
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void text_askprice_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            SetPrice(PD.AskPrice);
        }

        /// <summary>
        /// 委買賣出價格
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void text_bidprice_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            SetPrice(PD.BidPrice);
        }

        /// <summary>
        /// 跌停價格
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void text_dnlimit_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            SetPrice(PD.DnLimit);
        }

        /// <summary>
        /// 價格帶入
        /// </summary>
        /// <param name="value"></param>
        private void SetPrice(String value)
        {
            try
            {
                // A cell showing "-" is not copied. Any other text is kept in m_price, which
                // SetUCType and radio_buysell_Checked reuse when the form or side changes. The
                // text is also written into the form taken as the first child of grid_orderType,
                // where SetUCType adds it after clearing the grid.
                if (value == "-") return;
                this.m_price = value;
                if (radio_type1.IsChecked == true)
                {
                    // The radio button picks the order kind. m_type tells whether the whole-price
                    // form (1, 3, 4) or the fraction form (12, 32, 42) was built for it, so both
                    // are checked before casting.
                    if (m_type == 1)
                    {
                        ((Type1)this.grid_orderType.Children[0]).textbox_price.Text = value;
                    }
                    else if (m_type == 12)
                    {
                        Type1_2 uc = (Type1_2)this.grid_orderType.Children[0];
                        // The fraction forms take the whole part and the numerator in separate
                        // boxes: "12 3/8" puts "12" in the first box and "3" in the second. The
                        // denominator label is set from m_deno when the form is built.
                        string[] price = value.Split(' ');
                        uc.textbox_price.Text = price[0];
                        string[] a = price[1].Split('/');
                        ((Type1_2)uc).textbox_price2.Text = a[0];
                    }
                }
                else if (radio_type2.IsChecked == true)
                {
                    // The type 2 form has no price field, so a clicked price is only remembered in
                    // m_price.
                    ;
                }
                else if (radio_type3.IsChecked == true)
                {
                    if (m_type == 3)
                    {
                        ((Type3)this.grid_orderType.Children[0]).textbox_stopPrice.Text = value;
                    }
                    else if (m_type == 32)
                    {
                        Type3_2 uc = (Type3_2)this.grid_orderType.Children[0];
                        string[] price = value.Split(' ');
                        uc.textbox_stopPrice.Text = price[0];
                        string[] a = price[1].Split('/');
                        ((Type3_2)uc).textbox_stopPrice2.Text = a[0];
                    }
                }
                else if (radio_type4.IsChecked == true)
                {
                    if (m_type == 4)
                    {
                        Type4 uc = (Type4)this.grid_orderType.Children[0];
                        Int32 diff = uc.intUpDown_diff.Value.Value;
                        uc.textbox_stopPrice.Text = value;
                    }
                    else if (m_type == 42)
                    {
                        Type4_2 uc = (Type4_2)this.grid_orderType.Children[0];
                        double diff = Double.Parse(uc.intUpDown_diff.Value.ToString()); ;

                        string[] price = value.Split(' ');
                        uc.textbox_stopPrice.Text = price[0];
                        string[] a = price[1].Split('/');
                        ((Type4_2)uc).textbox_stopPrice2.Text = a[0];
                    }
                }
            }
            catch (Exception error)
            {
                Func.SystemLogger(LogStatus.ERROR, this, error.Message + Environment.NewLine + error.StackTrace);
            }
        }
        #endregion

        #region AccountSymbolLock
        /// <summary>
        /// 鎖定商品
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_lockSymbol_Click(object sender, RoutedEventArgs e)
        {
            // The style is chosen from the state before the flip, so a locked box gets the unlock
            // style as it unlocks. While the symbol is locked, ChangeSymbol messages are ignored
            // and the symbol fields and the find button are disabled.
            if (this.m_lockSymbol)
                btn_lockSymbol.Style = Func.GetResource("OrderBox_UnlockButton_Unlock", null) as Style;
            else
                btn_lockSymbol.Style = Func.GetResource("OrderBox_UnlockButton_Lock", null) as Style;

            this.m_lockSymbol = !this.m_lockSymbol;

            this.text_symbol.IsEnabled = !(this.m_lockSymbol);
            this.text_name.IsEnabled = !(this.m_lockSymbol);
            this.btn_findSymbol.IsEnabled = !(this.m_lockSymbol);
        }

        /// <summary>
        /// 鎖定帳號
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_lockAccount_Click(object sender, RoutedEventArgs e)
        {
            // While the account is locked, ChangeAccount messages are ignored and the account list
            // cannot be changed by hand.
            if (this.m_lockAccount)
                btn_lockAccount.Style = Func.GetResource("OrderBox_UnlockButton_Unlock", null) as Style;
            else
                btn_lockAccount.Style = Func.GetResource("OrderBox_UnlockButton_Lock", null) as Style;

            this.m_lockAccount = !this.m_lockAccount;

            this.combobox_account.IsEnabled = !(this.m_lockAccount);
        }
        #endregion

        #region Parallel Function

        /// <summary>
        /// 接收彈出訊息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="MsgType"></param>
        /// <param name="MsgData"></param>
        /// <param name="GroupID"></param>
        public void OnFrameworkMessageEx(object sender, MessageType MsgType, object MsgData, object GroupID)
        {
            try
            {

                // GroupID carries the registered message name. MsgData is a string array for
                // ChangeAccount and OrderBox_FindSymbol, and a TCoreAPI.DataObject for
                // ChangeSymbol. Any other name matches no case.
                switch (GroupID as string)
                {
                    #region 收到改變帳戶訊息
                    case ("ChangeAccount"):    //變更帳戶
                        if (!this.m_lockAccount)
                        {
                            // The first element is the account number. It is applied only when an
                            // offered item matches, and selecting that item raises
                            // SelectionChanged, which refreshes the shown position. An unknown
                            // account leaves both m_account and the selection unchanged.
                            string[] stringdata = (string[])MsgData;
                            for (int i = 0; i < this.combobox_account.Items.Count; i++)
                            {
                                if (((this.combobox_account.Items[i] as ComboBoxItem).Tag as ADIAccount).Account == stringdata[0])
                                {
                                    this.m_account = stringdata[0];
                                    this.combobox_account.SelectedIndex = i;
                                    break;
                                }
                            }
                        }
                        break;
                    #endregion
                    #region 收到改變商品訊息
                    case ("ChangeSymbol"):     //變更商品
                        TCoreAPI.DataObject instrumentDetail = MsgData as TCoreAPI.DataObject;
                        if (this.m_lockSymbol == false && instrumentDetail != null)
                        {
                            // Checking buy and type 1 can raise the Checked handlers, which then
                            // rebuild the form for the old symbol before the new one is set below.
                            // The time-in-force list hidden here is shown again by SetOrderType.
                            this.radio_buy.IsChecked = true;
                            this.radio_type1.IsChecked = true;
                            this.combobox_tif.Visibility = Visibility.Hidden;
                            PD.UpLimit = "0";
                            PD.DnLimit = "0";
                            PD.LastPrice = "0";
                            PD.BidPrice = "0";
                            PD.AskPrice = "0";
                            // With all four values 0, the price equals the reference, so
                            // SetTextColor gives every cell the OB_FG_Par and OB_BG_Par brushes.
                            SetTextColor("Ask", 0, 0, 0, 0);
                            SetTextColor("Bid", 0, 0, 0, 0);
                            SetTextColor("Last", 0, 0, 0, 0);

                            string name = instrumentDetail.SecurityName;

                            string id = instrumentDetail.Symbol;
                            // A missing Symbol returns after the prices were already reset and
                            // before the old subscription is touched.
                            if (id == null) return;
                            {
                                //取消訂閱舊資訊
                                string[] symbol = id.Split('.');
                                // UnSubQuote reads m_symbol, so it has to run before m_symbol is
                                // replaced. Otherwise the new symbol would be unsubscribed instead
                                // of the old one.
                                UnSubQuote();

                                //重新訂閱
                                this.m_symbol = id;
                                // The exchange is the third dot-separated part: "TC.F.A.B.C" gives
                                // "A". A symbol with fewer than three parts throws, and the catch
                                // logs it.
                                this.m_exchange = symbol[2];
                                // Options show security, month, strike and call/put, separated by
                                // spaces. Every other symbol shows security and month.
                                if (id.StartsWith("TC.O."))
                                {
                                    this.m_showid = instrumentDetail.Security + " " + instrumentDetail.Month + " " + instrumentDetail.StrikePrice + " " + instrumentDetail.CallPut;
                                }
                                else
                                {
                                    this.m_showid = instrumentDetail.Security + " " + instrumentDetail.Month;
                                }
                                PD.ID = m_showid;
                                PD.Name = name;
                                this.m_name = name;
                                // m_price is cleared before SetUCType, so the new forms are not
                                // prefilled with a price from the old symbol. SetOrderType,
                                // SetUCType and SetTickSize then run in that order.
                                this.m_price = "";
                                SubQuote();

                                SetOrderType();
                                SetUCType();
                                
                                SetTickSize();
                            }
                        }
                        break;
                    #endregion
                    #region OrderBox中查詢訂閱商品繼承訊息
                    case ("OrderBox_FindSymbol"):
                        // This message ignores the symbol lock and expects an array holding the
                        // symbol first and the name second. The display ID is the raw symbol, not
                        // a security-and-month text.
                        string[] dataArray = (string[])MsgData;
                        string symbol_1 = dataArray[0];
                        string name_1 = dataArray[1];
                        //取消訂閱舊商品
                        string[] symbol2 = symbol_1.Split('.');
                        UnSubQuote();
                            //訂閱新商品
                            this.m_exchange = symbol2[2];
                            this.m_symbol = symbol_1;
                            PD.ID = this.m_symbol;

                            PD.Name = name_1;
                            this.m_name = name_1;
                            SubQuote();
                            // m_price is cleared after SubQuote but before SetUCType, the step
                            // that reads it.
                            this.m_price = "";
                            SetOrderType();
                            SetUCType();
                            SetTickSize();
                            // If another type was checked, checking type 1 after the form is built
                            // rebuilds the form once more. The quantity then resets to 1.
                            this.radio_type1.IsChecked = true;
                            this.decimalUpDown_qty.Value = 1;

                            String tickSize = TCoreAPI.Util.GetInstrumentInfo(m_symbol).TickSize;
                            // A TickSize holding one value is parsed into m_priceInterval. An
                            // empty TickSize, or one containing a colon, gives -1 instead.
                            // decimal.Parse throws on any other non-numeric text, and the catch
                            // logs it.
                            if (tickSize != "" && !tickSize.Contains(":"))
                            {
                                m_priceInterval = decimal.Parse(tickSize);
                            }
                            else
                            {
                                m_priceInterval = decimal.MinusOne;
                            }
                        break;
                        #endregion
                }
            }
            catch (Exception error)
            {
                Func.SystemLogger(LogStatus.ERROR, this, error.Message + Environment.NewLine + error.StackTrace);
            }
            
        }
     

        /// <summary>
        /// 送出SetTickSize
        /// </summary>
        private void SetTickSize()
        {
            try
            {
                // Only the stop-limit forms, m_type 4 and 42, receive the symbol. SetUCType sets
                // it when it builds them, and this call sets it again on the form now in the grid.
                if (this.radio_type4.IsChecked == true)
                {
                    if (m_type == 4)
                    {
                        ((Type4)this.grid_orderType.Children[0]).m_symbol = m_symbol;
                    }
                    else if (m_type == 42)
                    {
                        ((Type4_2)this.grid_orderType.Children[0]).m_symbol = m_symbol;
                    }
                }


            }
            catch (Exception error)
            {
                Func.SystemLogger(LogStatus.ERROR, this, error.Message + Environment.NewLine + error.StackTrace);
            }
        }

        /// <summary>
        /// 根據模式選擇OrderBox
        /// </summary>
        /// <param name="e"></param>
        private void SetUCType()
        {
            try
            {
                // The grid holds one form at a time. Clearing it first makes Children[0], as read
                // by SetPrice and SetTickSize, the form built below.
                this.grid_orderType.Children.Clear();

                //判斷分子分母
                bool isDenomi = false;
                String deno = "";
                if (this.m_symbol != "")
                {
                    // A Denominator other than "" or "1" selects the fraction forms and is stored
                    // in m_deno for their "/deno" labels. When the instrument has no denominator,
                    // m_deno keeps its previous value, but the whole-price forms are built.
                    deno = TCoreAPI.Util.GetInstrumentInfo(this.m_symbol).Denominator;
                    if (deno != "" && deno != "1")
                    {
                        m_deno = deno;
                        if (this.m_deno != "1")
                        {
                            isDenomi = true;
                        }
                    }
                }

                if (!isDenomi)
                {
                    //根據模式決定OrderBox
                    try
                    {
                        if (this.radio_type1.IsChecked == true)
                        {
                            // Types 1, 2, 3 and 4 are the whole-price forms, and each refills the
                            // time-in-force list. Type 2 offers only IOC and FOK. The others offer
                            // ROD, IOC and FOK, with the first item selected.
                            m_type = 1;
                            m_uc_type = new Type1(this);
                            if (m_price != "")
                                ((Type1)m_uc_type).textbox_price.Text = this.m_price;

                            this.combobox_tif.Items.Clear();
                            this.combobox_tif.Items.Add("ROD");
                            this.combobox_tif.Items.Add("IOC");
                            this.combobox_tif.Items.Add("FOK");
                            this.combobox_tif.SelectedIndex = 0;
                        }

                        else if (this.radio_type2.IsChecked == true)
                        {
                            m_type = 2;
                            m_uc_type = new Type2(this);
                            this.combobox_tif.Items.Clear();
                            this.combobox_tif.Items.Add("IOC");
                            this.combobox_tif.Items.Add("FOK");
                            this.combobox_tif.SelectedIndex = 0;
                        }
                        else if (this.radio_type3.IsChecked == true)
                        {
                            m_type = 3;
                            m_uc_type = new Type3(this);
                            if (m_price != "")
                                ((Type3)m_uc_type).textbox_stopPrice.Text = this.m_price;
                            this.combobox_tif.Items.Clear();
                            this.combobox_tif.Items.Add("ROD");
                            this.combobox_tif.Items.Add("IOC");
                            this.combobox_tif.Items.Add("FOK");
                            this.combobox_tif.SelectedIndex = 0;
                        }
                        else if (this.radio_type4.IsChecked == true)
                        {
                            m_type = 4;
                            m_uc_type = new Type4(this);
                            ((Type4)m_uc_type).m_symbol = this.m_symbol;
                            if (m_price != "")
                            {
                                if (this.radio_buy.IsChecked == true)
                                {
                                    ((Type4)m_uc_type).textbox_stopPrice.Text = this.m_price;
                                }
                                else
                                {

                                    ((Type4)m_uc_type).textbox_stopPrice.Text = this.m_price;
                                }
                            }
                            this.combobox_tif.Items.Clear();
                            this.combobox_tif.Items.Add("ROD");
                            this.combobox_tif.Items.Add("IOC");
                            this.combobox_tif.Items.Add("FOK");
                            this.combobox_tif.SelectedIndex = 0;
                        }
                    }
                    catch (Exception error)
                    {
                        Func.SystemLogger(LogStatus.ERROR, this, error.StackTrace);
                    }
                }
                else
                {
                    try
                    {
                        if (this.radio_type1.IsChecked == true)
                        {
                            // The fraction forms use m_type 12, 32 and 42, while the market form
                            // stays type 2 because it has no price to split. A stored m_price in
                            // "whole num/deno" form is split across the two boxes.
                            m_type = 12;
                            m_uc_type = new Type1_2(this);
                            ((Type1_2)m_uc_type).text_deno.Text = "/" + m_deno;
                            if (m_price != "")
                            {
                                string[] price = this.m_price.Split(' ');
                                ((Type1_2)m_uc_type).textbox_price.Text = price[0];
                                string[] a = price[1].Split('/');
                                ((Type1_2)m_uc_type).textbox_price2.Text = a[0];
                            }
                        }

                        else if (this.radio_type2.IsChecked == true)
                        {
                            m_type = 2;
                            m_uc_type = new Type2(this);
                        }
                        else if (this.radio_type3.IsChecked == true)
                        {
                            m_type = 32;
                            m_uc_type = new Type3_2(this);
                            ((Type3_2)m_uc_type).text_deno.Text = "/" + m_deno;
                            if (m_price != "")
                            {
                                string[] price = this.m_price.Split(' ');
                                ((Type3_2)m_uc_type).textbox_stopPrice.Text = price[0];
                                string[] a = price[1].Split('/');
                                ((Type3_2)m_uc_type).textbox_stopPrice2.Text = a[0];
                            }
                        }
                        else if (this.radio_type4.IsChecked == true)
                        {
                            m_type = 42;
                            // For either side, the stop whole part and the limit whole part both
                            // get price[0], and the stop numerator gets a[0]. The "/deno" labels
                            // come from m_deno.
                            m_uc_type = new Type4_2(this);
                            ((Type4_2)m_uc_type).m_symbol = this.m_symbol;
                            ((Type4_2)m_uc_type).text_deno1.Text = "/" + m_deno;
                            ((Type4_2)m_uc_type).text_deno2.Text = "/" + m_deno;
                            if (m_price != "")
                            {
                                if (this.radio_buy.IsChecked == true)
                                {
                                    string[] price = this.m_price.Split(' ');
                                    ((Type4_2)m_uc_type).textbox_stopPrice.Text = price[0];
                                    ((Type4_2)m_uc_type).textbox_price.Text = price[0];
                                    string[] a = price[1].Split('/');
                                    ((Type4_2)m_uc_type).textbox_stopPrice2.Text = a[0];

                                }
                                else
                                {
                                    string[] price = this.m_price.Split(' ');
                                    ((Type4_2)m_uc_type).textbox_stopPrice.Text = price[0];
                                    ((Type4_2)m_uc_type).textbox_price.Text = price[0];
                                    string[] a = price[1].Split('/');
                                    ((Type4_2)m_uc_type).textbox_stopPrice2.Text = a[0];
                                }
                            }
                        }
                    }
                    catch (Exception error)
                    {
                        Func.SystemLogger(LogStatus.ERROR, this, error.StackTrace);
                    }
                }

                // The alert steps run only once a symbol is set, so the form built during
                // construction, with no symbol, never prompts.
                if (m_uc_type != null)
                {
                    this.grid_orderType.Children.Add(m_uc_type);
                    if (m_symbol == "")
                    {
                        return;
                    }

                    // In wash-price mode, a box shows text_alert when the alert was accepted
                    // before. Otherwise it asks through a modal AlertWindow owned by the main
                    // window. Accepting stores the app setting, so later calls skip the dialog.
                    // Any other result hides the notice and disables the order button of whichever
                    // of the seven forms is current.
                    if (m_washPrice)//吃價
                    {
                        if (m_agree)
                        {
                            this.text_alert.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            AlertWindow alert = new AlertWindow();
                            alert.Owner = Application.Current.MainWindow;
                            alert.ShowDialog();

                            if (alert.DialogResult.HasValue && alert.DialogResult.Value == true)
                            {
                                this.m_agree = true;
                                this.text_alert.Visibility = Visibility.Visible;
                                Func.SetAppProperty("AlreadyAgreeOrderBoxAlert", "1");
                            }
                            else
                            {
                                this.text_alert.Visibility = Visibility.Hidden;
                                if (m_type == 1)
                                {
                                    ((Type1)m_uc_type).btn_order.IsEnabled = false;
                                }
                                else if (m_type == 2)
                                {
                                    ((Type2)m_uc_type).btn_order.IsEnabled = false;
                                }
                                else if (m_type == 3)
                                {
                                    ((Type3)m_uc_type).btn_order.IsEnabled = false;
                                }
                                else if (m_type == 4)
                                {
                                    ((Type4)m_uc_type).btn_order.IsEnabled = false;
                                }
                                else if (m_type == 12)
                                {
                                    ((Type1_2)m_uc_type).btn_order.IsEnabled = false;
                                }
                                else if (m_type == 32)
                                {
                                    ((Type3_2)m_uc_type).btn_order.IsEnabled = false;
                                }
                                else if (m_type == 42)
                                {
                                    ((Type4_2)m_uc_type).btn_order.IsEnabled = false;
                                }
                            }
                        }
                    }
                    else
                    {
                        this.text_alert.Visibility = Visibility.Hidden;
                    }
                }
            }
            catch (Exception error)
            {
                Func.SystemLogger(LogStatus.ERROR, this, error.Message + Environment.NewLine + error.StackTrace);
            }

        }

        /// <summary>
        /// 設定文字顏色函式
        /// </summary>
        /// <param name="type">Ask, Bid, Last</param>
        /// <param name="price">現在價格</param>
        /// <param name="refprice">參考價格</param>
        /// <param name="uplimit">漲停價格</param>
        /// <param name="dnlimit">跌停價格</param>
        private void SetTextColor(String type, Int64 price, Int64 refprice, Int64 uplimit, Int64 dnlimit)
        {
            //無價格
            if (price == Int64.MinValue)
            {
                // An Int64.MinValue price means no price and gets the par brushes. An unknown type
                // string matches no case and leaves the colors as they are.
                switch (type)
                {
                    case "Ask":
                        PD.AskFgColor = Func.GetResource("OB_FG_Par", null) as SolidColorBrush;
                        PD.AskBgColor = Func.GetResource("OB_BG_Par", null) as SolidColorBrush;
                        break;
                    case "Bid":
                        PD.BidFgColor = Func.GetResource("OB_FG_Par", null) as SolidColorBrush;
                        PD.BidBgColor = Func.GetResource("OB_BG_Par", null) as SolidColorBrush;
                        break;
                    case "Last":
                        PD.LastFgColor = Func.GetResource("OB_FG_Par", null) as SolidColorBrush;
                        PD.LastBgColor = Func.GetResource("OB_BG_Par", null) as SolidColorBrush;
                        break;
                }
            }
            //是平盤
            else if (price == refprice) //平盤
            {
                switch (type)
                {
                    case "Ask":
                        PD.AskFgColor = Func.GetResource("OB_FG_Par", null) as SolidColorBrush;
                        PD.AskBgColor = Func.GetResource("OB_BG_Par", null) as SolidColorBrush;
                        break;
                    case "Bid":
                        PD.BidFgColor = Func.GetResource("OB_FG_Par", null) as SolidColorBrush;
                        PD.BidBgColor = Func.GetResource("OB_BG_Par", null) as SolidColorBrush;
                        break;
                    case "Last":
                        PD.LastFgColor = Func.GetResource("OB_FG_Par", null) as SolidColorBrush;
                        PD.LastBgColor = Func.GetResource("OB_BG_Par", null) as SolidColorBrush;
                        break;
                }
            }
            //過漲停價
            else if (price >= uplimit && uplimit > 0 && uplimit != Int64.MinValue) //過漲停價
            {
                // The limit tests come before the plain up and down tests, because a limit price
                // is also above or below the reference. With reference 100, up limit 110 and down
                // limit 90: 110 gets UpLimit, 105 Up, 90 DnLimit and 95 Dn. A limit of 0 never
                // matches, so such prices fall through to the reference comparison.
                switch (type)
                {
                    case "Ask":
                        PD.AskFgColor = Func.GetResource("OB_FG_UpLimit", null) as SolidColorBrush;
                        PD.AskBgColor = Func.GetResource("OB_BG_UpLimit", null) as SolidColorBrush;
                        break;
                    case "Bid":
                        PD.BidFgColor = Func.GetResource("OB_FG_UpLimit", null) as SolidColorBrush;
                        PD.BidBgColor = Func.GetResource("OB_BG_UpLimit", null) as SolidColorBrush;
                        break;
                    case "Last":
                        PD.LastFgColor = Func.GetResource("OB_FG_UpLimit", null) as SolidColorBrush;
                        PD.LastBgColor = Func.GetResource("OB_BG_UpLimit", null) as SolidColorBrush;
                        break;
                }
            }
            //是漲盤
            else if (price > refprice) //漲盤
            {
                switch (type)
                {
                    case "Ask":
                        PD.AskFgColor = Func.GetResource("OB_FG_Up", null) as SolidColorBrush;
                        PD.AskBgColor = Func.GetResource("OB_BG_Up", null) as SolidColorBrush;
                        break;
                    case "Bid":
                        PD.BidFgColor = Func.GetResource("OB_FG_Up", null) as SolidColorBrush;
                        PD.BidBgColor = Func.GetResource("OB_BG_Up", null) as SolidColorBrush;
                        break;
                    case "Last":
                        PD.LastFgColor = Func.GetResource("OB_FG_Up", null) as SolidColorBrush;
                        PD.LastBgColor = Func.GetResource("OB_BG_Up", null) as SolidColorBrush;
                        break;
                }
            }
            //過跌停價
            else if (price <= dnlimit && dnlimit > 0 && uplimit != Int64.MinValue) //過跌停價
            {
                switch (type)
                {
                    case "Ask":
                        PD.AskFgColor = Func.GetResource("OB_FG_DnLimit", null) as SolidColorBrush;
                        PD.AskBgColor = Func.GetResource("OB_BG_DnLimit", null) as SolidColorBrush;
                        break;
                    case "Bid":
                        PD.BidFgColor = Func.GetResource("OB_FG_DnLimit", null) as SolidColorBrush;
                        PD.BidBgColor = Func.GetResource("OB_BG_DnLimit", null) as SolidColorBrush;
                        break;
                    case "Last":
                        PD.LastFgColor = Func.GetResource("OB_FG_DnLimit", null) as SolidColorBrush;
                        PD.LastBgColor = Func.GetResource("OB_BG_DnLimit", null) as SolidColorBrush;
                        break;
                }
            }
            //是跌盤
            else if (price < refprice) //跌盤
            {
                switch (type)
                {
                    case "Ask":
                        PD.AskFgColor = Func.GetResource("OB_FG_Dn", null) as SolidColorBrush;
                        PD.AskBgColor = Func.GetResource("OB_BG_Dn", null) as SolidColorBrush;
                        break;
                    case "Bid":
                        PD.BidFgColor = Func.GetResource("OB_FG_Dn", null) as SolidColorBrush;
                        PD.BidBgColor = Func.GetResource("OB_BG_Dn", null) as SolidColorBrush;
                        break;
                    case "Last":
                        PD.LastFgColor = Func.GetResource("OB_FG_Dn", null) as SolidColorBrush;
                        PD.LastBgColor = Func.GetResource("OB_BG_Dn", null) as SolidColorBrush;
                        break;
                }
            }
        }

        /// <summary>
        /// 顯示倉位數量
        /// </summary>
        /// <param name="symbol"></param>
        private void CheckPosition(string symbol)
        {
            // An empty symbol returns before anything is queued. The rest runs on the UI thread
            // because it reads combobox_account and writes text_position.
            if (symbol == "")
            {
                return;
            }

            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(
                    delegate()
                    {
                        try
                        {
                            string account = "";
                            if (combobox_account.Items.Count > 0)
                            {
                                // With items in the list but none selected, this line throws and
                                // the catch shows "0".
                                account = ((combobox_account.SelectedItem as ComboBoxItem).Tag as ADIAccount).Account;
                            }

                            Int32 buy = 0;
                            Int32 sell = 0;
                            foreach (var pos in positionMap.Values)
                            {
                                // The fourth and fifth dot-separated parts of the symbol are
                                // matched against Security and Month: "TC.F.A.B.C" matches
                                // Security "B" and Month "C". A shorter symbol throws and shows
                                // "0".
                                string[] symbolArray = symbol.Split('.');
                                if (pos.Security == symbolArray[3] && pos.Month == symbolArray[4] &&
                                    account == pos.Account)
                                {
                                    // Side 1 sets the buy quantity and side 2 the sell quantity,
                                    // each replaced by the last matching entry. The net is buy
                                    // minus sell: 3 and 1 show "2", and no match shows "0".
                                    if (pos.Side == 1)
                                    {
                                        buy = pos.Quantity;
                                    }
                                    else if (pos.Side == 2)
                                    {
                                        sell = pos.Quantity;
                                    }
                                }
                            }
                            text_position.Text = (buy - sell).ToString();
                        }
                        catch (Exception)
                        {
                            text_position.Text = "0";
                        }
                    }
                ));
        }    

        /// <summary>
        /// 新的下單動作
        /// </summary>
        public void NewOrder()
        {
            // Focus moves to btn_pop before any input control's text is read.
            this.btn_pop.Focus();
            try
            {
                // The symbol prefix picks the order object: "TC.S." builds an NOPStock, and
                // "TC.F." or "TC.O." builds an NOPFutOpt that also carries a position effect. Any
                // other prefix sends nothing.
                if (m_symbol.StartsWith("TC.S."))
                {
                    NOPStock Order = new NOPStock();
                    // With no selected account this dereference throws, nothing is sent, and the
                    // catch logs it and shows the failure.
                    ADIAccount account = (combobox_account.SelectedItem as ComboBoxItem).Tag as ADIAccount;
                    Order.BrokerID = account.BrokerID;
                    Order.Account = account.Account;
                    Order.Symbol = m_symbol;
                    // Convert.ToInt32 throws on a fractional or empty quantity text. For example,
                    // "1.5" shows the error dialog and nothing is sent.
                    Order.OrderQty = Convert.ToInt32(this.decimalUpDown_qty.Text);
                    string productName = "";
                    // The Strategy field uses this control's Tag when one is set. Otherwise it
                    // uses the app setting "Strategy", with "OrderBox" as the default.
                    if (this.Tag != null)
                    {
                        productName = this.Tag.ToString();
                    }
                    else
                    {
                        productName = Func.GetAppProperty("Strategy", "OrderBox").ToString();
                    }
                    Order.Strategy = productName;
                    Order.UserKey1 = TCoreAPI.Member.MemberID;
                    Order.UserKey3 = "OrderTicket";

                    //Message
                    string msg = "";
                    if (radio_buy.IsChecked == true)
                    {
                        Order.Side = 1;

                        msg = "Buy Qty=" + Order.OrderQty;
                    }
                    else
                    {
                        Order.Side = 2;

                        msg = "Sell Qty=" + Order.OrderQty;
                    }

                    // UserKey2 carries compact JSON text: a buy of 3 gives {"MSG":"Buy Qty=3"}.
                    JObject jo = new JObject();
                    jo["MSG"] = msg;

                    Order.UserKey2 = jo.ToString(Newtonsoft.Json.Formatting.None);

                    // m_type decides which form is cast and which of its fields are read. The
                    // display text of each price goes through ConvertToTrade, and the order-type
                    // numbers are passed on as written.
                    if (m_type == 1)
                    {
                        Order.OrderType = 2;
                        Order.Price = TCoreAPI.Util.ConvertToTrade(m_symbol, ((Type1)m_uc_type).textbox_price.Text).ToString();
                    }
                    else if (m_type == 2)
                    {
                        Order.OrderType = 1;
                    }
                    else if (m_type == 3)
                    {
                        Order.OrderType = 3;
                        Order.StopPrice = TCoreAPI.Util.ConvertToTrade(m_symbol, ((Type3)m_uc_type).textbox_stopPrice.Text).ToString();
                    }
                    else if (m_type == 4)
                    {
                        Order.OrderType = 4;
                        Order.StopPrice = TCoreAPI.Util.ConvertToTrade(m_symbol, ((Type4)m_uc_type).textbox_stopPrice.Text).ToString();
                        Order.Price = TCoreAPI.Util.ConvertToTrade(m_symbol, ((Type4)m_uc_type).textbox_price.Text).ToString();
                    }
                    else if (m_type == 12)
                    {
                        Order.OrderType = 2;
                        // Fraction prices are rebuilt in the display format: whole part, space,
                        // numerator and the form's "/deno" label. So "12", "3" and "/8" give "12
                        // 3/8", the same format SetPrice splits.
                        string price = ((Type1_2)m_uc_type).textbox_price.Text + " " +
                            ((Type1_2)m_uc_type).textbox_price2.Text + ((Type1_2)m_uc_type).text_deno.Text;
                        Order.Price = TCoreAPI.Util.ConvertToTrade(m_symbol, price).ToString();
                    }
                    else if (m_type == 32)
                    {
                        Order.OrderType = 3;
                        string stopPrice = ((Type3_2)m_uc_type).textbox_stopPrice.Text + " " +
                            ((Type3_2)m_uc_type).textbox_stopPrice2.Text + ((Type3_2)m_uc_type).text_deno.Text;
                        Order.StopPrice = TCoreAPI.Util.ConvertToTrade(m_symbol, stopPrice).ToString();
                    }
                    else if (m_type == 42)
                    {
                        Order.OrderType = 4;
                        string stopPrice = ((Type4_2)m_uc_type).textbox_stopPrice.Text + " " +
                                ((Type4_2)m_uc_type).textbox_stopPrice2.Text + ((Type4_2)m_uc_type).text_deno1.Text;

                        string price = ((Type4_2)m_uc_type).textbox_price.Text + " " +
                                ((Type4_2)m_uc_type).textbox_price2.Text + ((Type4_2)m_uc_type).text_deno2.Text;
                        Order.StopPrice = TCoreAPI.Util.ConvertToTrade(m_symbol, stopPrice).ToString();
                        Order.Price = TCoreAPI.Util.ConvertToTrade(m_symbol, price).ToString();
                    }

                    //TIF
                    if (combobox_tif.Visibility == Visibility.Visible)
                    {
                        // Time in force is set only while the list is visible. The selected text
                        // maps to a TimeInForce value, and a text matching no case leaves
                        // TimeInForce as this code found it.
                        switch (this.combobox_tif.SelectedValue.ToString())
                        {
                            case "ROD":
                                Order.TimeInForce = ((Int32)TimeInForce.Day);
                                break;
                            case "IOC":
                                Order.TimeInForce = ((Int32)TimeInForce.IOC);
                                break;
                            case "FOK":
                                Order.TimeInForce = ((Int32)TimeInForce.FillOrKill);
                                break;
                            case "TFXQ":
                                Order.TimeInForce = ((Int32)TimeInForce.TFXQ);
                                break;
                            default:
                                break;
                        }
                    }

                    //吃價
                    if (m_washPrice)
                    {
                        // In wash-price mode, an order whose type equals the library's Limit value
                        // is tagged LimitLocal, and one equal to Stop or StopLimit is tagged
                        // StopLocal. Other types get no ExtCommands.
                        if (Order.OrderType == ((Int32)TCTradeWrapperAPILib.OrderType.Limit))
                            Order.ExtCommands = "LimitLocal";
                        else if (Order.OrderType == ((Int32)TCTradeWrapperAPILib.OrderType.Stop) ||
                            Order.OrderType == ((Int32)TCTradeWrapperAPILib.OrderType.StopLimit))
                            Order.ExtCommands = "StopLocal";
                    }
                    // A negative return becomes an exception carrying the library's message. The
                    // catch shows it in a dialog, and the pop-up clean-up below is skipped.
                    int ret = TradeAPI.NewOrder2(8, Order);
                    if (ret < 0)
                        throw new InvalidOperationException(TCoreAPI.Util.GetNewOrderErrorMsg(ret));
                }
                else if (m_symbol.StartsWith("TC.F.") || m_symbol.StartsWith("TC.O."))
                {
                    NOPFutOpt Order = new NOPFutOpt();
                    ADIAccount account = (combobox_account.SelectedItem as ComboBoxItem).Tag as ADIAccount;
                    Order.BrokerID = account.BrokerID;
                    Order.Account = account.Account;
                    Order.Symbol = m_symbol;
                    Order.OrderQty = Convert.ToInt32(this.decimalUpDown_qty.Text);
                    string productName = "";
                    if (this.Tag != null)
                    {
                        productName = this.Tag.ToString();
                    }
                    else
                    {
                        productName = Func.GetAppProperty("Strategy", "OrderBox").ToString();
                    }
                    Order.Strategy = productName;
                    Order.UserKey1 = TCoreAPI.Member.MemberID;
                    Order.UserKey3 = "OrderTicket";

                    //Message
                    string msg = "";
                    if (radio_buy.IsChecked == true)
                    {
                        Order.Side = 1;

                        msg = "Buy Qty=" + Order.OrderQty;
                    }
                    else
                    {
                        Order.Side = 2;

                        msg = "Sell Qty=" + Order.OrderQty;
                    }

                    JObject jo = new JObject();
                    jo["MSG"] = msg;

                    Order.UserKey2 = jo.ToString(Newtonsoft.Json.Formatting.None);

                    if (m_type == 1)
                    {
                        Order.OrderType = 2;
                        Order.Price = TCoreAPI.Util.ConvertToTrade(m_symbol, ((Type1)m_uc_type).textbox_price.Text).ToString();
                    }
                    else if (m_type == 2)
                    {
                        Order.OrderType = 1;
                    }
                    else if (m_type == 3)
                    {
                        Order.OrderType = 3;
                        Order.StopPrice = TCoreAPI.Util.ConvertToTrade(m_symbol, ((Type3)m_uc_type).textbox_stopPrice.Text).ToString();
                    }
                    else if (m_type == 4)
                    {
                        Order.OrderType = 4;
                        Order.StopPrice = TCoreAPI.Util.ConvertToTrade(m_symbol, ((Type4)m_uc_type).textbox_stopPrice.Text).ToString();
                        Order.Price = TCoreAPI.Util.ConvertToTrade(m_symbol, ((Type4)m_uc_type).textbox_price.Text).ToString();
                        
                    }
                    else if (m_type == 12)
                    {
                        Order.OrderType = 2;
                        string price = ((Type1_2)m_uc_type).textbox_price.Text + " " +
                            ((Type1_2)m_uc_type).textbox_price2.Text + ((Type1_2)m_uc_type).text_deno.Text;
                        Order.Price = TCoreAPI.Util.ConvertToTrade(m_symbol, price).ToString();
                    }
                    else if (m_type == 32)
                    {
                        Order.OrderType = 3;
                        string stopPrice = ((Type3_2)m_uc_type).textbox_stopPrice.Text + " " +
                            ((Type3_2)m_uc_type).textbox_stopPrice2.Text + ((Type3_2)m_uc_type).text_deno.Text;
                        Order.StopPrice = TCoreAPI.Util.ConvertToTrade(m_symbol, stopPrice).ToString();
                    }
                    else if (m_type == 42)
                    {
                        Order.OrderType = 4;
                        string stopPrice = ((Type4_2)m_uc_type).textbox_stopPrice.Text + " " +
                                ((Type4_2)m_uc_type).textbox_stopPrice2.Text + ((Type4_2)m_uc_type).text_deno1.Text;

                        string price = ((Type4_2)m_uc_type).textbox_price.Text + " " +
                                ((Type4_2)m_uc_type).textbox_price2.Text + ((Type4_2)m_uc_type).text_deno2.Text;
                        Order.StopPrice = TCoreAPI.Util.ConvertToTrade(m_symbol, stopPrice).ToString();
                        Order.Price = TCoreAPI.Util.ConvertToTrade(m_symbol, price).ToString();
                    }

                    // With auto checked, btn_auto.Tag decides the position effect. With auto off,
                    // the tag of the selected position item decides it. No selection, or a tag
                    // matching no case, leaves PositionEffect as this code found it.
                    if (btn_auto.IsChecked == true && this.btn_auto.Tag != null)
                    {
                        if (this.btn_auto.Tag.ToString() == "DayTrade")
                        {
                            Order.PositionEffect = (int)TCTradeWrapperAPILib.PositionEffect.DayTrade;
                        }
                        else if (this.btn_auto.Tag.ToString() == "NoDayTrade")
                        {
                            Order.PositionEffect = (int)TCTradeWrapperAPILib.PositionEffect.Auto;
                        }
                    }
                    else
                    {
                        ComboBoxItem cbi = this.combobox_position.SelectedItem as ComboBoxItem;
                        if (cbi != null && cbi.Tag != null)
                        {
                            switch (cbi.Tag.ToString())
                            {
                                case "O":
                                    Order.PositionEffect = (int)TCTradeWrapperAPILib.PositionEffect.Open;
                                    break;
                                case "C":
                                    Order.PositionEffect = (int)TCTradeWrapperAPILib.PositionEffect.Close;
                                    break;
                                case "CT":
                                    Order.PositionEffect = (int)TCTradeWrapperAPILib.PositionEffect.DayTrade;
                                    break;
                                case "A":
                                    Order.PositionEffect = (int)TCTradeWrapperAPILib.PositionEffect.Auto;
                                    break;
                                default:
                                    break;
                            }
                        }
                    }

                    //TIF
                    if (combobox_tif.Visibility == Visibility.Visible)
                    {
                        switch (this.combobox_tif.SelectedValue.ToString())
                        {
                            case "ROD":
                                Order.TimeInForce = ((Int32)TimeInForce.Day);
                                break;
                            case "IOC":
                                Order.TimeInForce = ((Int32)TimeInForce.IOC);
                                break;
                            case "FOK":
                                Order.TimeInForce = ((Int32)TimeInForce.FillOrKill);
                                break;
                            case "TFXQ":
                                Order.TimeInForce = ((Int32)TimeInForce.TFXQ);
                                break;
                            default:
                                break;
                        }
                    }

                    //吃價
                    if (m_washPrice)
                    {
                        if (Order.OrderType == ((Int32)TCTradeWrapperAPILib.OrderType.Limit))
                            Order.ExtCommands = "LimitLocal";
                        else if (Order.OrderType == ((Int32)TCTradeWrapperAPILib.OrderType.Stop) ||
                            Order.OrderType == ((Int32)TCTradeWrapperAPILib.OrderType.StopLimit))
                            Order.ExtCommands = "StopLocal";
                    }
                    // The futures and options order goes through NewOrder2 with a different first
                    // argument from the stock order. A negative return is handled the same way.
                    int ret = TradeAPI.NewOrder2(9, Order);
                    if (ret < 0)
                        throw new InvalidOperationException(TCoreAPI.Util.GetNewOrderErrorMsg(ret));
                }

                // A pop-up box is single-use. After the send it unsubscribes, drops its
                // registrations and hides the shared PopWindow. This also runs when the symbol
                // prefix matched no order form, but not after an exception or a refused order.
                if (m_isPopBox)
                {
                    if (object.ReferenceEquals(null, PopWindow.self) == false)
                    {
                        this.UnSubQuote();
                        Func.UnRegisterMessage(this, "ChangeAccount");
                        Func.UnRegisterMessage(this, "ChangeSymbol");
                        Func.UnRegisterMessage(this, "OrderBox_FindSymbol");
                        PopWindow.self.myGrid.Children.Clear();
                        PopWindow.self.Hide();
                    }
                }
            }
            catch (Exception error)
            {
                // Every failure while building or sending ends here. The stack trace is logged,
                // and the message is shown in a modal dialog owned by this box's window, with its
                // second button collapsed.
                Func.SystemLogger(LogStatus.ERROR, this, error.StackTrace);
                new TCoreAPI.DialogWindow(false) { Owner = Window.GetWindow(this), txtBlock1 = { Text = error.Message }, btn_no = { Visibility = Visibility.Collapsed } }.ShowDialog();
            }
        }
        #endregion
    
        #region Quote
        /// <summary>
        /// The subscription uses the current m_symbol and does nothing until a box has connected
        /// the static QuoteAPI. In that case ConnectQuoteAPI subscribes later.
        /// </summary>
        public void SubQuote()
        {   
            if (QuoteAPI != null)
            {
                TCoreAPI.Quote.SubSymbol(QuoteAPI, 1, m_symbol);
            }
        }

        /// <summary>
        /// This method also reads m_symbol at call time, so callers must unsubscribe before they
        /// change the symbol.
        /// </summary>
        public void UnSubQuote()
        {
            if (QuoteAPI != null)
            {
                TCoreAPI.Quote.UnSubSymbol(QuoteAPI, 1, m_symbol);
            }
        }
        #endregion

        #region 吃價端
        //取得加點價格
        public static Int64 GetTickPrice(String symbol, Int64 price, Int32 diff, Int32 direction)
        {
            // Moves a price in trade units by diff ticks, up when direction is positive and down
            // when it is negative. Returns 0 when the instrument has no TickSize.
            var info = TCoreAPI.Util.GetInstrumentInfo(symbol);
            if (info.TickSize == "")
            {
                return 0;
            }

            Int64 newPrice = price;
            if (info.TickSizeList.Count == 1)
            {
                // A single tick size is a plain multiple: if the converted tick is 5, diff 3 with
                // direction -1 subtracts 15 from price.
                newPrice += TCoreAPI.Util.ConvertToTrade(symbol, info.TickSizeList[0].value.ToString()) * diff * direction;
            }
            else
            {
                // With several tiers, each entry's start price and tick value are converted to
                // trade units. The price then moves one tick per step, and each step uses the tier
                // the price is in at that moment.
                Int64[] tickSizePriceArray = new Int64[info.TickSizeList.Count];
                Int64[] tickSizeValueArray = new Int64[info.TickSizeList.Count];
                for (int i = 0; i < info.TickSizeList.Count; i++)
                {
                    tickSizePriceArray[i] = TCoreAPI.Util.ConvertToTrade(symbol, info.TickSizeList[i].price.ToString());
                    tickSizeValueArray[i] = TCoreAPI.Util.ConvertToTrade(symbol, info.TickSizeList[i].value.ToString());
                }

                for (int i = 1; i <= diff; i++)
                {
                    // The scan starts at the last tier and takes the first start price at or below
                    // newPrice. That is the tier the price lies in when the list is in ascending
                    // start order. A price below every start moves no tick in that step.
                    for (int j = tickSizePriceArray.Count() - 1; j >= 0; j--)
                    {
                        // At an exact tier start, going up uses that tier's tick, but going down
                        // uses the tier below. Take tiers starting at 0 with tick 1 and at 100
                        // with tick 5: 100 up two steps gives 105, then 110, and 100 down one step
                        // gives 99. Going down from the first tier's start returns 0.
                        if (newPrice == tickSizePriceArray[j])
                        {
                            if (direction > 0)
                            {
                                newPrice += tickSizeValueArray[j] * direction;
                                break;
                            }
                            else
                            {
                                if (j == 0)
                                {
                                    return 0;
                                }
                                newPrice += tickSizeValueArray[j-1] * direction;
                                break;
                            }
                        }
                        else if (newPrice > tickSizePriceArray[j])
                        {
                            newPrice += tickSizeValueArray[j] * direction;
                            break;
                        }
                    }
                }
            }
            return newPrice;
        }
        #endregion

    }
}
