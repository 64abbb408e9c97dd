/*
 * Models one position row for a WPF data grid and implements INotifyPropertyChanged so bindings
 * follow each change. The constructor copies the raw position fields and derives side, names,
 * costs, remaining days and exercise markers. After that, each setter stores its value, announces
 * it along with the columns computed from it, and reruns CalcPositionCost, CalcOpenCost,
 * CalcMarketValue, UpdateExerciseVisibility or UpdateInOutValue when their inputs change.
 * CalcMarketValue ends in CalcMVO, which totals market values across the shared
 * Common.list_all_position, caches them per account and currency, and broadcasts changes through
 * I4Framework messages. Sort_ properties parse display text into decimals for sorting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Documents;

using I4Framework;
using static I4Framework.Define;

using System.Windows.Controls;
using TCoreAPI;
namespace Order
{
    /// <summary>
    /// Each setter returns early when the value is unchanged, so reassigning the same value raises
    /// no notification and reruns no calculation. Most string and Sort_ properties are computed
    /// when read, and their setters discard whatever is assigned.
    /// </summary>
    public class PositionData:INotifyPropertyChanged
    {
        #region
        /// <summary>
        /// Backing delegate for PropertyChanged. The accessors below replace it as a whole on every
        /// subscribe or unsubscribe instead of mutating it.
        /// </summary>
        private PropertyChangedEventHandler propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            // Lock-free subscribe: Delegate.Combine builds a new delegate from a snapshot, and
            // Interlocked.CompareExchange installs it only if the field still holds that snapshot.
            // If another thread changed the field in between, the returned value differs, becomes
            // the new snapshot and the loop retries, so no concurrent subscription is lost.
            add
            {
                PropertyChangedEventHandler eventHandler2 = this.propertyChanged;
                PropertyChangedEventHandler eventHandler;
                do
                {
                    eventHandler = eventHandler2;
                    PropertyChangedEventHandler value2 = (PropertyChangedEventHandler)Delegate.Combine(eventHandler, value);
                    eventHandler2 = global::System.Threading.Interlocked.CompareExchange<PropertyChangedEventHandler>(ref this.propertyChanged, value2, eventHandler);
                }
                while (eventHandler2 != eventHandler);
            }
            // Same compare-and-swap retry as add, using Delegate.Remove. Removing a handler that
            // was never added returns the same list, so the swap succeeds and the loop exits after
            // one pass.
            remove
            {
                PropertyChangedEventHandler eventHandler2 = this.propertyChanged;
                PropertyChangedEventHandler eventHandler;
                do
                {
                    eventHandler = eventHandler2;
                    PropertyChangedEventHandler value2 = (PropertyChangedEventHandler)Delegate.Remove(eventHandler, value);
                    eventHandler2 = global::System.Threading.Interlocked.CompareExchange<PropertyChangedEventHandler>(ref this.propertyChanged, value2, eventHandler);
                }
                while (eventHandler2 != eventHandler);
            }
        }
        /// <summary>
        /// Raises PropertyChanged on the calling thread with the given name. Setters call it
        /// several times so that bindings re-read derived columns such as the string and Sort_
        /// forms. With no subscribers it does nothing.
        /// </summary>
        protected void Notify(string propName)
        {
            if (this.propertyChanged != null)
            {
                this.propertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }
        #endregion
        #region
        /// <summary>
        /// Set by CalcMarketValue: true when a positive trading or reference price was found.
        /// DayPLString shows '-' while it is false, which is why the setter also announces
        /// DayPLString.
        /// </summary>
        private bool _HasPrice;
        public bool HasPrice
        {
            get { return _HasPrice; }
            set
            {
                if (_HasPrice == value) return;

                _HasPrice = value;
                Notify("HasPrice");
                Notify("DayPLString");
            }
        }
        /// <summary>
        /// Copies the raw fields, then derives the rest in a fixed order: available amount, side,
        /// expander visibility, strategy name, underlying and month, button state, costs, remaining
        /// days, exercise markers, product type and display names. The cost and exercise steps read
        /// Symbol, Side, Qty and the price fields, so they must stay after those assignments. side
        /// must be numeric text or int.Parse throws. The product-type step splits Symbol directly,
        /// so a null symbol throws there.
        /// </summary>
        public PositionData(string account, string product, string side, int qty, int tqty, int yqty, int sumlongqty, int sumshortqty, long avgprice, long longavgprice, long shortavgprice, decimal day_pl, decimal open_pl, string brokerid, string symbol, string symbola, string symbolb, string currencytosystem, string accountname, string usedmargin, string frozenmargin, string commission, string strikeprice, string callput, string settlementprice, string prevsettlementprice, string uid, string strategyno, string groupprice, int groupqty, bool isdetail, int frozenamount, int longfrozen, int shortfrozen, int longfrozenamount, int shortfrozenamount, int openvolume, int closevolume, string positioncost, string opencost, string openamount, string closeamount, string closeprofitbydate, string closeprofitbytrade, string premargin, string frozencash, string cashin, int strikefrozen, string strikefrozenamount, int abandonfrozen, int comblongposition, int combshortposition, int comblongfrozen, int combshortfrozen, int covered, int todaylongqty, int todayshortqty, int ydlongqty, int ydshortqty, int workinglong, int workingshort, string time, int lockexecfrozen, int longavailable, int shortavailable, int todaybuyqty, int todaysellqty, int todaytotalqty, long openprice, string exchange, string enddate,string spreadtype)
        {
            // dataobj returns the row itself until a caller replaces it.
            _dataobj = this;
            _Future = "";
            #region 
            _Account = account;
            _Product = product;
            _LongShort = side;
            _Qty = qty;
            _TQty = tqty;
            _YQty = yqty;
            _SumLongQty = sumlongqty;
            _SumShortQty = sumshortqty;
            _AvgPrice = avgprice;
            _LongAvgPrice = longavgprice;
            _ShortAvgPrice = shortavgprice;

            _AccountName = accountname;
            _UsedMargin = usedmargin;
            _FrozenMargin = frozenmargin;
            _Commission = commission;

            _StrikePrice = strikeprice;
            _CallPut = callput;
            _SettlementPrice = settlementprice;
            _PrevSettlementPrice = prevsettlementprice;
            _FrozenAmount = frozenamount;
            _LongFrozen = longfrozen;
            _ShortFrozen = shortfrozen;
            _LongFrozenAmount = longfrozenamount;
            _ShortFrozenAmount = shortfrozenamount;
            _OpenVolume = openvolume;
            _CloseVolume = closevolume;
            _PositionCost = positioncost;
            _OpenCost = opencost;
            _OpenAmount = openamount;
            _CloseAmount = closeamount;
            _CloseProfitByDate = closeprofitbydate;
            _CloseProfitByTrade = closeprofitbytrade;
            _PreMargin = premargin;
            _FrozenCash = frozencash;
            _CashIn = cashin;
            _StrikeFrozen = strikefrozen;
            _StrikeFrozenAmount = strikefrozenamount;
            _AbandonFrozen = abandonfrozen;
            _CombLongPosition = comblongposition;
            _CombShortPosition = combshortposition;
            _CombLongFrozen = comblongfrozen;
            _CombShortFrozen = combshortfrozen;
            _Covered = covered;
            _TodayLongQty = todaylongqty;
            _TodayShortQty = todayshortqty;
            _YdLongQty = ydlongqty;
            _YdShortQty = ydshortqty;
            _WorkingLong = workinglong;
            _WorkingShort = workingshort;
            _Time = time;

            _Exchange = exchange;
            _EndDate = enddate;

            _SpreadType = spreadtype;
            
            _Lock_ExecFrozen = lockexecfrozen;
            _LongAvailable = longavailable;
            _ShortAvailable = shortavailable;

            _TodayBuyQty = todaybuyqty;
            _TodaySellQty = todaysellqty;
            _TodayTotalQty = todaytotalqty;

            _OpenPrice = openprice;

            _OptionStyle = "0";

            _ProductName = "";

            // Seeds the available quantity as absolute quantity minus absolute frozen amount: qty
            // -10 with frozen 3 gives 7. The AvailableAmount getter recomputes this on every read,
            // so this value is only a starting point.
            try
            {
                decimal qty1 = (decimal)Math.Abs(_Qty);
                decimal qty2 = Math.Abs((decimal)_FrozenAmount);
                _AvailableAmount = (int)(qty1 - qty2);
            }
            catch (Exception ex)
            {
                I4Framework.Func.SystemLogger(LogStatus.Info, this, new string[] { ex.Message + Environment.NewLine + ex.StackTrace });
            }
            if (Side == 2)
            {
                _AvailableAmount = -_AvailableAmount;
            }
            // Converts the side text into the numeric Side that the cost, market-value and
            // liquidation logic test against 1 and 2. Non-numeric text throws here and aborts
            // construction.
            _Side = int.Parse(side);

            _IsExpand = false;
            
            // Detail rows hide the expander and summary rows show it. Hidden keeps the layout
            // slot, unlike Collapsed.
            _IsDetail = isdetail;
            if (!_IsDetail)
                _ExpanderVisibility = Visibility.Visible;
            else
                _ExpanderVisibility = Visibility.Hidden;

            _UID = uid;
            _StrategyNo = strategyno;
            _GroupPrice = groupprice;
            _GroupQty = groupqty;
            // The strategy name comes from ToggleButtons.GetStrategyName only when a strategy
            // number is given. An empty number gives an empty name, and a null number is not equal
            // to "", so it goes to the lookup.
            if (_StrategyNo != "")
                _Strategy = ToggleButtons.GetStrategyName(_StrategyNo);
            else
                _Strategy = "";
            _Symbol = symbol;
            _SymbolA = symbola;
            _SymbolB = symbolb;
            _DayPL = day_pl; 
            _OpenPL = open_pl;
            _BrokerID = brokerid;

            // Runs here because it reads the long and short totals and the available quantities,
            // all assigned above. Its result is stored through BtnEnable.
            SetBtnEnable();
            _CurrencyToSystem = currencytosystem;

            _IsAnalysis = false;
            _EnableAnalysis = false;

            _IsFilter = false;

            _ColorPositionCost = 0;

            // _IsShow already starts true from its initializer, so new rows are visible and
            // counted in the account market-value totals.
            _IsShow = true;

            #endregion
            // Splits the symbol on '.' and takes the fourth part as Underlying and the fifth as
            // Month when they exist. A.B.C.D.E gives Underlying D and Month E, while A.B.C leaves
            // both null.
            if (symbol != null && symbol != "")
            {
                string[] split_symbol = symbol.Split('.');
                if (split_symbol.Length >= 4)
                    _Underlying = split_symbol[3];
                if (split_symbol.Length >= 5)
                    _Month = split_symbol[4];
            }

            // Costs are computed only once Symbol, Side, Qty, AvgPrice, OpenPrice and DayPL are in
            // place. PositionCost's setter also derives DayPLPercent and NetPLPercent from these
            // values.
            CalcPositionCost();
            CalcOpenCost();

            // All exercise markers start collapsed. UpdateExerciseVisibility below may show one of
            // them for option symbols.
            _ExerciseVisibility1 = Visibility.Collapsed;
            _ExerciseVisibility2 = Visibility.Collapsed;
            _ExerciseVisibility3 = Visibility.Collapsed;
            _ExerciseVisibility4 = Visibility.Collapsed;

            _TimeCloseVisibility = Visibility.Collapsed;
            // Counts calendar days to EndDate including today: an end date three days after today
            // gives 4, today gives 1, and a past date gives zero or less. An eight-character value
            // is read as year, month and day digits and gets slashes inserted before
            // Convert.ToDateTime. Any parse failure, or a null EndDate, is swallowed and LeftDay
            // keeps its default of 0.
            try
            {
                if (EndDate != "")
                {
                    int leftday = -1;
                    DateTime today = Convert.ToDateTime(DateTime.Now.ToString("yyyy/MM/dd"));
                    string sEndDate = EndDate;

                    if (sEndDate.Length == 8)
                        sEndDate = sEndDate.Substring(0, 4) + "/" + sEndDate.Substring(4, 2) + "/" + sEndDate.Substring(6, 2);

                    DateTime end_time = Convert.ToDateTime(sEndDate);
                    leftday = end_time.Subtract(today).Days + 1;
                    LeftDay = leftday;
                }
            }
            catch (Exception)
            {
            }
            // For option symbols this recomputes LeftDay and sets the exercise markers. The
            // Future* prices are still null at this point, so the underlying parses as 0. The row
            // therefore starts with ValueType 2 and marker 3 when SumLongQty is above zero, or
            // marker 4 otherwise.
            UpdateExerciseVisibility();

            // ProductType is parts two to four of the symbol joined by dots, so A.B.C.D.E gives
            // B.C.D. A symbol with fewer than four parts is used whole.
            string[] list_symbol = Symbol.Split('.');
            string productType;
            if (list_symbol.Length >= 4)
            {
                productType = list_symbol[1] + "." + list_symbol[2] + "." + list_symbol[3];
                _ProductType = productType;
            }
            else
            {
                _ProductType = Symbol;
            }

            string psName;
            string[] symbolInfo;
            string ps1, ps2, ps3; //productShowName 1, ps2, ps3
            string[] psinfo1, psinfo2;
            int pslen;
            string psname1, psname2;
            string[] pnamesinfo1, pnamesinfo2;

            // Plain symbols take their name from Util.GetSymbolName. Spread symbols look up a
            // resource keyed by spread type and the third symbol part, then fall back to one keyed
            // by spread type alone. When neither resource exists, Product keeps the text passed in
            // and ProductName stays empty.
            if (_SpreadType == null || _SpreadType == "" || _SpreadType == "0")
            {
                _ProductName = Util.GetSymbolName(_Symbol);
            }
            else
            {
                psName = "";
                symbolInfo = _Symbol.Split('.');
                if (symbolInfo.Length >= 3)
                {
                    ps1 = symbolInfo[2];
                    psName = I4Framework.Func.GetResource("TCoreAPI.SpreadType.k" + _SpreadType + "." + ps1, "").ToString();
                }
                if (psName == "")
                {
                    psName = I4Framework.Func.GetResource("TCoreAPI.SpreadType.k" + _SpreadType, "").ToString();
                }
                // A found spread name replaces both Product and ProductName, and the two leg names
                // are then appended as ' first & second'.
                if (psName != "")
                {
                    _Product = psName;
                    _ProductName = psName;

                    ps1 = Util.GetProductShowName(_SymbolA);
                    ps2 = Util.GetProductShowName(_SymbolB);

                    // Uses the show names of SymbolA and SymbolB when both are non-empty;
                    // otherwise the symbol itself is split on '^'. The first leg keeps only its
                    // parts from the fourth onward, so P.Q.R.S.T^U gives ' S.T & U'. A first leg
                    // of three parts or fewer is used whole, and a symbol without '^' is appended
                    // unchanged.
                    if (ps1 != "" && ps2 != "")
                    {
                        _Product += " " + ps1 + " & " + ps2;
                    }
                    else
                    {
                        psinfo1 = _Symbol.Split('^');
                        if (psinfo1.Length > 1)
                        {
                            ps1 = psinfo1[0];
                            ps2 = psinfo1[1];
                            psinfo2 = ps1.Split('.');
                            if (psinfo2.Length > 3)
                            {
                                ps1 = "";
                                for (pslen = 3; pslen < psinfo2.Length; pslen++)
                                {
                                    if (ps1.Length > 0)
                                        ps1 += ".";
                                    ps1 += psinfo2[pslen];
                                }
                            }
                            // The rejoined parts can be empty, as with P.Q.R.^U, and then the
                            // whole first leg P.Q.R. is used instead.
                            if (ps1 == "")
                            {
                                ps1 = psinfo1[0];
                            }
                            _Product += " " + ps1 + " & " + ps2;
                        }
                        else
                        {
                            _Product = _Product + " " + _Symbol;
                        }
                    }

                    // Same leg construction as for Product, but using Util.GetSymbolName, so
                    // ProductName and Product can end with different leg texts.
                    psname1 = Util.GetSymbolName(_SymbolA);
                    psname2 = Util.GetSymbolName(_SymbolB);
                    if (psname1 != "" && psname2 != "")
                    {
                        _ProductName += " " + psname1 + " & " + psname2;
                    }
                    else
                    {
                        pnamesinfo1 = _Symbol.Split('^');
                        if (pnamesinfo1.Length > 1)
                        {
                            psname1 = pnamesinfo1[0];
                            psname2 = pnamesinfo1[1];
                            pnamesinfo2 = psname1.Split('.');
                            if (pnamesinfo2.Length > 3)
                            {
                                psname1 = "";
                                for (pslen = 3; pslen < pnamesinfo2.Length; pslen++)
                                {
                                    if (psname1.Length > 0)
                                        psname1 += ".";
                                    psname1 += pnamesinfo2[pslen];
                                }
                            }
                            if (psname1 == "")
                            {
                                psname1 = pnamesinfo1[0];
                            }
                            _ProductName += " " + psname1 + " & " + psname2;
                        }
                        else
                        {
                            _ProductName = _ProductName + " " + _Symbol;
                        }
                    }
                }
            }
            // Keeps ProductName non-empty whenever Product is non-empty: a spread whose resource
            // lookup failed shows the product text passed in.
            if (_ProductName == "")
                _ProductName = _Product;
        }
        #endregion

        #region 20190315  
        private bool _IsShow = true;
        private string _Product = "";
        private string _ProductName = "";
        /// <summary>
        /// Returns an empty string on every read and ignores assignments.
        /// </summary>
        public string RowTitle
        {
            get { return ""; }
            set
            {
            }
        }

        /// <summary>
        /// A hidden row counts zero in CalcMarketValue and is skipped in the CalcMVO account
        /// totals, so toggling visibility reruns the market-value calculation.
        /// </summary>
        public bool IsShow 
        {
            get { return _IsShow; }
            set
            {
                if (_IsShow == value) return;
                _IsShow = value;
                Notify("IsShow");
                CalcMarketValue();
            }
        }
        private string _Account;
        /// <summary>
        /// Only ShowAccount is announced on change, since that is the column derived from Account.
        /// </summary>
        public string Account
        {
            get { return _Account; }
            set
            {
                if (_Account == value) return;

                _Account = value;
                Notify("ShowAccount");
            }
        }
        private string _AccountName;
        public string AccountName
        {
            get { return _AccountName; }
            set
            {
                if (_AccountName == value) return;

                _AccountName = value;
                Notify("ShowAccount");
            }
        }
        /// <summary>
        /// Accounts starting with 1998_ or 1999_ are shown whole. Others show the second
        /// '-'-separated part, so B-123 shows 123 and B-1-2 shows 1, and a value without '-' is
        /// shown whole. A null Account throws when read.
        /// </summary>
        public string ShowAccount
        {
            get 
            {
                if (Account.StartsWith("1998_") || Account.StartsWith("1999_"))
                {
                    return Account;
                }
                else
                {
                    string[] split = Account.Split('-');
                    if (split.Length > 1)
                        return split[1];
                    return Account;
                }
            }
            set
            {
            }
        }
        public string Product
        {
            get { return _Product; }
            set
            {
                if (_Product == value) return;
                _Product = value;
                Notify("Product");
            }
        }
        public string ProductName
        {
            get { return _ProductName; }
            set
            {
                if (_ProductName == value) return;
                _ProductName = value;
                Notify("ProductName");
            }
        }

        private string _Underlying;
        public string Underlying
        {
            get { return _Underlying; }
            set
            {
                if (_Underlying == value) return;

                _Underlying = value;
                Notify("Underlying");
            }
        }
        private string _LongShort;
        /// <summary>
        /// Code '1' shows the localized buy text followed by a full-width space, code '2' shows a
        /// full-width space followed by the sell text, and any other code shows an empty string.
        /// The setter stores the raw code, so reading back an assigned code returns display text,
        /// not the code.
        /// </summary>
        public string LongShort
        {
            get {
                if (_LongShort == "1")
                    return string.Format("{0}　", I4Framework.Func.GetResource("TradeReport.k49", "Buy").ToString());
                else if (_LongShort == "2")
                    return string.Format("　{0}", I4Framework.Func.GetResource("TradeReport.k50", "Sell").ToString());
                else
                    return "";
            }
            set
            {
                if (_LongShort == value) return;

                _LongShort = value;

                Notify("LongShort");
            }
        }

        private int _SumLongQty;
        public int SumLongQty
        {
            get { return _SumLongQty; }
            // A new long total refreshes the net quantity text, the order button and the exercise
            // markers. UpdateExerciseVisibility picks markers by whether SumLongQty is above zero.
            set
            {
                if (_SumLongQty == value) return;

                _SumLongQty = value;

                Notify("SumLongQty");
                Notify("SumLongQtyString");
                Notify("QtyString");
                Notify("Sort_QtyString");
                SetBtnEnable();
                UpdateExerciseVisibility();
            }
        }
        public string SumLongQtyString
        { 
            get {
                return _SumLongQty.ToString();
            }
            set
            {
            }
        }

        private int _SumShortQty;
        public int SumShortQty
        {
            get { return _SumShortQty; }
            set
            {
                if (_SumShortQty == value) return;

                _SumShortQty = value;

                Notify("SumShortQty");
                Notify("SumShortQtyString");
                Notify("QtyString");
                Notify("Sort_QtyString");
                SetBtnEnable();

            }
        }

        public string SumShortQtyString
        {
            get {
                return _SumShortQty.ToString();
            }
            set
            {
            }
        }

        private int _TQty;
        public int TQty
        {
            get { return _TQty; }
            set
            {
                if (_TQty == value) return;
                _TQty = value;
                Notify("TQty");
                Notify("TQtyString");
                Notify("Sort_TQtyString");
            }
        }
        public string TQtyString
        {
            get {
                return _TQty.ToString();
            }
            set
            {
            }
        }
        /// <summary>
        /// Parses the display string back to a decimal for sorting, with '%' stripped first;
        /// anything unparseable sorts as 0. The other Sort_ properties below follow the same
        /// pattern unless noted.
        /// </summary>
        public decimal Sort_TQtyString
        {
            get {
                decimal qty = new decimal(0);
                decimal.TryParse(this.TQtyString == null ? "" : this.TQtyString.Replace("%", ""), out qty);
                return qty;
            }
            set
            {

            }

        }

        private int _YQty;
        public int YQty
        {
            get { return _YQty; }
            set
            {
                if (_YQty == value) return;
                _YQty = value;
                Notify("YQty");
                Notify("YQtyString");
                Notify("Sort_YQtyString");
            }
        }
        public string YQtyString
        {
            get {
                return _YQty.ToString();
            }
            set
            {
            }
        }
        public decimal Sort_YQtyString
        {
            get {
                decimal qty = new decimal(0);
                decimal.TryParse(this.YQtyString == null ? "" : this.YQtyString.Replace("%", ""), out qty);
                return qty;
            }
            set
            {

            }

        }

        private int _Qty;
        public int Qty
        {
            get { return _Qty; }
            // A quantity change affects the available amount, the button state, both costs and the
            // market value. The calculation methods read Qty directly, so they run only after the
            // field is stored.
            set
            {
                if (_Qty == value) return;

                _Qty = value;

                Notify("Qty");
                Notify("AvailableAmount");
                SetBtnEnable();
                CalcPositionCost();
                CalcOpenCost();
                CalcMarketValue();
            }
        }
        /// <summary>
        /// Shows the net long-minus-short total rather than Qty itself, except that a zero Qty
        /// always shows 0. With 5 long and 2 short and a nonzero Qty it shows 3.
        /// </summary>
        public string QtyString
        {
            get {
                if (Qty == 0)
                    return "0";
                else
                    return (SumLongQty - SumShortQty).ToString();
            }
            set
            {
            }
        }
        public decimal Sort_QtyString
        {
            get
            {
                decimal qty = new decimal(0);
                decimal.TryParse(this.QtyString == null ? "" : this.QtyString.Replace("%", ""), out qty);
                return qty;
            }
            set
            {

            }

        }

        /// <summary>
        /// Raw integer price as supplied. long.MinValue marks a missing price: its display string
        /// is empty, and CalcPositionCost shows '-' because the scaled value is negative.
        /// </summary>
        private long _AvgPrice;
        public long AvgPrice
        {
            get
            {
                return _AvgPrice;
            }
            set
            {
                if (_AvgPrice == value) return;

                _AvgPrice = value;

                Notify("AvgPrice");
                Notify("AvgPriceString");
                CalcPositionCost();
            }
        }

        /// <summary>
        /// Symbols containing TC.F2, TC.O2 or TC.FO are formatted with leg A's instrument settings,
        /// or leg B's when A is empty. Decimal places come from the tick size: tick 0.05 gives 4 -
        /// 1 - 1 = 2, and 3 is passed to ConvertToDisplay2. A tick without a point, such as 1,
        /// gives IndexOf -1 and therefore 1. An unparseable tick size falls back to
        /// Util.ConvertToDisplay.
        /// </summary>
        public string AvgPriceString
        {
            get {
                string price = "";

                string symbol = Symbol;
                if(symbol.Contains("TC.F2") || symbol.Contains("TC.O2") || symbol.Contains("TC.FO"))
                {
                    if (SymbolA != "")
                        symbol = SymbolA;
                    else if (SymbolB != "")
                        symbol = SymbolB;
                }
                Util.InstrumentInfo instrumentInfo = Util.GetInstrumentInfo(symbol);
                int zeroDecimal = -1;
                decimal ticksizeDemo = new decimal(0);
                if (decimal.TryParse(instrumentInfo.TickSize, out ticksizeDemo))
                {
                    string strTickSize = ticksizeDemo.ToString();
                    // Counts the characters after the decimal point of the tick text, so a tick of
                    // 0.005 gives 3.
                    zeroDecimal = strTickSize.Length - strTickSize.IndexOf('.') - 1;
                    price = AvgPrice == long.MinValue ? "" : Util.ConvertToDisplay2(symbol, AvgPrice, true, zeroDecimal + 1);
                }
                else
                {
                    price = AvgPrice == long.MinValue ? "" : Util.ConvertToDisplay(symbol, AvgPrice);
                }
                return price;
            }
            set
            {

            }
        }

        private decimal _OpenPL;
        public decimal OpenPL
        {
            get
            {
                return _OpenPL;
            }
            // A new OpenPL recomputes OpenPLPercent against the absolute open cost: OpenPL 500
            // with OpenCost '-10,000.00' gives '5.00%'. An open cost that is zero, '-' or
            // unparseable, or an OpenPL equal to the long.MinValue marker, gives '-'.
            set
            {
                if (_OpenPL == value) return;

                _OpenPL = value;

                Notify("OpenPL");
                Notify("OpenPLString");
                Notify("DayPLString");
                Notify("Sort_OpenPL");
                decimal openCost = new decimal(0);
                decimal.TryParse(OpenCost, out openCost);
                if (openCost == new decimal(0))
                {
                    OpenPLPercent = "-";
                    return;
                }
                if (_OpenPL == long.MinValue)
                {
                    OpenPLPercent = "-";
                    return;
                }
                OpenPLPercent = string.Format("{0:F2}%", (_OpenPL / Math.Abs(openCost)) * 100);
            }
        }
        /// <summary>
        /// long.MinValue marks an unknown amount and shows '-'. Any other amount uses the culture's
        /// 'N' format with two decimals.
        /// </summary>
        public string OpenPLString
        {
            get { 
                if (_OpenPL == long.MinValue)
                    return "-";

                return _OpenPL.ToString("N");
            }
            set
            {
            }
        }
        public decimal Sort_OpenPL
        {
            get
            {
                return OpenPL;
            }
            set
            {

            }

        }

        private string _OpenPLPercent = "-";
        public string OpenPLPercent
        {
            get
            {
                return _OpenPLPercent;
            }
            set
            {
                if (_OpenPLPercent == value) return;
                _OpenPLPercent = value;
                Notify("OpenPLPercent");
                Notify("Sort_OpenPLPercent");
            }
        }

        private decimal _DayPL;
        public decimal DayPL
        {
            get
            {
                return _DayPL;
            }
            // A new DayPL drives NetPL, which is DayPL minus the parsed Commission (unparseable
            // text counts as 0), and DayPLPercent, which is measured against the absolute
            // PositionCost. DayPL 1200, Commission '200' and PositionCost '50,000.00' give NetPL
            // '1,000.00' and '2.40%'. Assigning NetPL through its setter also refreshes
            // NetPLPercent and ColorNetPL.
            set
            {
                if (_DayPL == value) return;

                _DayPL = value;

                Notify("DayPL");
                Notify("DayPLString");
                Notify("Sort_DayPL");
                decimal commission = new decimal(0);
                decimal.TryParse(Commission, out commission);
                NetPL = (_DayPL - commission).ToString("N");
                decimal positionCost = new decimal(0);
                decimal.TryParse(PositionCost, out positionCost);
                if (positionCost == new decimal(0))
                {
                    DayPLPercent = "-";
                    return;
                }
                if (_DayPL == long.MinValue)
                {
                    DayPLPercent = "-";
                    return;
                }
                DayPLPercent = string.Format("{0:F2}%", (_DayPL / Math.Abs(positionCost)) * 100);
            }
        }

        /// <summary>
        /// Shows '-' until CalcMarketValue has found a positive price, and also while OpenPL holds
        /// long.MinValue. Otherwise it shows DayPL in 'N' format.
        /// </summary>
        public string DayPLString
        {
            get
            {
                if (HasPrice)
                {
                    if (_OpenPL == long.MinValue)
                        return "-";

                    return _DayPL.ToString("N");
                }
                else
                {
                    return "-";
                }
            }
            set
            {
            }
        }

        public decimal Sort_DayPL
        {
            get
            {
                return DayPL;
            }
            set
            {

            }

        }

        /// <summary>
        /// Starts as '-', which Sort_DayPLPercent parses as 0.
        /// </summary>
        private string _DayPLPercent = "-";
        public string DayPLPercent
        {
            get
            {
                return _DayPLPercent;
            }
            set
            {
                if (_DayPLPercent == value) return;
                _DayPLPercent = value;
                Notify("DayPLPercent");
                Notify("Sort_DayPLPercent");
            }
        }
        /// <summary>
        /// '2.40%' sorts as 2.40, and '-' sorts as 0.
        /// </summary>
        public decimal Sort_DayPLPercent
        {
            get
            {
                decimal qty = new decimal(0);
                decimal.TryParse(this.DayPLPercent == null ? "" : this.DayPLPercent.Replace("%", ""), out qty);
                return qty;
            }
            set
            {

            }

        }
        public decimal Sort_OpenPLPercent
        {
            get
            {
                decimal qty = new decimal(0);
                decimal.TryParse(this.OpenPLPercent == null ? "" : this.OpenPLPercent.Replace("%", ""), out qty);
                return qty;
            }
            set
            {

            }

        }

        private string _NetPL;
        public string NetPL
        {
            get
            {
                return _NetPL;
            }
            // ColorNetPL becomes 1 for a positive amount, 2 for a negative one, and 0 for zero or
            // unparseable text. NetPLPercent is '-' for an empty or '-' NetPL and '0%' when
            // PositionCost is zero or unparseable. Otherwise it is the share of the absolute cost:
            // '1,000.00' over '-50,000.00' gives '2.00%'.
            set
            {
                if (_NetPL == value) return;

                _NetPL = value;

                Notify("NetPL");
                Notify("Sort_NetPL");
                decimal netPL = new decimal(0);
                decimal.TryParse(_NetPL, out netPL);
                if (netPL > 0)
                {
                    ColorNetPL = 1;
                }
                else if (netPL < 0)
                {
                    ColorNetPL = 2;
                }
                else
                {
                    ColorNetPL = 0;
                }

                if (_NetPL == "-" || _NetPL == "")
                {
                    NetPLPercent = "-";
                    return;
                }
                decimal positionCost = new decimal(0);
                decimal.TryParse(PositionCost, out positionCost);
                if (positionCost == new decimal(0))
                {
                    NetPLPercent = "0%";
                    return;
                }
                NetPLPercent = string.Format("{0:F2}%", (netPL / Math.Abs(positionCost)) * 100);
            }
        }
        /// <summary>
        /// NetPL is stored as 'N' text, and decimal.TryParse in the same culture accepts its group
        /// separators, so '1,000.00' sorts as 1000.
        /// </summary>
        public decimal Sort_NetPL
        {
            get
            {
                decimal qty = new decimal(0);
                decimal.TryParse(this.NetPL == null ? "" : this.NetPL.Replace("%", ""), out qty);
                return qty;
            }
            set
            {

            }

        }

        private string _NetPLPercent = "-";
        public string NetPLPercent
        {
            get
            {
                return _NetPLPercent;
            }
            set
            {
                if (_NetPLPercent == value) return;
                _NetPLPercent = value;
                Notify("NetPLPercent");
                Notify("Sort_NetPLPercent");
            }
        }
        public decimal Sort_NetPLPercent
        {
            get
            {
                decimal qty = new decimal(0);
                decimal.TryParse(this.NetPLPercent == null ? "" : this.NetPLPercent.Replace("%", ""), out qty);
                return qty;
            }
            set
            {

            }

        }

        /// <summary>
        /// Written by SetBtnEnable whenever a total, available or frozen quantity changes, and once
        /// from the constructor.
        /// </summary>
        private bool _BtnEnable;
        public bool BtnEnable
        {
            get { return _BtnEnable; }
            set
            {
                if (_BtnEnable == value) return;
                _BtnEnable = value;
                Notify("BtnEnable");
            }
        }

        private string _BrokerID;
        public string BrokerID
        {
            get { return _BrokerID; }
            set
            {
                if (_BrokerID == value) return;
                _BrokerID = value;
                Notify("BrokerID");
            }
        }

        private int _Side;
        public int Side
        {
            get { return _Side; }
            // Side chooses the sign of the costs and market value and which quote Liquidation
            // reads, so a change reruns all three calculations.
            set
            {
                if (_Side == value) return;
                _Side = value;
                Notify("Side");
                CalcPositionCost();
                CalcOpenCost();
                CalcMarketValue();
            }
        }

        private string _Symbol;
        /// <summary>
        /// Cost, market-value and exercise logic read Symbol, but changing it reruns none of them.
        /// Underlying, Month, ProductType and the display names keep the values the constructor
        /// derived.
        /// </summary>
        public string Symbol
        {
            get { return _Symbol; }
            set
            {
                if (_Symbol == value) return;

                _Symbol = value;
                Notify("Symbol");

            }
        }

        private string _SymbolA;
        /// <summary>
        /// Leg symbols feed the spread display names and the price formatting of symbols containing
        /// TC.F2, TC.O2 or TC.FO.
        /// </summary>
        public string SymbolA
        {
            get { return _SymbolA; }
            set
            {
                if (_SymbolA == value) return;

                _SymbolA = value;
                Notify("SymbolA");

            }
        }

        private string _SymbolB;
        public string SymbolB
        {
            get { return _SymbolB; }
            set
            {
                if (_SymbolB == value) return;

                _SymbolB = value;
                Notify("SymbolB");

            }
        }

        private string _CurrencyToSystem;
        public string CurrencyToSystem
        {
            get { return _CurrencyToSystem; }
            set
            {
                if (_CurrencyToSystem == value) return;

                _CurrencyToSystem = value;
                Notify("CurrencyToSystem");

            }
        }

        private string _PositionCost;
        public string PositionCost
        {
            get { return _PositionCost; }
            // Recomputes both percentages from the new cost. DayPLPercent is '-' for a zero or
            // unparseable cost or for the long.MinValue DayPL marker, and NetPLPercent is '-' for
            // a zero cost. Otherwise each is its value over the absolute cost: DayPL 300 with cost
            // '-15,000.00' gives '2.00%'.
            set
            {
                if (_PositionCost == value) return;

                _PositionCost = value;
                Notify("PositionCost");
                Notify("Sort_PositionCost");
                decimal positionCost = new decimal(0);
                decimal.TryParse(PositionCost, out positionCost);
                if (positionCost == new decimal(0))
                {
                    DayPLPercent = "-";
                }
                else if (DayPL == long.MinValue)
                {
                    DayPLPercent = "-";
                }
                else
                {
                    DayPLPercent = string.Format("{0:F2}%", (DayPL / Math.Abs(positionCost)) * 100);
                }
                decimal netPL = new decimal(0);
                decimal.TryParse(NetPL, out netPL);
                if (positionCost == new decimal(0))
                {
                    NetPLPercent = "-";
                    return;
                }
                NetPLPercent = string.Format("{0:F2}%", (netPL / Math.Abs(positionCost)) * 100);
            }
        }

        public decimal Sort_PositionCost
        {
            get
            {
                decimal qty = new decimal(0);
                decimal.TryParse(this.PositionCost == null ? "" : this.PositionCost.Replace("%", ""), out qty);
                return qty;
            }
            set
            {

            }

        }

        private string _TradingPrice;
        public string TradingPrice
        {
            get { return _TradingPrice; }
            // For options, meaning StrikePrice is set and not '-', the intrinsic value is
            // recomputed: strike 100 and trade 103 give '3.00' for a call and '0.00' for a put.
            // CallPut is compared case-insensitively here and must be non-null whenever
            // StrikePrice is set. The market value is recalculated because it is priced from
            // TradingPrice.
            set
            {
                if (_TradingPrice == value) return;

                _TradingPrice = value;

                Notify("TradingPrice");
                Notify("Sort_TradingPrice");
                if (StrikePrice != null && StrikePrice != "-")
                {
                    decimal tradingPrice = new decimal(0);
                    decimal.TryParse(TradingPrice, out tradingPrice);
                    decimal strikePrice = new decimal(0);
                    decimal.TryParse(StrikePrice, out strikePrice);
                    if (this.CallPut.ToLower() == "c")
                        RealValue = Math.Max(tradingPrice - strikePrice, new decimal(0)).ToString("N");
                    else if (this.CallPut.ToLower() == "p")
                        RealValue = Math.Max(strikePrice - tradingPrice, new decimal(0)).ToString("N");
                }
                CalcMarketValue();
            }
        }

        /// <summary>
        /// This getter strips no '%'; a null or unparseable price sorts as 0.
        /// </summary>
        public decimal Sort_TradingPrice
        {
            get
            {
                decimal qty = new decimal(0);
                decimal.TryParse(this.TradingPrice, out qty);
                return qty;
            }
            set
            {
            }

        }
        private string _UpperLimitPrice;
        public string UpperLimitPrice
        {
            get { return _UpperLimitPrice; }
            set
            {
                if (_UpperLimitPrice == value) return;

                _UpperLimitPrice = value;

                Notify("UpperLimitPrice");
                Notify("Sort_UpperLimitPrice");
            }
        }
        public decimal Sort_UpperLimitPrice
        {
            get
            {
                decimal qty = new decimal(0);
                decimal.TryParse(this.UpperLimitPrice == null ? "" : this.UpperLimitPrice.Replace("%", ""), out qty);
                return qty;
            }
            set
            {

            }

        }
        private string _LowerLimitPrice;
        public string LowerLimitPrice
        {
            get { return _LowerLimitPrice; }
            set
            {
                if (_LowerLimitPrice == value) return;

                _LowerLimitPrice = value;

                Notify("LowerLimitPrice");
                Notify("Sort_LowerLimitPrice");
            }
        }
        public decimal Sort_LowerLimitPrice
        {
            get
            {
                decimal qty = new decimal(0);
                decimal.TryParse(this.LowerLimitPrice == null ? "" : this.LowerLimitPrice.Replace("%", ""), out qty);
                return qty;
            }
            set
            {

            }

        }
        private string _Change;
        public string Change
        {
            get { return _Change; }
            set
            {
                if (_Change == value) return;

                _Change = value;

                Notify("Change");
                Notify("Sort_Change");
            }
        }
        /// <summary>
        /// Change text may carry '▲' or '▼' markers, which are removed along with '%' before
        /// parsing. Both '▲1.5' and '▼1.5' therefore sort as 1.5, because the arrow does not set
        /// the sign.
        /// </summary>
        public decimal Sort_Change
        {
            get
            {
                decimal qty = new decimal(0);
                decimal.TryParse(this.Change == null ? "" : this.Change.Replace("%", "").Replace("▼", "").Replace("▲", ""), out qty);
                return qty;
            }
            set
            {

            }

        }
        private string _ChangePercent;
        public string ChangePercent
        {
            get { return _ChangePercent; }
            set
            {
                if (_ChangePercent == value) return;

                _ChangePercent = value;
                Notify("ChangePercent");

            }
        }

        private string _MarketValue;
        /// <summary>
        /// Written by CalcMarketValue as 'N' text or '-'. CalcMVO parses it back, so '-'
        /// contributes 0 to the account totals.
        /// </summary>
        public string MarketValue
        {
            get { return _MarketValue; }
            set
            {
                if (_MarketValue == value) return;

                _MarketValue = value;

                Notify("MarketValue");
                Notify("Sort_MarketValue");
            }
        }
        public decimal Sort_MarketValue
        {
            get
            {
                decimal qty = new decimal(0);
                decimal.TryParse(this.MarketValue == null ? "" : this.MarketValue.Replace("%", ""), out qty);
                return qty;
            }
            set
            {

            }

        }

        private string _Bid;
        /// <summary>
        /// Bid and Ask changes also announce Liquidation, whose value is read from them.
        /// </summary>
        public string Bid
        {
            get { return _Bid; }
            set
            {
                if (_Bid == value) return;

                _Bid = value;

                Notify("Bid");
                Notify("Sort_Bid");
                Notify("Liquidation");
            }
        }
        public decimal Sort_Bid
        {
            get
            {
                decimal qty = new decimal(0);
                decimal.TryParse(this.Bid == null ? "" : this.Bid.Replace("%", ""), out qty);
                return qty;
            }
            set
            {

            }

        }

        private string _Ask;
        public string Ask
        {
            get { return _Ask; }
            set
            {
                if (_Ask == value) return;

                _Ask = value;

                Notify("Ask");
                Notify("Sort_Ask");
                Notify("Liquidation");
            }
        }
        public decimal Sort_Ask
        {
            get
            {
                decimal qty = new decimal(0);
                decimal.TryParse(this.Ask == null ? "" : this.Ask.Replace("%", ""), out qty);
                return qty;
            }
            set
            {

            }

        }

        private string _Mid;
        /// <summary>
        /// Computed on every read as the average of the parsed Bid and Ask, where an unparseable
        /// side counts as 0: '10' and '11' give '10.5'. When the reference price and both limits
        /// are set, the getter converts them and the mid with Util.ConvertToTrade and sets ColorMid
        /// through Common.getColorType, so reading Mid can raise a ColorMid notification. With
        /// either quote null it returns empty and resets ColorMid to 0.
        /// </summary>
        public string Mid
        {
            get
            {
                if (Bid != null && Ask != null)
                {
                    decimal bid = new decimal(0);
                    decimal ask = new decimal(0);
                    decimal.TryParse(Bid, out bid);
                    decimal.TryParse(Ask, out ask);
                    string mid = string.Format("{0}", (bid + ask) / 2);
                    if (mid != null && ReferencePrice != null && UpperLimitPrice != null && LowerLimitPrice != null)
                    {
                        long cal1 = Util.ConvertToTrade(Symbol, mid);
                        long cal2 = Util.ConvertToTrade(Symbol, ReferencePrice);
                        long cal3 = Util.ConvertToTrade(Symbol, UpperLimitPrice);
                        long cal4 = Util.ConvertToTrade(Symbol, LowerLimitPrice);
                        ColorMid = Common.getColorType(1, cal1, cal2, cal3, cal4);
                    }
                    return mid;
                }
                ColorMid = 0;
                return "";
            }
            set
            {
                if (_Mid == value) return;

                _Mid = value;

                Notify("Mid");
                Notify("Sort_Mid");
            }
        }
        public decimal Sort_Mid
        {
            get
            {
                decimal qty = new decimal(0);
                decimal.TryParse(this.Mid, out qty);
                return qty;
            }
            set
            {

            }

        }

        private string _Theory;
        public string Theory
        {
            get { return _Theory; }
            // ColorTheory is derived with the same getColorType comparison used for Mid, but only
            // when the reference and both limit prices are set; otherwise it keeps its previous
            // value.
            set
            {
                if (_Theory == value) return;

                _Theory = value;
                if (_Theory != null && ReferencePrice != null && UpperLimitPrice != null && LowerLimitPrice != null)
                {
                    long cal1 = Util.ConvertToTrade(Symbol, _Theory);
                    long cal2 = Util.ConvertToTrade(Symbol, ReferencePrice);
                    long cal3 = Util.ConvertToTrade(Symbol, UpperLimitPrice);
                    long cal4 = Util.ConvertToTrade(Symbol, LowerLimitPrice);
                    ColorTheory = Common.getColorType(1, cal1, cal2, cal3, cal4);
                }
                Notify("Theory");
                Notify("Sort_Theory");
            }
        }
        public decimal Sort_Theory
        {
            get
            {
                decimal qty = new decimal(0);
                decimal.TryParse(this.Theory == null ? "" : this.Theory.Replace("%", ""), out qty);
                return qty;
            }
            set
            {

            }

        }

        private string _Liquidation;
        /// <summary>
        /// Returns Ask when Side is 1 and Bid for any other side, so it follows the live quotes.
        /// ColorLiquidation makes the same choice between ColorAsk and ColorBid.
        /// </summary>
        public string Liquidation
        {
            get
            {
                if (Side == 1)
                    return Ask;
                else
                    return Bid;
            }
            set
            {
                if (_Liquidation == value) return;

                _Liquidation = value;

                Notify("Liquidation");
                Notify("Sort_Liquidation");
            }
        }
        public decimal Sort_Liquidation
        {
            get
            {
                decimal qty = new decimal(0);
                decimal.TryParse(this.Liquidation, out qty);
                return qty;
            }
            set
            {

            }

        }

        private string _RealValue;
        public string RealValue
        {
            get { return _RealValue; }
            set
            {
                if (_RealValue == value) return;

                _RealValue = value;

                Notify("RealValue");
                Notify("Sort_RealValue");
            }
        }
        public decimal Sort_RealValue
        {
            get
            {
                decimal qty = new decimal(0);
                decimal.TryParse(this.RealValue == null ? "" : this.RealValue.Replace("%", ""), out qty);
                return qty;
            }
            set
            {

            }

        }
        private string _UsedMargin;
        public string UsedMargin
        {
            get { return _UsedMargin; }
            set
            {
                if (_UsedMargin == value) return;

                _UsedMargin = value;

                Notify("UsedMargin");
                Notify("Sort_UsedMargin");
            }
        }
        public decimal Sort_UsedMargin
        {
            get
            {
                decimal qty = new decimal(0);
                decimal.TryParse(this.UsedMargin == null ? "" : this.UsedMargin.Replace("%", ""), out qty);
                return qty;
            }
            set
            {

            }

        }
        private string _FrozenMargin;
        public string FrozenMargin
        {
            get { return _FrozenMargin; }
            set
            {
                if (_FrozenMargin == value) return;

                _FrozenMargin = value;

                Notify("FrozenMargin");
                Notify("Sort_FrozenMargin");
            }
        }
        public decimal Sort_FrozenMargin
        {
            get
            {
                decimal qty = new decimal(0);
                decimal.TryParse(this.FrozenMargin == null ? "" : this.FrozenMargin.Replace("%", ""), out qty);
                return qty;
            }
            set
            {

            }

        }
        private string _Commission;
        public string Commission
        {
            get { return _Commission; }
            // A commission change recomputes NetPL as DayPL minus the parsed commission, which
            // then updates NetPLPercent and ColorNetPL. DayPL 500 with '120' gives '380.00'.
            set
            {
                if (_Commission == value) return;

                _Commission = value;

                Notify("Commission");
                Notify("Sort_Commission");
                decimal commission = new decimal(0);
                decimal.TryParse(Commission, out commission);
                NetPL = (DayPL - commission).ToString("N");
            }
        }
        public decimal Sort_Commission
        {
            get
            {
                decimal qty = new decimal(0);
                decimal.TryParse(this.Commission == null ? "" : this.Commission.Replace("%", ""), out qty);
                return qty;
            }
            set
            {

            }

        }

        private string _Future;
        public string Future
        {
            get { return _Future; }
            set
            {
                if (_Future == value) return;
                _Future = value;
                Notify("Future");

            }
        }
        private string _FutureName;
        public string FutureName
        {
            get { return _FutureName; }
            set
            {
                if (_FutureName == value) return;
                _FutureName = value;
                Notify("FutureName");

            }
        }
        private string _FutureTradingPrice;
        public string FutureTradingPrice
        {
            get { return _FutureTradingPrice; }
            // The underlying's traded price is the second choice, after its settlement price, in
            // both UpdateExerciseVisibility and UpdateInOutValue, so both are rerun.
            set
            {
                if (_FutureTradingPrice == value) return;
                _FutureTradingPrice = value;
                Notify("FutureTradingPrice");
                Notify("Sort_FutureTradingPrice");

                // 20190520 
                UpdateExerciseVisibility();
                UpdateInOutValue();
            }
        }
        public decimal Sort_FutureTradingPrice
        {
            get
            {
                decimal qty = new decimal(0);
                decimal.TryParse(this.FutureTradingPrice == null ? "" : this.FutureTradingPrice.Replace("%", ""), out qty);
                return qty;
            }
            set
            {

            }

        }
        private string _FutureChange;
        public string FutureChange
        {
            get { return _FutureChange; }
            set
            {
                if (_FutureChange == value) return;
                _FutureChange = value;
                Notify("FutureChange");
                Notify("Sort_FutureChange");
            }
        }
        public decimal Sort_FutureChange
        {
            get
            {
                decimal qty = new decimal(0);
                // Uses the same arrow and '%' stripping as Sort_Change.
                decimal.TryParse(this.FutureChange == null ? "" : this.FutureChange.Replace("%", "").Replace("▼", "").Replace("▲", ""), out qty);
                return qty;
            }
            set
            {

            }

        }
        private string _FutureChangePercent;
        public string FutureChangePercent
        {
            get { return _FutureChangePercent; }
            set
            {
                if (_FutureChangePercent == value) return;

                _FutureChangePercent = value;
                Notify("FutureChangePercent");
                Notify("Sort_FutureChangePercent");

            }
        }
        public decimal Sort_FutureChangePercent
        {
            get
            {
                decimal qty = new decimal(0);
                decimal.TryParse(this.FutureChangePercent == null ? "" : this.FutureChangePercent.Replace("%", ""), out qty);
                return qty;
            }
            set
            {

            }

        }
        private string _FutureSettlementPrice;
        public string FutureSettlementPrice
        {
            get { return _FutureSettlementPrice; }
            // Settlement is the first-choice underlying price in UpdateInOutValue.
            set
            {
                if (_FutureSettlementPrice == value) return;
                _FutureSettlementPrice = value;
                Notify("FutureSettlementPrice");

                // 20190520 
                UpdateInOutValue();
            }
        }
        private string _FuturePrevSettlementPrice;
        public string FuturePrevSettlementPrice
        {
            get { return _FuturePrevSettlementPrice; }
            // Previous settlement is the last fallback when both other underlying prices are zero,
            // negative or missing.
            set
            {
                if (_FuturePrevSettlementPrice == value) return;
                _FuturePrevSettlementPrice = value;
                Notify("FuturePrevSettlementPrice");

                // 20190520 
                UpdateInOutValue();

            }
        }

        private string _ReferencePrice;
        public string ReferencePrice
        {
            get { return _ReferencePrice; }
            set
            {
                if (_ReferencePrice == value) return;

                _ReferencePrice = value;

                Notify("ReferencePrice");
                Notify("Sort_ReferencePrice");
            }
        }
        public decimal Sort_ReferencePrice
        {
            get
            {
                decimal qty = new decimal(0);
                decimal.TryParse(this.ReferencePrice == null ? "" : this.ReferencePrice.Replace("%", ""), out qty);
                return qty;
            }
            set
            {

            }

        }
        private string _PrevSettlementPrice;
        public string PrevSettlementPrice
        {
            get { return _PrevSettlementPrice; }
            // Triggers a market-value recalculation, which also refreshes the account totals
            // through CalcMVO.
            set
            {
                if (_PrevSettlementPrice == value) return;

                _PrevSettlementPrice = value;

                Notify("PrevSettlementPrice");
                Notify("Sort_PrevSettlementPrice");
                CalcMarketValue();
            }
        }
        public decimal Sort_PrevSettlementPrice
        {
            get
            {
                decimal qty = new decimal(0);
                decimal.TryParse(this.PrevSettlementPrice == null ? "" : this.PrevSettlementPrice.Replace("%", ""), out qty);
                return qty;
            }
            set
            {

            }

        }
        private string _SettlementPrice;
        public string SettlementPrice
        {
            get { return _SettlementPrice; }
            set
            {
                if (_SettlementPrice == value) return;

                _SettlementPrice = value;

                Notify("SettlementPrice");
                Notify("Sort_SettlementPrice");
            }
        }
        public decimal Sort_SettlementPrice
        {
            get
            {
                decimal qty = new decimal(0);
                decimal.TryParse(this.SettlementPrice == null ? "" : this.SettlementPrice.Replace("%", ""), out qty);
                return qty;
            }
            set
            {

            }

        }
        private string _SettlementPriceChange;
        public string SettlementPriceChange
        {
            get { return _SettlementPriceChange; }
            set
            {
                if (_SettlementPriceChange == value) return;
                _SettlementPriceChange = value;
                Notify("SettlementPriceChange");
                Notify("Sort_SettlementPriceChange");
            }
        }
        public decimal Sort_SettlementPriceChange
        {
            get
            {
                decimal qty = new decimal(0);
                decimal.TryParse(this.SettlementPriceChange == null ? "" : this.SettlementPriceChange.Replace("%", "").Replace("▼", "").Replace("▲", ""), out qty);
                return qty;
            }
            set
            {

            }

        }

        private string _SettlementPriceChangePercent;
        public string SettlementPriceChangePercent
        {
            get { return _SettlementPriceChangePercent; }
            set
            {
                if (_SettlementPriceChangePercent == value) return;
                _SettlementPriceChangePercent = value;
                Notify("SettlementPriceChangePercent");
                Notify("Sort_SettlementPriceChangePercent");

            }
        }
        public decimal Sort_SettlementPriceChangePercent
        {
            get
            {
                decimal qty = new decimal(0);
                decimal.TryParse(this.SettlementPriceChangePercent == null ? "" : this.SettlementPriceChangePercent.Replace("%", ""), out qty);
                return qty;
            }
            set
            {

            }

        }

        private long _OpenPrice;
        /// <summary>
        /// Raw integer price, scaled in CalcOpenCost the same way AvgPrice is scaled in
        /// CalcPositionCost; a change reruns CalcOpenCost.
        /// </summary>
        public long OpenPrice
        {
            get
            {
                return _OpenPrice;
            }
            set
            {
                if (_OpenPrice == value) return;

                _OpenPrice = value;

                Notify("OpenPrice");
                Notify("OpenPriceString");
                CalcOpenCost();
            }
        }

        /// <summary>
        /// Uses the same tick-size formatting as AvgPriceString, but always with Symbol's own
        /// instrument info and without substituting a leg symbol.
        /// </summary>
        public string OpenPriceString
        {
            get
            {
                string price = "";

                Util.InstrumentInfo instrumentInfo = Util.GetInstrumentInfo(Symbol);
                int zeroDecimal = -1;
                decimal ticksizeDemo = new decimal(0);
                if (decimal.TryParse(instrumentInfo.TickSize, out ticksizeDemo))
                {
                    string strTickSize = ticksizeDemo.ToString();
                    zeroDecimal = strTickSize.Length - strTickSize.IndexOf('.') - 1;
                    price = OpenPrice == long.MinValue ? "" : Util.ConvertToDisplay2(Symbol, OpenPrice, true, zeroDecimal + 1);
                }
                else
                {
                    price = OpenPrice == long.MinValue ? "" : Util.ConvertToDisplay(Symbol, OpenPrice);
                }
                return price;
            }
            set
            {

            }
        }

        /// <summary>
        /// Color properties hold integer codes for the view. Where this class sets them from
        /// amounts, 1 means positive, 2 means negative and 0 means neither; ColorSide uses 3 and 4
        /// instead.
        /// </summary>
        private int _ColorTrade;
        public int ColorTrade
        {
            get { return _ColorTrade; }
            set
            {
                if (_ColorTrade == value) return;
                _ColorTrade = value;
                Notify("ColorTrade");
            }
        }
        private int _ColorUpper;
        public int ColorUpper
        {
            get { return _ColorUpper; }
            set
            {
                if (_ColorUpper == value) return;
                _ColorUpper = value;
                Notify("ColorUpper");
            }
        }
        private int _ColorLower;
        public int ColorLower
        {
            get { return _ColorLower; }
            set
            {
                if (_ColorLower == value) return;
                _ColorLower = value;
                Notify("ColorLower");
            }
        }
        private int _ColorChange;
        public int ColorChange
        {
            get { return _ColorChange; }
            set
            {
                if (_ColorChange == value) return;
                _ColorChange = value;
                Notify("ColorChange");
            }
        }

        private int _ColorValue;
        public int ColorValue
        {
            get { return _ColorValue; }
            set
            {
                if (_ColorValue == value) return;

                _ColorValue = value;
                Notify("ColorValue");
            }
        }

        private int _ColorOpenPL;
        public int ColorOpenPL
        {
            get { return _ColorOpenPL; }
            set
            {
                if (_ColorOpenPL == value) return;
                _ColorOpenPL = value;
                Notify("ColorOpenPL");
            }
        }

        private int _ColorDayPL;
        public int ColorDayPL
        {
            get { return _ColorDayPL; }
            set
            {
                if (_ColorDayPL == value) return;
                _ColorDayPL = value;
                Notify("ColorDayPL");
            }
        }

        private int _ColorNetPL;
        public int ColorNetPL
        {
            get { return _ColorNetPL; }
            set
            {
                if (_ColorNetPL == value) return;

                _ColorNetPL = value;
                Notify("ColorNetPL");
            }
        }

        private int _ColorPositionCost;
        public int ColorPositionCost
        {
            get { return _ColorPositionCost; }
            set
            {
                if (_ColorPositionCost == value) return;
                _ColorPositionCost = value;
                Notify("ColorPositionCost");
            }
        }
        private int _ColorOpenCost;
        public int ColorOpenCost
        {
            get { return _ColorOpenCost; }
            set
            {
                if (_ColorOpenCost == value) return;
                _ColorOpenCost = value;
                Notify("ColorOpenCost");
            }
        }
        private int _ColorSide;
        public int ColorSide
        {
            get { return _ColorSide; }
            set
            {
                if (_ColorSide == value) return;
                _ColorSide = value;
                Notify("ColorSide");
            }
        }

        private int _ColorQty;
        public int ColorQty
        {
            get { return _ColorQty; }
            set
            {
                if (_ColorQty == value) return;
                _ColorQty = value;
                Notify("ColorQty");
            }
        }

        private int _ColorTheory;
        public int ColorTheory
        {
            get { return _ColorTheory; }
            set
            {
                if (_ColorTheory == value) return;
                _ColorTheory = value;
                Notify("ColorTheory");
            }
        }

        private int _ColorMid;
        public int ColorMid
        {
            get { return _ColorMid; }
            set
            {
                if (_ColorMid == value) return;
                _ColorMid = value;
                Notify("ColorMid");
            }
        }

        private int _ColorBid;
        public int ColorBid
        {
            get { return _ColorBid; }
            // Also announces ColorLiquidation, which reads ColorBid when Side is not 1.
            set
            {
                if (_ColorBid == value) return;
                _ColorBid = value;
                Notify("ColorBid");
                Notify("ColorLiquidation");
            }
        }

        private int _ColorAsk;
        public int ColorAsk
        {
            get { return _ColorAsk; }
            set
            {
                if (_ColorAsk == value) return;
                _ColorAsk = value;
                Notify("ColorAsk");
                Notify("ColorLiquidation");
            }
        }

        /// <summary>
        /// Chooses between ColorAsk and ColorBid with the same Side test as Liquidation; the setter
        /// discards assignments.
        /// </summary>
        public int ColorLiquidation
        {
            get
            {
                if (Side == 1)
                    return ColorAsk;
                else
                    return ColorBid;
            }
            set
            {
            }
        }

        private int _ColorAvgPrice;
        public int ColorAvgPrice
        {
            get { return _ColorAvgPrice; }
            set
            {
                if (_ColorAvgPrice == value) return;
                _ColorAvgPrice = value;
                Notify("ColorAvgPrice");
            }
        }

        private int _ColorSettlementPrice;
        public int ColorSettlementPrice
        {
            get { return _ColorSettlementPrice; }
            set
            {
                if (_ColorSettlementPrice == value) return;
                _ColorSettlementPrice = value;
                Notify("ColorSettlementPrice");
            }
        }
        private int _ColorFuture;
        public int ColorFuture
        {
            get { return _ColorFuture; }
            set
            {
                if (_ColorFuture == value) return;
                _ColorFuture = value;
                Notify("ColorFuture");
            }
        }

        private bool _IsAnalysis;
        public bool IsAnalysis
        {
            get { return _IsAnalysis; }
            set
            {
                if (_IsAnalysis == value) return;

                _IsAnalysis = value;

                Notify("IsAnalysis");
            }
        }
        private bool _EnableAnalysis;
        public bool EnableAnalysis
        {
            get { return _EnableAnalysis; }
            set
            {
                if (_EnableAnalysis == value) return;

                _EnableAnalysis = value;

                Notify("EnableAnalysis");
            }
        }

        private bool _IsFilter;
        public bool IsFilter
        {
            get { return _IsFilter; }
            // Keeps the shared Common.list_filter_position_symbol in step with the flag, adding
            // the symbol only if it is absent and removing it only if it is present, then
            // broadcasts OrderManager_FilterPositionSymbol. The list is keyed by symbol alone, so
            // clearing the flag on one row removes the symbol for every row that shares it.
            set
            {
                if (_IsFilter == value) return;

                _IsFilter = value;

                Notify("IsFilter");

                if (_IsFilter)
                {
                    if (!Common.list_filter_position_symbol.Contains(this.Symbol))
                        Common.list_filter_position_symbol.Add(this.Symbol);
                }
                else
                {
                    if (Common.list_filter_position_symbol.Contains(this.Symbol))
                        Common.list_filter_position_symbol.Remove(this.Symbol);
                }
                I4Framework.Func.SendMessage(this, MessageType.UI, null, "OrderManager_FilterPositionSymbol");
            }
        }

        private string _CallPut;
        /// <summary>
        /// UpdateExerciseVisibility and UpdateInOutValue compare this with exact 'C' and 'P', while
        /// the TradingPrice setter ignores case. When both prices are nonzero, any other value
        /// leaves the exercise markers and InOutValue untouched.
        /// </summary>
        public string CallPut
        {
            get { return _CallPut; }
            set
            {
                if (_CallPut == value) return;
                _CallPut = value;
                Notify("CallPut");

            }
        }
        private string _EndDate;
        public string EndDate
        {
            get { return _EndDate; }
            // A new end date recomputes LeftDay and the near-expiry marker through
            // UpdateExerciseVisibility, which acts on option symbols only.
            set
            {
                if (_EndDate == value) return;
                _EndDate = value;
                Notify("EndDate");
                UpdateExerciseVisibility();
            }
        }
        private string _HV20;
        public string HV20
        {
            get { return _HV20; }
            set
            {
                if (_HV20 == value) return;
                _HV20 = value;
                Notify("HV20");

            }
        }
        private string _IV;
        public string IV
        {
            get { return _IV; }
            set
            {
                if (_IV == value) return;
                _IV = value;
                Notify("IV");
                Notify("Sort_IV");

            }
        }
        public decimal Sort_IV
        {
            get
            {
                decimal qty = new decimal(0);
                decimal.TryParse(this.IV == null ? "" : this.IV.Replace("%", ""), out qty);
                return qty;
            }
            set
            {

            }

        }
        private string _BIV;
        public string BIV
        {
            get { return _BIV; }
            set
            {
                if (_BIV == value) return;
                _BIV = value;
                Notify("BIV");

            }
        }
        private string _SIV;
        public string SIV
        {
            get { return _SIV; }
            set
            {
                if (_SIV == value) return;
                _SIV = value;
                Notify("SIV");

            }
        }
        private string _PIV;
        public string PIV
        {
            get { return _PIV; }
            set
            {
                if (_PIV == value) return;
                _PIV = value;
                Notify("PIV");

            }
        }

        private string _Delta;
        public string Delta
        {
            get { return _Delta; }
            // Also announces DeltaAbs and QtyDelta, so those columns are re-read. QtyDelta's
            // stored text still changes only through its own setter.
            set
            {
                if (_Delta == value) return;

                _Delta = value;

                Notify("Delta");
                Notify("Sort_Delta");
                Notify("DeltaAbs");
                Notify("Sort_DeltaAbs");
                Notify("QtyDelta");
            }
        }

        public decimal Sort_Delta
        {
            get
            {
                decimal qty = new decimal(0);
                decimal.TryParse(this.Delta == null ? "" : this.Delta.Replace("%", ""), out qty);
                return qty;
            }
            set
            {

            }

        }

        private string _Gamma;
        public string Gamma
        {
            get { return _Gamma; }
            set
            {
                if (_Gamma == value) return;

                _Gamma = value;

                Notify("Gamma");
                Notify("Sort_Gamma");
                Notify("QtyGamma");
            }
        }

        public decimal Sort_Gamma
        {
            get
            {
                decimal qty = new decimal(0);
                decimal.TryParse(this.Gamma == null ? "" : this.Gamma.Replace("%", ""), out qty);
                return qty;
            }
            set
            {

            }

        }

        private string _Theta;
        public string Theta
        {
            get { return _Theta; }
            set
            {
                if (_Theta == value) return;

                _Theta = value;

                Notify("Theta");
                Notify("Sort_Theta");
                Notify("QtyTheta");
            }
        }

        public decimal Sort_Theta
        {
            get
            {
                decimal qty = new decimal(0);
                decimal.TryParse(this.Theta == null ? "" : this.Theta.Replace("%", ""), out qty);
                return qty;
            }
            set
            {

            }

        }

        private string _Vega;
        public string Vega
        {
            get { return _Vega; }
            set
            {
                if (_Vega == value) return;

                _Vega = value;

                Notify("Vega");
                Notify("Sort_Vega");
                Notify("QtyVega");
            }
        }
        public decimal Sort_Vega
        {
            get
            {
                decimal qty = new decimal(0);
                decimal.TryParse(this.Vega == null ? "" : this.Vega.Replace("%", ""), out qty);
                return qty;
            }
            set
            {

            }

        }

        private string _QtyDelta;
        public string QtyDelta
        {
            get { return _QtyDelta; }
            set
            {
                if (_QtyDelta == value) return;

                _QtyDelta = value;

                Notify("QtyDelta");
            }
        }
        public decimal Sort_QtyDelta
        {
            get
            {
                decimal qty = new decimal(0);
                decimal.TryParse(this.QtyDelta == null ? "" : this.QtyDelta.Replace("%", ""), out qty);
                return qty;
            }
            set
            {

            }

        }

        private string _QtyGamma;
        public string QtyGamma
        {
            get { return _QtyGamma; }
            set
            {
                if (_QtyGamma == value) return;

                _QtyGamma = value;

                Notify("QtyGamma");
            }
        }
        public decimal Sort_QtyGamma
        {
            get
            {
                decimal qty = new decimal(0);
                decimal.TryParse(this.QtyGamma == null ? "" : this.QtyGamma.Replace("%", ""), out qty);
                return qty;
            }
            set
            {

            }

        }
        private string _QtyTheta;
        public string QtyTheta
        {
            get { return _QtyTheta; }
            set
            {
                if (_QtyTheta == value) return;

                _QtyTheta = value;

                Notify("QtyTheta");
            }
        }
        public decimal Sort_QtyTheta
        {
            get
            {
                decimal qty = new decimal(0);
                decimal.TryParse(this.QtyTheta == null ? "" : this.QtyTheta.Replace("%", ""), out qty);
                return qty;
            }
            set
            {

            }

        }

        private string _QtyVega;
        public string QtyVega
        {
            get { return _QtyVega; }
            set
            {
                if (_QtyVega == value) return;

                _QtyVega = value;

                Notify("QtyVega");
            }
        }
        public decimal Sort_QtyVega
        {
            get
            {
                decimal qty = new decimal(0);
                decimal.TryParse(this.QtyVega == null ? "" : this.QtyVega.Replace("%", ""), out qty);
                return qty;
            }
            set
            {

            }

        }
        /// <summary>
        /// Absolute value of the parsed Delta, recomputed on each read: '-0.35' gives '0.35', and
        /// null or unparseable text gives '0'.
        /// </summary>
        public string DeltaAbs
        {
            get
            {
                decimal delta = new decimal(0);
                decimal.TryParse(this.Delta, out delta);
                return Math.Abs(delta).ToString();
            }
            set
            {

            }
        }
        public decimal Sort_DeltaAbs
        {
            get
            {
                decimal qty = new decimal(0);
                decimal.TryParse(this.DeltaAbs == null ? "" : this.DeltaAbs.Replace("%", ""), out qty);
                return qty;
            }
            set
            {

            }

        }
        private string _Rho;
        public string Rho
        {
            get { return _Rho; }
            set
            {
                if (_Rho == value) return;

                _Rho = value;

                Notify("Rho");
                Notify("Sort_Rho");
            }
        }
        public decimal Sort_Rho
        {
            get
            {
                decimal qty = new decimal(0);
                decimal.TryParse(this.Rho == null ? "" : this.Rho.Replace("%", ""), out qty);
                return qty;
            }
            set
            {

            }

        }

        private int _BidVolume;
        public int BidVolume
        {
            get
            {
                return _BidVolume;
            }
            set
            {
                if (_BidVolume == value) return;
                _BidVolume = value;
                Notify("BidVolume");
            }
        }
        private int _AskVolume;
        public int AskVolume
        {
            get
            {
                return _AskVolume;
            }
            set
            {
                if (_AskVolume == value) return;
                _AskVolume = value;
                Notify("AskVolume");
            }
        }

        private string _StrikePrice;
        public string StrikePrice
        {
            get { return _StrikePrice; }
            // The strike is one operand of both the in-the-money test and InOutValue, so both are
            // rerun.
            set
            {
                if (_StrikePrice == value) return;
                _StrikePrice = value;
                Notify("StrikePrice");
                Notify("Sort_StrikePrice");

                // 20190520 
                UpdateExerciseVisibility();
                UpdateInOutValue();
            }
        }
        public decimal Sort_StrikePrice
        {
            get
            {
                decimal qty = new decimal(0);
                decimal.TryParse(this.StrikePrice == null ? "" : this.StrikePrice.Replace("%", ""), out qty);
                return qty;
            }
            set
            {

            }

        }
        private string _Month;
        public string Month
        {
            get { return _Month; }
            set
            {
                if (_Month == value) return;

                _Month = value;
                Notify("Month");

            }
        }

        private string _PLMark;
        public string PLMark
        {
            get { return _PLMark; }
            set
            {
                if (_PLMark == value) return;
                _PLMark = value;
                Notify("PLMark");

            }
        }
        private string _PLTrading;
        public string PLTrading
        {
            get { return _PLTrading; }
            set
            {
                if (_PLTrading == value) return;
                _PLTrading = value;
                Notify("PLTrading");

            }
        }
        private string _MarksChg;
        public string MarksChg
        {
            get { return _MarksChg; }
            set
            {
                if (_MarksChg == value) return;
                _MarksChg = value;
                Notify("MarksChg");

            }
        }
        private string _MarksMargin;
        public string MarksMargin
        {
            get { return _MarksMargin; }
            set
            {
                if (_MarksMargin == value) return;
                _MarksMargin = value;
                Notify("MarksMargin");

            }
        }

        private string _IVChg;
        public string IVChg
        {
            get { return _IVChg; }
            set
            {
                if (_IVChg == value) return;
                _IVChg = value;
                Notify("IVChg");

            }
        }
        private string _SL;
        public string SL
        {
            get { return _SL; }
            set
            {
                if (_SL == value) return;
                _SL = value;
                Notify("SL");

            }
        }
        private string _TP;
        public string TP
        {
            get { return _TP; }
            set
            {
                if (_TP == value) return;
                _TP = value;
                Notify("TP");

            }
        }
        /// <summary>
        /// CalcMVO uses this row's client currency to choose the exchange rate that converts its
        /// market value.
        /// </summary>
        private string _CurrencyToClient;
        public string CurrencyToClient
        {
            get { return _CurrencyToClient; }
            set
            {
                if (_CurrencyToClient == value) return;

                _CurrencyToClient = value;
                Notify("CurrencyToClient");

            }
        }

        private bool _IsExpand;
        public bool IsExpand
        {
            get
            {
                return _IsExpand;
            }
            // After announcing the change, broadcasts OrderManager_SetFilter with an empty string
            // as the message payload.
            set
            {
                if (_IsExpand == value) return;

                _IsExpand = value;

                Notify("IsExpand");

                I4Framework.Func.SendMessage(this, MessageType.UI, "", "OrderManager_SetFilter");
            }
        }

        private bool _IsDetail;
        public bool IsDetail
        {
            get
            {
                return _IsDetail;
            }
            set
            {
                if (_IsDetail == value) return;

                _IsDetail = value;

                Notify("IsDetail");
            }
        }

        private string _StrategyNo;
        /// <summary>
        /// Changing StrategyNo does not refresh Strategy; the constructor resolves the name only
        /// once.
        /// </summary>
        public string StrategyNo
        {
            get { return _StrategyNo; }
            set
            {
                if (_StrategyNo == value) return;

                _StrategyNo = value;

                Notify("StrategyNo");
            }
        }

        private string _Strategy;
        public string Strategy
        {
            get { return _Strategy; }
            set
            {
                if (_Strategy == value) return;

                _Strategy = value;

                Notify("Strategy");
            }
        }

        private int _GroupQty;
        public int GroupQty
        {
            get { return _GroupQty; }
            set
            {
                if (_GroupQty == value) return;

                _GroupQty = value;

                Notify("GroupQty");
            }
        }

        private string _UID;
        public string UID
        {
            get { return _UID; }
            set
            {
                if (_UID == value) return;

                _UID = value;

                Notify("UID");
            }
        }

        private string _GroupPrice;
        public string GroupPrice
        {
            get { return _GroupPrice; }
            set
            {
                if (_GroupPrice == value) return;

                _GroupPrice = value;

                Notify("GroupPrice");
            }
        }

        private Visibility _ExpanderVisibility;
        public Visibility ExpanderVisibility
        {
            get
            {
                return _ExpanderVisibility;
            }
            set
            {
                if (_ExpanderVisibility == value) return;
                _ExpanderVisibility = value;
                Notify("ExpanderVisibility");
            }
        }

        /// <summary>
        /// UpdateExerciseVisibility sets the four markers together. Markers 1 and 2 are for an
        /// in-the-money option with and without a long quantity, and 3 and 4 are the same pair for
        /// other cases. Each branch of that method shows exactly one marker and collapses the other
        /// three.
        /// </summary>
        private Visibility _ExerciseVisibility1;
        public Visibility ExerciseVisibility1
        {
            get
            {
                return _ExerciseVisibility1;
            }
            set
            {
                if (_ExerciseVisibility1 == value) return;
                _ExerciseVisibility1 = value;
                Notify("ExerciseVisibility1");
            }
        }

        private Visibility _ExerciseVisibility2;
        public Visibility ExerciseVisibility2
        {
            get
            {
                return _ExerciseVisibility2;
            }
            set
            {
                if (_ExerciseVisibility2 == value) return;
                _ExerciseVisibility2 = value;
                Notify("ExerciseVisibility2");
            }
        }

        private Visibility _ExerciseVisibility3;
        public Visibility ExerciseVisibility3
        {
            get
            {
                return _ExerciseVisibility3;
            }
            set
            {
                if (_ExerciseVisibility3 == value) return;
                _ExerciseVisibility3 = value;
                Notify("ExerciseVisibility3");
            }
        }

        private Visibility _ExerciseVisibility4;
        public Visibility ExerciseVisibility4
        {
            get
            {
                return _ExerciseVisibility4;
            }
            set
            {
                if (_ExerciseVisibility4 == value) return;
                _ExerciseVisibility4 = value;
                Notify("ExerciseVisibility4");
            }
        }

        /// <summary>
        /// Shown by UpdateExerciseVisibility when one to seven days remain, counting today.
        /// </summary>
        private Visibility _TimeCloseVisibility;
        public Visibility TimeCloseVisibility
        {
            get
            {
                return _TimeCloseVisibility;
            }
            set
            {
                if (_TimeCloseVisibility == value) return;
                _TimeCloseVisibility = value;
                Notify("TimeCloseVisibility");
            }
        }

        private string _SecurityName;
        public string SecurityName
        {
            get { return _SecurityName; }
            set
            {
                if (_SecurityName == value) return;

                _SecurityName = value;

                Notify("SecurityName");
            }
        }

        private int _LeftDay;
        /// <summary>
        /// Day count including today, set by the constructor and UpdateExerciseVisibility. It stays
        /// 0 if the constructor could not parse an end date.
        /// </summary>
        public int LeftDay
        {
            get { return _LeftDay; }
            set
            {
                if (_LeftDay == value) return;
                _LeftDay = value;

                Notify("LeftDay");
            }
        }

        /// <summary>
        /// Localized prefix followed by the day count, e.g. 'Left Day: 4' with the default text.
        /// </summary>
        public string LeftDayString
        {
            get
            {
                return (I4Framework.Func.GetResource("PositionReport.k46", "Left Day: ").ToString() + _LeftDay);
            }
            set
            {
            }
        }

        private int _FrozenAmount;
        /// <summary>
        /// Frozen quantity lowers the available amount, so AvailableAmount is announced and the
        /// button state is rechecked.
        /// </summary>
        public int FrozenAmount
        {
            get
            {
                return _FrozenAmount;
            }
            set
            {
                if (_FrozenAmount == value) return;

                _FrozenAmount = value;

                Notify("FrozenAmount");
                Notify("AvailableAmount");
                SetBtnEnable();
            }
        }

        private int _AvailableAmount;
        /// <summary>
        /// Recomputed and cached on every read as absolute Qty minus absolute FrozenAmount, negated
        /// when Side is 2. Qty 10 with frozen -3 gives 7, or -7 on side 2. A frozen amount larger
        /// than the quantity gives a negative result on side 1.
        /// </summary>
        public int AvailableAmount
        {
            get
            {
                _AvailableAmount = Math.Abs(Qty) - Math.Abs(_FrozenAmount);
                if (Side == 2)
                {
                    _AvailableAmount = -_AvailableAmount;
                }
                return _AvailableAmount;
            }
            set
            {
            }
        }

        private int _LongFrozen;
        public int LongFrozen
        {
            get { return _LongFrozen; }
            set
            {
                if (_LongFrozen == value) return;

                _LongFrozen = value;

                Notify("LongFrozen");
            }
        }

        private int _ShortFrozen;
        public int ShortFrozen
        {
            get { return _ShortFrozen; }
            set
            {
                if (_ShortFrozen == value) return;

                _ShortFrozen = value;

                Notify("ShortFrozen");
            }
        }

        private int _LongFrozenAmount;
        public int LongFrozenAmount
        {
            get { return _LongFrozenAmount; }
            set
            {
                if (_LongFrozenAmount == value) return;

                _LongFrozenAmount = value;

                Notify("LongFrozenAmount");
            }
        }

        private int _ShortFrozenAmount;
        public int ShortFrozenAmount
        {
            get { return _ShortFrozenAmount; }
            set
            {
                if (_ShortFrozenAmount == value) return;

                _ShortFrozenAmount = value;

                Notify("ShortFrozenAmount");
            }
        }

        private int _OpenVolume;
        public int OpenVolume
        {
            get { return _OpenVolume; }
            set
            {
                if (_OpenVolume == value) return;
                _OpenVolume = value;

                Notify("OpenVolume");
            }
        }


        private int _CloseVolume;
        public int CloseVolume
        {
            get { return _CloseVolume; }
            set
            {
                if (_CloseVolume == value) return;
                _CloseVolume = value;

                Notify("CloseVolume");
            }
        }

        private string _OpenAmount;
        public string OpenAmount
        {
            get { return _OpenAmount; }
            set
            {
                if (_OpenAmount == value) return;

                _OpenAmount = value;

                Notify("OpenAmount");
            }
        }

        private string _CloseAmount;
        public string CloseAmount
        {
            get { return _CloseAmount; }
            set
            {
                if (_CloseAmount == value) return;

                _CloseAmount = value;

                Notify("CloseAmount");
            }
        }

        private string _OpenCost;
        public string OpenCost
        {
            get { return _OpenCost; }
            set
            {
                if (_OpenCost == value) return;

                _OpenCost = value;

                Notify("OpenCost");
            }
        }

        private string _CloseProfitByDate;
        public string CloseProfitByDate
        {
            get { return _CloseProfitByDate; }
            set
            {
                if (_CloseProfitByDate == value) return;

                _CloseProfitByDate = value;

                Notify("CloseProfitByDate");
            }
        }

        private string _CloseProfitByTrade;
        public string CloseProfitByTrade
        {
            get { return _CloseProfitByTrade; }
            set
            {
                if (_CloseProfitByTrade == value) return;

                _CloseProfitByTrade = value;

                Notify("CloseProfitByTrade");
            }
        }

        private string _PreMargin;
        public string PreMargin
        {
            get { return _PreMargin; }
            set
            {
                if (_PreMargin == value) return;

                _PreMargin = value;

                Notify("PreMargin");
            }
        }

        private string _FrozenCash;
        public string FrozenCash
        {
            get { return _FrozenCash; }
            set
            {
                if (_FrozenCash == value) return;

                _FrozenCash = value;

                Notify("FrozenCash");
            }
        }

        private string _CashIn;
        public string CashIn
        {
            get { return _CashIn; }
            set
            {
                if (_CashIn == value) return;

                _CashIn = value;

                Notify("CashIn");
            }
        }

        private int _StrikeFrozen;
        public int StrikeFrozen
        {
            get { return _StrikeFrozen; }
            set
            {
                if (_StrikeFrozen == value) return;

                _StrikeFrozen = value;

                Notify("StrikeFrozen");
            }
        }

        private string _StrikeFrozenAmount;
        public string StrikeFrozenAmount
        {
            get { return _StrikeFrozenAmount; }
            set
            {
                if (_StrikeFrozenAmount == value) return;

                _StrikeFrozenAmount = value;

                Notify("StrikeFrozenAmount");
            }
        }

        private int _AbandonFrozen;
        public int AbandonFrozen
        {
            get { return _AbandonFrozen; }
            set
            {
                if (_AbandonFrozen == value) return;

                _AbandonFrozen = value;

                Notify("AbandonFrozen");
            }
        }

        private int _CombLongPosition;
        public int CombLongPosition
        {
            get { return _CombLongPosition; }
            set
            {
                if (_CombLongPosition == value) return;
                _CombLongPosition = value;

                Notify("CombLongPosition");
            }
        }

        private int _CombShortPosition;
        public int CombShortPosition
        {
            get { return _CombShortPosition; }
            set
            {
                if (_CombShortPosition == value) return;
                _CombShortPosition = value;

                Notify("CombShortPosition");
            }
        }

        private int _CombLongFrozen;
        public int CombLongFrozen
        {
            get { return _CombLongFrozen; }
            set
            {
                if (_CombLongFrozen == value) return;
                _CombLongFrozen = value;

                Notify("CombLongFrozen");
            }
        }

        private int _CombShortFrozen;
        public int CombShortFrozen
        {
            get { return _CombShortFrozen; }
            set
            {
                if (_CombShortFrozen == value) return;
                _CombShortFrozen = value;

                Notify("CombShortFrozen");
            }
        }

        private int _Covered;
        public int Covered
        {
            get { return _Covered; }
            set
            {
                if (_Covered == value) return;
                _Covered = value;

                Notify("Covered");
            }
        }

        private int _TodayLongQty;
        public int TodayLongQty
        {
            get { return _TodayLongQty; }
            set
            {
                if (_TodayLongQty == value) return;
                _TodayLongQty = value;
                Notify("TodayLongQty");
            }
        }
        private int _TodayShortQty;
        public int TodayShortQty
        {
            get { return _TodayShortQty; }
            set
            {
                if (_TodayShortQty == value) return;
                _TodayShortQty = value;
                Notify("TodayShortQty");
            }
        }

        private int _YdLongQty;
        public int YdLongQty
        {
            get { return _YdLongQty; }
            set
            {
                if (_YdLongQty == value) return;
                _YdLongQty = value;
                Notify("YdLongQty");
            }
        }

        private int _YdShortQty;
        public int YdShortQty
        {
            get { return _YdShortQty; }
            set
            {
                if (_YdShortQty == value) return;
                _YdShortQty = value;
                Notify("YdShortQty");
            }
        }

        private long _LongAvgPrice;
        public long LongAvgPrice
        {
            get
            {
                return _LongAvgPrice;
            }
            set
            {
                if (_LongAvgPrice == value) return;

                _LongAvgPrice = value;

                Notify("LongAvgPrice");
                Notify("LongAvgPriceString");
                
            }
        }

        /// <summary>
        /// Applies the same leg-aware, tick-size formatting as AvgPriceString to LongAvgPrice;
        /// long.MinValue shows as empty text.
        /// </summary>
        public string LongAvgPriceString
        {
            get
            {
                string price = "";

                string symbol = Symbol;
                if (symbol.Contains("TC.F2") || symbol.Contains("TC.O2") || symbol.Contains("TC.FO"))
                {
                    if (SymbolA != "")
                        symbol = SymbolA;
                    else if (SymbolB != "")
                        symbol = SymbolB;
                }
                Util.InstrumentInfo instrumentInfo = Util.GetInstrumentInfo(symbol);
                int zeroDecimal = -1;
                decimal ticksizeDemo = new decimal(0);
                if (decimal.TryParse(instrumentInfo.TickSize, out ticksizeDemo))
                {
                    string strTickSize = ticksizeDemo.ToString();
                    zeroDecimal = strTickSize.Length - strTickSize.IndexOf('.') - 1;
                    price = LongAvgPrice == long.MinValue ? "" : Util.ConvertToDisplay2(symbol, LongAvgPrice, true, zeroDecimal + 1);
                }
                else
                {
                    price = LongAvgPrice == long.MinValue ? "" : Util.ConvertToDisplay(symbol, LongAvgPrice);
                }
                return price;
            }
            set
            {

            }
        }

        private long _ShortAvgPrice;
        public long ShortAvgPrice
        {
            get
            {
                return _ShortAvgPrice;
            }
            set
            {
                if (_ShortAvgPrice == value) return;

                _ShortAvgPrice = value;

                Notify("ShortAvgPrice");
                Notify("ShortAvgPriceString");
            }
        }

        /// <summary>
        /// Applies the same leg-aware, tick-size formatting as AvgPriceString to ShortAvgPrice;
        /// long.MinValue shows as empty text.
        /// </summary>
        public string ShortAvgPriceString
        {
            get
            {
                string price = "";

                string symbol = Symbol;
                if (symbol.Contains("TC.F2") || symbol.Contains("TC.O2") || symbol.Contains("TC.FO"))
                {
                    if (SymbolA != "")
                        symbol = SymbolA;
                    else if (SymbolB != "")
                        symbol = SymbolB;
                }
                Util.InstrumentInfo instrumentInfo = Util.GetInstrumentInfo(symbol);
                int zeroDecimal = -1;
                decimal ticksizeDemo = new decimal(0);
                if (decimal.TryParse(instrumentInfo.TickSize, out ticksizeDemo))
                {
                    string strTickSize = ticksizeDemo.ToString();
                    zeroDecimal = strTickSize.Length - strTickSize.IndexOf('.') - 1;
                    price = ShortAvgPrice == long.MinValue ? "" : Util.ConvertToDisplay2(symbol, ShortAvgPrice, true, zeroDecimal + 1);
                }
                else
                {
                    price = ShortAvgPrice == long.MinValue ? "" : Util.ConvertToDisplay(symbol, ShortAvgPrice);
                }
                return price;
            }
            set
            {

            }
        }

        private int _WorkingLong;
        public int WorkingLong
        {
            get { return _WorkingLong; }
            set
            {
                if (_WorkingLong == value) return;
                _WorkingLong = value;
                Notify("WorkingLong");
            }
        }

        private int _WorkingShort;
        public int WorkingShort
        {
            get { return _WorkingShort; }
            set
            {
                if (_WorkingShort == value) return;
                _WorkingShort = value;
                Notify("WorkingShort");
            }
        }

        private string _Time;
        public string Time
        {
            get { return _Time; }
            set
            {
                if (_Time == value) return;

                _Time = value;

                Notify("Time");
            }
        }

        private string _Exchange;
        public string Exchange
        {
            get { return _Exchange; }
            set
            {
                if (_Exchange == value) return;
                _Exchange = value;
                Notify("Exchange");
            }
        }

        private string _ProductType;
        /// <summary>
        /// Derived from the symbol in the constructor. Assigning it later does not follow Symbol or
        /// affect any calculation here.
        /// </summary>
        public string ProductType
        {
            get { return _ProductType; }
            set
            {
                if (_ProductType == value) return;
                _ProductType = value;
                Notify("ProductType");
            }
        }

        private string _SpreadType;
        public string SpreadType
        {
            get { return _SpreadType; }
            set
            {
                if (_SpreadType == value) return;
                _SpreadType = value;
                Notify("SpreadType");
            }
        }

        private decimal _InOutValue;
        /// <summary>
        /// Set by UpdateInOutValue: positive when the option is in the money against the chosen
        /// underlying price, negative when it is out.
        /// </summary>
        public decimal InOutValue
        {
            get { return _InOutValue; }
            set
            {
                if (_InOutValue == value) return;

                _InOutValue = value;

                Notify("InOutValue");
                Notify("InOutValueString");
            }
        }
        /// <summary>
        /// 'N' format, so a value of 5 shows as 5.00 in a culture that uses '.' for decimals.
        /// </summary>
        public string InOutValueString
        {
            get { return InOutValue.ToString("N"); }
            set { }
        }

        private int _Lock_ExecFrozen;
        public int Lock_ExecFrozen
        {
            get { return _Lock_ExecFrozen; }
            set
            {
                if (_Lock_ExecFrozen == value) return;
                _Lock_ExecFrozen = value;
                Notify("Lock_ExecFrozen");
            }
        }

        private int _LongAvailable;
        /// <summary>
        /// The available quantities are the thresholds in SetBtnEnable, so each change rechecks the
        /// button.
        /// </summary>
        public int LongAvailable
        {
            get { return _LongAvailable; }
            set
            {
                if (_LongAvailable == value) return;

                _LongAvailable = value;

                Notify("LongAvailable");

                SetBtnEnable();
            }
        }

        private int _ShortAvailable;
        public int ShortAvailable
        {
            get { return _ShortAvailable; }
            set
            {
                if (_ShortAvailable == value) return;
                _ShortAvailable = value;
                Notify("ShortAvailable");
                SetBtnEnable();
            }
        }

        private int _TodayBuyQty;
        public int TodayBuyQty
        {
            get { return _TodayBuyQty; }
            set
            {
                if (_TodayBuyQty == value) return;
                _TodayBuyQty = value;
                Notify("TodayBuyQty");
            }
        }

        private int _TodaySellQty;
        public int TodaySellQty
        {
            get { return _TodaySellQty; }
            set
            {
                if (_TodaySellQty == value) return;
                _TodaySellQty = value;
                Notify("TodaySellQty");
            }
        }
        private int _TodayTotalQty;
        public int TodayTotalQty
        {
            get { return _TodayTotalQty; }
            set
            {
                if (_TodayTotalQty == value) return;
                _TodayTotalQty = value;
                Notify("TodayTotalQty");
            }
        }

        private string _OptionStyle;
        public string OptionStyle
        {
            get { return _OptionStyle; }
            set
            {
                if (_OptionStyle == value) return;
                _OptionStyle = value;
                Notify("OptionStyle");
            }
        }

        /// <summary>
        /// Summarizes the markers: 1 when marker 1 or 2 is shown (ValueType 1), -1 when marker 3 or
        /// 4 is shown (ValueType 2), and 0 when none is, as for non-option rows.
        /// UpdateExerciseVisibility announces it after each run, and the setter discards values.
        /// </summary>
        public int ExerciseStatus
        {
            get
            {
                if (this.ExerciseVisibility1 == System.Windows.Visibility.Visible ||
                    this.ExerciseVisibility2 == System.Windows.Visibility.Visible)
                {
                    return 1;
                }
                else if (this.ExerciseVisibility3 == System.Windows.Visibility.Visible ||
                    this.ExerciseVisibility4 == System.Windows.Visibility.Visible)
                {
                    return -1;
                }
                else
                {
                    return 0;
                }
            }
            set { }
        }

        #endregion
        /// <summary>
        /// Set to 1 when UpdateExerciseVisibility finds the option in the money and to 2 otherwise.
        /// It stays 0 for non-option symbols.
        /// </summary>
        public int ValueType;
        private object _dataobj;
        /// <summary>
        /// The constructor sets it to the row itself; callers may replace it.
        /// </summary>
        public object dataobj
        {
            get { return _dataobj; }
            set { _dataobj = value; }
        }
        private object _QuoteData;
        public object QuoteData
        {
            get { return _QuoteData; }
            set { _QuoteData = value; }
        }
        private object _QuoteDataGreeks;
        public object QuoteDataGreeks
        {
            get { return _QuoteDataGreeks; }
            set { _QuoteDataGreeks = value; }
        }
        public System.Collections.Hashtable hash_reportid_qty = new System.Collections.Hashtable();

        /// <summary>
        /// Enables the button when a side's total has reached its available quantity and that
        /// quantity is positive. SumLongQty 5 with LongAvailable 3 enables it, while LongAvailable
        /// 0 with ShortAvailable 0 leaves it disabled whatever the totals are. The short side is
        /// tested only when the long test fails, and enable stays false if anything throws.
        /// </summary>
        private void SetBtnEnable()
        {
            bool enable = false;

            try
            {
                //小於可交易數就不能下單
                if (SumLongQty >= LongAvailable && LongAvailable > 0)
                {
                    enable = true;
                }
                else if (SumShortQty >= ShortAvailable && ShortAvailable > 0)
                {
                    enable = true;
                }
                else
                {
                    enable = false;
                }
            }
            catch (Exception ex)
            {
                I4Framework.Func.SystemLogger(LogStatus.Info, this, new string[] { ex.StackTrace });
            }
            BtnEnable = enable;
        }

        //計算市值
        private void CalcMVO(string broker_acc)
        {
            // Rebuilds the account's option and stock market-value totals from the rows in
            // Common.list_all_position whose broker-account key matches, counting only rows with a
            // nonzero long or short total and IsShow set. Symbols starting TC.O. add to MVO, and
            // symbols starting TC.S add to MVS. Totals are cached in Common.m_dict_AccMVO and
            // m_dict_AccMVS under 'broker-account-currency' and broadcast only when they change.
            try
            {
                // Counts this account's margin entries first. With more than one, only the entry
                // whose client currency equals Common.BaseCurrencyString is summed; the other
                // entries keep totals of 0, which are still cached and broadcast when they change.
                int count = 0;
                foreach (Order.MarginData tmp in Order.Common.marginData)
                {
                    if (tmp.BrokerID + "-" + tmp.Account == broker_acc)
                        count++;
                }
                foreach (Order.MarginData tmp in Order.Common.marginData)
                {
                    if (tmp.BrokerID + "-" + tmp.Account == broker_acc)
                    {
                        decimal MVO = new decimal(0),MVS=new decimal(0);
                        // The entry's system currency is the conversion target, falling back to
                        // its client currency when it is empty.
                        string currency = tmp.CurrencyToSystem;
                        if (currency == "")
                        {
                            currency = tmp.CurrencyToClient;
                        }
                        if (count > 1)
                        {
                            if (tmp.BrokerID + "-" + tmp.Account == broker_acc &&
                                   tmp.CurrencyToClient == Common.BaseCurrencyString)
                            {
                                // Iterates a copy, so the shared list can change during the loop
                                // without invalidating the enumeration.
                                foreach (PositionData position in Common.list_all_position.ToList())
                                {
                                    if (position.Symbol.StartsWith("TC.O."))
                                    {
                                        if (position.BrokerID + "-" + position.Account == broker_acc)
                                        {
                                            if (position.SumLongQty != 0 || position.SumShortQty != 0)
                                            {
                                                if (position.IsShow)
                                                {
                                                    decimal thisMV = new decimal(0);
                                                    // Market values are parsed from 'N' text, so '-'
                                                    // counts as 0. A row in another currency is
                                                    // multiplied by the 'client/target' rate when that
                                                    // rate parses, so 1,000.00 at 7.1 adds 7100. An
                                                    // unparseable rate adds the unconverted amount.
                                                    decimal.TryParse(position.MarketValue, out thisMV);
                                                    string currentExchangeRate = Util.GetCurrencyExchangeRate(position.CurrencyToClient + "/" + currency);
                                                    if (currency != position.CurrencyToClient)
                                                    {
                                                        decimal ExchangeRate = new decimal(0);
                                                        if (decimal.TryParse(currentExchangeRate, out ExchangeRate))
                                                            thisMV = thisMV * ExchangeRate;
                                                    }
                                                    MVO += thisMV;
                                                }
                                            }
                                        }
                                    }
                                    else if (position.Symbol.StartsWith("TC.S"))
                                    {
                                        if (position.BrokerID + "-" + position.Account == broker_acc)
                                        {
                                            if (position.SumLongQty != 0 || position.SumShortQty != 0)
                                            {
                                                if (position.IsShow)
                                                {
                                                    decimal thisMV = new decimal(0);
                                                    decimal.TryParse(position.MarketValue, out thisMV);
                                                    string currentExchangeRate = Util.GetCurrencyExchangeRate(position.CurrencyToClient + "/" + currency);
                                                    if (currency != position.CurrencyToClient)
                                                    {
                                                        decimal ExchangeRate = new decimal(0);
                                                        if (decimal.TryParse(currentExchangeRate, out ExchangeRate))
                                                            thisMV = thisMV * ExchangeRate;
                                                    }
                                                    MVS += thisMV;
                                                }
                                            }
                                        }
                                    }

                                }
                            }
                        }
                        else
                        {
                            // With a single margin entry, the same summing runs without the
                            // base-currency condition.
                            if (tmp.BrokerID + "-" + tmp.Account == broker_acc)
                            {
                                foreach (PositionData position in Common.list_all_position.ToList())
                                {
                                    if (position.Symbol.StartsWith("TC.O."))
                                    {
                                        if (position.BrokerID + "-" + position.Account == broker_acc)
                                        {
                                            if (position.SumLongQty != 0 || position.SumShortQty != 0)
                                            {
                                                if (position.IsShow)
                                                {
                                                    decimal thisMV = new decimal(0);
                                                    decimal.TryParse(position.MarketValue, out thisMV);
                                                    string currentExchangeRate = Util.GetCurrencyExchangeRate(position.CurrencyToClient + "/" + currency);
                                                    if (currency != position.CurrencyToClient)
                                                    {
                                                        decimal ExchangeRate = new decimal(0);
                                                        if (decimal.TryParse(currentExchangeRate, out ExchangeRate))
                                                            thisMV = thisMV * ExchangeRate;
                                                    }
                                                    MVO += thisMV;
                                                }
                                            }
                                        }
                                    }
                                    else if (position.Symbol.StartsWith("TC.S"))
                                    {
                                        if (position.BrokerID + "-" + position.Account == broker_acc)
                                        {
                                            if (position.SumLongQty != 0 || position.SumShortQty != 0)
                                            {
                                                if (position.IsShow)
                                                {
                                                    decimal thisMV = new decimal(0);
                                                    decimal.TryParse(position.MarketValue, out thisMV);
                                                    string currentExchangeRate = Util.GetCurrencyExchangeRate(position.CurrencyToClient + "/" + currency);
                                                    if (currency != position.CurrencyToClient)
                                                    {
                                                        decimal ExchangeRate = new decimal(0);
                                                        if (decimal.TryParse(currentExchangeRate, out ExchangeRate))
                                                            thisMV = thisMV * ExchangeRate;
                                                    }
                                                    MVS += thisMV;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // Publishes MVO only when it differs from the cached total or no total is
                        // cached yet. The message data is the key, the total text and broker_acc,
                        // in that order.
                        bool compare = false;
                        if (Common.m_dict_AccMVO.ContainsKey(broker_acc + "-" + currency))
                        {
                            decimal cacheMVO = Common.m_dict_AccMVO[broker_acc + "-" + currency];
                            if (cacheMVO != MVO)
                            {
                                compare = true;
                            }
                        }
                        else
                        {
                            compare = true;
                        }
                        if (compare)
                        {
                            Common.m_dict_AccMVO[broker_acc + "-" + currency] = MVO;
                            List<string> data = new List<string>();
                            data.Add(broker_acc + "-" + currency);
                            data.Add(MVO.ToString());
                            data.Add(broker_acc);
                            I4Framework.Func.SendMessage(this, MessageType.Data, data, "OrderManager_ChangeAccountMVO");
                        }

                        // Applies the same change-only publishing to the stock total.
                        bool compareMVS = false;
                        if (Common.m_dict_AccMVS.ContainsKey(broker_acc + "-" + currency))
                        {
                            decimal cacheMVS = Common.m_dict_AccMVS[broker_acc + "-" + currency];
                            if (cacheMVS != MVS)
                            {
                                compareMVS = true;
                            }
                        }
                        else
                        {
                            compareMVS = true;
                        }
                        if (compareMVS)
                        {
                            Common.m_dict_AccMVS[broker_acc + "-" + currency] = MVS;
                            List<string> data = new List<string>();
                            data.Add(broker_acc + "-" + currency);
                            data.Add(MVS.ToString());
                            data.Add(broker_acc);
                            I4Framework.Func.SendMessage(this, MessageType.Data, data, "OrderManager_ChangeAccountMVS");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                I4Framework.Func.SystemLogger(LogStatus.Info, this, new string[] { ex.StackTrace });
            }
        }

        /// <summary>
        /// Prices the row at TradingPrice, falling back to ReferencePrice when that is zero,
        /// negative or unparseable, then multiplies by the instrument point value and Qty. Price
        /// 25.5, point value 1000 and Qty 2 give 51,000.00, or -51,000.00 when Side is 2. Without a
        /// positive price the row gets '-' and HasPrice false. A hidden row counts 0 and keeps its
        /// HasPrice, so it shows 0.00 or '-'. An unparseable point value gives '-' and skips the
        /// account totals.
        /// </summary>
        public void CalcMarketValue()
        {
            // 20190301 
            try
            {
                Util.InstrumentInfo instrumentInfo = Util.GetInstrumentInfo(this.Symbol);
                
                decimal pointValue = new decimal(0);
                decimal MV = new decimal(0);
                if (decimal.TryParse(instrumentInfo.PointValue, out pointValue))
                {
                    if (IsShow)
                    {
                        decimal current_price = new decimal(0);
                        decimal.TryParse(TradingPrice, out current_price);
                        if (current_price <= 0)
                        {
                            decimal.TryParse(ReferencePrice, out current_price);
                        }

                        if (current_price > 0)
                        {
                            MV = current_price * pointValue * Qty;
                            HasPrice = true;
                        }
                        else
                        {
                            MV = new decimal(0);
                            HasPrice = false;
                        }
                    }
                    else
                    {
                        MV = new decimal(0);
                    }
                    if (Side == 2)
                        MV = -MV;

                

                    if (!HasPrice)
                    {
                        MarketValue = "-";
                    }
                    else
                    {
                        MarketValue = ((double)MV).ToString("N");
                    }

                    // Every recalculation refreshes the whole account's totals, so its cost grows
                    // with the number of rows in Common.list_all_position.
                    string broker_acc = BrokerID + "-" + Account;
                    CalcMVO(broker_acc);
                }
                else
                {

                    MarketValue = "-";
                }
            }
            catch(Exception ex)
            {
                I4Framework.Func.SystemLogger(LogStatus.Info, this, new string[] { ex.StackTrace });
            }
        }

        //持仓成本
        public void CalcPositionCost()
        {
            // Divides AvgPrice by 10000000000 and multiplies by Qty and the point value, negating
            // the quantity when Side is not 1. AvgPrice 15000000000000, Qty 3 and point value 50
            // give 1500 × 3 × 50 = '225,000.00'. A negative scaled price, including the
            // long.MinValue marker, or an unparseable point value gives '-'. A zero cost leaves
            // ColorPositionCost unchanged; ColorSide and ColorQty are set from Side in every case.
            try
            {
                decimal price = (decimal)AvgPrice / 10000000000;

                if (price >= 0)
                {
                    decimal pricevalue = new decimal(0);

                    string tmp = Util.GetInstrumentInfo(Symbol).PointValue;
                    if (decimal.TryParse(tmp, out pricevalue))
                    {
                        if (Side == 1)
                            PositionCost = (price * Qty * pricevalue).ToString("N");
                        else
                            PositionCost = (price * (-Qty) * pricevalue).ToString("N");

                        // decimal.Parse reads the 'N' text back in the same culture it was written
                        // in, so the group separators parse correctly.
                        if (decimal.Parse(PositionCost) > 0)
                        {
                            ColorPositionCost = 1;
                        }
                        else if (decimal.Parse(PositionCost) < 0)
                        {
                            ColorPositionCost = 2;
                        }
                    }
                    else
                    {
                        PositionCost = "-";
                    }
          
                }
                else
                {
                    PositionCost = "-";
                }

                // Side 1 gets ColorSide 3 and ColorQty 1, side 2 gets 4 and 2, and any other side
                // gets ColorSide 4 and ColorQty 0.
                if (Side == 1)
                    ColorSide = 3;
                else
                    ColorSide = 4;

                if (Side == 1)
                    ColorQty = 1;
                else if (Side == 2)
                    ColorQty = 2;
                else
                    ColorQty = 0;
            }
            catch(Exception ex)
            {
                I4Framework.Func.SystemLogger(LogStatus.Info, this, new string[] { ex.StackTrace });
            }
        }

        //開倉金額
        public void CalcOpenCost()
        {
            // Applies the same scaling and sign rule as CalcPositionCost to OpenPrice and writes
            // the result to OpenCost. OpenPrice 2000000000000 with Qty -4 on side 2 and point
            // value 10 gives 200 × 4 × 10 = '8,000.00'. A negative scaled price or an unparseable
            // point value gives '-'.
            try
            {
                decimal price = (decimal)OpenPrice / 10000000000;
                
                if (price >= 0)
                {
                    decimal pricevalue = new decimal(0);

                    string tmp = Util.GetInstrumentInfo(Symbol).PointValue;
                    if (decimal.TryParse(tmp, out pricevalue))
                    {

                        if (Side == 1)
                            OpenCost = (price * Qty * pricevalue).ToString("N");
                        else
                            OpenCost = (price*(-Qty) * pricevalue).ToString("N");
                        
                        decimal openCost = new decimal(0);
                        decimal.TryParse(PositionCost, out openCost);
                        if (openCost > 0)
                        {
                            ColorOpenCost = 1;
                        }
                        else if (openCost < 0)
                        {
                            ColorOpenCost = 2;
                        }
                    }
                    else
                    {
                        OpenCost = "-";
                    }
                }
                else
                {
                    OpenCost = "-";
                }
            }
            catch (Exception ex)
            {
                I4Framework.Func.SystemLogger(LogStatus.Info, this, new string[] { ex.StackTrace });
            }
        }

        // 20190520 
        void UpdateExerciseVisibility()
        {
            // Runs only for symbols starting TC.O.; other rows keep their markers. It refreshes
            // LeftDay and the near-expiry marker. It then takes the underlying price from
            // FutureSettlementPrice, FutureTradingPrice and FuturePrevSettlementPrice in that
            // order, skipping zero, negative or unparseable values, and compares it with the
            // strike to set ValueType and one exercise marker.
            if (!Symbol.StartsWith("TC.O."))
            {
                return;
            }

            int iLeftDay = -1;
            DateTime today;
            string sEndDate;
            DateTime end_time;
            // Date handling matches the constructor's. A null or unparseable EndDate leaves
            // iLeftDay at -1 and LeftDay unchanged.
            try
            {
                today = Convert.ToDateTime(System.DateTime.Now.ToString("yyyy/MM/dd"));
                sEndDate = this.EndDate;
                if (sEndDate.Length == 8)
                {
                    sEndDate = sEndDate.Substring(0, 4) + "/" + sEndDate.Substring(4, 2) + "/" + sEndDate.Substring(6, 2);
                }
                if (sEndDate != "")
                {
                    end_time = Convert.ToDateTime(sEndDate);
                    iLeftDay = end_time.Subtract(today).Days + 1;
                    LeftDay = iLeftDay;
                }
            }
            catch (Exception)
            {
            }

            // With one to seven days left, counting today, the near-expiry marker shows. An end
            // date six days ahead gives 7 and shows it; seven days ahead gives 8 and hides it.
            if (iLeftDay > 0 && iLeftDay <= 7)
            {
                this.TimeCloseVisibility = Visibility.Visible;
            }
            else
            {
                this.TimeCloseVisibility = Visibility.Collapsed;
            }

            decimal strikePrice = new decimal();
            decimal.TryParse(StrikePrice, out strikePrice);

            decimal settlementPrice = new decimal();
            decimal.TryParse(FutureSettlementPrice, out settlementPrice);
            if (settlementPrice <= new decimal(0))
            {
                decimal.TryParse(FutureTradingPrice, out settlementPrice);
            }
            if (settlementPrice <= new decimal(0))
            {
                decimal.TryParse(FuturePrevSettlementPrice, out settlementPrice);
            }

            // Without a usable underlying price or strike, the option is treated as out of the
            // money (ValueType 2), showing marker 3 when SumLongQty is above zero and marker 4
            // otherwise.
            if (settlementPrice == new decimal(0) || strikePrice == new decimal(0))
            {
                this.ValueType = 2;
                this.ExerciseVisibility1 = Visibility.Collapsed;
                this.ExerciseVisibility2 = Visibility.Collapsed;
                if (this.SumLongQty > 0)
                {
                    this.ExerciseVisibility3 = Visibility.Visible;
                    this.ExerciseVisibility4 = Visibility.Collapsed;
                }
                else
                {
                    this.ExerciseVisibility3 = Visibility.Collapsed;
                    this.ExerciseVisibility4 = Visibility.Visible;
                }

                return;
            }

            // A call is in the money only when the underlying is strictly above the strike. Strike
            // 100 with underlying 105 gives ValueType 1 and marker 1 for a row with long quantity,
            // or marker 2 otherwise. At exactly 100 the call falls to ValueType 2.
            if (this.CallPut == "C")
            {
                //Call
                if (settlementPrice > strikePrice)
                {
                    this.ValueType = 1;
                    this.ExerciseVisibility3 = Visibility.Collapsed;
                    this.ExerciseVisibility4 = Visibility.Collapsed;
                    if (this.SumLongQty > 0)
                    {
                        this.ExerciseVisibility1 = Visibility.Visible;
                        this.ExerciseVisibility2 = Visibility.Collapsed;
                    }
                    else
                    {
                        this.ExerciseVisibility1 = Visibility.Collapsed;
                        this.ExerciseVisibility2 = Visibility.Visible;
                    }
                }
                else
                {
                    this.ValueType = 2;
                    this.ExerciseVisibility1 = Visibility.Collapsed;
                    this.ExerciseVisibility2 = Visibility.Collapsed;
                    if (this.SumLongQty > 0)
                    {
                        this.ExerciseVisibility3 = Visibility.Visible;
                        this.ExerciseVisibility4 = Visibility.Collapsed;
                    }
                    else
                    {
                        this.ExerciseVisibility3 = Visibility.Collapsed;
                        this.ExerciseVisibility4 = Visibility.Visible;
                    }
                }
            }
            else if (this.CallPut == "P")
            {
                //Put
                if (settlementPrice < strikePrice)
                {
                    // A put is in the money only when the underlying is strictly below the strike,
                    // e.g. 95 against 100; equality falls to ValueType 2.
                    this.ValueType = 1;
                    this.ExerciseVisibility3 = Visibility.Collapsed;
                    this.ExerciseVisibility4 = Visibility.Collapsed;
                    if (this.SumLongQty > 0)
                    {
                        this.ExerciseVisibility1 = Visibility.Visible;
                        this.ExerciseVisibility2 = Visibility.Collapsed;
                    }
                    else
                    {
                        this.ExerciseVisibility1 = Visibility.Collapsed;
                        this.ExerciseVisibility2 = Visibility.Visible;
                    }
                }
                else
                {
                    this.ValueType = 2;
                    this.ExerciseVisibility1 = Visibility.Collapsed;
                    this.ExerciseVisibility2 = Visibility.Collapsed;
                    if (this.SumLongQty > 0)
                    {
                        this.ExerciseVisibility3 = Visibility.Visible;
                        this.ExerciseVisibility4 = Visibility.Collapsed;
                    }
                    else
                    {
                        this.ExerciseVisibility3 = Visibility.Collapsed;
                        this.ExerciseVisibility4 = Visibility.Visible;
                    }
                }
            }
            
            // Announced after every run so bindings re-read ExerciseStatus, which is derived from
            // the markers and has no backing field.
            Notify("ExerciseStatus");
        }

        // 20190520 
        void UpdateInOutValue()
        {
            // For calls and puts only, stores how far the underlying is past the strike, using the
            // same price fallback as UpdateExerciseVisibility. Strike 100 with settlement 0 and
            // trading 105 gives 5 for a call and -5 for a put. Missing prices parse as 0, so a
            // missing underlying gives -100 for that call. Other CallPut values leave InOutValue
            // as it was.
            if (this.CallPut == "C" || this.CallPut == "P")
            {
                decimal strikePrice = new decimal();
                decimal.TryParse(StrikePrice, out strikePrice);

                decimal settlementPrice = new decimal();
                decimal.TryParse(FutureSettlementPrice, out settlementPrice);
                if (settlementPrice <= new decimal(0))
                {
                    decimal.TryParse(FutureTradingPrice, out settlementPrice);
                }
                if (settlementPrice <= new decimal(0))
                {
                    decimal.TryParse(FuturePrevSettlementPrice, out settlementPrice);
                }

                if (this.CallPut == "C")
                {
                    this.InOutValue = settlementPrice - strikePrice;
                }
                else if (this.CallPut == "P")
                {
                    this.InOutValue = strikePrice - settlementPrice;
                }
            }    
        }
    }
}
