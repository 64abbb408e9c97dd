// Stand-in for TCoreAPI.Util (the platform-core helper library; not rebuilt here): price display
// conversion and the instrument table. The host fills Instruments; unknown symbols get an empty record.
using System.Collections.Generic;
using System.Globalization;

namespace TCoreAPI
{
    public static partial class Util
    {
        /// <summary>Fixed-point scale of the quote server's prices (the callers divide greeks by the same 10^10).</summary>
        public const decimal PriceScale = 10000000000m;

        public partial class InstrumentInfo
        {
            public string Symbol { get; set; } = "";
            public string TickSize { get; set; } = "";
            public string PointValue { get; set; } = "";
        }

        public static readonly Dictionary<string, InstrumentInfo> Instruments = new Dictionary<string, InstrumentInfo>();

        public static InstrumentInfo GetInstrumentInfo(string symbol)
        {
            lock (Instruments)
                return symbol != null && Instruments.TryGetValue(symbol, out InstrumentInfo i) ? i : new InstrumentInfo { Symbol = symbol ?? "" };
        }

        /// <summary>A raw server price as text, with as many decimals as the instrument's tick size
        /// has (trailing zeros trimmed when the tick size is unknown).</summary>
        public static string ConvertToDisplay(string symbol, long value)
        {
            decimal d = value / PriceScale;
            string tick = GetInstrumentInfo(symbol).TickSize;
            if (decimal.TryParse(tick, NumberStyles.Any, CultureInfo.InvariantCulture, out decimal t) && t > 0)
            {
                string ts = t.ToString("0.##########", CultureInfo.InvariantCulture);
                int places = ts.IndexOf('.') < 0 ? 0 : ts.Length - ts.IndexOf('.') - 1;
                return d.ToString("F" + places, CultureInfo.InvariantCulture);
            }
            return d.ToString("0.##########", CultureInfo.InvariantCulture);
        }
    }
}
