using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace TQuote
{
    /// <summary>
    /// State shared by the T-quote board: the strike rows, the call and put rows, the subscribed
    /// symbols, the series' underlying/future/hot symbols and the display settings.
    /// One series is loaded at a time; ClearData empties it before the next one is loaded.
    /// </summary>
    public static class Common
    {
        public static ObservableCollection<PriceData> priceDatas = new ObservableCollection<PriceData>();
        public static ObservableCollection<OptionData> optionDatasCall = new ObservableCollection<OptionData>();
        public static ObservableCollection<OptionData> optionDatasPut = new ObservableCollection<OptionData>();

        // Keyed by strike; decimal keys compare by value, so 18000 and 18000.0 are one key.
        public static Dictionary<decimal, PriceData> dict_priceDatas = new Dictionary<decimal, PriceData>();
        public static Dictionary<decimal, OptionData> dict_optionDatas_call = new Dictionary<decimal, OptionData>();
        public static Dictionary<decimal, OptionData> dict_optionDatas_put = new Dictionary<decimal, OptionData>();

        public static List<decimal> list_price = new List<decimal>();
        public static List<string> list_sub_symbols = new List<string>();

        /// <summary>Name of the OptionData property the bars show (persisted as BarValuePropertyName).</summary>
        public static string BarValuePropertyName = "";
        public static double max_barValue = 0.0;

        // The series' related symbols, taken from its option quotes.
        public static string Underlying = "";
        public static string Future = "";
        public static string Hot = "";

        public static string option_style = "";
        public static string end_date_option = "";
        public static int left_day_option = 0;
        public static decimal point_value = decimal.Zero;

        /// <summary>0: the underlying's price drives the at-the-money strike; 1: the future's.</summary>
        public static int ATMPriceType = 0;
        public static string target_symbol_underlying = "";
        public static decimal target_price_underlying = decimal.Zero;
        /// <summary>The strike SetPrices picked for the at-the-money price.</summary>
        public static decimal price_S = decimal.Zero;
        public static bool isScrollIntoView = false;

        // Decimal places of the greeks shown on the board.
        public static int frac_IV = 2;
        public static int frac_Delta = 4;
        public static int frac_Gamma = 4;
        public static int frac_Theta = 4;
        public static int frac_Vega = 4;
        public static int frac_Rho = 4;

        /// <summary>
        /// Price-state colour code: 0 par, 1 up, 2 down, 3 at or above the upper limit, 4 at or
        /// below the lower limit (type 1). Type 0 compares with the reference only. A missing value
        /// (long.MinValue) or zero gives 0. The same rule as NewOrderBox's getColorType.
        /// </summary>
        public static int getColorType(int type, long value, long reference, long upper, long lower)
        {
            if (value == long.MinValue)
                return 0;
            if (upper == 0 || lower == 0 || upper == long.MinValue || lower == long.MinValue)
                type = 0;
            if (value == 0 || value == reference)
                return 0;
            if (type == 1)
            {
                if (value >= upper) return 3;
                if (value <= lower) return 4;
            }
            else if (type != 0)
                return 0;
            return value > reference ? 1 : 2;
        }

        /// <summary>
        /// Picks price_S, the strike closest to the target price (the lower one on a tie); with no
        /// target price (0 or less), the middle strike of the series.
        /// </summary>
        public static void SetPrices(decimal targetPrice)
        {
            if (list_price.Count == 0)
                return;
            List<decimal> sorted = list_price.OrderBy(p => p).ToList();
            if (targetPrice <= decimal.Zero)
                price_S = sorted[sorted.Count / 2];
            else
                price_S = sorted.OrderBy(p => Math.Abs(p - targetPrice)).First();
        }

        /// <summary>
        /// Empties the loaded series so the next one starts clean, including the related symbols
        /// (so they are subscribed again) and the per-series values taken from the first quotes.
        /// </summary>
        public static void ClearData()
        {
            priceDatas.Clear();
            optionDatasCall.Clear();
            optionDatasPut.Clear();
            dict_priceDatas.Clear();
            dict_optionDatas_call.Clear();
            dict_optionDatas_put.Clear();
            list_price.Clear();
            max_barValue = 0.0;
            Underlying = "";
            Future = "";
            Hot = "";
            option_style = "";
            end_date_option = "";
            left_day_option = 0;
            point_value = decimal.Zero;
            target_symbol_underlying = "";
            target_price_underlying = decimal.Zero;
            price_S = decimal.Zero;
            isScrollIntoView = false;
        }
    }
}
