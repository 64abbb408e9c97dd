// Quote.BidAskData and Quote.QuoteMatchData: the rows of the five-level ladder (UserControl6).
// BidAskData is one price level: volumes as text, bars as a 0..1 share of the largest volume
// shown, Color_Price the colour code of getColorType, and the bar styles "0" none, "1" ask, "2" bid
// that the constructor gives the ask half and the bid half. QuoteMatchData is one of the last five
// trades: Index its label, the price in the buy or sell column, Color_Price 1 bid / 2 ask.

namespace Quote
{
    public class BidAskData : NotifyingData
    {
        private string _Price = "", _BidVolume = "", _AskVolume = "", _BidBarStyle = "0", _AskBarStyle = "0";
        private double _BidBar, _AskBar;
        private int _Color_Price;
        public string Price { get { return _Price; } set { Set(ref _Price, value, "Price"); } }
        public string BidVolume { get { return _BidVolume; } set { Set(ref _BidVolume, value, "BidVolume"); } }
        public string AskVolume { get { return _AskVolume; } set { Set(ref _AskVolume, value, "AskVolume"); } }
        public double BidBar { get { return _BidBar; } set { Set(ref _BidBar, value, "BidBar"); } }
        public double AskBar { get { return _AskBar; } set { Set(ref _AskBar, value, "AskBar"); } }
        public int Color_Price { get { return _Color_Price; } set { Set(ref _Color_Price, value, "Color_Price"); } }
        public string BidBarStyle { get { return _BidBarStyle; } set { Set(ref _BidBarStyle, value, "BidBarStyle"); } }
        public string AskBarStyle { get { return _AskBarStyle; } set { Set(ref _AskBarStyle, value, "AskBarStyle"); } }
    }

    public class QuoteMatchData : NotifyingData
    {
        private string _Index = "", _BuyPrice = "", _SellPrice = "";
        private int _Color_Price;
        public string Index { get { return _Index; } set { Set(ref _Index, value, "Index"); } }
        public string BuyPrice { get { return _BuyPrice; } set { Set(ref _BuyPrice, value, "BuyPrice"); } }
        public string SellPrice { get { return _SellPrice; } set { Set(ref _SellPrice, value, "SellPrice"); } }
        public int Color_Price { get { return _Color_Price; } set { Set(ref _Color_Price, value, "Color_Price"); } }
    }
}
