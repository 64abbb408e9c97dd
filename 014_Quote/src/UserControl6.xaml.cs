/*
 * Shows a depth ladder and the last five trades for one subscribed symbol, fed by a
 * TCQuoteWrapperAPILib quote connection. A symbol change arrives as a framework message or a
 * drag-and-drop and is turned into a dotted ID. SubQuote, run on its own STA thread, then
 * unsubscribes the previous symbol, clears the grids and subscribes the new one. Quote callbacks
 * are filtered by the current security type, and UpdateBidAskData and the time-and-sales handler
 * write into the bound collections through the Dispatcher. Clicking a price cell sends a
 * PlaceOrder message rebuilt from the current symbol, type and name.
 */
using System;
using System.Data;
using System.Linq;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Threading;
using System.Windows.Threading;

using I4Framework;
using static I4Framework.Define;
using I4Framework.Utilities;

using System.Collections.ObjectModel;
using TCQuoteWrapperAPILib; //client dll

namespace Quote
{
    [Description("五檔報價")]
    public partial class UserControl6 : UserControl
    {
        #region private variable

        /// <summary>
        /// Quote connection returned by TCoreAPI.Quote.Conn. It stays null until the background
        /// thread in Connect succeeds, and SubQuote does nothing while it is null.
        /// </summary>
        private TCQuoteAPIEx QuoteAPI;

        /// <summary>
        /// Prices from the feed are integers scaled by this factor: a raw ask of 5,850,000,000,000
        /// divides to 585 for display. A clicked price is multiplied back by the same factor before
        /// it is sent with PlaceOrder.
        /// </summary>
        private const double factor = 1e10;
        /// <summary>
        /// Dotted ID of the subscribed symbol, such as "TWSE.2330". SubQuote compares against it to
        /// skip repeat subscriptions, and order clicks split it again into its parts.
        /// </summary>
        string strLastSubSymbol;
        /// <summary>
        /// Display name of the current symbol. It is replaced by the feed's SecurityName on the
        /// first quote and sent as field 3 of PlaceOrder.
        /// </summary>
        string strLastSymbolName;
        /// <summary>
        /// Security type of the current subscription (1 stock, 2 future, 3 option). It stays -1
        /// until the first SubQuote, so OnQuoteData drops every quote before then.
        /// </summary>
        int nLastSymbolType = -1;
        /// <summary>
        /// Set only by OnCommandMsg; while it is false, a symbol change calls Connect instead of
        /// subscribing.
        /// </summary>
        bool isConnected = false;
        /// <summary>
        /// Raised by SubQuote and cleared by the first quote that follows, so the name label and
        /// the grid scroll are refreshed once per symbol.
        /// </summary>
        bool bUpdateName = false;

        /// <summary>
        /// Ladder rows bound to BidAskDataGrid: the first nBidAskCount rows hold asks and the rest
        /// hold bids. Rows are created once in the constructor, and only their values change
        /// afterwards.
        /// </summary>
        private ObservableCollection<BidAskData> _BidAskList = new ObservableCollection<BidAskData>();
        /// <summary>
        /// Rows of the trade list; the time-and-sales handler reuses them by position.
        /// </summary>
        private ObservableCollection<QuoteMatchData> _QuoteMatch = new ObservableCollection<QuoteMatchData>();

        /// <summary>
        /// Depth levels shown per side, taken from the Quote.BidAskCount resource when it is 1 to
        /// 10 and otherwise left at 1.
        /// </summary>
        int nBidAskCount = 1;

        #endregion

        #region constructor and load event

        public UserControl6()
        {
            InitializeComponent();
            Func.LoadResourceDictionary("pack://application:,,,/Quote;component/Styles.xaml");

            // A resource value that is not an integer makes int.Parse throw here, so the control
            // fails to construct. A number outside 1 to 10 keeps the default of one level.
            int nCount = int.Parse(Func.GetResource("Quote.BidAskCount", null).ToString());

            if (nCount > 0 && nCount <= 10)
            {
                nBidAskCount = nCount;
            }

            // Builds 2 × nBidAskCount rows: with five levels, rows 0–4 get the ask bar styles and
            // rows 5–9 the bid bar styles, matching the split that UpdateBidAskData uses.
            for (int i = 0; i < nBidAskCount * 2; i++)
            {
                BidAskData d = new BidAskData();

                if (i < nBidAskCount)
                {
                    d.BidBarStyle = "0";
                    d.AskBarStyle = "1";
                }
                else
                {
                    d.BidBarStyle = "2";
                    d.AskBarStyle = "0";
                }

                _BidAskList.Add(d);
            }

            BidAskDataGrid.ItemsSource = _BidAskList;

            MatchListDataGrid.ItemsSource = _QuoteMatch;

            // Seeds five trade rows whose Index labels come from the Quote.match01 to
            // Quote.match05 resources.
            for (int i = 0; i < 5; i++)
            {
                QuoteMatchData data = new QuoteMatchData();
                switch (i)
                {
                    case 0:
                        data.Index = Func.GetResource("Quote.match01", null).ToString();
                        break;
                    case 1:
                        data.Index = Func.GetResource("Quote.match02", null).ToString();
                        break;
                    case 2:
                        data.Index = Func.GetResource("Quote.match03", null).ToString();
                        break;
                    case 3:
                        data.Index = Func.GetResource("Quote.match04", null).ToString();
                        break;
                    case 4:
                        data.Index = Func.GetResource("Quote.match05", null).ToString();
                        break;
                }
                _QuoteMatch.Add(data);
            }
        }

