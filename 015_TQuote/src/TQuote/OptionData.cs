/*
 * Holds the live quote for one option row as a bindable object whose properties a WPF view reads.
 * Each setter ignores a value equal to the stored one and otherwise stores it and raises
 * PropertyChanged with the property's name, so only real changes reach the bindings. A few
 * properties are derived: OpenInterestChange is computed on read and is announced by the two
 * open-interest setters, and BarValueRatio is recalculated whenever BarValue or MaxBarValue
 * changes. The bid/ask presentation fields are set once in the constructor from two static flags.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.ComponentModel;
using System.Windows.Input;

namespace TQuote
{
    /// <summary>
    /// Change notification is the whole contract with the view, so any new bindable property needs
    /// a setter that calls Notify with its exact property name.
    /// </summary>
    public class OptionData : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises the event only when at least one handler is attached. The name passed must match
        /// the property name exactly, or bound controls will not refresh.
        /// </summary>
        protected void Notify(string propName) { if (this.PropertyChanged != null) { PropertyChanged(this, new PropertyChangedEventArgs(propName)); } }

        /// <summary>
        /// Symbol and strike price are the only values the constructor requires; every other quote
        /// field starts at its default (null, 0, or 0.0) until a setter fills it in.
        /// </summary>
        private string _Symbol;  //代碼
        private decimal _StrikePrice;  //履約價

        /// <summary>
        /// Most prices and Greeks are kept as ready-formatted strings, so any comparison or
        /// blanking below works on the text, not on a number.
        /// </summary>
        private string _Ask;  //委賣譚
        private string _Bid;  //委買譚
        private int _AskVolume;  //委賣量
        private int _BidVolume;  //委買量
        private string _Change;  //漲跌
        private string _ChangePercent;  //漲跌比例
        private string _TradingPrice;  //成交譚
        private string _ReferencePrice;  //參考譚
        private string _OpeningPrice;  //開盤譚
        private string _HighPrice;  //最高譚
        private string _LowPrice;  //最低譚
        private string _YClosedPrice;  //昨收譚
        private string _UpperLimitPrice;  //漲停譚
        private string _LowerLimitPrice;  //跌停譚
        private string _TradeQuantity;  //成交量
        private string _TradeVolume;  //成交額
        private string _YTradeVolume;  //昨量
        private string _Delta;  //D
        private string _Gamma;  //G
        private string _Theta;  //T
        private string _Vega;  //V
        private string _Rho;  //R
        private string _TimeValue;  //Time Value
        private string _InnerValue;  //Inner Value
        private string _Theory;  //理論譚
        private string _IV;  //IV
        private string _SettlementPrice;  //結算譚
        private string _SecurityName;  //商品名稱
        private string _Month;  //月份
        private string _CallPut;  //Call/Put
        /// <summary>
        /// Open-interest figures are integers so that OpenInterestChange can subtract them
        /// directly.
        /// </summary>
        private int _OpenInterest;  //未平倉量
        private int _YOpenInterest;  //昨未平倉量
        private int _OpenInterestChange;  //未平倉增減
        private string _BIV;  //買IV
        private string _SIV;  //賣IV
        private string _PreIV;  //昨IV
        private string _HV20;  //HV
        private string _IVChange;  //IVChange
        /// <summary>
        /// Raw inputs for a proportional bar; the ratio field is only written through the
        /// BarValueRatio property, from the BarValue and MaxBarValue setters.
        /// </summary>
        private double _BarValue;  //Bar Value      
        private double _MaxBarValue;  //Max Bar Value
        private double _BarValueRatio; // Bar Value Ratio
        private string _EndDate;  //最後交易日
        private string _UpdateTime;  //資料時間
        private string _Margin;  //保證金
        private int _Position; //持倉
        /// <summary>
        /// Colour states are plain integers; this class only stores them and announces changes, and
        /// how each number maps to a colour is decided outside it.
        /// </summary>
        private int _ColorTrade;  //成交譚顏色
        private int _ColorChange;  //漲跌顏色
        private int _ColorAsk;  //委賣譚顏色
        private int _ColorBid; //委買譚顏色
        private int _ColorSettlement; //結算譚顏色

        private int _ColorDelta;  //D顏色
        private int _ColorGamma;  //G顏色
        private int _ColorTheta;  //T顏色
        private int _ColorVega;  //V顏色
        private int _ColorRho;  //R顏色

        private int _ColorOpeningPrice;  //開盤譚顏色
        private int _ColorHighPrice;  //最高譚顏色
        private int _ColorLowPrice;  //最低譚顏色
        private int _ColorYClosedPrice;  //昨收譚顏色
        private int _ColorUpperLimitPrice;  //漲停譚顏色
        private int _ColorLowerLimitPrice; //跌停譚顏色

        private Brush _BorderColor;

        /// <summary>
        /// Presentation state for the bid/ask cells, decided in the constructor and changeable
        /// later through the matching properties.
        /// </summary>
        private Cursor _BidAskCursor;
        private string _BidAskDecorations;
        private Visibility _BidAskButtonVisibility;
        private Visibility _BidAskTextVisibility;
        private double _BidAskButtonMaxHeight;

        /// <summary>
        /// Refers back to this instance after construction, so a binding to dataobj yields the row
        /// object itself.
        /// </summary>
        private object _dataobj;

        /// <summary>
        /// Writes the backing fields directly, so no PropertyChanged events fire during
        /// construction.
        /// </summary>
        public OptionData(string symbol,decimal strikeprice)
        {
            _Symbol = symbol;
            _StrikePrice = strikeprice;

            // Both static flags are read only here. If either changes later, existing rows keep
            // their old bid/ask style unless the BidAsk properties are set explicitly.
            if (TQuoteUC.bQuoteMonitor && TargetQuote.showTechChartButton)
            {
                // Clickable mode shows the button with a hand cursor and an underline decoration
                // and collapses the plain text. The else branch does the reverse, so exactly one
                // of the two elements is visible.
                _BidAskCursor = Cursors.Hand;
                _BidAskDecorations = "underline";
                _BidAskButtonVisibility = Visibility.Visible;
                _BidAskTextVisibility = Visibility.Collapsed;
            }
            else
            {
                _BidAskCursor = Cursors.Arrow;
                _BidAskDecorations = "";
                _BidAskButtonVisibility = Visibility.Collapsed;
                _BidAskTextVisibility = Visibility.Visible;
            }
            // Stores the raw font size; the getter of BidAskButtonMaxHeight adds padding on top of
            // it.
            _BidAskButtonMaxHeight = TQuoteUC.fontsize;

            _dataobj = this;
        }

        /// <summary>
        /// Always reads as empty text, and writes are discarded, so a two-way binding on this
        /// property cannot fail or change anything.
        /// </summary>
        public string RowTitle { get { return ""; } set { } }

        public String Symbol
        {
            get { return _Symbol; }
            // Strings compare by content here, so setting the same text again raises no event.
            set { if (_Symbol == value) return; _Symbol = value; Notify("Symbol"); }
        }
        public decimal StrikePrice
        {
            get { return _StrikePrice; }
            set { if (_StrikePrice == value) return; _StrikePrice = value; Notify("StrikePrice"); }
        }

        public string Ask
        {
            get { return _Ask; }
            set { if (_Ask == value) return; _Ask = value; Notify("Ask"); }
        }
        public string Bid
        {
            get { return _Bid; }
            set { if (_Bid == value) return; _Bid = value; Notify("Bid"); }
        }

        public int AskVolume
        {
            get { return _AskVolume; }
            set { if (_AskVolume == value) return; _AskVolume = value; Notify("AskVolume"); }
        }
        public int BidVolume
        {
            get { return _BidVolume; }
            set { if (_BidVolume == value) return; _BidVolume = value; Notify("BidVolume"); }
        }

        public String Change
        {
            get { return _Change; }
            set { if (_Change == value) return; _Change = value; Notify("Change"); }
        }

        public String ChangePercent
        {
            // A zero change stored as "0.00%" is shown as empty. The setter compares against the
            // stored raw text, so assigning "0.00%" again is still treated as no change.
            get { if (_ChangePercent == "0.00%") return ""; else return _ChangePercent; }
            set { if (_ChangePercent == value) return; _ChangePercent = value; Notify("ChangePercent"); }
        }

        public String TradingPrice
        {
            get { return _TradingPrice; }
            set { if (_TradingPrice == value) return; _TradingPrice = value; Notify("TradingPrice"); }
        }

        public String ReferencePrice
        {
            get { return _ReferencePrice; }
            set { if (_ReferencePrice == value) return; _ReferencePrice = value; Notify("ReferencePrice"); }
        }

        public String OpeningPrice
        {
            get { return _OpeningPrice; }
            set { if (_OpeningPrice == value) return; _OpeningPrice = value; Notify("OpeningPrice"); }
        }

        public String HighPrice
        {
            get { return _HighPrice; }
            set { if (_HighPrice == value) return; _HighPrice = value; Notify("HighPrice"); }
        }

        public String LowPrice
        {
            get { return _LowPrice; }
            set { if (_LowPrice == value) return; _LowPrice = value; Notify("LowPrice"); }
        }

        public String YClosedPrice
        {
            get { return _YClosedPrice; }
            set { if (_YClosedPrice == value) return; _YClosedPrice = value; Notify("YClosedPrice"); }
        }

        public String UpperLimitPrice
        {
            get { return _UpperLimitPrice; }
            set { if (_UpperLimitPrice == value) return; _UpperLimitPrice = value; Notify("UpperLimitPrice"); }
        }

        public String LowerLimitPrice
        {
            get { return _LowerLimitPrice; }
            set { if (_LowerLimitPrice == value) return; _LowerLimitPrice = value; Notify("LowerLimitPrice"); }
        }

        public string TradeQuantity
        {
            // A stored "0" is shown as empty. TradeVolume and YTradeVolume use the same rule, and
            // the match is on the exact text, so values like "0.0" are still displayed.
            get { if (_TradeQuantity == "0") return ""; else return _TradeQuantity; }
            set { if (_TradeQuantity == value) return; _TradeQuantity = value; Notify("TradeQuantity"); }
        }

        public String TradeVolume
        {
            get { if (_TradeVolume == "0") return ""; else return _TradeVolume; }
            set { if (_TradeVolume == value) return; _TradeVolume = value; Notify("TradeVolume"); }

        }

        public String YTradeVolume
        {
            get { if (_YTradeVolume == "0") return ""; else return _YTradeVolume; }
            set { if (_YTradeVolume == value) return; _YTradeVolume = value; Notify("YTradeVolume"); }
        }

        public String Delta
        {
            get { return _Delta; }
            set { if (_Delta == value) return; _Delta = value; Notify("Delta"); }
        }

        public String Gamma
        {
            get { return _Gamma; }
            set { if (_Gamma == value) return; _Gamma = value; Notify("Gamma"); }
        }

        public String Theta
        {
            get { return _Theta; }
            set { if (_Theta == value) return; _Theta = value; Notify("Theta"); }
        }

        public String Vega
        {
            get { return _Vega; }
            set { if (_Vega == value) return; _Vega = value; Notify("Vega"); }
        }

        public String Rho
        {
            get { return _Rho; }
            set { if (_Rho == value) return; _Rho = value; Notify("Rho"); }
        }

        public String TimeValue
        {
            get { return _TimeValue; }
            set { if (_TimeValue == value) return; _TimeValue = value; Notify("TimeValue"); }
        }

        public String InnerValue
        {
            get { return _InnerValue; }
            set { if (_InnerValue == value) return; _InnerValue = value; Notify("InnerValue"); }
        }

        public String Theory
        {
            get { return _Theory; }
            set { if (_Theory == value) return; _Theory = value; Notify("Theory"); }
        }

        public String IV
        {
            get { return _IV; }
            set { if (_IV == value) return; _IV = value; Notify("IV"); }
        }

        public String SettlementPrice
        {
            get { return _SettlementPrice; }
            set { if (_SettlementPrice == value) return; _SettlementPrice = value; Notify("SettlementPrice"); }
        }

        public String SecurityName
        {
            get { return _SecurityName; }
            set { if (_SecurityName == value) return; _SecurityName = value; Notify("SecurityName"); }
        }

        public String Month
        {
            get { return _Month; }
            set { if (_Month == value) return; _Month = value; Notify("Month"); }
        }

        public String CallPut
        {
            get { return _CallPut; }
            set { if (_CallPut == value) return; _CallPut = value; Notify("CallPut"); }
        }

        public String HV20
        {
            get { return _HV20; }
            set { if (_HV20 == value) return; _HV20 = value; Notify("HV20"); }
        }

        public String IVChange
        {
            get { return _IVChange; }
            set { if (_IVChange == value) return; _IVChange = value; Notify("IVChange"); }
        }

        public int OpenInterest
        {
            get { return _OpenInterest; }
            // Also announces OpenInterestChange, because that value is computed from this field
            // and has no setter logic of its own.
            set { if (_OpenInterest == value) return; _OpenInterest = value; Notify("OpenInterest"); Notify("OpenInterestChange"); }
        }

        public int YOpenInterest
        {
            get { return _YOpenInterest; }
            // Same reason as OpenInterest: either input changing alters the difference.
            set { if (_YOpenInterest == value) return; _YOpenInterest = value; Notify("YOpenInterest"); Notify("OpenInterestChange"); }
        }

        public int OpenInterestChange
        {
            // Worked on each read from the two public properties, e.g. OpenInterest 1200 and
            // YOpenInterest 1000 give 200. The empty setter means writes through a binding are
            // ignored.
            get { return OpenInterest - YOpenInterest; }
            set { }
        }

        public String BIV
        {
            get { return _BIV; }
            set { if (_BIV == value) return; _BIV = value; Notify("BIV"); }
        }

        public String SIV
        {
            get { return _SIV; }
            set { if (_SIV == value) return; _SIV = value; Notify("SIV"); }
        }

        public String PreIV
        {
            get { return _PreIV; }
            set { if (_PreIV == value) return; _PreIV = value; Notify("PreIV"); }
        }

        /// <summary>
        /// BarValue and MaxBarValue raise their own names (the bars bind them) and refresh
        /// BarValueRatio.
        /// </summary>
        public double BarValue
        {
            get { return _BarValue; }
            set { if (_BarValue == value) return; _BarValue = value; Notify("BarValue");
            // A zero maximum yields a ratio of 0 instead of dividing by zero. Otherwise, e.g.
            // BarValue 30 over MaxBarValue 120 gives 0.25. Assigning through the BarValueRatio
            // property means a notification fires only if the ratio actually changes.
            if (_MaxBarValue == 0) BarValueRatio = 0; else BarValueRatio = _BarValue / _MaxBarValue; }
        }

        public double MaxBarValue
        {
            get { return _MaxBarValue; }
            set
            {
                if (_MaxBarValue == value) return;
                _MaxBarValue = value;
                Notify("MaxBarValue");
                // Mirrors the BarValue setter, so the ratio stays current no matter which of the
                // two values is updated first.
                if (_MaxBarValue == 0) BarValueRatio = 0; else BarValueRatio = _BarValue / _MaxBarValue;
            }
        }

        public double BarValueRatio
        {
            get { return _BarValueRatio; }
            // Can also be set directly, but the next change to BarValue or MaxBarValue overwrites
            // it with the computed ratio.
            set { if (_BarValueRatio == value) return; _BarValueRatio = value; Notify("BarValueRatio"); }
        }

        public String EndDate
        {
            get { return _EndDate; }
            set { if (_EndDate == value) return; _EndDate = value; Notify("EndDate"); }
        }

        public String UpdateTime
        {
            get { return _UpdateTime; }
            set { if (_UpdateTime == value) return; _UpdateTime = value; Notify("UpdateTime"); }
        }

        public String Margin
        {
            get { return _Margin; }
            set { if (_Margin == value) return; _Margin = value; Notify("Margin"); }
        }

        public int Position
        {
            get { return _Position; }
            set { if (_Position == value) return; _Position = value; Notify("Position"); }
        }

        /// <summary>
        /// Each colour setter raises only its own name, so a cell bound to a colour refreshes
        /// independently of the value it colours.
        /// </summary>
        public int ColorTrade
        {
            get { return _ColorTrade; }
            set { if (_ColorTrade == value) return; _ColorTrade = value; Notify("ColorTrade"); }
        }

        public int ColorChange
        {
            get { return _ColorChange; }
            set { if (_ColorChange == value) return; _ColorChange = value; Notify("ColorChange"); }
        }

        public int ColorAsk
        {
            get { return _ColorAsk; }
            set { if (_ColorAsk == value) return; _ColorAsk = value; Notify("ColorAsk"); }
        }

        public int ColorBid
        {
            get { return _ColorBid; }
            set { if (_ColorBid == value) return; _ColorBid = value; Notify("ColorBid"); }
        }

        public int ColorSettlement
        {
            get { return _ColorSettlement; }
            set { if (_ColorSettlement == value) return; _ColorSettlement = value; Notify("ColorSettlement"); }
        }

        public int ColorDelta
        {
            get { return _ColorDelta; }
            set { if (_ColorDelta == value) return; _ColorDelta = value; Notify("ColorDelta"); }
        }

        public int ColorGamma
        {
            get { return _ColorGamma; }
            set { if (_ColorGamma == value) return; _ColorGamma = value; Notify("ColorGamma"); }
        }

        public int ColorTheta
        {
            get { return _ColorTheta; }
            set { if (_ColorTheta == value) return; _ColorTheta = value; Notify("ColorTheta"); }
        }

        public int ColorVega
        {
            get { return _ColorVega; }
            set { if (_ColorVega == value) return; _ColorVega = value; Notify("ColorVega"); }
        }

        public int ColorRho
        {
            get { return _ColorRho; }
            set { if (_ColorRho == value) return; _ColorRho = value; Notify("ColorRho"); }
        }

        public int ColorOpeningPrice
        {
            get { return _ColorOpeningPrice; }
            set { if (_ColorOpeningPrice == value) return; _ColorOpeningPrice = value; Notify("ColorOpeningPrice"); }
        }

        public int ColorHighPrice
        {
            get { return _ColorHighPrice; }
            set { if (_ColorHighPrice == value) return; _ColorHighPrice = value; Notify("ColorHighPrice"); }
        }

        public int ColorLowPrice
        {
            get { return _ColorLowPrice; }
            set { if (_ColorLowPrice == value) return; _ColorLowPrice = value; Notify("ColorLowPrice"); }
        }

        public int ColorYClosedPrice
        {
            get { return _ColorYClosedPrice; }
            set { if (_ColorYClosedPrice == value) return; _ColorYClosedPrice = value; Notify("ColorYClosedPrice"); }
        }

        public int ColorUpperLimitPrice
        {
            get { return _ColorUpperLimitPrice; }
            set { if (_ColorUpperLimitPrice == value) return; _ColorUpperLimitPrice = value; Notify("ColorUpperLimitPrice"); }
        }

        public int ColorLowerLimitPrice
        {
            get { return _ColorLowerLimitPrice; }
            set { if (_ColorLowerLimitPrice == value) return; _ColorLowerLimitPrice = value; Notify("ColorLowerLimitPrice"); }
        }

        /// <summary>
        /// The cursor, decoration, and two visibilities are independent properties. Switching mode
        /// after construction means setting all four so the button and text do not both show or
        /// both hide.
        /// </summary>
        public Cursor BidAskCursor
        {
            get { return _BidAskCursor; }
            set { if (_BidAskCursor == value) return; _BidAskCursor = value; Notify("BidAskCursor"); }
        }

        public string BidAskDecorations
        {
            get { return _BidAskDecorations; }
            set { if (_BidAskDecorations == value) return; _BidAskDecorations = value; Notify("BidAskDecorations"); }
        }

        public Visibility BidAskButtonVisibility
        {
            get { return _BidAskButtonVisibility; }
            set { if (_BidAskButtonVisibility == value) return; _BidAskButtonVisibility = value; Notify("BidAskButtonVisibility"); }
        }

        public Visibility BidAskTextVisibility
        {
            get { return _BidAskTextVisibility; }
            set { if (_BidAskTextVisibility == value) return; _BidAskTextVisibility = value; Notify("BidAskTextVisibility"); }
        }

        public double BidAskButtonMaxHeight
        {
            // Pads the stored font size by a step that grows with size: 1 more unit per band. For
            // example 11 gives 13, 12 gives 15, 16 gives 20, 20 gives 26, and 25 gives 32. Each
            // upper band edge is inclusive.
            get { if (_BidAskButtonMaxHeight <= 11) return _BidAskButtonMaxHeight + 2; else if (_BidAskButtonMaxHeight <= 13) return _BidAskButtonMaxHeight + 3; else if (_BidAskButtonMaxHeight <= 16) return _BidAskButtonMaxHeight + 4; else if (_BidAskButtonMaxHeight <= 19) return _BidAskButtonMaxHeight + 5; else if (_BidAskButtonMaxHeight <= 22) return _BidAskButtonMaxHeight + 6; else return _BidAskButtonMaxHeight + 7; }
            // The comparison and storage use the unpadded value, so setting the value previously
            // read back from the getter changes the stored size.
            set { if (_BidAskButtonMaxHeight == value) return; _BidAskButtonMaxHeight = value; Notify("BidAskButtonMaxHeight"); }
        }

        public object dataobj
        {
            get { return _dataobj; }
            // Unlike the other setters, this neither checks for equality nor raises
            // PropertyChanged, so bindings on dataobj are not refreshed when it is reassigned.
            set { _dataobj = value; }
        }

    }
}
