// Quote.Data: one row of the quote list (UserControl1), also carried by a drag as "AddToPanel"
// to the ladder (UserControl6) and the tiles (UserControl7). Written from its callers: C0 shown
// code, C1 name, C2 bid, C3 ask, C4 last, C5 change, C6 percent, C7 tick volume, C8 total volume,
// C9 time, C10 bid share of the depth (-1 none), C11 hot-month mark, K "open,high,low,last",
// Color_* colour codes (0 none, 1 up, 2 down, 3 upper limit, 4 lower limit). Quote updates arrive
// off the UI thread, so every property raises PropertyChanged for the grid's bindings.
using System.ComponentModel;
using System.Windows;

namespace Quote
{
    /// <summary>The rows and view models of the quote views: a property set to a new value raises
    /// PropertyChanged.</summary>
    public abstract class NotifyingData : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void Set<T>(ref T field, T value, string name)
        {
            if (Equals(field, value))
                return;
            field = value;
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
    }

    public class Data : NotifyingData
    {
        public Data(string c0, string c1, string c2, string c3, string c4, string c5, string c6, string c7,
            string c8, string c9, double c10, string c11, string k, string symbol, Visibility alertVisibility)
        {
            _C0 = c0; _C1 = c1; _C2 = c2; _C3 = c3; _C4 = c4; _C5 = c5; _C6 = c6; _C7 = c7;
            _C8 = c8; _C9 = c9; _C10 = c10; _C11 = c11; _K = k; _Symbol = symbol; _AlertVisibility = alertVisibility;
        }

        private string _C0 = "", _C1 = "", _C2 = "", _C3 = "", _C4 = "", _C5 = "", _C6 = "", _C7 = "", _C8 = "", _C9 = "", _C11 = "", _K = "";
        private double _C10 = -1;
        public string C0 { get { return _C0; } set { Set(ref _C0, value, "C0"); } }
        public string C1 { get { return _C1; } set { Set(ref _C1, value, "C1"); } }
        public string C2 { get { return _C2; } set { Set(ref _C2, value, "C2"); } }
        public string C3 { get { return _C3; } set { Set(ref _C3, value, "C3"); } }
        public string C4 { get { return _C4; } set { Set(ref _C4, value, "C4"); } }
        public string C5 { get { return _C5; } set { Set(ref _C5, value, "C5"); } }
        public string C6 { get { return _C6; } set { Set(ref _C6, value, "C6"); } }
        public string C7 { get { return _C7; } set { Set(ref _C7, value, "C7"); } }
        public string C8 { get { return _C8; } set { Set(ref _C8, value, "C8"); } }
        public string C9 { get { return _C9; } set { Set(ref _C9, value, "C9"); } }
        public double C10 { get { return _C10; } set { Set(ref _C10, value, "C10"); } }
        public string C11 { get { return _C11; } set { Set(ref _C11, value, "C11"); } }
        public string K { get { return _K; } set { Set(ref _K, value, "K"); } }

        private int _Color_Bid, _Color_Ask, _Color_Trade, _Color_TradeQuantity, _Color_Change, _Color_OpeningPrice, _Color_HighPrice,
            _Color_LowPrice, _Color_UpperLimitPrice, _Color_LowerLimitPrice, _Color_SettlementPrice, _Color_YClosedPrice;
        public int Color_Bid { get { return _Color_Bid; } set { Set(ref _Color_Bid, value, "Color_Bid"); } }
        public int Color_Ask { get { return _Color_Ask; } set { Set(ref _Color_Ask, value, "Color_Ask"); } }
        public int Color_Trade { get { return _Color_Trade; } set { Set(ref _Color_Trade, value, "Color_Trade"); } }
        public int Color_TradeQuantity { get { return _Color_TradeQuantity; } set { Set(ref _Color_TradeQuantity, value, "Color_TradeQuantity"); } }
        public int Color_Change { get { return _Color_Change; } set { Set(ref _Color_Change, value, "Color_Change"); } }
        public int Color_OpeningPrice { get { return _Color_OpeningPrice; } set { Set(ref _Color_OpeningPrice, value, "Color_OpeningPrice"); } }
        public int Color_HighPrice { get { return _Color_HighPrice; } set { Set(ref _Color_HighPrice, value, "Color_HighPrice"); } }
        public int Color_LowPrice { get { return _Color_LowPrice; } set { Set(ref _Color_LowPrice, value, "Color_LowPrice"); } }
        public int Color_UpperLimitPrice { get { return _Color_UpperLimitPrice; } set { Set(ref _Color_UpperLimitPrice, value, "Color_UpperLimitPrice"); } }
        public int Color_LowerLimitPrice { get { return _Color_LowerLimitPrice; } set { Set(ref _Color_LowerLimitPrice, value, "Color_LowerLimitPrice"); } }
        public int Color_SettlementPrice { get { return _Color_SettlementPrice; } set { Set(ref _Color_SettlementPrice, value, "Color_SettlementPrice"); } }
        public int Color_YClosedPrice { get { return _Color_YClosedPrice; } set { Set(ref _Color_YClosedPrice, value, "Color_YClosedPrice"); } }