        /// <summary>
        /// Opens the quote connection on a new background thread so the UI is not blocked, then
        /// attaches the two callbacks. If Conn throws, the exception is swallowed and QuoteAPI
        /// stays null; a later symbol change calls Connect again. isConnected is not set here but
        /// by OnCommandMsg.
        /// </summary>
        private void Connect()
        {
            if (QuoteAPI == null)
            {
                new System.Threading.Thread(() =>
                {
                    try
                    {
                        // Same join as TQuoteUC: connect, then take the connection status and the quotes.
                        QuoteAPI = TCoreAPI.Quote.Conn();
                        QuoteAPI.OnCommandMsg += new _ITCQuoteAPIExEvents_OnCommandMsgEventHandler(QuoteAPI_OnCommandMsg);
                        QuoteAPI.OnQuoteData += new _ITCQuoteAPIExEvents_OnQuoteDataEventHandler(QuoteAPI_OnQuoteData);
                    }
                    catch (Exception ex)
                    {
                    }
                }).Start();
            }
        }

        /// <summary>
        /// Connects and registers for ChangeSymbol and UpdateAlertStatus, which then arrive through
        /// OnFrameworkMessageEx.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            Connect();

            Func.RegisterMessage(this, "ChangeSymbol");
            Func.RegisterMessage(this, "UpdateAlertStatus");
        }

