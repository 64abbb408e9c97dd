// UserControl4_1 (the other version of the position panel): its quote connection and the quote
// handler that keeps its rows' prices live.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using I4Framework;
using TCQuoteWrapperAPILib;
using static I4Framework.Define;

namespace Order
{
    public partial class UserControl4_1
    {
        /// <summary>Symbols whose quotes and greeks this panel's connection has subscribed.</summary>
        private readonly HashSet<string> subscribedSymbols = new HashSet<string>();

        /// <summary>
        /// Opens the panel's quote connection (run on its own thread by the constructor), attaches
        /// both quote events, and keeps the symbols of Common.positionDatas2 subscribed: the rows
        /// there now, and every row added later, which also gets any quote or greeks already
        /// received replayed into it.
        /// </summary>
        private void ConnectQuoteAPI()
        {
            try
            {
                QuoteAPI = TCoreAPI.Quote.Conn();
                QuoteAPI.OnCommandMsg += new _ITCQuoteAPIExEvents_OnCommandMsgEventHandler(QuoteAPI_OnCommandMsg);
                QuoteAPI.OnQuoteData += new _ITCQuoteAPIExEvents_OnQuoteDataEventHandler(QuoteAPI_OnQuoteData);

                Dispatcher.BeginInvoke(new Action(() =>
                {
                    Common.positionDatas2.CollectionChanged += positionDatas2_CollectionChanged;
                    foreach (PositionData pd in Common.positionDatas2)
                    {
                        PositionQuote.Subscribe(QuoteAPI, subscribedSymbols, pd.Symbol);
                    }
                }));
            }
            catch (Exception er)
            {
                Func.SystemLogger(LogStatus.ERROR, this, er.Message + Environment.NewLine + er.StackTrace);
            }
        }

        private void positionDatas2_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems == null)
            {
                return;
            }
            foreach (PositionData pd in e.NewItems)
            {
                PositionQuote.Subscribe(QuoteAPI, subscribedSymbols, pd.Symbol);
                PositionQuote.Subscribe(QuoteAPI, subscribedSymbols, pd.Future);
                UseQuoteData(pd);
                UseQuoteDataGreeks(pd);
            }
        }

        /// <summary>
        /// A quote of one symbol (stock, future or option record), kept for rows added later. Every
        /// row of the symbol takes the prices, option rows on it as underlying take it as the
        /// underlying price, and the rows' P&amp;L and the accounts' totals go through this
        /// version's CalculatePL and SendTotalPLToMargin.
        /// </summary>
        private void OnQuote(object QuoteData, int SecurityType)
        {
            try
            {
                PositionQuote quote = PositionQuote.Read(QuoteData);
                if (quote == null || quote.Symbol == "")
                {
                    return;
                }

                dict_quoteData.TryAdd(quote.Symbol, QuoteData);

                HashSet<string> accounts = new HashSet<string>();
                foreach (PositionData pd in Common.positionDatas2.ToList())
                {
                    try
                    {
                        if (pd.Symbol == quote.Symbol)
                        {
                            if (pd.QuoteData == null)
                            {
                                pd.QuoteData = QuoteData;
                            }
                            quote.ApplyTo(pd);
                            CalculatePL(pd);
                            accounts.Add(pd.BrokerID + "-" + pd.Account);
                            PositionQuote.Subscribe(QuoteAPI, subscribedSymbols, pd.Future);
                            object underlying;
                            if (!String.IsNullOrEmpty(pd.Future) && dict_quoteData.TryGetValue(pd.Future, out underlying))
                            {
                                PositionQuote.Read(underlying)?.ApplyAsUnderlying(pd);
                            }
                        }
                        if (pd.Future == quote.Symbol)
                        {
                            quote.ApplyAsUnderlying(pd);
                        }
                    }
                    catch (Exception er)
                    {
                        Func.SystemLogger(LogStatus.ERROR, this, er.Message + Environment.NewLine + er.StackTrace);
                    }
                }

                foreach (string broker_acc in accounts)
                {
                    SendTotalPLToMargin(broker_acc);
                }
            }
            catch (Exception er)
            {
                Func.SystemLogger(LogStatus.ERROR, this, er.Message + Environment.NewLine + er.StackTrace);
            }
        }
    }
}
