/*
 * Turns quote-feed callbacks into display and order-entry state for one order box. Option greeks
 * and quotes for stocks, futures and options are each formatted into strings and copied into
 * orderData, symbolData and fiveData. A raw price equal to long.MinValue is treated as absent and
 * shown as an empty string. Any other price is formatted by Util.ConvertToDisplay for its symbol.
 * Control-state changes, such as buy/sell enabling, expiry colouring and setting a default price,
 * are queued on the control's Dispatcher rather than run inline. Option quotes also manage
 * subscriptions through the shared m_list_subSymbol: they drop stale option symbols and subscribe
 * once to the underlying.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using System.Threading;
using System.Windows.Threading;
using System.Security.Cryptography;


using System.Xml.Serialization;

using TCoreAPI;

using I4Framework;


namespace NewOrderBox
{
    /// <summary>
    /// Interaction logic for OrderBox.xaml
    /// </summary>
    public partial class OrderBox : UserControl
    {
        #region 報價
        /// <summary>
        /// Single handler for the quote API's data event. DataType chooses between greeks and
        /// quotes, and for quotes SecurityType chooses the branch and the concrete type QuoteData
        /// is cast to. Other data types, and quote security types other than stock, futures and
        /// option, pass through with no effect.
        /// </summary>
        private void QuoteAPI_OnQuoteData(int SecurityType, int DataType, object QuoteData)
        {
            // Any exception below, for example a failed cast when QuoteData does not match the
            // announced type, is caught at the bottom and logged. The rest of that update is
            // skipped, and the event source never sees the error.
            try
            {
                if (DataType == (int)TCQuoteWrapperAPILib.DataType.dtOptionGreeks)
                {
                    TCQuoteWrapperAPILib.OptionGreeks ogData = (TCQuoteWrapperAPILib.OptionGreeks)QuoteData;
                    // Greeks are applied only when they belong to the symbol loaded in the order
                    // box; greeks for any other symbol are ignored.
                    if (ogData.Symbol == orderData.Symbol)
                    {
                        // The raw long is divided by 10,000,000,000 and rounded to two places,
                        // then a percent sign is appended. For example, a raw 253400000000 gives
                        // 25.34 and shows as "25.34%". A raw long.MinValue shows as "0%".
                        string IV = (ogData.ImpVol == long.MinValue) ? "0%" : string.Format("{0:F2}", Math.Round((decimal)ogData.ImpVol / 10000000000m, 2)) + "%";
                        // Delta is divided by a further 100 and keeps four decimals. For example,
                        // raw 1234500000000 / 10^10 = 123.45, then / 100 = 1.2345, shown as
                        // "1.2345". A missing delta becomes "0", which later parses to zero.
                        string Delta = (ogData.Delta == long.MinValue) ? "0" : string.Format("{0:F4}", Math.Round((decimal)ogData.Delta / 10000000000m / 100m, 4));
                        // Gamma has no extra division. For example, raw 123456789 / 10^10 =
                        // 0.0123456789, which rounds to four places and shows as "0.0123". A
                        // missing gamma becomes "0".
                        string Gamma = (ogData.Gamma == long.MinValue) ? "0" : string.Format("{0:F4}", Math.Round((decimal)ogData.Gamma / 10000000000m, 4));

                        // The formatted strings are stored on orderData, not the raw numbers.
                        orderData.IV = IV;
                        orderData.Delta = Delta;
                        orderData.Gamma = Gamma;

                        // Buy/sell gating applies only to m_symbol values starting with "TC.O.".
                        // It also runs only when the delta string changes, so repeated identical
                        // greeks do not queue another dispatcher call on every tick. m_delta holds
                        // the last string acted on.
                        if (m_symbol.StartsWith("TC.O.") && m_delta != Delta)
                        {
                            m_delta = Delta;

                            // The value is parsed back from the string just formatted. If parsing
                            // fails, dDelta stays 0 and is treated as a near-zero delta below.
                            double dDelta = 0;
                            double.TryParse(Delta, out dDelta);

                            // An absolute delta at or below min_delta queues
                            // set_buyordersell_disable; anything larger queues
                            // set_buyordersell_enable. Both run at ContextIdle priority, after
                            // pending higher-priority UI work. For example, with min_delta at
                            // 0.05, "-0.0300" disables and "0.1200" enables.
                            if (Math.Abs(dDelta) <= min_delta)
                                this.Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new ThreadStart(set_buyordersell_disable));
                            else
                                this.Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new ThreadStart(set_buyordersell_enable));
                        }
                    }
                }
                else if (DataType == (int)TCQuoteWrapperAPILib.DataType.dtQuote)
                {
                    // The cast to SecurityType decides which concrete quote class each case casts
                    // QuoteData to. A mismatch throws and ends up in the outer catch.
                    switch ((TCQuoteWrapperAPILib.SecurityType)SecurityType)
                    {
                        #region 報價Event - 股票
                        // In the stock branch, unlike futures and options, the volumes sent to
                        // orderData and fiveData are divided by 100.
                        case TCQuoteWrapperAPILib.SecurityType.stStock:  //stStock報價Event - 股票
                            {
                                TCQuoteWrapperAPILib.QuoteDataStock stock = (TCQuoteWrapperAPILib.QuoteDataStock)QuoteData;
                                // The raw, unformatted long prices for m_symbol are kept in
                                // m_tradingPrice, m_bid and m_ask. This test uses m_symbol, a
                                // separate field from the orderData.Symbol checked further down.
                                if (m_symbol == stock.Symbol)
                                {
                                    m_tradingPrice = stock.TradingPrice;
                                    m_bid = stock.Bid;
                                    m_ask = stock.Ask;
                                }

                                #region 各種價量數據處理
                                // Every price follows the same rule. long.MinValue gives an empty
                                // string, and any other value is formatted by
                                // Util.ConvertToDisplay for this quote's symbol.
                                string ask = (stock.Ask == long.MinValue) ? "" : Util.ConvertToDisplay(stock.Symbol, stock.Ask);
                                string bid = (stock.Bid == long.MinValue) ? "" : Util.ConvertToDisplay(stock.Symbol, stock.Bid);
                                string tradingprice = (stock.TradingPrice == long.MinValue) ? "" : Util.ConvertToDisplay(stock.Symbol, stock.TradingPrice);
                                string referenceprice = (stock.ReferencePrice == long.MinValue) ? "" : Util.ConvertToDisplay(stock.Symbol, stock.ReferencePrice);
                                string openingprice = (stock.OpeningPrice == long.MinValue) ? "" : Util.ConvertToDisplay(stock.Symbol, stock.OpeningPrice);
                                string highprice = (stock.HighPrice == long.MinValue) ? "" : Util.ConvertToDisplay(stock.Symbol, stock.HighPrice);
                                string lowprice = (stock.LowPrice == long.MinValue) ? "" : Util.ConvertToDisplay(stock.Symbol, stock.LowPrice);
                                string yclosedprice = (stock.YClosedPrice == long.MinValue) ? "" : Util.ConvertToDisplay(stock.Symbol, stock.YClosedPrice);
                                string upperlimitprice = (stock.UpperLimitPrice == long.MinValue) ? "" : Util.ConvertToDisplay(stock.Symbol, stock.UpperLimitPrice);
                                string lowerlimitprice = (stock.LowerLimitPrice == long.MinValue) ? "" : Util.ConvertToDisplay(stock.Symbol, stock.LowerLimitPrice);

                                // Trade quantity uses a different missing test: any negative value
                                // shows as empty, not only long.MinValue.
                                string tradequantity = (stock.TradeQuantity < 0) ? "" : stock.TradeQuantity.ToString();
                                string tradevolume = (stock.TradeVolume == long.MinValue) ? "" : stock.TradeVolume.ToString();
                                string ytradevolume = (stock.YTradeVolume == long.MinValue) ? "" : stock.YTradeVolume.ToString();

                                // Depth levels one to four on each side are blanked by the same
                                // long.MinValue rule as the top-of-book prices.
                                string bid1 = (stock.Bid1 == long.MinValue) ? "" : Util.ConvertToDisplay(stock.Symbol, stock.Bid1);
                                string bid2 = (stock.Bid2 == long.MinValue) ? "" : Util.ConvertToDisplay(stock.Symbol, stock.Bid2);
                                string bid3 = (stock.Bid3 == long.MinValue) ? "" : Util.ConvertToDisplay(stock.Symbol, stock.Bid3);
                                string bid4 = (stock.Bid4 == long.MinValue) ? "" : Util.ConvertToDisplay(stock.Symbol, stock.Bid4);
                                string ask1 = (stock.Ask1 == long.MinValue) ? "" : Util.ConvertToDisplay(stock.Symbol, stock.Ask1);
                                string ask2 = (stock.Ask2 == long.MinValue) ? "" : Util.ConvertToDisplay(stock.Symbol, stock.Ask2);
                                string ask3 = (stock.Ask3 == long.MinValue) ? "" : Util.ConvertToDisplay(stock.Symbol, stock.Ask3);
                                string ask4 = (stock.Ask4 == long.MinValue) ? "" : Util.ConvertToDisplay(stock.Symbol, stock.Ask4);
                                // Volumes are copied as plain ints with no missing-value check.
                                // Later code decides whether to show each one by looking at the
                                // matching price string.
                                int bidVolume = stock.BidVolume;
                                int bidVolume1 = stock.BidVolume1;
                                int bidVolume2 = stock.BidVolume2;
                                int bidVolume3 = stock.BidVolume3;
                                int bidVolume4 = stock.BidVolume4;
                                int askVolume = stock.AskVolume;
                                int askVolume1 = stock.AskVolume1;
                                int askVolume2 = stock.AskVolume2;
                                int askVolume3 = stock.AskVolume3;
                                int askVolume4 = stock.AskVolume4;

                                // getColorType receives a mode flag, the price, and the reference,
                                // upper-limit and lower-limit prices, and returns an int code. Of
                                // these results, only BidColor, AskColor and TradeColor are copied
                                // into orderData in this method.
                                int BidColor = getColorType(1, stock.Bid, stock.ReferencePrice, stock.UpperLimitPrice, stock.LowerLimitPrice);
                                int AskColor = getColorType(1, stock.Ask, stock.ReferencePrice, stock.UpperLimitPrice, stock.LowerLimitPrice);
                                int TradeColor = getColorType(1, stock.TradingPrice, stock.ReferencePrice, stock.UpperLimitPrice, stock.LowerLimitPrice);
                                // This is the only call in each branch made with mode 0 instead of
                                // 1.
                                int Color_TradingPrice = getColorType(0, stock.TradingPrice, stock.ReferencePrice, stock.UpperLimitPrice, stock.LowerLimitPrice);
                                int Color_OpeningPrice = getColorType(1, stock.OpeningPrice, stock.ReferencePrice, stock.UpperLimitPrice, stock.LowerLimitPrice);
                                int Color_HighPrice = getColorType(1, stock.HighPrice, stock.ReferencePrice, stock.UpperLimitPrice, stock.LowerLimitPrice);
                                int Color_LowPrice = getColorType(1, stock.LowPrice, stock.ReferencePrice, stock.UpperLimitPrice, stock.LowerLimitPrice);
                                int Color_YClosedPrice = getColorType(1, stock.YClosedPrice, stock.ReferencePrice, stock.UpperLimitPrice, stock.LowerLimitPrice);
                                int Color_UpperLimitPrice = getColorType(1, stock.UpperLimitPrice, stock.ReferencePrice, stock.UpperLimitPrice, stock.LowerLimitPrice);
                                int Color_LowerLimitPrice = getColorType(1, stock.LowerLimitPrice, stock.ReferencePrice, stock.UpperLimitPrice, stock.LowerLimitPrice);


                                // Change is shown as a down or up triangle followed by the display
                                // form of its absolute value, so a negative change never shows a
                                // minus sign. Zero and missing both produce an empty string.
                                string strChange = "";
                                if (stock.Change != long.MinValue)
                                    if (stock.Change < 0)
                                        strChange = "▼" + Util.ConvertToDisplay(stock.Symbol, Math.Abs(stock.Change));
                                    else if (stock.Change > 0)
                                        strChange = "▲" + Util.ConvertToDisplay(stock.Symbol, stock.Change);
                                    else
                                        strChange = "";

                                // Percent change stays "0.00%" when either change or reference is
                                // missing.
                                string strChangePercent = "0.00%";
                                if (stock.Change != long.MinValue && stock.ReferencePrice != long.MinValue)
                                {
                                    // A zero reference shows a full-width dash rather than
                                    // dividing by zero. Otherwise the result is change / reference
                                    // * 100 with two decimals and its sign kept. For example,
                                    // change 150 with reference 10000 gives "1.50%", and change
                                    // -150 gives "-1.50%".
                                    if (stock.ReferencePrice == 0)
                                        strChangePercent = "－";
                                    else
                                        strChangePercent = string.Format("{0:0.00}%", (((double)stock.Change / (double)stock.ReferencePrice) * 100));
                                }
                                #endregion
                                // The underlying's trade price is captured before the order-symbol
                                // test. A stock that is both the underlying and the order symbol
                                // therefore updates both.
                                if (stock.Symbol == symbol_underlying)
                                {
                                    price_underlying = tradingprice;
                                }

                                // Everything in this block runs only for the symbol loaded in the
                                // order box. A quote for any other stock affects only the m_symbol
                                // fields and price_underlying above.
                                if (orderData.Symbol == stock.Symbol)
                                {
                                    #region 回MAIN 5檔價量數據
                                    // fiveData receives depth levels one to four on each side; the
                                    // top level is sent to orderData instead.
                                    fiveData.Bid1 = bid1;
                                    fiveData.Bid2 = bid2;
                                    fiveData.Bid3 = bid3;
                                    fiveData.Bid4 = bid4;
                                    fiveData.Ask1 = ask1;
                                    fiveData.Ask2 = ask2;
                                    fiveData.Ask3 = ask3;
                                    fiveData.Ask4 = ask4;
                                    // Integer division by 100 drops the remainder. For example, a
                                    // raw 1234 becomes 12, and anything under 100 becomes 0.
                                    fiveData.BidVolume1 = bidVolume1 / 100;
                                    fiveData.BidVolume2 = bidVolume2 / 100;
                                    fiveData.BidVolume3 = bidVolume3 / 100;
                                    fiveData.BidVolume4 = bidVolume4 / 100;
                                    fiveData.AskVolume1 = askVolume1 / 100;
                                    fiveData.AskVolume2 = askVolume2 / 100;
                                    fiveData.AskVolume3 = askVolume3 / 100;
                                    fiveData.AskVolume4 = askVolume4 / 100;
                                    #endregion

                                    #region 回MAIN 委託報價
                                    orderData.Bid = bid;
                                    orderData.Ask = ask;
                                    // Top-of-book volumes are also divided by 100 here, while
                                    // symbolData below receives the undivided values.
                                    orderData.BidVolume = stock.BidVolume / 100;
                                    orderData.AskVolume = stock.AskVolume / 100;
                                    orderData.TradingPrice = tradingprice;

                                    orderData.ReferencePrice = referenceprice;
                                    orderData.OpeningPrice = openingprice;
                                    orderData.HighPrice = highprice;
                                    orderData.LowPrice = lowprice;
                                    orderData.UpperLimitPrice = upperlimitprice;
                                    orderData.LowerLimitPrice = lowerlimitprice;

                                    // The bid, ask and trade colours come from getColorType. The
                                    // upper and lower limit colours are the fixed codes 3 and 4
                                    // whatever the price.
                                    orderData.ColorBid = BidColor;
                                    orderData.ColorAsk = AskColor;
                                    orderData.ColorTrade = TradeColor;
                                    orderData.ColorUpper = 3;
                                    orderData.ColorLower = 4;
                                    #endregion

                                    #region 回MAIN 右方報價單數據
                                    // A depth price that displays as "-" is blanked for the
                                    // right-hand panel. The top bid and ask are copied exactly as
                                    // formatted.
                                    symbolData.Bid = bid;
                                    symbolData.Bid1 = (bid1 == "-") ? "" : bid1;
                                    symbolData.Bid2 = (bid2 == "-") ? "" : bid2;
                                    symbolData.Bid3 = (bid3 == "-") ? "" : bid3;
                                    symbolData.Bid4 = (bid4 == "-") ? "" : bid4;
                                    symbolData.Ask = ask;
                                    symbolData.Ask1 = (ask1 == "-") ? "" : ask1;
                                    symbolData.Ask2 = (ask2 == "-") ? "" : ask2;
                                    symbolData.Ask3 = (ask3 == "-") ? "" : ask3;
                                    symbolData.Ask4 = (ask4 == "-") ? "" : ask4;

                                    symbolData.BidVolume = bidVolume.ToString();
                                    // A depth volume is shown only when its price is present. An
                                    // empty or "-" price blanks the volume as well, so the volume
                                    // at an absent level is hidden.
                                    symbolData.BidVolume1 = (bid1 == "" || bid1 == "-") ? "" : bidVolume1.ToString();
                                    symbolData.BidVolume2 = (bid2 == "" || bid2 == "-") ? "" : bidVolume2.ToString();
                                    symbolData.BidVolume3 = (bid3 == "" || bid3 == "-") ? "" : bidVolume3.ToString();
                                    symbolData.BidVolume4 = (bid4 == "" || bid4 == "-") ? "" : bidVolume4.ToString();
                                    symbolData.AskVolume = askVolume.ToString();
                                    symbolData.AskVolume1 = (ask1 == "" || ask1 == "-") ? "" : askVolume1.ToString();
                                    symbolData.AskVolume2 = (ask2 == "" || ask2 == "-") ? "" : askVolume2.ToString();
                                    symbolData.AskVolume3 = (ask3 == "" || ask3 == "-") ? "" : askVolume3.ToString();
                                    symbolData.AskVolume4 = (ask4 == "" || ask4 == "-") ? "" : askVolume4.ToString();
                                    // Volume is the TradeVolume string, which is already empty
                                    // when missing.
                                    symbolData.Open = openingprice;
                                    symbolData.High = highprice;
                                    symbolData.Low = lowprice;
                                    symbolData.Volume = tradevolume;
                                    symbolData.Change = strChange;
                                    symbolData.ChangePercent = strChangePercent;
                                    // The change colour is brush_up when positive and brush_down
                                    // when negative. Otherwise it is the "NewOrderBox_FG_Par"
                                    // resource, looked up on each quote; the "as" cast yields null
                                    // if that resource is not a SolidColorBrush.
                                    if (stock.Change > 0)
                                        symbolData.Color_Change = brush_up;
                                    else if (stock.Change < 0)
                                        symbolData.Color_Change = brush_down;
                                    else
                                        symbolData.Color_Change = Func.GetResource("NewOrderBox_FG_Par", null) as SolidColorBrush;

                                    // ShowHideBidAsk is called after the bid and ask fields are
                                    // filled, so it sees this tick's values.
                                    ShowHideBidAsk();

                                    // CalcMidPrice receives the display strings for bid, ask and
                                    // trade price, any of which may be empty when that value is
                                    // missing.
                                    string mid = CalcMidPrice(stock.Symbol, bid, ask, tradingprice);
                                    symbolData.Mid = mid;

                                    // needSetPrice is a one-shot flag. The first matching quote
                                    // after it is raised queues setDefPrice once.
                                    if (needSetPrice)
                                    {
                                        // The flag is cleared before queuing, so quotes that
                                        // arrive before setDefPrice runs do not queue it again.
                                        needSetPrice = false;
                                        this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(setDefPrice));
                                    }
                                    #endregion
                                }
                            }
                            break;
                        #endregion

                        #region 報價Event - 期貨
                        // The futures branch uses the same formatting as stocks, but passes
                        // volumes through unchanged. Each destination block repeats the
                        // order-symbol test.
                        case TCQuoteWrapperAPILib.SecurityType.stFutures:  //期貨報價Event
                            {
                                TCQuoteWrapperAPILib.QuoteDataFuture future = (TCQuoteWrapperAPILib.QuoteDataFuture)QuoteData;
                                // Same raw-price capture for m_symbol as in the stock branch.
                                if (m_symbol == future.Symbol)
                                {
                                    m_tradingPrice = future.TradingPrice;
                                    m_bid = future.Bid;
                                    m_ask = future.Ask;
                                }

                                #region 各種價量數據處理
                                string ask = (future.Ask == long.MinValue) ? "" : Util.ConvertToDisplay(future.Symbol, future.Ask);
                                string bid = (future.Bid == long.MinValue) ? "" : Util.ConvertToDisplay(future.Symbol, future.Bid);
                                string tradingprice = (future.TradingPrice == long.MinValue) ? "" : Util.ConvertToDisplay(future.Symbol, future.TradingPrice);
                                string referenceprice = (future.ReferencePrice == long.MinValue) ? "" : Util.ConvertToDisplay(future.Symbol, future.ReferencePrice);
                                string openingprice = (future.OpeningPrice == long.MinValue) ? "" : Util.ConvertToDisplay(future.Symbol, future.OpeningPrice);
                                string highprice = (future.HighPrice == long.MinValue) ? "" : Util.ConvertToDisplay(future.Symbol, future.HighPrice);
                                string lowprice = (future.LowPrice == long.MinValue) ? "" : Util.ConvertToDisplay(future.Symbol, future.LowPrice);
                                string yclosedprice = (future.YClosedPrice == long.MinValue) ? "" : Util.ConvertToDisplay(future.Symbol, future.YClosedPrice);
                                string upperlimitprice = (future.UpperLimitPrice == long.MinValue) ? "" : Util.ConvertToDisplay(future.Symbol, future.UpperLimitPrice);
                                string lowerlimitprice = (future.LowerLimitPrice == long.MinValue) ? "" : Util.ConvertToDisplay(future.Symbol, future.LowerLimitPrice);
                                string tradequantity = (future.TradeQuantity < 0) ? "" : future.TradeQuantity.ToString();
                                string tradevolume = (future.TradeVolume == long.MinValue) ? "" : future.TradeVolume.ToString();
                                string ytradevolume = (future.YTradeVolume == long.MinValue) ? "" : future.YTradeVolume.ToString();
                                // Futures add a settlement price, blanked by the same
                                // long.MinValue rule.
                                string settlementprice = (future.SettlementPrice == long.MinValue) ? "" : Util.ConvertToDisplay(future.Symbol, future.SettlementPrice);

                                string bid1 = (future.Bid1 == long.MinValue) ? "" : Util.ConvertToDisplay(future.Symbol, future.Bid1);
                                string bid2 = (future.Bid2 == long.MinValue) ? "" : Util.ConvertToDisplay(future.Symbol, future.Bid2);
                                string bid3 = (future.Bid3 == long.MinValue) ? "" : Util.ConvertToDisplay(future.Symbol, future.Bid3);
                                string bid4 = (future.Bid4 == long.MinValue) ? "" : Util.ConvertToDisplay(future.Symbol, future.Bid4);
                                string ask1 = (future.Ask1 == long.MinValue) ? "" : Util.ConvertToDisplay(future.Symbol, future.Ask1);
                                string ask2 = (future.Ask2 == long.MinValue) ? "" : Util.ConvertToDisplay(future.Symbol, future.Ask2);
                                string ask3 = (future.Ask3 == long.MinValue) ? "" : Util.ConvertToDisplay(future.Symbol, future.Ask3);
                                string ask4 = (future.Ask4 == long.MinValue) ? "" : Util.ConvertToDisplay(future.Symbol, future.Ask4);
                                int bidVolume = future.BidVolume;
                                int bidVolume1 = future.BidVolume1;
                                int bidVolume2 = future.BidVolume2;
                                int bidVolume3 = future.BidVolume3;
                                int bidVolume4 = future.BidVolume4;
                                int askVolume = future.AskVolume;
                                int askVolume1 = future.AskVolume1;
                                int askVolume2 = future.AskVolume2;
                                int askVolume3 = future.AskVolume3;
                                int askVolume4 = future.AskVolume4;

                                // Same colour codes as for stocks, plus one for the settlement
                                // price; again only bid, ask and trade reach orderData.
                                int BidColor = getColorType(1, future.Bid, future.ReferencePrice, future.UpperLimitPrice, future.LowerLimitPrice);
                                int AskColor = getColorType(1, future.Ask, future.ReferencePrice, future.UpperLimitPrice, future.LowerLimitPrice);
                                int TradeColor = getColorType(1, future.TradingPrice, future.ReferencePrice, future.UpperLimitPrice, future.LowerLimitPrice);
                                int Color_TradingPrice = getColorType(0, future.TradingPrice, future.ReferencePrice, future.UpperLimitPrice, future.LowerLimitPrice);
                                int Color_SettlementPrice = getColorType(1, future.SettlementPrice, future.ReferencePrice, future.UpperLimitPrice, future.LowerLimitPrice);
                                int Color_OpeningPrice = getColorType(1, future.OpeningPrice, future.ReferencePrice, future.UpperLimitPrice, future.LowerLimitPrice);
                                int Color_HighPrice = getColorType(1, future.HighPrice, future.ReferencePrice, future.UpperLimitPrice, future.LowerLimitPrice);
                                int Color_LowPrice = getColorType(1, future.LowPrice, future.ReferencePrice, future.UpperLimitPrice, future.LowerLimitPrice);
                                int Color_YClosedPrice = getColorType(1, future.YClosedPrice, future.ReferencePrice, future.UpperLimitPrice, future.LowerLimitPrice);
                                int Color_UpperLimitPrice = getColorType(1, future.UpperLimitPrice, future.ReferencePrice, future.UpperLimitPrice, future.LowerLimitPrice);
                                int Color_LowerLimitPrice = getColorType(1, future.LowerLimitPrice, future.ReferencePrice, future.UpperLimitPrice, future.LowerLimitPrice);


                                // Change text follows the stock rules: a triangle plus the
                                // absolute display value, or empty for zero and missing.
                                string strChange = "";
                                if (future.Change != long.MinValue)
                                    if (future.Change < 0)
                                        strChange = "▼" + Util.ConvertToDisplay(future.Symbol, Math.Abs(future.Change));
                                    else if (future.Change > 0)
                                        strChange = "▲" + Util.ConvertToDisplay(future.Symbol, future.Change);
                                    else
                                        strChange = "";

                                // Percent change follows the stock rules: "0.00%" when missing, a
                                // full-width dash for a zero reference, otherwise change /
                                // reference * 100 with two decimals.
                                string strChangePercent = "0.00%";
                                if (future.Change != long.MinValue && future.ReferencePrice != long.MinValue)
                                {
                                    if (future.ReferencePrice == 0)
                                        strChangePercent = "－";
                                    else
                                        strChangePercent = string.Format("{0:0.00}%", (((double)future.Change / (double)future.ReferencePrice) * 100));
                                }
                                #endregion

                                #region 回MAIN 5檔價量數據
                                // Depth volumes reach fiveData here without the division by 100
                                // that the stock branch applies.
                                if (orderData.Symbol == future.Symbol)
                                {
                                    fiveData.Bid1 = bid1;
                                    fiveData.Bid2 = bid2;
                                    fiveData.Bid3 = bid3;
                                    fiveData.Bid4 = bid4;
                                    fiveData.Ask1 = ask1;
                                    fiveData.Ask2 = ask2;
                                    fiveData.Ask3 = ask3;
                                    fiveData.Ask4 = ask4;
                                    fiveData.BidVolume1 = bidVolume1;
                                    fiveData.BidVolume2 = bidVolume2;
                                    fiveData.BidVolume3 = bidVolume3;
                                    fiveData.BidVolume4 = bidVolume4;
                                    fiveData.AskVolume1 = askVolume1;
                                    fiveData.AskVolume2 = askVolume2;
                                    fiveData.AskVolume3 = askVolume3;
                                    fiveData.AskVolume4 = askVolume4;
                                }
                                #endregion
                                #region 回MAIN 委託報價
                                // Order-entry prices and colour codes are filled the same way as
                                // for stocks, with the limit colours fixed at 3 and 4.
                                if (orderData.Symbol == future.Symbol)
                                {
                                    orderData.Bid = bid;
                                    orderData.Ask = ask;
                                    orderData.BidVolume = future.BidVolume;
                                    orderData.AskVolume = future.AskVolume;
                                    orderData.TradingPrice = tradingprice;

                                    orderData.ReferencePrice = referenceprice;
                                    orderData.OpeningPrice = openingprice;
                                    orderData.HighPrice = highprice;
                                    orderData.LowPrice = lowprice;
                                    orderData.UpperLimitPrice = upperlimitprice;
                                    orderData.LowerLimitPrice = lowerlimitprice;

                                    orderData.ColorBid = BidColor;
                                    orderData.ColorAsk = AskColor;
                                    orderData.ColorTrade = TradeColor;
                                    orderData.ColorUpper = 3;
                                    orderData.ColorLower = 4;

                                    orderData.BidVolume = future.BidVolume;
                                    orderData.AskVolume = future.AskVolume;
                                }
                                #endregion

                                #region 回MAIN 右方報價單數據
                                // Right-hand panel fields follow the stock rules. When the quote
                                // is for the order symbol, the else-if below is skipped, so
                                // price_underlying is not updated even if this symbol is also the
                                // underlying.
                                if (orderData.Symbol == future.Symbol)
                                {
                                    symbolData.Bid = bid;
                                    symbolData.Bid1 = (bid1 == "-") ? "" : bid1;
                                    symbolData.Bid2 = (bid2 == "-") ? "" : bid2;
                                    symbolData.Bid3 = (bid3 == "-") ? "" : bid3;
                                    symbolData.Bid4 = (bid4 == "-") ? "" : bid4;
                                    symbolData.Ask = ask;
                                    symbolData.Ask1 = (ask1 == "-") ? "" : ask1;
                                    symbolData.Ask2 = (ask2 == "-") ? "" : ask2;
                                    symbolData.Ask3 = (ask3 == "-") ? "" : ask3;
                                    symbolData.Ask4 = (ask4 == "-") ? "" : ask4;
                                    // A depth volume is shown only when its level price is neither
                                    // empty nor "-".
                                    symbolData.BidVolume = bidVolume.ToString();
                                    symbolData.BidVolume1 = (bid1 == "" || bid1 == "-") ? "" : bidVolume1.ToString();
                                    symbolData.BidVolume2 = (bid2 == "" || bid2 == "-") ? "" : bidVolume2.ToString();
                                    symbolData.BidVolume3 = (bid3 == "" || bid3 == "-") ? "" : bidVolume3.ToString();
                                    symbolData.BidVolume4 = (bid4 == "" || bid4 == "-") ? "" : bidVolume4.ToString();
                                    symbolData.AskVolume = askVolume.ToString();
                                    symbolData.AskVolume1 = (ask1 == "" || ask1 == "-") ? "" : askVolume1.ToString();
                                    symbolData.AskVolume2 = (ask2 == "" || ask2 == "-") ? "" : askVolume2.ToString();
                                    symbolData.AskVolume3 = (ask3 == "" || ask3 == "-") ? "" : askVolume3.ToString();
                                    symbolData.AskVolume4 = (ask4 == "" || ask4 == "-") ? "" : askVolume4.ToString();
                                    symbolData.Open = openingprice;
                                    symbolData.High = highprice;
                                    symbolData.Low = lowprice;
                                    symbolData.Volume = tradevolume;
                                    symbolData.Change = strChange;
                                    symbolData.ChangePercent = strChangePercent;
                                    // Same change colouring as stocks, with the
                                    // "NewOrderBox_FG_Par" resource used for zero.
                                    if (future.Change > 0)
                                        symbolData.Color_Change = brush_up;
                                    else if (future.Change < 0)
                                        symbolData.Color_Change = brush_down;
                                    else
                                        symbolData.Color_Change = Func.GetResource("NewOrderBox_FG_Par", null) as SolidColorBrush;

                                    // Called after bid and ask are set, as in the stock branch.
                                    ShowHideBidAsk();

                                    // The mid price is computed from the display strings, as for
                                    // stocks.
                                    string mid = CalcMidPrice(future.Symbol, bid, ask, tradingprice);
                                    symbolData.Mid = mid;

                                    // The one-shot needSetPrice flag is cleared before setDefPrice
                                    // is queued, so it runs once per raise of the flag.
                                    if (needSetPrice)
                                    {
                                        needSetPrice = false;
                                        this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(setDefPrice));
                                    }
                                }
                                else if (future.Symbol == symbol_underlying)
                                {
                                    // A futures quote for the underlying symbol has its trade
                                    // price stored as price_underlying.
                                    price_underlying = tradingprice;
                                }
                                #endregion
                            }
                            break;
                        #endregion

                        #region 報價Event - 選擇權
                        // For options, subscription bookkeeping comes first, then days to expiry,
                        // then the same formatting as futures. Only quotes for orderData.Symbol
                        // get past the first check.
                        case TCQuoteWrapperAPILib.SecurityType.stOption:  //選擇權報價Event
                            {
                                // ts holds whichever work item is built below: the unsubscribe for
                                // a stale symbol, or the subscribe for the underlying.
                                ThreadStart ts = null;
                                TCQuoteWrapperAPILib.QuoteDataOption option = (TCQuoteWrapperAPILib.QuoteDataOption)QuoteData;

                                #region 退訂
                                // Any option quote for a symbol other than the order symbol ends
                                // the handler here, and none of its fields are used.
                                if (option.Symbol != orderData.Symbol) //退訂
                                {
                                    // Unsubscribing happens only for symbols still recorded in
                                    // m_list_subSymbol. The entry is removed first, so later stray
                                    // quotes for the same symbol go straight to the log line and
                                    // return.
                                    if (m_list_subSymbol.Contains(option.Symbol))
                                    {
                                        m_list_subSymbol.Remove(option.Symbol);
                                        // Both the quote feed and the greeks feed for that option
                                        // are cancelled.
                                        ts = new ThreadStart(() =>
                                        {
                                            TCQuoteWrapperAPILib.SecurityType securityType = TCQuoteWrapperAPILib.SecurityType.stOption;
                                            TCQuoteWrapperAPILib.DataType dataType = TCQuoteWrapperAPILib.DataType.dtQuote;
                                            QuoteAPI.UnSubscribeQuote(option.Symbol, securityType, dataType);
                                            QuoteAPI.UnSubscribeQuote(option.Symbol, TCQuoteWrapperAPILib.SecurityType.stOption, TCQuoteWrapperAPILib.DataType.dtOptionGreeks);
                                        });

                                        // The calls run on a new thread, but Join blocks this
                                        // handler until both unsubscribe calls return.
                                        Thread th = new Thread(ts);
                                        th.Start();
                                        th.Join();
                                    }
                                    // This is logged whether or not an unsubscribe was actually
                                    // issued.
                                    Func.SystemLogger(Define.LogStatus.Normal, this, "UnSub:" + option.Symbol);
                                    return;
                                }
                                #endregion

                                #region 剩餘天數
                                // EndDate is an int that the code below expects to be eight digits
                                // in yyyyMMdd form.
                                int end_date = option.EndDate;
                                string strDate2 = end_date.ToString();
                                string cur_end_date2 = "";
                                try
                                {
                                    // Values shorter than eight characters skip the date work
                                    // entirely.
                                    if (strDate2.Length >= 8)
                                    {
                                        // The slices starting at 2, 4 and 6 turn yyyyMMdd into
                                        // "yy/MM/dd", dropping the first two year digits.
                                        cur_end_date2 = strDate2.Substring(2, 2) + "/" + strDate2.Substring(4, 2) + "/" + strDate2.Substring(6, 2);

                                        // Days left are recomputed only when the expiry string
                                        // differs from the cached m_end_date. The parse and the
                                        // colour dispatch therefore run once per change of expiry,
                                        // not on every tick.
                                        if (m_end_date != cur_end_date2)
                                        {
                                            m_end_date = cur_end_date2;

                                            // Today is cut to midnight by formatting and
                                            // re-parsing, so the subtraction counts whole days.
                                            DateTime t = Convert.ToDateTime(DateTime.Now.ToString("yyyy/MM/dd"));
                                            // "20" is put back in front to rebuild a four-digit
                                            // year before parsing. Convert.ToDateTime uses the
                                            // current culture, and text it cannot read throws into
                                            // the catch below.
                                            DateTime t1 = Convert.ToDateTime("20" + cur_end_date2);
                                            // The +1 counts the expiry day itself: expiring today
                                            // gives 1, tomorrow gives 2, and a past date gives
                                            // zero or less.
                                            m_left_day = t1.Subtract(t).Days + 1;

                                            symbolData.LeftDay = m_left_day;

                                            // At or below mIn_left_day the risk-zone colouring is
                                            // queued, otherwise the normal colouring. Both run at
                                            // ContextIdle on the dispatcher.
                                            if (m_left_day <= mIn_left_day)
                                                this.Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new ThreadStart(set_colorRiskZone));
                                            else
                                                this.Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new ThreadStart(set_colorNormalZone));
                                        }
                                    }
                                    else
                                    {
                                        // A short value is kept as it is and leaves m_end_date,
                                        // m_left_day and the colours unchanged.
                                        cur_end_date2 = strDate2;
                                    }
                                }
                                catch (Exception eee)
                                {
                                    // On a parse failure the cache is cleared, so the next quote
                                    // retries the conversion. Days left is reset to 0, and the
                                    // date controls are cleared through the dispatcher.
                                    m_end_date = "";
                                    m_left_day = 0;
                                    symbolData.LeftDay = m_left_day;
                                    Func.SystemLogger(Define.LogStatus.Debug, this, eee.Message + Environment.NewLine + eee.StackTrace);
                                    Func.SystemLogger(Define.LogStatus.Debug, this, "quote.Symbol=" + option.Symbol + " quote.EndDate=" + option.EndDate);

                                    this.Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new ThreadStart(clearTheDateCtrl));
                                }
                                #endregion

                                #region 各種價量數據處理
                                // Same raw-price capture for m_symbol as in the other branches.
                                if (m_symbol == option.Symbol)
                                {
                                    m_tradingPrice = option.TradingPrice;
                                    m_bid = option.Bid;
                                    m_ask = option.Ask;
                                }

                                // CallPut "0" maps to "Put" and "1" to "Call"; any other code is
                                // kept as its own text.
                                string callput = (option.CallPut == "0") ? "Put" : (option.CallPut == "1") ? "Call" : "" + option.CallPut;
                                string strikeprice = (option.StrikePrice == long.MinValue) ? "" : Util.ConvertToDisplay(option.Symbol, option.StrikePrice);

                                // Prices follow the same long.MinValue-to-empty rule as the other
                                // security types.
                                string ask = (option.Ask == long.MinValue) ? "" : Util.ConvertToDisplay(option.Symbol, option.Ask);
                                string bid = (option.Bid == long.MinValue) ? "" : Util.ConvertToDisplay(option.Symbol, option.Bid);
                                
                                string tradingprice = (option.TradingPrice == long.MinValue) ? "" : Util.ConvertToDisplay(option.Symbol, option.TradingPrice);
                                string referenceprice = (option.ReferencePrice == long.MinValue) ? "" : Util.ConvertToDisplay(option.Symbol, option.ReferencePrice);
                                string openingprice = (option.OpeningPrice == long.MinValue) ? "" : Util.ConvertToDisplay(option.Symbol, option.OpeningPrice);
                                string highprice = (option.HighPrice == long.MinValue) ? "" : Util.ConvertToDisplay(option.Symbol, option.HighPrice);
                                string lowprice = (option.LowPrice == long.MinValue) ? "" : Util.ConvertToDisplay(option.Symbol, option.LowPrice);
                                string yclosedprice = (option.YClosedPrice == long.MinValue) ? "" : Util.ConvertToDisplay(option.Symbol, option.YClosedPrice);
                                string upperlimitprice = (option.UpperLimitPrice == long.MinValue) ? "" : Util.ConvertToDisplay(option.Symbol, option.UpperLimitPrice);
                                string lowerlimitprice = (option.LowerLimitPrice == long.MinValue) ? "" : Util.ConvertToDisplay(option.Symbol, option.LowerLimitPrice);
                                string tradequantity = (option.TradeQuantity < 0) ? "" : option.TradeQuantity.ToString();
                                string tradevolume = (option.TradeVolume == long.MinValue) ? "" : option.TradeVolume.ToString();
                                string ytradevolume = (option.YTradeVolume == long.MinValue) ? "" : option.YTradeVolume.ToString();
                                string settlementprice = (option.SettlementPrice == long.MinValue) ? "" : Util.ConvertToDisplay(option.Symbol, option.SettlementPrice);

                                string bid1 = (option.Bid1 == long.MinValue) ? "" : Util.ConvertToDisplay(option.Symbol, option.Bid1);
                                string bid2 = (option.Bid2 == long.MinValue) ? "" : Util.ConvertToDisplay(option.Symbol, option.Bid2);
                                string bid3 = (option.Bid3 == long.MinValue) ? "" : Util.ConvertToDisplay(option.Symbol, option.Bid3);
                                string bid4 = (option.Bid4 == long.MinValue) ? "" : Util.ConvertToDisplay(option.Symbol, option.Bid4);
                                string ask1 = (option.Ask1 == long.MinValue) ? "" : Util.ConvertToDisplay(option.Symbol, option.Ask1);
                                string ask2 = (option.Ask2 == long.MinValue) ? "" : Util.ConvertToDisplay(option.Symbol, option.Ask2);
                                string ask3 = (option.Ask3 == long.MinValue) ? "" : Util.ConvertToDisplay(option.Symbol, option.Ask3);
                                string ask4 = (option.Ask4 == long.MinValue) ? "" : Util.ConvertToDisplay(option.Symbol, option.Ask4);
                                int bidVolume = option.BidVolume;
                                int bidVolume1 = option.BidVolume1;
                                int bidVolume2 = option.BidVolume2;
                                int bidVolume3 = option.BidVolume3;
                                int bidVolume4 = option.BidVolume4;
                                int askVolume = option.AskVolume;
                                int askVolume1 = option.AskVolume1;
                                int askVolume2 = option.AskVolume2;
                                int askVolume3 = option.AskVolume3;
                                int askVolume4 = option.AskVolume4;

                                // Colour codes are computed as for futures; only bid, ask and
                                // trade reach orderData.
                                int BidColor = getColorType(1, option.Bid, option.ReferencePrice, option.UpperLimitPrice, option.LowerLimitPrice);
                                int AskColor = getColorType(1, option.Ask, option.ReferencePrice, option.UpperLimitPrice, option.LowerLimitPrice);
                                int TradeColor = getColorType(1, option.TradingPrice, option.ReferencePrice, option.UpperLimitPrice, option.LowerLimitPrice);
                                int Color_TradingPrice = getColorType(0, option.TradingPrice, option.ReferencePrice, option.UpperLimitPrice, option.LowerLimitPrice);
                                int Color_SettlementPrice = getColorType(1, option.SettlementPrice, option.ReferencePrice, option.UpperLimitPrice, option.LowerLimitPrice);
                                int Color_OpeningPrice = getColorType(1, option.OpeningPrice, option.ReferencePrice, option.UpperLimitPrice, option.LowerLimitPrice);
                                int Color_HighPrice = getColorType(1, option.HighPrice, option.ReferencePrice, option.UpperLimitPrice, option.LowerLimitPrice);
                                int Color_LowPrice = getColorType(1, option.LowPrice, option.ReferencePrice, option.UpperLimitPrice, option.LowerLimitPrice);
                                int Color_YClosedPrice = getColorType(1, option.YClosedPrice, option.ReferencePrice, option.UpperLimitPrice, option.LowerLimitPrice);
                                int Color_UpperLimitPrice = getColorType(1, option.UpperLimitPrice, option.ReferencePrice, option.UpperLimitPrice, option.LowerLimitPrice);
                                int Color_LowerLimitPrice = getColorType(1, option.LowerLimitPrice, option.ReferencePrice, option.UpperLimitPrice, option.LowerLimitPrice);

                                // Change and percent change follow the same rules as stocks and
                                // futures.
                                string strChange = "";
                                if (option.Change != long.MinValue)
                                    if (option.Change < 0)
                                        strChange = "▼" + Util.ConvertToDisplay(option.Symbol, Math.Abs(option.Change));
                                    else if (option.Change > 0)
                                        strChange = "▲" + Util.ConvertToDisplay(option.Symbol, option.Change);
                                    else
                                        strChange = "";

                                string strChangePercent = "0.00%";
                                if (option.Change != long.MinValue && option.ReferencePrice != long.MinValue)
                                {
                                    if (option.ReferencePrice == 0)
                                        strChangePercent = "－";
                                    else
                                        strChangePercent = string.Format("{0:0.00}%", (((double)option.Change / (double)option.ReferencePrice) * 100));
                                }
                                #endregion

                                #region 回MAIN 委託報價
                                // There is no symbol test here, because the early return above
                                // already ensures this quote is for orderData.Symbol.
                                orderData.Bid = bid;
                                orderData.Ask = ask;
                                // Option volumes are copied without the division by 100 used for
                                // stocks.
                                orderData.BidVolume = option.BidVolume;
                                orderData.AskVolume = option.AskVolume;
                                orderData.TradingPrice = tradingprice;

                                orderData.ReferencePrice = referenceprice;
                                orderData.OpeningPrice = openingprice;
                                orderData.HighPrice = highprice;
                                orderData.LowPrice = lowprice;
                                orderData.UpperLimitPrice = upperlimitprice;
                                orderData.LowerLimitPrice = lowerlimitprice;

                                orderData.ColorBid = BidColor;
                                orderData.ColorAsk = AskColor;
                                orderData.ColorTrade = TradeColor;
                                orderData.ColorUpper = 3;
                                orderData.ColorLower = 4;

                                orderData.BidVolume = option.BidVolume;
                                orderData.AskVolume = option.AskVolume;
                                #endregion

                                #region 回MAIN 右方報價單數據
                                // Right-hand panel fields follow the same blanking rules: "-"
                                // levels become empty, and volumes are hidden where their price is
                                // empty or "-".
                                symbolData.Bid = bid;
                                symbolData.Bid1 = (bid1 == "-") ? "" : bid1;
                                symbolData.Bid2 = (bid2 == "-") ? "" : bid2;
                                symbolData.Bid3 = (bid3 == "-") ? "" : bid3;
                                symbolData.Bid4 = (bid4 == "-") ? "" : bid4;
                                symbolData.Ask = ask;
                                symbolData.Ask1 = (ask1 == "-") ? "" : ask1;
                                symbolData.Ask2 = (ask2 == "-") ? "" : ask2;
                                symbolData.Ask3 = (ask3 == "-") ? "" : ask3;
                                symbolData.Ask4 = (ask4 == "-") ? "" : ask4;
                                symbolData.BidVolume = bidVolume.ToString();
                                symbolData.BidVolume1 = (bid1 == "" || bid1 == "-") ? "" : bidVolume1.ToString();
                                symbolData.BidVolume2 = (bid2 == "" || bid2 == "-") ? "" : bidVolume2.ToString();
                                symbolData.BidVolume3 = (bid3 == "" || bid3 == "-") ? "" : bidVolume3.ToString();
                                symbolData.BidVolume4 = (bid4 == "" || bid4 == "-") ? "" : bidVolume4.ToString();
                                symbolData.AskVolume = askVolume.ToString();
                                symbolData.AskVolume1 = (ask1 == "" || ask1 == "-") ? "" : askVolume1.ToString();
                                symbolData.AskVolume2 = (ask2 == "" || ask2 == "-") ? "" : askVolume2.ToString();
                                symbolData.AskVolume3 = (ask3 == "" || ask3 == "-") ? "" : askVolume3.ToString();
                                symbolData.AskVolume4 = (ask4 == "" || ask4 == "-") ? "" : askVolume4.ToString();
                                symbolData.Open = openingprice;
                                symbolData.High = highprice;
                                symbolData.Low = lowprice;
                                symbolData.Volume = tradevolume;
                                symbolData.Change = strChange;
                                symbolData.ChangePercent = strChangePercent;

                                // Same change colouring as the other branches.
                                if (option.Change > 0)
                                    symbolData.Color_Change = brush_up;
                                else if (option.Change < 0)
                                    symbolData.Color_Change = brush_down;
                                else
                                    symbolData.Color_Change = Func.GetResource("NewOrderBox_FG_Par", null) as SolidColorBrush;

                                // Called after bid and ask are filled, as in the other branches.
                                ShowHideBidAsk();

                                // The mid price is computed from the display strings, as in the
                                // other branches.
                                string mid = CalcMidPrice(option.Symbol, bid, ask, tradingprice);
                                symbolData.Mid = mid;

                                // For options, fiveData is written only while needSetPrice is
                                // raised. Depth reaches it on the first quote after the flag is
                                // set, and later option quotes leave fiveData unchanged in this
                                // method.
                                if (needSetPrice)
                                {
                                    fiveData.Bid1 = bid1;
                                    fiveData.Bid2 = bid2;
                                    fiveData.Bid3 = bid3;
                                    fiveData.Bid4 = bid4;
                                    fiveData.Ask1 = ask1;
                                    fiveData.Ask2 = ask2;
                                    fiveData.Ask3 = ask3;
                                    fiveData.Ask4 = ask4;
                                    fiveData.BidVolume1 = bidVolume1;
                                    fiveData.BidVolume2 = bidVolume2;
                                    fiveData.BidVolume3 = bidVolume3;
                                    fiveData.BidVolume4 = bidVolume4;
                                    fiveData.AskVolume1 = askVolume1;
                                    fiveData.AskVolume2 = askVolume2;
                                    fiveData.AskVolume3 = askVolume3;
                                    fiveData.AskVolume4 = askVolume4;

                                    // The flag is cleared before queuing. Options queue
                                    // setOptionPrice where stocks and futures queue setDefPrice.
                                    needSetPrice = false;
                                    this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(setOptionPrice));
                                }

                                // The underlying is taken from the first option quote that arrives
                                // while symbol_underlying is empty; this method only sets it while
                                // it is empty.
                                if (symbol_underlying == "")
                                {
                                    symbol_underlying = option.Underlying;

                                    // m_list_subSymbol prevents a duplicate subscription. The
                                    // symbol is added before the subscribe call is made.
                                    if (!m_list_subSymbol.Contains(symbol_underlying))
                                    {
                                        m_list_subSymbol.Add(symbol_underlying);
                                        // The underlying is subscribed with SecurityType stFutures
                                        // and DataType dtQuote. Quotes arriving as futures quotes
                                        // for it then set price_underlying in the futures branch
                                        // whenever it is not the order symbol.
                                        ts = new ThreadStart(() =>
                                        {
                                            TCQuoteWrapperAPILib.SecurityType securityType = TCQuoteWrapperAPILib.SecurityType.stFutures;
                                            TCQuoteWrapperAPILib.DataType dataType = TCQuoteWrapperAPILib.DataType.dtQuote;
                                            // The lambda reads the field symbol_underlying when it
                                            // runs. Because of the Join below, that is the value
                                            // just assigned.
                                            QuoteAPI.SubscribeQuote(symbol_underlying, securityType, dataType);
                                        });

                                        // Same pattern as the unsubscribe: the call runs on a
                                        // separate thread while the handler waits for it to
                                        // finish.
                                        Thread th = new Thread(ts);
                                        th.Start();
                                        th.Join();
                                    }
                                }
                                #endregion
                            }
                            break;
                            #endregion
                    }
                }
            }
            catch (Exception ex)
            {
                // The message and stack trace are logged at Debug level. Nothing is rethrown, so
                // the event source sees a normal return.
                Func.SystemLogger(Define.LogStatus.Debug, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }
        #endregion
    }
}
