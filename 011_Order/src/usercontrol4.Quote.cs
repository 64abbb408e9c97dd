// UserControl4 (position panel): the filter that decides which of the order manager's positions the
// grid shows, and the quote handler that keeps the shown rows' prices and P&L live.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Threading;
using I4Framework;

namespace Order
{
    public partial class UserControl4
    {
        /// <summary>Symbols whose quotes and greeks this panel's connection has subscribed.</summary>
        private readonly HashSet<string> subscribedSymbols = new HashSet<string>();

        /// <summary>
        /// Rebuilds Common.positionDatas from Common.list_all_position: rows shown by the order
        /// manager (IsShow), of the accounts listed for this panel's groupID (all when the list is
        /// unknown), passing the product, account and currency funnels (an empty funnel passes
        /// everything). A list_symbol given (TargetSymbolList, OrderManager_SetFilter) becomes the
        /// product funnel's selection; null keeps it. Rows new to the grid get their symbols
        /// subscribed and any quote or greeks already received replayed into them.
        /// </summary>
        private void SetFilter(List<String> list_symbol)
        {
            if (list_symbol != null)
            {
                list_filter_symbol.Clear();
                foreach (string symbol in list_symbol)
                {
                    if (symbol != "" && !list_filter_symbol.Contains(symbol))
                    {
                        list_filter_symbol.Add(symbol);
                    }
                }
            }

            // The grid's collection belongs to the UI thread, and this is reached from message
            // handlers and timers too.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() =>
            {
                try
                {
                    btn_clearFilter.Visibility = list_filter_symbol.Count + list_filter_brokerAcc.Count + list_filter_currency.Count > 0
                        ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;

                    List<String> showAcc;
                    Common.dict_groupID_showAcc.TryGetValue(this.groupID, out showAcc);

                    List<PositionData> rows = Common.list_all_position.ToList().Where(p =>
                        p.IsShow
                        && (showAcc == null || showAcc.Contains(p.BrokerID + "-" + p.Account))
                        && (list_filter_symbol.Count == 0 || list_filter_symbol.Contains(p.Symbol))
                        && (list_filter_brokerAcc.Count == 0 || list_filter_brokerAcc.Contains(p.BrokerID + "-" + p.Account))
                        && (list_filter_currency.Count == 0 || list_filter_currency.Contains(p.CurrencyToClient))).ToList();

                    for (int i = Common.positionDatas.Count - 1; i >= 0; i--)
                    {
                        if (!rows.Contains(Common.positionDatas[i]))
                        {
                            Common.positionDatas.RemoveAt(i);
                        }
                    }

                    foreach (PositionData pdata in rows)
                    {
                        if (!Common.positionDatas.Contains(pdata))
                        {
                            Common.positionDatas.Add(pdata);
                            UseQuoteData(pdata);
                            UseQuoteDataGreeks(pdata);
                        }
                        // Rows shown before the connection was up are subscribed now.
                        PositionQuote.Subscribe(QuoteAPI, subscribedSymbols, pdata.Symbol);
                        PositionQuote.Subscribe(QuoteAPI, subscribedSymbols, pdata.Future);
                    }
                }
                catch (Exception ex)
                {
                    I4Framework.Func.SystemLogger(Define.LogStatus.FAIL, this, ex.Message + Environment.NewLine + ex.StackTrace);
                }
            }));
        }

        /// <summary>
        /// A quote of one symbol (stock, future or option record), through PositionQuote.Deliver into
        /// the shown rows (Common.positionDatas).
        /// </summary>
        private void OnQuote(Object QuoteData, int SecurityType)
        {
            PositionQuote.Deliver(QuoteData, Common.positionDatas, dict_quoteData, QuoteAPI, subscribedSymbols, CalculatePL, SendTotalPLToMargin,
                ex => I4Framework.Func.SystemLogger(Define.LogStatus.FAIL, this, ex.Message + Environment.NewLine + ex.StackTrace));
        }
    }
}
