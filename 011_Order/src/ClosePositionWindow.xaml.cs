/*
 * Lets the user close one held position from a small window, as a stock order or as a
 * futures/options order. The constructor binds the given PositionData and wires the controls. When
 * the quote connection reports status code 1, SetData runs Init and SetButton and reads the
 * broker's order-type matrix to decide which time-in-force choices appear. Every control change
 * goes back through SetButton to redraw the labels and the tick-price preview. The Bid, Ask and
 * Market buttons call ClosePosition, which picks a price type and quantity and hands off by symbol
 * prefix to CloseStockPosition or CloseFutureOptionPosition before closing the window.
 */
using I4Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using TradeAPI = TCTradeWrapperAPILib;
using QuoteAPI = TCQuoteWrapperAPILib;
using Xceed.Wpf.Toolkit;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TCoreAPI;

namespace Order
{
    /// <summary>
    /// ClosePositionWindow.xaml 的互動邏輯
    /// </summary>
    public partial class ClosePositionWindow : Window
    {
        /// <summary>
        /// Maps each order-type name (the text before ':' in a matrix segment) to its list of
        /// time-in-force names (the comma-separated text after it). Because it is static, every
        /// open instance of this window shares it. SetData clears and refills it, and the futures
        /// market path overwrites entries per key without clearing.
        /// </summary>
        static Dictionary<string, List<string>> dict_orderTypeMatrix = new Dictionary<string, List<string>>();
        /// <summary>
        /// Trade connection, set on a background thread by the constructor and null until that
        /// thread has run.
        /// </summary>
        TradeAPI.CTCTradeAPIEx TradeAPI = null;
        /// <summary>
        /// Quote connection, set on a background thread by the constructor. The Closed handler
        /// checks it for null before unhooking the status handler.
        /// </summary>
        QuoteAPI.TCQuoteAPIEx QuoteAPI = null;

        /// <summary>
        /// The position being closed. It is read for labels, prices, available quantities and order
        /// fields throughout, and is also the XAML DataContext.
        /// </summary>
        PositionData pdata = null;
        
        public ClosePositionWindow(PositionData data)
        {
            this.InitializeComponent();//初始化介面

            // The API handles are read from Prop on separate threads, so they can still be null
            // for a short time after the window opens. CloseStockPosition checks TradeAPI for null
            // for this reason. The quote connection's status message (connected) runs SetData,
            // which fills the window.
            if(QuoteAPI == null) { new Thread(delegate () { QuoteAPI = Prop.QuoteAPI; QuoteAPI.OnCommandMsg += QuoteAPI_OnCommandMsg; }).Start(); } 
            if (TradeAPI == null) { new Thread(delegate () { TradeAPI = Prop.TradeAPI; }).Start(); } 
            
            // Kept in a field as well as the DataContext because the order builders and SetButton
            // read its Bid, Ask, Side and available quantities directly.
            pdata = data;
            this.DataContext = pdata;

            // Closing the window must detach the handler from the shared quote connection,
            // otherwise that connection keeps calling into a closed window.
            this.Closed += ClosePositionWindow_Closed;

            // Each input that changes a label or the tick preview (quantities, long/short choice,
            // tick checkbox and tick value) is routed to SetButton.
            intUpDown_longQty.ValueChanged += new System.Windows.RoutedPropertyChangedEventHandler<object>(this.intUpDown_longQty_ValueChanged);
            intUpDown_shortQty.ValueChanged += new System.Windows.RoutedPropertyChangedEventHandler<object>(this.intUpDown_shortQty_ValueChanged);
            radioButton_long.Checked += radioButton_long_Checked;
            radioButton_short.Checked += radioButton_short_Checked;
            checkBox_tick.Click += checkBox_tick_Click;
            intUpDown_tick.ValueChanged += intUpDown_tick_ValueChanged;
            // The three order buttons map to ClosePosition codes 0 (bid), 1 (ask) and 2 (market).
            btn_bid.Click += new System.Windows.RoutedEventHandler(this.btn_bid_Click);
            btn_ask.Click += new System.Windows.RoutedEventHandler(this.btn_ask_Click);
            btn_market.Click += new System.Windows.RoutedEventHandler(this.btn_market_Click);

            //初始配色套用
            if (Common.AppExtendedResources == "Dark")
            {
                // Dark theme swaps in the dark window style, shows the divider line and restyles
                // the bid and ask buttons as square buttons.
                this.Style = Func.GetResource("BlackWindow", null) as Style;
                line.Visibility = System.Windows.Visibility.Visible;
                btn_bid.Style = Func.GetResource("ButtonSquare", null) as Style;
                btn_ask.Style = Func.GetResource("ButtonSquare", null) as Style;
            }
        }

