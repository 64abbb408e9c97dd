namespace TQuote
{
    /// <summary>
    /// Settings of the board's quote-monitor mode. When showTechChartButton is on (and the board
    /// runs as a quote monitor), new option rows show bid and ask as clickable links.
    /// </summary>
    public static class TargetQuote
    {
        public static bool showTechChartButton = false;
    }
}