        // Security_Type: 1 stock, 2 future, 3 option, 0 until the first quote arrives.
        private int _Security_Type;
        private string _Symbol = "", _Exchange = "", _Security = "", _Month = "", _CallPut = "", _StrikePrice = "";
        public int Security_Type { get { return _Security_Type; } set { Set(ref _Security_Type, value, "Security_Type"); } }
        public string Symbol { get { return _Symbol; } set { Set(ref _Symbol, value, "Symbol"); } }
        public string Exchange { get { return _Exchange; } set { Set(ref _Exchange, value, "Exchange"); } }
        public string Security { get { return _Security; } set { Set(ref _Security, value, "Security"); } }
        public string Month { get { return _Month; } set { Set(ref _Month, value, "Month"); } }
        public string CallPut { get { return _CallPut; } set { Set(ref _CallPut, value, "CallPut"); } }
        public string StrikePrice { get { return _StrikePrice; } set { Set(ref _StrikePrice, value, "StrikePrice"); } }

        private string _BidVolume = "", _AskVolume = "", _OpeningPrice = "", _ReferencePrice = "", _HighPrice = "", _LowPrice = "",
            _UpperLimitPrice = "", _LowerLimitPrice = "", _SettlementPrice = "", _YClosedPrice = "", _YTradeVolume = "",
            _OpenInterest = "", _YOpenInterest = "", _SymbolCode = "", _BeginDate = "", _EndDate = "";
        public string BidVolume { get { return _BidVolume; } set { Set(ref _BidVolume, value, "BidVolume"); } }
        public string AskVolume { get { return _AskVolume; } set { Set(ref _AskVolume, value, "AskVolume"); } }
        public string OpeningPrice { get { return _OpeningPrice; } set { Set(ref _OpeningPrice, value, "OpeningPrice"); } }
        public string ReferencePrice { get { return _ReferencePrice; } set { Set(ref _ReferencePrice, value, "ReferencePrice"); } }
        public string HighPrice { get { return _HighPrice; } set { Set(ref _HighPrice, value, "HighPrice"); } }
        public string LowPrice { get { return _LowPrice; } set { Set(ref _LowPrice, value, "LowPrice"); } }
        public string UpperLimitPrice { get { return _UpperLimitPrice; } set { Set(ref _UpperLimitPrice, value, "UpperLimitPrice"); } }
        public string LowerLimitPrice { get { return _LowerLimitPrice; } set { Set(ref _LowerLimitPrice, value, "LowerLimitPrice"); } }
        public string SettlementPrice { get { return _SettlementPrice; } set { Set(ref _SettlementPrice, value, "SettlementPrice"); } }
        public string YClosedPrice { get { return _YClosedPrice; } set { Set(ref _YClosedPrice, value, "YClosedPrice"); } }
        public string YTradeVolume { get { return _YTradeVolume; } set { Set(ref _YTradeVolume, value, "YTradeVolume"); } }
        public string OpenInterest { get { return _OpenInterest; } set { Set(ref _OpenInterest, value, "OpenInterest"); } }
        public string YOpenInterest { get { return _YOpenInterest; } set { Set(ref _YOpenInterest, value, "YOpenInterest"); } }
        public string SymbolCode { get { return _SymbolCode; } set { Set(ref _SymbolCode, value, "SymbolCode"); } }
        public string BeginDate { get { return _BeginDate; } set { Set(ref _BeginDate, value, "BeginDate"); } }
        public string EndDate { get { return _EndDate; } set { Set(ref _EndDate, value, "EndDate"); } }

        private Visibility _AlertVisibility = Visibility.Hidden;
        public Visibility AlertVisibility { get { return _AlertVisibility; } set { Set(ref _AlertVisibility, value, "AlertVisibility"); } }

        // The row itself, for templates that bind to the whole row object.
        public object dataobj { get; set; }
    }
}
