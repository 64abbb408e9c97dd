// Order.PositionQuote: how a quote record of the quote API lands in the position rows, shared by the
// two position panels' OnQuote (Deliver). A row of the quote's symbol takes its prices (display text
// in the symbol's format; a missing price, long.MinValue, clears the field), colours and, for an
// option, its style and underlying; a row whose option has this symbol as underlying takes it as its
// underlying's price, which drives the exercise marks.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using TCoreAPI;
using TCQuoteWrapperAPILib;

namespace Order
{
    internal class PositionQuote
    {
        public string Symbol = "";
        public string SecurityName = "";
        public long TradingPrice = long.MinValue;
        public long Bid = long.MinValue;
        public long Ask = long.MinValue;
        public long ReferencePrice = long.MinValue;
        public long UpperLimitPrice = long.MinValue;
        public long LowerLimitPrice = long.MinValue;
        public long SettlementPrice = long.MinValue;
        public long Change = long.MinValue;
        public int BidVolume;
        public int AskVolume;
        /// <summary>For an option: its exercise style and the symbol its exercise refers to.</summary>
        public string OptionStyle;
        public string Underlying;

        /// <summary>The fields of a stock, future or option quote record; null for anything else.</summary>
        public static PositionQuote Read(object quoteData)
        {
            if (quoteData is QuoteDataStock s)
                return new PositionQuote
                {
                    Symbol = s.Symbol ?? "", SecurityName = s.SecurityName, TradingPrice = s.TradingPrice, Bid = s.Bid, Ask = s.Ask,
                    ReferencePrice = s.ReferencePrice, UpperLimitPrice = s.UpperLimitPrice, LowerLimitPrice = s.LowerLimitPrice,
                    SettlementPrice = s.SettlementPrice, Change = s.Change, BidVolume = s.BidVolume, AskVolume = s.AskVolume,
                };
            if (quoteData is QuoteDataFuture f)
                return new PositionQuote
                {
                    Symbol = f.Symbol ?? "", SecurityName = f.SecurityName, TradingPrice = f.TradingPrice, Bid = f.Bid, Ask = f.Ask,
                    ReferencePrice = f.ReferencePrice, UpperLimitPrice = f.UpperLimitPrice, LowerLimitPrice = f.LowerLimitPrice,
                    SettlementPrice = f.SettlementPrice, Change = f.Change, BidVolume = f.BidVolume, AskVolume = f.AskVolume,
                };
            if (quoteData is QuoteDataOption o)
                return new PositionQuote
                {
                    Symbol = o.Symbol ?? "", SecurityName = o.SecurityName, TradingPrice = o.TradingPrice, Bid = o.Bid, Ask = o.Ask,
                    ReferencePrice = o.ReferencePrice, UpperLimitPrice = o.UpperLimitPrice, LowerLimitPrice = o.LowerLimitPrice,
                    SettlementPrice = o.SettlementPrice, Change = o.Change, BidVolume = o.BidVolume, AskVolume = o.AskVolume,
                    OptionStyle = o.OptionStyle,
                    // An option on a future refers to that future; otherwise to its underlying.
                    Underlying = !String.IsNullOrEmpty(o.Future) ? o.Future : o.Underlying,
                };
            return null;
        }

        /// <summary>
        /// The two position panels' OnQuote: a quote of one symbol (stock, future or option record)
        /// lands in the panel's rows. The first record of each symbol is kept in dict_quoteData for
        /// rows added later (UseQuoteData). Every row of the symbol takes the prices and gets its
        /// P&amp;L recalculated (calculatePL); option rows on it as underlying take it as the
        /// underlying price. The accounts touched then publish their new totals
        /// (sendTotalPLToMargin). Errors go to the panel's log.
        /// </summary>
        public static void Deliver(object QuoteData, IEnumerable<PositionData> rows, ConcurrentDictionary<string, object> dict_quoteData,
            TCQuoteAPIEx api, HashSet<string> subscribed, Action<PositionData> calculatePL, Action<string> sendTotalPLToMargin, Action<Exception> log)
        {
            try
            {
                PositionQuote quote = Read(QuoteData);
                if (quote == null || quote.Symbol == "")
                {
                    return;
                }

                dict_quoteData.TryAdd(quote.Symbol, QuoteData);

                HashSet<string> accounts = new HashSet<string>();
                foreach (PositionData pdata in rows.ToList())
                {
                    // A failing row is logged and skipped, so the other rows still update.
                    try
                    {
                        if (pdata.Symbol == quote.Symbol)
                        {
                            if (pdata.QuoteData == null)
                            {
                                pdata.QuoteData = QuoteData;
                            }
                            quote.ApplyTo(pdata);
                            calculatePL(pdata);
                            accounts.Add(pdata.BrokerID + "-" + pdata.Account);
                            // An option's underlying is known from its first quote; a quote of
                            // it received before is applied at once.
                            Subscribe(api, subscribed, pdata.Future);
                            object underlying;
                            if (!String.IsNullOrEmpty(pdata.Future) && dict_quoteData.TryGetValue(pdata.Future, out underlying))
                            {
                                Read(underlying)?.ApplyAsUnderlying(pdata);
                            }
                        }
                        if (pdata.Future == quote.Symbol)
                        {
                            quote.ApplyAsUnderlying(pdata);
                        }
                    }
                    catch (Exception ex)
                    {
                        log(ex);
                    }
                }

                foreach (string broker_acc in accounts)
                {
                    sendTotalPLToMargin(broker_acc);
                }
            }
            catch (Exception ex)
            {
                log(ex);
            }
        }

