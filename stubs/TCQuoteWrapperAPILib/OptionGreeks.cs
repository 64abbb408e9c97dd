// Stand-in for TCQuoteWrapperAPILib.OptionGreeks, a greeks record of the quote COM server (not rebuilt).
// Values are scaled by 10^10; long.MinValue = no value.

namespace TCQuoteWrapperAPILib
{
    public partial class OptionGreeks
    {
        public string Symbol { get; set; }
        public long HV_W4 { get; set; } = long.MinValue;
        public long ImpVol { get; set; } = long.MinValue;
        public long PreImpVol { get; set; } = long.MinValue;
        public long Delta { get; set; } = long.MinValue;
        public long Gamma { get; set; } = long.MinValue;
        public long Theta { get; set; } = long.MinValue;
        public long Vega { get; set; } = long.MinValue;
        public long Rho { get; set; } = long.MinValue;
        public long BIV { get; set; } = long.MinValue;
        public long SIV { get; set; } = long.MinValue;
        public long Margin { get; set; } = long.MinValue;
        public long TheoVal { get; set; } = long.MinValue;
        public long ExtVal { get; set; } = long.MinValue;
        public long IntVal { get; set; } = long.MinValue;
    }
}
