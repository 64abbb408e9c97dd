/*
 * An order-entry control: the user picks a symbol, buy or sell, a quantity and one of four order
 * kinds, and it sends the order through the shell's shared trade API. Framework messages
 * (ChangeAccount, ChangeSymbol, OrderBox_FindSymbol) feed it the account and symbol, and SetUCType
 * then rebuilds the order-kind sub-control, which holds the price fields. If the instrument has a
 * denominator other than "1", that sub-control is a fractional variant that splits a price such as
 * "2 3/8" into a whole part and a numerator. The OnAccountUpdate callback fills the account
 * dictionary that NewOrder later looks up by the text in text_account. NewOrder reads m_type and
 * m_uc_type to choose which sub-control fields become Price and StopPrice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using System.Threading;
using System.Windows.Threading;
using System.Collections.Concurrent;
using TCoreAPI;
using I4Framework;
using TCTradeWrapperAPILib;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;

namespace OrderBox
{
    public partial class Box2 : System.Windows.Controls.UserControl, BoxInterface
    {
        /// <summary>
        /// Null until the idle-priority callback queued in the constructor copies Prop.TradeAPI.
        /// Until then NewOrder fails on the null reference, and the catch in NewOrder reports it.
        /// </summary>
        CTCTradeAPIEx TradeAPI;
        /// <summary>
        /// When true, OnFrameworkMessageEx ignores ChangeSymbol after it has reset the order kind
        /// to the first radio.
        /// </summary>
        private bool m_lockSymbol;
        /// <summary>
        /// When true, ChangeAccount messages leave text_account unchanged.
        /// </summary>
        private bool m_lockAccount;
        public string m_exchange = "";
        public string m_symbol = "";
        public string m_showid = "";
        public string m_side = "";
        public string m_price = "";
        public string m_account = "";
        public string m_name = "";
        public string m_qty = "";
        /// <summary>
        /// Keyed by ADIAccount.Account and rebuilt from scratch on each account-mask update.
        /// NewOrder reads BrokerID from here using the text in text_account, so an account that has
        /// not arrived yet makes the lookup throw.
        /// </summary>
        private Dictionary<string, ADIAccount> m_accountDict = new Dictionary<string, ADIAccount>();
        public bool m_isPopBox;
        /// <summary>
        /// Set once the user accepts the wash-price alert, either now or in an earlier run through
        /// the saved AlreadyAgreeOrderBoxAlert property. After that the dialog is skipped and only
        /// text_alert is shown.
        /// </summary>
        private bool m_agree;
        private bool m_washPrice = false;
        /// <summary>
        /// The order-kind sub-control currently shown in grid_orderType; its concrete class matches
        /// m_type.
        /// </summary>
        UserControl m_uc_type;
        /// <summary>
        /// Keeps the last denominator other than "1" that was seen. SetUCType overwrites it only
        /// when the instrument reports a value that is neither empty nor "1".
        /// </summary>
        public string m_deno = "1";
        /// <summary>
        /// Set only by OrderBox_FindSymbol: the parsed TickSize, or -1 when TickSize is empty or
        /// contains ':'.
        /// </summary>
        public decimal m_priceInterval;
        /// <summary>
        /// SetUCType also stores 32 and 42 for the denominator forms of kinds 3 and 4. NewOrder,
        /// SetPrice and SetPriceValue all switch on these codes.
        /// </summary>
        int m_type; //1.一般價  12.一般價 - 分子分母 2.市價 
        //3.停損單     3.停損單 - 分子分母             
        //4.停損限價單 4.停損限價單 - 分子分母
        public Dictionary<string, ADIPosition> positionMap = new Dictionary<string, ADIPosition>();

        public bool IsBuy
        {
            get
            {
                // A nullable IsChecked of null or false both read as sell here. NewOrder also
                // treats anything that is not buy as a sell.
                return btn_buy.IsChecked == true;
            }
        }

        public Box2()
        {
            InitializeComponent();
            // Loads the shared styles; the brush keys that SetTextColor reads come from
            // GetResource.
            Func.LoadResourceDictionary("pack://application:,,,/OrderBox;component/Styles.xaml");

            // A single PopWindow is shared by all boxes. NewOrder clears and hides it after a pop
            // box sends an order.
            if (PopWindow.self == null)
                PopWindow.self = new PopWindow();

            radio_type1.Checked += new RoutedEventHandler(radio_type_Checked);
            radio_type2.Checked += new RoutedEventHandler(radio_type_Checked);
            radio_type3.Checked += new RoutedEventHandler(radio_type_Checked);
            radio_type4.Checked += new RoutedEventHandler(radio_type_Checked);

            // This fires radio_type_Checked while m_symbol is still "". SetUCType builds a Type1
            // and returns before it reads m_washPrice or m_agree, so setting those two later in
            // this constructor is harmless.
            radio_type1.IsChecked = true;

            // Together with the Checked handlers, this makes buy and sell a pair where exactly one
            // stays on once either has been picked. Before the first pick, neither is checked.
            btn_buy.PreviewMouseLeftButtonDown += btn_buy_PreviewMouseLeftButtonDown;
            btn_sell.PreviewMouseLeftButtonDown += btn_sell_PreviewMouseLeftButtonDown;

            btn_buy.Checked += new RoutedEventHandler(btn_buy_Checked);
            btn_sell.Checked += new RoutedEventHandler(btn_sell_Checked);

            // These three group IDs are exactly the cases handled in OnFrameworkMessageEx.
            Func.RegisterMessage(this, "ChangeAccount", false);
            Func.RegisterMessage(this, "ChangeSymbol", false);
            Func.RegisterMessage(this, "OrderBox_FindSymbol", false);

            string AlreadyAgreeOrderBoxAlert = Func.GetAppProperty("AlreadyAgreeOrderBoxAlert", "0").ToString();
            if (AlreadyAgreeOrderBoxAlert == "1")
                m_agree = true;
            // "1" turns on the wash-price (local limit/stop) mode, as in Box.
            m_washPrice = Func.GetAppProperty("OrderBoxWashPrice", "0").ToString() == "1";

            // Joins the shell's shared trade connection once the box is idle.
            if(TradeAPI == null)
                this.Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new ThreadStart(delegate()
                {
                    // Deferred to ContextIdle, so the subscription happens after construction and
                    // layout work have finished. Account-mask updates that arrive before then are
                    // not seen by this box.
                    TradeAPI = Prop.TradeAPI;
                    TradeAPI.OnAccountUpdate += new _ITCTradeAPIExEvents_OnAccountUpdateEventHandler(TradeAPI_OnAccountUpdate);
                }));
        }

        private void btn_sell_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Swallowing a click on the side that is already checked stops the toggle from
            // unchecking itself, which would leave no side chosen.
            if (btn_sell.IsChecked == true)
                e.Handled = true;
        }

        private void btn_buy_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (btn_buy.IsChecked == true)
                e.Handled = true;
        }

        void btn_sell_Checked(object sender, RoutedEventArgs e)
        {
            // Unchecking the other side keeps the two toggles mutually exclusive. The price is
            // then rewritten for the stop-limit kinds.
            btn_buy.IsChecked = false;
            SetPriceValue();
        }

        void btn_buy_Checked(object sender, RoutedEventArgs e)
        {
            btn_sell.IsChecked = false;
            SetPriceValue();
        }

        /// <summary>
        /// Copies m_price into the stop fields of a stop-limit sub-control (kinds 4 and 42) when
        /// the side changes. It does nothing when m_price is empty or the kind is anything else.
        /// </summary>
        private void SetPriceValue()
        {
            if (m_type == 4)
            {
                if (m_price != "")
                {
                    (m_uc_type as Type4).textbox_stopPrice.Text = "";
                    if (btn_buy.IsChecked == true)
                        (m_uc_type as Type4).textbox_stopPrice.Text = m_price;
                    else
                        (m_uc_type as Type4).textbox_stopPrice.Text = m_price;
                }
            }
            else if (m_type == 42)
            {
                if (m_price != "")
                {
                    (m_uc_type as Type4_2).textbox_stopPrice.Text = "";
                    (m_uc_type as Type4_2).textbox_stopPrice2.Text = "";
                    if (btn_buy.IsChecked == true)
                    {
                        // For a fractional price such as "2 3/8", pri is {"2","3/8"} and pri2[0]
                        // is "3", so "2" goes to the whole part and "3" to the numerator. A price
                        // with no space makes pri[1] out of range.
                        string[] pri = m_price.Split(' ');
                        (m_uc_type as Type4_2).textbox_stopPrice.Text = pri[0];
                        string[] pri2 = pri[1].Split('/');
                        (m_uc_type as Type4_2).textbox_stopPrice2.Text = pri2[0];
                    }
                    else
                    {
                        string[] pri = m_price.Split(' ');
                        (m_uc_type as Type4_2).textbox_stopPrice.Text = pri[0];
                        string[] pri2 = pri[1].Split('/');
                        (m_uc_type as Type4_2).textbox_stopPrice2.Text = pri2[0];
                    }
                }
            }
        }

        /// <summary>
        /// A pop box arrives with m_exchange, m_symbol, m_name, m_side and m_qty already set by its
        /// creator. Here they are pushed into the controls once the control is loaded.
        /// </summary>
        void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (m_exchange != "" && m_symbol != "" && m_isPopBox)
            {
                text_symbol.Text = m_symbol;
                text_name.Text = m_name;

                // SetUCType must come first so that SetTickSize hands the symbol to the newly
                // built sub-control rather than to the old one.
                SetUCType();
                SetTickSize();

                Func.RegisterMessage(this, "ChangeAccount", false);
                Func.RegisterMessage(this, "ChangeSymbol", false);
                Func.RegisterMessage(this, "OrderBox_FindSymbol", false);
            }
            // "1" checks buy and "2" checks sell. Each Checked handler also unchecks the other
            // side and calls SetPriceValue.
            if (m_side == "1")
            {
                btn_buy.IsChecked = true;
            }
            else if (m_side == "2")
            {
                btn_sell.IsChecked = true;
            }
            // decimal.Parse throws on text that is not numeric; nothing here catches that.
            if(m_qty != "")
                decimalUpDown_qty.Value = decimal.Parse(m_qty);
        }

        /// <summary>
        /// Stores the price in m_price and writes it into the visible sub-control for the checked
        /// order kind. The market kind has no price field, so it only updates m_price, and the
        /// stop-limit kinds receive it as the stop price.
        /// </summary>
        private void SetPrice(string value)// format 一般價2000.0 市價無請洗掉
        {
            // "-" is passed through as a no-price marker, so the current m_price and fields are
            // left unchanged.
            if (value == "-")
                return;
            m_price = value;
            if (radio_type1.IsChecked == true)
            {
                if (m_type == 1)
                {
                    (grid_orderType.Children[0] as Type1).textbox_price.Text = value;
                }
                else if (m_type == 12)
                {
                    Type1_2 tb = (grid_orderType.Children[0] as Type1_2);
                    // The same "whole numerator/denominator" split as SetPriceValue: "2 3/8" fills
                    // "2" and "3". The denominator label was already set by SetUCType.
                    string[] pri = value.Split(' ');
                    tb.textbox_price.Text = pri[0];
                    string[] pri2 = pri[1].Split('/');
                    tb.textbox_price2.Text = pri2[0];
                }
            }
            else if (radio_type2.IsChecked == true)
            {
            }
            else if (radio_type3.IsChecked == true)
            {
                if (m_type == 3)
                {
                    (grid_orderType.Children[0] as Type3).textbox_stopPrice.Text = value;
                }
                else if (m_type == 32)
                {
                    Type3_2 tb = (grid_orderType.Children[0] as Type3_2);
                    string[] pri = value.Split(' ');
                    tb.textbox_stopPrice.Text = pri[0];
                    string[] pri2 = pri[1].Split('/');
                    tb.textbox_stopPrice2.Text = pri2[0];
                }    
            }
            else if (radio_type4.IsChecked == true)
            {
                if (m_type == 4)
                {

                    Type4 tb = (grid_orderType.Children[0] as Type4);
                    double diffPri = (double)tb.intUpDown_diff.Value.Value;
                    tb.textbox_stopPrice.Text = value;

                }
                else if (m_type == 42)
                {
                    Type4_2 tb = (grid_orderType.Children[0] as Type4_2);
                    double diffPri = double.Parse(tb.intUpDown_diff.Value.ToString());
                    string[] pri = value.Split(' ');
                    tb.textbox_stopPrice.Text = pri[0];
                    string[] pri2 = pri[1].Split('/');
                    tb.textbox_stopPrice2.Text = pri2[0];
                }
            }
        }
        void radio_type_Checked(object sender, RoutedEventArgs e)
        {
            SetUCType();
            SetTickSize();
        }

        /// <summary>
        /// Handles the three registered message groups. The local qty is the default quantity of 1
        /// that FindSymbol resets the box to.
        /// </summary>
        public void OnFrameworkMessageEx(object sender, Define.MessageType MsgType, object MsgData, object GroupID)
        {
            int qty = 1;
            switch (GroupID as string)
            {
                case "ChangeAccount":
                    if (m_lockAccount)
                        return;
                    // Only the first element is used; it becomes the key NewOrder uses to find the
                    // account in m_accountDict.
                    string[] str = (string[])MsgData;
                    text_account.Text = str[0];
                    break;
                case "ChangeSymbol":
                    // This runs before the lock and null checks, so the order kind resets to the
                    // first radio even when the symbol stays locked. If that radio was not already
                    // checked, it also rebuilds the sub-control for the current symbol.
                    radio_type1.IsChecked = true;
                    TCoreAPI.DataObject dataObject = MsgData as TCoreAPI.DataObject;

                    if (m_lockSymbol || dataObject == null)
                        return;

                    string name = dataObject.SecurityName;
                    string instID = dataObject.Symbol;
                    if (instID == null)
                        return;
                    // The exchange is the third dot-separated part of the symbol, e.g. "A.B.C.D"
                    // gives "C". A symbol with fewer than three parts throws here.
                    string exch = instID.Split('.')[2];
                    m_symbol = instID;
                    m_exchange = exch;
                    // The text shown is Security plus Month, not the raw symbol that NewOrder
                    // sends.
                    m_showid = dataObject.Security + " " + dataObject.Month;

                    text_symbol.Text = m_showid;
                    text_name.Text = name;
                    m_name = name;
                    // Cleared before SetUCType so the new sub-control starts empty. SetPrice then
                    // fills it with the incoming price.
                    m_price = "";

                    SetUCType();
                    SetTickSize();

                    string price = dataObject.Price;
                    // At this point m_price is "", so the SetPriceValue call from the side change
                    // leaves the fields alone. SetPrice just below is what writes the new price.
                    if (dataObject.Side == "1")
                    {
                        btn_buy.IsChecked = true;
                    }
                    else if (dataObject.Side == "2")
                    {
                        btn_sell.IsChecked = true;
                    }
                    SetPrice(price);
                    break;
                case "OrderBox_FindSymbol":
                    str = (string[])MsgData;
                    // str[0] is the full symbol and str[1] the name. Unlike ChangeSymbol, the text
                    // box shows the raw symbol.
                    exch = str[0].Split('.')[2];
                    m_exchange = exch;
                    m_symbol = str[0];
                    text_symbol.Text = m_symbol;

                    text_name.Text = str[1];
                    m_name = str[1];
                    m_price = "";
                    SetUCType();
                    SetTickSize();

                    // Set after SetUCType, so if another kind was checked this triggers a second
                    // rebuild, which is now a Type1 or Type1_2.
                    radio_type1.IsChecked = true;
                    decimalUpDown_qty.Value = qty;
                    string mtc = TCoreAPI.Util.GetInstrumentInfo(m_symbol).TickSize;
                    // A TickSize containing ':' or an empty one cannot be parsed as a single step,
                    // so -1 marks it. For example "0.25" gives 0.25.
                    if (mtc != "" && !mtc.Contains(":"))
                        m_priceInterval = decimal.Parse(mtc);
                    else
                        m_priceInterval = decimal.MinusOne;
                    break;
            }
        }

        /// <summary>
        /// Only the stop-limit sub-controls keep their own m_symbol. This copies the current symbol
        /// into them, and does nothing for the other kinds.
        /// </summary>
        private void SetTickSize()
        {
            if (radio_type4.IsChecked == true)
            {
                if (m_type == 4)
                    (grid_orderType.Children[0] as Type4).m_symbol = m_symbol;
                else if (m_type == 42)
                    (grid_orderType.Children[0] as Type4_2).m_symbol = m_symbol;
            }
        }

        private void SetUCType()
        {
            // The old sub-control is dropped first. If building the new one throws, the catch logs
            // it and m_uc_type keeps whatever was last assigned, which is added back below.
            grid_orderType.Children.Clear();
            bool hasDeno = false;
            if (m_symbol != "")
            {
                // A denominator such as "8" means prices are entered as "whole numerator/8", so
                // the fractional sub-controls are used.
                string deno = TCoreAPI.Util.GetInstrumentInfo(m_symbol).Denominator;
                if (deno != "" && deno != "1")
                {
                    m_deno = deno;
                    if (m_deno != "1") //有佈告且存在
                        hasDeno = true;
                }
            }
            // Without a denominator, each radio maps to its plain sub-control, and any price held
            // in m_price is copied into its price or stop field.
            if (!hasDeno)
            {
                try
                {
                    if (radio_type1.IsChecked == true)
                    {
                        m_type = 1;
                        m_uc_type = new Type1(this);
                        if (m_price != "")
                        {
                            (m_uc_type as Type1).textbox_price.Text = m_price;
                        }
                    }
                    else if (radio_type2.IsChecked == true)
                    {
                        m_type = 2;
                        m_uc_type = new Type2(this);
                    }
                    else if (radio_type3.IsChecked == true)
                    {
                        m_type = 3;
                        m_uc_type = new Type3(this);
                        if (m_price != "")
                        {
                            (m_uc_type as Type3).textbox_stopPrice.Text = m_price;
                        }
                    }
                    else if (radio_type4.IsChecked == true)
                    {
                        m_type = 4;
                        // The sub-control is given this box and the symbol. SetTickSize repeats
                        // the symbol assignment on other paths.
                        m_uc_type = new Type4(this);
                        (m_uc_type as Type4).m_symbol = m_symbol;
                        if (m_price != "")
                        {
                            if (btn_buy.IsChecked == true)
                            {
                                (m_uc_type as Type4).textbox_stopPrice.Text = m_price;
                            }
                            else
                            {
                                (m_uc_type as Type4).textbox_stopPrice.Text = m_price;
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    Func.SystemLogger(Define.LogStatus.ERR, this, e.StackTrace);
                }
            }
            else 
            {
                try
                {
                    //有分子分母
                    if (radio_type1.IsChecked == true)
                    {
                        m_type = 12;
                        m_uc_type = new Type1_2(this);
                        (m_uc_type as Type1_2).text_deno.Text = "/" + m_deno;
                        if (m_price != "")
                        {
                            // A saved price such as "2 3/8" fills "2" and "3". A price without a
                            // space throws, and the catch below logs it.
                            string[] pri = m_price.Split(' ');
                            (m_uc_type as Type1_2).textbox_price.Text = pri[0];
                            string[] pri2 = pri[1].Split('/');
                            (m_uc_type as Type1_2).textbox_price2.Text = pri2[0];
                        }
                    }
                    else if (radio_type2.IsChecked == true)
                    {
                        m_type = 2;
                        m_uc_type = new Type2(this);
                    }
                    else if (radio_type3.IsChecked == true)
                    {
                        m_type = 32;
                        m_uc_type = new Type3_2(this);
                        (m_uc_type as Type3_2).text_deno.Text = "/" + m_deno;
                        if (m_price != "")
                        {
                            string[] pri = m_price.Split(' ');
                            (m_uc_type as Type3_2).textbox_stopPrice.Text = pri[0];
                            string[] pri2 = pri[1].Split('/');
                            (m_uc_type as Type3_2).textbox_stopPrice2.Text = pri2[0];
                        }
                    }
                    else if (radio_type4.IsChecked == true)
                    {
                        m_type = 42;
                        m_uc_type = new Type4_2(this);
                        (m_uc_type as Type4_2).m_symbol = m_symbol;
                        (m_uc_type as Type4_2).text_deno1.Text = "/" + m_deno;
                        (m_uc_type as Type4_2).text_deno2.Text = "/" + m_deno;
                        if (m_price != "")
                        {
                            if (btn_buy.IsChecked == true)
                            {
                                // Both the stop price and the limit price get the whole part, but
                                // only the stop field gets the numerator.
                                string[] pri = m_price.Split(' ');
                                (m_uc_type as Type4_2).textbox_stopPrice.Text = pri[0];
                                (m_uc_type as Type4_2).textbox_price.Text = pri[0];
                                string[] pri2 = pri[1].Split('/');
                                (m_uc_type as Type4_2).textbox_stopPrice2.Text = pri2[0];
                            }
                            else
                            {
                                string[] pri = m_price.Split(' ');
                                (m_uc_type as Type4_2).textbox_stopPrice.Text = pri[0];
                                (m_uc_type as Type4_2).textbox_price.Text = pri[0];
                                string[] pri2 = pri[1].Split('/');
                                (m_uc_type as Type4_2).textbox_stopPrice2.Text = pri2[0];
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    Func.SystemLogger(Define.LogStatus.ERR, this, e.StackTrace);
                }
            }
            // The alert logic below runs only after a symbol is set and only in wash-price mode.
            if (m_uc_type != null)
            {
                grid_orderType.Children.Add(m_uc_type);
                // With no symbol there is nothing to order, so the alert and button state are
                // skipped.
                if (m_symbol == "")
                    return;
                if (m_washPrice)
                {
                    // Already agreed in this run or an earlier one: show the notice and leave the
                    // order button enabled.
                    if (m_agree)
                    {
                        text_alert.Visibility = Visibility.Visible;
                        return;
                    }
                    // The dialog is modal and owned by the main window. It reappears on every
                    // rebuild until the user accepts it.
                    AlertWindow aw = new AlertWindow();
                    aw.Owner = Application.Current.MainWindow;
                    aw.ShowDialog();
                    bool? result = aw.DialogResult;
                    // Only an explicit true counts as acceptance. A null result from closing the
                    // window counts as a refusal.
                    if (result.HasValue && aw.DialogResult.Value)
                    {
                        m_agree = true;
                        text_alert.Visibility = Visibility.Visible;
                        // Saved as an app property, so the next constructor starts with m_agree
                        // already true.
                        Func.SetAppProperty("AlreadyAgreeOrderBoxAlert", "1");
                    }
                    else
                    {
                        // On refusal, only the current sub-control's order button is disabled.
                        // Switching kind or symbol rebuilds the sub-control and asks again.
                        text_alert.Visibility = Visibility.Hidden;
                        switch (m_type)
                        {
                            case 1:
                                (m_uc_type as Type1).btn_order.IsEnabled = false;
                                break;
                            case 2:
                                (m_uc_type as Type2).btn_order.IsEnabled = false;
                                break;
                            case 3:
                                (m_uc_type as Type3).btn_order.IsEnabled = false;
                                break;
                            case 4:
                                (m_uc_type as Type4).btn_order.IsEnabled = false;
                                break;
                            case 12:
                                (m_uc_type as Type1_2).btn_order.IsEnabled = false;
                                break;
                            case 32:
                                (m_uc_type as Type3_2).btn_order.IsEnabled = false;
                                break;
                            case 42:
                                (m_uc_type as Type4_2).btn_order.IsEnabled = false;
                                break;
                        }
                    }
                }
                else
                {
                    text_alert.Visibility = Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// Account-mask updates are copied into m_accountDict on the UI thread. Position updates
        /// are copied into positionMap directly on the calling thread. Each update replaces the
        /// whole collection.
        /// </summary>
        private void TradeAPI_OnAccountUpdate(int dataType, string accMask, int itemCount)
        {
            switch (dataType)
            {
                case (int)EnumCTUAPIAccountDataType.ADATA_TYPE_ACC_MASK:
                    // The rebuild is posted to the dispatcher because m_accountDict is read by
                    // NewOrder on the UI thread. itemCount is captured when the update arrives.
                    this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(delegate()
                    {
                        m_accountDict.Clear();
                        if (itemCount > 0)
                        {
                            try
                            {
                                for (int i = 0; i < itemCount; i++)
                                {
                                    ADIAccount data = new ADIAccount();
                                    // Fills data in place for index i. An exception stops the
                                    // loop, so the dictionary keeps only the entries read before
                                    // the failure.
                                    TradeAPI.GetAccountData((int)EnumCTUAPIAccountDataType.ADATA_TYPE_ACC_MASK, i, "", data);
                                    // A repeated account name overwrites the earlier entry, so the
                                    // last item with that name wins.
                                    m_accountDict[data.Account] = data;
                                }
                            }
                            catch (Exception e)
                            {
                                Func.SystemLogger(Define.LogStatus.ERR, this, e.Message);
                            }
                        }
                    }));
                    break;
                case (int)EnumCTUAPIAccountDataType.ADATA_TYPE_ACC_POSITION:
                    // Cleared and refilled on the callback's thread, without going through the
                    // dispatcher.
                    positionMap.Clear();
                    for (int i = 0; i < itemCount; i++)
                    {
                        ADIPosition data = new ADIPosition();
                        TradeAPI.GetAccountData(dataType, i, "", data);
                        string account = data.Account;
                        string symbol = data.Security;
                        string month = data.Month;
                        string side = data.Side.ToString();
                        // Joins account, security, month and side with commas, e.g.
                        // "acct,sec,mon,1".
                        string key = string.Format("{0},{1},{2},{3}", account, symbol, month, side);
                        positionMap[key] = data;
                    }
                    break;
            }
        }

        private void QuoteAPI_OnCommandMsg(int MsgType, int MsgCode, string MsgString)
        {
            if (MsgType == 2 && MsgCode != 0)
            {
            }
        }

        /// <summary>
        /// Picks foreground and background brushes by comparing price with the reference and limit
        /// prices. The first matching check wins, for example with ref 100 and up limit 110, 110
        /// gets the up-limit colours and 105 the up colours.
        /// </summary>
        private void SetTextColor(TextBlock tb, Int64 price, Int64 refprice, Int64 uplimit, Int64 dnlimit)
        {
            // Int64.MinValue marks a missing price, which gets the unchanged colours.
            if (price == Int64.MinValue)
            {
                tb.Foreground = Func.GetResource("OB_FG_Par",null) as SolidColorBrush;
                tb.Background = Func.GetResource("OB_BG_Par", null) as SolidColorBrush;
                return;
            }
            if (price == refprice)
            {
                tb.Foreground = Func.GetResource("OB_FG_Par", null) as SolidColorBrush;
                tb.Background = Func.GetResource("OB_BG_Par", null) as SolidColorBrush;
                return;
            }
            // A limit counts only when it is positive, so a zero limit falls through to the plain
            // up or down checks.
            if (price >= uplimit && uplimit > 0 && uplimit != Int64.MinValue)
            {
                tb.Foreground = Func.GetResource("OB_FG_UpLimit", null) as SolidColorBrush;
                tb.Background = Func.GetResource("OB_BG_UpLimit", null) as SolidColorBrush;
                return;
            }
            if (price > refprice)
            {
                tb.Foreground = Func.GetResource("OB_FG_Up", null) as SolidColorBrush;
                tb.Background = Func.GetResource("OB_BG_Up", null) as SolidColorBrush;
                return;
            }
            // Reached only when the price is below the reference price; a price equal to it
            // returned earlier.
            if (price <= dnlimit && dnlimit > 0 && uplimit != Int64.MinValue)
            {
                tb.Foreground = Func.GetResource("OB_FG_DnLimit", null) as SolidColorBrush;
                tb.Background = Func.GetResource("OB_BG_DnLimit", null) as SolidColorBrush;
                return;
            }
            if (price < refprice)
            {
                tb.Foreground = Func.GetResource("OB_FG_Dn", null) as SolidColorBrush;
                tb.Background = Func.GetResource("OB_BG_Dn", null) as SolidColorBrush;
                return;
            }
        }

        /// <summary>
        /// 新單按鈕
        /// </summary>
        public void NewOrder()
        {
            // Every failure below (missing account, bad quantity text, price split or conversion,
            // or a negative API return) lands in the single catch, which logs it and shows the
            // message.
            try
            {
                string[] ex = m_symbol.Split('.');
                // Symbols starting "TC.S." use the stock order record and command. "TC.F." and
                // "TC.O." use the futures and options ones. A symbol with neither prefix sends
                // nothing and goes straight to the pop-box step.
                if (m_symbol.StartsWith("TC.S."))
                {
                    NOPStock order = new NOPStock();
                    // The account shown in text_account (set by ChangeAccount) picks the record.
                    string account = text_account.Text;
                    // The indexer throws KeyNotFoundException when the shown account is not in the
                    // dictionary, for example before any account-mask update has arrived.
                    ADIAccount real = m_accountDict[account];

                    order.BrokerID = real.BrokerID;
                    order.Account = account;
                    order.Symbol = m_symbol;
                    // Reads the spinner's text rather than its value. Text such as "1.5" or ""
                    // makes Convert.ToInt32 throw.
                    order.OrderQty = Convert.ToInt32(decimalUpDown_qty.Text);

                    string str_strategy = "";
                    // A Tag on the control overrides the Strategy app property, which defaults to
                    // "OrderBox".
                    if (this.Tag != null)
                    {
                        str_strategy = this.Tag.ToString();
                    }
                    else
                    {
                        str_strategy = Func.GetAppProperty("Strategy", "OrderBox").ToString();
                    }
                    order.Strategy = str_strategy;
                    order.UserKey1 = TCoreAPI.Member.MemberID;
                    order.UserKey3 = "OrderTicket";

                    string mmg = "";
                    if (btn_buy.IsChecked == true)
                    {
                        order.Side = (int)EnumSide.SIDE_BUY;
                        mmg = "Buy Qty=" + order.OrderQty;
                    }
                    else
                    {
                        order.Side = (int)EnumSide.SIDE_SELL;
                        mmg = "Sell Qty=" + order.OrderQty;
                    }
                    // Produces compact JSON such as {"MSG":"Buy Qty=5"} for UserKey2.
                    var s1 = new JObject();
                    s1["MSG"] = mmg;
                    order.UserKey2 = s1.ToString(Formatting.None);
                    // m_type decides which sub-control m_uc_type is cast to. Its value and the
                    // sub-control's class are always set together in SetUCType.
                    if (m_type == 1)
                    {
                        order.OrderType = (int)EnumOrderType.ORDTYPE_LIMIT;
                        order.Price = TCoreAPI.Util.ConvertToTrade(m_symbol, (m_uc_type as Type1).textbox_price.Text).ToString();
                    }
                    else if (m_type == 2)
                    {
                        order.OrderType = (int)EnumOrderType.ORDTYPE_MARKET;
                    }
                    else if (m_type == 3)
                    {
                        order.OrderType = (int)EnumOrderType.ORDTYPE_STOP;
                        order.StopPrice = TCoreAPI.Util.ConvertToTrade(m_symbol, (m_uc_type as Type3).textbox_stopPrice.Text).ToString();
                    }
                    else if (m_type == 4) //停損限價
                    {
                        order.OrderType = (int)EnumOrderType.ORDTYPE_STOPLIMIT;
                        order.StopPrice = TCoreAPI.Util.ConvertToTrade(m_symbol, (m_uc_type as Type4).textbox_stopPrice.Text).ToString();
                        order.Price = TCoreAPI.Util.ConvertToTrade(m_symbol, (m_uc_type as Type4).textbox_price.Text).ToString();
                    }
                    else if (m_type == 12) //一般價
                    {
                        order.OrderType = (int)EnumOrderType.ORDTYPE_LIMIT;
                        // Rebuilds the fractional text from the fields: "2" + " " + "3" + "/8"
                        // gives "2 3/8". ConvertToTrade then turns it into the trade price.
                        string tmpPrice = (m_uc_type as Type1_2).textbox_price.Text + " " + (m_uc_type as Type1_2).textbox_price2.Text + (m_uc_type as Type1_2).text_deno.Text;
                        order.Price = TCoreAPI.Util.ConvertToTrade(m_symbol, tmpPrice).ToString();
                    }
                    else if (m_type == 32) //停損超過分母
                    {
                        order.OrderType = (int)EnumOrderType.ORDTYPE_STOP;
                        string tmpPrice = (m_uc_type as Type3_2).textbox_stopPrice.Text + " " + (m_uc_type as Type3_2).textbox_stopPrice2.Text + (m_uc_type as Type3_2).text_deno.Text;
                        order.StopPrice = TCoreAPI.Util.ConvertToTrade(m_symbol, tmpPrice).ToString();
                    }
                    else if (m_type == 42) //停損限價
                    {
                        order.OrderType = (int)EnumOrderType.ORDTYPE_STOPLIMIT;
                        // The stop price uses text_deno1 and the limit price uses text_deno2. Both
                        // labels were set to the same denominator in SetUCType.
                        string tmpStopPrice = (m_uc_type as Type4_2).textbox_stopPrice.Text + " " + (m_uc_type as Type4_2).textbox_stopPrice2.Text + (m_uc_type as Type4_2).text_deno1.Text;
                        string tmpPrice = (m_uc_type as Type4_2).textbox_price.Text + " " + (m_uc_type as Type4_2).textbox_price2.Text + (m_uc_type as Type4_2).text_deno2.Text;
                        order.StopPrice = TCoreAPI.Util.ConvertToTrade(m_symbol, tmpStopPrice).ToString();
                        order.Price = TCoreAPI.Util.ConvertToTrade(m_symbol, tmpPrice).ToString();
                    }

                    //設置要洗價
                    if (m_washPrice)
                    {
                        // The comparison uses raw codes. Market orders match neither branch, so
                        // they never get an ExtCommands value.
                        if (order.OrderType == 2) /// LIMIT
                        {
                            order.ExtCommands = "LimitLocal";
                        }
                        else if (order.OrderType == 3 || order.OrderType == 4) /// STOP, STOPLIMIT
                        {
                            order.ExtCommands = "StopLocal";
                        }
                    }

                    // The command differs between the two branches: the stock command here and
                    // TRADE_NEW_ORDER in the futures and options branch.
                    int ret = TradeAPI.NewOrder2((int)EnumCTUAPICommandType.TRADE_NEW_ORDER_STOCK, order); //大台9攤開為8
                    // A negative return is turned into a readable message and thrown. The catch
                    // below then shows it and keeps the pop box open.
                    if (ret < 0)
                        throw new InvalidOperationException(TCoreAPI.Util.GetNewOrderErrorMsg(ret));
                }
                else if (m_symbol.StartsWith("TC.F.") || m_symbol.StartsWith("TC.O."))
                {
                    // Built exactly like the stock branch, with the futures and options record
                    // type.
                    NOPFutOpt order = new NOPFutOpt();
                    // The account shown in text_account (set by ChangeAccount) picks the record.
                    string account = text_account.Text;
                    ADIAccount real = m_accountDict[account];

                    order.BrokerID = real.BrokerID;
                    order.Account = account;
                    order.Symbol = m_symbol;
                    order.OrderQty = Convert.ToInt32(decimalUpDown_qty.Text);

                    string str_strategy = "";
                    if (this.Tag != null)
                    {
                        str_strategy = this.Tag.ToString();
                    }
                    else
                    {
                        str_strategy = Func.GetAppProperty("Strategy", "OrderBox").ToString();
                    }
                    order.Strategy = str_strategy;
                    order.UserKey1 = TCoreAPI.Member.MemberID;
                    order.UserKey3 = "OrderTicket";

                    string mmg = "";
                    if (btn_buy.IsChecked == true)
                    {
                        order.Side = (int)EnumSide.SIDE_BUY;
                        mmg = "Buy Qty=" + order.OrderQty;
                    }
                    else
                    {
                        order.Side = (int)EnumSide.SIDE_SELL;
                        mmg = "Sell Qty=" + order.OrderQty;
                    }
                    var s1 = new JObject();
                    s1["MSG"] = mmg;
                    order.UserKey2 = s1.ToString(Formatting.None);
                    if (m_type == 1)
                    {
                        order.OrderType = (int)EnumOrderType.ORDTYPE_LIMIT;
                        order.Price = TCoreAPI.Util.ConvertToTrade(m_symbol, (m_uc_type as Type1).textbox_price.Text).ToString();
                    }
                    else if (m_type == 2)
                    {
                        order.OrderType = (int)EnumOrderType.ORDTYPE_MARKET;
                    }
                    else if (m_type == 3)
                    {
                        order.OrderType = (int)EnumOrderType.ORDTYPE_STOP;
                        order.StopPrice = TCoreAPI.Util.ConvertToTrade(m_symbol, (m_uc_type as Type3).textbox_stopPrice.Text).ToString();
                    }
                    else if (m_type == 4) //停損限價
                    {
                        order.OrderType = (int)EnumOrderType.ORDTYPE_STOPLIMIT;
                        order.StopPrice = TCoreAPI.Util.ConvertToTrade(m_symbol, (m_uc_type as Type4).textbox_stopPrice.Text).ToString();
                        order.Price = TCoreAPI.Util.ConvertToTrade(m_symbol, (m_uc_type as Type4).textbox_price.Text).ToString();
                    }
                    else if (m_type == 12) //一般價
                    {
                        order.OrderType = (int)EnumOrderType.ORDTYPE_LIMIT;
                        string tmpPrice = (m_uc_type as Type1_2).textbox_price.Text + " " + (m_uc_type as Type1_2).textbox_price2.Text + (m_uc_type as Type1_2).text_deno.Text;
                        order.Price = TCoreAPI.Util.ConvertToTrade(m_symbol, tmpPrice).ToString();
                    }
                    else if (m_type == 32) //停損超過分母
                    {
                        order.OrderType = (int)EnumOrderType.ORDTYPE_STOP;
                        string tmpPrice = (m_uc_type as Type3_2).textbox_stopPrice.Text + " " + (m_uc_type as Type3_2).textbox_stopPrice2.Text + (m_uc_type as Type3_2).text_deno.Text;
                        order.StopPrice = TCoreAPI.Util.ConvertToTrade(m_symbol, tmpPrice).ToString();
                    }
                    else if (m_type == 42) //停損限價
                    {
                        order.OrderType = (int)EnumOrderType.ORDTYPE_STOPLIMIT;
                        string tmpStopPrice = (m_uc_type as Type4_2).textbox_stopPrice.Text + " " + (m_uc_type as Type4_2).textbox_stopPrice2.Text + (m_uc_type as Type4_2).text_deno1.Text;
                        string tmpPrice = (m_uc_type as Type4_2).textbox_price.Text + " " + (m_uc_type as Type4_2).textbox_price2.Text + (m_uc_type as Type4_2).text_deno2.Text;
                        order.StopPrice = TCoreAPI.Util.ConvertToTrade(m_symbol, tmpStopPrice).ToString();
                        order.Price = TCoreAPI.Util.ConvertToTrade(m_symbol, tmpPrice).ToString();
                    }

                    //設置要洗價
                    if (m_washPrice)
                    {
                        if (order.OrderType == 2) /// LIMIT
                        {
                            order.ExtCommands = "LimitLocal";
                        }
                        else if (order.OrderType == 3 || order.OrderType == 4) /// STOP, STOPLIMIT
                        {
                            order.ExtCommands = "StopLocal";
                        }
                    }

                    // Same conversion of negative returns as the stock branch.
                    int ret = TradeAPI.NewOrder2((int)EnumCTUAPICommandType.TRADE_NEW_ORDER, order); //大台9攤開為8
                    if (ret < 0)
                        throw new InvalidOperationException(TCoreAPI.Util.GetNewOrderErrorMsg(ret));
                }

                // Inside the try, so a pop box is closed only when building and sending the order
                // raised no exception and the trade API took it. On failure it stays open with the
                // user's input, and the failure is shown.
                if (m_isPopBox && PopWindow.self != null)
                {
                    // A closed pop box stops listening, so hidden boxes do not react to later
                    // account or symbol changes.
                    Func.UnRegisterMessage(this, "ChangeAccount");
                    Func.UnRegisterMessage(this, "ChangeSymbol");
                    Func.UnRegisterMessage(this, "OrderBox_FindSymbol");

                    // Removing this box from the shared PopWindow grid lets the next pop box be
                    // placed in it.
                    PopWindow.self.myGrid.Children.Clear();
                    PopWindow.self.Hide();
                }
            }
            catch (Exception e)
            {
                Func.SystemLogger(Define.LogStatus.ERR, this, e.StackTrace);
                // Shows the exception message in a modal dialog owned by this control's window,
                // with the "no" button hidden.
                new TCoreAPI.DialogWindow(false) { Owner = Window.GetWindow(this), txtBlock1 = { Text = e.Message }, btn_no = { Visibility = Visibility.Collapsed } }.ShowDialog();
            }
        }
    }
}
