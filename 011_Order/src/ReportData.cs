/*
 * Holds one order report row for a WPF order list, with change notification for bound controls.
 * The constructor copies the raw report values into fields without raising events. It then derives
 * the display product and product name, including a special layout for spread orders. It also
 * derives the display ID, the side and exec-type colour codes, and whether the cancel and change
 * buttons are enabled. Most later property assignments raise PropertyChanged for the property
 * itself and for any string property computed from it. Assigning ExecType or LeavesQty also
 * re-runs SetBtnEnable, so the button flags follow the latest report.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using System.ComponentModel;

using TCoreAPI.Data;
using System.Diagnostics;
using I4Framework;
using TCoreAPI;
using System.Windows;
using System.Windows.Controls;

namespace Order {
    /// <summary>
    /// Read-only display properties at the end of the class (RowTitle, AccountName, ShowAccount and
    /// the *String properties) compute their value on every get and have empty setters. Their
    /// change events come only from the setters of the fields they read.
    /// </summary>
    public class ReportData : INotifyPropertyChanged {
        //ReportBook Data Type
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged with the given name when anything is subscribed. The name has to
        /// match a property name exactly for a binding to refresh.
        /// </summary>
        protected void Notify(string propName)
        {
            if (this.PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }

        private string _Date;
        private string _Time;
        private string _BrokerID;
        private string _Account;
        private string _ReportID;
        /// <summary>
        /// Starts as an empty string, but the constructor always overwrites it with the product
        /// argument before it is read.
        /// </summary>
        private string _Product = "";
        /// <summary>
        /// The empty default matters: if the spread lookup finds no resource, this stays empty and
        /// the constructor later copies _Product into it.
        /// </summary>
        private string _ProductName = "";
        private string _BuySell;
        private int _PositionEffect;
        private string _Status;
        private int _OriginalQty;
        private int _OrderQty;
        /// <summary>
        /// Editable copy of the quantity for the change-order controls. The constructor seeds it
        /// from leavesqty, not from orderqty.
        /// </summary>
        private int _OrderQty_Change;
        private int _CumQty;
        private string _OrderPrice;
        /// <summary>
        /// Editable copy of the order price for the change-order controls. It starts equal to the
        /// reported order price.
        /// </summary>
        private string _OrderPrice_Change;
        private string _AvgPrice;
        private string _C13;
        private string _C14;
        private string _StopPrice;
        /// <summary>
        /// Editable copy of the stop price, seeded from stopprice in the constructor.
        /// </summary>
        private string _StopPrice_Change;
        private string _ExecTypeText;
        private int _ErrorCode;
        private string _Trader;
        private int _OrderType;
        private int _TimeInForce;
        /// <summary>
        /// Whether the cancel button is enabled. Written only through the BtnEnable property by
        /// SetBtnEnable.
        /// </summary>
        private bool _BtnEnable;
        /// <summary>
        /// Whether the change-price/quantity button is enabled, also written by SetBtnEnable.
        /// </summary>
        private bool _ChangeBtnEnable;
        private string _OrderID;
        /// <summary>
        /// OrderID when OrderID is an empty string, otherwise ReportID; the constructor and both ID
        /// setters keep it in step.
        /// </summary>
        private string _ShowID;
        private string _COND;
        private string _ItsOdSeq;
        private int _ExecType;
        private int _LeavesQty;
        private string _StrikePrice;
        private string _CallPut;
        private string _Symbol;
        private int _ColorSide;
        /// <summary>
        /// 0 to 3 depending on ExecType, set both in the constructor and in the ExecType setter
        /// with the same mapping.
        /// </summary>
        private int _ColorExecType;
        private string _TouchCondition;
        private int _SlicedType;
        private string _Group;
        private string _GroupID;
        private string _StrategyNo;
        private string _Strategy;
        private int _GroupQty;
        private string _UID;
        private string _GroupPrice;
        private string _UserKey1;
        private string _SymbolA;
        private string _SymbolB;
        private string _SpreadType;
        private Visibility _ChangePriceQtyVisibility;
        /// <summary>
        /// Child rows of this report. It starts as an empty collection, so callers can add to it
        /// without a null check.
        /// </summary>
        private ObservableCollection<ReportData> _DetailData = new ObservableCollection<ReportData>();


        /// <summary>
        /// Symbol must not be null, since it is split and tested with StartsWith here. Group must
        /// not be null before SetBtnEnable runs. Note that stopprice comes before orderprice in the
        /// parameter list.
        /// </summary>
        public ReportData(string date, string time, string brokerID, string account, string reportID, string product, string buysell, int positioneffect, string status, int orderqty, int cumqty, string stopprice, string orderprice, string avgprice, string c13, string exectypetext, string trader, int ordertype, int timeinforce, string orderID, string cond, string itsodseq, int exectype, int leavesqty, string strikeprice, string callput, string symbol, string symbola, string symbolb, string group, string touchcondition, int originalqty, int errorcode, int slicedtype, string strategy, string userkey1, string spreadtype) {
            // Fields are assigned directly rather than through properties, so no PropertyChanged
            // events are raised for these initial values.
            this._Date = date;
            this._Time = time;
            this._BrokerID = brokerID;
            this._Account = account;
            this._ReportID = reportID;
            this._Product = product;
            this._BuySell = buysell;
            this._PositionEffect = positioneffect;
            this._Status = status;
            this._OrderQty = orderqty;
            this._CumQty = cumqty;
            this._OrderPrice = orderprice;
            this._AvgPrice = avgprice;
            this._C13 = c13;
            this._StopPrice = stopprice;
            this._ExecTypeText = exectypetext;
            this._Trader = trader;
            this._OrderType = ordertype;
            this._TimeInForce = timeinforce;
            this._OrderID = orderID;
            this._StrikePrice = strikeprice;
            this._CallPut = callput;
            this._Symbol = symbol;
            this._SymbolA = symbola;
            this._SymbolB = symbolb;
            this._Group = group;
            this._TouchCondition = touchcondition;
            this._OriginalQty = originalqty;
            this._ErrorCode = errorcode;
            this._SlicedType = slicedtype;
            // The _Change fields start as copies of the current values so the change controls show
            // what the order has now. The quantity copy takes leavesqty, so a 10-lot with 4 filled
            // shows 6.
            this._OrderPrice_Change = orderprice;
            this._StopPrice_Change = stopprice;
            this._OrderQty_Change = leavesqty;
            // UID, StrategyNo and GroupPrice start empty and GroupQty starts at zero; GroupID is
            // not set here and stays null.
            this._UID = "";
            this._StrategyNo = "";
            this._GroupQty = 0;
            this._GroupPrice = "";
            this._Strategy = strategy;
            this._UserKey1 = userkey1;
            this._SpreadType = spreadtype;

            
            //產品名稱與商品名稱
            if (_SpreadType == null || _SpreadType == "" || _SpreadType == "0")
            {
                // A null, empty or "0" spread type takes this single-product path. The name comes
                // straight from the symbol lookup, and _Product keeps the product argument.
                _ProductName = Util.GetSymbolName(_Symbol);
            }
            else
            {
                // Spread path. If no spread resource text is found, both _Product and _ProductName
                // are left unchanged here; the check after this block then copies _Product into
                // _ProductName.
                string product_spread = "";

                // The third dot-separated piece of the symbol is used as a month suffix in the
                // resource key. For a spread type of 2 and a third piece of 202406, the key is
                // TCoreAPI.SpreadType.k2.202406.
                string[] symbolparts = _Symbol.Split('.');
                if (symbolparts.Length >= 3) {
                    string month = symbolparts[2];
                    product_spread = I4Framework.Func.GetResource("TCoreAPI.SpreadType.k" + _SpreadType + "." + month, "").ToString();
                }

                // Falls back to the key without the month suffix when the symbol has fewer than
                // three pieces or the month-specific resource is empty.
                if (product_spread == "")
                    product_spread = I4Framework.Func.GetResource("TCoreAPI.SpreadType.k" + _SpreadType, "").ToString();
                // From here on, _Product and _ProductName are built the same way. _Product uses
                // GetProductShowName for the legs, and _ProductName uses GetSymbolName.
                if (product_spread != "")
                {
                    _Product = product_spread;
                    _ProductName = product_spread;

                    string symbolTemp = Util.GetProductShowName(_SymbolA);
                    string symbol2Temp = Util.GetProductShowName(_SymbolB);

                    // Both legs need a non-empty show name. If either is empty, the legs are
                    // instead taken from the composite symbol itself.
                    if (symbolTemp != "" && symbol2Temp != "")
                    {
                        _Product += " " + symbolTemp + " & " + symbol2Temp;

                    }
                    else
                    {
                        // 價差單, 但沒有 SymbolA & SymbolB
                        string[] productParts = _Symbol.Split('^');
                        // A caret marks a composite symbol. Only the first two caret pieces are
                        // used, and any further pieces are ignored.
                        if (productParts.Length > 1)
                        {
                            // 將商品描述切割
                            symbolTemp = productParts[0];
                            // When the first leg has more than three dot pieces, the first three
                            // are dropped and the rest are re-joined with dots. For example,
                            // A.B.C.X.Y^Z gives the legs X.Y and Z, so _Product becomes the spread
                            // text followed by " X.Y & Z".
                            string[] symbolTemps = symbolTemp.Split('.');
                            if (symbolTemps.Length > 3)
                            {
                                symbolTemp = "";
                                for (int i = 3; i < symbolTemps.Length; i++)
                                {
                                    if (symbolTemp.Length>0)
                                        symbolTemp += ".";
                                    symbolTemp += symbolTemps[i];
                                }
                            }
                            // If the re-joined tail is empty, for example for A.B.C. which splits
                            // into four pieces with an empty last one, the whole first caret piece
                            // is used instead.
                            if (symbolTemp == "")
                                symbolTemp = productParts[0];


                            // The second leg is taken as it stands, without any dot trimming.
                            symbol2Temp = productParts[1];
                            _Product += " " + symbolTemp + " & " + symbol2Temp;
                        }
                        else
                        {
                            // Without a caret, the spread text is discarded. _Product becomes the
                            // show name of the whole symbol, or the raw symbol when no show name
                            // exists.
                            symbolTemp = Util.GetProductShowName(_Symbol);
                            if (symbolTemp != "")
                                _Product = symbolTemp;
                            else
                                _Product = _Symbol;
                        }
                    }

                    // Same leg logic as above, but it builds _ProductName from symbol names rather
                    // than show names.
                    symbolTemp = Util.GetSymbolName(_SymbolA);
                    symbol2Temp = Util.GetSymbolName(_SymbolB);
                    if (symbolTemp != "" && symbol2Temp != "")
                    {
                        _ProductName += " " + symbolTemp + " & " + symbol2Temp;

                    }
                    else
                    {
                        // 價差單, 但沒有 SymbolA & SymbolB
                        string[] productParts = _Symbol.Split('^');
                        if (productParts.Length > 1)
                        {
                            // 將商品描述切割
                            symbolTemp = productParts[0];
                            string[] symbolTemps = symbolTemp.Split('.');
                            if (symbolTemps.Length > 3)
                            {
                                symbolTemp = "";
                                for (int i = 3; i < symbolTemps.Length; i++)
                                {
                                    if (symbolTemp.Length > 0)
                                        symbolTemp += ".";
                                    symbolTemp += symbolTemps[i];
                                }
                            }
                            if (symbolTemp == "")
                                symbolTemp = productParts[0];


                            symbol2Temp = productParts[1];
                            _ProductName += " " + symbolTemp + " & " + symbol2Temp;
                        }
                        else
                        {
                            symbolTemp = Util.GetSymbolName(_Symbol);
                            if (symbolTemp != "")
                                _ProductName = symbolTemp;
                            else
                                _ProductName = _Symbol;
                        }
                    }
                }
            }
            // Covers both a single-product symbol with no known name and a spread whose resource
            // text was empty.
            if (_ProductName == "")
                _ProductName = _Product;

            this._COND = cond;
            this._ItsOdSeq = itsodseq;
            this._ExecType = exectype;
            this._LeavesQty = leavesqty;
            // Only an empty-string OrderID falls back to ReportID; a null OrderID is copied as
            // null.
            if (_OrderID == "")
                _ShowID = _ReportID;
            else
                _ShowID = _OrderID;

            // Symbols that start with TC.S. never get C14 set. Otherwise a position effect of 3
            // sets C14 to "Y", and no other value is ever written to it in this class.
            if (!_Symbol.StartsWith("TC.S.") && _PositionEffect == 3) {             
                _C14 = "Y";
            }

            // Any BuySell code other than "1", including "2" and null, gets colour code 4.
            if (_BuySell == "1") {
                _ColorSide = 3;
            } else {
                _ColorSide = 4;
            }

            // Four exec types share colour 0, New gets 1, Replace gets 2, and every other value
            // gets 3. The ExecType setter repeats this mapping.
            if (_ExecType == (int)ExecTypeEnum.Cancle || _ExecType == (int)ExecTypeEnum.PendingCancel || _ExecType == (int)ExecTypeEnum.PendingReplace || _ExecType == (int)ExecTypeEnum.Suspended) {
                _ColorExecType = 0;
            } else if (_ExecType == (int)ExecTypeEnum.New) {
                _ColorExecType = 1;
            } else if (_ExecType == (int)ExecTypeEnum.Replace) {
                _ColorExecType = 2;
            } else {
                _ColorExecType = 3;
            }

            // Must run after ExecType, LeavesQty, OrderQty, OrderType and Group are assigned,
            // because it reads all of them through their properties. No event fires here because
            // nothing can be subscribed yet.
            SetBtnEnable();

            // The change-price/quantity panel starts hidden, whatever the button state is.
            _ChangePriceQtyVisibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Recomputes BtnEnable and ChangeBtnEnable from the current row. It is called by the
        /// constructor and by the ExecType and LeavesQty setters only, so changing OrderQty,
        /// OrderType or Group alone does not recompute the buttons.
        /// </summary>
        private void SetBtnEnable()
        {
            // ExecType values for which the cancel button is disabled. The change button reuses
            // the same list.
            int[] NotCancel = { 3, 5, 7, 8, 10, 11, 12, 15, 18, 21, 22 };


            // The cancel button is enabled for any exec type not in the list, before the final
            // LeavesQty check can turn it off.
            if (NotCancel.Contains(this.ExecType))
            {
                this.BtnEnable = false;
            }
            else
            {
                this.BtnEnable = true;
            }

            // Writes a trace line with the group and report ID for any group containing OTO or
            // OCO. The group text must not be null here.
            if (this.Group.Contains("OTO") || this.Group.Contains("OCO") || this.Group.Contains("OTOCO")) {
                Trace.WriteLine(this.Group + " " + this.ReportID);
            }

            // The app-wide setting defaults to "1"; any other value keeps the change button
            // disabled for every row.
            string appChange = I4Framework.Func.GetAppCommonProperty("OrderManager_ShowChangePriceQtyButton", "1").ToString();
            if (appChange == "1")
            {
                // The tests are applied in order. A non-positive OrderQty disables the change
                // button first. Then a listed exec type, a FOK or FAK order type, or an OTO or OCO
                // group disables it. Only if none of these apply is it enabled.
                if (this.OrderQty <= 0)
                {
                    this.ChangeBtnEnable = false;
                }
                else if (NotCancel.Contains(this.ExecType) || this.OrderType == (int)OrderTypeEnum.FOK || this.OrderType == (int)OrderTypeEnum.FAK
                    || this.Group.Contains("OTO") || this.Group.Contains("OCO") || this.Group.Contains("OTOCO"))
                {
                    // Orders that are FOK, FAK or part of an OTO or OCO group cannot be changed,
                    // even when they could still be cancelled.
                    this.ChangeBtnEnable = false;
                }
                else
                {
                    this.ChangeBtnEnable = true;
                }
            }
            else
            {
                this.ChangeBtnEnable = false;
            }

            //如果LeavesQty是0的話，不管狀態為何，都無法改價、刪單
            if (this.LeavesQty <= 0)
            {
                // Overrides everything above. For example, an order with OrderQty 5, an exec type
                // not in the list and LeavesQty 0 ends with both buttons disabled.
                this.BtnEnable = false;
                this.ChangeBtnEnable = false;
            }

        }


        #region Field
        /// <summary>
        /// Always returns an empty string and ignores assignments.
        /// </summary>
        public string RowTitle {
            get {
                return "";
            }
            set {
            }
        }

        public string Date
        {
            get { return this._Date; }
            set
            {
                // Every setter in this region returns early on an equal value, so assigning the
                // same value twice raises no event.
                if (_Date == value) return;
                this._Date = value;
                this.Notify("Date");
            }
        }
        public string Time
        {
            get { return this._Time; }
            set
            {
                if (_Time == value) return;
                this._Time = value;
                this.Notify("Time");
            }
        }
        public string BrokerID
        {
            get { return this._BrokerID; }
            set
            {
                if (_BrokerID == value) return;
                this._BrokerID = value;
                this.Notify("BrokerID");
            }
        }
        public string Account
        {
            get { return this._Account; }
            set
            {
                if (_Account == value) return;
                this._Account = value;
                this.Notify("Account");
                // ShowAccount is derived from Account, so its binding is refreshed here as well.
                this.Notify("ShowAccount");
            }
        }
        //For 檢視帳號名稱
        public string AccountName
        {
            get { 
                // The lookup key is BrokerID, a dash and Account; for example, F01 and 123 give
                // F01-123. Returns an empty string when the key is absent, and it is recomputed on
                // every get.
                if (!Common.dict_accountName.ContainsKey(this.BrokerID + '-' + this.Account))
                    return "";

                return Common.dict_accountName[this.BrokerID + '-' + this.Account];
            }
            set
            {
            }
        }

        public string ShowAccount
        {
            get {
                // Accounts with either of these two prefixes are shown whole. Otherwise the part
                // after the first dash is shown: ABC-12345 shows 12345, and a-b-c shows b. An
                // account without a dash is shown unchanged.
                if (Account.StartsWith("1998_") || Account.StartsWith("1999_"))
                    return Account;
                string[] accountSplit = Account.Split('-');
                if (accountSplit.Length > 1)
                    return accountSplit[1];
                else
                    return Account;
             }
            set
            {
            }

        }
        public string Product
        {
            get { return this._Product; }
            set
            {
                if (_Product == value) return;
                this._Product = value;
                this.Notify("Product");
            }
        }
        public string ProductName
        {
            get { return this._ProductName; }
            set
            {
                if (_ProductName == value) return;
                this._ProductName = value;
                this.Notify("ProductName");
            }
        }
        public string BuySell {
            get {
                // The getter returns localized text, not the stored code. Code "1" gets a
                // full-width space appended, code "2" gets one prepended, and anything else gives
                // an empty string.
                if (_BuySell == "1") {
                    return I4Framework.Func.GetResource("TradeReport.k30", null).ToString() + "　";
                } else if (_BuySell == "2") {
                    return "　" + I4Framework.Func.GetResource("TradeReport.k31", null).ToString();
                }
                return "";
            }
            // Stores the raw side code that the getter interprets. Assigning the getter's display
            // text back would store that text instead. ColorSide is not recomputed here.
            set {
                if (_BuySell == value)
                    return;
                _BuySell = value;
                Notify("BuySell");
            }
        }

        public int PositionEffect { 
            get { 
                return this._PositionEffect; }
            set { 
                if ( _PositionEffect == value ) return;
                this._PositionEffect = value;
                // Repeats the constructor's C14 rule, but with notification. _Symbol must be
                // non-null when this runs.
                if (!_Symbol.StartsWith("TC.S.") && _PositionEffect == 3) {                  
                    _C14 = "Y";
                    Notify("C14");
                   
                }

                this.Notify("PositionEffect");
                this.Notify("PositionEffectString");
            }
        }
        public string PositionEffectString {
            get {
                // Returns an empty string for TC.S. symbols. A negative position effect shows "-".
                // Otherwise it shows the PositionEffect.k{n} resource, which falls back to the
                // number itself when the resource is missing.
                if (_Symbol.StartsWith("TC.S."))
                    return "";
                string Result = "-";
                if (PositionEffect >= 0)
                    Result = I4Framework.Func.GetResource("PositionEffect.k" + PositionEffect, PositionEffect).ToString();
                return Result;
            }
            set { 
            }
        }
        public string Status
        {
            get { return this._Status; }
            set
            {
                if (_Status == value) return;
                this._Status = value;
                this.Notify("Status");
            }
        }
        public int OriginalQty {
            get { 
                return _OriginalQty; 
            }
            set { 
                if ( _OriginalQty == value ) 
                    return;
                _OriginalQty = value;
                Notify("OriginalQty");
                Notify("OriginalQtyString");
            }
        }
        public string OriginalQtyString {
            get { 
                // A quantity of zero is shown as an empty cell rather than 0; OrderQtyString uses
                // the same rule.
                if( _OriginalQty != 0 ) 
                    return _OriginalQty.ToString();
                else
                    return "";
            }
            set { }
        }

        public int OrderQty {
            get {
                return this._OrderQty;
            }
            set {
                if (_OrderQty == value) {
                    return;
                }
                _OrderQty = value;
               
                this.Notify("OrderQty");
                this.Notify("OrderQtyString");
            }
        }
        public string OrderQtyString {
            get {
                if( _OrderQty != 0 ) 
                    return _OrderQty.ToString();
                else
                    return "";
            }
            set { }
        }

        public int OrderQty_Change {
            get {
                return this._OrderQty_Change;
            }
            set {
                if (_OrderQty_Change == value) {
                    return;
                }
                _OrderQty_Change = value;

                this.Notify("OrderQty_Change");
            }
        }
        public int CumQty
        {
            get { return this._CumQty; }
            set
            {
                if (_CumQty == value) return;
                this._CumQty = value;
                this.Notify("CumQty");
            }
        }
        public string OrderPrice
        {
            get { return this._OrderPrice; }
            set
            {
                if (_OrderPrice == value) return;
                this._OrderPrice = value;
                this.Notify("OrderPrice");
            }
        }
        public string OrderPrice_Change
        {
            get { return this._OrderPrice_Change; }
            set
            {
                if (_OrderPrice_Change == value) return;
                this._OrderPrice_Change = value;
                this.Notify("OrderPrice_Change");
            }
        }

        public string AvgPrice
        {
            get { return this._AvgPrice; }
            set
            {
                if (_AvgPrice == value) return;
                this._AvgPrice = value;
                this.Notify("AvgPrice");
            }
        }
        public string C13
        {
            get { return this._C13; }
            set
            {
                if (_C13 == value) return;
                this._C13 = value;
                this.Notify("C13");
            }
        }
        public string C14
        {
            get { return this._C14; }
            set
            {
                if (_C14 == value) return;
                this._C14 = value;
                this.Notify("C14");
            }
        }
        public string StopPrice
        {
            get { return this._StopPrice; }
            set
            {
                if (_StopPrice == value) return;
                this._StopPrice = value;
                this.Notify("StopPrice");
            }
        }
        public string StopPrice_Change
        {
            get { return this._StopPrice_Change; }
            set
            {
                if (_StopPrice_Change == value) return;
                this._StopPrice_Change = value;
                this.Notify("StopPrice_Change");
            }
        }
        public string ExecTypeText
        {
            get { return this._ExecTypeText; }
            set
            {
                if (_ExecTypeText == value) return;
                this._ExecTypeText = value;
                this.Notify("ExecTypeText");
                this.Notify("ExecTypeTextString");
            }
        }
        public string ExecTypeTextString {
            get {
                string Result = "";
                string ErrorCodeText = "";
                // Only negative error codes other than -777 are looked up. If the lookup returns
                // text, that text followed by the code in parentheses wins over the exec-type
                // text.
                if (_ErrorCode < 0 && _ErrorCode != -777) {
                    ErrorCodeText = Util.GetErrorCodeString(_ErrorCode.ToString());
                }
                if (ErrorCodeText != "") {
                    ErrorCodeText = ErrorCodeText + "(" + _ErrorCode + ")";
                    Result = ErrorCodeText;
                }
                else if (_ExecTypeText.Contains("[")) {
                    // Shows the text after the first '[' with surrounding spaces trimmed and one
                    // trailing ']' removed. Rejected [Bad price] becomes Bad price, while a[b]c[d]
                    // becomes b]c because only the second piece is kept. Without a '[', the result
                    // is an empty string.
                    string[] s = this._ExecTypeText.Split('[');
                    if (s.Length > 1) {
                        Result = s[1].Trim();
                        if (Result.EndsWith("]"))
                            Result = Result.Substring(0, Result.Length - 1);
                    }
                }
                return Result;
            }
            set { }
        }
        public int ErrorCode {
            get {
                return this._ErrorCode;
            }
            set {
                if (_ErrorCode == value) return;
                _ErrorCode = value;
                this.Notify("ErrorCode");
                this.Notify("ExecTypeTextString");
            }
        }
        public string Trader {
            get {
                return this._Trader;
            }
            set {
                if (_Trader == value) return;
                this._Trader = value;
                this.Notify("Trader");
            }
        }
        public int OrderType {
            get {
                return this._OrderType;
            }
            set {
                if (_OrderType == value) return;
                this._OrderType = value;
                this.Notify("OrderType");
                this.Notify("OrderTypeString");
            }
        }
        public string OrderTypeString {
            get {
                string Result = "-";
                // Order type 0 is shown as "-" and is not looked up.
                if (OrderType != 0)
                    Result = Util.GetOrderTypeText(OrderType);
                return Result;
            }
            set { }
        }
        public int TimeInForce {
            get {
                return this._TimeInForce;
            }
            set {
                if (_TimeInForce == value) return;
                this._TimeInForce = value;
                this.Notify("TimeInForce");
            }
        }
        public string TimeInForceString {
            get {
                return Util.GetTimeInForceText(TimeInForce);
            }
            set { }
        }
        public bool BtnEnable
        {
            get { return this._BtnEnable; }
            set
            {
                if (_BtnEnable == value) return;
                this._BtnEnable = value;
                this.Notify("BtnEnable");
            }
        }

        public bool ChangeBtnEnable {
            get { return this._ChangeBtnEnable; }
            set {
                if (_ChangeBtnEnable == value) return;
                this._ChangeBtnEnable = value;
                this.Notify("ChangeBtnEnable");
            }
        }
        public string ReportID
        {
            get { return this._ReportID; }
            set
            {
                if (_ReportID == value) return;
                this._ReportID = value;
                this.Notify("ReportID");

                // Keeps ShowID following the rule set in the constructor whenever either ID
                // changes.
                this._ShowID = (this._OrderID == "") ? this._ReportID : this._OrderID;
                this.Notify("ShowID");
            }
        }
        public string OrderID
        {
            get { return this._OrderID; }
            set
            {
                if (_OrderID == value) return;
                this._OrderID = value;
                this.Notify("OrderID");

                this._ShowID = (this._OrderID == "") ? this._ReportID : this._OrderID;
                this.Notify("ShowID");
            }
        }
        public string ShowID
        {
            get { return this._ShowID; }
            set
            {
                // The assigned value is ignored. ShowID is recalculated from OrderID and ReportID,
                // and the change is always announced.
                this._ShowID = (this._OrderID == "") ? this._ReportID : this._OrderID;
                this.Notify("ShowID");
            }
        }
        public string StrikePrice
        {
            get { return this._StrikePrice; }
            set
            {
                if (_StrikePrice == value) return;
                this._StrikePrice = value;
                this.Notify("StrikePrice");
            }
        }

        public string CallPut {
            get { return this._CallPut; }
            set {
                if (_CallPut == value) {
                    return;
                }
                this._CallPut = value;
                Notify("CallPut");
            }
        }

        public string Symbol
        {
            get { return this._Symbol; }
            set
            {
                if (_Symbol == value) return;
                this._Symbol = value;
                this.Notify("Symbol");
            }

        }

        public string Group {
            get { return this._Group; }
            set {
                if (_Group == value) return;
                _Group = value;
                Notify("Group");
            }
        }

        public string GroupID {
            get { return this._GroupID; }
            set {
                if (_GroupID == value) return;
                this._GroupID = value;
                this.Notify("GroupID");
            }
        }
        public string StrategyNo {
            get { return this._StrategyNo; }
            set {
                if (_StrategyNo == value) return;
                this._StrategyNo = value;
                this.Notify("StrategyNo");
            }
        }
        public string Strategy {
            get { return this._Strategy; }
            set {
                if (_Strategy == value) return;
                this._Strategy = value;
                this.Notify("Strategy");
            }
        }
        public int GroupQty {
            get { return this._GroupQty; }
            set {
                if (_GroupQty == value) return;
                this._GroupQty = value;
                this.Notify("GroupQty");
            }
        }
        public string UID {
            get { return this._UID; }
            set {
                if (_UID == value) return;
                this._UID = value;
                this.Notify("UID");
            }
        }

        public string GroupPrice {
            get { return this._GroupPrice; }
            set {
                if (_GroupPrice == value) return;
                this._GroupPrice = value;
                this.Notify("GroupPrice");
            }
        }

        public string COND {
            get { return this._COND; }
            set {
                if (_COND == value) return;
                this._COND = value;
                this.Notify("COND");
            }
        }

        public string ItsOdSeq {
            get { return this._ItsOdSeq; }
            set {
                if (_ItsOdSeq == value) return;
                this._ItsOdSeq = value;
                this.Notify("ItsOdSeq");
            }
        }

        public int ExecType
        {
            get { return this._ExecType; }
            set
            {
                if (_ExecType == value) return;
                this._ExecType = value;
                this.Notify("ExecType");

                // Uses the ColorExecType property rather than the field, so the colour binding is
                // notified when the colour changes.
                if (_ExecType == (int)ExecTypeEnum.Cancle || _ExecType == (int)ExecTypeEnum.PendingCancel || _ExecType == (int)ExecTypeEnum.PendingReplace || _ExecType == (int)ExecTypeEnum.Suspended)
                {
                    ColorExecType = 0;
                }
                else if (_ExecType == (int)ExecTypeEnum.New)
                {
                    ColorExecType = 1;
                }
                else if (_ExecType == (int)ExecTypeEnum.Replace)
                {
                    ColorExecType = 2;
                }
                else
                {
                    ColorExecType = 3;
                }

                // A new exec type can change both the cancel and the change button, so the flags
                // are recomputed after the colour.
                SetBtnEnable();
            }

        }
        public int LeavesQty
        {
            get { return this._LeavesQty; }
            set
            {
                if (_LeavesQty == value) return;
                this._LeavesQty = value;
                this.Notify("LeavesQty");
                this.Notify("LeavesQtyString");
                // Recomputed because a LeavesQty of zero or below forces both buttons off.
                SetBtnEnable();
            }

        }

        public string LeavesQtyString {
            get {
                // Zero is shown as empty only when Product is also empty. A row with a product
                // shows "0".
                if (Product == "" && _LeavesQty == 0)
                    return "";
                else
                    return _LeavesQty.ToString();
            }
            set {
            }
        }

        public int ColorSide
        {
            get { return this._ColorSide; }
            set
            {
                if (_ColorSide == value) return;
                this._ColorSide = value;
                this.Notify("ColorSide");
            }
        }
        public int ColorExecType {
            get { return this._ColorExecType; }
            set {
                if (_ColorExecType == value) return;
                this._ColorExecType = value;
                this.Notify("ColorExecType");
            }
        }

        /// <summary>
        /// Starts Collapsed from the constructor; nothing in this class changes it except this
        /// setter.
        /// </summary>
        public Visibility ChangePriceQtyVisibility {
            get { return this._ChangePriceQtyVisibility; }
            set {
                if (_ChangePriceQtyVisibility == value) return;
                this._ChangePriceQtyVisibility = value;
                Notify("ChangePriceQtyVisibility");
            }
        }

        public string TouchCondition {
            get { return this._TouchCondition; }
            set {
                if (_TouchCondition == value) return;
                this._TouchCondition = value;
                this.Notify("TouchCondition");
            }
        }

        public int SlicedType {
            get { return this._SlicedType; }
            set {
                if (_SlicedType == value) return;
                this._SlicedType = value;
                this.Notify("SlicedType");
            }
        }

        public string UserKey1 {
            get { return this._UserKey1; }
            set {
                if (_UserKey1 == value) return;
                this._UserKey1 = value;
                this.Notify("UserKey1");
            }
        }

        public string SymbolA {
            get { return this._SymbolA; }
            set {
                if (_SymbolA == value) return;
                this._SymbolA = value;
                this.Notify("SymbolA");
            }
        }
        public string SymbolB {
            get { return this._SymbolB; }
            set {
                if (_SymbolB == value) return;
                this._SymbolB = value;
                this.Notify("SymbolB");
            }
        }
        public string SpreadType {
            get {
                return this._SpreadType;
            }
            set {
                if (_SpreadType == value)
                    return;
                this._SpreadType = value;
                Notify("SpreadType");
            }
        }

        /// <summary>
        /// Replacing the collection raises DetailData, so bindings switch to the new instance.
        /// Changes inside the collection are reported by the ObservableCollection itself.
        /// </summary>
        public ObservableCollection<ReportData> DetailData {
            get { return this._DetailData; }
            set {
                if (_DetailData == value)
                    return;
                this._DetailData = value;
                this.Notify("DetailData");
            }
        }
        #endregion Field
    }
}
