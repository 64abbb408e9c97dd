/*
 * Each of the three roles (underlying, future, hot) keeps its own symbol field, and Sub and UnSub
 * change these fields under one lock. One handler on TQuoteUC.QuoteAPI gets every quote and greeks
 * record on that connection, including the board's option quotes. It routes each record by symbol
 * to the underlying row, the quote row, or both. Values are turned into display strings before
 * they are stored on target. A change in the source price of the at-the-money strike queues SetATM
 * on the board's dispatcher, so this runs only once a board exists.
 */
using System;
using I4Framework;
using TCoreAPI;
using TCQuoteWrapperAPILib;
using static I4Framework.Define;

namespace TQuote
{
    /// <summary>
    /// The board's header source. It subscribes the series' underlying, future and hot symbols
    /// (named by the option quotes, see TQuoteUC.QuoteAPI_OnQuoteData) on the board's quote
    /// connection, fills the header rows of target from their quotes and greeks, and keeps
    /// Common.target_price_underlying, the price the at-the-money strike is taken from
    /// (the underlying's, or the future's when Common.ATMPriceType is 1), re-marking the board's
    /// at-the-money strikes (TQuoteUC.SetATM) when it changes.
    /// </summary>
    public class Target
    {
        /// <summary>
        /// Each new Target overwrites this, so it points to the most recently built instance.
        /// </summary>
        public static Target self = null;
        public TargetData target = new TargetData();

        private string symbol_underlying = "";
        private string symbol_future = "";
        private string symbol_hot = "";
        /// <summary>
        /// The connection that already carries QuoteAPI_OnQuoteData. Comparing it with
        /// TQuoteUC.QuoteAPI stops a second attach to the same connection, and attaches again when
        /// the connection object is replaced.
        /// </summary>
        private TCQuoteAPIEx hookedAPI = null;
        private readonly object locker = new object();

        public Target()
        {
            self = this;
        }

        public void SubUnderlying(string symbol)
        {
            lock (locker)
            {
                // The old symbol is dropped before the new one is subscribed. If another role
                // still uses the old symbol, UnSub keeps its subscription.
                UnSub(ref symbol_underlying);
                symbol_underlying = symbol;
                Common.target_symbol_underlying = symbol;
                // With no connection or an empty symbol, Sub does nothing, but the field keeps the
                // symbol, so IsQuoteRow can still match it later.
                Sub(symbol);
            }
        }

        public void SubFuture(string symbol)
        {
            lock (locker)
            {
                UnSub(ref symbol_future);
                symbol_future = symbol;
                Sub(symbol);
            }
        }

        public void SubHot(string symbol)
        {
            lock (locker)
            {
                UnSub(ref symbol_hot);
                symbol_hot = symbol;
                Sub(symbol);
            }
        }

        public void UnSubUnderlying()
        {
            lock (locker)
            {
                UnSub(ref symbol_underlying);
                // The time argument defaults to "", so the whole underlying row is blanked, time
                // included.
                FillRow(true, "", "", "", "", "", "", "", "");
                target.UnderlyingIV = target.UnderlyingHV20 = "";
            }
        }

        public void UnSubFuture()
        {
            lock (locker)
            {
                UnSub(ref symbol_future);
                // While a hot symbol is set, the quote row shows the hot contract, so dropping the
                // future leaves that row as it is.
                if (symbol_hot == "")
                    ClearQuoteRow();
            }
        }

        public void UnSubHot()
        {
            lock (locker)
            {
                UnSub(ref symbol_hot);
                // The row is cleared even when a future remains; IsQuoteRow now matches the
                // future, so its next quote fills the row again.
                ClearQuoteRow();
            }
        }

        private void ClearQuoteRow()
        {
            FillRow(false, "", "", "", "", "", "", "", "");
            target.QuoteIV = target.QuoteHV20 = "";
        }

        private void Sub(string symbol)
        {
            TCQuoteAPIEx api = TQuoteUC.QuoteAPI;
            if (api == null || string.IsNullOrEmpty(symbol))
                return;
            if (hookedAPI != api)
            {
                // The handler is attached once per connection instance; later Sub calls on the
                // same connection only subscribe.
                api.OnQuoteData += new _ITCQuoteAPIExEvents_OnQuoteDataEventHandler(QuoteAPI_OnQuoteData);
                hookedAPI = api;
            }
            Quote.SubSymbol(api, 1, symbol);
            Quote.SubGreeks(api, symbol, "");
        }

