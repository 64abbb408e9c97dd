/*
 * Shows the shared position collection Common.positionDatas2 in a sorted, grouped and filterable
 * grid, formats option-Greek quote data into its rows, and builds and sends orders that close
 * positions. The constructor binds the grid to one ListCollectionView and subscribes to framework
 * messages. OnFrameworkMessageEx then routes each message by its group string to reload status,
 * filter, column, analysis and refresh handling. Row visibility comes from one filter predicate
 * that reads three selection lists each time it runs, so editing a list takes effect at the next
 * view.Refresh, which StartRefreshTimer schedules through a one-shot timer and the dispatcher. The
 * static fields self, QuoteAPI and orderBoxWin are shared by every instance of the control.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing.Imaging;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using I4Framework;
using static I4Framework.Define;
using NewOrderBox;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Order;
using Order.Converter;
using TCoreAPI;
using TCQuoteWrapperAPILib;
using TCTradeWrapperAPILib;
using ColumnSettingWindow = TQuote.ColumnSettingWindow;
using ColumnData = TQuote.ColumnData;
using DialogWindow = TCoreAPI.DialogWindow;

namespace Order
{
    /// <summary>
    /// UserControl4_1.xaml 的互動邏輯
    /// </summary>
    public partial class UserControl4_1 : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Set by the first instance created. Later instances find it non-null and return from the
        /// constructor right after InitializeComponent, so only the first one gets the data
        /// context, handlers, view and message registration.
        /// </summary>
        public static UserControl4_1 self;
        /// <summary>
        /// Shared across instances. The constructor starts ConnectQuoteAPI on a new thread only
        /// while this is still null, and the chart menu action publishes through it.
        /// </summary>
        public static TCQuoteAPIEx QuoteAPI;
        private bool isFirstLoad = true;
        private bool isConnected = false;
        public List<string> group_list = new List<string>();
        /// <summary>
        /// Bound as the DataContext. It holds the EnableAnalysisAll and IsAnalysisAll flags that
        /// the analysis handlers set after scanning the grid rows.
        /// </summary>
        private SOData sodata = new SOData();
        public static List<string> m_subSymbolList = new List<string>();
        /// <summary>
        /// Read by UseQuoteData, keyed by symbol, to hand a stored quote to a row that has none
        /// attached.
        /// </summary>
        private ConcurrentDictionary<string, object> dict_quoteData = new ConcurrentDictionary<string, object>();
        /// <summary>
        /// Keeps the first Greeks object seen for each symbol; later ones do not replace it.
        /// UseQuoteDataGreeks uses it to replay Greeks to a row that has none yet.
        /// </summary>
        private ConcurrentDictionary<string, object> dict_quoteDataGreeks = new ConcurrentDictionary<string, object>();
        /// <summary>
        /// The single view over Common.positionDatas2 that the grid shows. Sorting, grouping and
        /// filtering live on this view, not on the source collection, and every refresh of the
        /// visible rows goes through it.
        /// </summary>
        private ListCollectionView view = null;
        /// <summary>
        /// When non-empty, refresh messages are honoured only if their payload equals this value.
        /// The filter popup also offers candidates only from accounts listed under this key in
        /// Common.dict_groupID_showAcc.
        /// </summary>
        public string groupID = "";
        /// <summary>
        /// One order box window shared by all instances. ShowOrderBox creates it on first use and
        /// afterwards only pushes new values into its OrderBox content.
        /// </summary>
        public static NewOrderBox.OrderBoxWindow orderBoxWin = null;
        /// <summary>
        /// Display index of the last right-clicked column or cell. The freeze action sets
        /// FrozenColumnCount to this value plus one, so -1 gives a count of 0.
        /// </summary>
        private int frozenColumnIndex = -1;
        /// <summary>
        /// One-shot 10-second timer started by Reload. Whichever comes first, the timeout callback
        /// or the reload-OK message, disposes it and sets it back to null.
        /// </summary>
        private System.Threading.Timer reloadTimer;
        /// <summary>
        /// Non-null while a refresh is pending. StartRefreshTimer creates it only when null, so
        /// calls made before it fires collapse into one view refresh.
        /// </summary>
        private System.Threading.Timer refreshTimer;
        private Order.Converter.GroupPLConverter groupPLConverter;
        /// <summary>
        /// The row under the last right-click, reset to null on every right-click. The flash and
        /// chart menu actions read it.
        /// </summary>
        private PositionData temp_position_data = null;

        //產品過濾器
        private List<string> list_filter_symbol = new List<string>();
        /// <summary>
        /// Copy of list_filter_symbol taken when the product popup opens, so Cancel can restore it;
        /// OK clears it. While the popup is being built it briefly holds the unchecked candidate
        /// symbols instead.
        /// </summary>
        private List<string> list_filter_symbol_temp = new List<string>();
        //帳號過濾器
        private List<string> list_filter_brokerAcc = new List<string>();
        /// <summary>
        /// Same role as the symbol copy, for "BrokerID-Account" keys.
        /// </summary>
        private List<string> list_filter_brokerAcc_temp = new List<string>();
        //幣別過濾器
        private List<string> list_filter_currency = new List<string>();
        /// <summary>
        /// Same role as the symbol copy, for CurrencyToClient values.
        /// </summary>
        private List<string> list_filter_currency_temp = new List<string>();
        /// <summary>
        /// Which popup is open: "product", "account" or "currency", taken from the clicked filter
        /// image's Tag. The checkbox, select-all, OK and Cancel handlers all branch on it, and any
        /// other value makes them change no list.
        /// </summary>
        private string filter_type = "";

        /// <summary>
        /// Wires the first instance: it restores the saved column layout, hooks button and grid
        /// events, builds the sorted view, registers for framework messages and applies dark-theme
        /// brushes. Because self is static, everything after the self check runs once per process.
        /// </summary>
        public UserControl4_1()
        {
            InitializeComponent();

            if (self == null)
            {
                self = this;
            }
            else
            {
                return;
            }

            DataContext = sodata;
            sodata.EnableAnalysisAll = false;
            // Restores the column order from the stored "OrderManager_PositionColumnIndex" setting
            // before the ColumnDisplayIndexChanged handler is attached below. Any index change
            // made by the restore therefore does not call SaveColumnSetting.
            Common.RestoreDataGridColumnInfo(myDataGrid, "OrderManager_PositionColumnIndex", this);

            btn_allclose.Click += this.btn_allclose_Click;
            btn_reload.Click += this.btn_reload_Click;
            btn_clearFilter.Click += this.btn_clearFilter_Click;
            btn_group.Click += this.btn_group_Click;
            myDataGrid.MouseLeftButtonUp += this.myDataGrid_MouseLeftButtonUp;
            myDataGrid.MouseRightButtonUp += myDataGrid_MouseRightButtonUp;
            myDataGrid.ColumnDisplayIndexChanged += myDataGrid_ColumnDisplayIndexChanged;

            view = new ListCollectionView(Common.positionDatas2);
            // Rows sort by Account, then EnableAnalysis true before false, then Product, then
            // LongShort. For two rows of one account that both allow analysis, product "A" comes
            // before "B" whatever their side.
            view.SortDescriptions.Add(new SortDescription("Account", ListSortDirection.Ascending));
            view.SortDescriptions.Add(new SortDescription("EnableAnalysis", ListSortDirection.Descending));
            view.SortDescriptions.Add(new SortDescription("Product", ListSortDirection.Ascending));
            view.SortDescriptions.Add(new SortDescription("LongShort", ListSortDirection.Ascending));
            // The grid reads rows through the view, so myDataGrid.Items holds only the rows the
            // filter lets through, in the view's sort and group order.
            myDataGrid.ItemsSource = view;

            // These are the groups the control subscribes to. OnFrameworkMessageEx compares the
            // incoming group string against these names.
            Func.RegisterMessage(this, "OrderManager_EnableAnalysisAll", false);
            Func.RegisterMessage(this, "OrderManager_RefreshPositionData", false);
            Func.RegisterMessage(this, "OrderManager_RefreshPositionData_Now", false);
            Func.RegisterMessage(this, "OrderManager_RefreshData", false);
            Func.RegisterMessage(this, "OrderManager_SetFilter", false);
            Func.RegisterMessage(this, "OrderManager_PositionFreezeColumn", false);
            Func.RegisterMessage(this, "OrderManager_PositionColumnIndex", false);
            Func.RegisterMessage(this, "OrderManager_ReCalcPL", false);
            Func.RegisterMessage(this, "OrderManager_AddAllPosition", false);
            Func.RegisterMessage(this, "OrderManager_PositionReloadOK", false);
            Func.RegisterMessage(this, "TCoreAPI_OnSymbolLookupUpdate", false);
            Func.RegisterMessage(this, "OrderManager_ShowLoadingPosition", false);
            Func.RegisterMessage(this, "OrderManager_ShowQueryPositionFailMsgWindow", false);

            if (QuoteAPI == null)
            {
                // ConnectQuoteAPI runs on its own thread, so building the control does not wait
                // for it.
                new Thread(new ThreadStart(ConnectQuoteAPI)).Start();
            }

            this.floatingFilter.Placement = System.Windows.Controls.Primitives.PlacementMode.Center;

            if (Common.AppExtendedResources == "Dark")
            {
                this.border_loading.Background = Func.GetResource("MainPageBG") as SolidColorBrush;
            }

            // Adds the group container style selector once here. SetGroup adds another only when
            // the grid has no group style, so regrouping does not stack styles.
            GroupStyle style = new GroupStyle();
            style.ContainerStyleSelector = this.FindResource("groupItemStyleSelector") as GroupItemStyleSelector3;
            myDataGrid.GroupStyle.Add(style);
            groupPLConverter= this.FindResource("groupPLConverter") as GroupPLConverter;

            ResetFilterStyle();
            if (Common.AppExtendedResources == "Dark")
            {
                checkBox_filterAll.Foreground = Func.GetResource("DataGridFG") as SolidColorBrush;
                boder_filter.Background = Func.GetResource("DataGridBG") as SolidColorBrush;
                border_filter2.Background = Func.GetResource("DataGridDetailBG1") as SolidColorBrush;
            }
            border_filter2.BorderBrush = Func.GetResource("DataGridBorder") as SolidColorBrush;
        }

        private void ResetFilterStyle()
        {
        }

        /// <summary>
        /// Walks up the visual tree from the clicked element to the nearest cell or column header.
        /// A click on neither, or on a header, clears the selection. A click on a cell flips
        /// IsFilter on the selected row, so two clicks on the same row restore its first state.
        /// </summary>
        private void myDataGrid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                DependencyObject dep = (DependencyObject)e.OriginalSource;
                while ((dep != null) && !(dep is DataGridCell) && !(dep is System.Windows.Controls.Primitives.DataGridColumnHeader))
                {
                    dep = VisualTreeHelper.GetParent(dep);
                }
                if (dep == null)
                {
                    myDataGrid.SelectedIndex = -1;
                    return;
                }
                if (dep is System.Windows.Controls.Primitives.DataGridColumnHeader)
                {
                    myDataGrid.SelectedIndex = -1;
                    return;
                }
                if (dep is DataGridCell)
                {
                    PositionData temp = myDataGrid.SelectedItem as PositionData;
                    if (temp != null)
                    {
                        temp.IsFilter = !temp.IsFilter;
                    }
                }
            }
            catch (Exception er)
            {
                Func.SystemLogger(LogStatus.ERROR, this, er.Message + Environment.NewLine + er.StackTrace);
            }
        }

        /// <summary>
        /// Clears all three filter selections and their copies, then calls the OK handler so that
        /// popup closing, header style, clear-button visibility and the refresh follow one path.
        /// The header style reset there applies only to the column of the current filter_type.
        /// </summary>
        private void btn_clearFilter_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                list_filter_symbol.Clear();
                list_filter_symbol_temp.Clear();
                list_filter_brokerAcc.Clear();
                list_filter_brokerAcc_temp.Clear();
                list_filter_currency.Clear();
                list_filter_currency_temp.Clear();
                ResetFilterStyle();
                btn_filter_ok_Click(null, null);
            }
            catch (Exception er)
            {
                Func.SystemLogger(LogStatus.ERROR, this, er.Message + Environment.NewLine + er.StackTrace);
            }
        }

        private void QuoteAPI_OnCommandMsg(int MsgType, int MsgCode, string MsgString)
        {

        }

        /// <summary>
        /// Routes quote callbacks by DataType: 6 goes to OnQuoteGreeks, 1 goes to OnQuote, and
        /// other values are ignored.
        /// </summary>
        private void QuoteAPI_OnQuoteData(int SecurityType, int DataType, object QuoteData)
        {
            try
            {
                if (DataType == 6)
                {
                    OnQuoteGreeks(QuoteData, SecurityType);
                }
                else if (DataType == 1)
                {
                    OnQuote(QuoteData, SecurityType);
                }
            }
            catch (Exception er)
            {
                Func.SystemLogger(LogStatus.ERROR, this, er.Message + Environment.NewLine + er.StackTrace);
            }
        }

        /// <summary>
        /// Turns one Greeks quote into display strings and writes them to every row with the same
        /// symbol. Raw values are scaled integers: each is divided by 10^10 and rounded to the
        /// decimal count set in Common. long.MinValue marks an absent value and shows as "0".
        /// Replaying a stored object through this method updates all rows of that symbol at once.
        /// </summary>
        private void OnQuoteGreeks(object QuoteData, int SecurityType, PositionData positionData = null)
        {
            try
            {
                string HV20 = "";
                string IV = "";
                string BIV = "";
                string SIV = "";
                string PIV = "";
                string Delta = "";
                string Gamma = "";
                string Theta = "";
                string Vega = "";
                string Rho = "";
                string Theory_Original = "";
                string Theory = "";

                OptionGreeks greeks = (OptionGreeks)QuoteData;
                // An empty symbol is not stored. Because of the ContainsKey check, the store keeps
                // the first object per symbol even though later callbacks still update the rows.
                if (greeks.Symbol != "" && !dict_quoteDataGreeks.ContainsKey(greeks.Symbol))
                {
                    dict_quoteDataGreeks[greeks.Symbol] = QuoteData;
                }

                // Example: ImpVol 2534567890 with frac_IV 2 gives 0.253456789, rounded to 0.25 and
                // shown as "0.25". The "F" format pads to the digit count, so 0.2 with 2 digits
                // shows as "0.20".
                HV20 = greeks.HV_W4 == long.MinValue ? "0" : string.Format("{0:F" + Common.frac_IV + "}", Math.Round(greeks.HV_W4 / (decimal)10000000000, Common.frac_IV));
                IV = greeks.ImpVol == long.MinValue ? "0" : string.Format("{0:F" + Common.frac_IV + "}", Math.Round(greeks.ImpVol / (decimal)10000000000, Common.frac_IV));
                BIV = greeks.BIV == long.MinValue ? "0" : string.Format("{0:F" + Common.frac_IV + "}", Math.Round(greeks.BIV / (decimal)10000000000, Common.frac_IV));
                SIV = greeks.SIV == long.MinValue ? "0" : string.Format("{0:F" + Common.frac_IV + "}", Math.Round(greeks.SIV / (decimal)10000000000, Common.frac_IV));
                PIV = greeks.PreImpVol == long.MinValue ? "0" : string.Format("{0:F" + Common.frac_IV + "}", Math.Round(greeks.PreImpVol / (decimal)10000000000, Common.frac_IV));

                // Delta is divided by a further 100. A raw 5000000000 becomes 0.5, then 0.005,
                // shown as "0.0050" when frac_Delta is 4.
                Delta = greeks.Delta == long.MinValue ? "0" : string.Format("{0:F" + Common.frac_Delta + "}", Math.Round(greeks.Delta / (decimal)10000000000 / (decimal)100, Common.frac_Delta));
                Gamma = greeks.Gamma == long.MinValue ? "0" : string.Format("{0:F" + Common.frac_Gamma + "}", Math.Round(greeks.Gamma / (decimal)10000000000, Common.frac_Gamma));
                Theta = greeks.Theta == long.MinValue ? "0" : string.Format("{0:F" + Common.frac_Theta + "}", Math.Round(greeks.Theta / (decimal)10000000000, Common.frac_Theta));
                Vega = greeks.Vega == long.MinValue ? "0" : string.Format("{0:F" + Common.frac_Vega + "}", Math.Round(greeks.Vega / (decimal)10000000000, Common.frac_Vega));
                Rho = greeks.Rho == long.MinValue ? "0" : string.Format("{0:F" + Common.frac_Rho + "}", Math.Round(greeks.Rho / (decimal)10000000000, Common.frac_Rho));
                // The theoretical value keeps full precision here and is rounded only once the
                // tick size is known. An empty string means there is none and leaves Theory empty.
                Theory_Original = greeks.TheoVal == long.MinValue ? "" : ((decimal)greeks.TheoVal / (decimal)10000000000).ToString();
                if (greeks.Margin != long.MinValue)
                {
                    ((decimal)greeks.Margin / (decimal)10000000000).ToString();
                }

                // Rounds the theoretical value to as many decimals as the instrument's tick size
                // has. A TickSize of "0.05" gives the string "0.05", so decimals = 4 - 1 - 1 = 2,
                // and 12.345 becomes "12.35" because midpoints round away from zero. A TickSize
                // that does not parse as a double gives 0 decimals.
                if (Theory_Original != "")
                {
                    var info = Util.GetInstrumentInfo(greeks.Symbol);
                    double tickSize = 0;
                    int decimals = -1;
                    if (double.TryParse(info.TickSize, out tickSize))
                    {
                        string s = tickSize.ToString();
                        decimals = s.Length - s.IndexOf('.') - 1;
                    }
                    else
                    {
                        decimals = 0;
                    }
                    Theory = string.Format("{0:F" + decimals + "}", Math.Round(decimal.Parse(Theory_Original), decimals, MidpointRounding.AwayFromZero));
                }

                // Index loop over the shared collection. Each row has its own try, so a failing
                // row is logged and the remaining rows are still updated.
                for (int idx = 0; idx < Common.positionDatas2.Count; idx++)
                {
                    try
                    {
                        PositionData pd = Common.positionDatas2[idx];
                        if (pd.Symbol == greeks.Symbol)
                        {
                            // Only the first Greeks object is attached to a row. Later callbacks
                            // change the displayed strings but not this reference, which
                            // UseQuoteDataGreeks checks for null.
                            if (pd.QuoteDataGreeks == null)
                            {
                                pd.QuoteDataGreeks = QuoteData;
                            }
                            pd.HV20 = HV20;
                            pd.IV = IV;
                            pd.BIV = BIV;
                            pd.SIV = SIV;
                            pd.PIV = PIV;
                            // Symbols starting with "TC.F." always show a Delta of 1 in the
                            // configured format, for example "1.0000" with 4 digits, whatever the
                            // quote carries.
                            if (greeks.Symbol.StartsWith("TC.F."))
                            {
                                pd.Delta = string.Format("{0:F" + Common.frac_Delta + "}", 1);
                            }
                            else
                            {
                                pd.Delta = Delta;
                            }
                            pd.Gamma = Gamma;
                            pd.Theta = Theta;
                            pd.Vega = Vega;
                            pd.Rho = Rho;
                            pd.Theory = Theory;
                        }
                    }
                    catch (Exception er)
                    {
                        Func.SystemLogger(LogStatus.ERROR, this, er.Message + Environment.NewLine + er.StackTrace);
                    }
                }
            }
            catch (Exception er)
            {
                Func.SystemLogger(LogStatus.ERROR, this, er.Message + Environment.NewLine + er.StackTrace);
            }
        }

        private void SendTotalPLToMargin(string broker_acc)
        {

        }

        private void CalculatePL(PositionData data)
        {
        }

        /// <summary>
        /// Sums the DayPL of the account's shown rows that still hold a long or short quantity;
        /// broker_acc has the form "BrokerID-Account". When more than one margin row matches the
        /// account, each margin row adds the rows of its own currency. Otherwise rows are converted
        /// into the one margin currency. Any exception is logged and the result is 0.
        /// </summary>
        private decimal CountTotalPL(string broker_acc)
        {
            try
            {
                decimal totalPL = new decimal(0);
                int marginDatasCount = 0;
                // Counts the account's margin rows first, because the count decides between the
                // per-currency sum below and the single-currency conversion further down.
                foreach (MarginData du in Common.marginData)
                {
                    if (du.BrokerID + "-" + du.Account == broker_acc)
                    {
                        marginDatasCount += 1;
                    }
                }

                // Example with two margin rows, TWD and USD: TWD positions are added under the TWD
                // row and USD positions under the USD row, and both end up in one total. A
                // position whose currency matches no margin row adds nothing on this path.
                if (marginDatasCount > 1)
                {
                    foreach (MarginData du in Common.marginData)
                    {
                        if (du.BrokerID + "-" + du.Account == broker_acc)
                        {
                            string marginCurrency = du.CurrencyToClient;
                            foreach (PositionData pd in Common.positionDatas2)
                            {
                                if (pd.BrokerID + "-" + pd.Account == broker_acc)
                                {
                                    if (pd.CurrencyToClient == marginCurrency)
                                    {
                                        if (pd.SumLongQty != 0 || pd.SumShortQty != 0)
                                        {
                                            if (pd.IsShow)
                                            {
                                                decimal dayPL = pd.DayPL;
                                                string exRate = Util.GetCurrencyExchangeRate(pd.CurrencyToClient + "/" + marginCurrency);
                                                if (marginCurrency != pd.CurrencyToClient)
                                                {
                                                    decimal decimal_exRate = new decimal(0);
                                                    if (decimal.TryParse(exRate, out decimal_exRate))
                                                    {
                                                        dayPL = dayPL * decimal_exRate;
                                                    }
                                                }
                                                totalPL += dayPL;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    return totalPL;
                }

                // The currency of the last matching margin row becomes the target for conversion.
                string temp_currency = "";
                foreach (MarginData du in Common.marginData)
                {
                    if (du.BrokerID + "-" + du.Account == broker_acc)
                    {
                        temp_currency = du.CurrencyToClient;
                    }
                }
                foreach (PositionData pd in Common.positionDatas2)
                {
                    if (pd.BrokerID + "-" + pd.Account == broker_acc)
                    {
                        if (pd.SumLongQty != 0 || pd.SumShortQty != 0)
                        {
                            if (pd.IsShow)
                            {
                                decimal dayPL = pd.DayPL;
                                // The rate is looked up under "PositionCurrency/MarginCurrency".
                                // For a USD row with TWD margin and a rate of "30.5", a DayPL of
                                // 100 adds 3050. If the rate string does not parse, the
                                // unconverted DayPL is added.
                                string exRate = Util.GetCurrencyExchangeRate(pd.CurrencyToClient + "/" + temp_currency);
                                if (temp_currency != pd.CurrencyToClient)
                                {
                                    decimal decimal_exRate = new decimal(0);
                                    if (decimal.TryParse(exRate, out decimal_exRate))
                                    {
                                        dayPL = dayPL * decimal_exRate;
                                    }
                                }
                                totalPL += dayPL;
                            }
                        }
                    }
                }

                return totalPL;
            }
            catch (Exception er)
            {
                Func.SystemLogger(LogStatus.ERROR, this, er.Message + Environment.NewLine + er.StackTrace);
                return new decimal(0);
            }
        }

        /// <summary>
        /// Asks the framework to reload position data and disables the button until the reload-OK
        /// message or the 10-second timeout re-enables it. The timer is created only if none is
        /// pending, so repeated clicks do not start extra timers.
        /// </summary>
        private void btn_reload_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Func.SendMessage(this, MessageType.Command, "", "ReloadPositionData");
                btn_reload.IsEnabled = false;
                btn_reload.Content = Func.GetResource("PositionReport.k003", "Reloading...").ToString();
                if (reloadTimer == null)
                {
                    reloadTimer = new System.Threading.Timer(new TimerCallback(ReloadTimeOut), null, 10 * 1000, 0);
                }
            }
            catch (Exception er)
            {
                Func.SystemLogger(LogStatus.ERROR, this, er.Message + Environment.NewLine + er.StackTrace);
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread when no reload confirmation has arrived within 10 seconds.
        /// It drops the timer so a later reload can start a new one, then shows the timeout dialog.
        /// </summary>
        private void ReloadTimeOut(Object state)
        {
            try
            {
                if (reloadTimer != null)
                {
                    reloadTimer.Dispose();
                    reloadTimer = null;
                }
                ShowQueryFaileMessageWindow((int)PositionResult.QUERY_TIMEOUT);
            }
            catch (Exception er)
            {
                Func.SystemLogger(LogStatus.ERROR, this, er.Message + Environment.NewLine + er.StackTrace);
            }

        }

        /// <summary>
        /// Marshals to the dispatcher because callers include the timer callback, which is not on
        /// the UI thread. The dialog is modal, so the reload button and loading overlay are reset
        /// only after the user closes it.
        /// </summary>
        private void ShowQueryFaileMessageWindow(int msg_type)
        {
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() =>
            {
                try
                {
                    new DialogWindow(msg_type) { Owner = Application.Current.MainWindow }.ShowDialog();
                    btn_reload.IsEnabled = true;
                    btn_reload.Content = Func.GetResource("Margin.k26", "Reload").ToString();
                    this.border_loading.Visibility = Visibility.Collapsed;
                }
                catch (Exception er)
                {
                    Func.SystemLogger(LogStatus.ERROR, this, er.Message + Environment.NewLine + er.StackTrace);
                }
            }));
        }

        /// <summary>
        /// Opens the grouping dialog, reusing the existing SetGroupWindow when there is one.
        /// Clearing parent_report and setting parent_position2 points that shared window at this
        /// control before it is shown again.
        /// </summary>
        private void btn_group_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (SetGroupWindow.self == null)
                {
                    new SetGroupWindow((int)WindowType.PositionReport) { Owner = Prop.MainWindow, parent_position2 = this }.ShowDialog();
                }
                else
                {
                    SetGroupWindow.self.parent_report = null;
                    SetGroupWindow.self.parent_position2 = this;
                    SetGroupWindow.self.ShowDialog();
                }
            }
            catch (Exception er)
            {
                Func.SystemLogger(LogStatus.ERROR, this, er.Message + Environment.NewLine + er.StackTrace);
            }
        }

        /// <summary>
        /// Asks for confirmation and, only on an explicit OK, closes every row currently in the
        /// grid. myDataGrid.Items goes through the view, so rows hidden by the filter are not
        /// closed.
        /// </summary>
        private void btn_allclose_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                DialogWindow dialog = new DialogWindow(false);
                dialog.Owner = Application.Current.MainWindow;
                dialog.Width = 320;
                dialog.Height = 180;
                dialog.txtBlock1.Text = Func.GetResource("OrderManager.DialogWindow.k04", "") + Environment.NewLine + Func.GetResource("OrderManager.DialogWindow.k05", "") + Environment.NewLine + Func.GetResource("OrderManager.DialogWindow.k06", "");
                dialog.ShowDialog();
                if (dialog.DialogResult.HasValue)
                {
                    if ((bool)dialog.DialogResult == true)
                    {
                        // Copies the rows into a list first, so the loop does not enumerate the
                        // grid's item collection while closing positions may change it.
                        List<PositionData> list_data = myDataGrid.Items.Cast<PositionData>().ToList();
                        // Positions close one after another on the UI thread. Each failure is
                        // logged on its own and does not stop the others.
                        list_data.ForEach((data) =>
                        {
                            try
                            {
                                ClosePosition(data);
                            }
                            catch (Exception er)
                            {
                                Func.SystemLogger(LogStatus.ERROR, this, er.Message + Environment.NewLine + er.StackTrace);
                            }
                        });
                    }
                }
            }
            catch (Exception er)
            {
                Func.SystemLogger(LogStatus.ERROR, this, er.Message + Environment.NewLine + er.StackTrace);
            }
        }

        /// <summary>
        /// Opens the close-position dialog for the selected row. Its owner is the window that hosts
        /// this control, or the main window when the control is not in a window.
        /// </summary>
        private void btn_close_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                PositionData data = myDataGrid.SelectedItem as PositionData;
                ClosePositionWindow closePositionWindow = new ClosePositionWindow(data);
                var window = Window.GetWindow(this);
                if (window == null)
                {
                    closePositionWindow.Owner = System.Windows.Application.Current.MainWindow;
                }
                else
                {
                    closePositionWindow.Owner = window;
                }
                closePositionWindow.ShowDialog();
            }
            catch (Exception er)
            {
                Func.SystemLogger(LogStatus.ERROR, this, er.Message + Environment.NewLine + er.StackTrace);
            }
        }

        /// <summary>
        /// Closes one position at the given price_type, or at a type the broker offers when
        /// price_type is 0. The broker's order-type string for the symbol decides in that order of
        /// preference: "MARKET", then "5LVLMKT", then "BST". If none of these is offered, the user
        /// sees an unsupported-type dialog and nothing is sent. Stock symbols ("TC.S.") close their
        /// long available quantity; other symbols send one order per side that has quantity.
        /// </summary>
        private void ClosePosition(PositionData pdata, int price_type = 0, int tick = 0)
        {
            try
            {
                Func.SystemLogger(LogStatus.DEBUG, this, "[ClosePosition] brokerid=" + pdata.BrokerID + " account=" + pdata.Account + " symbol=" + pdata.Symbol + " GetOrderTypeMatrix start...");
                // The returned string is upper-cased before the substring tests, so lower-case
                // entries also match.
                string orderTypeMatrix = ToggleButtons.TradeAPI.GetOrderTypeMatrix(pdata.BrokerID, pdata.Account, pdata.Symbol, 0).ToUpper();
                Func.SystemLogger(LogStatus.DEBUG, this, "[ClosePosition] brokerid=" + pdata.BrokerID + " account=" + pdata.Account + " symbol=" + pdata.Symbol + " GetOrderTypeMatrix=" + orderTypeMatrix);
                orderTypeMatrix = orderTypeMatrix.ToUpper();
                int new_price_type = price_type;
                // The chosen DealPriceType is passed on as an int, and the order builders switch
                // on that integer, so the case that handles it depends on the enum's numeric
                // value.
                if (price_type == 0)
                {
                    if (orderTypeMatrix.Contains("MARKET"))
                    {
                        new_price_type = (int)DealPriceType.Market;
                    }
                    else if (orderTypeMatrix.Contains("5LVLMKT"))
                    {
                        new_price_type = (int)DealPriceType.FiveLevelMarket;
                    }
                    else if (orderTypeMatrix.Contains("BST"))
                    {
                        new_price_type = (int)DealPriceType.BST;
                    }
                    else
                    {
                        Func.SystemLogger(LogStatus.DEBUG, this, pdata.Symbol + " 平倉支援單別找不到 OrderTypeMatrix=" + orderTypeMatrix);
                        string symbol_name = Util.GetSymbolName(pdata.Symbol);
                        DialogWindow window = new DialogWindow(6) { Owner = Prop.MainWindow };
                        window.text1.Text = Func.GetResource("CloseAllPosition.k11", "Order type not support").ToString() +
                            Environment.NewLine + "(" + symbol_name + ")";
                        window.ShowDialog();
                        return;
                    }
                }
                // For stocks only a long quantity is closed: Qty and LongAvailable must both be
                // positive, and the row's own Side is passed through.
                if (pdata.Symbol.StartsWith("TC.S."))//證券
                {
                    if (pdata.Qty > 0 && pdata.LongAvailable > 0)
                    {
                        int qty = pdata.LongAvailable;
                        int side = pdata.Side;
                        CloseStockPosition(pdata, Math.Abs(qty), side, new_price_type, tick);
                    }
                    else
                    {
                        Func.SystemLogger(LogStatus.DEBUG, this, pdata.Symbol + " 不可平倉 Qty=" + pdata.Qty + " LongAvailable=" + pdata.LongAvailable);
                    }
                }
                else//期貨或選擇權
                {
                    // Both blocks can run for one row. A row with LongAvailable 3 and
                    // ShortAvailable 2 sends a sell of 3 (side 1), then a buy of 2 (side 2).
                    if (pdata.LongAvailable > 0)
                    {
                        int qty = pdata.LongAvailable;
                        int side = 1;
                        CloseFutureOptionPosition(pdata, qty, side, new_price_type, tick);
                    }

                    if (pdata.ShortAvailable > 0)
                    {
                        int qty = pdata.ShortAvailable;
                        int side = 2;
                        CloseFutureOptionPosition(pdata, qty, side, new_price_type, tick);
                    }
                }
            }
            catch (Exception er)
            {
                Func.SystemLogger(LogStatus.ERROR, this, er.Message + Environment.NewLine + er.StackTrace);
            }
        }

        /// <summary>
        /// Builds a stock order object from the row and sends it through ToggleButtons.TradeAPI, or
        /// passes it to the framework as a data-object message when that API is null. price_type
        /// selects OrderType, TimeInForce and Price. Position side 1 becomes order side 2 ("Sell")
        /// and side 2 becomes order side 1 ("Buy"). A negative return code shows the mapped error
        /// text in a dialog.
        /// </summary>
        private void CloseStockPosition(PositionData pdata, int qty, int side, int price_type, int tick)
        {
            try
            {
                string account = pdata.Account;
                string product = pdata.Product;
                string brokerID = pdata.BrokerID;
                // Creates the COM order object from its class id; the fields are filled in below.
                TCTradeWrapperAPILib.NOPStock data = (TCTradeWrapperAPILib.NOPStock)Activator.CreateInstance(
                    Type.GetTypeFromCLSID(new Guid("26A9FCF9-93E2-486F-8139-A3D2772957B9")));
                data.Symbol = pdata.Symbol;
                data.BrokerID = brokerID;
                data.Account = account;
                data.OrderQty = Convert.ToInt32(qty);
                data.Strategy = Func.GetResource("CancelPositionStrategy", "Close Position").ToString();
                data.UserKey1 = Member.MemberID;
                data.UserKey3 = "OrderTicket";
                // No case sets OrderType, TimeInForce or Price for a value outside 0 to 4, so
                // those keep whatever the new object starts with.
                switch (price_type)
                {
                    case 0:
                        data.OrderType = 1;
                        data.TimeInForce = 2;
                        data.Price = "0";  //整數字串
                        break;
                    // Case 1 is a limit order at the opposite quote: selling a long (side 1) is
                    // priced at Bid, buying back at Ask. The price is converted to the trade
                    // format by Util.ConvertToTrade.
                    case 1:
                        data.OrderType = 2;
                        data.TimeInForce = 1;
                        if (side == 1)
                        {
                            data.Price = Util.ConvertToTrade(pdata.Symbol, pdata.Bid).ToString();
                        }
                        else
                        {
                            data.Price = Util.ConvertToTrade(pdata.Symbol, pdata.Ask).ToString();
                        }
                        break;
                    // Case 2 is a limit order offset from the last trading price by tick steps:
                    // down when selling, up when buying. With tick 2, a sell is priced two ticks
                    // lower. If TradingPrice does not parse, TryParse leaves 0 as the base.
                    case 2:
                        data.OrderType = 2;
                        data.TimeInForce = 1;
                        decimal trading_price = new decimal(0);
                        decimal.TryParse(pdata.TradingPrice, out trading_price);
                        if (side == 1)
                        {
                            trading_price = Util.GetPriceByTick(pdata.Symbol, trading_price, 0 - tick);
                        }
                        else
                        {
                            trading_price = Util.GetPriceByTick(pdata.Symbol, trading_price, 0 + tick);
                        }
                        data.Price = Util.ConvertToTrade(pdata.Symbol, trading_price.ToString()).ToString();
                        break;
                    case 3:
                        data.OrderType = 22;
                        data.TimeInForce = 2;
                        data.Price = "0";  //整數字串
                        break;
                    case 4:
                        data.OrderType = 20;
                        data.TimeInForce = 2;
                        data.Price = "0";  //整數字串
                        break;
                }

                string s = "";
                if (side == 1)
                {
                    data.Side = 2;
                    s = "Sell";
                }
                else if (side == 2)
                {
                    data.Side = 1;
                    s = "Buy";
                }
                s = s + " Qty=" + qty;
                // The message JSON reads, for example, {"MSG":"Sell Qty=5"} and is stored
                // unindented in UserKey2.
                JObject jo = new JObject();
                jo["MSG"] = s;
                data.UserKey2 = jo.ToString(Newtonsoft.Json.Formatting.None);
                if (ToggleButtons.TradeAPI != null)
                {
                    // Only the direct trade-API path checks the quantity: zero or less returns
                    // before NewOrder2 is called.
                    if (data.OrderQty <= 0)
                    {
                        return;
                    }
                    int nRetCode = ToggleButtons.TradeAPI.NewOrder2(8, data);
                    Func.SystemLogger(LogStatus.DEBUG, this, "[New Order]" +
                                                    "[Exchange]" + data.Exchange.ToString() +
                                                    "[Security]" + data.Security.ToString() +
                                                    "[Symbol]" + data.Symbol.ToString() +
                                                    "[BrokerID]" + data.BrokerID.ToString() +
                                                    "[Account]" + data.Account.ToString() +
                                                    "[OrderQty]" + data.OrderQty.ToString() +
                                                    "[UserKey1]" + data.UserKey1.ToString() +
                                                    "[UserKey2]" + data.UserKey2.ToString() +
                                                    "[Side]" + data.Side.ToString() +
                                                    "[OrderType]" + data.OrderType.ToString() +
                                                    "[Price]" + data.Price.ToString() +
                                                    "[StopPrice]" + data.StopPrice.ToString() +
                                                    "[TimeInForce]" + data.TimeInForce.ToString() +
                                                    "[ExtCommands]" + data.ExtCommands.ToString());
                    // A negative return code is turned into text by Util.GetNewOrderErrorMsg and
                    // shown modally with the symbol's name.
                    if (nRetCode < 0)
                    {
                        string symbol_name = Util.GetSymbolName(data.Symbol);
                        string msg = Util.GetNewOrderErrorMsg(nRetCode);
                        Func.SystemLogger(LogStatus.DEBUG, this, "[New Order] error message = " + msg + " symbol = " + data.Symbol);
                        DialogWindow dw = new DialogWindow(6) { Owner = Prop.MainWindow };
                        dw.text1.Text = msg + Environment.NewLine + "(" + symbol_name + ")";
                        dw.ShowDialog();
                    }
                }
                else
                {
                    Func.SendMessage(this, MessageType.DataObject, data, "Order.UserControl4_1.ClosePosition");
                }
            }
            catch (Exception er)
            {
                Func.SystemLogger(LogStatus.ERROR, this, er.Message + Environment.NewLine + er.StackTrace);
            }
        }

        /// <summary>
        /// Builds and sends a futures or options close order. Order type and time-in-force come
        /// from price_type as in CloseStockPosition, except that case 0 picks the time-in-force
        /// from what the broker lists for "MARKET". The quantity is checked against nLong, the
        /// amount this order may close: anything above it goes into a second order with a different
        /// PositionEffect. Orders go out only when ToggleButtons.TradeAPI is set and the quantity
        /// is positive.
        /// </summary>
        private void CloseFutureOptionPosition(PositionData pdata, int qty, int side, int price_type, int tick)
        {
            try
            {
                string account = pdata.Account;
                string product = pdata.Product;
                string brokerID = pdata.BrokerID;
                TCTradeWrapperAPILib.NOPFutOpt data = (TCTradeWrapperAPILib.NOPFutOpt)Activator.CreateInstance(
                    Type.GetTypeFromCLSID(new Guid("FD1350F3-7D1B-4DAF-840F-B7BF6DE06607")));
                data.Symbol = pdata.Symbol;
                data.BrokerID = brokerID;
                data.Account = account;
                data.Strategy = Func.GetResource("CancelPositionStrategy", "Close Position").ToString();
                data.UserKey1 = Member.MemberID;
                data.UserKey3 = "OrderTicket";

                switch (price_type)
                {
                    case 0:
                        data.OrderType = 1;
                        Func.SystemLogger(LogStatus.DEBUG, this, "[CloseFutureOptionPosition] brokerid=" + brokerID + " account=" + account + " symbol=" + data.Symbol + " GetOrderTypeMatrix start...");
                        // The matrix string holds entries separated by ';', each of the form
                        // "KEY:VALUE1,VALUE2". For example, "MARKET:IOC,FOK;LIMIT:ROD" stores
                        // ["IOC","FOK"] under "MARKET" and ["ROD"] under "LIMIT" in the shared
                        // ToggleButtons dictionary. This replaces earlier lists for those keys and
                        // leaves other keys as they were.
                        string orderTypeMatrix = ToggleButtons.TradeAPI.GetOrderTypeMatrix(brokerID, account, data.Symbol, 0);
                        Func.SystemLogger(LogStatus.DEBUG, this, "[CloseFutureOptionPosition] brokerid=" + brokerID + " account=" + account + " symbol=" + data.Symbol + " GetOrderTypeMatrix=" + orderTypeMatrix);
                        string[] list1 = orderTypeMatrix.Split(';');
                        foreach (string list11 in list1)
                        {
                            if (list11 != "")
                            {
                                // Each non-empty entry needs a colon. Without one, list2[1]
                                // throws, the outer catch logs it and no order is sent.
                                string[] list2 = list11.Split(':');
                                List<string> list21 = list2[1].Split(',').ToList();
                                ToggleButtons.dict_orderTypeMatrix[list2[0]] = list21;
                            }
                        }

                        // ROD is preferred, then IOC, then FOK, so a list of ["IOC","FOK"] gives
                        // TimeInForce 2. If "MARKET" is absent or lists none of these, TimeInForce
                        // is not set here.
                        if (ToggleButtons.dict_orderTypeMatrix.ContainsKey("MARKET"))
                        {
                            List<string> list = ToggleButtons.dict_orderTypeMatrix["MARKET"];
                            if (list.Contains("ROD"))
                            {
                                data.TimeInForce = 1;
                            }
                            else if (list.Contains("IOC"))
                            {
                                data.TimeInForce = 2;
                            }
                            else if (list.Contains("FOK"))
                            {
                                data.TimeInForce = 3;
                            }
                        }

                        data.Price = "0"; //整數字串
                        break;
                    case 1:
                        data.OrderType = 2;
                        data.TimeInForce = 1;
                        if (side == 1)
                        {
                            data.Price = Util.ConvertToTrade(pdata.Symbol, pdata.Bid).ToString();
                        }
                        else
                        {
                            data.Price = Util.ConvertToTrade(pdata.Symbol, pdata.Ask).ToString();
                        }
                        break;
                    case 2:
                        data.OrderType = 2;
                        data.TimeInForce = 1;
                        decimal trading_price = new decimal(0);
                        decimal.TryParse(pdata.TradingPrice, out trading_price);
                        if (side == 1)
                        {
                            trading_price = Util.GetPriceByTick(pdata.Symbol, trading_price, 0 - tick);
                        }
                        else
                        {
                            trading_price = Util.GetPriceByTick(pdata.Symbol, trading_price, 0 + tick);
                        }
                        data.Price = Util.ConvertToTrade(pdata.Symbol, trading_price.ToString()).ToString();
                        break;
                    case 3:
                        data.OrderType = 22;
                        data.TimeInForce = 2;
                        data.Price = "0";  //整數字串
                        break;
                    case 4:
                        data.OrderType = 20;
                        data.TimeInForce = 2;
                        data.Price = "0";  //整數字串
                        break;
                }

                {
                    string s = "";
                    // The order side is the opposite of the position side. The JSON in UserKey2
                    // records it with the requested quantity, for example {"MSG":"Buy Qty=8"}.
                    if (side == 1)
                    {
                        data.Side = 2;
                        s = "Sell";
                    }
                    else if (side == 2)
                    {
                        data.Side = 1;
                        s = "Buy";
                    }
                    s = s + " Qty=" + qty;
                    JObject jo = new JObject();
                    jo["MSG"] = s;
                    data.UserKey2 = jo.ToString(Newtonsoft.Json.Formatting.None);
                    {
                        int nLong = 0;
                        // nLong is how much this order may close. For side 2 with ShortAvailable 8
                        // and Covered 3, nLong is 5. For side 1 it is LongAvailable, which equals
                        // the quantity ClosePosition passes, so that side takes the single-order
                        // branch.
                        if (side == 1)
                        {
                            nLong = pdata.LongAvailable;
                        }
                        else
                        {
                            nLong = pdata.ShortAvailable - pdata.Covered;
                        }
                        // When the request exceeds nLong, two orders go out: first nLong with
                        // PositionEffect 4, then qty - nLong with PositionEffect 11. With qty 8
                        // and nLong 5 that is 5, then 3. A zero-sized first part is skipped by the
                        // OrderQty > 0 check.
                        if (qty > nLong)//先平再開
                        {
                            data.PositionEffect = 4;
                            data.OrderQty = nLong;
                            data.SlicedType = 0;
                            data.DiscloseQty = 0;
                            // For symbols starting with "TC.O.SSE", large orders are sliced. Price
                            // types 1 and 2 disclose 10 at a time once OrderQty exceeds 10; other
                            // types disclose 5 once it exceeds 5. An order of 23 at price_type 1
                            // gets SlicedType 1 and DiscloseQty 10, while an order of 4 stays
                            // unsliced.
                            if (data.Symbol.StartsWith("TC.O.SSE"))//滬深300 ETF選擇權
                            {
                                if (price_type == 1 || price_type == 2)
                                {
                                    if (data.OrderQty > 10)
                                    {
                                        data.SlicedType = 1;
                                        data.DiscloseQty = 10;
                                    }
                                }
                                else
                                {
                                    if (data.OrderQty > 5)
                                    {
                                        data.SlicedType = 1;
                                        data.DiscloseQty = 5;
                                    }
                                }
                            }
                            if (ToggleButtons.TradeAPI != null)
                            {
                                if (data.OrderQty > 0)
                                {
                                    int nRetCode = ToggleButtons.TradeAPI.NewOrder2(9, data);
                                    Func.SystemLogger(LogStatus.DEBUG, this, "[New Order]" +
                                                        " ●[Symbol]" + data.Symbol.ToString() +
                                                        " ●[BrokerID]" + data.BrokerID.ToString() +
                                                        " ●[Account]" + data.Account.ToString() +
                                                        " ●[OrderQty]" + data.OrderQty.ToString() +
                                                        " ●[UserKey1]" + data.UserKey1.ToString() +
                                                        " ●[UserKey2]" + data.UserKey2.ToString() +
                                                        " ●[UserKey3]" + data.UserKey3.ToString() +
                                                        " ●[Side]" + data.Side.ToString() +
                                                        " ●[OrderType]" + data.OrderType.ToString() +
                                                        " ●[PositionEffect]" + data.PositionEffect.ToString() +
                                                        " ●[TimeInForce]" + data.TimeInForce.ToString() +
                                                        " ●[Price]" + data.Price.ToString() +
                                                        " ●[ChasePrice]" + data.ChasePrice.ToString() +
                                                        " ●[StopPrice]" + data.StopPrice.ToString() +
                                                        " ●[TouchPrice]" + data.TouchPrice.ToString() +
                                                        " ●[TouchField]" + data.TouchField.ToString() +
                                                        " ●[TouchCondition]" + data.TouchCondition.ToString() +
                                                        " ●[GroupType]" + data.GroupType.ToString() +
                                                        " ●[GroupID]" + data.GroupID.ToString() +
                                                        " ●[ExtCommands]" + data.ExtCommands.ToString() +
                                                        " ●[Synthetic]" + data.Synthetic.ToString() +
                                                        "");
                                    if (nRetCode < 0)
                                    {
                                        ShowNewOrderError(nRetCode, data.Symbol);
                                    }
                                }
                            }
                            // The same object is reused for the second order, so the slicing
                            // fields are reset and decided again for the smaller remainder.
                            data.PositionEffect = 11;
                            data.OrderQty = qty - nLong;
                            data.SlicedType = 0;
                            data.DiscloseQty = 0;
                            if (data.Symbol.StartsWith("TC.O.SSE"))//滬深300 ETF選擇權
                            {
                                if (price_type == 1 || price_type == 2)
                                {
                                    if (data.OrderQty > 10)
                                    {
                                        data.SlicedType = 1;
                                        data.DiscloseQty = 10;
                                    }
                                }
                                else
                                {
                                    if (data.OrderQty > 5)
                                    {
                                        data.SlicedType = 1;
                                        data.DiscloseQty = 5;
                                    }
                                }
                            }
                            if (ToggleButtons.TradeAPI != null)
                            {
                                if (data.OrderQty > 0)
                                {
                                    int nRetCode = ToggleButtons.TradeAPI.NewOrder2(9, data);
                                    Func.SystemLogger(LogStatus.DEBUG, this, "[New Order]" +
                                                        " ●[Symbol]" + data.Symbol.ToString() +
                                                        " ●[BrokerID]" + data.BrokerID.ToString() +
                                                        " ●[Account]" + data.Account.ToString() +
                                                        " ●[OrderQty]" + data.OrderQty.ToString() +
                                                        " ●[UserKey1]" + data.UserKey1.ToString() +
                                                        " ●[UserKey2]" + data.UserKey2.ToString() +
                                                        " ●[UserKey3]" + data.UserKey3.ToString() +
                                                        " ●[Side]" + data.Side.ToString() +
                                                        " ●[OrderType]" + data.OrderType.ToString() +
                                                        " ●[PositionEffect]" + data.PositionEffect.ToString() +
                                                        " ●[TimeInForce]" + data.TimeInForce.ToString() +
                                                        " ●[Price]" + data.Price.ToString() +
                                                        " ●[ChasePrice]" + data.ChasePrice.ToString() +
                                                        " ●[StopPrice]" + data.StopPrice.ToString() +
                                                        " ●[TouchPrice]" + data.TouchPrice.ToString() +
                                                        " ●[TouchField]" + data.TouchField.ToString() +
                                                        " ●[TouchCondition]" + data.TouchCondition.ToString() +
                                                        " ●[GroupType]" + data.GroupType.ToString() +
                                                        " ●[GroupID]" + data.GroupID.ToString() +
                                                        " ●[ExtCommands]" + data.ExtCommands.ToString() +
                                                        " ●[Synthetic]" + data.Synthetic.ToString() +
                                                        "");
                                    if (nRetCode < 0)
                                    {
                                        ShowNewOrderError(nRetCode, data.Symbol);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // When the request fits within nLong, one order for the whole quantity
                            // goes out with PositionEffect 4, sliced by the same rule.
                            data.PositionEffect = 4;
                            data.OrderQty = qty;
                            data.SlicedType = 0;
                            data.DiscloseQty = 0;
                            if (data.Symbol.StartsWith("TC.O.SSE"))//滬深300 ETF選擇權
                            {
                                if (price_type == 1 || price_type == 2)
                                {
                                    if (data.OrderQty > 10)
                                    {
                                        data.SlicedType = 1;
                                        data.DiscloseQty = 10;
                                    }
                                }
                                else
                                {
                                    if (data.OrderQty > 5)
                                    {
                                        data.SlicedType = 1;
                                        data.DiscloseQty = 5;
                                    }
                                }
                            }
                            if (ToggleButtons.TradeAPI != null)
                            {
                                if (data.OrderQty > 0)
                                {
                                    int nRetCode = ToggleButtons.TradeAPI.NewOrder2(9, data);
                                    Func.SystemLogger(LogStatus.DEBUG, this, "[New Order]" +
                                                        " ●[Symbol]" + data.Symbol.ToString() +
                                                        " ●[BrokerID]" + data.BrokerID.ToString() +
                                                        " ●[Account]" + data.Account.ToString() +
                                                        " ●[OrderQty]" + data.OrderQty.ToString() +
                                                        " ●[UserKey1]" + data.UserKey1.ToString() +
                                                        " ●[UserKey2]" + data.UserKey2.ToString() +
                                                        " ●[UserKey3]" + data.UserKey3.ToString() +
                                                        " ●[Side]" + data.Side.ToString() +
                                                        " ●[OrderType]" + data.OrderType.ToString() +
                                                        " ●[PositionEffect]" + data.PositionEffect.ToString() +
                                                        " ●[TimeInForce]" + data.TimeInForce.ToString() +
                                                        " ●[Price]" + data.Price.ToString() +
                                                        " ●[ChasePrice]" + data.ChasePrice.ToString() +
                                                        " ●[StopPrice]" + data.StopPrice.ToString() +
                                                        " ●[TouchPrice]" + data.TouchPrice.ToString() +
                                                        " ●[TouchField]" + data.TouchField.ToString() +
                                                        " ●[TouchCondition]" + data.TouchCondition.ToString() +
                                                        " ●[GroupType]" + data.GroupType.ToString() +
                                                        " ●[GroupID]" + data.GroupID.ToString() +
                                                        " ●[ExtCommands]" + data.ExtCommands.ToString() +
                                                        " ●[Synthetic]" + data.Synthetic.ToString() +
                                                        "");
                                    if (nRetCode < 0)
                                    {
                                        ShowNewOrderError(nRetCode, data.Symbol);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception er)
            {
                Func.SystemLogger(LogStatus.ERROR, this, er.Message + Environment.NewLine + er.StackTrace);
            }
        }

        /// <summary>
        /// Replays the stored Greeks for a row that has none attached yet. OnQuoteGreeks then
        /// updates every row with that symbol, not just pd. The SecurityType passed along comes
        /// from the symbol prefix: "TC.S." gives 1, "TC.F." gives 2, "TC.O." gives 3, anything else
        /// 0.
        /// </summary>
        private void UseQuoteDataGreeks(PositionData pd)
        {
            try
            {
                if (pd.QuoteDataGreeks == null)
                {
                    if (dict_quoteDataGreeks.ContainsKey(pd.Symbol))
                    {
                        int SecurityType = 0;
                        if (pd.Symbol.StartsWith("TC.S."))
                        {
                            SecurityType = 1;
                        }
                        else if (pd.Symbol.StartsWith("TC.F."))
                        {
                            SecurityType = 2;
                        }
                        else if (pd.Symbol.StartsWith("TC.O."))
                        {
                            SecurityType = 3;
                        }
                        OnQuoteGreeks(dict_quoteDataGreeks[pd.Symbol], SecurityType);
                    }
                }
            }
            catch (Exception er)
            {
                Func.SystemLogger(LogStatus.ERROR, this, er.Message + Environment.NewLine + er.StackTrace);
            }
        }

        /// <summary>
        /// Same pattern for plain quotes: when the row has no quote attached and one is stored for
        /// its symbol, it goes to OnQuote with a type taken from the symbol prefix.
        /// </summary>
        private void UseQuoteData(PositionData pd)
        {
            try
            {
                if (pd.QuoteData == null)
                {
                    if (dict_quoteData.ContainsKey(pd.Symbol))
                    {
                        int SecurityType = 0;
                        if (pd.Symbol.StartsWith("TC.S."))
                        {
                            SecurityType = 1;
                        }
                        else if (pd.Symbol.StartsWith("TC.F."))
                        {
                            SecurityType = 2;
                        }
                        else if (pd.Symbol.StartsWith("TC.O."))
                        {
                            SecurityType = 3;
                        }
                        OnQuote(dict_quoteData[pd.Symbol], SecurityType);
                    }
                }
            }
            catch (Exception er)
            {
                Func.SystemLogger(LogStatus.ERROR, this, er.Message + Environment.NewLine + er.StackTrace);
            }
        }

        /// <summary>
        /// Installs the grid's filter predicate. The predicate reads the three filter lists each
        /// time it runs, not when it is installed, so later edits to the lists need only a view
        /// refresh.
        /// </summary>
        private void SetFilter(List<string> list_symbol = null)
        {
            // A symbol list given (TargetSymbolList, OrderManager_SetFilter) becomes the product
            // filter's selection; null keeps the current one.
            if (list_symbol != null)
            {
                list_filter_symbol.Clear();
                // For example, ["A","","A","B"] becomes ["A","B"].
                list_filter_symbol.AddRange(list_symbol.Where(symbol => symbol != "").Distinct());
            }
            if (view != null)
            {
                // Assigned through the dispatcher, so it runs on the UI thread that owns the view
                // whatever thread calls SetFilter. Setting Filter makes the view filter its rows
                // again.
                Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() =>
                {
                    try
                    {
                        view.Filter = (obj) =>
                        {
                            try
                            {
                                PositionData data = obj as PositionData;
                                // Rows of products the order manager hides (IsShow off) are not shown.
                                if (data == null || !data.IsShow)
                                {
                                    return false;
                                }

                                //3個條件(產品、帳戶、幣別)之間為 and 關係
                                //1個條件之中的過濾值為 or 關係

                                //產品過濾條件
                                bool containSymbol = false;
                                // An empty list means no restriction for that criterion, so
                                // unchecking every box in a popup shows all values rather than
                                // none. Example with symbols {A}, no accounts and currencies
                                // {USD}: rows of A in USD are shown for any account, while A in
                                // TWD and B in USD are hidden.
                                if (list_filter_symbol.Count > 0)
                                {
                                    if (list_filter_symbol.Contains(data.Symbol))
                                    {
                                        containSymbol = true;
                                    }
                                }
                                else
                                {
                                    containSymbol = true;
                                }

                                //帳號過濾條件
                                bool containAcc = false;
                                if (list_filter_brokerAcc.Count > 0)
                                {
                                    // Accounts are matched as "BrokerID-Account", the same key the
                                    // account popup stores.
                                    if (list_filter_brokerAcc.Contains(data.BrokerID + "-" + data.Account))
                                    {
                                        containAcc = true;
                                    }
                                }
                                else
                                {
                                    containAcc = true;
                                }

                                //幣別過濾條件
                                bool containCurrency = false;
                                if (list_filter_currency.Count > 0)
                                {
                                    if (list_filter_currency.Contains(data.CurrencyToClient))
                                    {
                                        containCurrency = true;
                                    }
                                }
                                else
                                {
                                    containCurrency = true;
                                }

                                if (containSymbol && containAcc && containCurrency)
                                {
                                    return true;
                                }
                                else
                                {
                                    return false;
                                }
                            }
                            catch (Exception er)
                            {
                                Func.SystemLogger(LogStatus.ERROR, this, er.Message + Environment.NewLine + er.StackTrace);
                                return false;
                            }
                        };
                    }
                    catch (Exception er)
                    {
                        Func.SystemLogger(LogStatus.ERROR, this, er.Message + Environment.NewLine + er.StackTrace);
                    }
                }));
            }
        }

        /// <summary>
        /// Any column drag saves the layout immediately. The layout restore detaches this handler,
        /// so restoring does not save partway.
        /// </summary>
        private void myDataGrid_ColumnDisplayIndexChanged(object sender, DataGridColumnEventArgs e)
        {
            SaveColumnSetting();
        }

        /// <summary>
        /// Entry point for framework messages. It compares the string form of Group against each
        /// known name and handles the first match. Exceptions, including a null MsgData where it is
        /// dereferenced, are logged and the message is dropped.
        /// </summary>
        public void OnFrameworkMessageEx(object sender, MessageType MsgType, object MsgData, object Group)
        {
            try
            {
                if (Group.ToString() == "OrderManager_ShowQueryPositionFailMsgWindow")
                {
                    int type = 0;
                    // A payload that is not an integer is ignored; otherwise the integer is passed
                    // on as the dialog type.
                    if (int.TryParse(MsgData.ToString(), out type))
                    {
                        ShowQueryFaileMessageWindow(type);
                    }
                }
                else if (Group.ToString() == "OrderManager_ShowLoadingPosition")
                {
                    // Shows the loading overlay with an animated GIF, loaded relative to the
                    // application's site of origin under Prop.AppDictionariesRPath.
                    this.border_loading.Visibility = Visibility.Visible;
                    string basePath = Prop.AppDictionariesRPath;
                    image_loading.GifSource = "pack://siteoforigin:,,,/" + basePath + "Images/loading.gif";
                }
                else if (Group.ToString() == "TCoreAPI_OnSymbolLookupUpdate")
                {
                    // After symbol lookup data arrives, fills in product names only for rows whose
                    // name is still empty.
                    foreach (PositionData pd in Common.positionDatas2)
                    {
                        if (pd.ProductName == "")
                        {
                            pd.ProductName = Util.GetSymbolName(pd.Symbol);
                        }
                    }
                }
                else if (Group.ToString() == "OrderManager_PositionReloadOK")
                {
                    // Reload confirmed: stops the timeout so no timeout dialog follows, then
                    // restores the reload button and hides the overlay.
                    if (reloadTimer != null)
                    {
                        reloadTimer.Dispose();
                        reloadTimer = null;
                    }
                    btn_reload.IsEnabled = true;
                    btn_reload.Content = Func.GetResource("PositionReport.k002", "Reload").ToString();
                    this.border_loading.Visibility = Visibility.Collapsed;
                }
                else if (Group.ToString() == "OrderManager_SetFilter")
                {
                    // An empty payload reinstalls the filter with the current product selection.
                    // Otherwise the comma-separated symbols replace it, so "A,B" becomes
                    // ["A","B"].
                    string send_value = MsgData.ToString();
                    if (send_value == "")
                    {
                        SetFilter();
                    }
                    else
                    {
                        List<string> list_symbol = send_value.Split(',').ToList();
                        SetFilter(list_symbol);
                    }
                }
                else if (Group.ToString() == "OrderManager_EnableAnalysisAll")
                {
                    // Only "1" turns the flag on; any other payload, including "true", turns it
                    // off.
                    string temp = MsgData.ToString();
                    sodata.EnableAnalysisAll = temp == "1" ? true : false;
                }
                else if (Group.ToString() == "OrderManager_RefreshPositionData" ||
                    Group.ToString() == "OrderManager_RefreshPositionData_Now" ||
                    Group.ToString() == "OrderManager_RefreshData")
                {
                    // With a groupID set, a message must carry exactly that id: for groupID "G1",
                    // the payloads "G2" and "" are ignored. With no groupID, every refresh message
                    // is accepted.
                    if (groupID != "")
                    {
                        if (MsgData == null || MsgData.ToString() == "")
                        {
                            return;
                        }
                        string s = MsgData.ToString();
                        if (s != groupID)
                        {
                            return;
                        }
                    }

                    // IsAnalysisAll ends up true only when at least one visible row has
                    // EnableAnalysis and every such row has IsAnalysis. The scan stops at the
                    // first enabled row that is not analysed. Rows without EnableAnalysis do not
                    // count either way.
                    sodata.IsAnalysisAll = false;
                    if (myDataGrid.Items.Count > 0)
                    {
                        bool isAnalysisAllTemp = true;
                        int enableAnalysisCountTemp = 0;
                        foreach (var item in myDataGrid.Items)
                        {
                            PositionData data = item as PositionData;
                            if (data.EnableAnalysis)
                            {
                                enableAnalysisCountTemp++;
                                if (!data.IsAnalysis)
                                {
                                    isAnalysisAllTemp = false;
                                    break;
                                }
                            }
                        }
                        if (enableAnalysisCountTemp > 0)
                        {
                            sodata.IsAnalysisAll = isAnalysisAllTemp;
                        }
                    }

                    // The refresh is scheduled through StartRefreshTimer instead of calling
                    // view.Refresh here, so bursts of messages produce one refresh.
                    if (view != null)
                    {
                        StartRefreshTimer();
                    }
                }
                else if (Group.ToString() == "OrderManager_ChangeProductType")
                {
                    // Sets the shared product type in ToggleButtons; a non-integer payload throws
                    // and is logged.
                    int type = int.Parse(MsgData.ToString());
                    ToggleButtons.productType = type;
                }
                else if (Group.ToString() == "OrderManager_PositionFreezeColumn")
                {
                    // The payload is the number of display columns to freeze; "3" freezes the
                    // first three.
                    myDataGrid.FrozenColumnCount = int.Parse(MsgData.ToString());
                }
                else if (Group.ToString() == "OrderManager_PositionColumnIndex")
                {
                    // The handler is detached during the restore so that each display-index change
                    // it makes does not call SaveColumnSetting, then reattached.
                    this.myDataGrid.ColumnDisplayIndexChanged -= new EventHandler<DataGridColumnEventArgs>(myDataGrid_ColumnDisplayIndexChanged);
                    Common.RestoreDataGridColumnInfo(this.myDataGrid, "OrderManager_PositionColumnIndex", this);
                    this.myDataGrid.ColumnDisplayIndexChanged += myDataGrid_ColumnDisplayIndexChanged;
                }
                else if (Group.ToString() == "OrderManager_ReCalcPL")
                {
                    string broker_acc = MsgData.ToString();
                    foreach (PositionData pd in Common.positionDatas2)
                    {
                        if (pd.BrokerID + "-" + pd.Account == broker_acc)
                        {
                            CalculatePL(pd);
                        }
                    }
                    SendTotalPLToMargin(broker_acc);
                }
                else if (Group.ToString() == "OrderManager_AddAllPosition")
                {
                    // Marks every visible row that allows analysis and is not yet in it, and sends
                    // them together as one list. IsAnalysisAll is then set to true without a
                    // rescan.
                    List<PositionData> list_addAnalysis = new List<PositionData>();
                    foreach (PositionData data in myDataGrid.Items)
                    {
                        if (data.EnableAnalysis && !data.IsAnalysis)
                        {
                            data.IsAnalysis = true;
                            list_addAnalysis.Add(data);
                        }
                    }
                    Func.SendMessage(this, MessageType.DataObject, list_addAnalysis, "OrderManager_PositionAddAnalysis");
                    sodata.IsAnalysisAll = true;
                }
            }
            catch (Exception er)
            {
                Func.SystemLogger(LogStatus.ERROR, this, er.Message + Environment.NewLine + er.StackTrace);
            }
        }

        /// <summary>
        /// Creates a one-shot timer only when none is pending. A period of 0 disables repeating,
        /// and the default due time of 0 fires almost at once on a thread-pool thread. Calls made
        /// before it fires are absorbed into that one refresh.
        /// </summary>
        private void StartRefreshTimer(int dueTime = 0)
        {
            try
            {
                if (refreshTimer == null)
                {
                    refreshTimer = new System.Threading.Timer(new TimerCallback(RefreshView), null, dueTime, 0);
                }
            }
            catch (Exception er)
            {
                Func.SystemLogger(LogStatus.ERROR, this, er.Message + Environment.NewLine + er.StackTrace);
            }
        }

        /// <summary>
        /// Timer callback. It clears the pending timer first so the next StartRefreshTimer can
        /// schedule again. It then asks the dispatcher to refresh the view at Background priority,
        /// after pending input and rendering work.
        /// </summary>
        private void RefreshView(Object state)
        {
            try
            {
                if (refreshTimer != null)
                {
                    refreshTimer.Dispose();
                    refreshTimer = null;
                }
                Dispatcher.BeginInvoke(DispatcherPriority.Background, new ThreadStart(() =>
                {
                    if (view != null)
                    {
                        view.Refresh();
                    }
                }));
            }
            catch (Exception er)
            {
                Func.SystemLogger(LogStatus.ERROR, this, er.Message + Environment.NewLine + er.StackTrace);
            }
        }

        /// <summary>
        /// Builds the grid's right-click menu. Each item's Tag picks the action in subitem_Click:
        /// under the "Open..." parent, 4 is the order box, 5 is flash and 6 is the chart; at top
        /// level, 1 is freeze, 3 is export and 2 is column settings. A failure while building is
        /// logged and the partly built menu is still returned.
        /// </summary>
        public ContextMenu CreateContentMenu()
        {
            ContextMenu menu = new ContextMenu();
            try
            {
                MenuItem item00 = new MenuItem();
                item00.Header = Func.GetResource("PositionReport.Menu.k00", "Open...").ToString();
                item00.Tag = 0;
                item00.FontSize = 14;
                item00.Click += subitem_Click;
                menu.Items.Add(item00);

                // The chart item is added only when the app-wide "TCSystemName" value starts with
                // the prefix tested here.
                string TCSystemName = Func.GetAppGlobalPermanentData("TCSystemName", "", false);
                if (TCSystemName.StartsWith("MCTrader"))
                {
                    MenuItem item30 = new MenuItem();
                    item30.Header = Func.GetResource("PositionReport.Menu.k02", "Open MC Chart").ToString();
                    item30.Tag = 6;
                    item30.FontSize = 14;
                    Image imageTemp = new Image();
                    imageTemp.Source = Func.GetImageFromFile(this, Prop.AppDictionariesRPath + "Images/MultiCharts.png", ImageFormat.Png, true);
                    imageTemp.Height = 16;
                    imageTemp.Width = 16;
                    item30.Icon = imageTemp;
                    item30.Click += subitem_Click;
                    item00.Items.Add(item30);
                }

                MenuItem item31 = new MenuItem();
                item31.Header = Func.GetResource("PositionReport.Menu.k01", "Flash").ToString();
                item31.Tag = 5;
                item31.FontSize = 14;
                Image imageTemp2 = new Image();
                imageTemp2.Source = Func.GetImageFromFile(this, Prop.AppDictionariesRPath + "Images/A00026.png", ImageFormat.Png, true);
                imageTemp2.Height = 16;
                imageTemp2.Width = 16;
                item31.Icon = imageTemp2;
                item31.Click += subitem_Click;
                item00.Items.Add(item31);

                MenuItem item29 = new MenuItem();
                item29.Header = Func.GetResource("PositionReport.k88", "Order Box").ToString();
                item29.Tag = 4;
                item29.FontSize = 14;
                item29.Click += subitem_Click;
                Image imageTemp4 = new Image();
                imageTemp4.Source = Func.GetImageFromFile(this, Prop.AppDictionariesRPath + "Images/order_box.png", ImageFormat.Png, true);
                imageTemp4.Height = 16;
                imageTemp4.Width = 16;
                item29.Icon = imageTemp4;
                item00.Items.Add(item29);

                menu.Items.Add(new Separator());

                MenuItem item = new MenuItem();
                item.Header = Func.GetResource("TradeReport.k60", "").ToString();
                item.Tag = 1;
                item.FontSize = 14;
                item.Click += subitem_Click;
                Image imageTemp5 = new Image();
                imageTemp5.Source = Func.GetImageFromFile(this, Prop.AppDictionariesRPath + "Images/column_lock.png", ImageFormat.Png, true);
                imageTemp5.Height = 16;
                imageTemp5.Width = 16;
                item.Icon = imageTemp5;
                menu.Items.Add(item);

                MenuItem item2 = new MenuItem();
                item2.Header = Func.GetResource("TradeReport.k62", "Column Setting").ToString();
                item2.Tag = 3;
                item2.FontSize = 14;
                item2.Click += subitem_Click;
                Image imageTemp6 = new Image();
                imageTemp6.Source = Func.GetImageFromFile(this, Prop.AppDictionariesRPath + "Images/csv.png", ImageFormat.Png, true);
                imageTemp6.Height = 16;
                imageTemp6.Width = 16;
                item2.Icon = imageTemp6;
                menu.Items.Add(item2);

                menu.Items.Add(new Separator());

                MenuItem item4 = new MenuItem();
                item4.Header = Func.GetResource("ColumnSettingWindow.k0100", "Column Setting").ToString();
                item4.Tag = 2;
                item4.FontSize = 14;
                item4.Click += subitem_Click;
                Image imageTemp7 = new Image();
                imageTemp7.Source = Func.GetImageFromFile(this, Prop.AppDictionariesRPath + "Images/tool.png", ImageFormat.Png, true);
                imageTemp7.Height = 16;
                imageTemp7.Width = 16;
                item4.Icon = imageTemp7;
                menu.Items.Add(item4);

            }
            catch (Exception er)
            {
                Func.SystemLogger(LogStatus.ERROR, this, er.Message + Environment.NewLine + er.StackTrace);
            }
            return menu;
        }

        /// <summary>
        /// Right-click handler that records context for the menu: the display index of the clicked
        /// column or cell, used for freezing, and for a cell the row's data item, used by the flash
        /// and chart actions. A click outside cells and headers leaves frozenColumnIndex unchanged
        /// and the row cleared.
        /// </summary>
        void myDataGrid_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                temp_position_data = null;
                DependencyObject dep = (DependencyObject)e.OriginalSource;
                while ((dep != null) && !(dep is DataGridCell) && !(dep is System.Windows.Controls.Primitives.DataGridColumnHeader))
                {
                    dep = VisualTreeHelper.GetParent(dep);
                }
                if (dep == null)
                {
                    return;
                }
                if (dep is System.Windows.Controls.Primitives.DataGridColumnHeader)
                {
                    System.Windows.Controls.Primitives.DataGridColumnHeader columnHeader = dep as System.Windows.Controls.Primitives.DataGridColumnHeader;
                    frozenColumnIndex = columnHeader.DisplayIndex;
                }
                else if (dep is DataGridCell)
                {
                    DataGridCell cell = dep as DataGridCell;
                    frozenColumnIndex = cell.Column.DisplayIndex;
                    while ((dep != null) && !(dep is DataGridRow))
                    {
                        dep = VisualTreeHelper.GetParent(dep);
                    }
                    DataGridRow row = dep as DataGridRow;
                    if (row != null)
                    {
                        // The row's container index is used to read myDataGrid.Items, so the item
                        // follows the view's current order. If the generator does not know the
                        // row, index -1 makes the indexer throw and the catch logs it.
                        int topRowIndex = FindRowIndex(row);
                        PositionData data = myDataGrid.Items[topRowIndex] as PositionData;
                        if (data != null)
                        {
                            temp_position_data = data;
                        }
                    }
                }
            }
            catch (Exception er)
            {
                Func.SystemLogger(LogStatus.ERROR, this, er.Message + Environment.NewLine + er.StackTrace);
            }
        }

        /// <summary>
        /// Asks the grid that generated the row for the row's index.
        /// </summary>
        private int FindRowIndex(DataGridRow row)
        {
            DataGrid dataGrid = ItemsControl.ItemsControlFromItemContainer(row) as DataGrid;
            int index = dataGrid.ItemContainerGenerator.IndexFromContainer(row);
            return index;
        }

        /// <summary>
        /// Runs the menu action whose number is in the clicked item's Tag; a Tag that is not an
        /// integer throws and is logged.
        /// </summary>
        private void subitem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MenuItem item = sender as MenuItem;
                switch (int.Parse(item.Tag.ToString()))
                {
                    case 1://凍結\解凍欄位
                        // The same toggle as UserControl4: unfreeze when columns are frozen, else
                        // freeze up to the right-clicked column.
                        if (myDataGrid.FrozenColumnCount > 0)
                        {
                            frozenColumnIndex = -1;
                        }
                        // Example: with nothing frozen and column 2 right-clicked,
                        // FrozenColumnCount becomes 3. Choosing the item again while frozen resets
                        // the index to -1 and the count to 0. The count is then stored and
                        // broadcast.
                        myDataGrid.FrozenColumnCount = frozenColumnIndex + 1;
                        Func.SetAppCommonProperty("OrderManager_PositionFrozenColumn", myDataGrid.FrozenColumnCount.ToString());
                        Func.SendMessage(this, MessageType.Command, myDataGrid.FrozenColumnCount, "OrderManager_PositionFreezeColumn");
                        break;
                    case 2://Column Setting
                        // The settings window is placed relative to the pointer position converted
                        // to screen coordinates.
                        System.Windows.Point p1 = Mouse.GetPosition(item);
                        System.Windows.Point point = item.PointToScreen(p1);
                        ShowSettingWindow(point);
                        break;
                    case 3://匯出
                        Common.ExportCsv(myDataGrid, Func.GetResource("TradeReport.k623", "Position").ToString(), 2);
                        break;
                    case 4://下單
                        // Uses the grid's selected row, not temp_position_data.
                        PositionData pdata = myDataGrid.SelectedItem as PositionData;
                        if (pdata != null)
                        {
                            ShowOrderBox(pdata, 1, 1);
                        }
                        break;
                    case 5://閃單
                        // With a right-clicked row, its symbol is first sent as "I4_AddSymbol".
                        // The app is launched either way, with the symbol after "?" or with
                        // nothing after it.
                        string temp_symbol = "";
                        if (temp_position_data != null)
                        {
                            temp_symbol = temp_position_data.Symbol;
                        }
                        if (temp_symbol != "")
                        {
                            TCoreAPI.DataObject data = new TCoreAPI.DataObject();
                            data.Symbol = temp_symbol;
                            Func.SendMessage(this, MessageType.DataObject, data, "I4_AddSymbol");
                        }
                        Func.SendMessage(Application.Current, MessageType.DataObject, "A00026?" + temp_symbol, "I4_ExecApp");
                        break;
                    case 6://mc chart
                        if (temp_position_data != null)
                        {
                            object result = null;
                            // Publishes the symbol on the "MCOPENCHART" topic through the shared
                            // QuoteAPI; the result object is not inspected.
                            UserControl4_1.QuoteAPI.TopicPublish("MCOPENCHART", 1, temp_position_data.Symbol, ref result);
                            Func.SystemLogger(LogStatus.DEBUG, this, "TopicPublish MCOPENCHART " + temp_position_data.Symbol);
                        }
                        break;
                }
            }
            catch (Exception er)
            {
                Func.SystemLogger(LogStatus.ERROR, this, er.Message + Environment.NewLine + er.StackTrace);
            }
        }

        /// <summary>
        /// Places the column settings window 100 px above and 70 px left of the given screen point.
        /// A point at (500, 400) gives Left 430 and Top 300.
        /// </summary>
        void ShowSettingWindow(System.Windows.Point point)
        {
            try
            {
                ColumnSettingWindow window = new ColumnSettingWindow(this);
                window.Top = point.Y - 100;
                window.Left = point.X - 70;
                window.ShowDialog();
            }
            catch (Exception er)
            {
                Func.SystemLogger(LogStatus.ERROR, this, er.Message + Environment.NewLine + er.StackTrace);
            }
        }

        /// <summary>
        /// Applies the column settings window's choices. Each text or template column takes the
        /// visibility of the ColumnData whose Name equals its header text, and a column with an
        /// empty header follows the entry named by the "Quote.k19" resource. Columns with no
        /// matching entry keep their visibility. The result is saved afterwards.
        /// </summary>
        public void ModifyColumnSetting()
        {
            try
            {
                foreach (var item in myDataGrid.Columns)
                {
                    DataGridTextColumn col = item as DataGridTextColumn;
                    if (col != null)
                    {
                        foreach (ColumnData data in ColumnSettingWindow.colDatas)
                        {
                            if (col.Header.ToString() == data.Name)
                            {
                                col.Visibility = data.Check == true ? Visibility.Visible : Visibility.Collapsed;
                                break;
                            }
                            else if (col.Header.ToString() == "" && data.Name == Func.GetResource("Quote.k19", "K-Bar").ToString())
                            {
                                col.Visibility = data.Check == true ? Visibility.Visible : Visibility.Collapsed;
                                break;
                            }
                        }
                    }
                    else
                    {
                        DataGridTemplateColumn col1 = item as DataGridTemplateColumn;
                        if (col1 != null)
                        {
                            foreach (ColumnData data in ColumnSettingWindow.colDatas)
                            {
                                if (col1.Header.ToString() == data.Name)
                                {
                                    col1.Visibility = data.Check == true ? Visibility.Visible : Visibility.Collapsed;
                                    break;
                                }
                                else if (col1.Header.ToString() == "" && data.Name == Func.GetResource("Quote.k19", "K-Bar").ToString())
                                {
                                    col1.Visibility = data.Check == true ? Visibility.Visible : Visibility.Collapsed;
                                    break;
                                }
                            }
                        }
                    }
                }
                SaveColumnSetting();
            }
            catch (Exception er)
            {
                Func.SystemLogger(LogStatus.ERROR, this, er.Message + Environment.NewLine + er.StackTrace);
            }
        }

        /// <summary>
        /// Saves two comma-separated lists in Columns order: 1 or 0 for visibility, and each
        /// column's DisplayIndex. For three columns where the second is hidden and the first two
        /// have swapped places, the values are "1,0,1" and "1,0,2". Columns that are neither text
        /// nor template columns are left out of both lists.
        /// </summary>
        private void SaveColumnSetting()
        {
            try
            {
                List<int> visList = new List<int>();
                List<int> orderList = new List<int>();
                foreach (var col in myDataGrid.Columns)
                {
                    DataGridTextColumn col1 = col as DataGridTextColumn;
                    if (col1 != null)
                    {
                        visList.Add(col1.Visibility == Visibility.Visible ? 1 : 0);
                        orderList.Add(col1.DisplayIndex);
                    }
                    else
                    {
                        DataGridTemplateColumn col2 = col as DataGridTemplateColumn;
                        if (col2 != null)
                        {
                            visList.Add(col2.Visibility == Visibility.Visible ? 1 : 0);
                            orderList.Add(col2.DisplayIndex);
                        }
                    }
                }
                Func.SetAppCommonProperty("OrderManager_PositionColumnVisibleNew", string.Join(",", visList.ToArray()));
                Func.SetAppCommonProperty("OrderManager_PositionColumnIndexNew", string.Join(",", orderList.ToArray()));
            }
            catch (Exception er)
            {
                Func.SystemLogger(LogStatus.ERROR, this, er.Message + Environment.NewLine + er.StackTrace);
            }
        }

        private void RestoreColumnSetting()
        {
        }

        private void myDataGrid_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {

        }

        /// <summary>
        /// The first load applies the saved product filter, the Tag layout, the default grouping
        /// and the context menu. Every load schedules a refresh when the view is grouped.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (isFirstLoad)
                {
                    isFirstLoad = false;

                    // "TargetSymbolList" holds comma-separated symbols. An empty value installs
                    // the filter with the current product selection, which is empty at first load.
                    string lastSymbol = Func.GetAppCommonProperty("TargetSymbolList", "").ToString();
                    List<string> list_symbol = null;
                    if (lastSymbol == "")
                    {
                        SetFilter(list_symbol);
                    }
                    else
                    {
                        list_symbol = lastSymbol.Split(',').ToList();
                        SetFilter(list_symbol);
                    }
                    try
                    {
                        bool isGroup = true;
                        if (this.Tag != null)//控件Tag說明：{Grid按鈕是否顯示},{分組是否顯示}:{顯示欄位}
                        {
                            // Examples: "0,1:0,3,4" hides the button bar, keeps grouping and shows
                            // only columns 0, 3 and 4. "1,0:" keeps the buttons, turns grouping
                            // off and leaves column visibility alone. "2,5" without a colon shows
                            // only columns 2 and 5. A colon at position 0 is not treated as a
                            // separator, so the whole Tag is split on commas.
                            string initColValue = this.Tag.ToString();
                            string[] cols = new string[] { };
                            if (initColValue.IndexOf(":") > 0)
                            {
                                string[] arr_value = initColValue.Split(':');
                                if (arr_value[0].Contains(','))
                                {
                                    string[] arr_show = arr_value[0].Split(',');
                                    if (arr_show[0] == "0")
                                    {
                                        grid_buttons.Visibility = Visibility.Collapsed;
                                    }
                                    if (arr_show[1] == "0")
                                    {
                                        isGroup = false;
                                    }
                                }
                                else
                                {
                                    if (arr_value[0] == "0")
                                    {
                                        grid_buttons.Visibility = Visibility.Collapsed;
                                    }
                                }

                                if (arr_value[1].Trim() != "")
                                {
                                    cols = arr_value[1].Split(',');
                                }
                            }
                            else
                            {
                                cols = initColValue.Split(',');
                            }

                            if (cols.Length > 0)
                            {
                                for (int i = 0; i < myDataGrid.Columns.Count; i++)
                                {
                                    // Column numbers refer to positions in Columns, not display
                                    // order; numbers beyond the column count are ignored.
                                    if (cols.Contains(i.ToString()))
                                    {
                                        myDataGrid.Columns[i].Visibility = Visibility.Visible;
                                    }
                                    else
                                    {
                                        myDataGrid.Columns[i].Visibility = Visibility.Collapsed;
                                    }
                                }
                            }
                        }
                        // The default grouping is by the ShowAccount property, labelled with the
                        // "PositionReport.k03" resource.
                        if (isGroup)
                        {
                            List<string> list1 = new List<string>();
                            list1.Add("ShowAccount");
                            List<string> list2 = new List<string>();
                            list2.Add(Func.GetResource("PositionReport.k03", null).ToString());
                            SetGroup(list1, list2);
                        }
                        // The context menu is built once, as in UserControl4.
                        myDataGrid.ContextMenu = CreateContentMenu();
                        RestoreColumnSetting();
                    }
                    catch (Exception er)
                    {
                        Func.SystemLogger(LogStatus.ERROR, this, er.Message + Environment.NewLine + er.StackTrace);
                    }
                }
                if (view != null && view.GroupDescriptions.Count > 0)
                {
                    StartRefreshTimer();
                }
            }
            catch (Exception er)
            {
                Func.SystemLogger(LogStatus.ERROR, this, er.Message + Environment.NewLine + er.StackTrace);
            }
        }

        /// <summary>
        /// Analysis checkbox on a row. The Tag object is sent with an add or a remove message,
        /// depending on the new check state. IsAnalysisAll is then recomputed as in the refresh
        /// message, and a view refresh is scheduled.
        /// </summary>
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                CheckBox checkBox = sender as CheckBox;
                if (checkBox != null)
                {
                    if (checkBox.Tag != null)
                    {
                        object item = checkBox.Tag;
                        if (checkBox.IsChecked == true)
                        {
                            Func.SendMessage(this, MessageType.DataObject, item, "OrderManager_PositionAddAnalysis");
                        }
                        else
                        {
                            Func.SendMessage(this, MessageType.DataObject, item, "OrderManager_PositionRemoveAnalysis");
                        }

                        sodata.IsAnalysisAll = false;
                        if (myDataGrid.Items.Count > 0)
                        {
                            bool isAnalysisAllTemp = true;
                            int enableAnalysisCountTemp = 0;
                            foreach (var item1 in myDataGrid.Items)
                            {
                                PositionData data = item1 as PositionData;
                                if (data.EnableAnalysis)
                                {
                                    enableAnalysisCountTemp++;
                                    if (!data.IsAnalysis)
                                    {
                                        isAnalysisAllTemp = false;
                                        break;
                                    }
                                }
                            }
                            if (enableAnalysisCountTemp > 0)
                            {
                                sodata.IsAnalysisAll = isAnalysisAllTemp;
                            }
                        }

                        StartRefreshTimer();
                    }
                }
            }
            catch (Exception er)
            {
                Func.SystemLogger(LogStatus.ERROR, this, er.Message + Environment.NewLine + er.StackTrace);
            }

        }

        /// <summary>
        /// Opens the order box for the selected row, with the Tag choosing side and type. Tags "0",
        /// "1" and "2" give sides 0, 1 and 2 with type 1; Tag "3" gives side 1 with type 2.
        /// </summary>
        private void Grid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Grid grid = sender as Grid;
                if (grid != null)
                {
                    if (grid.Tag != null)
                    {
                        PositionData pdata = myDataGrid.SelectedItem as PositionData;
                        if (grid.Tag.ToString() == "0")
                        {
                            ShowOrderBox(pdata, 0, 1);
                        }
                        else if (grid.Tag.ToString() == "1")
                        {
                            ShowOrderBox(pdata, 1, 1);
                        }
                        else if (grid.Tag.ToString() == "2")
                        {
                            ShowOrderBox(pdata, 2, 1);
                        }
                        else if (grid.Tag.ToString() == "3")
                        {
                            ShowOrderBox(pdata, 1, 2);
                        }
                    }
                }
            }
            catch (Exception er)
            {
                Func.SystemLogger(LogStatus.ERROR, this, er.Message + Environment.NewLine + er.StackTrace);
            }
        }

        /// <summary>
        /// Shows the modal order box. Type 0 passes a security type: 100 for "TC.S." symbols, else
        /// 1. Type 1 passes a closable quantity: LongAvailable for side 1, ShortAvailable for side
        /// 2, and for side 0 LongAvailable when Qty is positive, else ShortAvailable. Type 2 passes
        /// Covered. The first call builds the shared window and its OrderBox; later calls push the
        /// values into the existing OrderBox with SetData.
        /// </summary>
        private void ShowOrderBox(PositionData pdata, int side, int type)
        {
            try
            {
                int secType = 1;
                if (pdata.Symbol.StartsWith("TC.S."))
                {
                    secType = 100;
                }
                if (orderBoxWin == null)
                {
                    orderBoxWin = new OrderBoxWindow();
                    NewOrderBox.OrderBox ob = null;
                    if (type == 0)
                    {
                        if (side == 0)
                        {
                            ob = new NewOrderBox.OrderBox(0, pdata.Account, pdata.BrokerID, pdata.Symbol, secType, side, "");
                        }
                        else if (side == 1)
                        {
                            ob = new NewOrderBox.OrderBox(0, pdata.Account, pdata.BrokerID, pdata.Symbol, secType, side, "");
                        }
                        else
                        {
                            ob = new NewOrderBox.OrderBox(0, pdata.Account, pdata.BrokerID, pdata.Symbol, secType, side, "");
                        }
                        orderBoxWin.Content = ob;
                    }
                    else if (type == 1)
                    {
                        if (side == 0)
                        {
                            if (pdata.Qty > 0)
                            {
                                ob = new NewOrderBox.OrderBox(1, pdata.Account, pdata.BrokerID, pdata.Symbol, pdata.LongAvailable, side, "");
                            }
                            else
                            {
                                ob = new NewOrderBox.OrderBox(1, pdata.Account, pdata.BrokerID, pdata.Symbol, pdata.ShortAvailable, side, "");
                            }
                        }
                        else if (side == 1)
                        {
                            ob = new NewOrderBox.OrderBox(1, pdata.Account, pdata.BrokerID, pdata.Symbol, pdata.LongAvailable, side, "");
                        }
                        else
                        {
                            ob = new NewOrderBox.OrderBox(1, pdata.Account, pdata.BrokerID, pdata.Symbol, pdata.ShortAvailable, side, "");
                        }
                        orderBoxWin.Content = ob;
                    }
                    else if (type == 2)
                    {
                        if (side == 1)
                        {
                            ob = new NewOrderBox.OrderBox(2, pdata.Account, pdata.BrokerID, pdata.Symbol, pdata.Covered, side, "");
                        }
                        else
                        {
                            ob = new NewOrderBox.OrderBox(2, pdata.Account, pdata.BrokerID, pdata.Symbol, pdata.Covered, side, "");
                        }
                        orderBoxWin.Content = ob;
                    }
                    orderBoxWin.ShowInTaskbar = true;
                    orderBoxWin.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    var window = Window.GetWindow(this);
                    // The owner is the window hosting this control. It is set only when the shared
                    // window is first built.
                    orderBoxWin.Owner = window;
                }
                else
                {
                    NewOrderBox.OrderBox ob = orderBoxWin.Content as NewOrderBox.OrderBox;
                    if (ob != null)
                    {
                        if (type == 0)
                        {
                            if (side == 0)
                            {
                                ob.SetData(0, pdata.Account, pdata.BrokerID, pdata.Symbol, secType, side, "");
                            }
                            else if (side == 1)
                            {
                                ob.SetData(0, pdata.Account, pdata.BrokerID, pdata.Symbol, secType, side, "");
                            }
                            else
                            {
                                ob.SetData(0, pdata.Account, pdata.BrokerID, pdata.Symbol, secType, side, "");
                            }
                        }
                        else if (type == 1)
                        {
                            if (side == 0)
                            {
                                if (pdata.Qty > 0)
                                {
                                    ob.SetData(1, pdata.Account, pdata.BrokerID, pdata.Symbol, pdata.LongAvailable, side, "");
                                }
                                else
                                {
                                    ob.SetData(1, pdata.Account, pdata.BrokerID, pdata.Symbol, pdata.ShortAvailable, side, "");
                                }
                            }
                            else if (side == 1)
                            {
                                ob.SetData(1, pdata.Account, pdata.BrokerID, pdata.Symbol, pdata.LongAvailable, side, "");
                            }
                            else
                            {
                                ob.SetData(1, pdata.Account, pdata.BrokerID, pdata.Symbol, pdata.ShortAvailable, side, "");
                            }
                        }
                        else if (type == 2)
                        {
                            if (side == 1)
                            {
                                ob.SetData(2, pdata.Account, pdata.BrokerID, pdata.Symbol, pdata.Covered, side, "");
                            }
                            else
                            {
                                ob.SetData(2, pdata.Account, pdata.BrokerID, pdata.Symbol, pdata.Covered, side, "");
                            }
                        }
                    }
                }
                // Centres the box over the main window using both windows' actual sizes. A main
                // window at Left 100 with width 1200 and a box 400 wide gives Left 500.
                orderBoxWin.Top = Application.Current.MainWindow.Top + (Application.Current.MainWindow.ActualHeight - orderBoxWin.ActualHeight) / 2;
                orderBoxWin.Left = Application.Current.MainWindow.Left + (Application.Current.MainWindow.ActualWidth - orderBoxWin.ActualWidth) / 2;
                orderBoxWin.ShowDialog();
            }
            catch (Exception er)
            {
                Func.SystemLogger(LogStatus.ERROR, this, er.Message + Environment.NewLine + er.StackTrace);
            }
        }

        /// <summary>
        /// Bid and ask cells open the order box with type 0: Tag "1" uses side 2, Tag "2" uses side
        /// 1.
        /// </summary>
        private void Grid_MouseLeftButtonUp_1(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Grid grid = sender as Grid;
                if (grid != null)
                {
                    if (grid.Tag != null)
                    {
                        PositionData pdata = myDataGrid.SelectedItem as PositionData;
                        if (grid.Tag.ToString() == "1")
                        {
                            ShowOrderBox(pdata, 2, 0);
                        }
                        else if (grid.Tag.ToString() == "2")
                        {
                            ShowOrderBox(pdata, 1, 0);
                        }
                    }
                }
            }
            catch (Exception er)
            {
                Func.SystemLogger(LogStatus.ERROR, this, er.Message + Environment.NewLine + er.StackTrace);
            }
        }

        /// <summary>
        /// Same Tag-to-side mapping as the bid/ask cell handler above, for buttons.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Button button = sender as Button;
                if (button != null)
                {
                    if (button.Tag != null)
                    {
                        PositionData pdata = myDataGrid.SelectedItem as PositionData;
                        if (button.Tag.ToString() == "1")//BID
                        {
                            ShowOrderBox(pdata, 2, 0);
                        }
                        else if (button.Tag.ToString() == "2")//ASK
                        {
                            ShowOrderBox(pdata, 1, 0);
                        }
                    }
                }
            }
            catch (Exception er)
            {
                Func.SystemLogger(LogStatus.ERROR, this, er.Message + Environment.NewLine + er.StackTrace);
            }
        }

        /// <summary>
        /// Exercise icon. It opens the exercise window when the row in the image's Tag has a
        /// positive LongAvailable; otherwise it logs and shows dialog type 10.
        /// </summary>
        private void Image_MouseLeftButtonUp_positive(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Image img = sender as Image;
                PositionData data = img.Tag as PositionData;
                if (data.LongAvailable > 0)
                {
                    ExerciseWindow window = new ExerciseWindow(data);
                    window.ShowDialog();
                }
                else
                {
                    Func.SystemLogger(LogStatus.DEBUG, this, "可行权数量不足 Symbol=" + data.Symbol + " LongAvailable=" + data.LongAvailable);
                    DialogWindow dw = new DialogWindow(10) { Owner = Application.Current.MainWindow };
                    dw.ShowDialog();
                }
            }
            catch (Exception er)
            {
                Func.SystemLogger(LogStatus.ERROR, this, er.Message + Environment.NewLine + er.StackTrace);
            }
        }

        /// <summary>
        /// Shows dialog type 9 without looking at the row.
        /// </summary>
        private void Image_MouseLeftButtonUp_negative(object sender, MouseButtonEventArgs e)
        {
            try
            {
                DialogWindow dw = new DialogWindow(9) { Owner = Application.Current.MainWindow };
                dw.ShowDialog();
            }
            catch (Exception er)
            {
                Func.SystemLogger(LogStatus.ERROR, this, er.Message + Environment.NewLine + er.StackTrace);
            }
        }

        /// <summary>
        /// Opens the filter popup for the column named by the image's Tag and fills it with
        /// checkboxes. The currently selected values come first, checked and sorted. After them
        /// come other values found in shown rows of accounts listed for this groupID, unchecked,
        /// sorted and without duplicates. If groupID has no entry in Common.dict_groupID_showAcc,
        /// only the selected values appear.
        /// </summary>
        private void image_filter_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Image image = sender as Image;
                floatingFilter.PlacementTarget = image;
                stackPanel_product.Children.Clear();
                if (image.Tag != null)
                {
                    filter_type = image.Tag.ToString();
                    if (filter_type == "product")
                    {
                        // Sorting the live selection list here also puts the checked boxes in
                        // alphabetical order.
                        list_filter_symbol.Sort();
                        // Here the _temp list collects candidates. When the popup is opened below,
                        // it is replaced by a copy of the selection.
                        list_filter_symbol_temp.Clear();
                        foreach (var item in list_filter_symbol)
                        {
                            StackPanel stackPanel = new StackPanel()
                            {
                                Orientation = System.Windows.Controls.Orientation.Horizontal
                            };
                            CheckBox checkBox = new CheckBox()
                            {
                                Tag = item,
                                IsChecked = true,
                                VerticalAlignment = VerticalAlignment.Center
                            };
                            checkBox.Click += checkBox_Click;
                            checkBox.Content = Util.GetProductShowName(item);
                            if (Common.AppExtendedResources == "Dark")
                            {
                                checkBox.Foreground = Func.GetResource("DataGridFG") as SolidColorBrush;
                            }
                            stackPanel.Children.Add(checkBox);
                            stackPanel_product.Children.Add(stackPanel);
                        }

                        foreach (PositionData pd in Common.positionDatas2)
                        {
                            if (pd.IsShow && !list_filter_symbol.Contains(pd.Symbol))
                            {
                                if (Common.dict_groupID_showAcc.ContainsKey(groupID))
                                {
                                    if (Common.dict_groupID_showAcc[groupID].Contains(pd.BrokerID + "-" + pd.Account))
                                    {
                                        if (!list_filter_symbol_temp.Contains(pd.Symbol))
                                        {
                                            list_filter_symbol_temp.Add(pd.Symbol);
                                        }
                                    }
                                }
                            }
                        }
                        list_filter_symbol_temp.Sort();
                        foreach (var item in list_filter_symbol_temp)
                        {
                            StackPanel stackPanel = new StackPanel()
                            {
                                Orientation = System.Windows.Controls.Orientation.Horizontal
                            };
                            CheckBox checkBox = new CheckBox()
                            {
                                Tag = item,
                                VerticalAlignment = VerticalAlignment.Center
                            };
                            checkBox.Click += checkBox_Click;
                            checkBox.Content = Util.GetProductShowName(item);
                            if (Common.AppExtendedResources == "Dark")
                            {
                                checkBox.Foreground = Func.GetResource("DataGridFG") as SolidColorBrush;
                            }
                            stackPanel.Children.Add(checkBox);
                            stackPanel_product.Children.Add(stackPanel);
                        }

                        // The copy used by Cancel is taken only when the popup opens from closed.
                        if (!floatingFilter.IsOpen)
                        {
                            floatingFilter.IsOpen = true;
                            this.checkBox_filterAll.Content = Func.GetResource("PositionReport.k04", "").ToString();

                            //把list_filter_symbol清空，加入list_filter_symbol_temp暫存
                            list_filter_symbol_temp.Clear();
                            foreach (string item in list_filter_symbol)
                            {
                                list_filter_symbol_temp.Add(item);
                            }
                        }
                    }
                    else if (filter_type == "account")
                    {
                        list_filter_brokerAcc.Sort();
                        list_filter_brokerAcc_temp.Clear();
                        foreach (var item in list_filter_brokerAcc)
                        {
                            StackPanel stackPanel = new StackPanel()
                            {
                                Orientation = System.Windows.Controls.Orientation.Horizontal
                            };
                            CheckBox checkBox = new CheckBox()
                            {
                                Tag = item,
                                IsChecked = true,
                                VerticalAlignment = VerticalAlignment.Center
                            };
                            checkBox.Click += checkBox_Click;
                            TextBlock txt_show = new TextBlock();

                            // Shows the broker's name in place of its id. "B1-123-4" is split on
                            // '-', and the name for "B1" is joined back with "-123" and "-4". A
                            // key without '-' is shown unchanged.
                            string[] arr_acc = item.Split('-');
                            if (arr_acc.Length > 1)
                            {
                                string BrokerID = arr_acc[0];
                                string BrokerName = Util.GetBrokerName(BrokerID);
                                string result_acc = BrokerName;
                                for (int i = 1; i < arr_acc.Length; i++)
                                {
                                    result_acc += ("-" + arr_acc[i]);
                                }
                                txt_show.Text = result_acc;
                            }
                            else
                            {
                                txt_show.Text = item;
                            }
                            checkBox.Content = txt_show;
                            if (Common.AppExtendedResources == "Dark")
                            {
                                checkBox.Foreground = Func.GetResource("DataGridFG") as SolidColorBrush;
                            }
                            stackPanel.Children.Add(checkBox);
                            stackPanel_product.Children.Add(stackPanel);
                        }

                        // Candidates are the "BrokerID-Account" keys of shown rows that are not
                        // already selected and belong to the group's account list.
                        foreach (PositionData pd in Common.positionDatas2)
                        {
                            string broker_acc = pd.BrokerID + "-" + pd.Account;
                            if (pd.IsShow && !list_filter_brokerAcc.Contains(broker_acc))
                            {
                                if (Common.dict_groupID_showAcc.ContainsKey(groupID))
                                {
                                    if (Common.dict_groupID_showAcc[groupID].Contains(broker_acc))
                                    {
                                        if (!list_filter_brokerAcc_temp.Contains(broker_acc))
                                        {
                                            list_filter_brokerAcc_temp.Add(broker_acc);
                                        }
                                    }
                                }
                            }
                        }
                        list_filter_brokerAcc_temp.Sort();
                        foreach (var item in list_filter_brokerAcc_temp)
                        {
                            StackPanel stackPanel = new StackPanel()
                            {
                                Orientation = System.Windows.Controls.Orientation.Horizontal
                            };
                            CheckBox checkBox = new CheckBox()
                            {
                                Tag = item,
                                VerticalAlignment = VerticalAlignment.Center
                            };
                            checkBox.Click += checkBox_Click;
                            TextBlock txt_show = new TextBlock();

                            string[] arr_acc = item.Split('-');
                            if (arr_acc.Length > 1)
                            {
                                string BrokerID = arr_acc[0];
                                string BrokerName = Util.GetBrokerName(BrokerID);
                                string result_acc = BrokerName;
                                for (int i = 1; i < arr_acc.Length; i++)
                                {
                                    result_acc += ("-" + arr_acc[i]);
                                }
                                txt_show.Text = result_acc;
                            }
                            else
                            {
                                txt_show.Text = item;
                            }
                            checkBox.Content = txt_show;
                            if (Common.AppExtendedResources == "Dark")
                            {
                                checkBox.Foreground = Func.GetResource("DataGridFG") as SolidColorBrush;
                            }
                            stackPanel.Children.Add(checkBox);
                            stackPanel_product.Children.Add(stackPanel);
                        }

                        if (!floatingFilter.IsOpen)
                        {
                            floatingFilter.IsOpen = true;
                            this.checkBox_filterAll.Content = Func.GetResource("PositionReport.k03", "").ToString();

                            //把list_filter_brokerAcc清空，加入list_filter_brokerAcc_temp暫存
                            list_filter_brokerAcc_temp.Clear();
                            foreach (string item in list_filter_brokerAcc)
                            {
                                list_filter_brokerAcc_temp.Add(item);
                            }
                        }
                    }
                    else if (filter_type == "currency")
                    {
                        list_filter_currency.Sort();
                        list_filter_currency_temp.Clear();
                        foreach (var item in list_filter_currency)
                        {
                            StackPanel stackPanel = new StackPanel()
                            {
                                Orientation = System.Windows.Controls.Orientation.Horizontal
                            };
                            CheckBox checkBox = new CheckBox()
                            {
                                Tag = item,
                                IsChecked = true,
                                VerticalAlignment = VerticalAlignment.Center
                            };
                            checkBox.Click += checkBox_Click;
                            checkBox.Content = item;
                            if (Common.AppExtendedResources == "Dark")
                            {
                                checkBox.Foreground = Func.GetResource("DataGridFG") as SolidColorBrush;
                            }
                            stackPanel.Children.Add(checkBox);
                            stackPanel_product.Children.Add(stackPanel);
                        }

                        // Candidate currencies come from shown rows of the group's accounts; a
                        // currency found in several rows is listed once.
                        foreach (PositionData pd in Common.positionDatas2)
                        {
                            string currency = pd.CurrencyToClient;
                            if (pd.IsShow && !list_filter_currency.Contains(currency))
                            {
                                if (Common.dict_groupID_showAcc.ContainsKey(groupID))
                                {
                                    if (Common.dict_groupID_showAcc[groupID].Contains(pd.BrokerID + "-" + pd.Account))
                                    {
                                        if (!list_filter_currency_temp.Contains(currency))
                                        {
                                            list_filter_currency_temp.Add(currency);
                                        }
                                    }
                                }
                            }
                        }
                        list_filter_currency_temp.Sort();
                        foreach (var item in list_filter_currency_temp)
                        {
                            StackPanel stackPanel = new StackPanel()
                            {
                                Orientation = System.Windows.Controls.Orientation.Horizontal
                            };
                            CheckBox checkBox = new CheckBox()
                            {
                                Tag = item,
                                VerticalAlignment = VerticalAlignment.Center
                            };
                            checkBox.Click += checkBox_Click;
                            checkBox.Content = item;
                            if (Common.AppExtendedResources == "Dark")
                            {
                                checkBox.Foreground = Func.GetResource("DataGridFG") as SolidColorBrush;
                            }
                            stackPanel.Children.Add(checkBox);
                            stackPanel_product.Children.Add(stackPanel);
                        }

                        if (!floatingFilter.IsOpen)
                        {
                            floatingFilter.IsOpen = true;
                            this.checkBox_filterAll.Content = Func.GetResource("PositionReport.k42", "").ToString();

                            //把list_filter_currency清空，加入list_filter_currency_temp暫存
                            list_filter_currency_temp.Clear();
                            foreach (string item in list_filter_currency)
                            {
                                list_filter_currency_temp.Add(item);
                            }
                        }
                    }
                }
                // Marks the mouse event handled, so the routed event stops here instead of
                // reaching further handlers.
                e.Handled = true;
            }
            catch (Exception er)
            {
                Func.SystemLogger(LogStatus.ERROR, this, er.Message + Environment.NewLine + er.StackTrace);
            }
        }

        /// <summary>
        /// A popup checkbox edits the live selection list at once: checking adds its Tag and
        /// unchecking removes it. The grid changes only at the next view refresh, normally the one
        /// OK schedules. Afterwards the select-all box is set to whether every box in the popup is
        /// checked.
        /// </summary>
        private void checkBox_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                CheckBox checkBox = sender as CheckBox;
                if (checkBox.Tag != null)
                {
                    if (filter_type == "product")
                    {
                        //選取時
                        string symbol = checkBox.Tag.ToString();
                        if (checkBox.IsChecked == true)
                        {
                            if (!list_filter_symbol.Contains(symbol))
                            {
                                list_filter_symbol.Add(symbol);
                            }
                        }
                        else
                        {
                            if (list_filter_symbol.Contains(symbol))
                            {
                                list_filter_symbol.Remove(symbol);
                            }
                        }
                    }
                    else if (filter_type == "account")
                    {
                        string broker_acc = checkBox.Tag.ToString();
                        if (checkBox.IsChecked == true)
                        {
                            if (!list_filter_brokerAcc.Contains(broker_acc))
                            {
                                list_filter_brokerAcc.Add(broker_acc);
                            }
                        }
                        else
                        {
                            if (list_filter_brokerAcc.Contains(broker_acc))
                            {
                                list_filter_brokerAcc.Remove(broker_acc);
                            }
                        }
                    }
                    else if (filter_type == "currency")
                    {
                        string currency = checkBox.Tag.ToString();
                        if (checkBox.IsChecked == true)
                        {
                            if (!list_filter_currency.Contains(currency))
                            {
                                list_filter_currency.Add(currency);
                            }
                        }
                        else
                        {
                            if (list_filter_currency.Contains(currency))
                            {
                                list_filter_currency.Remove(currency);
                            }
                        }
                    }

                    //判斷是否全部都被選取
                    bool allChecked = true;
                    // Each popup row must be a StackPanel whose first child is the CheckBox, which
                    // is how the popup builder creates them.
                    foreach (StackPanel sp in stackPanel_product.Children)
                    {
                        CheckBox checkBox_temp = sp.Children[0] as CheckBox;
                        if (checkBox_temp.IsChecked == false)
                        {
                            allChecked = false;
                            break;
                        }
                    }
                    if (allChecked)
                    {
                        this.checkBox_filterAll.IsChecked = true;
                    }
                    else
                    {
                        this.checkBox_filterAll.IsChecked = false;
                    }
                }
            }
            catch (Exception er)
            {
                Func.SystemLogger(LogStatus.ERROR, this, er.Message + Environment.NewLine + er.StackTrace);
            }
        }
        private void floatingProductFilter_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
        }

        /// <summary>
        /// Closes the popup and drops the Cancel copy for the current filter type. That column's
        /// header gets the "...2" style while its list has entries, and the plain style when empty.
        /// The clear button shows when any of the three lists has entries, and a refresh is
        /// scheduled so the predicate applies again.
        /// </summary>
        private void btn_filter_ok_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                floatingFilter.IsOpen = false;
                if (filter_type == "product")
                {
                    list_filter_symbol_temp.Clear();
                    if (list_filter_symbol.Count > 0)
                    {
                        Style hs = this.Resources["ProductColumnHeaderStyle2"] as Style;
                        if (Common.AppExtendedResources == "Dark")
                        {
                            hs = this.Resources["ProductColumnHeaderStyle2_white"] as Style;
                        }
                        // The product and account headers are found by fixed positions 4 and 3 in
                        // Columns, so the column definitions must keep those positions. The
                        // currency header is found by its text instead.
                        myDataGrid.Columns[4].HeaderStyle = hs;
                    }
                    else
                    {
                        Style hs = this.Resources["ProductColumnHeaderStyle"] as Style;
                        if (Common.AppExtendedResources == "Dark")
                        {
                            hs = this.Resources["ProductColumnHeaderStyle_white"] as Style;
                        }
                        myDataGrid.Columns[4].HeaderStyle = hs;
                    }
                }
                else if (filter_type == "account")
                {
                    list_filter_brokerAcc_temp.Clear();
                    if (list_filter_brokerAcc.Count > 0)
                    {
                        Style hs = this.Resources["ShowAccountColumnHeaderStyle2"] as Style;
                        if (Common.AppExtendedResources == "Dark")
                        {
                            hs = this.Resources["ShowAccountColumnHeaderStyle2_white"] as Style;
                        }
                        myDataGrid.Columns[3].HeaderStyle = hs;
                    }
                    else
                    {
                        Style hs = this.Resources["ShowAccountColumnHeaderStyle"] as Style;
                        if (Common.AppExtendedResources == "Dark")
                        {
                            hs = this.Resources["ShowAccountColumnHeaderStyle_white"] as Style;
                        }
                        myDataGrid.Columns[3].HeaderStyle = hs;
                    }
                }
                else if (filter_type == "currency")
                {
                    list_filter_currency_temp.Clear();
                    if (list_filter_currency.Count > 0)
                    {
                        foreach (var item in myDataGrid.Columns)
                        {
                            DataGridTextColumn col = item as DataGridTextColumn;
                            if (col != null)
                            {
                                if (col.Header.ToString() == Func.GetResource("PositionReport.k42", "").ToString())
                                {
                                    Style hs = this.Resources["CurrencyColumnHeaderStyle2"] as Style;
                                    if (Common.AppExtendedResources == "Dark")
                                    {
                                        hs = this.Resources["CurrencyColumnHeaderStyle2_white"] as Style;
                                    }
                                    col.HeaderStyle = hs;
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        foreach (var item in myDataGrid.Columns)
                        {
                            DataGridTextColumn col = item as DataGridTextColumn;
                            if (col != null)
                            {
                                if (col.Header.ToString() == Func.GetResource("PositionReport.k42", "").ToString())
                                {
                                    Style hs = this.Resources["CurrencyColumnHeaderStyle"] as Style;
                                    if (Common.AppExtendedResources == "Dark")
                                    {
                                        hs = this.Resources["CurrencyColumnHeaderStyle_white"] as Style;
                                    }
                                    col.HeaderStyle = hs;
                                    break;
                                }
                            }
                        }
                    }
                }

                // Example: a product filter of {A} with the other two lists empty shows the clear
                // button; after Clear Filter empties all three lists, it is hidden.
                if (list_filter_currency.Count == 0 && list_filter_symbol.Count == 0 && list_filter_brokerAcc.Count == 0)
                {
                    btn_clearFilter.Visibility = Visibility.Collapsed;
                }
                else
                {
                    btn_clearFilter.Visibility = Visibility.Visible;
                }

                if (view != null)
                {
                    StartRefreshTimer();
                }

            }
            catch (Exception er)
            {
                Func.SystemLogger(LogStatus.ERROR, this, er.Message + Environment.NewLine + er.StackTrace);
            }
        }

        /// <summary>
        /// Select-all: checking adds every popup value to the current list and checks every box.
        /// Unchecking empties the list and unchecks every box, which lifts that restriction
        /// entirely, since an empty list lets every row through.
        /// </summary>
        private void checkBox_filterAll_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (checkBox_filterAll.IsChecked == true)
                {
                    foreach (StackPanel sp in stackPanel_product.Children)
                    {
                        CheckBox checkBox_temp = sp.Children[0] as CheckBox;
                        if (checkBox_temp != null)
                        {
                            checkBox_temp.IsChecked = true;
                            string tag_temp = checkBox_temp.Tag.ToString();
                            if (filter_type == "product")
                            {
                                if (!list_filter_symbol.Contains(tag_temp))
                                {
                                    list_filter_symbol.Add(tag_temp);
                                }
                            }
                            else if (filter_type == "account")
                            {
                                if (!list_filter_brokerAcc.Contains(tag_temp))
                                {
                                    list_filter_brokerAcc.Add(tag_temp);
                                }
                            }
                            else if (filter_type == "currency")
                            {
                                if (!list_filter_currency.Contains(tag_temp))
                                {
                                    list_filter_currency.Add(tag_temp);
                                }
                            }
                        }
                    }
                }
                else
                {
                    if (filter_type == "product")
                    {
                        list_filter_symbol.Clear();
                    }
                    else if (filter_type == "account")
                    {
                        list_filter_brokerAcc.Clear();
                    }
                    else if (filter_type == "currency")
                    {
                        list_filter_currency.Clear();
                    }
                    foreach (StackPanel sp in stackPanel_product.Children)
                    {
                        CheckBox checkBox_temp = sp.Children[0] as CheckBox;
                        if (checkBox_temp != null)
                        {
                            checkBox_temp.IsChecked = false;
                        }
                    }
                }
            }
            catch (Exception er)
            {
                Func.SystemLogger(LogStatus.ERROR, this, er.Message + Environment.NewLine + er.StackTrace);
            }

        }

        /// <summary>
        /// Restores the current filter's list from the copy taken when the popup opened, then
        /// closes the popup; no refresh is scheduled here.
        /// </summary>
        private void btn_filter_cancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (filter_type == "product")
                {
                    list_filter_symbol.Clear();
                    foreach (string item in list_filter_symbol_temp)
                    {
                        list_filter_symbol.Add(item);
                    }
                }
                else if (filter_type == "account")
                {
                    list_filter_brokerAcc.Clear();
                    foreach (string item in list_filter_brokerAcc_temp)
                    {
                        list_filter_brokerAcc.Add(item);
                    }
                }
                else if (filter_type == "currency")
                {
                    list_filter_currency.Clear();
                    foreach (string item in list_filter_currency_temp)
                    {
                        list_filter_currency.Add(item);
                    }
                }
                floatingFilter.IsOpen = false;
            }
            catch (Exception er)
            {
                Func.SystemLogger(LogStatus.ERROR, this, er.Message + Environment.NewLine + er.StackTrace);
            }
        }

        private void CheckBox_Click_1(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Stores the expanded state under the expander's Tag in IsExpandConverter's shared
        /// dictionary, where the converter can read it back.
        /// </summary>
        private void Expander_Expanded(object sender, RoutedEventArgs e)
        {
            //展開分組
            Expander exp = sender as Expander;
            if (exp.Tag != null)
            {
                string expTag = exp.Tag.ToString();
                IsExpandConverter.dict[expTag] = true;
            }
        }

        /// <summary>
        /// Stores false under the same Tag key when the group is collapsed.
        /// </summary>
        private void Expander_Collapsed(object sender, RoutedEventArgs e)
        {
            //收合分組
            Expander exp = sender as Expander;
            if (exp.Tag != null)
            {
                string expTag = exp.Tag.ToString();
                IsExpandConverter.dict[expTag] = false;
            }
        }

        /// <summary>
        /// Replaces the view's grouping with one PropertyGroupDescription per property name in
        /// list, in order. The grouplist labels are shown as, for example, "（Account &gt;
        /// Product）", and an empty grouplist shows the "TradeReport.k43" text. group_list keeps the
        /// labels.
        /// </summary>
        public void SetGroup(List<string> list, List<string> grouplist)
        {
            try
            {
                if (view == null)
                {
                    return;
                }
                this.view.GroupDescriptions.Clear();
                for (int i = 0; i < list.Count; i++)
                {
                    this.view.GroupDescriptions.Add(new PropertyGroupDescription(list[i]));
                }

                this.group_list.Clear();
                if (grouplist.Count == 0)
                {
                    this.txt_group.Text = Func.GetResource("TradeReport.k43", null).ToString();
                }
                else
                {
                    // A group style is added only when the grid has none, so repeated calls do not
                    // stack container styles.
                    if (myDataGrid.GroupStyle.Count == 0)
                    {
                        GroupStyle style = new GroupStyle();
                        style.ContainerStyleSelector = this.FindResource("groupItemStyleSelector") as GroupItemStyleSelector3;
                        myDataGrid.GroupStyle.Add(style);
                    }
                    this.txt_group.Text = "（";
                    for (int i = 0; i < grouplist.Count; i++)
                    {
                        if (i > 0)
                        {
                            this.txt_group.Text += " > ";
                        }
                        this.txt_group.Text += grouplist[i];
                        this.group_list.Add(grouplist[i]);
                    }
                    this.txt_group.Text += "）";
                }
            }
            catch (Exception er)
            {
                Func.SystemLogger(LogStatus.ERROR, this, er.Message + Environment.NewLine + er.StackTrace);
            }
        }

        /// <summary>
        /// While the grid is grouped, a horizontal scroll gives every group-header toggle button a
        /// left margin equal to the new offset. An offset of 120 gives Margin (120,0,0,0), which
        /// moves the headers along with the scrolled content.
        /// </summary>
        private void myDataGrid_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            DataGrid dg = (DataGrid)sender;
            if (dg.IsGrouping)
            {
                // Horizontal scroll changed
                if (e.HorizontalChange != 0)
                {
                    // Set header Margin = (horizontal offset, 0, 0, 0)
                    TraverseVisualTree(dg, e.HorizontalOffset);
                }
            }
        }

        /// <summary>
        /// Depth-first walk that sets the left margin of each ToggleButton it finds and does not
        /// descend into it. CheckBox derives from ToggleButton but is excluded, so checkboxes keep
        /// their margins.
        /// </summary>
        private void TraverseVisualTree(DependencyObject reference, double offset)
        {
            int count = VisualTreeHelper.GetChildrenCount(reference);
            if (count == 0)
            {
                return;
            }
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(reference, i);
                if (child is ToggleButton)
                {
                    if (!(child is CheckBox))
                    {
                        ToggleButton toggleButton = (ToggleButton)child;
                        toggleButton.Margin = new Thickness(offset, 0, 0, 0);
                    }
                    continue;
                }
                else
                {
                    TraverseVisualTree(child, offset);
                }
            }
        }
    }
}
