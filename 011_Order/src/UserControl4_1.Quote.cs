// UserControl4_1 (the other version of the position panel): its quote connection, the quote
// handler that keeps its rows' prices live, and the message of a refused close order.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using I4Framework;
using TCoreAPI;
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
        /// A quote of one symbol (stock, future or option record), through PositionQuote.Deliver into
        /// Common.positionDatas2, with this version's CalculatePL and SendTotalPLToMargin.
        /// </summary>
        private void OnQuote(object QuoteData, int SecurityType)
        {
            PositionQuote.Deliver(QuoteData, Common.positionDatas2, dict_quoteData, QuoteAPI, subscribedSymbols, CalculatePL, SendTotalPLToMargin,
                er => Func.SystemLogger(LogStatus.ERROR, this, er.Message + Environment.NewLine + er.StackTrace));
        }

        /// <summary>
        /// A negative NewOrder2 return code of a futures/options close order: its localized message
        /// is logged and shown in a modal dialog together with the symbol's name. The dialog is
        /// shown through the dispatcher, so close-all goes on sending the rest first.
        /// </summary>
        private void ShowNewOrderError(int nRetCode, string symbol)
        {
            string symbol_name = Util.GetSymbolName(symbol);
            string msg = Util.GetNewOrderErrorMsg(nRetCode);
            Func.SystemLogger(LogStatus.DEBUG, this, "[New Order] error message = " + msg + " symbol = " + symbol);
            Dispatcher.BeginInvoke(new Action(() =>
            {
                TCoreAPI.DialogWindow dw = new TCoreAPI.DialogWindow(6) { Owner = Prop.MainWindow };
                dw.text1.Text = msg + Environment.NewLine + "(" + symbol_name + ")";
                dw.ShowDialog();
            }));
        }
    }
}
