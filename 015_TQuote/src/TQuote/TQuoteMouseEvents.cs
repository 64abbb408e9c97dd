using System;

namespace TQuote
{
    /// <summary>
    /// Snapshot of the row pressed on the board, sent with the "TQuoteMouseEvents" message when a
    /// drag starts. The quote list (Quote.UserControl1) draws it as the drag image and drops it as
    /// "AddToPanelT" data onto a quote tile.
    /// </summary>
    [Serializable]
    public class TQuoteMouseEvents
    {
        public string strSymbol = "";
        public string strName = "";
        public string strPrice = "";
        public string strChange = "";
        public string strPercent = "";
        public string strVolume = "";
        public string strTime = "";
        public string strBidPrice = "";
        public string strAskPrice = "";
        public int nBidVol;
        public int nAskVol;
    }
}
