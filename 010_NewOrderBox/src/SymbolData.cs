using System.Windows.Media;

namespace NewOrderBox
{
    /// <summary>
    /// The quote panel's data (grid_quote and the contract box bind to it): top of book, four
    /// depth levels, session figures, mid price and days to expiry, all as display text.
    /// </summary>
    public class SymbolData : DepthData
    {
        private string m_Symbol = "";
        /// <summary>
        /// Setting the symbol also refreshes SymbolName, the name shown in the contract box.
        /// </summary>
        public string Symbol
        {
            get { return m_Symbol; }
            set { m_Symbol = value ?? ""; OnPropertyChanged("Symbol"); OnPropertyChanged("SymbolName"); }
        }

        /// <summary>
        /// The display name of Symbol, empty while no symbol is set.
        /// </summary>
        public string SymbolName
        {
            get { return m_Symbol == "" ? "" : TCoreAPI.Util.GetSymbolName(m_Symbol); }
        }

        private string m_Product = "";
        public string Product { get { return m_Product; } set { m_Product = value; OnPropertyChanged("Product"); } }
        private string m_Bid = "";
        public string Bid { get { return m_Bid; } set { m_Bid = value; OnPropertyChanged("Bid"); } }
        private string m_Ask = "";
        public string Ask { get { return m_Ask; } set { m_Ask = value; OnPropertyChanged("Ask"); } }
        private string m_BidVolume = "";
        public string BidVolume { get { return m_BidVolume; } set { m_BidVolume = value; OnPropertyChanged("BidVolume"); } }
        private string m_AskVolume = "";
        public string AskVolume { get { return m_AskVolume; } set { m_AskVolume = value; OnPropertyChanged("AskVolume"); } }
        private string m_BidVolume1 = "";
        public string BidVolume1 { get { return m_BidVolume1; } set { m_BidVolume1 = value; OnPropertyChanged("BidVolume1"); } }
        private string m_BidVolume2 = "";
        public string BidVolume2 { get { return m_BidVolume2; } set { m_BidVolume2 = value; OnPropertyChanged("BidVolume2"); } }
        private string m_BidVolume3 = "";
        public string BidVolume3 { get { return m_BidVolume3; } set { m_BidVolume3 = value; OnPropertyChanged("BidVolume3"); } }
        private string m_BidVolume4 = "";
        public string BidVolume4 { get { return m_BidVolume4; } set { m_BidVolume4 = value; OnPropertyChanged("BidVolume4"); } }
        private string m_AskVolume1 = "";
        public string AskVolume1 { get { return m_AskVolume1; } set { m_AskVolume1 = value; OnPropertyChanged("AskVolume1"); } }
        private string m_AskVolume2 = "";
        public string AskVolume2 { get { return m_AskVolume2; } set { m_AskVolume2 = value; OnPropertyChanged("AskVolume2"); } }
        private string m_AskVolume3 = "";
        public string AskVolume3 { get { return m_AskVolume3; } set { m_AskVolume3 = value; OnPropertyChanged("AskVolume3"); } }
        private string m_AskVolume4 = "";
        public string AskVolume4 { get { return m_AskVolume4; } set { m_AskVolume4 = value; OnPropertyChanged("AskVolume4"); } }
        private string m_Open = "";
        public string Open { get { return m_Open; } set { m_Open = value; OnPropertyChanged("Open"); } }
        private string m_High = "";
        public string High { get { return m_High; } set { m_High = value; OnPropertyChanged("High"); } }
        private string m_Low = "";
        public string Low { get { return m_Low; } set { m_Low = value; OnPropertyChanged("Low"); } }
        private string m_Volume = "";
        public string Volume { get { return m_Volume; } set { m_Volume = value; OnPropertyChanged("Volume"); } }
        private string m_Change = "";
        public string Change { get { return m_Change; } set { m_Change = value; OnPropertyChanged("Change"); } }
        private string m_ChangePercent = "";
        public string ChangePercent { get { return m_ChangePercent; } set { m_ChangePercent = value; OnPropertyChanged("ChangePercent"); } }
        private string m_Mid = "";
        public string Mid { get { return m_Mid; } set { m_Mid = value; OnPropertyChanged("Mid"); } }
        private Brush m_Color_Change;
        public Brush Color_Change { get { return m_Color_Change; } set { m_Color_Change = value; OnPropertyChanged("Color_Change"); } }
        private int m_LeftDay;
        public int LeftDay { get { return m_LeftDay; } set { m_LeftDay = value; OnPropertyChanged("LeftDay"); } }
    }
}