        /// <summary>
        /// Handles quote-connection messages. Only MsgType 2 is looked at, and of its codes only 1
        /// does anything, by calling SetData; code 0 and any other code are ignored. Any exception
        /// is logged and swallowed so the quote connection's callback never sees it.
        /// </summary>
        private void QuoteAPI_OnCommandMsg(Int32 MsgType, Int32 MsgCode, string MsgString)
        {
            try
            {
                if (MsgType == 2)//行情系統訊息
                {
                    switch (MsgCode)
                    {
                        case 0:
                            {
                                break;
                            }
                        case 1:
                            {
                                SetData();
                                break;
                            }
                        default:
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Fills the window from pdata and runs on the UI thread, queued by SetData. A side's panel
        /// is enabled only when that side has an available quantity above zero, and its up-down
        /// then starts at the full available amount with a minimum of 1. Long wins when both sides
        /// are open: short is checked only if long is not. For example, LongAvailable 0 and
        /// ShortAvailable 3 enable only the short panel with 3 selected and the short radio
        /// checked.
        /// </summary>
        void Init()
        {
            try
            {
                // Runs before the radio buttons are set, so the labels may first show the default
                // side. Checking a radio button below raises its Checked event, which calls
                // SetButton again with the final side.
                SetButton();

                // Window title is the localized "Close Position" text, then " - ", then the
                // product.
                this.Title = Func.GetResource("ClosePositionWindow.k01", "Close Position").ToString() + " - " + pdata.Product;

                if (pdata.LongAvailable > 0)
                {
                    stackPanel_long.IsEnabled = true;
                    intUpDown_longQty.Minimum = 1;
                    intUpDown_longQty.Value = pdata.LongAvailable;
                    radioButton_long.IsChecked = true;
                }

                if (pdata.ShortAvailable > 0)
                {
                    stackPanel_short.IsEnabled = true;
                    intUpDown_shortQty.Minimum = 1;
                    intUpDown_shortQty.Value = pdata.ShortAvailable;
                    // Reading .Value is valid because the long radio starts unchecked (false)
                    // rather than null in this flow.
                    if(radioButton_long.IsChecked.Value == false)
                    {
                        radioButton_short.IsChecked = true;
                    }                    
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }


        /// <summary>
        /// Short quantity changes alter the "Buy n" / "Sell n" labels, so they are redrawn.
        /// </summary>
        void intUpDown_shortQty_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            SetButton();
        }

        /// <summary>
        /// Long quantity changes alter the quantity labels in the same way.
        /// </summary>
        void intUpDown_longQty_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            SetButton();
        }

        

        /// <summary>
        /// Turns a button press into an order. Code 0 is bid, 1 is ask, 2 is market. It reads the
        /// order-type matrix, checks market support, picks the quantity from whichever side is
        /// checked, and passes both to the stock or the futures/options builder by symbol prefix.
        /// The window closes only after a handoff is attempted. The early returns (declined
        /// confirmation, unsupported market type) and any exception leave it open.
        /// </summary>
        void ClosePosition(int type)//0:Bid 1:Ask 2: Market
        {
            try
            {
                Func.SystemLogger(Define.LogStatus.DEBUG, this, "[ClosePosition] brokerid=" + pdata.BrokerID + " account=" + pdata.Account + " symbol=" + pdata.Symbol + " GetOrderTypeMatrix start...");
                // Selector 0 returns the supported order types for this broker, account and
                // symbol. It is upper-cased so the Contains checks below match regardless of the
                // broker's letter case.
                string OrderTypeMatrix = TradeAPI.GetOrderTypeMatrix(pdata.BrokerID, pdata.Account, pdata.Symbol, 0).ToUpper();
                Func.SystemLogger(Define.LogStatus.DEBUG, this, "[ClosePosition] brokerid="+pdata.BrokerID + " account="+pdata.Account +" symbol="+pdata.Symbol + " GetOrderTypeMatrix="+OrderTypeMatrix);
                OrderTypeMatrix = OrderTypeMatrix.ToUpper();
                // Tick stays 0 unless the tick box is checked. Both builders read 0 as "no tick
                // offset" and use a plain limit type instead of the chase form.
                int tick = 0;
                if (checkBox_tick.IsChecked.Value)
                {
                    tick = intUpDown_tick.Value.Value;
                }

                // Only market closes are checked: the matrix is queried again with selector 6, and
                // an answer of "FALSE" asks the user to confirm with a dialog naming the symbol.
                // The method stops only when that dialog's DialogResult is explicitly false; a
                // null result lets the order go ahead.
                if (type == 2)
                {
                    string IsFutoptClose = TradeAPI.GetOrderTypeMatrix(pdata.BrokerID, pdata.Account, pdata.Symbol, 6).ToUpper();
                    if (IsFutoptClose.ToUpper() == "FALSE")
                    {
                        string msg = Util.GetSymbolName(pdata.Symbol);
                        Window window = Util.ShowDialogMessage(1, msg, Window.GetWindow(this));
                        if (window.DialogResult != null && window.DialogResult == false)
                        {
                            return;
                        }
                    }
                }

                // Price type codes used by both builders: 0 market, 1 bid, 2 ask, 3 five-level, 4
                // BST. The button codes are remapped here, for example button 0 (bid) becomes
                // price_type 1.
                int price_type = 0;

                if (type == 0) //bid
                {
                    price_type = 1;
                }
                else if (type == 1) //ask
                {
                    price_type = 2;
                }
                else if (type == 2) //market
                {
                    price_type = 0;
                }
                
                // A market request falls back through the types the matrix lists: "MARKET" keeps
                // 0, else "5LVLMKT" gives 3, else "BST" gives 4. If none is present, an "Order
                // type not support" dialog appears and the method returns before any order is sent
                // or the window closes. Matching is by substring on the upper-cased matrix text.
                if (price_type == 0)
                {
                    if (OrderTypeMatrix.Contains("MARKET"))
                    {
                        price_type = 0;
                    }
                    else if (OrderTypeMatrix.Contains("5LVLMKT"))
                    {
                        price_type = 3;
                    }
                    else if (OrderTypeMatrix.Contains("BST"))
                    {
                        price_type = 4;
                    }
                    else                    
                    {
                        Func.SystemLogger(Define.LogStatus.DEBUG, this, pdata.Symbol + " 平倉支援單別找不到 OrderTypeMatrix=" + OrderTypeMatrix);
                        new DialogWindow((int)DialogStatus.OK, true)
                        {
                            Owner = Prop.MainWindow,
                            text1 = { Text = Func.GetResource("CloseAllPosition.k11", "Order type not support").ToString() + Environment.NewLine + "(" + pdata.ProductName + ")" }
                        }.ShowDialog();
                        return;
                    }
                }

                // Quantity comes from the up-down of the checked side. With neither side
                // available, the short up-down is read.
                int qty = 0;
                if (radioButton_long.IsChecked.Value)
                {
                    qty = intUpDown_longQty.Value.Value;
                }
                else
                {
                    qty = intUpDown_shortQty.Value.Value;
                }
                
                // Stocks use pdata.Side, not the radio button, and are sent only when the position
                // has Qty and LongAvailable above zero. Otherwise the refusal is only logged, and
                // the window still closes.
                if (pdata.Symbol.StartsWith("TC.S."))
                {
                    if (pdata.Qty > 0 && pdata.LongAvailable > 0)
                    {
                        int side = pdata.Side; //目前的方向
                        CloseStockPosition(pdata, qty, side, price_type, tick);
                    }
                    else
                    {
                        Func.SystemLogger(Define.LogStatus.DEBUG, this, pdata.Symbol + " 不可平倉 Qty=" + pdata.Qty + " LongAvailable=" + pdata.LongAvailable);
                    }
                }
                else if (pdata.Symbol.StartsWith("TC.F.") || pdata.Symbol.StartsWith("TC.O."))
                {
                    int side = 0;
                    if (radioButton_long.IsChecked.Value)
                    {
                        side = 1;
                        CloseFutureOptionPosition(pdata, qty, side, price_type, tick);
                    }
                    else
                    {
                        side = 2;
                        CloseFutureOptionPosition(pdata, qty, side, price_type, tick);
                    }                    
                }                
                // Reached after the builder returns, whether or not an order was accepted, because
                // the builders report their own errors in dialogs.
                this.Close();
            }
            catch (Exception ex)
            {
                // Any exception, for example a null Value on an up-down, is logged and the window
                // stays open.
                Func.SystemLogger(Define.LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        //用下單按鈕平倉
        void CloseStockPosition(PositionData pdata, int qty, int side, int price_type, int tick)
        {
            // Builds one stock order from the position and either sends it with NewOrder2 or, when
            // the trade connection is not yet set, posts it as a TRADE_REQUEST message. side is
            // the position's side: 1 closes a long and sells, 2 closes a short and buys.
            // price_type and tick come from ClosePosition.
            try
            {
                string account = pdata.Account;
                string product = pdata.Product;
                string broker_id = pdata.BrokerID;

                TradeAPI.NOPStock np = new TradeAPI.NOPStock();
                np.Symbol = pdata.Symbol;
                np.BrokerID = broker_id;
                np.Account = account;
                np.OrderQty = Convert.ToInt32(qty);
                // Every close order carries the localized "Close Position" strategy text, the
                // member id in UserKey1 and "OrderTicket" in UserKey3.
                np.Strategy = Func.GetResource("CancelPositionStrategy", "Close Position").ToString();
                np.UserKey1 = Member.MemberID;
                np.UserKey3 = "OrderTicket";

                switch (price_type)
                {
                    // Market: OrderType 1 with IOC and price "0". Selectors 3 and 4 below use the
                    // same IOC and "0" pattern.
                    case 0://市價
                        {
                            np.OrderType = 1;
                            np.TimeInForce = 2;//IOC
                            np.Price = "0";
                            break;
                        }
                    case 1://BID
                        {
                            // Index 0 leaves TimeInForce at the order object's default. Indexes 1
                            // to 3 are used directly as codes, matching SetData's ROD, IOC and FOK
                            // items and the codes 1 to 3 used for market futures orders.
                            if (combobox_tif.SelectedIndex > 0)
                            {
                                np.TimeInForce = combobox_tif.SelectedIndex;
                            }
                            
                            // Limit price is the displayed bid converted to the trade format for
                            // this symbol by Util.ConvertToTrade.
                            np.Price = Util.ConvertToTrade(pdata.Symbol, pdata.Bid).ToString();

                            // With a tick offset, closing a long at the bid becomes OrderType 2
                            // with a chase string, while closing a short becomes an ask-side
                            // order. Without an offset, a long rests on the bid (10) and anything
                            // else on the ask (11).
                            if (tick != 0)
                            {
                                if (side == 1)
                                {
                                    np.OrderType = 2;
                                    Util.InstrumentInfo info = Util.GetInstrumentInfo(pdata.Symbol);
                                    decimal tick_size = new decimal(0);
                                    decimal.TryParse(info.TickSize, out tick_size);
                                    // The tick size is scaled by 10^10 into an integer. For
                                    // example TickSize "0.01" gives 100000000, so tick 3 yields
                                    // ChasePrice "100000000|3|1|M". If TickSize fails to parse,
                                    // tick_size stays 0 and the string starts with "0|".
                                    long tick_value = (long)(tick_size * 10000000000);

                                    string offset = tick_value.ToString() + "|" + tick.ToString() + "|1|M";
                                    np.ChasePrice = offset;
                                }
                                else if (side == 2)
                                {
                                    np.OrderType = 11;//掛ASK
                                }
                            }
                            else
                            {                                
                                if (side == 1)//sell long
                                {
                                    np.OrderType = 10;//掛BID
                                }
                                else
                                {
                                    np.OrderType = 11;//掛ASK
                                }
                            }                            
                            break;
                        }
                    case 2://ASK
                        {
                            if (combobox_tif.SelectedIndex > 0)
                            {
                                np.TimeInForce = combobox_tif.SelectedIndex;
                            }
                            // Ask mirrors the bid case: a long close with a tick goes to the ask
                            // side as a synthetic order, a short close with a tick chases from the
                            // ask price, and with no tick a long rests on the ask and a short on
                            // the bid. All of these are synthetic except the chase.
                            np.Price = Util.ConvertToTrade(pdata.Symbol, pdata.Ask).ToString();

                            if (tick != 0)
                            {
                                if (side == 1)
                                {
                                    np.OrderType = 11;//掛ASK
                                    np.Synthetic = 1;
                                }
                                else if (side == 2)
                                {
                                    np.OrderType = 2;
                                    Util.InstrumentInfo info = Util.GetInstrumentInfo(pdata.Symbol);
                                    decimal tick_size = new decimal(0);
                                    decimal.TryParse(info.TickSize, out tick_size);
                                    long tick_value = (long)(tick_size * 10000000000);

                                    string offset = tick_value.ToString() + "|" + tick.ToString() + "|1|M";
                                    np.ChasePrice = offset;
                                }
                            }
                            else
                            {
                                if (side == 1)//sell long
                                {
                                    np.OrderType = 11;//掛ASK
                                    np.Synthetic = 1;
                                }
                                else
                                {
                                    np.OrderType = 10;//掛BID
                                    np.Synthetic = 1;
                                }
                            }                            
                            break;
                        }
                    case 3://5levels
                        {
                            np.OrderType = 22;
                            np.TimeInForce = 2;//IOC
                            np.Price = "0";
                            break;
                        }
                    case 4://BST
                        {
                            np.OrderType = 20;
                            np.TimeInForce = 2;//IOC
                            np.Price = "0";
                            break;
                        }
                }

                string Msg = "";
                // The order side is the opposite of the position side. Long (1) becomes order side
                // 2, shown as "Sell"; short (2) becomes 1, shown as "Buy". Any other side leaves
                // np.Side at its default and Msg holds only the quantity part.
                if (side == 1)//sell
                {
                    np.Side = 2;
                    Msg = "Sell";
                } 
                else if (side == 2)//buy
                {
                    np.Side = 1;
                    Msg = "Buy";
                }

                Msg += " Qty=" + qty;

                // UserKey2 is one-line JSON. For example, selling 5 gives {"MSG":"Sell Qty=5"}.
                JObject msg_jo = new JObject();
                msg_jo["MSG"] = Msg;
                np.UserKey2 = msg_jo.ToString(Newtonsoft.Json.Formatting.None); ;

                if (TradeAPI != null)
                {
                    // A zero or negative quantity sends nothing and shows no message.
                    if (np.OrderQty <= 0)
                    {
                        return;
                    }

                    // Stock orders use NewOrder2 with 8; the futures builder uses 9 for its
                    // NOPFutOpt orders. Every field of the order is then logged at debug level,
                    // whatever the result.
                    int ret = TradeAPI.NewOrder2(8, np);
                    Func.SystemLogger(Define.LogStatus.DEBUG, this, "[New Order] " +
                                    "●[Exchange]" + np.Exchange.ToString() +
                                    " ●[Security]" + np.Security.ToString() +
                                    " ●[Symbol]" + np.Symbol.ToString() +
                                    " ●[BrokerID]" + np.BrokerID.ToString() +
                                    " ●[Account]" + np.Account.ToString() +
                                    " ●[OrderQty]" + np.OrderQty.ToString() +
                                    " ●[UserKey1]" + np.UserKey1.ToString() +
                                    " ●[UserKey2]" + np.UserKey2.ToString() +
                                    " ●[UserKey3]" + np.UserKey3.ToString() +
                                    " ●[Side]" + np.Side.ToString() +
                                    " ●[OrderType]" + np.OrderType.ToString() +
                                    " ●[Price]" + np.Price.ToString() +
                                    " ●[ChasePrice]" + np.ChasePrice.ToString() +
                                    " ●[StopPrice]" + np.StopPrice.ToString() +
                                    " ●[TimeInForce]" + np.TimeInForce.ToString() +
                                    " ●[ExtCommands]" + np.ExtCommands.ToString() +
                                    " ●[Synthetic]" + np.Synthetic.ToString());

                    // A negative return is an error code. Util turns it into text, which is logged
                    // and shown in a modal dialog owned by the main window, with the product name
                    // on a second line.
                    if (ret < 0)
                    {
                        string post_msg = Util.GetNewOrderErrorMsg(ret);
                        Func.SystemLogger(Define.LogStatus.DEBUG, this, "[New Order] error message = " + post_msg + " symbol = " + np.Symbol);
                        new DialogWindow((int)DialogStatus.OK, true)
                        {
                            Owner = Prop.MainWindow,
                            text1 = { Text = post_msg + Environment.NewLine + "(" + pdata.ProductName + ")" }
                        }.ShowDialog();
                    }
                }
                else
                {
                    // Without a trade connection the order object is passed on as a TRADE_REQUEST
                    // message instead of being dropped.
                    Func.SystemLogger(Define.LogStatus.DEBUG, this, "[CloseStockPosition] TradeAPI is null");
                    Func.SendMessage(this, Define.MessageType.TRADE_REQUEST, np, "Order.UserControl4.ClosePosition");
                }

            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Builds and sends futures/options close orders. When the requested quantity is more than
        /// can be closed, it sends two orders. First comes PositionEffect 4 for the closable
        /// amount, then PositionEffect 11 for the rest, both from the same np object, so price,
        /// side and time-in-force carry over. Nothing is sent when TradeAPI is null. Errors are
        /// shown in dialogs as in the stock path.
        /// </summary>
        void CloseFutureOptionPosition(PositionData pdata, int qty, int side, int price_type, int tick)
        {
            try
            {
                string account = pdata.Account;
                string product = pdata.Product;
                string broker_id = pdata.BrokerID;

                TradeAPI.NOPFutOpt np = new TradeAPI.NOPFutOpt();
                np.Symbol = pdata.Symbol;
                np.BrokerID = broker_id;
                np.Account = account;
                np.Strategy = Func.GetResource("CancelPositionStrategy", "Close Position").ToString();
                np.UserKey1 = Member.MemberID;
                np.UserKey3 = "OrderTicket";
                switch (price_type)
                {
                    // Market orders choose their time-in-force from the broker's matrix instead of
                    // the combobox. The matrix text is split on ';' into "NAME:TIF,TIF" segments.
                    // For example "LIMIT:ROD,IOC;MARKET:IOC,FOK;" gives MARKET -> [IOC, FOK], so
                    // IOC (2) is picked, since ROD is preferred first, then IOC, then FOK.
                    case 0://市價
                        {
                            np.OrderType = 1;

                            Func.SystemLogger(Define.LogStatus.DEBUG, this, "[CloseFutureOptionPosition] brokerid=" + broker_id + " account=" + account + " symbol=" + np.Symbol + " GetOrderTypeMatrix start...");
                            string ret = TradeAPI.GetOrderTypeMatrix(broker_id, account, np.Symbol, 0);
                            Func.SystemLogger(Define.LogStatus.DEBUG, this, "[CloseFutureOptionPosition] brokerid=" + broker_id + " account=" + account + " symbol=" + np.Symbol + " GetOrderTypeMatrix=" + ret);

                            string[] arr1 = ret.Split(';');

                            foreach (string str in arr1)
                            {
                                // Empty segments, such as after a trailing ';', are skipped. A
                                // segment without ':' makes arr2[1] throw; the catch logs it and
                                // no order is sent.
                                if (str != "")
                                {
                                    string[] arr2 = str.Split(':');
                                    List<string> list = arr2[1].Split(',').ToList();
                                    dict_orderTypeMatrix[arr2[0]] = list;
                                }
                            }

                            // If MARKET is not in the matrix, or lists none of ROD, IOC or FOK,
                            // TimeInForce keeps its default.
                            if (dict_orderTypeMatrix.ContainsKey("MARKET"))
                            {
                                List<string> timeinforce_list = dict_orderTypeMatrix["MARKET"];

                                if (timeinforce_list.Contains("ROD"))
                                {
                                    np.TimeInForce = 1;//ROD
                                }
                                else if (timeinforce_list.Contains("IOC"))
                                {
                                    np.TimeInForce = 2;//IOC
                                }
                                else if (timeinforce_list.Contains("FOK"))
                                {
                                    np.TimeInForce = 3;//FOK
                                }
                            }

                            np.Price = "0";
                            break;
                        }
                    case 1://BID
                        {
                            // Same combobox rule as the stock path: index 0 keeps the default, and
                            // 1 to 3 become ROD, IOC or FOK codes.
                            if (combobox_tif.SelectedIndex > 0)
                            {
                                np.TimeInForce = combobox_tif.SelectedIndex;
                            }
                            np.Price = Util.ConvertToTrade(pdata.Symbol, pdata.Bid).ToString();

                            // Unlike the stock path, every non-chase bid branch here sets
                            // Synthetic to 1, including the short close with a tick.
                            if (tick != 0)
                            {
                                if (side == 1)
                                {
                                    np.OrderType = 2;
                                    Util.InstrumentInfo info = Util.GetInstrumentInfo(pdata.Symbol);
                                    decimal tick_size = new decimal(0);
                                    decimal.TryParse(info.TickSize, out tick_size);
                                    long tick_value = (long)(tick_size * 10000000000);

                                    string offset = tick_value.ToString() + "|" + tick.ToString() + "|1|M";
                                    np.ChasePrice = offset;
                                }
                                else if (side == 2)
                                {
                                    np.OrderType = 11;//掛ASK
                                    np.Synthetic = 1;
                                }
                            }
                            else
                            {
                                if (side == 1)//sell long
                                {
                                    np.OrderType = 10;//掛BID
                                    np.Synthetic = 1;
                                }
                                else //buy short
                                {
                                    np.OrderType = 11;//掛ASK
                                    np.Synthetic = 1;
                                }
                            }
                            break;
                        }
                    case 2://ASK
                        {
                            if (combobox_tif.SelectedIndex > 0)
                            {
                                np.TimeInForce = combobox_tif.SelectedIndex;
                            }
                            // Ask branch mirrors bid. With a tick, a long close is a synthetic
                            // ask-side order and a short close chases from the ask using the same
                            // scaled tick-size string.
                            np.Price = Util.ConvertToTrade(pdata.Symbol, pdata.Ask).ToString();

                            if (tick != 0)
                            {
                                if (side == 1)
                                {
                                    np.OrderType = 11;//掛ASK
                                    np.Synthetic = 1;
                                }
                                else if (side == 2)
                                {
                                    np.OrderType = 2;
                                    Util.InstrumentInfo info = Util.GetInstrumentInfo(pdata.Symbol);
                                    decimal tick_size = new decimal(0);
                                    decimal.TryParse(info.TickSize, out tick_size);
                                    long tick_value = (long)(tick_size * 10000000000);

                                    string offset = tick_value.ToString() + "|" + tick.ToString() + "|1|M";
                                    np.ChasePrice = offset;
                                }
                            }
                            else
                            {
                                if (side == 1)//sell long
                                {
                                    np.OrderType = 11;//掛ASK
                                    np.Synthetic = 1;
                                }
                                else //buy short
                                {
                                    np.OrderType = 10;//掛BID
                                    np.Synthetic = 1;
                                }
                            }
                           break;
                        }
                    case 3://5levels
                        {
                            np.OrderType = 22;
                            np.TimeInForce = 2;//IOC
                            np.Price = "0";
                            break;
                        }
                    case 4://BST
                        {
                            np.OrderType = 20;
                            np.TimeInForce = 2;//IOC
                            np.Price = "0";
                            break;
                        }
                }
                               
                string Msg = "";
                // Position side 1 sells (order side 2) and side 2 buys (order side 1), with the
                // same JSON message format as the stock path.
                if (side == 1)
                {
                    np.Side = 2;
                    Msg = "Sell";
                }
                else if (side == 2)
                {
                    np.Side = 1;
                    Msg = "Buy";
                }
                Msg += " Qty=" + qty;

                JObject msg_jo = new JObject();
                msg_jo["MSG"] = Msg;

                np.UserKey2 = msg_jo.ToString(Newtonsoft.Json.Formatting.None); ;


                // The amount that counts as closable. A long uses LongAvailable. A short uses
                // ShortAvailable minus Covered, for example 10 - 4 = 6.
                int LongAvailable = 0;
                if(side == 1)
                {
                    LongAvailable = pdata.LongAvailable;
                }
                else
                {
                    LongAvailable = pdata.ShortAvailable-pdata.Covered;
                }

                // Oversized requests are split. For example, qty 8 with 5 closable sends 5 with
                // PositionEffect 4 and then 3 with PositionEffect 11. With 0 closable, the first
                // order is skipped by the OrderQty > 0 check and only the second is sent.
                if (qty > LongAvailable)
                {
                    np.PositionEffect = 4;
                    np.OrderQty = LongAvailable;

                    //SlicedType,DiscloseQty
                    np.SlicedType = 0;
                    np.DiscloseQty = 0;
                    // For symbols starting "TC.O.SSE", bid and ask orders above 10 are sliced with
                    // a disclosed size of 10. Market, five-level and BST orders above 5 are sliced
                    // with 5. For example, 12 at the bid is sliced at 10 and 4 at market is not
                    // sliced.
                    if (np.Symbol.StartsWith("TC.O.SSE"))
                    {
                        if (price_type == 1 || price_type == 2)
                        {
                            if (np.OrderQty > 10)
                            {
                                np.SlicedType = 1;
                                np.DiscloseQty = 10;
                            }
                        }
                        else
                        {
                            if (np.OrderQty > 5)
                            {
                                np.SlicedType = 1;
                                np.DiscloseQty = 5;
                            }
                        }
                    }

                    // Sent only when a trade connection exists and the first part has a positive
                    // quantity. When either check fails, this part is skipped without a message
                    // and the second part still runs.
                    if (TradeAPI != null && np.OrderQty > 0)
                    {
                        int ret = TradeAPI.NewOrder2(9, np);
                        Func.SystemLogger(Define.LogStatus.DEBUG, this, "[New Order] " +
                                    "●[Symbol]" + np.Symbol.ToString() +
                                    " ●[BrokerID]" + np.BrokerID.ToString() +
                                    " ●[Account]" + np.Account.ToString() +
                                    " ●[OrderQty]" + np.OrderQty.ToString() +
                                    " ●[UserKey1]" + np.UserKey1.ToString() +
                                    " ●[UserKey2]" + np.UserKey2.ToString() +
                                    " ●[UserKey3]" + np.UserKey3.ToString() +
                                    " ●[Side]" + np.Side.ToString() +
                                    " ●[OrderType]" + np.OrderType.ToString() +
                                    " ●[PositionEffect]" + np.PositionEffect.ToString() +
                                    " ●[TimeInForce]" + np.TimeInForce.ToString() +
                                    " ●[Price]" + np.Price.ToString() +
                                    " ●[ChasePrice]" + np.ChasePrice.ToString() +
                                    " ●[StopPrice]" + np.StopPrice.ToString() +
                                    " ●[TouchPrice]" + np.TouchPrice.ToString() +
                                    " ●[TouchField]" + np.TouchField.ToString() +
                                    " ●[TouchCondition]" + np.TouchCondition.ToString() +
                                    " ●[GroupType]" + np.GroupType.ToString() +
                                    " ●[GroupID]" + np.GroupID.ToString() +
                                    " ●[ExtCommands]" + np.ExtCommands.ToString() +
                                    " ●[Synthetic]" + np.Synthetic.ToString());

                        if (ret < 0)
                        {
                            string post_msg = Util.GetNewOrderErrorMsg(ret);
                            Func.SystemLogger(Define.LogStatus.DEBUG, this, "[New Order] error message = " + post_msg + " symbol = " + np.Symbol);
                            new DialogWindow((int)DialogStatus.OK, true)
                            {
                                Owner = Prop.MainWindow,
                                text1 = { Text = post_msg + Environment.NewLine + "(" + pdata.ProductName + ")" }
                            }.ShowDialog();
                        }
                    }

                    // Second part of the split: the remainder above the closable amount, with a
                    // different PositionEffect and with slicing worked out again for its own size.
                    np.PositionEffect = 11;
                    np.OrderQty = qty - LongAvailable;

                    //SlicedType,DiscloseQty
                    np.SlicedType = 0;
                    np.DiscloseQty = 0;
                    if (np.Symbol.StartsWith("TC.O.SSE"))
                    {
                        if (price_type == 1 || price_type == 2)
                        {
                            if (np.OrderQty > 10)
                            {
                                np.SlicedType = 1;
                                np.DiscloseQty = 10;
                            }
                        }
                        else
                        {
                            if (np.OrderQty > 5)
                            {
                                np.SlicedType = 1;
                                np.DiscloseQty = 5;
                            }
                        }
                    }

                    if (TradeAPI != null && np.OrderQty > 0)
                    {
                        int ret_ = TradeAPI.NewOrder2(9, np);
                        Func.SystemLogger(Define.LogStatus.DEBUG, this, "[New Order] " +
                                    "●[Symbol]" + np.Symbol.ToString() +
                                    " ●[BrokerID]" + np.BrokerID.ToString() +
                                    " ●[Account]" + np.Account.ToString() +
                                    " ●[OrderQty]" + np.OrderQty.ToString() +
                                    " ●[UserKey1]" + np.UserKey1.ToString() +
                                    " ●[UserKey2]" + np.UserKey2.ToString() +
                                    " ●[UserKey3]" + np.UserKey3.ToString() +
                                    " ●[Side]" + np.Side.ToString() +
                                    " ●[OrderType]" + np.OrderType.ToString() +
                                    " ●[PositionEffect]" + np.PositionEffect.ToString() +
                                    " ●[TimeInForce]" + np.TimeInForce.ToString() +
                                    " ●[Price]" + np.Price.ToString() +
                                    " ●[ChasePrice]" + np.ChasePrice.ToString() +
                                    " ●[StopPrice]" + np.StopPrice.ToString() +
                                    " ●[TouchPrice]" + np.TouchPrice.ToString() +
                                    " ●[TouchField]" + np.TouchField.ToString() +
                                    " ●[TouchCondition]" + np.TouchCondition.ToString() +
                                    " ●[GroupType]" + np.GroupType.ToString() +
                                    " ●[GroupID]" + np.GroupID.ToString() +
                                    " ●[ExtCommands]" + np.ExtCommands.ToString() +
                                    " ●[Synthetic]" + np.Synthetic.ToString());

                        if (ret_ < 0)
                        {
                            string post_msg = Util.GetNewOrderErrorMsg(ret_);
                            Func.SystemLogger(Define.LogStatus.DEBUG, this, "[New Order] error message = " + post_msg + " symbol = " + np.Symbol);
                            new DialogWindow((int)DialogStatus.OK, true)
                            {
                                Owner = Prop.MainWindow,
                                text1 = { Text = post_msg + Environment.NewLine + "(" + pdata.ProductName + ")" }
                            }.ShowDialog();
                        }
                    }
                }
                else
                {
                    // When the request fits within the closable amount, a single PositionEffect 4
                    // order carries the whole quantity.
                    np.PositionEffect = 4;
                    np.OrderQty = qty;

                    //SlicedType,DiscloseQty
                    np.SlicedType = 0;
                    np.DiscloseQty = 0;
                    // Same SSE slicing rule as in the split branch, applied to the full quantity.
                    if (np.Symbol.StartsWith("TC.O.SSE"))
                    {
                        if (price_type == 1 || price_type == 2)
                        {
                            if (np.OrderQty > 10)
                            {
                                np.SlicedType = 1;
                                np.DiscloseQty = 10;
                            }
                        }
                        else
                        {
                            if (np.OrderQty > 5)
                            {
                                np.SlicedType = 1;
                                np.DiscloseQty = 5;
                            }
                        }
                    }

                    if (TradeAPI != null && np.OrderQty > 0)
                    {
                        int ret_ = TradeAPI.NewOrder2(9, np);
                        Func.SystemLogger(Define.LogStatus.DEBUG, this, "[New Order] " +
                                    "●[Symbol]" + np.Symbol.ToString() +
                                    " ●[BrokerID]" + np.BrokerID.ToString() +
                                    " ●[Account]" + np.Account.ToString() +
                                    " ●[OrderQty]" + np.OrderQty.ToString() +
                                    " ●[UserKey1]" + np.UserKey1.ToString() +
                                    " ●[UserKey2]" + np.UserKey2.ToString() +
                                    " ●[UserKey3]" + np.UserKey3.ToString() +
                                    " ●[Side]" + np.Side.ToString() +
                                    " ●[OrderType]" + np.OrderType.ToString() +
                                    " ●[PositionEffect]" + np.PositionEffect.ToString() +
                                    " ●[TimeInForce]" + np.TimeInForce.ToString() +
                                    " ●[Price]" + np.Price.ToString() +
                                    " ●[ChasePrice]" + np.ChasePrice.ToString() +
                                    " ●[StopPrice]" + np.StopPrice.ToString() +
                                    " ●[TouchPrice]" + np.TouchPrice.ToString() +
                                    " ●[TouchField]" + np.TouchField.ToString() +
                                    " ●[TouchCondition]" + np.TouchCondition.ToString() +
                                    " ●[GroupType]" + np.GroupType.ToString() +
                                    " ●[GroupID]" + np.GroupID.ToString() +
                                    " ●[ExtCommands]" + np.ExtCommands.ToString() +
                                    " ●[Synthetic]" + np.Synthetic.ToString());

                        if (ret_ < 0)
                        {
                            string post_msg = Util.GetNewOrderErrorMsg(ret_);
                            Func.SystemLogger(Define.LogStatus.DEBUG, this, "[New Order] error message = " + post_msg + " symbol = " + np.Symbol);
                            new DialogWindow((int)DialogStatus.OK, true)
                            {
                                Owner = Prop.MainWindow,
                                text1 = { Text = post_msg + Environment.NewLine + "(" + pdata.ProductName + ")" }
                            }.ShowDialog();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Market close; ClosePosition turns this into price type 0, 3 or 4 depending on the
        /// matrix.
        /// </summary>
        private void btn_market_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            ClosePosition(2);//Market
        }

        /// <summary>
        /// Ask close; ClosePosition maps it to price type 2.
        /// </summary>
        private void btn_ask_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            ClosePosition(1);//ASK            
        }

        /// <summary>
        /// Bid close; ClosePosition maps it to price type 1.
        /// </summary>
        private void btn_bid_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            ClosePosition(0);//BID            
        }

        /// <summary>
        /// A new tick value changes the preview price, so the labels are redrawn.
        /// </summary>
        void intUpDown_tick_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            SetButton();
        }

        /// <summary>
        /// Toggling the tick box enables or disables the tick and time-in-force controls and shows
        /// or hides the preview.
        /// </summary>
        void checkBox_tick_Click(object sender, RoutedEventArgs e)
        {
            SetButton();
        }

        /// <summary>
        /// Switching to short changes the labels from "Sell" to "Buy".
        /// </summary>
        void radioButton_short_Checked(object sender, RoutedEventArgs e)
        {
            SetButton();
        }

        /// <summary>
        /// Switching to long changes the labels to "Sell".
        /// </summary>
        void radioButton_long_Checked(object sender, RoutedEventArgs e)
        {
            SetButton();
        }

        /// <summary>
        /// Redraws every derived label from the current controls and pdata. The labels say "Sell n"
        /// for a long close and "Buy n" for a short close, and the bid and ask prices are shown as
        /// text. The market button's caption follows the chosen side. When the tick box is checked,
        /// it also shows the price reached by moving the tick count from the bid or ask. Any
        /// exception, such as a null up-down value, is logged and the labels stay as they were.
        /// </summary>
        void SetButton()
        {
            try
            {
                int qty = 0;
                if (radioButton_long.IsChecked.Value)
                {
                    qty = intUpDown_longQty.Value.Value;
                }
                else
                {
                    qty = intUpDown_shortQty.Value.Value;
                }

                if (radioButton_long.IsChecked.Value)
                {
                    text_bidQty.Text = Func.GetResource("ClosePositionWindow.k18", "Sell").ToString() + " " + qty;
                    text_bid.Text = "@" + Func.GetResource("ClosePositionWindow.k15", "Bid ").ToString() + " " + pdata.Bid;
                    text_askQty.Text = Func.GetResource("ClosePositionWindow.k18", "Sell").ToString() + " " + qty;
                    text_ask.Text = "@" + Func.GetResource("ClosePositionWindow.k16", "Ask ").ToString() + " " + pdata.Ask;
                    btn_market.Content = Func.GetResource("ClosePositionWindow.k14", "Sell").ToString();
                }
                else
                {
                    text_bidQty.Text = Func.GetResource("ClosePositionWindow.k17", "Buy").ToString() + " " + qty;
                    text_bid.Text = "@" + Func.GetResource("ClosePositionWindow.k15", "Bid ").ToString() + " " + pdata.Bid;
                    text_askQty.Text = Func.GetResource("ClosePositionWindow.k17", "Buy").ToString() + " " + qty;
                    text_ask.Text = "@" + Func.GetResource("ClosePositionWindow.k16", "Ask ").ToString() + " " + pdata.Ask;
                    btn_market.Content = Func.GetResource("ClosePositionWindow.k13", "Buy").ToString();
                }
                
                // Tick mode enables both the tick up-down and the time-in-force combobox.
                // Otherwise both are disabled and both previews hidden.
                if (checkBox_tick.IsChecked.Value)
                {
                    intUpDown_tick.IsEnabled = true;
                    combobox_tif.IsEnabled = true;


                    // The preview follows pdata.Side, not the radio button. For a long, a positive
                    // tick entry moves the price down from the bid: 2 becomes "-2" and -3 becomes
                    // "+3". For a short, the sign is kept and applied to the ask. int.Parse
                    // accepts the leading sign.
                    string tick_str = Math.Abs(intUpDown_tick.Value.Value).ToString();
                    if (pdata.Side == 1)
                    {
                        if (intUpDown_tick.Value.Value >= 0)
                        {
                            tick_str = "-" + tick_str;
                        }
                        else
                        {
                            tick_str = "+" + tick_str;
                        }
                        
                        decimal bid = new decimal(0);
                        // If Bid does not parse, bid stays 0 and the preview is computed from
                        // zero.
                        decimal.TryParse(pdata.Bid, out bid);
                        // Util.GetPriceByTick steps the price by the signed tick count for this
                        // symbol. Only the bid preview is shown for a long, and only the ask
                        // preview for a short.
                        var price_by_tick = Util.GetPriceByTick(pdata.Symbol, bid, int.Parse(tick_str));
                        text_bidTick.Text = Func.GetResource("ClosePositionWindow.k12", "=").ToString() + " " + price_by_tick;
                        text_bidTick.Visibility = Visibility.Visible;
                        text_askTick.Visibility = Visibility.Hidden;
                    }
                    else if (pdata.Side == 2)
                    {
                        // Short side: a positive entry adds ticks to the ask and a negative one
                        // subtracts. A Side other than 1 or 2 leaves both previews unchanged.
                        if (intUpDown_tick.Value.Value >= 0)
                        {
                            tick_str = "+" + tick_str;
                        }
                        else
                        {
                            tick_str = "-" + tick_str;
                        }
                        decimal ask = new decimal(0);
                        decimal.TryParse(pdata.Ask, out ask);
                        var price_by_tick = Util.GetPriceByTick(pdata.Symbol, ask, int.Parse(tick_str));
                        text_askTick.Text = Func.GetResource("ClosePositionWindow.k12", "=").ToString() + " " + price_by_tick;
                        text_askTick.Visibility = Visibility.Visible;
                        text_bidTick.Visibility = Visibility.Hidden;
                    }
                }
                else
                {
                    intUpDown_tick.IsEnabled = false;
                    combobox_tif.IsEnabled = false;
                    text_bidTick.Visibility = Visibility.Hidden;
                    text_askTick.Visibility = Visibility.Hidden;
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }


        /// <summary>
        /// Fills the window once the quote connection reports in. It returns at once if there is no
        /// position. It queues Init on the UI thread, then rebuilds the shared order-type matrix
        /// and shows only the time-in-force items the broker allows for LIMIT orders.
        /// </summary>
        private void SetData()
        {
            try
            {
                if (pdata == null) { return; }

                new Thread(delegate ()
                {
                    SetButton();
                }).Start();
                // BeginInvoke only queues Init, so it runs after this method has moved on, on the
                // UI thread.
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (ThreadStart)delegate ()
                {
                    Init();
                });

                string account = pdata.Account;
                string product = pdata.Product;
                string broker_id = pdata.BrokerID;

                // Clearing first means keys from another symbol or an earlier call do not carry
                // over. Because the dictionary is static, this also clears it for any other open
                // window of this class.
                dict_orderTypeMatrix.Clear();
                Func.SystemLogger(Define.LogStatus.DEBUG, this, "[SetData] brokerid=" + broker_id + " account=" + account + " symbol=" + pdata.Symbol + " GetOrderTypeMatrix start...");
                string ret = TradeAPI.GetOrderTypeMatrix(broker_id, account, pdata.Symbol, 0);
                Func.SystemLogger(Define.LogStatus.DEBUG, this, "[SetData] brokerid=" + broker_id + " account=" + account + " symbol=" + pdata.Symbol + " GetOrderTypeMatrix=" + ret);

                // Same "NAME:TIF,TIF;" parsing as the market futures path. Empty segments are
                // skipped, and a segment without ':' throws, which the outer catch logs.
                string[] arr1 = ret.Split(';');

                foreach (string str in arr1)
                {
                    if (str != "")
                    {
                        string[] arr2 = str.Split(':');
                        List<string> list = arr2[1].Split(',').ToList();
                        dict_orderTypeMatrix[arr2[0]] = list;
                    }
                }

                // The combobox is adjusted only when LIMIT exists. Otherwise all of its items keep
                // their XAML visibility.
                if (dict_orderTypeMatrix.ContainsKey("LIMIT"))
                {
                    List<string> timeinforce_list = dict_orderTypeMatrix["LIMIT"];
                    // Control changes are queued on the UI thread. The captured list is the one
                    // stored now; a later overwrite of the dictionary entry replaces that entry
                    // with a new list instead of changing this one.
                    this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (ThreadStart)delegate ()
                    {
                        try
                        {
                            // Items 1, 2 and 3 are ROD, IOC and FOK. If the combobox has fewer
                            // items, the indexing throws and the inner catch logs it.
                            ComboBoxItem ROD_Item = combobox_tif.Items[1] as ComboBoxItem;
                            ComboBoxItem IOC_Item = combobox_tif.Items[2] as ComboBoxItem;
                            ComboBoxItem FOK_Item = combobox_tif.Items[3] as ComboBoxItem;

                            // Each item is shown only if LIMIT lists it. For example
                            // "LIMIT:IOC,FOK" collapses ROD and shows IOC and FOK.
                            if (timeinforce_list.Contains("ROD"))
                            {
                                ROD_Item.Visibility = Visibility.Visible;
                            }
                            else
                            {
                                ROD_Item.Visibility = Visibility.Collapsed;
                            }

                            if (timeinforce_list.Contains("IOC"))
                            {
                                IOC_Item.Visibility = Visibility.Visible;
                            }
                            else
                            {
                                IOC_Item.Visibility = Visibility.Collapsed;
                            }

                            if (timeinforce_list.Contains("FOK"))
                            {
                                FOK_Item.Visibility = Visibility.Visible;
                            }
                            else
                            {
                                FOK_Item.Visibility = Visibility.Collapsed;
                            }

                            // Selects the first visible item and returns at once. The scan starts
                            // at index 0, so item 0 is chosen whenever it is visible; otherwise
                            // the first allowed of ROD, IOC, FOK is chosen.
                            foreach (ComboBoxItem item in combobox_tif.Items)
                            {
                                if (item.Visibility == System.Windows.Visibility.Visible)
                                {
                                    item.IsSelected = true;
                                    return;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Func.SystemLogger(Define.LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace);
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Hooks the custom window template's parts: the PART_Close button closes the window and a
        /// left press on the PART_TITLEBAR border starts a drag. A template without either part
        /// just skips that hookup.
        /// </summary>
        public override void OnApplyTemplate()
        {
            try
            {
                //抓取範本中的Button控制項PART_Close，給予實作
                Button btn_Close = this.GetTemplateChild("PART_Close") as Button;
                if (btn_Close != null)
                {
                    btn_Close.Click += btn_close_Click;
                }

                //抓取範本中的Border控制項PART_TITLEBAR，給予實作
                Border bdr_TITLEBAR = this.GetTemplateChild("PART_TITLEBAR") as Border;
                if (bdr_TITLEBAR != null)
                {
                    bdr_TITLEBAR.MouseLeftButtonDown += bdr_MouseLeftButtonDown;
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        private void bdr_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove lets the user move this window by dragging the custom title bar.
            DragMove();
        }
        private void btn_close_Click(object sender, RoutedEventArgs e)
        {
            // Closing raises Closed, whose handler unhooks the quote status handler.
            this.Close();
        }

        /// <summary>
        /// Detaches the status handler the constructor attached to the shared quote connection.
        /// </summary>
        private void ClosePositionWindow_Closed(object sender, EventArgs e)
        {
            // The quote handle may still be null if the window closes before the constructor's
            // background thread has set it, and then there is nothing to detach.
            if (QuoteAPI != null)
            {
                QuoteAPI.OnCommandMsg -= QuoteAPI_OnCommandMsg;
            }
        }
    }
}
