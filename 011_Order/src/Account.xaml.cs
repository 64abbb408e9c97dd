/*
 * Holds one account's margin and equity figures as strings for WPF data binding, and raises
 * PropertyChanged whenever a setter stores a value that differs from the current one. Some setters
 * also recompute derived figures. A change to EndingBalance, GrossPL, OpenTradeEquity,
 * OpenTradeEquityFuture, OptionPremium, CashIn or Commission recomputes Dynamic, and a new Dynamic
 * refreshes Risk, NetLiquidityValue (which in turn refreshes RefRisk) and ExcessEquity. CurrMargin
 * refreshes both risk ratios and ExcessEquity, the frozen, credit and delivery inputs refresh
 * ExcessEquity, and MVO and StockMarketValue refresh NetLiquidityValue. Each calculation parses
 * its inputs with decimal.TryParse, so empty, null or unparsable text counts as zero, and writes
 * its result back as culture-formatted text ("N" or "F2"). A calculation that throws is logged and
 * leaves the previous result in place.
 */
using NewOrderBox;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Order
{
    /// <summary>
    /// One row of account figures. Rows of the same type can be nested under it through DetailData.
    /// </summary>
    public class MarginData : System.ComponentModel.INotifyPropertyChanged
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged only when a handler is attached. propName must match the property
        /// name exactly, or bound controls will not refresh.
        /// </summary>
        protected void Notify(string propName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propName));
            }
            
        }

        /// <summary>
        /// Starts as an empty collection, so DetailData is non-null until a caller assigns null.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<MarginData> _DetailData = new System.Collections.ObjectModel.ObservableCollection<MarginData>();

        /// <summary>
        /// Assigns the backing fields directly instead of going through the setters. As a result,
        /// construction raises no PropertyChanged and runs no calculation. Dynamic, Risk, RefRisk,
        /// NetLiquidityValue, OpenTradeEquityFuture, StockMarketValue, DeliveryMargin and
        /// CurrencyToSystem stay null until a setter runs. Every optional argument defaults to an
        /// empty string, which the calculations read as zero.
        /// </summary>
        public MarginData(
                                //帳號名稱
                                string accountName, 
                                //登入者
                                string loginID, 
                                //交易所代號
                                string brokerID, 
                                //帳號
                                string account,
                            //昨日餘額
                                string beginningBalance = "", 
                            //昨日信用狀金額
                                string preCredit = "",
                            //昨日權利金抵充	
                                string preMortgage = "", 
                            //權利金抵充	
                                string mortgage = "",
                                //存入
                                string deposit = "",
                                //提出
                                string withdraw = "", 
                                //期末餘額
                                string endingBalance = "", 
                                //浮動損益
                                string grossPL = "",
                            //選擇權買賣
                                string grossOptionPL = "",
                                //未平倉選擇權損益
                                string openTradeEquity = "",
                                //手續費
                                string commission = "",
                                //結算保證金
                                string currMargin = "",
                                //凍結保證
                                string frozenMargin = "",
                                //凍結手續
                                string frozenCommission = "",
                                //選擇權權利金
                                string optionPremium = "",
                                //凍結權利
                                string frozenCash = "",
                                //信用狀
                                string credit = "",
                                //超額保證
                                string excessEquity = "",
                            //備用餘額
                                string reserveBalance = "",
                                //提領限額
                                string withdrawQuota = "",
                                //昨日保證金
                                string preMargin = "",
                                //幣別
                                string currencytoclient = "",
                                //匯入個股市值
                                string cashIn = "",
                            //OT與P&L相加
                                string otenpl = ""
                            )
        {
            // MVO starts as a formatted zero (for example "0.00" under a culture with two decimal
            // digits) rather than null. It therefore already reads as zero in
            // CalcNetLiquidityValue and shows as a number before any update.
            this._MVO = (0).ToString("N");

            this._AccountName = accountName;
            this._LoginID = loginID;
            this._BrokerID = brokerID;
            this._Account = account;
            this._BeginningBalance = beginningBalance;
            this._PreCredit = preCredit;
            this._PreMortgage = preMortgage;
            this._Mortgage = mortgage;
            this._Deposit = deposit;
            this._Withdraw = withdraw;
            this._EndingBalance = endingBalance;
            this._GrossPL = grossPL;
            this._GrossOptionPL = grossOptionPL;
            this._OpenTradeEquity = openTradeEquity;
            this._Commission = commission;
            this._CurrMargin = currMargin;
            this._FrozenMargin = frozenMargin;
            this._FrozenCommission = frozenCommission;
            this._OptionPremium = optionPremium;
            this._FrozenCash = frozenCash;
            this._Credit = credit;
            this._ExcessEquity = excessEquity;
            this._ReserveBalance = reserveBalance;
            this._WithdrawQuota = withdrawQuota;
            this._PreMargin = preMargin;
            this._CurrencyToClient = currencytoclient;
            this._CashIn = cashIn;
            // The given OTE&P/L text is kept as is. It is replaced only when CalcOTEnPL runs with
            // a non-empty GrossPL.
            this._OTEnPL = otenpl;
            // AccountType starts as an empty string instead of null. No constructor argument feeds
            // it.
            this._AccountType = "";
        }

        #region 內部計算欄位

        /// <summary>
        /// Recomputes ExcessEquity as Dynamic minus CurrMargin, FrozenMargin, FrozenCommission,
        /// DeliveryMargin and FrozenCash, plus Credit. It reads the current property texts, so
        /// Dynamic must already be up to date when this runs. The Dynamic setter calls it after
        /// storing the new value.
        /// </summary>
        private void CalcExcessEquity()
        {
            try
            {

                //超額保證金 = 動態權益值 - 結算保證金 - 凍結保證金 - 凍結手續費 - (英國佣金-Delivery Margin) - 凍結權利金 + 信用狀
                decimal dynamic = new decimal(0);
                // TryParse uses the current culture with NumberStyles.Number, so the thousands
                // separators written by a previous "N" format parse back correctly. On failure
                // (null, empty or garbage) the out value is 0, and the term simply drops out.
                decimal.TryParse(this.Dynamic, out dynamic);

                decimal currMargin = new decimal(0);
                decimal.TryParse(this.CurrMargin, out currMargin);

                decimal frozenMargin = new decimal(0);
                decimal.TryParse(this.FrozenMargin, out frozenMargin);

                decimal frozenCommission = new decimal(0);
                decimal.TryParse(this.FrozenCommission, out frozenCommission);

                decimal deliveryMargin = new decimal(0);
                decimal.TryParse(this.DeliveryMargin, out deliveryMargin);

                decimal frozenCash = new decimal(0);//凍結權利金
                decimal.TryParse(this.FrozenCash, out frozenCash);

                decimal credit = new decimal(0);
                decimal.TryParse(this.Credit, out credit);

                // Example: Dynamic "1,170.00", CurrMargin "500", FrozenMargin "100",
                // FrozenCommission "5", DeliveryMargin null, FrozenCash "15", Credit "50" gives
                // 1170-500-100-5-0-15+50 = 600, stored as "600.00".
                var excessEquity = (dynamic - currMargin - frozenMargin - frozenCommission - deliveryMargin - frozenCash) + credit;
                // ExcessEquity's setter only stores and notifies, so this step ends the chain.
                this.ExcessEquity = excessEquity.ToString("N");
            }
            catch (Exception e)
            {
                I4Framework.Func.SystemLogger(I4Framework.Define.LogStatus.Error, this, e.Message + Environment.NewLine + e.StackTrace);
            }
        }

        /// <summary>
        /// Recomputes Dynamic from EndingBalance, GrossPL, OpenTradeEquityFuture, OptionPremium and
        /// CashIn, minus Commission. The setters of those inputs (and of OpenTradeEquity) call this
        /// method.
        /// </summary>
        private void CalcDynamic()
        {
            try
            {

                //權益總值 動態權益值 = 期末餘額+浮動損益+未平倉期貨損益+選擇權權利金+匯入個股市值－手續費
                decimal endingBalance = new decimal(0);
                decimal.TryParse(this.EndingBalance, out endingBalance);

                decimal Deposit = new decimal(0);
                decimal.TryParse(this.Deposit, out Deposit);

                decimal Withdraw = new decimal(0);
                decimal.TryParse(this.Withdraw, out Withdraw);

                decimal grossPL = new decimal(0);
                decimal.TryParse(this.GrossPL, out grossPL);

                decimal openTradeEquityFuture = new decimal(0);
                decimal.TryParse(this.OpenTradeEquityFuture, out openTradeEquityFuture);

                decimal OptionPremium = new decimal(0);//選擇權權利金
                decimal.TryParse(this.OptionPremium, out OptionPremium);

                decimal cashIn = new decimal(0);//匯入個股市值
                decimal.TryParse(this.CashIn, out cashIn);

                decimal Commission = new decimal(0);
                decimal.TryParse(this.Commission, out Commission);

                // Example: EndingBalance "1,000.00", GrossPL "200", OpenTradeEquityFuture "-50",
                // OptionPremium "30", CashIn "" and Commission "10" give 1000+200-50+30+0-10 =
                // 1170, stored as "1,170.00".
                var dynamic = endingBalance + grossPL + openTradeEquityFuture + OptionPremium + cashIn - Commission;
                // Going through the Dynamic property instead of the field is what drives the
                // cascade into Risk, NetLiquidityValue, RefRisk and ExcessEquity. If the formatted
                // text is unchanged, none of them is recomputed.
                this.Dynamic = dynamic.ToString("N");
            }
            catch (Exception e)
            {
                I4Framework.Func.SystemLogger(I4Framework.Define.LogStatus.Error, this, e.Message + Environment.NewLine + e.StackTrace);
            }
        }

        /// <summary>
        /// Sets OTEnPL to GrossPL plus OpenTradeEquityFuture. Example: "200" and "-50" give
        /// "150.00".
        /// </summary>
        private void CalcOTEnPL()
        {
            //OT&P/L  = Gross P/L + OTE (Open Trade Equity) 

            try
            {
                // An empty GrossPL skips the update and keeps the earlier OTEnPL, for example the
                // constructor's value. A null GrossPL is not equal to "", so it proceeds and
                // counts as zero.
                if (this.GrossPL != "")
                {
                    decimal grossPL = new decimal(0);
                    decimal.TryParse(this.GrossPL, out grossPL);

                    decimal OpenTradeEquityFuture = new decimal(0);
                    decimal.TryParse(this.OpenTradeEquityFuture, out OpenTradeEquityFuture);

                    var OTEnPL = grossPL + OpenTradeEquityFuture;
                    this.OTEnPL = OTEnPL.ToString("N");
                }
            }
            catch (Exception e)
            {
                I4Framework.Func.SystemLogger(I4Framework.Define.LogStatus.Error, this, e.Message + Environment.NewLine + e.StackTrace);
            }
        }

        /// <summary>
        /// NetLiquidityValue is Dynamic + MVO + StockMarketValue. Example: 1170 + 0 + 300 = 1470,
        /// stored as "1,470.00".
        /// </summary>
        private void CalcNetLiquidityValue()
        {
            // 淨值 = Dynamic + 淨選擇權市值 + 股票市值
            try
            {
                decimal dynamic = new decimal(0);
                decimal.TryParse(this.Dynamic, out dynamic);

                decimal mvo = new decimal(0);
                decimal.TryParse(this.MVO, out mvo);

                decimal stockMarketValue = new decimal(0);
                decimal.TryParse(this.StockMarketValue, out stockMarketValue);

                var netLiquidityValue = dynamic + mvo + stockMarketValue;
                // Setting the property triggers UpdateRefRisk whenever the formatted text changes.
                this.NetLiquidityValue = netLiquidityValue.ToString("N");
            }
            catch (Exception e)
            {
                I4Framework.Func.SystemLogger(I4Framework.Define.LogStatus.Error, this, e.Message + Environment.NewLine + e.StackTrace);
            }
        }

        private void CalcStockMarketValue()
        {
        }

        /// <summary>
        /// Recomputes Risk as a percentage ratio between CurrMargin and Dynamic.
        /// Common.MarginLevelCal selects which value is the numerator.
        /// </summary>
        private void UpdateRisk()
        {
            try
            {
                decimal currMargin = new decimal(0);
                decimal.TryParse(this.CurrMargin, out currMargin);

                decimal dynamic = new decimal(0);
                decimal.TryParse(this.Dynamic, out dynamic);

                decimal risk = 0;

                // With "1" the ratio is margin over equity. Example: CurrMargin 500 and Dynamic
                // 2000 give 0.25, which becomes 25 and "25.00%". Any other setting inverts it:
                // 2000/500 = 4, giving "400.00%".
                if (Common.MarginLevelCal == "1")
                {
                    // A zero divisor is skipped rather than divided by, leaving risk at 0 and
                    // showing "0.00%".
                    if (dynamic != 0)
                        risk = System.Math.Round(currMargin / dynamic, 4) * 100;
                }
                else
                {
                    if (currMargin != 0)
                        risk = System.Math.Round(dynamic / currMargin, 4) * 100;
                }

                // Rounding the ratio to 4 places before scaling by 100 leaves at most two
                // decimals, which matches "F2". Math.Round on decimal rounds midpoints to even.
                this.Risk = risk.ToString("F2") + "%";
            }
            catch (Exception e)
            {
                I4Framework.Func.SystemLogger(I4Framework.Define.LogStatus.Error, this, e.Message + Environment.NewLine + e.StackTrace);
            }
        }

        /// <summary>
        /// Same ratio as UpdateRisk, but uses NetLiquidityValue in place of Dynamic. The setters of
        /// NetLiquidityValue and CurrMargin call it.
        /// </summary>
        private void UpdateRefRisk()
        {
            try
            {
                decimal currMargin = new decimal(0);
                decimal.TryParse(this.CurrMargin, out currMargin);

                decimal netliquidityvalue = new decimal(0);
                decimal.TryParse(this.NetLiquidityValue, out netliquidityvalue);

                decimal refrisk = 0;

                // Example with NetLiquidityValue 1470 and CurrMargin 500: mode "1" gives 500/1470
                // = 0.340136…, which rounds to 0.3401 and shows as "34.01%". The other mode gives
                // 1470/500 = 2.94, shown as "294.00%". A zero divisor leaves "0.00%".
                if (Common.MarginLevelCal == "1")
                {
                    if (netliquidityvalue != 0)
                        refrisk = System.Math.Round(currMargin / netliquidityvalue, 4) * 100;
                }
                else
                {
                    if (currMargin != 0)
                        refrisk = System.Math.Round(netliquidityvalue / currMargin, 4) * 100;
                }

                this.RefRisk = refrisk.ToString("F2") + "%";
            }
            catch (Exception e)
            {
                I4Framework.Func.SystemLogger(I4Framework.Define.LogStatus.Error, this, e.Message + Environment.NewLine + e.StackTrace);
            }
        }

        #endregion

        #region 起始反灰欄位
        /// <summary>
        /// Always reads as an empty string. Assignments are discarded without notification.
        /// </summary>
        public string RowTitle
        {
            get { return ""; }
            set
            {
            }
        }
        #endregion

        #region 帳號名稱
        private string _AccountName;
        /// <summary>
        /// Read-only display form of Account (the setter ignores its value). Account must be
        /// non-null before this is read, because StartsWith is called on it.
        /// </summary>
        public string ShowAccount
        {
            get
            {
                // Accounts with either of these two prefixes are shown whole, without being split.
                if (Account.StartsWith("1998_") || Account.StartsWith("1999_"))
                {
                    return Account;
                }
                // Otherwise the second '-'-separated segment is shown. For example, "AB-12345-01"
                // shows "12345", while text without '-' is shown whole.
                string[] accts = Account.Split('-');
                if (accts.Length > 1)
                {
                    return accts[1];
                }
                else
                {
                    return Account;
                }
            }
            set
            {
            }
        }

        public string AccountName
        {
            get
            {
                return this._AccountName;
            }
            set
            {
                // String != compares values, so assigning the same text raises nothing.
                // ShowAccount is also announced so bound views re-read it.
                if (value != this._AccountName)
                {
                    this._AccountName = value;
                    Notify("AccountName");
                    Notify("ShowAccount");
                }
            }
        }
        #endregion

        #region 登入者
        private string _LoginID;
        public string LoginID
        {
            get
            {
                return this._LoginID;
            }
            set
            {
                if (value != this._LoginID)
                {
                    this._LoginID = value;
                    Notify("LoginID");
                }
            }
        }
        #endregion

        #region 交易所代號
        private string _BrokerID;
        public string BrokerID
        {
            get
            {
                return this._BrokerID;
            }
            set
            {
                if (value != this._BrokerID)
                {
                    this._BrokerID = value;
                    Notify("BrokerID");
                }
            }
        }
        #endregion

        #region 帳號
        private string _Account;
        public string Account
        {
            get
            {
                return this._Account;
            }
            set
            {
                // ShowAccount is derived from Account, so it is announced together with it.
                if (value != this._Account)
                {
                    this._Account = value;
                    Notify("Account");
                    Notify("ShowAccount");
                }
            }
        }
        #endregion

        #region 昨日餘額
        private string _BeginningBalance;
        public string BeginningBalance
        {
            get
            {
                return this._BeginningBalance;
            }
            set
            {
                if (value != this._BeginningBalance)
                {
                    this._BeginningBalance = value;
                    Notify("BeginningBalance");
                }
            }
        }
        #endregion

        #region 昨日信用狀金額
        private string _PreCredit;
        public string PreCredit
        {
            get
            {
                return this._PreCredit;
            }
            set
            {
                if (value != this._PreCredit)
                {
                    this._PreCredit = value;
                    Notify("PreCredit");
                }
            }
        }
        #endregion

        #region 昨日權利金抵充
        private string _PreMortgage;
        public string PreMortgage
        {
            get
            {
                return this._PreMortgage;
            }
            set
            {
                if (value != this._PreMortgage)
                {
                    this._PreMortgage = value;
                    Notify("PreMortgage");
                }
            }
        }
        #endregion

        #region 權利金抵充
        private string _Mortgage;
        public string Mortgage
        {
            get
            {
                return this._Mortgage;
            }
            set
            {
                if (value != this._Mortgage)
                {
                    this._Mortgage = value;
                    Notify("Mortgage");
                }
            }
        }
        #endregion

        #region 存入
        private string _Deposit;
        public string Deposit
        {
            get
            {
                return this._Deposit;
            }
            set
            {
                if (value != this._Deposit)
                {
                    this._Deposit = value;
                    Notify("Deposit");
                }
            }
        }
        #endregion

        #region 提出
        private string _Withdraw;
        public string Withdraw
        {
            get
            {
                return this._Withdraw;
            }
            set
            {
                if (value != this._Withdraw)
                {
                    this._Withdraw = value;
                    Notify("Withdraw");
                }
            }
        }
        #endregion

        #region 期末餘額
        private string _EndingBalance;
        public string EndingBalance
        {
            get
            {
                return this._EndingBalance;
            }
            set
            {
                if (value != this._EndingBalance)
                {
                    this._EndingBalance = value;
                    Notify("EndingBalance");

                    // A new ending balance feeds Dynamic, which then cascades to the risk, net
                    // value and excess equity figures.
                    CalcDynamic();//更新權益總值
                }
            }
        }
        #endregion

        #region 平倉損益
        private string _GrossPL;
        public string GrossPL
        {
            get
            {
                return this._GrossPL;
            }
            set
            {
                if (value != this._GrossPL)
                {
                    this._GrossPL = value;
                    Notify("GrossPL");

                    // GrossPL feeds both Dynamic and OTEnPL, so both are refreshed.
                    CalcDynamic();//更新權益總值
                    CalcOTEnPL();
                }
            }
        }
        #endregion

        #region 選擇權買賣
        private string _GrossOptionPL;
        public string GrossOptionPL
        {
            get
            {
                return this._GrossOptionPL;
            }
            set
            {
                if (value != this._GrossOptionPL)
                {
                    this._GrossOptionPL = value;
                    Notify("GrossOptionPL");
                }
            }
        }
        #endregion

        #region 未平倉選擇權損益
        private string _OpenTradeEquity;
        public string OpenTradeEquity
        {
            get
            {
                return this._OpenTradeEquity;
            }
            set
            {
                if (value != this._OpenTradeEquity)
                {
                    this._OpenTradeEquity = value;
                    Notify("OpenTradeEquity");

                    // Refreshes Dynamic and OTEnPL. Those calculations read OpenTradeEquityFuture,
                    // not this property.
                    CalcDynamic();//更新權益總值
                    CalcOTEnPL();
                }
            }
        }
        #endregion

        #region 未平倉期貨損益
        private string _OpenTradeEquityFuture;
        public string OpenTradeEquityFuture
        {
            get
            {
                return this._OpenTradeEquityFuture;
            }
            set
            {
                if (value != this._OpenTradeEquityFuture)
                {
                    this._OpenTradeEquityFuture = value;
                    Notify("OpenTradeEquityFuture");

                    // Unlike the constructor's fields, this value is only ever set through here,
                    // so it reads as zero in the calculations until assigned.
                    CalcDynamic();//更新權益總值
                    CalcOTEnPL();
                }
            }
        }
        #endregion

        #region 手續費
        private string _Commission;
        public string Commission
        {
            get
            {
                return this._Commission;
            }
            set
            {
                if (value != this._Commission)
                {
                    this._Commission = value;
                    Notify("Commission");

                    CalcDynamic();//更新權益總值
                }
            }
        }
        #endregion

        #region 結算保證金
        private string _CurrMargin;
        public string CurrMargin
        {
            get
            {
                return this._CurrMargin;
            }
            set
            {
                if (value != this._CurrMargin)
                {
                    this._CurrMargin = value;
                    Notify("CurrMargin");

                    // CurrMargin appears in both risk ratios and in excess equity. Each of the
                    // three reads the already-stored value, so their order here does not change
                    // the results.
                    UpdateRisk();
                    UpdateRefRisk();


                    CalcExcessEquity();//更新超額保證金
                }
            }
        }
        #endregion

        #region 凍結保證
        private string _FrozenMargin;
        public string FrozenMargin
        {
            get
            {
                return this._FrozenMargin;
            }
            set
            {
                if (value != this._FrozenMargin)
                {
                    this._FrozenMargin = value;
                    Notify("FrozenMargin");

                    // Frozen margin is subtracted in CalcExcessEquity. Only ExcessEquity depends
                    // on it.
                    CalcExcessEquity();//更新超額保證金
                }
            }
        }
        #endregion

        #region 凍結手續
        private string _FrozenCommission;
        public string FrozenCommission
        {
            get
            {
                return this._FrozenCommission;
            }
            set
            {
                if (value != this._FrozenCommission)
                {
                    this._FrozenCommission = value;
                    Notify("FrozenCommission");

                    CalcExcessEquity();//更新超額保證金
                }
            }
        }
        #endregion

        #region 選擇權權利金
        private string _OptionPremium;
        public string OptionPremium
        {
            get
            {
                return this._OptionPremium;
            }
            set
            {
                if (value != this._OptionPremium)
                {
                    this._OptionPremium = value;
                    Notify("OptionPremium");

                    CalcDynamic();//更新權益總值
                }
            }
        }
        #endregion

        #region 凍結權利
        private string _FrozenCash;
        public string FrozenCash
        {
            get
            {
                return this._FrozenCash;
            }
            set
            {
                if (value != this._FrozenCash)
                {
                    this._FrozenCash = value;
                    Notify("FrozenCash");

                    CalcExcessEquity();//更新超額保證金
                }
            }
        }
        #endregion

        #region 信用狀
        private string _Credit;
        public string Credit
        {
            get
            {
                return this._Credit;
            }
            set
            {
                if (value != this._Credit)
                {
                    this._Credit = value;
                    Notify("Credit");

                    // Credit is the only term CalcExcessEquity adds rather than subtracts.
                    CalcExcessEquity();//更新超額保證金
                }
            }
        }
        #endregion

        #region 超額保證金
        private string _ExcessEquity;
        public string ExcessEquity
        {
            get
            {
                return this._ExcessEquity;
            }
            // Written by CalcExcessEquity, or by callers directly. A direct write is overwritten
            // the next time any of its inputs or Dynamic changes.
            set
            {
                if (value != this._ExcessEquity)
                {
                    this._ExcessEquity = value;
                    Notify("ExcessEquity");
                }
            }
        }
        #endregion

        #region Query記錄子帳號DATA的超額保證金原始值
        /// <summary>
        /// Stored separately from ExcessEquity and never written by the calculations, so a
        /// recalculation does not overwrite it.
        /// </summary>
        private string _ExcessEquity_Query;
        public string ExcessEquity_Query
        {
            get
            {
                return this._ExcessEquity_Query;
            }
            set
            {
                if (value != this._ExcessEquity_Query)
                {
                    this._ExcessEquity_Query = value;
                    Notify("ExcessEquity_Query");
                }
            }
        }
        #endregion

        #region 備用餘額
        private string _ReserveBalance;
        public string ReserveBalance
        {
            get
            {
                return this._ReserveBalance;
            }
            set
            {
                if (value != this._ReserveBalance)
                {
                    this._ReserveBalance = value;
                    Notify("ReserveBalance");
                }
            }
        }
        #endregion

        #region 提領限額
        private string _WithdrawQuota;
        public string WithdrawQuota
        {
            get
            {
                return this._WithdrawQuota;
            }
            set
            {
                if (value != this._WithdrawQuota)
                {
                    this._WithdrawQuota = value;
                    Notify("WithdrawQuota");
                }
            }
        }
        #endregion

        #region 昨日保證金
        private string _PreMargin;
        public string PreMargin
        {
            get
            {
                return this._PreMargin;
            }
            set
            {
                if (value != this._PreMargin)
                {
                    this._PreMargin = value;
                    Notify("PreMargin");
                }
            }
        }
        #endregion

        #region 權益總值
        /// <summary>
        /// 權益總值，動態權益值
        /// </summary>
        private string _Dynamic;
        /// <summary>
        /// Written by CalcDynamic whenever one of its inputs changes. A value assigned directly is
        /// kept only until the next such change.
        /// </summary>
        public string Dynamic
        {
            get
            {
                return this._Dynamic;
            }
            set
            {
                // The field is stored before the dependants run, because each of them re-reads
                // Dynamic through the property. CalcNetLiquidityValue also updates RefRisk through
                // the NetLiquidityValue setter.
                if (value != this._Dynamic)
                {
                    this._Dynamic = value;
                    Notify("Dynamic");

                    UpdateRisk();//更新風險
                    CalcNetLiquidityValue();//更新淨值 
                    CalcExcessEquity(); //更新超額保證金
                }
            }
        }
        #endregion

        #region 權益總值Query欄位
        /// <summary>
        /// Stored separately from Dynamic and untouched by CalcDynamic or the cascade it starts.
        /// </summary>
        private string _Dynamic_Query;
        public string Dynamic_Query
        {
            get
            {
                return this._Dynamic_Query;
            }
            set
            {
                if (value != this._Dynamic_Query)
                {
                    this._Dynamic_Query = value;
                    Notify("Dynamic_Query");
                }
            }
        }
        #endregion

        #region 風險
        private string _Risk;
        /// <summary>
        /// Holds percentage text such as "25.00%", not a number. It is set by UpdateRisk and is not
        /// parsed by any calculation here.
        /// </summary>
        public string Risk
        {
            get
            {
                return this._Risk;
            }
            set
            {
                if (value != this._Risk)
                {
                    this._Risk = value;
                    Notify("Risk");
                }
            }
        }
        #endregion

        #region 風險參考值
        private string _RefRisk;
        public string RefRisk
        {
            get
            {
                return this._RefRisk;
            }
            set
            {
                if (value != this._RefRisk)
                {
                    this._RefRisk = value;
                    Notify("RefRisk");
                }
            }
        }
        #endregion

        #region 幣別轉換(系統>>用戶)
        private string _CurrencyToClient;
        public string CurrencyToClient
        {
            get
            {
                return this._CurrencyToClient;
            }
            set
            {
                if (value != this._CurrencyToClient)
                {
                    this._CurrencyToClient = value;
                    Notify("CurrencyToClient");
                }
            }
        }
        #endregion

        #region 幣別轉換(用戶>>系統)
        private string _CurrencyToSystem;
        public string CurrencyToSystem
        {
            get
            {
                return this._CurrencyToSystem;
            }
            set
            {
                if (value != this._CurrencyToSystem)
                {
                    this._CurrencyToSystem = value;
                    Notify("CurrencyToSystem");
                }
            }
        }
        #endregion

        #region 帳戶類型
        private string _AccountType;
        public string AccountType
        {
            get
            {
                return this._AccountType;
            }
            set
            {
                if (value != this._AccountType)
                {
                    this._AccountType = value;
                    Notify("AccountType");
                }
            }
        }
        #endregion

        #region CashIn
        private string _CashIn;
        public string CashIn
        {
            get
            {
                return this._CashIn;
            }
            set
            {
                if (value != this._CashIn)
                {
                    this._CashIn = value;
                    Notify("CashIn");

                    CalcDynamic();//權益總值
                }
            }
        }
        #endregion

        #region OTE&P/L
        private string _OTEnPL;
        /// <summary>
        /// Holds the result of CalcOTEnPL. Nothing else depends on it.
        /// </summary>
        public string OTEnPL
        {
            get
            {
                return this._OTEnPL;
            }
            set
            {
                if (value != this._OTEnPL)
                {
                    this._OTEnPL = value;
                    Notify("OTEnPL");
                }
            }
        }
        #endregion

        #region 淨值
        private string _NetLiquidityValue;
        public string NetLiquidityValue
        {
            get
            {
                return this._NetLiquidityValue;
            }
            set
            {
                if (value != this._NetLiquidityValue)
                {
                    this._NetLiquidityValue = value;
                    Notify("NetLiquidityValue");

                    // RefRisk is the only figure derived from net value, so it is refreshed here
                    // and not in CalcNetLiquidityValue.
                    UpdateRefRisk();   //更新下一風險    
                }
            }
        }
        #endregion

        #region 淨選擇權市值
        private string _MVO;
        public string MVO
        {
            get
            {
                return this._MVO;
            }
            set
            {
                if (value != this._MVO)
                {
                    this._MVO = value;
                    Notify("MVO");
                    // MVO is one of the three addends of net value, so a change re-runs that sum
                    // and, through it, RefRisk.
                    CalcNetLiquidityValue();
                }
            }
        }
        #endregion

        #region 股票市值
        private string _StockMarketValue;
        public string StockMarketValue
        {
            get
            {
                return this._StockMarketValue;
            }
            set
            {
                if (value != this._StockMarketValue)
                {
                    this._StockMarketValue = value;
                    Notify("StockMarketValue");
                    // Same as MVO: a change re-sums net value and refreshes RefRisk. Until set,
                    // the value is null and counts as zero.
                    CalcNetLiquidityValue();
                }
            }
        }
        #endregion

        #region DeliveryMargin
        private string _DeliveryMargin;
        public string DeliveryMargin
        {
            get
            {
                return this._DeliveryMargin;
            }
            set
            {
                if (value != this._DeliveryMargin)
                {
                    this._DeliveryMargin = value;
                    Notify("DeliveryMargin");

                    // Subtracted in CalcExcessEquity. Only ExcessEquity depends on it, and the
                    // constructor does not set it.
                    CalcExcessEquity();
                }
            }
        }
        #endregion

        #region DetailData
        /// <summary>
        /// The collection itself is replaced only through this setter. Adding or removing rows
        /// raises the collection's own change events, not PropertyChanged on this row.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<MarginData> DetailData
        {
            get
            {
                return this._DetailData;
            }
            set
            {
                // Compares by reference, so assigning the same collection instance raises nothing.
                if (this._DetailData != value)
                {
                    this._DetailData = value;
                    Notify("DetailData");
                }
            }
        }
        #endregion

        #region CheckBox是否被勾選
        private bool _ChkStatus;
        /// <summary>
        /// Check-box state for this row. It is independent of all the figures and triggers no
        /// calculation.
        /// </summary>
        public bool ChkStatus
        {
            get
            {
                return this._ChkStatus;
            }
            set
            {
                if (value != this._ChkStatus)
                {
                    this._ChkStatus = value;
                    Notify("ChkStatus");
                }
            }
        }
        #endregion
    }
}