        /// <summary>
        /// For ChangeSymbol, reads an eight-field string array ([0] type, [1] exchange, [2]
        /// security, [3] name, [4] month, [5] call/put, [6] strike, [7] symbol) and builds the
        /// dotted ID from the fields each type needs. For UpdateAlertStatus, toggles the alert icon
        /// when the status belongs to the current symbol.
        /// </summary>
        public void OnFrameworkMessageEx(object sender, MessageType MsgType, object MsgData, object Group)
        {
            string sGroup = Group as string;

            // The quote list (UserControl1) sends ChangeSymbol as a TCoreAPI.DataObject; it is read
            // here in the string[] layout below.
            TCoreAPI.DataObject changed = MsgData as TCoreAPI.DataObject;
            if (sGroup == "ChangeSymbol" && changed != null)
            {
                // Rewrites the object into the array layout and marks it ReturnObject, so the
                // branch below handles both message forms the same way.
                MsgData = new string[] { changed.SecurityType, changed.Exchange, changed.Security, changed.SecurityName,
                    changed.Month, changed.CallPut, changed.StrikePrice, changed.Symbol };
                MsgType = MessageType.ReturnObject;
            }

            if (sGroup == "ChangeSymbol" && MsgType == MessageType.ReturnObject)
            {
                string[] lpSymbol = MsgData as string[];

                // Arrays that are null or shorter than eight fields are ignored.
                if ((lpSymbol == null) || (lpSymbol.GetLength(0) < 8))
                {
                    return;
                }

                string ID = string.Empty;
                string Name = lpSymbol[3];
                // A non-numeric type field makes Convert.ToInt32 throw here.
                int nSecurityType = Convert.ToInt32(lpSymbol[0]);

                // Example: ["1","TWSE","2330",...] gives "TWSE.2330". A future adds the month as a
                // third part, and an option adds month, call/put and strike for five parts in all.
                // Any other type is ignored.
                if (nSecurityType == 1) //stock
                {
                    ID = string.Format("{0}.{1}", lpSymbol[1], lpSymbol[2]);
                }
                else if (nSecurityType == 2) // future
                {
                    ID = string.Format("{0}.{1}.{2}", lpSymbol[1], lpSymbol[2], lpSymbol[4]);
                }
                else if (nSecurityType == 3) // option
                {
                    ID = string.Format("{0}.{1}.{2}.{3}.{4}", lpSymbol[1], lpSymbol[2], lpSymbol[4], lpSymbol[5], lpSymbol[6]);
                }
                else
                {
                    return;
                }

                // SubQuote runs on a new STA thread each time. When not connected, the change is
                // not queued: Connect is called, and the symbol must be chosen again after the
                // connection reports success.
                if (isConnected)
                {
                    Thread th = new Thread(() =>
                    {
                        SubQuote(nSecurityType, ID, Name);
                    });

                    th.SetApartmentState(ApartmentState.STA);
                    th.Start();
                }
                else
                {
                    Connect();
                }
            }
            else if (sGroup == "UpdateAlertStatus" && MsgType == MessageType.ReturnObject)
            {
                string[] lpAlertStatus = MsgData as string[];

                if ((lpAlertStatus == null) || (lpAlertStatus.GetLength(0) < 4))
                {
                    return;
                }
                /*[0]=strActiveID
[1]=nCategory
[2]=strSymbol
[3]=strAlertStatus
*/

                if (strLastSubSymbol != string.Empty && lpAlertStatus[2] == strLastSubSymbol)
                {
                    // Only status 2 shows the alert icon; any other value hides it. The visibility
                    // change goes through the Dispatcher.
                    int nStatus = Convert.ToInt32(lpAlertStatus[3]);

                    this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new System.Threading.ThreadStart(() =>
                    {	//<----UI Thread					
                        if (nStatus == 2)
                        {
                            alertImage.Visibility = System.Windows.Visibility.Visible;
                        }
                        else
                        {
                            alertImage.Visibility = System.Windows.Visibility.Hidden;
                        }
                    })); //new
                }
            }
        }

        /// <summary>
        /// Tracks connection state from command messages: type 2 with code 1 sets isConnected and
        /// code 0 clears it. Other codes and types leave the flag as it is.
        /// </summary>
        private void QuoteAPI_OnCommandMsg(int MsgType, int MsgCode, string MsgString)
        {
            try
            {
                if (MsgType == 2)//debug
                {
                    if (MsgCode == 0)//fail
                    {
                        isConnected = false;
                    }
                    else if (MsgCode == 1)//success
                    {
                        isConnected = true;
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        #endregion

        #region UserControl drop event

        /// <summary>
        /// Accepts a dragged item in the AddToPanel format and subscribes it like a ChangeSymbol
        /// message, using C1 as the display name. Only stocks (exchange.security) and futures
        /// (exchange.security.month) are accepted; options and every other type are ignored.
        /// </summary>
        private void UserControl_Drop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent("AddToPanel"))
            {
                Data data = e.Data.GetData("AddToPanel") as Data;
                string ID = string.Empty;
                string Name = data.C1;
                int nSecurityType = data.Security_Type;

                if (nSecurityType == 1) //stock
                {
                    ID = string.Format("{0}.{1}", data.Exchange, data.Security);
                }
                else if (nSecurityType == 2) // future
                {
                    ID = string.Format("{0}.{1}.{2}", data.Exchange, data.Security, data.Month);
                }
                else
                {
                    return;
                }

                if (isConnected)
                {
                    Thread th = new Thread(() =>
                    {
                        SubQuote(nSecurityType, ID, Name);
                    });

                    th.SetApartmentState(ApartmentState.STA);
                    th.Start();
                }
                else
                {
                    Connect();
                }
            }
        }

        #endregion

        /// <summary>
        /// Queued at Background priority so that pending layout has run. UpdateLayout then builds
        /// the row containers so ScrollIntoView can reach the item. It can be called from a non-UI
        /// thread because all of its work goes through the Dispatcher.
        /// </summary>
        public void DataGridScrollToItem(DataGrid theGrid, object item)
        {
            this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new System.Threading.ThreadStart(() =>
            {	//<----UI Thread					

                theGrid.UpdateLayout();
                theGrid.ScrollIntoView(item, null);


            })); //new
        }

        /// <summary>
        /// Handles the feed's data callbacks. DataType 1 carries a full quote of the type named by
        /// SecurityType; it is copied into ten-level price and volume arrays and passed to
        /// UpdateBidAskData. DataType 2 carries a time-and-sales list. Quotes whose type differs
        /// from nLastSymbolType are dropped, but the symbol itself is not compared. Exceptions are
        /// swallowed.
        /// </summary>
        private void QuoteAPI_OnQuoteData(int SecurityType, int DataType, object QuoteData)
        {
            try
            {
                QuoteDataStock quote;
                QuoteDataFuture future;
                QuoteDataOption option;

                if (SecurityType != nLastSymbolType)
                {
                    return;
                }

                if (DataType == 1) //quote
                {
                    switch (SecurityType)
                    {
                        case 1: //stock
                            quote = (QuoteDataStock)QuoteData;

                            string.Format("SecurityType:{0} DataType:{1} {2} {3} {4} {5}",
                               SecurityType, DataType, quote.TradeDate, quote.SecurityName, quote.TradingPrice, quote.TradeVolume);


                            // Index 0 is the best level. Each array has ten entries, of which
                            // UpdateBidAskData reads only the first nBidAskCount.
                            Int64[] AskPrice;
                            int[] AskVolume;
                            Int64[] BidPrice;
                            int[] BidVolume;

                            AskPrice = new Int64[] { quote.Ask, quote.Ask1, quote.Ask2, quote.Ask3, quote.Ask4, quote.Ask5, quote.Ask6, quote.Ask7, quote.Ask8, quote.Ask9 };
                            AskVolume = new int[] { quote.AskVolume, quote.AskVolume1, quote.AskVolume2, quote.AskVolume3, quote.AskVolume4, quote.AskVolume5, quote.AskVolume6, quote.AskVolume7, quote.AskVolume8, quote.AskVolume9 };
                            BidPrice = new Int64[] { quote.Bid, quote.Bid1, quote.Bid2, quote.Bid3, quote.Bid4, quote.Bid5, quote.Bid6, quote.Bid7, quote.Bid8, quote.Bid9 };
                            BidVolume = new int[] { quote.BidVolume, quote.BidVolume1, quote.BidVolume2, quote.BidVolume3, quote.BidVolume4, quote.BidVolume5, quote.BidVolume6, quote.BidVolume7, quote.BidVolume8, quote.BidVolume9 };

                            UpdateBidAskData(quote.Security, quote.FilledTime,
                                AskPrice, AskVolume, BidPrice, BidVolume, quote.ReferencePrice,
                                quote.UpperLimitPrice, quote.LowerLimitPrice); //新增參考價、漲跌停價

                            // On the first quote after a new subscription, the feed's name
                            // replaces the passed one and the ladder scrolls to its middle row.
                            // With five levels the list has ten rows, and index 10 / 2 = 5 is the
                            // best bid, just below the best ask. With one level (two rows) no
                            // scroll is done.
                            if (bUpdateName)
                            {
                                bUpdateName = false;
                                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new System.Threading.ThreadStart(() =>
                                {	//<----UI Thread					

                                    strLastSymbolName = quote.SecurityName;
                                    nameLabel.Content = quote.SecurityName;

                                })); //new

                                if (_BidAskList.Count() > 2)
                                {
                                    int nIndex = _BidAskList.Count() / 2;
                                    this.DataGridScrollToItem(BidAskDataGrid, _BidAskList[nIndex]);
                                }

                            }

                            break;
                        // Futures follow the stock steps with QuoteDataFuture; here the name
                        // update is queued at Background priority.
                        case 2: //future
                            future = (QuoteDataFuture)QuoteData;

                            string.Format("SecurityType:{0} DataType:{1} {2} {3} {4} {5}",
                               SecurityType, DataType, future.TradeDate, future.SecurityName, future.TradingPrice, future.TradeVolume);

                            Int64[] AskPrice_f;
                            int[] AskVolume_f;
                            Int64[] BidPrice_f;
                            int[] BidVolume_f;

                            AskPrice_f = new Int64[] { future.Ask, future.Ask1, future.Ask2, future.Ask3, future.Ask4, future.Ask5, future.Ask6, future.Ask7, future.Ask8, future.Ask9 };
                            AskVolume_f = new int[] { future.AskVolume, future.AskVolume1, future.AskVolume2, future.AskVolume3, future.AskVolume4, future.AskVolume5, future.AskVolume6, future.AskVolume7, future.AskVolume8, future.AskVolume9 };
                            BidPrice_f = new Int64[] { future.Bid, future.Bid1, future.Bid2, future.Bid3, future.Bid4, future.Bid5, future.Bid6, future.Bid7, future.Bid8, future.Bid9 };
                            BidVolume_f = new int[] { future.BidVolume, future.BidVolume1, future.BidVolume2, future.BidVolume3, future.BidVolume4, future.BidVolume5, future.BidVolume6, future.BidVolume7, future.BidVolume8, future.BidVolume9 };

                            UpdateBidAskData(future.Security, future.FilledTime,
                                AskPrice_f, AskVolume_f, BidPrice_f, BidVolume_f, future.ReferencePrice,
                                future.UpperLimitPrice, future.LowerLimitPrice); //新增參考價、漲跌停價

                            if (bUpdateName)
                            {
                                bUpdateName = false;
                                this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new System.Threading.ThreadStart(() =>
                                {	//<----UI Thread					

                                    strLastSymbolName = future.SecurityName;
                                    nameLabel.Content = future.SecurityName;

                                })); //new

                                if (_BidAskList.Count() > 2)
                                {
                                    int nIndex = _BidAskList.Count() / 2;
                                    this.DataGridScrollToItem(BidAskDataGrid, _BidAskList[nIndex]);

                                }

                            }

                            break;
                        // Options follow the same steps with QuoteDataOption.
                        case 3: // option
                            option = (QuoteDataOption)QuoteData;

                            string.Format("SecurityType:{0} DataType:{1} {2} {3} {4} {5}",
                               SecurityType, DataType, option.TradeDate, option.SecurityName, option.TradingPrice, option.TradeVolume);

                            Int64[] AskPrice_o;
                            int[] AskVolume_o;
                            Int64[] BidPrice_o;
                            int[] BidVolume_o;

                            AskPrice_o = new Int64[] { option.Ask, option.Ask1, option.Ask2, option.Ask3, option.Ask4, option.Ask5, option.Ask6, option.Ask7, option.Ask8, option.Ask9 };
                            AskVolume_o = new int[] { option.AskVolume, option.AskVolume1, option.AskVolume2, option.AskVolume3, option.AskVolume4, option.AskVolume5, option.AskVolume6, option.AskVolume7, option.AskVolume8, option.AskVolume9 };
                            BidPrice_o = new Int64[] { option.Bid, option.Bid1, option.Bid2, option.Bid3, option.Bid4, option.Bid5, option.Bid6, option.Bid7, option.Bid8, option.Bid9 };
                            BidVolume_o = new int[] { option.BidVolume, option.BidVolume1, option.BidVolume2, option.BidVolume3, option.BidVolume4, option.BidVolume5, option.BidVolume6, option.BidVolume7, option.BidVolume8, option.BidVolume9 };

                            UpdateBidAskData(option.Security, option.FilledTime,
                                AskPrice_o, AskVolume_o, BidPrice_o, BidVolume_o, option.ReferencePrice,
                                option.UpperLimitPrice, option.LowerLimitPrice); //新增參考價、漲跌停價

                            if (bUpdateName)
                            {
                                bUpdateName = false;

                                this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new System.Threading.ThreadStart(() =>
                                {	//<----UI Thread					

                                    strLastSymbolName = option.SecurityName;
                                    nameLabel.Content = option.SecurityName;

                                })); //new

                                if (_BidAskList.Count() > 2)
                                {
                                    int nIndex = _BidAskList.Count() / 2;
                                    this.DataGridScrollToItem(BidAskDataGrid, _BidAskList[nIndex]);

                                }

                            }
                            break;
                        // Unknown security types are ignored.
                        default:
                            return;
                    }
                }

                // Walks the trade list from its last item backwards, so row 0 gets the last item
                // and at most five rows are filled. A trade at the ask fills SellPrice with colour
                // 2, and a trade at the bid fills BuyPrice with colour 1. A trade at neither price
                // leaves that row's previous values in place.
                if (DataType == 2) //timesale
                {
                    TimeAndSales TimeAndSales = (TimeAndSales)QuoteData;
                    // The same item object is passed to GetItem for every index.
                    TimeAndSalesItem item = new TimeAndSalesItem();

                    this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new System.Threading.ThreadStart(() =>
                    {	//<----UI Thread					
                        try
                        {
                            for (int i = TimeAndSales.ItemCount - 1, j = 0; i >= 0 && j < 5; i--, j++)
                            {
                                QuoteMatchData mdata;
                                if (j < _QuoteMatch.Count())
                                {
                                    mdata = _QuoteMatch.ElementAt(j);
                                }
                                else
                                {
                                    mdata = new QuoteMatchData();
                                    _QuoteMatch.Add(mdata);
                                }

                                TimeAndSales.GetItem(i, item);

                                // The side is decided by exact comparison of the scaled integer
                                // prices.
                                if (item.TradingPrice == item.Ask)
                                {
                                    mdata.SellPrice = string.Format("{0:0.##########}", item.TradingPrice / factor);
                                    mdata.BuyPrice = string.Empty;
                                    mdata.Color_Price = 2;

                                }
                                else if (item.TradingPrice == item.Bid)
                                {
                                    mdata.SellPrice = string.Empty;
                                    mdata.BuyPrice = string.Format("{0:0.##########}", item.TradingPrice / factor);
                                    mdata.Color_Price = 1;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                        }

                    })); //new
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Repaints the ladder on the UI thread. Ask rows are filled in reverse, so the deepest ask
        /// sits on top and the best ask sits next to the bids; bid rows follow, best first. With
        /// three levels, rows 0, 1, 2 show Ask[2], Ask[1], Ask[0] and rows 3, 4, 5 show Bid[0],
        /// Bid[1], Bid[2]. Each side clears the other side's volume and bar, so every row shows one
        /// side only.
        /// </summary>
        private void UpdateBidAskData(string Security, int FilledTime,
        Int64[] AskPrice, int[] AskVolume, Int64[] BidPrice, int[] BidVolume,
            Int64 ReferencePrice, Int64 UpperLimitPrice, Int64 LowerLimitPrice) //新增參考價、漲跌停價
        {
            this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new System.Threading.ThreadStart(() =>
            {	//<----UI Thread					
                try
                {
                    // The maximums start at 1, so each bar is volume / max in the range 0 to 1,
                    // and an all-zero side gives bars of 0 without dividing by zero. Example: ask
                    // volumes 20, 50, 10 give bars 0.4, 1, 0.2.
                    int MaxAskVolume = 1;
                    int MaxBidVolume = 1;

                    for (int i = 0; i < nBidAskCount; i++)
                    {
                        MaxAskVolume = Math.Max(MaxAskVolume, AskVolume[i]);
                        MaxBidVolume = Math.Max(MaxBidVolume, BidVolume[i]);
                    }

                    // Reference and limit prices are formatted the same way as the row prices, so
                    // getColorType compares like with like. A zero price formats to "0", which
                    // getColorType treats as having no reference.
                    string strReferencePrice = string.Format("{0:0.##########}", ReferencePrice / factor);
                    string strUpperLimitPrice = string.Format("{0:0.##########}", UpperLimitPrice / factor);
                    string strLowerLimitPrice = string.Format("{0:0.##########}", LowerLimitPrice / factor);


                    for (int i = 0; i < _BidAskList.Count(); i++)
                    {
                        BidAskData BidAsk = _BidAskList.ElementAt(i);

                        if (i < nBidAskCount) //reverse order
                        {
                            int n = nBidAskCount - i - 1;

                            if (n >= 0 && n <= AskPrice.GetUpperBound(0))
                            {
                                // A price of zero or less shows as an empty cell. An empty Price
                                // gives colour 0 and makes order clicks on that row do nothing.
                                if (AskPrice[n] > 0)
                                {
                                    BidAsk.Price = string.Format("{0:0.##########}", AskPrice[n] / factor);
                                }
                                else
                                {
                                    BidAsk.Price = string.Empty;
                                }

                                BidAsk.BidVolume = string.Empty;
                                BidAsk.BidBar = 0;

                                if (AskVolume[n] > 0)
                                {
                                    BidAsk.AskVolume = string.Format("{0}", AskVolume[n]);


                                }
                                else
                                {
                                    BidAsk.AskVolume = string.Empty;
                                }
                                if (MaxAskVolume == 0)
                                {
                                    BidAsk.AskBar = 0;
                                }
                                else
                                {
                                    BidAsk.AskBar = (double)AskVolume[n] / MaxAskVolume;
                                }

                                // Colour mode 1 also flags prices at or beyond the limit prices.
                                BidAsk.Color_Price = getColorType(1, BidAsk.Price, strReferencePrice, strUpperLimitPrice, strLowerLimitPrice);
                            }
                        }
                        else
                        {
                            // Maps the first bid row to Bid[0], the second to Bid[1], and so on.
                            int n = i - nBidAskCount;

                            if (n >= 0 && n <= BidPrice.GetUpperBound(0))
                            {
                                if (BidPrice[n] > 0)
                                {
                                    BidAsk.Price = string.Format("{0:0.##########}", BidPrice[n] / factor);
                                }
                                else
                                {
                                    BidAsk.Price = string.Empty;
                                }

                                BidAsk.AskVolume = string.Empty;
                                BidAsk.AskBar = 0;

                                if (BidVolume[n] > 0)
                                {
                                    BidAsk.BidVolume = string.Format("{0}", BidVolume[n]);


                                }
                                else
                                {
                                    BidAsk.BidVolume = string.Empty;
                                }
                                if (MaxBidVolume == 0)
                                {
                                    BidAsk.BidBar = 0;
                                }
                                else
                                {
                                    BidAsk.BidBar = (double)BidVolume[n] / MaxBidVolume;
                                }

                                BidAsk.Color_Price = getColorType(1, BidAsk.Price, strReferencePrice, strUpperLimitPrice, strLowerLimitPrice);
                            }
                        }
                    }

                    // FilledTime is read as HHMMSS: 93015 gives "09:30:15". That time on today's
                    // date is taken as UTC and converted to the machine's local zone, so 01:30:15
                    // shows as 09:30:15 on a UTC+8 machine. An hour above 23 makes Parse throw,
                    // and the catch leaves the label unchanged.
                    string sDate = string.Format("{0:00}:{1:00}:{2:00}", (FilledTime / 10000) % 100, (FilledTime / 100) % 100, FilledTime % 100);
                    DateTime utcTime = DateTime.Parse(sDate);
                    utcTime = DateTime.SpecifyKind(utcTime, DateTimeKind.Utc);
                    DateTime chinaTime = utcTime.ToLocalTime();

                    sDate = chinaTime.TimeOfDay.ToString();

                    timeLabel.Content = sDate;
                }
                catch (Exception ex)
                {
                }
            })); //new
        }
        /// <summary>
        /// Blanks every ladder and trade row but keeps the rows, so the grids keep their bindings
        /// and layout. Both resets are queued at Normal priority, above the Background priority
        /// used by ladder updates.
        /// </summary>
        public void ClearData()
        {
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new System.Threading.ThreadStart(() =>
            {	//<----UI Thread					
                for (int i = 0; i < _BidAskList.Count(); i++)
                {
                    BidAskData BidAsk = _BidAskList.ElementAt(i);
                    BidAsk.Price = string.Empty;
                    BidAsk.BidVolume = string.Empty;
                    BidAsk.BidBar = 0;
                    BidAsk.AskVolume = string.Empty;
                    BidAsk.AskBar = 0;
                    BidAsk.Color_Price = 0; //new
                }
            })); //new

            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new System.Threading.ThreadStart(() =>
            {	//<----UI Thread					
                for (int i = 0; i < _QuoteMatch.Count(); i++)
                {
                    QuoteMatchData mdata = _QuoteMatch.ElementAt(i);
                    mdata.SellPrice = string.Empty;
                    mdata.BuyPrice = string.Empty;
                    mdata.Color_Price = 0; //new
                }

            })); //new
        }

        /// <summary>
        /// Switches the subscription to a new symbol; it runs on its own thread and reaches the UI
        /// only through the Dispatcher. It does nothing without a connection, for an empty symbol,
        /// or when the symbol is already the current one, so repeating a symbol neither clears nor
        /// resubscribes.
        /// </summary>
        private void SubQuote(int nType, string strSymbol, string strName)
        {
            if (QuoteAPI == null)
            {
                return;
            }

            if (strSymbol == null || strSymbol == "")
            {
                return;
            }

            string strID = "";

            try
            {
                string[] lpSymbol1 = strSymbol.Split('.');

                #region close alertStatus

                bool bCommonSymbol = true;

                // strLastSubSymbol starts as null, which counts as different here, so the first
                // non-empty symbol goes through.
                if (strLastSubSymbol != "" && strLastSubSymbol != strSymbol)
                {
                    bCommonSymbol = false;
                }

                if (bCommonSymbol)
                {
                    return;
                }

                //alert logic
                string[] lpAlertStatus = new string[1];
                lpAlertStatus[0] = strLastSubSymbol;

                // Sends the previous symbol, which is null on the first change, in a one-field
                // array under RequestAlertStatus.
                Func.SendMessage(this, MessageType.RequestObject, lpAlertStatus, "RequestAlertStatus");

                #endregion

                // Leaves the previous symbol, clears the ladder and subscribes the new one. The
                // quote symbol is the ID under "TC.S.", "TC.F." or "TC.O.": "TWSE.2330" is
                // "TC.S.TWSE.2330". The first quote after this sets the name (bUpdateName).
                if (!string.IsNullOrEmpty(strLastSubSymbol))
                {
                    // Unsubscribes using the old symbol's stored type, because the new symbol may
                    // be of a different type.
                    TCoreAPI.Quote.UnSubSymbol(QuoteAPI, 1, QuoteSymbol(nLastSymbolType, strLastSubSymbol));
                }
                // Cleared before the new subscription so no row keeps the old symbol's prices.
                ClearData();
                strLastSubSymbol = strSymbol;
                strLastSymbolName = strName;
                nLastSymbolType = nType;
                bUpdateName = true;
                // The displayed ID drops the exchange part: "TWSE.2330" shows as "2330", and a
                // future "EX.SEC.M" shows as "SEC M".
                strID = string.Join(" ", lpSymbol1.Skip(1));
                TCoreAPI.Quote.SubSymbol(QuoteAPI, 1, QuoteSymbol(nType, strSymbol));
            }
            catch (Exception ex)
            {
            }

            // The labels are set even when a step above threw, because the catch falls through to
            // here. The early returns above skip them.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new System.Threading.ThreadStart(() =>
            {	//<----UI Thread					

                ///
                /// 將串出來的資料顯示到畫面上
                /// 
                nameLabel.Content = strName;
                idLabel.Content = strID;

            })); //new
        }

        /// <summary>
        /// Any type other than 1 or 2 gets the option prefix.
        /// </summary>
        private static string QuoteSymbol(int nType, string strSymbol)
        {
            return (nType == 1 ? "TC.S." : nType == 2 ? "TC.F." : "TC.O.") + strSymbol;
        }

        /// <summary>
        /// Compares a price string with reference and limit strings; empty strings count as 0, and
        /// a zero price or reference gives 0. Mode 0 gives 1 above and 2 below the reference. Mode
        /// 1 first returns 3 at or above a positive upper limit and 4 at or below a positive lower
        /// limit. Example in mode 1 with reference 100, upper 110, lower 90: 103 gives 1, 110 gives
        /// 3, 95 gives 2, 90 gives 4. A price equal to the reference gives 0 before the limits are
        /// checked, and any other mode gives 0.
        /// </summary>
        int getColorType(int type, string value, string reference, string upper, string lower)//0:顯示1:漲跌
        {
            double val = (value == "" ? 0 : double.Parse(value));
            double val_r = (reference == "" ? 0 : double.Parse(reference));
            double val_u = (upper == "" ? 0 : double.Parse(upper));
            double val_l = (lower == "" ? 0 : double.Parse(lower));

            if (type == 0)
            {
                if (val == 0 || val_r == 0)
                {
                    return 0; //normal
                }
                if (val == val_r)
                {
                    return 0; //normal
                }
                if (val > val_r)
                {
                    return 1; //red
                }
                if (val < val_r)
                {
                    return 2; //green
                }

                return 0; //normal
            }
            else if (type == 1)
            {
                if (val == 0 || val_r == 0)
                {
                    return 0; //normal
                }
                if (val == val_r)
                {
                    return 0; //normal
                }
                if (val_u > 0 && val >= val_u)
                {
                    return 3; // limitup pink
                }
                if (val_l > 0 && val <= val_l)
                {
                    return 4; //limitdown blue
                }
                if (val > val_r)
                {
                    return 1; //red
                }
                if (val < val_r)
                {
                    return 2; //green
                }

                return 0; //normal
            }


            return 0; //normal
        }

        /// <summary>
        /// Re-centres the ladder on its middle row whenever the grid is resized, the same scroll
        /// done after a new symbol's first quote.
        /// </summary>
        private void BidAskDataGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (_BidAskList.Count() > 2)
            {
                int nIndex = _BidAskList.Count() / 2;
                this.DataGridScrollToItem(BidAskDataGrid, _BidAskList[nIndex]);

            }
        }

        /// <summary>
        /// Turns a click in the buy or sell column into a PlaceOrder message. The row comes from
        /// the grid's selection, and the column comes from the cell under the mouse, matched
        /// against the localized headers Quote.ba01 and Quote.ba02. The ten-field array follows the
        /// ChangeSymbol layout for fields 0 to 6, then [7] holds the side and [8] the price scaled
        /// back by factor; [9] stays null. Nothing is sent for an empty price or when no symbol is
        /// subscribed.
        /// </summary>
        private void BidAskDataGrid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            int nIndex = BidAskDataGrid.SelectedIndex;
            if (nIndex < 0)
            {
                return;
            }

            BidAskData bidask = BidAskDataGrid.Items[nIndex] as BidAskData;

            DataGridCell cell = TreeHelper.TryFindFromPoint<DataGridCell>((UIElement)sender, e.GetPosition(BidAskDataGrid));
            if (cell == null)
            {
                return;
            }

            string ColName = cell.Column.Header.ToString();
            
            if (strLastSubSymbol == null || strLastSubSymbol == "")
            {
                return;
            }

            // The current ID splits back into two parts for a stock, three for a future and five
            // for an option, which fill fields 1, 2, 4, 5 and 6.
            string[] lpSymbol = strLastSubSymbol.Split('.');

            if (lpSymbol.Count() < 2)
            {
                return;
            }

            string[] lpSymbol1 = new string[10];

            lpSymbol1[0] = Convert.ToString(nLastSymbolType);
            lpSymbol1[1] = lpSymbol[0];
            lpSymbol1[2] = lpSymbol[1];
            lpSymbol1[3] = strLastSymbolName;

            if (lpSymbol.Count() >= 3)
            {
                lpSymbol1[4] = lpSymbol[2];
            }
            else
            {
                lpSymbol1[4] = string.Empty;
            }

            if (lpSymbol.Count() >= 5)
            {
                lpSymbol1[5] = lpSymbol[3];
                lpSymbol1[6] = lpSymbol[4];
            }
            else
            {
                lpSymbol1[5] = string.Empty;
                lpSymbol1[6] = string.Empty;
            }

            if (ColName == Func.GetResource("Quote.ba01", null).ToString()) //Buy
            {
                if (bidask.Price == "")
                {
                    return;
                }

                lpSymbol1[7] = "Buy";
                // Example: a shown price of 585 is sent as 585 × 1e10 converted to text, the same
                // integer scale the feed uses.
                lpSymbol1[8] = Convert.ToString((double.Parse(bidask.Price == "" ? "0" : bidask.Price) * factor));
                Func.SendMessage(this, MessageType.SendObject, lpSymbol1, "PlaceOrder");
            }
            else if (ColName == Func.GetResource("Quote.ba02", null).ToString()) //Sell
            {
                if (bidask.Price == "")
                {
                    return;
                }

                lpSymbol1[7] = "Sell";
                lpSymbol1[8] = Convert.ToString((double.Parse(bidask.Price == "" ? "0" : bidask.Price) * factor));
                Func.SendMessage(this, MessageType.SendObject, lpSymbol1, "PlaceOrder");
            }
        }

        /// <summary>
        /// Notifies the AlertLog group with no data.
        /// </summary>
        private void AlertImage_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Func.SendMessage(this, MessageType.NotifyChanged, null, "AlertLog");
        }
    }
}