        /// <summary>Drops the symbol's role; the subscription goes only when no other role still uses it.</summary>
        private void UnSub(ref string symbol)
        {
            string old = symbol;
            symbol = "";
            // symbol aliases the role's field, so that role is already empty here and does not
            // count. Example: underlying and future both "X"; UnSubFuture empties symbol_future,
            // finds old == symbol_underlying, and keeps X subscribed.
            if (old == "" || TQuoteUC.QuoteAPI == null || old == symbol_underlying || old == symbol_future || old == symbol_hot)
                return;
            Quote.UnSubSymbol(TQuoteUC.QuoteAPI, 1, old);
            Quote.UnSubGreeks(TQuoteUC.QuoteAPI, old, "");
        }

        /// <summary>The header's Quote row follows the hot contract when there is one, else the future.</summary>
        private bool IsQuoteRow(string symbol)
        {
            // Example: hot "" and future "F" makes F the quote row; once hot "H" is set, F stops
            // matching even though it stays subscribed.
            return symbol != "" && (symbol == symbol_hot || (symbol_hot == "" && symbol == symbol_future));
        }

        private void QuoteAPI_OnQuoteData(int SecurityType, int DataType, object QuoteData)
        {
            try
            {
                // Greeks are matched to each row on its own, so a symbol that is both the
                // underlying and the quote row fills both IV pairs.
                if (DataType == (int)TCQuoteWrapperAPILib.DataType.dtOptionGreeks)
                {
                    OptionGreeks greeks = QuoteData as OptionGreeks;
                    if (greeks == null)
                        return;
                    // ImpVol and HV_W4 are divided by Util.PriceScale and shown with frac_IV
                    // decimals; a missing value shows "-".
                    string iv = FormatScaled(greeks.ImpVol, Common.frac_IV);
                    string hv20 = FormatScaled(greeks.HV_W4, Common.frac_IV);
                    if (greeks.Symbol == symbol_underlying)
                    {
                        target.UnderlyingIV = iv;
                        target.UnderlyingHV20 = hv20;
                    }
                    if (IsQuoteRow(greeks.Symbol))
                    {
                        target.QuoteIV = iv;
                        target.QuoteHV20 = hv20;
                    }
                    return;
                }
                if (DataType != (int)TCQuoteWrapperAPILib.DataType.dtQuote)
                    return;

                string symbol, name;
                long trade, reference, bid, ask, high, low, change, volume;
                int filledTime, tradeDate;
                // The three quote classes are copied into the same locals, so stock, future and
                // option quotes take one path from here on.
                if (QuoteData is QuoteDataStock s)
                {
                    symbol = s.Symbol; name = s.SecurityName; trade = s.TradingPrice; reference = s.ReferencePrice; bid = s.Bid; ask = s.Ask;
                    high = s.HighPrice; low = s.LowPrice; change = s.Change; volume = s.TradeVolume; filledTime = s.FilledTime; tradeDate = s.TradeDate;
                }
                else if (QuoteData is QuoteDataFuture f)
                {
                    symbol = f.Symbol; name = f.SecurityName; trade = f.TradingPrice; reference = f.ReferencePrice; bid = f.Bid; ask = f.Ask;
                    high = f.HighPrice; low = f.LowPrice; change = f.Change; volume = f.TradeVolume; filledTime = f.FilledTime; tradeDate = f.TradeDate;
                }
                else if (QuoteData is QuoteDataOption o)
                {
                    symbol = o.Symbol; name = o.SecurityName; trade = o.TradingPrice; reference = o.ReferencePrice; bid = o.Bid; ask = o.Ask;
                    high = o.HighPrice; low = o.LowPrice; change = o.Change; volume = o.TradeVolume; filledTime = o.FilledTime; tradeDate = o.TradeDate;
                }
                else
                    return;

                bool isUnderlying = symbol == symbol_underlying;
                bool isQuote = IsQuoteRow(symbol);
                // Quotes for any other symbol on the shared connection, such as the board's option
                // quotes, are ignored here.
                if (!isUnderlying && !isQuote)
                    return;

                string changeStr = "";
                // The arrow gives the sign, followed by the absolute change; a zero or missing
                // change gives no arrow.
                if (change != long.MinValue && change != 0)
                    changeStr = (change < 0 ? "▼" : "▲") + Util.ConvertToDisplay(symbol, Math.Abs(change));
                // The percentage is a ratio, so scaling cancels out: change 150 against reference
                // 15000 appends " (1.00%)".
                if (change != long.MinValue && reference != long.MinValue && reference != 0)
                    changeStr += string.Format(" ({0:0.00}%)", (double)change / (double)reference * 100);

                string timeStr = "";
                try
                {
                    string date = tradeDate.ToString();
                    // filledTime is read as HHMMSS, so 93005 gives "09:30:05". With a yyyyMMdd
                    // trade date, that time is taken as UTC on that date and replaced by the local
                    // time of day. On any parse failure the unconverted string stays.
                    timeStr = String.Format("{0:00}:{1:00}:{2:00}", filledTime / 10000 % 100, filledTime / 100 % 100, filledTime % 100);
                    if (date.Length >= 8)
                        timeStr = DateTime.SpecifyKind(DateTime.Parse(date.Substring(0, 4) + "/" + date.Substring(4, 2) + "/" + date.Substring(6, 2) + " " + timeStr), DateTimeKind.Utc)
                            .ToLocalTime().TimeOfDay.ToString();
                }
                catch (Exception)
                {
                }

                // The name falls back to the symbol, and a missing volume shows as empty.
                string[] row = { string.IsNullOrEmpty(name) ? symbol : name, Display(symbol, trade), changeStr, Display(symbol, bid), Display(symbol, ask),
                                 Display(symbol, high), Display(symbol, low), volume == long.MinValue ? "" : volume.ToString() };
                // Both checks run, so a symbol that is the underlying and also the quote row fills
                // both rows.
                if (isUnderlying)
                    FillRow(true, row[0], row[1], row[2], row[3], row[4], row[5], row[6], row[7], timeStr);
                if (isQuote)
                    FillRow(false, row[0], row[1], row[2], row[3], row[4], row[5], row[6], row[7], timeStr);

                // The at-the-money price: the trade, or the reference before the first trade.
                long atm = trade != long.MinValue && trade > 0 ? trade : reference;
                // ATMPriceType picks the role whose price counts. The price is compared after
                // dividing by Util.PriceScale, so SetATM is queued only when that stored value
                // actually changes.
                if (atm != long.MinValue && atm > 0 &&
                    ((Common.ATMPriceType == 0 && isUnderlying) || (Common.ATMPriceType == 1 && isQuote)) &&
                    Common.target_price_underlying != atm / Util.PriceScale)
                {
                    // A new price marks the at-the-money strikes again (SetATM runs on the UI thread).
                    Common.target_price_underlying = atm / Util.PriceScale;
                    // Without a board the new price is only stored; it is picked up later when
                    // SetATM runs.
                    TQuoteUC board = TQuoteUC.self;
                    if (board != null)
                        board.Dispatcher.BeginInvoke(new Action(board.SetATM));
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and the event is dropped, so one bad record does not stop
                // later quotes.
                Func.SystemLogger(LogStatus.Error, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// A missing value (long.MinValue) shows as empty; anything else is formatted for the
        /// symbol by Util.ConvertToDisplay.
        /// </summary>
        private static string Display(string symbol, long value)
        {
            return value == long.MinValue ? "" : Util.ConvertToDisplay(symbol, value);
        }

        private static string FormatScaled(long value, int frac)
        {
            // The value is rounded first and then printed with exactly frac decimals, so trailing
            // zeros stay (2 decimals shows "0.50", not "0.5").
            return value == long.MinValue ? "-" : String.Format("{0:F" + frac + "}", Math.Round((decimal)value / Util.PriceScale, frac));
        }

        /// <summary>
        /// Writes every field of one row in one call, so a partial update never mixes values from
        /// two quotes in the same row.
        /// </summary>
        private void FillRow(bool underlying, string name, string trade, string change, string bid, string ask, string high, string low, string volume, string time = "")
        {
            if (underlying)
            {
                target.UnderlyingName = name; target.UnderlyingTradingPrice = trade; target.UnderlyingChange = change;
                target.UnderlyingBid = bid; target.UnderlyingAsk = ask; target.UnderlyingHighPrice = high; target.UnderlyingLowPrice = low;
                target.UnderlyingTradingVolume = volume; target.UnderlyingTime = time;
            }
            else
            {
                target.QuoteName = name; target.QuoteTradingPrice = trade; target.QuoteChange = change;
                target.QuoteBid = bid; target.QuoteAsk = ask; target.QuoteHighPrice = high; target.QuoteLowPrice = low;
                target.QuoteTradingVolume = volume; target.QuoteTime = time;
            }
        }
    }
}