        private string Text(long value)
        {
            return value == long.MinValue ? null : Util.ConvertToDisplay(Symbol, value);
        }

        /// <summary>Writes the quote into a row of its own symbol.</summary>
        public void ApplyTo(PositionData pdata)
        {
            pdata.SecurityName = SecurityName;
            pdata.ReferencePrice = Text(ReferencePrice);
            pdata.UpperLimitPrice = Text(UpperLimitPrice);
            pdata.LowerLimitPrice = Text(LowerLimitPrice);
            pdata.SettlementPrice = Text(SettlementPrice);
            pdata.Bid = Text(Bid);
            pdata.Ask = Text(Ask);
            pdata.BidVolume = BidVolume;
            pdata.AskVolume = AskVolume;
            // The trading price comes after the reference, since its setter values the position
            // from it (or from the reference when there is no trade yet).
            pdata.TradingPrice = Text(TradingPrice);
            pdata.Change = Text(Change);
            pdata.ChangePercent = Percent(Change, ReferencePrice);
            // Mid is worked out from Bid and Ask when read; storing it raises its change notice.
            pdata.Mid = pdata.Mid;

            pdata.ColorTrade = Common.getColorType(1, TradingPrice, ReferencePrice, UpperLimitPrice, LowerLimitPrice);
            pdata.ColorBid = Common.getColorType(1, Bid, ReferencePrice, UpperLimitPrice, LowerLimitPrice);
            pdata.ColorAsk = Common.getColorType(1, Ask, ReferencePrice, UpperLimitPrice, LowerLimitPrice);
            pdata.ColorChange = Change == long.MinValue || Change == 0 ? 0 : (Change > 0 ? 1 : 2);

            if (OptionStyle != null)
                pdata.OptionStyle = OptionStyle;
            if (!String.IsNullOrEmpty(Underlying) && String.IsNullOrEmpty(pdata.Future))
            {
                pdata.Future = Underlying;
                pdata.FutureName = Util.GetSymbolName(Underlying);
            }
        }

        /// <summary>Writes the quote into an option row whose underlying it is.</summary>
        public void ApplyAsUnderlying(PositionData pdata)
        {
            pdata.FutureName = String.IsNullOrEmpty(SecurityName) ? Util.GetSymbolName(Symbol) : SecurityName;
            pdata.FuturePrevSettlementPrice = Text(ReferencePrice);
            pdata.FutureSettlementPrice = Text(SettlementPrice);
            pdata.FutureTradingPrice = Text(TradingPrice);
            pdata.FutureChange = Text(Change);
            pdata.FutureChangePercent = Percent(Change, ReferencePrice);
            pdata.ColorFuture = Change == long.MinValue || Change == 0 ? 0 : (Change > 0 ? 1 : 2);
        }

        private static string Percent(long change, long reference)
        {
            if (change == long.MinValue || reference == long.MinValue || reference == 0)
                return null;
            return string.Format("{0:F2}%", (decimal)change / reference * 100);
        }

        /// <summary>Subscribes the symbol's quotes and greeks on api, once per symbol (subscribed
        /// holds the symbols done).</summary>
        public static void Subscribe(TCQuoteAPIEx api, HashSet<string> subscribed, string symbol)
        {
            if (api == null || String.IsNullOrEmpty(symbol))
                return;
            lock (subscribed)
            {
                if (!subscribed.Add(symbol))
                    return;
            }
            TCoreAPI.Quote.SubSymbol(api, 0, symbol);
            TCoreAPI.Quote.SubGreeks(api, symbol, "");
        }
    }
}
