/*
 * Works out a displayable mid price for an order box from bid, ask and last trade, snapping it to
 * a price the symbol can trade at, and decides which quote-depth rows to show, what colour code a
 * price gets and which order buttons are enabled. CalcMidPrice takes its tick size from the
 * m_priceInterval field and asks TCoreAPI.Util.GetPriceByTick for candidate prices next to the
 * bid. ShowHideBidAsk reads the shared symbolData quote levels and changes grid_quote row heights
 * on the UI thread. Each instance method catches its own exceptions and sends them to
 * Func.SystemLogger instead of rethrowing.
 */
using I4Framework;
using System;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;

using Xceed.Wpf.Toolkit;

using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using TCoreAPI;
using System.Windows.Threading;

namespace NewOrderBox
{
    /// <summary>
    /// MainWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class OrderBox : System.Windows.Controls.UserControl
    {
        // 틱을 계산하여 잘못된 값 보정
        private string CalcMidPrice(string Symbol ,string Bid,string Ask,string TradingPrice)
        {
            // Stays "-" when bid or ask cannot be parsed, and also when an exception is thrown
            // before any candidate is chosen, so callers get either "-" or a decimal price string.
            string midprice = "-";
            try
            {
                decimal decTradingPrice = 0; //TradingPrice
                decimal decBid    = 0;
                decimal decAsk    = 0;
                decimal decMidPrice = 0;

                decimal.TryParse(TradingPrice, out decTradingPrice);
                bool hasBid = decimal.TryParse(Bid,          out decBid);
                bool hasAsk = decimal.TryParse(Ask,          out decAsk);
                if (!hasBid || !hasAsk)
                    return midprice;

                // A last trade that fails to parse stays 0. A bid or ask that fails to parse
                // gives "-".
                decMidPrice = (decBid + decAsk) / 2;

                // Prices become whole tick counts here, and the cast truncates toward zero. With
                // bid 100, ask 101 and an interval of 0.5, the mid is 100.5, which gives 201 ticks
                // against 200 for the bid. A zero interval throws DivideByZeroException, and a
                // count beyond int range throws OverflowException; both land in the catch below.
                int decTickCalcMidPrice = (int)(decMidPrice / m_priceInterval);
                int decTickBid      = (int)(decBid / m_priceInterval);
                decimal compareLow  = 0;
                decimal compareHigh = 0;

                // This is the tick offset from the bid where the mid should lie, 1 in the example
                // above. The candidates are then built by stepping from the bid rather than from
                // the raw mid.
                int deltaTick = decTickCalcMidPrice - decTickBid;
                int myloop = 0; //무한루프 방지
                do
                {
                    myloop++; 
                    // compareLow and compareHigh are the symbol's prices deltaTick and deltaTick +
                    // 1 ticks from the bid. In the example, if compareLow comes back as 100.5, it
                    // equals the mid and 100.5 is returned unchanged.
                    compareLow  = TCoreAPI.Util.GetPriceByTick(Symbol, decBid, deltaTick);
                    compareHigh = TCoreAPI.Util.GetPriceByTick(Symbol, decBid, deltaTick + 1);
                    if (compareLow == decMidPrice) // 계산값0
                    {
                        midprice = decMidPrice.ToString();
                        break;
                    }
                    else if (compareHigh == decMidPrice) // 계산값0
                    {
                        midprice = decMidPrice.ToString();
                        break;
                    }
                    else if (compareLow > decMidPrice) //계산값 +
                    {
                        // The lower candidate is already above the mid. Whichever of the bid and
                        // that candidate lies nearer the last trade wins, and a tie goes to the
                        // bid.
                        decimal gapCurrMidprice = Math.Abs(decBid - decTradingPrice);
                        decimal gapCompareLow = Math.Abs(compareLow - decTradingPrice);

                        if (gapCurrMidprice > gapCompareLow)
                        {
                            midprice = compareLow.ToString(); // 허수
                            break;
                        }
                        else if (gapCurrMidprice < gapCompareLow)
                        {
                            midprice = decBid.ToString(); 
                            break;
                        }
                        else
                        {
                            midprice = decBid.ToString();
                            break;
                        }
                    }
                    else if (compareHigh < decMidPrice) // 계산값-
                    {
                        // This mirrors the case above. When the upper candidate is below the mid,
                        // the ask is weighed against it by distance to the last trade, and a tie
                        // keeps the ask.
                        decimal gapCurrMidprice  = Math.Abs(decAsk - decTradingPrice);
                        decimal gapCompareHigh   = Math.Abs(compareHigh - decTradingPrice);

                        if (gapCurrMidprice > gapCompareHigh)
                        {
                            midprice = compareHigh.ToString();
                            break;
                        }
                        else if (gapCurrMidprice < gapCompareHigh)
                        {
                            midprice = decAsk.ToString();
                            break;
                        }
                        else
                        {
                            midprice = decAsk.ToString();
                            break;
                        }
                    }
                    else if (compareLow < decMidPrice && compareHigh > decMidPrice)
                    {
                        // The mid falls strictly between two tradable prices, so the one nearer
                        // the last trade is used and a tie picks the lower price. With candidates
                        // 100 and 100.5 and a last trade of 100.4, the result is 100.5.
                        decimal gapCompareLow   = Math.Abs(compareLow - decTradingPrice);
                        decimal gapCompareHigh  = Math.Abs(compareHigh - decTradingPrice);
                        if (gapCompareLow > gapCompareHigh)
                        {
                            midprice = compareHigh.ToString();
                            break;
                        }
                        else if (gapCompareLow < gapCompareHigh)
                        {
                            midprice = compareLow.ToString();
                            break;
                        }
                        else
                        {
                            midprice = compareLow.ToString();
                            break;
                        }
                    }

                    deltaTick++;
                } while (compareLow <= decAsk && myloop < 10);
            }
            catch (Exception e)
            {
                // The exception is logged as critical and not rethrown, so the method still
                // returns a string.
                Func.SystemLogger(Define.LogStatus.CRITICAL, this, e.Message + System.Environment.NewLine + e.StackTrace);
            }
            return midprice;
        }

        private void ShowHideBidAsk()
        {
            // BeginInvoke queues the work on the window's dispatcher and returns at once. The row
            // heights therefore change later on the UI thread, not before this method returns.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                try
                {
                    // Depth levels 1 to 4 map to grid rows 5 to 8. A row collapses to zero height
                    // only when both its bid and its ask are empty strings; a null value is not
                    // equal to "" and keeps the row visible.
                    if (symbolData.Bid1 == "" && symbolData.Ask1 == "")
                    {
                        grid_quote.RowDefinitions[5].Height = new GridLength(0);
                    }
                    else
                    {
                        grid_quote.RowDefinitions[5].Height = new GridLength(1, GridUnitType.Auto);
                    }
                    if (symbolData.Bid2 == "" && symbolData.Ask2 == "")
                    {
                        grid_quote.RowDefinitions[6].Height = new GridLength(0);
                    }
                    else
                    {
                        grid_quote.RowDefinitions[6].Height = new GridLength(1, GridUnitType.Auto);
                    }
                    if (symbolData.Bid3 == "" && symbolData.Ask3 == "")
                    {
                        grid_quote.RowDefinitions[7].Height = new GridLength(0);
                    }
                    else
                    {
                        grid_quote.RowDefinitions[7].Height = new GridLength(1, GridUnitType.Auto);
                    }
                    if (symbolData.Bid4 == "" && symbolData.Ask4 == "")
                    {
                        grid_quote.RowDefinitions[8].Height = new GridLength(0);
                    }
                    else
                    {
                        grid_quote.RowDefinitions[8].Height = new GridLength(1, GridUnitType.Auto);
                    }
                }
                catch (Exception e)
                {
                    Func.SystemLogger(Define.LogStatus.CRITICAL, this, e.Message + System.Environment.NewLine + e.StackTrace);
                }
            }));
        }

        /// <summary>
        /// type:
        /// 0	none
        /// 1	시세
        /// 2	전일대비
        /// 
        /// value	현재값
        /// reference	전일종가
        /// upper	상한가
        /// lower	하한가
        /// retrun	LightColor 번호
        /// 0	검정
        /// 1	빨강
        /// 2	파랑
        /// 3	연빨강
        /// 4	연파랑
        /// </summary>
        /// <param name="type"></param>
        /// <param name="value"></param>
        /// <param name="reference"></param>
        /// <param name="upper"></param>
        /// <param name="lower"></param>
        public static int getColorType(int type, long value, long reference, long upper, long lower)
        {
            // long.MinValue marks a missing current value and always gives black (0).
            if (value == long.MinValue)
                return 0;
            // If either price limit is 0 or long.MinValue, the limit colours cannot be judged, so
            // type 1 is treated as type 0.
            if (upper == 0 || lower == 0 || upper == long.MinValue || lower == long.MinValue)
                type = 0;
            if (type == 0)
            {
                if (value == 0) return 0;
                if (value == reference) return 0;
                if (value > reference) return 1;
                if (value < reference) return 2;
                return 0;
            }
            else if (type == 1)
            {
                if (value == 0) return 0;
                if (value == reference) return 0;
                // The limit checks run before the reference comparison. With reference 100, upper
                // 130 and lower 70, a value of 130 gives 3 rather than 1, while 120 gives 1.
                if (value >= upper) return 3;
                if (value <= lower) return 4;
                if (value > reference) return 1;
                if (value < reference) return 2;
                return 0;
            }
            else if (type == 2)
            {
                // Type 2 and any other type value fall through to black (0).
                return 0;
            }
            return 0;
        }

        private void combobox_PositionEffect_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // The as cast yields null for a non-ComboBoxItem selection, and a null item or
                // null Tag throws on the next line. That exception is logged and both buttons keep
                // their previous state.
                ComboBoxItem selecteditem = this.combobox_PositionEffect.SelectedItem as ComboBoxItem;

                // Tag "10" leaves only sell enabled, tag "11" leaves only buy enabled, and any
                // other tag enables both buttons.
                if (selecteditem.Tag.ToString() == "10")
                {
                    btn_buy.IsEnabled = false;
                    btn_sell.IsEnabled = true;
                }
                else if (selecteditem.Tag.ToString() == "11")
                {
                    btn_buy.IsEnabled = true;
                    btn_sell.IsEnabled = false;
                }
                else
                {
                    btn_buy.IsEnabled = true;
                    btn_sell.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.CRITICAL, this, ex.Message + System.Environment.NewLine + ex.StackTrace);
            }
        }
    }
}
