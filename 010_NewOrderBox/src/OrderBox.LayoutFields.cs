using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using TCQuoteWrapperAPILib;
using I4Framework;

namespace NewOrderBox
{
    /// <summary>
    /// The element fields of the layout that InitializeComponent (OrderBox.Layout.xaml.cs) builds in
    /// code, and the quote-subscription, button-state and symbol-lookup helpers the other parts call.
    /// </summary>
    public partial class OrderBox
    {
        #region Layout fields
        private bool _contentLoaded;

        internal TextBox textBox_accountname;
        internal ComboBox combobox_account;
        internal Image lockimage;
        internal AutoCompleteBox textBox_contract;
        internal Border border;

        internal Grid grid_quote;
        internal Button btn_buyMarket;
        internal Button btn_sellMarket;
        internal Border border_bidVolume1, border_bid1, border_ask1, border_askVolume1;
        internal Border border_bidVolume2, border_bid2, border_ask2, border_askVolume2;
        internal Border border_bidVolume3, border_bid3, border_ask3, border_askVolume3;
        internal Border border_bidVolume4, border_bid4, border_ask4, border_askVolume4;
        internal Grid grid_lastFive;

        internal TextBlock text_PositionEffect;
        internal ComboBox combobox_PositionEffect;
        internal Grid grid_position;
        internal ComboBox combobox_OrderType;
        internal ComboBox combobox_TimeInForce;

        internal Grid grid_price;
        internal Button btn_priceList1;
        internal TextBox textBox_price_market;
        internal TextBox textBox_price;
        internal Xceed.Wpf.Toolkit.ButtonSpinner buttonSpinner_price;
        internal Grid grid_tick;
        internal Xceed.Wpf.Toolkit.IntegerUpDown intUpDown_tick;
        internal Grid grid_stopPrice;
        internal TextBlock text_stopPrice;
        internal Button btn_priceList2;
        internal TextBox textBox_stopPrice;
        internal Xceed.Wpf.Toolkit.ButtonSpinner buttonSpinner_stopPrice;
        internal Grid grid_marketPrice;
        internal TextBox textBox_marketPrice;
        internal Xceed.Wpf.Toolkit.ButtonSpinner buttonSpinner_marketPrice;
        internal Grid grid_limitPrice;
        internal Button btn_priceList3;
        internal TextBox textBox_limitPrice;
        internal Xceed.Wpf.Toolkit.ButtonSpinner buttonSpinner_limitPrice;

        internal TextBlock text_qty;
        internal Xceed.Wpf.Toolkit.IntegerUpDown intUpDown_qty;
        internal StackPanel stackPanel_iceberg;
        internal Xceed.Wpf.Toolkit.IntegerUpDown intUpDown_disclose;
        internal Grid grid_stopLossProfit;
        internal CheckBox checkBox_stopLoss;
        internal Xceed.Wpf.Toolkit.IntegerUpDown intUpDown_stopLoss;
        internal CheckBox checkBox_stopProfit;
        internal Xceed.Wpf.Toolkit.IntegerUpDown intUpDown_stopProfit;
        internal Button btn_buy;
        internal Button btn_sell;

        internal Grid grid_msg;
        internal StackPanel stackPanel_msg1;
        internal TextBlock text_endDate;
        internal TextBlock text_leftday;
        internal StackPanel stackPanel_msg2;
        internal TextBlock text_delta;

        internal TextBlock text_price1, text_price2, text_price3, text_price4, text_price5;
        internal Border border_price1, border_price2, border_price3, border_price4, border_price5;
        internal Popup floatingTip;
        #endregion

        #region Quote subscriptions
        /// <summary>
        /// Thread body of UnSubAll: drops every symbol this box still has subscribed.
        /// </summary>
        private void CloseQuoteSocket()
        {
            foreach (string symbol in m_list_subSymbol.ToList())
            {
                UnSubSymbol(symbol);
            }
            m_list_subSymbol.Clear();
        }

        /// <summary>
        /// Thread body of UnSubProduct for the order symbol.
        /// </summary>
        private void UnSubProductSymbol()
        {
            UnSubSymbol(orderData.Symbol);
        }

        /// <summary>
        /// Thread body of UnSubProduct for the underlying.
        /// </summary>
        private void UnSubProductSymbolUnderlying()
        {
            UnSubSymbol(symbol_underlying);
        }

        /// <summary>
        /// Undoes SubProduct/SubFive for one symbol: its quote stream, and for an option also its
        /// greeks. The security type follows the symbol prefix (TC.S., TC.F., TC.O.).
        /// </summary>
        private void UnSubSymbol(string symbol)
        {
            if (QuoteAPI == null || String.IsNullOrEmpty(symbol))
            {
                return;
            }
            SecurityType securityType = symbol.StartsWith("TC.S.") ? SecurityType.stStock
                : symbol.StartsWith("TC.O.") ? SecurityType.stOption : SecurityType.stFutures;
            QuoteAPI.UnSubscribeQuote(symbol, securityType, DataType.dtQuote);
            if (securityType == SecurityType.stOption)
            {
                QuoteAPI.UnSubscribeQuote(symbol, securityType, DataType.dtOptionGreeks);
            }
        }
        #endregion

        #region Quote-driven state
        /// <summary>
        /// |delta| at or below min_delta: buying and selling are blocked and the delta line shows
        /// the value.
        /// </summary>
        private void set_buyordersell_disable()
        {
            btn_buy.IsEnabled = false;
            btn_sell.IsEnabled = false;
            btn_buyMarket.IsEnabled = false;
            btn_sellMarket.IsEnabled = false;
            ShowMaxDelta();
        }

        /// <summary>
        /// Delta back above min_delta: the market buttons come back, buy and sell follow the
        /// position-effect rule again, and the delta line is hidden.
        /// </summary>
        private void set_buyordersell_enable()
        {
            btn_buyMarket.IsEnabled = true;
            btn_sellMarket.IsEnabled = true;
            combobox_PositionEffect_SelectionChanged(null, null);
            HideMaxDelta();
        }
        #endregion

        #region Symbol lookup
        /// <summary>
        /// Fills symbolList (the contract box's drop-down) with the symbols the quote server
        /// finds for keyword, each answered as "symbol,name".
        /// </summary>
        private void DoSymbolLookup(string keyword)
        {
            ClearSymbolList();
            if (QuoteAPI == null || String.IsNullOrWhiteSpace(keyword))
            {
                return;
            }
            foreach (string entry in QuoteAPI.SymbolLookup(0, keyword.Trim(), false))
            {
                int comma = entry.IndexOf(',');
                SymbolLookupData item = new SymbolLookupData();
                item.ID = comma < 0 ? entry : entry.Substring(0, comma);
                item.Name = comma < 0 ? entry : entry.Substring(comma + 1);
                symbolList.Add(item);
            }
        }
        #endregion
    }
}
