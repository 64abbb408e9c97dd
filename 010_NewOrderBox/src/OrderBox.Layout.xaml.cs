/*
 * Builds the order ticket's screen in code and handles what the user does on it.
 * InitializeComponent assembles the control tree and attaches the click and key handlers. Clicking
 * a quote cell copies its bound value into the price, stop-price or quantity input. Typing in the
 * symbol box runs DoSymbolLookup, and closing the drop-down or pressing Enter passes the chosen
 * symbol to SetData. The remaining helpers show or hide the expiry and delta message area, and
 * fill the price boxes from orderData according to the order type and side.
 */
using I4Framework;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace NewOrderBox
{
    /// <summary>
    /// orderbox.xaml 的互動邏輯
    /// </summary>
    public partial class OrderBox
    {
        #region Variables

        /// <summary>
        /// 交易API
        /// </summary>
        public static TCTradeWrapperAPILib.CTCTradeAPIEx TradeAPI = null;

        /// <summary>
        /// Static, so one counter is shared by every OrderBox instance rather than kept per window.
        /// </summary>
        private static int m_tick = 0;

        /// <summary>
        /// Position details keyed by string, shared by all instances; unlike the three account maps
        /// below, this is a plain Dictionary rather than a ConcurrentDictionary.
        /// </summary>
        public static Dictionary<string, PositionData> dict_position = new Dictionary<string, PositionData>(); //倉位明細
        /// <summary>
        /// Account objects keyed by string, shared across instances.
        /// </summary>
        public static ConcurrentDictionary<string, TCTradeWrapperAPILib.ADIAccount> accountMap = new ConcurrentDictionary<string, TCTradeWrapperAPILib.ADIAccount>();
        public static ConcurrentDictionary<string, TCTradeWrapperAPILib.ADIAccount> accountGroupMap = new ConcurrentDictionary<string, TCTradeWrapperAPILib.ADIAccount>();
        /// <summary>
        /// Maps a key to a list of strings; each value is a separate List instance inside the
        /// concurrent map.
        /// </summary>
        public static ConcurrentDictionary<string, List<string>> accountGroupDetail = new ConcurrentDictionary<string, List<string>>();

        /// <summary>
        /// Created once when the type is first used and shared by every OrderBox, so all windows
        /// see the same instance.
        /// </summary>
        public static FiveData fiveData = new FiveData(); //最後五筆成交
        public static SymbolData symbolData = new SymbolData(); //商品資料

        #endregion

        #region Events
        /// <summary>
        /// 行情按鈕-價格
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void border_price_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // The clicked Border's Tag is bound to the same quote value it displays, so the
                // handler reads the current price from it.
                Border item = sender as Border;
                // If a quote has no value yet, Tag is null and ToString throws; the catch below
                // logs it and nothing is filled in.
                string Price = item.Tag.ToString();
                ComboBoxItem combobox_item = combobox_OrderType.SelectedItem as ComboBoxItem;
                // The selected order-type item carries its numeric code as a string in Tag.
                string ordertype = combobox_item.Tag.ToString();

                // These codes send the clicked price to the stop-price box; any other code fills
                // the ordinary price box. For example, tag "4" sets textBox_stopPrice and tag "2"
                // sets textBox_price.
                if (ordertype == "3" || ordertype == "4" || ordertype == "300" || ordertype == "400" || ordertype == "7" || ordertype == "8")
                {
                    textBox_stopPrice.Text = Price;
                }
                else
                {
                    textBox_price.Text = Price;
                }

            }
            catch (Exception ex)
            {
                // Errors are logged at Fatal level and swallowed, so a failed click leaves the
                // inputs unchanged.
                Func.SystemLogger(Define.LogStatus.Fatal, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }


        /// <summary>
        /// 行情按鈕-口數
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void border_volume_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Border item = sender as Border;
                string quantity = item.Tag.ToString();
                int qty = 0;
                // A Tag that is empty or not an integer leaves the quantity untouched instead of
                // setting it to zero.
                if (int.TryParse(quantity, out qty))
                {
                    intUpDown_qty.Value = qty;
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.Fatal, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// 商品下拉式選單關閉時，切換為選取的商品
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void textBox_contract_DropDownClosing(object sender, RoutedPropertyChangingEventArgs<bool> e)
        {
            // Closing the drop-down without picking an entry changes nothing.
            if (textBox_contract.SelectedItem == null)
            {
                return;
            }

            SymbolLookupData item = textBox_contract.SelectedItem as SymbolLookupData;

            // Clearing the selection first means a later close with no new pick stops at the null
            // check above, instead of reapplying the old symbol.
            textBox_contract.SelectedItem = null;

            // Reloads the ticket for the picked symbol's ID, keeping the current account, broker,
            // side and account list; OrderType must be a numeric string for Convert.ToInt32.
            SetData(1, m_account, m_brokerid, item.ID, 1, m_side, "", m_list_account, Convert.ToInt32(OrderType), 0d);
        }

        private void textBox_contract_Populating(object sender, PopulatingEventArgs e)
        {
            try
            {
                // Runs on each Populating event, so the lookup uses the text as typed at that
                // moment.
                string inputItem = textBox_contract.Text;
                DoSymbolLookup(inputItem);
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.Fatal, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// 如果在單子有輸入，就按下Enter切換為某個商品
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void textBox_contract_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.Key == Key.Return)
                {
                    DoSymbolLookup(textBox_contract.Text); //用Enter時的值再重新抓一次關鍵字結果

                    // With no matches Enter does nothing; otherwise the first lookup result is
                    // taken, whatever the drop-down shows as highlighted.
                    if (symbolList.Count > 0)
                    {
                        SymbolLookupData item = symbolList[0];
                        SetData(1, m_account, m_brokerid, item.ID, 1, m_side, "", m_list_account, Convert.ToInt32(OrderType), 0d);
                    }

                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.Fatal, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }


        #endregion

        #region Layout

        /// <summary>
        /// 建立畫面元件並掛上事件
        /// </summary>
        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }
            _contentLoaded = true;

            StackPanel root = new StackPanel();

            //帳號
            textBox_accountname = new TextBox { IsReadOnly = true };
            textBox_accountname.SetBinding(TextBox.TextProperty, new Binding("Account"));
            combobox_account = new ComboBox();
            lockimage = new Image();
            StackPanel panel_account = new StackPanel { Orientation = Orientation.Horizontal };
            panel_account.Children.Add(textBox_accountname);
            panel_account.Children.Add(combobox_account);
            panel_account.Children.Add(lockimage);
            panel_account.Children.Add(NewText("TQty"));
            panel_account.Children.Add(NewText("YQty"));
            root.Children.Add(panel_account);

            //商品
            textBox_contract = new AutoCompleteBox { FilterMode = AutoCompleteFilterMode.None, ValueMemberPath = "Name" };
            border = new Border { Child = textBox_contract };
            root.Children.Add(border);

            //報價
            grid_quote = new Grid();
            AddCell(grid_quote, NewQuoteBorder(border_volume_MouseLeftButtonDown, "BidVolume"), 0, 0);
            AddCell(grid_quote, NewQuoteBorder(border_price_MouseLeftButtonDown, "Bid"), 0, 1);
            AddCell(grid_quote, NewQuoteBorder(border_price_MouseLeftButtonDown, "Ask"), 0, 2);
            AddCell(grid_quote, NewQuoteBorder(border_volume_MouseLeftButtonDown, "AskVolume"), 0, 3);
            btn_buyMarket = new Button { Content = "Buy MKT" };
            AddCell(grid_quote, btn_buyMarket, 1, 0);
            AddCell(grid_quote, NewQuoteBorder(border_price_MouseLeftButtonDown, "Mid"), 1, 1);
            btn_sellMarket = new Button { Content = "Sell MKT" };
            AddCell(grid_quote, btn_sellMarket, 1, 3);
            AddCell(grid_quote, new TextBlock { Text = "Open" }, 2, 0);
            AddCell(grid_quote, NewText("Open"), 2, 1);
            AddCell(grid_quote, new TextBlock { Text = "High" }, 2, 2);
            AddCell(grid_quote, NewText("High"), 2, 3);
            AddCell(grid_quote, new TextBlock { Text = "Low" }, 3, 0);
            AddCell(grid_quote, NewText("Low"), 3, 1);
            AddCell(grid_quote, new TextBlock { Text = "Volume" }, 3, 2);
            AddCell(grid_quote, NewText("Volume"), 3, 3);
            TextBlock text_change = NewText("Change");
            text_change.SetBinding(TextBlock.ForegroundProperty, new Binding("Color_Change"));
            AddCell(grid_quote, text_change, 4, 1);
            AddCell(grid_quote, NewText("ChangePercent"), 4, 2);

            border_bidVolume1 = NewQuoteBorder(border_volume_MouseLeftButtonDown, "BidVolume1");
            border_bid1 = NewQuoteBorder(border_price_MouseLeftButtonDown, "Bid1");
            border_ask1 = NewQuoteBorder(border_price_MouseLeftButtonDown, "Ask1");
            border_askVolume1 = NewQuoteBorder(border_volume_MouseLeftButtonDown, "AskVolume1");
            border_bidVolume2 = NewQuoteBorder(border_volume_MouseLeftButtonDown, "BidVolume2");
            border_bid2 = NewQuoteBorder(border_price_MouseLeftButtonDown, "Bid2");
            border_ask2 = NewQuoteBorder(border_price_MouseLeftButtonDown, "Ask2");
            border_askVolume2 = NewQuoteBorder(border_volume_MouseLeftButtonDown, "AskVolume2");
            border_bidVolume3 = NewQuoteBorder(border_volume_MouseLeftButtonDown, "BidVolume3");
            border_bid3 = NewQuoteBorder(border_price_MouseLeftButtonDown, "Bid3");
            border_ask3 = NewQuoteBorder(border_price_MouseLeftButtonDown, "Ask3");
            border_askVolume3 = NewQuoteBorder(border_volume_MouseLeftButtonDown, "AskVolume3");
            border_bidVolume4 = NewQuoteBorder(border_volume_MouseLeftButtonDown, "BidVolume4");
            border_bid4 = NewQuoteBorder(border_price_MouseLeftButtonDown, "Bid4");
            border_ask4 = NewQuoteBorder(border_price_MouseLeftButtonDown, "Ask4");
            border_askVolume4 = NewQuoteBorder(border_volume_MouseLeftButtonDown, "AskVolume4");

            AddCell(grid_quote, border_bidVolume1, 5, 0);
            AddCell(grid_quote, border_bid1, 5, 1);
            AddCell(grid_quote, border_ask1, 5, 2);
            AddCell(grid_quote, border_askVolume1, 5, 3);
            AddCell(grid_quote, border_bidVolume2, 6, 0);
            AddCell(grid_quote, border_bid2, 6, 1);
            AddCell(grid_quote, border_ask2, 6, 2);
            AddCell(grid_quote, border_askVolume2, 6, 3);
            AddCell(grid_quote, border_bidVolume3, 7, 0);
            AddCell(grid_quote, border_bid3, 7, 1);
            AddCell(grid_quote, border_ask3, 7, 2);
            AddCell(grid_quote, border_askVolume3, 7, 3);
            AddCell(grid_quote, border_bidVolume4, 8, 0);
            AddCell(grid_quote, border_bid4, 8, 1);
            AddCell(grid_quote, border_ask4, 8, 2);
            AddCell(grid_quote, border_askVolume4, 8, 3);
            root.Children.Add(grid_quote);

            //最後五筆成交
            grid_lastFive = new Grid();
            root.Children.Add(grid_lastFive);

            //開平倉
            text_PositionEffect = new TextBlock();
            combobox_PositionEffect = new ComboBox();
            combobox_PositionEffect.Items.Add(new ComboBoxItem { Content = "Auto", Tag = ((int)TCTradeWrapperAPILib.PositionEffect.Auto).ToString() });
            combobox_PositionEffect.Items.Add(new ComboBoxItem { Content = "Open", Tag = ((int)TCTradeWrapperAPILib.PositionEffect.Open).ToString() });
            combobox_PositionEffect.Items.Add(new ComboBoxItem { Content = "Close", Tag = ((int)TCTradeWrapperAPILib.PositionEffect.Close).ToString() });
            combobox_PositionEffect.Items.Add(new ComboBoxItem { Content = "Covered close", Tag = "11" });
            combobox_PositionEffect.Items.Add(new ComboBoxItem { Content = "Covered open", Tag = "10" });
            combobox_PositionEffect.SelectedIndex = 0;
            StackPanel panel_positionEffect = new StackPanel { Orientation = Orientation.Horizontal };
            panel_positionEffect.Children.Add(text_PositionEffect);
            panel_positionEffect.Children.Add(combobox_PositionEffect);
            root.Children.Add(panel_positionEffect);

            //訂單類型與有效時間
            grid_position = new Grid();
            combobox_OrderType = new ComboBox();
            combobox_OrderType.PreviewMouseWheel += new MouseWheelEventHandler(combobox_OrderType_PreviewMouseWheel);
            combobox_TimeInForce = new ComboBox();
            combobox_TimeInForce.PreviewMouseWheel += new MouseWheelEventHandler(combobox_TimeInForce_PreviewMouseWheel);
            combobox_TimeInForce.Items.Add(NewTimeInForceItem("ROD", "ROD", "RODVisibility"));
            combobox_TimeInForce.Items.Add(NewTimeInForceItem("IOC", "IOC", "IOCVisibility"));
            combobox_TimeInForce.Items.Add(NewTimeInForceItem("FOK", "FOK", "FOKVisibility"));
            combobox_TimeInForce.Items.Add(NewTimeInForceItem("GTC", "GTC", "GTCVisibility"));
            combobox_TimeInForce.Items.Add(NewTimeInForceItem("GTD", "GTD", "GTDVisibility"));
            combobox_TimeInForce.Items.Add(NewTimeInForceItem("OPG", "OPG", "OPGVisibility"));
            combobox_TimeInForce.Items.Add(NewTimeInForceItem("TFXQ", "TFXQ", null));
            combobox_TimeInForce.Items.Add(NewTimeInForceItem("Iceberg", "Iceberg", null));
            combobox_TimeInForce.Items.Add(NewTimeInForceItem("Iceberg", Func.GetResource("NewOrderBox.k64", "拆单").ToString(), null));
            combobox_TimeInForce.SelectedIndex = 0;
            Button btn_moreOrderType = new Button { Content = "+" };
            btn_moreOrderType.Click += new RoutedEventHandler(Button_Click);
            AddCell(grid_position, combobox_OrderType, 0, 0);
            AddCell(grid_position, combobox_TimeInForce, 0, 1);
            AddCell(grid_position, btn_moreOrderType, 0, 2);
            root.Children.Add(grid_position);

            //價格
            grid_price = new Grid();
            btn_priceList1 = new Button { Content = "..." };
            textBox_price_market = new TextBox();
            textBox_price = new TextBox();
            Grid grid_priceContent = new Grid();
            AddCell(grid_priceContent, textBox_price_market, 0, 0);
            AddCell(grid_priceContent, textBox_price, 0, 0);
            AddCell(grid_priceContent, btn_priceList1, 0, 1);
            buttonSpinner_price = new Xceed.Wpf.Toolkit.ButtonSpinner { Content = grid_priceContent };
            AddCell(grid_price, buttonSpinner_price, 0, 0);
            root.Children.Add(grid_price);

            //Tick
            grid_tick = new Grid();
            intUpDown_tick = new Xceed.Wpf.Toolkit.IntegerUpDown();
            AddCell(grid_tick, intUpDown_tick, 0, 0);
            root.Children.Add(grid_tick);

            //停損價
            grid_stopPrice = new Grid();
            text_stopPrice = new TextBlock();
            btn_priceList2 = new Button { Content = "..." };
            textBox_stopPrice = new TextBox();
            Grid grid_stopPriceContent = new Grid();
            AddCell(grid_stopPriceContent, textBox_stopPrice, 0, 0);
            AddCell(grid_stopPriceContent, btn_priceList2, 0, 1);
            buttonSpinner_stopPrice = new Xceed.Wpf.Toolkit.ButtonSpinner { Content = grid_stopPriceContent };
            AddCell(grid_stopPrice, text_stopPrice, 0, 0);
            AddCell(grid_stopPrice, buttonSpinner_stopPrice, 0, 1);
            root.Children.Add(grid_stopPrice);

            //市價
            grid_marketPrice = new Grid();
            textBox_marketPrice = new TextBox { IsReadOnly = true, Text = Func.GetResource("NewOrderBox.k09", "Market").ToString() };
            buttonSpinner_marketPrice = new Xceed.Wpf.Toolkit.ButtonSpinner { Content = textBox_marketPrice };
            AddCell(grid_marketPrice, buttonSpinner_marketPrice, 0, 0);
            root.Children.Add(grid_marketPrice);

            //限價
            grid_limitPrice = new Grid();
            btn_priceList3 = new Button { Content = "..." };
            textBox_limitPrice = new TextBox();
            Grid grid_limitPriceContent = new Grid();
            AddCell(grid_limitPriceContent, textBox_limitPrice, 0, 0);
            AddCell(grid_limitPriceContent, btn_priceList3, 0, 1);
            buttonSpinner_limitPrice = new Xceed.Wpf.Toolkit.ButtonSpinner { Content = grid_limitPriceContent };
            AddCell(grid_limitPrice, buttonSpinner_limitPrice, 0, 0);
            root.Children.Add(grid_limitPrice);

            //口數
            text_qty = new TextBlock();
            intUpDown_qty = new Xceed.Wpf.Toolkit.IntegerUpDown();
            StackPanel panel_qty = new StackPanel { Orientation = Orientation.Horizontal };
            panel_qty.Children.Add(text_qty);
            panel_qty.Children.Add(intUpDown_qty);
            root.Children.Add(panel_qty);

            //冰山單
            stackPanel_iceberg = new StackPanel { Orientation = Orientation.Horizontal, Visibility = Visibility.Collapsed };
            intUpDown_disclose = new Xceed.Wpf.Toolkit.IntegerUpDown();
            stackPanel_iceberg.Children.Add(intUpDown_disclose);
            root.Children.Add(stackPanel_iceberg);

            //停損停利
            grid_stopLossProfit = new Grid();
            checkBox_stopLoss = new CheckBox { Content = "Stop loss (ticks)" };
            intUpDown_stopLoss = new Xceed.Wpf.Toolkit.IntegerUpDown();
            checkBox_stopProfit = new CheckBox { Content = "Take profit (ticks)" };
            intUpDown_stopProfit = new Xceed.Wpf.Toolkit.IntegerUpDown();
            AddCell(grid_stopLossProfit, checkBox_stopLoss, 0, 0);
            AddCell(grid_stopLossProfit, intUpDown_stopLoss, 0, 1);
            AddCell(grid_stopLossProfit, checkBox_stopProfit, 1, 0);
            AddCell(grid_stopLossProfit, intUpDown_stopProfit, 1, 1);
            root.Children.Add(grid_stopLossProfit);

            //買賣按鈕
            btn_buy = new Button { Content = "Buy" };
            btn_sell = new Button { Content = "Sell" };
            Button btn_cancel = new Button { Content = "Cancel" };
            btn_cancel.Click += new RoutedEventHandler(btn_cancel_Click);
            StackPanel panel_buySell = new StackPanel { Orientation = Orientation.Horizontal };
            panel_buySell.Children.Add(btn_buy);
            panel_buySell.Children.Add(btn_sell);
            panel_buySell.Children.Add(btn_cancel);
            root.Children.Add(panel_buySell);

            //到期日,剩餘天數,Max Delta
            grid_msg = new Grid { Visibility = Visibility.Collapsed };
            stackPanel_msg1 = new StackPanel { Orientation = Orientation.Horizontal, Visibility = Visibility.Collapsed };
            text_endDate = new TextBlock();
            text_leftday = new TextBlock();
            stackPanel_msg1.Children.Add(text_endDate);
            stackPanel_msg1.Children.Add(text_leftday);
            stackPanel_msg2 = new StackPanel { Orientation = Orientation.Horizontal, Visibility = Visibility.Collapsed };
            text_delta = new TextBlock();
            stackPanel_msg2.Children.Add(text_delta);
            AddCell(grid_msg, stackPanel_msg1, 0, 0);
            AddCell(grid_msg, stackPanel_msg2, 1, 0);
            root.Children.Add(grid_msg);

            //價格清單
            text_price1 = NewPriceText("UpperLimitPrice", "ColorUpper");
            text_price2 = NewPriceText("Ask", "ColorAsk");
            text_price3 = NewPriceText("TradingPrice", "ColorTrade");
            text_price4 = NewPriceText("Bid", "ColorBid");
            text_price5 = NewPriceText("LowerLimitPrice", "ColorLower");
            border_price1 = NewPriceListBorder(text_price1, "1");
            border_price2 = NewPriceListBorder(text_price2, "2");
            border_price3 = NewPriceListBorder(text_price3, "3");
            border_price4 = NewPriceListBorder(text_price4, "4");
            border_price5 = NewPriceListBorder(text_price5, "5");
            StackPanel panel_priceList = new StackPanel();
            panel_priceList.Children.Add(border_price1);
            panel_priceList.Children.Add(border_price2);
            panel_priceList.Children.Add(border_price3);
            panel_priceList.Children.Add(border_price4);
            panel_priceList.Children.Add(border_price5);
            floatingTip = new System.Windows.Controls.Primitives.Popup { Child = panel_priceList };
            root.Children.Add(floatingTip);

            Content = root;
        }

        /// <summary>
        /// A quote cell showing the symbolData property at path; its Tag carries the same value,
        /// which the click handlers copy into the price box or the quantity.
        /// </summary>
        private static Border NewQuoteBorder(MouseButtonEventHandler handler, string path)
        {
            // A Transparent background, unlike a null one, makes the whole cell respond to clicks,
            // not only the text glyphs.
            Border item = new Border { Background = Brushes.Transparent, Child = NewText(path) };
            // Binding Tag to the same path keeps it equal to the displayed value, which is what
            // the click handlers read.
            item.SetBinding(FrameworkElement.TagProperty, new Binding(path));
            item.MouseLeftButtonDown += handler;
            return item;
        }

        /// <summary>
        /// The path is resolved against the inherited DataContext, so each text tracks the property
        /// of that name on whatever object is set there.
        /// </summary>
        private static TextBlock NewText(string path)
        {
            TextBlock text = new TextBlock();
            text.SetBinding(TextBlock.TextProperty, new Binding(path));
            return text;
        }

        /// <summary>
        /// A quick-price entry: the price text in the colour its code gives (view "1").
        /// </summary>
        private static TextBlock NewPriceText(string path, string colorPath)
        {
            TextBlock text = NewText(path);
            // The colour value passes through ForegroundColorConverter with parameter "1" to
            // become the foreground brush.
            text.SetBinding(TextBlock.ForegroundProperty, new Binding(colorPath) { Converter = new Converter.ForegroundColorConverter(), ConverterParameter = "1" });
            return text;
        }

        /// <summary>
        /// A time-in-force entry; its Tag is what NewOrder switches on, and when a visibility
        /// path is given the entry shows or hides with that orderData flag.
        /// </summary>
        private static ComboBoxItem NewTimeInForceItem(string tag, string content, string visibilityPath)
        {
            // The localized split-order entry also uses the Tag "Iceberg", so code that switches
            // on Tag treats it exactly like the Iceberg entry.
            ComboBoxItem item = new ComboBoxItem { Tag = tag, Content = content };
            // Entries given no path keep the default Visible state; the others follow their
            // orderData visibility flag.
            if (visibilityPath != null)
            {
                item.SetBinding(UIElement.VisibilityProperty, new Binding(visibilityPath));
            }
            return item;
        }

        /// <summary>
        /// Instance method, unlike the other builders, because it attaches the instance handler
        /// border_price_MouseLeftButtonUp; the tag "1" to "5" identifies which quick-price row was
        /// released on.
        /// </summary>
        private Border NewPriceListBorder(TextBlock text, string tag)
        {
            Border item = new Border { Background = Brushes.Transparent, Child = text, Tag = tag };
            item.MouseLeftButtonUp += new MouseButtonEventHandler(border_price_MouseLeftButtonUp);
            return item;
        }

        private static void AddCell(Grid grid, UIElement element, int row, int column)
        {
            // Grows the grid on demand with auto-height rows and default-width columns. For
            // example, placing the first element at row 8, column 3 of an empty grid adds nine
            // rows and four columns.
            while (grid.RowDefinitions.Count <= row)
            {
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            }
            while (grid.ColumnDefinitions.Count <= column)
            {
                grid.ColumnDefinitions.Add(new ColumnDefinition());
            }
            // Elements placed in the same cell overlap, with later ones drawn on top; the price
            // area relies on this to stack textBox_price over textBox_price_market.
            Grid.SetRow(element, row);
            Grid.SetColumn(element, column);
            grid.Children.Add(element);
        }

        #endregion



        #region Methods


        #region 複,單式相關

        private void set_colorRiskZone()
        {
            // Shows the shared message grid together with the expiry-date panel.
            grid_msg.Visibility = Visibility.Visible;
            stackPanel_msg1.Visibility = Visibility.Visible;

            text_endDate.Text = m_end_date; //到期日
            // The day count is wrapped in parentheses around a localized suffix. With m_left_day
            // "5" and the fallback text, the result is "(5day to end)".
            text_leftday.Text = "(" + m_left_day + Func.GetResource("NewOrderBox.k40", "day to end").ToString() + ")"; //剩餘天數
        }
        #endregion

        #region 複-Kospi式

        private void set_colorNormalZone()
        {
            // The grid holds both the expiry panel and the delta panel, so it is collapsed only
            // when the delta panel is already hidden; otherwise a visible delta would disappear
            // with it.
            if (stackPanel_msg2.Visibility == Visibility.Collapsed) //1.0.0.139
            {
                grid_msg.Visibility = Visibility.Collapsed;
            }
            stackPanel_msg1.Visibility = Visibility.Collapsed;
        }


        #endregion

        #region 單-Kospi式

        /// <summary>
        /// Performs the same steps as set_colorNormalZone.
        /// </summary>
        private void clearTheDateCtrl()
        {
            if (stackPanel_msg2.Visibility == Visibility.Collapsed) //1.0.0.139
            {
                grid_msg.Visibility = Visibility.Collapsed;
            }
            stackPanel_msg1.Visibility = Visibility.Collapsed;
        }

        #endregion

        #region 價差-到期日,剩餘天數,Max Delta //1.0.0.139

        private void ShowMaxDelta()
        {
            // Making the grid visible is required, or the delta panel stays hidden inside a
            // collapsed parent.
            grid_msg.Visibility = Visibility.Visible;
            stackPanel_msg2.Visibility = Visibility.Visible;

            text_delta.Text = m_delta; //max delta
        }


        #endregion

        #region 單-Delta式 //1.0.0.139

        private void HideMaxDelta()
        {
            // Mirrors set_colorNormalZone: the shared grid is collapsed only if the expiry panel
            // is hidden too.
            if (stackPanel_msg1.Visibility == Visibility.Collapsed) //1.0.0.139
            {
                grid_msg.Visibility = Visibility.Collapsed;
            }
            stackPanel_msg2.Visibility = Visibility.Collapsed;

            // The delta text is still refreshed even though its panel is now collapsed.
            text_delta.Text = m_delta; //max delta
        }
        #endregion





        #region 複,單式相關
        /// <summary>
        /// Fills the price inputs from orderData: side 2 takes Bid, side 1 takes Ask, and any other
        /// side takes TradingPrice. Order type "2" fills the price box, "3" the stop-price box, and
        /// "4" both the stop and limit boxes; other types change nothing. For example, type "4"
        /// with side 1 puts Ask in both boxes.
        /// </summary>
        private void setOptionPrice()
        {
            switch (OrderType)
            {
                case "2"://限價
                    if (m_side == 2)
                    {
                        textBox_price.Text = orderData.Bid;
                    }
                    else if (m_side == 1)
                    {
                        textBox_price.Text = orderData.Ask;
                    }
                    else
                    {
                        textBox_price.Text = orderData.TradingPrice;
                    }
                    break;

                case "3"://停損
                    if (m_side == 2)
                    {
                        textBox_stopPrice.Text = orderData.Bid;
                    }
                    else if (m_side == 1)
                    {
                        textBox_stopPrice.Text = orderData.Ask;
                    }
                    else
                    {
                        textBox_stopPrice.Text = orderData.TradingPrice;
                    }
                    break;

                case "4"://限價止損
                    if (m_side == 2)
                    {
                        textBox_stopPrice.Text = orderData.Bid;
                        textBox_limitPrice.Text = orderData.Bid;
                    }
                    else if (m_side == 1)
                    {
                        textBox_stopPrice.Text = orderData.Ask;
                        textBox_limitPrice.Text = orderData.Ask;
                    }
                    else
                    {
                        textBox_stopPrice.Text = orderData.TradingPrice;
                        textBox_limitPrice.Text = orderData.TradingPrice;
                    }
                    break;
            }
        }

        /// <summary>
        /// Same mapping as setOptionPrice, except that for type "2" the price box is overwritten
        /// only while price is 0, so a price already set is kept. Types "3" and "4" are always
        /// overwritten.
        /// </summary>
        private void setDefPrice()
        {
            switch (OrderType)
            {
                case "2"://限價
                    if (price == 0)
                    {
                        if (m_side == 2)
                        {
                            textBox_price.Text = orderData.Bid;
                        }
                        else if (m_side == 1)
                        {
                            textBox_price.Text = orderData.Ask;
                        }
                        else
                        {
                            textBox_price.Text = orderData.TradingPrice;
                        }
                    }
                    break;

                case "3"://停損
                    if (m_side == 2)
                    {
                        textBox_stopPrice.Text = orderData.Bid;
                    }
                    else if (m_side == 1)
                    {
                        textBox_stopPrice.Text = orderData.Ask;
                    }
                    else
                    {
                        textBox_stopPrice.Text = orderData.TradingPrice;
                    }
                    break;

                case "4"://限價止損
                    if (m_side == 2)
                    {
                        textBox_stopPrice.Text = orderData.Bid;
                        textBox_limitPrice.Text = orderData.Bid;
                    }
                    else if (m_side == 1)
                    {
                        textBox_stopPrice.Text = orderData.Ask;
                        textBox_limitPrice.Text = orderData.Ask;
                    }
                    else
                    {
                        textBox_stopPrice.Text = orderData.TradingPrice;
                        textBox_limitPrice.Text = orderData.TradingPrice;
                    }
                    break;
            }
        }
        #endregion

        #region 價差-到期日,剩餘天數,Max Delta //1.0.0.139

        /// <summary>
        /// Performs the same steps as set_colorRiskZone.
        /// </summary>
        private void y()
        {
            grid_msg.Visibility = Visibility.Visible;
            stackPanel_msg1.Visibility = Visibility.Visible;

            text_endDate.Text = m_end_date; //到期日
            text_leftday.Text = "(" + m_left_day + Func.GetResource("NewOrderBox.k40", "day to end").ToString() + ")"; //剩餘天數
        }



        #endregion

        #region 複-Kospi式

        /// <summary>
        /// Performs the same steps as set_colorNormalZone.
        /// </summary>
        private void z()
        {
            if (stackPanel_msg2.Visibility == Visibility.Collapsed) //1.0.0.139
            {
                grid_msg.Visibility = Visibility.Collapsed;
            }
            stackPanel_msg1.Visibility = Visibility.Collapsed;
        }



        #endregion

        #region 單-Kospi式

        /// <summary>
        /// Performs the same steps as set_colorNormalZone.
        /// </summary>
        private void aa()
        {

            if (stackPanel_msg2.Visibility == Visibility.Collapsed) //1.0.0.139
            {
                grid_msg.Visibility = Visibility.Collapsed;
            }
            stackPanel_msg1.Visibility = Visibility.Collapsed;
        }


        #endregion


        #region 複,單式相關

        /// <summary>
        /// Performs the same steps as setOptionPrice.
        /// </summary>
        private void ab()
        {
            switch (OrderType)
            {
                case "2"://限價
                    if (m_side == 2)
                    {
                        textBox_price.Text = orderData.Bid;
                    }
                    else if (m_side == 1)
                    {
                        textBox_price.Text = orderData.Ask;
                    }
                    else
                    {
                        textBox_price.Text = orderData.TradingPrice;
                    }
                    break;

                case "3"://停損
                    if (m_side == 2)
                    {
                        textBox_stopPrice.Text = orderData.Bid;
                    }
                    else if (m_side == 1)
                    {
                        textBox_stopPrice.Text = orderData.Ask;
                    }
                    else
                    {
                        textBox_stopPrice.Text = orderData.TradingPrice;
                    }
                    break;

                case "4"://限價止損
                    if (m_side == 2)
                    {
                        textBox_stopPrice.Text = orderData.Bid;
                        textBox_limitPrice.Text = orderData.Bid;
                    }
                    else if (m_side == 1)
                    {
                        textBox_stopPrice.Text = orderData.Ask;
                        textBox_limitPrice.Text = orderData.Ask;
                    }
                    else
                    {
                        textBox_stopPrice.Text = orderData.TradingPrice;
                        textBox_limitPrice.Text = orderData.TradingPrice;
                    }
                    break;
            }
        }


        #endregion


        /// <summary>
        /// Empties symbolList, the list that the Enter handler takes its first entry from; any
        /// exception is logged rather than thrown.
        /// </summary>
        private void ClearSymbolList()
        {
            try
            {
                symbolList.Clear();
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.Fatal, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }




        #endregion
    }
}
