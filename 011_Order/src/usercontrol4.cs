/*
 * Shows positions in a WPF grid bound to the shared Common.positionDatas list and keeps the rows
 * current. Option Greeks pushed by a quote connection are formatted into every row with a matching
 * symbol. Framework messages refresh the view, filter or regroup it, or recompute P&L: CalculatePL
 * sets each row's day and open P&L, and SendTotalPLToMargin rolls these up per broker-account and
 * currency, sending out only totals that changed. ClosePosition picks an order type from the trade
 * API's order-type matrix and passes the work to the stock or futures/options order builders. Each
 * column filter keeps a committed list plus a _temp snapshot so Cancel can restore the earlier
 * choice, and column visibility, order and frozen count are saved as app common properties. Only
 * the first constructed instance is stored in the static self; later constructions return right
 * after InitializeComponent.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

using System.ComponentModel;
using I4Framework;
using TCQuoteWrapperAPILib;
using Order.Converter;
using TCoreAPI;
using TCTradeWrapperAPILib;
using Newtonsoft.Json.Linq;
using System.Collections.Concurrent;
using System.Threading;
using Microsoft.Win32;
using System.Windows.Threading;
using NewOrderBox;
using ColumnSettingWindow = TQuote.ColumnSettingWindow;
using DialogWindow = TCoreAPI.DialogWindow;

namespace Order
{
	/// <summary>
	/// UserControl4.xaml 的互動邏輯
	/// </summary>
	public partial class UserControl4 : UserControl
	{
		/// <summary>
		/// Holds the first constructed instance. Every later instance leaves the constructor after
		/// InitializeComponent, with no DataContext, ItemsSource, handlers or message
		/// registrations.
		/// </summary>
		public static UserControl4 self = null;
        /// <summary>
        /// Static and shared by all instances. The first constructor creates it on a worker thread,
        /// so it is null until TCoreAPI.Quote.Conn returns. Reload and the chart menu item call it
        /// directly.
        /// </summary>
        public static TCQuoteAPIEx QuoteAPI;
        private bool isConnected;

        /// <summary>
        /// A single order-box window shared by all instances. ShowOrderBox builds it on first use
        /// and after that only refills the box inside it through SetData.
        /// </summary>
        public static OrderBoxWindow orderBoxWin = null;

        /// <summary>
        /// Caption names of the current grouping levels. SetGroup clears and refills this list on
        /// each call.
        /// </summary>
        public List<String> group_list = new List<string>();
        /// <summary>
        /// Default collection view over Common.positionDatas. SetGroup and btn_group_clear_Click
        /// edit its GroupDescriptions, and both return early while it is null.
        /// </summary>
        private ListCollectionView view;
        /// <summary>
        /// Last plain quote object per symbol, read by UseQuoteData to replay into OnQuote for a
        /// row that has no QuoteData yet.
        /// </summary>
        private ConcurrentDictionary<string, Object> dict_quoteData = new ConcurrentDictionary<String, Object>();
        /// <summary>
        /// Greeks object per symbol. OnQuoteGreeks stores one only when the key is absent, so the
        /// first record for a symbol stays cached. UseQuoteDataGreeks replays it.
        /// </summary>
        private ConcurrentDictionary<string, Object> dict_quoteDataGreeks = new ConcurrentDictionary<String, Object>();

        /// <summary>
        /// One-shot 10-second timer armed by btn_reload_Click. It is disposed by ReloadTimeOut or
        /// by the OrderManager_PositionReloadOK message, whichever runs first.
        /// </summary>
        private Timer reloadTimer = null;
        /// <summary>
        /// When empty, this grid accepts every refresh message. When set, it accepts only refreshes
        /// whose MsgData equals it. It is also the key into Common.dict_groupID_showAcc when the
        /// filter popup lists candidate values.
        /// </summary>
        public string groupID = "";

        /// <summary>
        /// One-shot timer that debounces RefreshView. StartRefreshTimer arms it only while it is
        /// null, and RefreshView sets it back to null before queueing SetFilter.
        /// </summary>
        private Timer refreshTimer = null;
        /// <summary>
        /// DataContext for the control's bindings. Message handlers and the analysis checkbox set
        /// EnableAnalysisAll and IsAnalysisAll on it.
        /// </summary>
        SOData sodata = new SOData();

        /// <summary>
        /// Display index of the last right-clicked header or cell, or -1 when there is none. The
        /// freeze menu item freezes up to and including this column.
        /// </summary>
        private int frozenColumnIndex = -1;

        /// <summary>
        /// Static list of subscribed symbols. btn_reload_Click unsubscribes each one from the "MC"
        /// topic and then clears the list.
        /// </summary>
        public static List<String> m_subSymbolList = new List<String>();
        private GroupPLConverter groupPLConverter;

        /// <summary>
        /// Committed product filter: the symbols currently ticked. The _temp twin holds a snapshot
        /// taken when the popup opens so Cancel can put it back. The account and currency pairs
        /// below work the same way.
        /// </summary>
        private List<String> list_filter_symbol = new List<string>();
        private List<String> list_filter_symbol_temp = new List<string>();

        /// <summary>
        /// Committed account filter, with entries written as BrokerID-Account, the same form used
        /// in Common.dict_groupID_showAcc.
        /// </summary>
        private List<String> list_filter_brokerAcc = new List<string>();
        private List<String> list_filter_brokerAcc_temp = new List<string>();

        /// <summary>
        /// Committed currency filter, holding CurrencyToClient values.
        /// </summary>
        private List<String> list_filter_currency = new List<string>();
        private List<String> list_filter_currency_temp = new List<string>();


        /// <summary>
        /// Which filter the popup is editing: "product", "account" or "currency", copied from the
        /// clicked funnel image's Tag. With any other value, the popup handlers touch none of the
        /// lists.
        /// </summary>
        private string filter_type = "";

        /// <summary>
        /// Wires up the grid, handlers, message subscriptions and theme brushes. Only the first
        /// instance gets past the self check. The constructor has no try/catch, so a failing
        /// int.Parse of the stored frozen count propagates to the caller.
        /// </summary>
        public UserControl4()
		{
            InitializeComponent();
            if(self == null)
            {
                self = this;
            }
            else
            {
                // Later instances stop here with nothing bound or registered.
                return;
            }
            

            this.DataContext = sodata;

            sodata.EnableAnalysisAll = false;

            // Restores the saved column layout before the display-index handler is attached at the
            // next steps, so the index changes made by the restore do not trigger
            // SaveColumnSetting.
            Common.RestoreDataGridColumnInfo(myDataGrid, "OrderManager_PositionColumnIndex", this);
            this.btn_allclose.Click += new RoutedEventHandler(btn_allclose_Click);

            this.btn_reload.Click += new RoutedEventHandler(btn_reload_Click);

            this.btn_clearFilter.Click += new RoutedEventHandler(btn_clearFilter_Click);

            // Left clicks toggle a row's IsFilter and right clicks record the target row and
            // column for the context menu. Column drags save the layout.
            this.myDataGrid.MouseLeftButtonUp += new MouseButtonEventHandler(myDataGrid_MouseLeftButtonUp);
            this.myDataGrid.MouseRightButtonUp += new MouseButtonEventHandler(myDataGrid_MouseRightButtonUp);
            this.myDataGrid.ColumnDisplayIndexChanged += new EventHandler<DataGridColumnEventArgs>(myDataGrid_ColumnDisplayIndexChanged);
            // A stored 0 (also the default when the property is unset) becomes 4 frozen columns. A
            // positive value is used as is, and a negative value leaves the grid's own
            // FrozenColumnCount unchanged.
            int frozen_column = int.Parse(I4Framework.Func.GetAppCommonProperty("OrderManager_PositionFrozenColumn", "0").ToString());
            if (frozen_column >= 0)
            {
                if (frozen_column == 0)
                {
                    this.myDataGrid.FrozenColumnCount = 4;
                }
                else
                {
                    this.myDataGrid.FrozenColumnCount = frozen_column;
                }
            }
            // The rows are the shared Common.positionDatas list itself, so any edit to that list
            // shows up in this grid.
            this.myDataGrid.ItemsSource = Common.positionDatas;
            // The grouping view is the grid's default view over that list.
            view = (ListCollectionView)CollectionViewSource.GetDefaultView(Common.positionDatas);

            // OnFrameworkMessageEx compares the Group text with these names to choose a branch.
            I4Framework.Func.RegisterMessage(this, "OrderManager_EnableAnalysisAll", false);
            I4Framework.Func.RegisterMessage(this, "OrderManager_RefreshPositionData", false);
            I4Framework.Func.RegisterMessage(this, "OrderManager_RefreshPositionData_Now", false);
            I4Framework.Func.RegisterMessage(this, "OrderManager_RefreshData", false);
            I4Framework.Func.RegisterMessage(this, "OrderManager_SetFilter", false);
            I4Framework.Func.RegisterMessage(this, "OrderManager_PositionFreezeColumn", false);
            I4Framework.Func.RegisterMessage(this, "OrderManager_PositionColumnIndex", false);
            I4Framework.Func.RegisterMessage(this, "OrderManager_ReCalcPL", false);
            I4Framework.Func.RegisterMessage(this, "OrderManager_AddAllPosition", false);
            I4Framework.Func.RegisterMessage(this, "OrderManager_PositionReloadOK", false);
            I4Framework.Func.RegisterMessage(this, "TCoreAPI_OnSymbolLookupUpdate", false);
            I4Framework.Func.RegisterMessage(this, "OrderManager_ShowLoadingPosition", false);
            I4Framework.Func.RegisterMessage(this, "OrderManager_ShowQueryPositionFailMsgWindow", false);

            // The quote connection opens on a worker thread so the constructor does not wait for
            // it. The event handlers are attached on that same thread only after Conn returns.
            if (QuoteAPI == null)
            {
                new Thread(() =>
                {
                    QuoteAPI = TCoreAPI.Quote.Conn();
                    QuoteAPI.OnCommandMsg += new _ITCQuoteAPIExEvents_OnCommandMsgEventHandler(QuoteAPI_OnCommandMsg);
                    // Quote events arrive at QuoteAPI_OnQuoteData, which sends Greeks and plain
                    // quotes to separate handlers.
                    QuoteAPI.OnQuoteData += new _ITCQuoteAPIExEvents_OnQuoteDataEventHandler(QuoteAPI_OnQuoteData);
                }).Start();
            }

            // The filter popup opens centred on its PlacementTarget, which
            // image_filter_MouseLeftButtonDown sets to the clicked funnel image.
            floatingFilter.Placement = PlacementMode.Center;

            if (Common.AppExtendedResources == "Dark")
            {
                // In the Dark theme, the loading overlay takes the main page background brush.
                this.border_loading.Background = I4Framework.Func.GetResource("MainPageBG") as System.Windows.Media.SolidColorBrush;
            }

            // One group style whose per-group container style comes from the selector resource.
            // SetGroup adds another only if this collection has been emptied.
            GroupStyle gs = new GroupStyle();
            gs.ContainerStyleSelector = this.FindResource("groupItemStyleSelector") as GroupItemStyleSelector2;
            myDataGrid.GroupStyle.Add(gs);

            // The converter instance is taken from the control's resources once, here.
            this.groupPLConverter = this.FindResource("groupPLConverter") as GroupPLConverter;

            // Starts the product, account and currency headers with their unfiltered styles.
            ResetFilterStyle();

            if (Common.AppExtendedResources == "Dark")
            {
                this.checkBox_filterAll.Foreground = I4Framework.Func.GetResource("DataGridFG") as System.Windows.Media.SolidColorBrush;
                this.boder_filter.Background = I4Framework.Func.GetResource("DataGridBG") as System.Windows.Media.SolidColorBrush;
                this.border_filter2.Background = I4Framework.Func.GetResource("DataGridDetailBG1") as System.Windows.Media.SolidColorBrush;
            }
            // The border brush is set in both themes; only the backgrounds depend on Dark.
            this.border_filter2.BorderBrush = I4Framework.Func.GetResource("DataGridBorder") as System.Windows.Media.SolidColorBrush;


            // The caption is the resource text with a letter appended. For example, a resource
            // text of "Group" gives "GroupA" and "GroupB".
            this.btn_group1.Content = I4Framework.Func.GetResource("TradeReport.k25", "Group") + "A";
            this.btn_group2.Content = I4Framework.Func.GetResource("TradeReport.k25", "Group") + "B";
        }

        /// <summary>
        /// Gives the product column (Columns[4]), the account column (Columns[3]) and the currency
        /// column the unfiltered header style, using the _white variants in the Dark theme. The
        /// indices are positions in Columns, not display order, so dragging columns does not change
        /// which header gets styled.
        /// </summary>
        private void ResetFilterStyle()
        {
            try
            {
                Style style = this.Resources["ProductColumnHeaderStyle"] as Style;
                if (Common.AppExtendedResources == "Dark")
                {
                    style = this.Resources["ProductColumnHeaderStyle_white"] as Style;
                }
                // Columns[4] is the product column in every header style switch of this class.
                // btn_filter_ok_Click uses the same index.
                myDataGrid.Columns[4].HeaderStyle = style;

                style = this.Resources["ShowAccountColumnHeaderStyle"] as Style;
                if (Common.AppExtendedResources == "Dark")
                {
                    style = this.Resources["ShowAccountColumnHeaderStyle_white"] as Style;
                }
                myDataGrid.Columns[3].HeaderStyle = style;

                // The currency column has no fixed index. It is found by header text equal to the
                // PositionReport.k42 resource, and only the first match is styled.
                foreach (var col in myDataGrid.Columns)
                {
                    var _col = col as DataGridTextColumn;
                    if (_col != null && _col.Header != null && _col.Header.ToString() == I4Framework.Func.GetResource("PositionReport.k42", "").ToString())
                    {
                        style = this.Resources["CurrencyColumnHeaderStyle"] as Style;
                        if (Common.AppExtendedResources == "Dark")
                        {
                            style = this.Resources["CurrencyColumnHeaderStyle_white"] as Style;
                        }
                        _col.HeaderStyle = style;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                I4Framework.Func.SystemLogger(Define.LogStatus.FAIL, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Walks up from the clicked element to the nearest cell or header. A click on neither, or
        /// on a header, clears the selection. A click inside a cell flips IsFilter on the selected
        /// row.
        /// </summary>
        private void myDataGrid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                DependencyObject dep = (DependencyObject)e.OriginalSource;
                // Stops at the first DataGridCell or DataGridColumnHeader ancestor, or at the top
                // of the visual tree, where GetParent returns null.
                while ((dep != null) && !(dep is DataGridCell) && !(dep is DataGridColumnHeader))
                {
                    dep = VisualTreeHelper.GetParent(dep);
                }

                if (dep == null)
                {
                    myDataGrid.SelectedIndex = -1;
                    return;
                }

                if (dep is DataGridColumnHeader)
                {
                    myDataGrid.SelectedIndex = -1;
                    return;
                }

                if (dep is DataGridCell)
                {
                    // The toggle applies to SelectedItem, not to the row read from the cell. With
                    // nothing selected, nothing changes.
                    PositionData pdata = myDataGrid.SelectedItem as PositionData;
                    if (pdata != null)
                    {
                        pdata.IsFilter = !pdata.IsFilter;
                    }
                }
            }
            catch (Exception ex)
            {
                I4Framework.Func.SystemLogger(Define.LogStatus.FAIL, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Empties all three committed filters and their snapshots and restores the plain headers.
        /// It then calls the OK handler, which closes the popup, hides the clear button (all lists
        /// are now empty) and calls SetFilter(null).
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

                // Passing null sender and args works because btn_filter_ok_Click reads neither.
                btn_filter_ok_Click(null, null);
            }
            catch(Exception ex)
            {
                I4Framework.Func.SystemLogger(Define.LogStatus.FAIL, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        private void QuoteAPI_OnCommandMsg(int MsgType, int MsgCode, string MsgString)
        {
        }

        /// <summary>
        /// 快速報價淨值變動
        /// </summary>
        /// <param name="SecurityType"></param>
        /// <param name="DataType"></param>
        /// <param name="QuoteData"></param>
        private void QuoteAPI_OnQuoteData(int SecurityType, int DataType, object QuoteData)
        {
            // Any exception from either handler is logged here and does not propagate back to the
            // quote event source.
            try
            {
                // DataType selects the handler. Types other than Greeks and plain quote are
                // dropped without any action.
                if(DataType == (int)Define.DataType.GREEKS)//希臘值
                {
                    OnQuoteGreeks(QuoteData, SecurityType);
                }
                else if(DataType == (int)Define.DataType.QUOTE)//一般報價
                {
                    OnQuote(QuoteData, SecurityType);
                }
            }
            catch (Exception ex)
            {
                I4Framework.Func.SystemLogger(Define.LogStatus.FAIL, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }
        
        

        /// <summary>
        /// Turns one Greeks record into display strings and writes them onto every row of
        /// Common.positionDatas whose Symbol matches. Rows of other symbols are left alone.
        /// </summary>
        private void OnQuoteGreeks(Object QuoteData, int SecurityType, PositionData positionData = null)
        {
            try
            {
                string hv_20 = "";
                string iv = "";
                string biv = "";
                string siv = "";
                string piv = "";
                string rho = "";

                string theo_val = "";
                string margin = "";

                // The direct cast throws InvalidCastException for any other object type, and the
                // outer catch logs it.
                TCQuoteWrapperAPILib.OptionGreeks optgreeks = (TCQuoteWrapperAPILib.OptionGreeks)QuoteData;

                // Caches only under a non-empty symbol, and only the first record seen; later
                // records for that symbol do not replace the cached object.
                if (optgreeks.Symbol != "")
                {
                    if (!dict_quoteDataGreeks.ContainsKey(optgreeks.Symbol))
                    {
                        dict_quoteDataGreeks[optgreeks.Symbol] = QuoteData;
                    }
                }

                // Feed values are integers scaled by 10^10, and Int64.MinValue means no value. For
                // example, HV_W4 = 253000000000 with frac_IV = 2 gives 25.3, printed as "25.30". A
                // missing value prints "0".
                hv_20 = optgreeks.HV_W4 == Int64.MinValue ? "0" : string.Format("{0:F" + Common.frac_IV + "}", Math.Round((decimal)optgreeks.HV_W4 / 10000000000, Common.frac_IV));
                iv = optgreeks.ImpVol == Int64.MinValue ? "0" : string.Format("{0:F" + Common.frac_IV + "}", Math.Round((decimal)optgreeks.ImpVol / 10000000000, Common.frac_IV));
                biv = optgreeks.BIV == Int64.MinValue ? "0" : string.Format("{0:F" + Common.frac_IV + "}", Math.Round((decimal)optgreeks.BIV / 10000000000, Common.frac_IV));
                siv = optgreeks.SIV == Int64.MinValue ? "0" : string.Format("{0:F" + Common.frac_IV + "}", Math.Round((decimal)optgreeks.SIV / 10000000000, Common.frac_IV));
                piv = optgreeks.PreImpVol == Int64.MinValue ? "0" : string.Format("{0:F" + Common.frac_IV + "}", Math.Round((decimal)optgreeks.PreImpVol / 10000000000, Common.frac_IV));
                // Rho follows the same scale but uses its own decimal count, frac_Rho.
                rho = optgreeks.Rho == Int64.MinValue ? "0" : string.Format("{0:F" + Common.frac_Rho + "}", Math.Round((decimal)optgreeks.Rho / 10000000000, Common.frac_Rho));

                // TheoVal is left unrounded here and becomes "" when missing. The empty string
                // skips the tick rounding below and blanks the Theory column.
                theo_val = optgreeks.TheoVal == Int64.MinValue ? "" : ((decimal)optgreeks.TheoVal / 10000000000).ToString();
                margin = optgreeks.Margin == Int64.MinValue ? "" : ((decimal)optgreeks.Margin / 10000000000).ToString();

                // Delta is divided by a further 100 on top of the 10^10 scale. For example,
                // 500000000000 / 10^10 / 100 = 0.5. A missing value becomes 0, not an empty
                // string.
                decimal _delta = optgreeks.Delta == Int64.MinValue ? 0 : Math.Round((decimal)optgreeks.Delta / 10000000000 / 100, Common.frac_Delta);
                decimal _gamma = optgreeks.Gamma == Int64.MinValue ? 0 : Math.Round((decimal)optgreeks.Gamma / 10000000000, Common.frac_Gamma);
                decimal _theta = optgreeks.Theta == Int64.MinValue ? 0 : Math.Round((decimal)optgreeks.Theta / 10000000000, Common.frac_Theta);
                decimal _vega = optgreeks.Vega == Int64.MinValue ? 0 : Math.Round((decimal)optgreeks.Vega / 10000000000, Common.frac_Vega);

                // The theoretical value is rounded to as many decimals as the tick size shows
                // after its '.'. For example, TickSize "0.05" gives 2 places. A TickSize that does
                // not parse gives 0 places.
                if (theo_val != "")
                {
                    var instrumentInfo = TCoreAPI.Util.GetInstrumentInfo(optgreeks.Symbol);
                    double tick_size = 0;
                    int formatCount = -1;
                    if (double.TryParse(instrumentInfo.TickSize, out tick_size))
                    {
                        string tickStringValue = tick_size.ToString();
                        formatCount = tickStringValue.Length - tickStringValue.IndexOf('.') - 1;
                    }
                    else
                    {
                        formatCount = 0;
                    }
                    // Rounds midpoints away from zero. For example, 12.345 at 2 places gives
                    // 12.35, where banker's rounding would give 12.34.
                    theo_val = string.Format("{0:F" + formatCount + "}", Math.Round(decimal.Parse(theo_val), formatCount, MidpointRounding.AwayFromZero));
                }


                int i = 0;

                // Loops by index over the shared list. Each row has its own try, so a failure on
                // one row is logged and the remaining rows still update.
                for (i = 0; i < Common.positionDatas.Count; i++)
                {
                    try
                    {
                        var pdata = Common.positionDatas[i];
                        if (pdata.Symbol == optgreeks.Symbol)
                        {

                            // A row keeps the first Greeks object it receives. UseQuoteDataGreeks
                            // checks this field to decide whether to replay from the cache.
                            if (pdata.QuoteDataGreeks == null)
                            {
                                pdata.QuoteDataGreeks = QuoteData;
                            }

                            string qty_delta = string.Format("{0:F" + Common.frac_Delta + "}", _delta);
                            string qty_gamma = string.Format("{0:F" + Common.frac_Gamma + "}", _gamma);
                            string qty_theta = string.Format("{0:F" + Common.frac_Theta + "}", _theta);
                            string qty_vega = string.Format("{0:F" + Common.frac_Vega + "}", _vega);

                            // Position-weighted values multiply the per-contract value by the
                            // signed Qty. For example, delta 0.5 with Qty -3 gives -1.50 at two
                            // places.
                            string qty_delta2 = string.Format("{0:F" + Common.frac_Delta + "}", (_delta * (decimal)pdata.Qty));
                            string qty_gamma2 = string.Format("{0:F" + Common.frac_Gamma + "}", (_gamma * (decimal)pdata.Qty));
                            string qty_theta2 = string.Format("{0:F" + Common.frac_Theta + "}", (_theta * (decimal)pdata.Qty));
                            string qty_vega2 = string.Format("{0:F" + Common.frac_Vega + "}", (_vega * (decimal)pdata.Qty));

                            
                            // HV20 and the four volatility strings are copied as formatted above,
                            // the same for every matching row.
                            pdata.HV20 = hv_20;

                            pdata.IV = iv;
                            pdata.BIV = biv;
                            pdata.SIV = siv;
                            pdata.PIV = piv;

                            // Futures show a fixed 1 in Delta and the signed Qty in QtyDelta,
                            // whatever the feed sends.
                            if (optgreeks.Symbol.StartsWith("TC.F."))//期貨合約 delta=1
                            {
                                pdata.Delta = string.Format("{0:F" + Common.frac_Delta + "}", 1);
                            }
                            else
                            {
                                pdata.Delta = qty_delta;
                            }


                            pdata.Gamma = qty_gamma;
                            pdata.Theta = qty_theta;
                            pdata.Vega = qty_vega;

                            if(optgreeks.Symbol.StartsWith("TC.F."))//期貨合約 delta=1
                            {
                                // For futures, QtyDelta is the signed Qty itself. For example, Qty
                                // 4 prints "4.00" at frac_Delta 2.
                                pdata.QtyDelta = string.Format("{0:F" + Common.frac_Delta + "}", (decimal)pdata.Qty);
                            }
                            else
                            {
                                pdata.QtyDelta = qty_delta2;
                            }

                            pdata.QtyGamma = qty_gamma2;
                            pdata.QtyTheta = qty_theta2;
                            pdata.QtyVega = qty_vega2;

                            pdata.Rho = rho;

                            // Theory gets the tick-rounded string, or "" when TheoVal was missing.
                            pdata.Theory = theo_val;
                        }
                    }
                    catch (Exception ex)
                    {
                        I4Framework.Func.SystemLogger(Define.LogStatus.FAIL, this, ex.Message + Environment.NewLine + ex.StackTrace);
                    }
                }
            }
            catch (Exception ex)
            {
                I4Framework.Func.SystemLogger(Define.LogStatus.FAIL, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// 重新計算每個帳號的損益
        /// </summary>
        /// <param name="broker_acc"></param>
        private void SendTotalPLToMargin(string broker_acc)
        {
            // Sums the DayPL of shown, non-flat positions for one "BrokerID-Account" key into a
            // total and a futures-only total, converting currencies where needed. This runs once
            // per matching margin row. Each total is sent only when it differs from the value
            // cached in Common.m_dict_AccPL or m_dict_AccPLFuture under "broker_acc-currency".
            try
            {
                // An account missing from Common.accountMap is skipped: nothing is cached and
                // nothing is sent.
                if (!Common.accountMap.Keys.ToList().Contains(broker_acc))
                {
                    return;
                }

                // Counts the margin rows for this account. More than one row switches on the
                // base-currency rule below.
                int count = 0;
                foreach (var marginData in Common.marginData)
                {
                    if (marginData.BrokerID + "-" + marginData.Account == broker_acc)
                    {
                        count++;
                    }
                }


                foreach (var marginData in Common.marginData)
                {
                    if (marginData.BrokerID + "-" + marginData.Account != broker_acc)
                    {
                        continue;
                    }

                    decimal total_pl = 0;
                    total_pl = 0;


                    decimal total_pl_future = 0;
                    total_pl_future = 0;

                    // The target currency is CurrencyToSystem, falling back to CurrencyToClient
                    // when that is empty. It is also the currency part of both cache keys.
                    string currencyToClient = marginData.CurrencyToSystem;

                    if (currencyToClient == "")
                    {
                        currencyToClient = marginData.CurrencyToClient;
                    }

                    // With several margin rows, positions are summed only for the row whose
                    // CurrencyToClient equals Common.BaseCurrencyString. The other rows keep
                    // totals of 0, and those zeros still go through the compare-and-send steps
                    // below.
                    if (count > 1)
                    {
                        if (marginData.BrokerID + "-" + marginData.Account == broker_acc && marginData.CurrencyToClient == Common.BaseCurrencyString)
                        {
                            // Loops over a ToList copy of list_all_position, so the loop does not
                            // enumerate the live collection.
                            var position_data_list = Common.list_all_position.ToList();

                            foreach (var pdata in position_data_list)
                            {
                                if (pdata.BrokerID + "-" + pdata.Account == broker_acc)
                                {
                                    // Flat positions (both summed quantities 0) and rows with
                                    // IsShow false add nothing.
                                    if (pdata.SumLongQty != 0 || pdata.SumShortQty != 0)
                                    {
                                        if (!pdata.IsShow)
                                        {
                                            continue;
                                        }
                                        decimal _dayPL = pdata.DayPL;

                                        // The rate key is "from/to", for example "USD/EUR" for a
                                        // USD position summed into EUR. If the rate text does not
                                        // parse, the P&L is added unconverted. For example, DayPL
                                        // 100 at rate 30.5 adds 3050.
                                        string cashRateExchStr = TCoreAPI.Util.GetCurrencyExchangeRate(pdata.CurrencyToClient + "/" + currencyToClient);
                                        if (currencyToClient != pdata.CurrencyToClient)
                                        {
                                            decimal exchangeRate = 0;
                                            if (decimal.TryParse(cashRateExchStr, out exchangeRate))
                                            {
                                                _dayPL *= exchangeRate;
                                            }
                                        }

                                        total_pl += _dayPL;

                                        // Futures positions (symbol prefix "TC.F.") also add to
                                        // the futures-only total.
                                        if (pdata.Symbol.StartsWith("TC.F."))
                                        {
                                            total_pl_future += _dayPL;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // With a single margin row, all of the account's positions are summed into
                        // that row's currency, with no base-currency check.
                        if (marginData.BrokerID + "-" + marginData.Account == broker_acc)
                        {
                            var position_data_list = Common.list_all_position.ToList();
                            foreach (var pdata in position_data_list)
                            {
                                if (pdata.BrokerID + "-" + pdata.Account == broker_acc)
                                {
                                    if (pdata.SumLongQty != 0 || pdata.SumShortQty != 0)
                                    {
                                        if (!pdata.IsShow)
                                        {
                                            continue;
                                        }
                                        decimal _dayPL = pdata.DayPL;

                                        string cashRateExchStr = TCoreAPI.Util.GetCurrencyExchangeRate(pdata.CurrencyToClient + "/" + currencyToClient);
                                        if (currencyToClient != pdata.CurrencyToClient)
                                        {
                                            decimal exchangeRate = 0;
                                            if (decimal.TryParse(cashRateExchStr, out exchangeRate))
                                            {
                                                _dayPL *= exchangeRate;
                                            }
                                        }

                                        total_pl += _dayPL;

                                        if (pdata.Symbol.StartsWith("TC.F."))
                                        {
                                            total_pl_future += _dayPL;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Sends only on a change or the first time a key is seen. For example, cached
                    // 120 and new 120 sends nothing, while new 125 stores and sends. The message
                    // list is [key, total text, broker_acc].
                    bool needUpdate = false;
                    if (Common.m_dict_AccPL.ContainsKey(broker_acc + "-" + currencyToClient))
                    {
                        decimal oldTotalPL = Common.m_dict_AccPL[broker_acc + "-" + currencyToClient];
                        if (oldTotalPL != total_pl)
                        {
                            needUpdate = true;
                        }
                    }
                    else
                    {
                        needUpdate = true;
                    }

                    if (needUpdate)
                    {
                        Common.m_dict_AccPL[broker_acc + "-" + currencyToClient] = total_pl;
                        List<string> totalList = new List<string>();
                        totalList.Add(broker_acc + "-" + currencyToClient);
                        totalList.Add(total_pl.ToString());
                        totalList.Add(broker_acc);

                        I4Framework.Func.SendMessage(this, Define.MessageType.System, totalList, "OrderManager_ChangeAccountPositionPL");
                    }

                    // The futures total follows the same rule on its own, so one of the two
                    // messages can go out without the other.
                    bool needUpdate2 = false;
                    if (Common.m_dict_AccPLFuture.ContainsKey(broker_acc + "-" + currencyToClient))
                    {
                        decimal oldTotalPLFuture = Common.m_dict_AccPLFuture[broker_acc + "-" + currencyToClient];
                        if (oldTotalPLFuture != total_pl_future)
                        {
                            needUpdate2 = true;
                        }
                    }
                    else
                    {
                        needUpdate2 = true;
                    }

                    if (needUpdate2)
                    {
                        Common.m_dict_AccPLFuture[broker_acc + "-" + currencyToClient] = total_pl_future;
                        List<string> totalList = new List<string>();
                        totalList.Add(broker_acc + "-" + currencyToClient);
                        totalList.Add(total_pl_future.ToString());
                        totalList.Add(broker_acc);

                        I4Framework.Func.SendMessage(this, Define.MessageType.System, totalList, "OrderManager_ChangeAccountPositionPLFuture");
                    }
                }
            }
            catch (Exception ex)
            {
                I4Framework.Func.SystemLogger(Define.LogStatus.FAIL, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// 重新計算每個部位的損益
        /// </summary>
        /// <param name="data"></param>
        private void CalculatePL(PositionData data)
        {
            // Derives a row's DayPL and OpenPL from its MarketValue, PositionCost and OpenCost
            // strings and sets the colour codes (0 plain, 1 up, 2 down). Strings that do not parse
            // count as 0.
            try
            {
                int qty = data.Qty;

                // AvgPrice uses the same 10^10 scale as the quote fields.
                decimal avg_price = (decimal)data.AvgPrice / 10000000000;

                decimal mkt_val = 0;
                decimal.TryParse(data.MarketValue, out mkt_val);

                decimal pos_cost = 0;
                decimal.TryParse(data.PositionCost, out pos_cost);

                decimal open_cost = 0;
                decimal.TryParse(data.OpenCost, out open_cost);

                decimal day_pl = 0;

                decimal open_pl = 0;

                var instrumentInfo = TCoreAPI.Util.GetInstrumentInfo(data.Symbol);
                // A flat row (Qty 0) takes day P&L from AvgPrice alone. It is negative when the
                // long average exceeds the short average and positive otherwise, then multiplied
                // by PointValue if that parses. For example, AvgPrice 2.5 with the long average
                // higher and PointValue 50 gives -125.
                if (qty == 0)
                {
                    decimal long_avgprice = (decimal)data.LongAvgPrice / 10000000000;
                    decimal short_avgprice = (decimal)data.ShortAvgPrice / 10000000000;
                    if (long_avgprice > short_avgprice)
                    {
                        day_pl = avg_price * -1;
                    }
                    else
                    {
                        day_pl = avg_price * 1;
                    }
                    decimal factor = 0;
                    if (decimal.TryParse(instrumentInfo.PointValue, out factor))
                    {
                        day_pl *= factor;
                    }
                }
                else
                {
                    // Open rows use day P&L = MarketValue - PositionCost. For example, 10500 -
                    // 10000 = 500.
                    day_pl = mkt_val - pos_cost;
                }

                // An OpenCost of 0 means no open cost is known. OpenPL is then set to
                // Int64.MinValue whatever HasPrice says.
                if (open_cost == 0)
                {
                    open_pl = 0;
                }
                else
                {
                    open_pl = mkt_val - open_cost;
                }

                if (open_cost == 0)
                {
                    // Int64.MinValue is the same "no value" marker the quote fields use.
                    data.OpenPL = Int64.MinValue;
                }
                else if (data.HasPrice)
                {
                    data.OpenPL = open_pl;
                    int colorOpenPL = 0;//0:一般字體 1:價格上漲 2:價格下跌
                    if (open_pl == 0)
                    {
                        colorOpenPL = 0;
                    }
                    else if (open_pl > 0)
                    {
                        colorOpenPL = 1;
                    }

                    else if (open_pl < 0)
                    {
                        colorOpenPL = 2;
                    }
                    data.ColorOpenPL = colorOpenPL;
                }
                else
                {
                    data.OpenPL = Int64.MinValue;
                    int colorOpenPL = 0;//0:一般字體 1:價格上漲 2:價格下跌
                    data.ColorOpenPL = colorOpenPL;
                }

                // DayPL depends only on HasPrice; OpenPL above also needs a non-zero OpenCost.
                if (data.HasPrice)
                {
                    data.DayPL = day_pl;
                    int colorDayPL = 0;//0:一般字體 1:價格上漲 2:價格下跌
                    if (day_pl == 0)
                    {
                        colorDayPL = 0;
                    }
                    else if (day_pl > 0)
                    {
                        colorDayPL = 1;
                    }

                    else if (day_pl < 0)
                    {
                        colorDayPL = 2;
                    }
                    data.ColorDayPL = colorDayPL;
                }
                else
                {
                    // Without a price, DayPL becomes Int64.MinValue, and SendTotalPLToMargin adds
                    // whatever DayPL holds for shown, non-flat rows.
                    data.DayPL = Int64.MinValue;
                    int colorDayPL = 0;//0:一般字體 1:價格上漲 2:價格下跌
                    data.ColorDayPL = colorDayPL;
                }
            }
            catch (Exception ex)
            {
                I4Framework.Func.SystemLogger(Define.LogStatus.FAIL, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// 計算全部PL總和
        /// </summary>
        /// <param name="broker_acc"></param>
        /// <returns></returns>
        private decimal CountTotalPL(string broker_acc)
        {
            // Returns one account's summed DayPL, or 0 after any exception.
            try
            {
                decimal total_pl = 0;

                int count = 0;
                foreach (var marginData in Common.marginData)
                {
                    if (marginData.BrokerID + "-" + marginData.Account == broker_acc)
                    {
                        count++;
                    }
                }

                // With several margin rows, each row's currency picks only the positions in that
                // same currency, so the rate conversion never applies in this branch. IsShow is
                // not tested here.
                if (count > 1)
                {
                    foreach (var marginData in Common.marginData)
                    {
                        if (marginData.BrokerID + "-" + marginData.Account == broker_acc)
                        {
                            string currencyToClient = marginData.CurrencyToClient;
                            var position_data_list = Common.list_all_position.ToList();
                            foreach (var pdata in position_data_list)
                            {
                                if (pdata.BrokerID + "-" + pdata.Account == broker_acc && pdata.CurrencyToClient == currencyToClient)
                                {
                                    if (pdata.SumLongQty != 0 || pdata.SumShortQty != 0)
                                    {
                                        decimal _dayPL = pdata.DayPL;

                                        string cashRateExchStr = TCoreAPI.Util.GetCurrencyExchangeRate(pdata.CurrencyToClient + "/" + currencyToClient);
                                        if (currencyToClient != pdata.CurrencyToClient)
                                        {
                                            decimal exchangeRate = 0;
                                            if (decimal.TryParse(cashRateExchStr, out exchangeRate))
                                            {
                                                _dayPL *= exchangeRate;
                                            }
                                        }

                                        total_pl += _dayPL;
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // With one margin row, currencyToClient is that row's currency. With no row it
                    // stays "", and each position's rate lookup key becomes "CCY/".
                    string currencyToClient = "";

                    foreach (var marginData in Common.marginData)
                    {
                        if (marginData.BrokerID + "-" + marginData.Account == broker_acc)
                        {
                            currencyToClient = marginData.CurrencyToClient;
                        }
                    }

                    var position_data_list = Common.list_all_position.ToList();
                    foreach (var pdata in position_data_list)
                    {
                        if (pdata.BrokerID + "-" + pdata.Account == broker_acc)
                        {
                            if (pdata.SumLongQty != 0 || pdata.SumShortQty != 0)
                            {
                                // Only this single-row branch skips rows with IsShow false.
                                if (!pdata.IsShow)
                                {
                                    continue;
                                }
                                decimal _dayPL = pdata.DayPL;

                                string cashRateExchStr = TCoreAPI.Util.GetCurrencyExchangeRate(pdata.CurrencyToClient + "/" + currencyToClient);
                                if (currencyToClient != pdata.CurrencyToClient)
                                {
                                    decimal exchangeRate = 0;
                                    if (decimal.TryParse(cashRateExchStr, out exchangeRate))
                                    {
                                        _dayPL *= exchangeRate;
                                    }
                                }

                                total_pl += _dayPL;
                            }
                        }
                    }
                }

                return total_pl;
            }
            catch (Exception ex)
            {
                I4Framework.Func.SystemLogger(Define.LogStatus.FAIL, this, ex.Message + Environment.NewLine + ex.StackTrace);
                return 0;
            }
        }

        private static Action<String> br = null;

        private void btn_reload_Click(object sender, RoutedEventArgs e)
        {
            // Unsubscribes every tracked symbol, asks for a position reload, disables the button
            // with a "Reloading..." caption and arms a 10-second timeout. The button comes back
            // either through OrderManager_PositionReloadOK or after the timeout dialog is closed.
            try
            {
                // symbolNow is the same list object as m_subSymbolList, not a copy.
                // Parallel.ForEach finishes every item before Clear runs.
                List<String> symbolNow = m_subSymbolList;

                if (br == null)
                {
                    // The unsubscribe delegate is built once, on the first reload, and reused on
                    // every later reload.
                    br = (Action<String> )((x) =>
                    {
                        QuoteAPI.TopicUnsubscribe("MC", x);
                    });
                }

                // Each symbol's "MC" topic is unsubscribed in parallel. If QuoteAPI is still null,
                // the resulting exception reaches the catch below.
                System.Threading.Tasks.Parallel.ForEach(symbolNow, br);

                m_subSymbolList.Clear();

                // The reload request goes out as a System message with an empty payload.
                I4Framework.Func.SendMessage(this, Define.MessageType.System, "", "ReloadPositionData");

                btn_reload.IsEnabled = false;
                btn_reload.Content = I4Framework.Func.GetResource("PositionReport.k003", "Reloading...").ToString();


                // A timer that is already running is left alone, so it keeps its original
                // 10-second deadline.
                if (reloadTimer == null)
                {
                    reloadTimer = new Timer(ReloadTimeOut, null, 10000, 0);
                }
            }
            catch (Exception ex)
            {
                I4Framework.Func.SystemLogger(Define.LogStatus.FAIL, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        private void ReloadTimeOut(object state)
        {
            // Runs on a thread-pool thread when 10 seconds pass without a reload reply. It
            // disposes the timer and shows the timeout dialog, which ShowQueryFaileMessageWindow
            // marshals to the UI thread.
            try
            {
                if (reloadTimer != null)
                {
                    reloadTimer.Dispose();
                    reloadTimer = null;
                }

                ShowQueryFaileMessageWindow((int)PositionResult.QUERY_TIMEOUT);
            }
            catch(Exception ex)
            {
                I4Framework.Func.SystemLogger(Define.LogStatus.FAIL, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        private void ShowQueryFaileMessageWindow(int msg_type)
        {
            // Queued on the dispatcher so timer callbacks and message handlers can call it from
            // any thread.
            this.Dispatcher.BeginInvoke(
            DispatcherPriority.Normal,
            new ThreadStart(
            delegate()
            {
                try
                {
                    DialogWindow win = new DialogWindow(msg_type, true, "", "");
                    win.Owner = Application.Current.MainWindow;
                    win.ShowDialog();

                    // The button and loading overlay are restored only after the modal dialog has
                    // been closed.
                    btn_reload.IsEnabled = true;
                    btn_reload.Content = I4Framework.Func.GetResource("Margin.k26", "Reload").ToString();
                    border_loading.Visibility = System.Windows.Visibility.Collapsed;
                }
                catch(Exception ex)
                {
                    I4Framework.Func.SystemLogger(Define.LogStatus.FAIL, this, ex.Message + Environment.NewLine + ex.StackTrace);
                }
            }));
        }

        private void btn_group_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Reuses the open SetGroupWindow if one exists, setting its parent_report to null
                // and its parent_position to this grid before showing it modally.
                if (SetGroupWindow.self == null)
                {
                    SetGroupWindow win = new SetGroupWindow((int)WindowType.PositionReport);
                    win.Owner = I4Framework.Prop.MainWindow;
                    win.parent_position = this;
                    win.ShowDialog();
                }
                else
                {
                    SetGroupWindow.self.parent_report = null;
                    SetGroupWindow.self.parent_position = this;
                    SetGroupWindow.self.ShowDialog();
                }
            }
            catch(Exception ex)
            {
                I4Framework.Func.SystemLogger(Define.LogStatus.FAIL, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// 一鍵全平
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_allclose_Click(object sender, RoutedEventArgs e)
        {
            // Asks for confirmation and warns if some shown row has MARKET in its order types
            // while the matrix query with code 6 returns "FALSE". It then closes every row in the
            // grid through ClosePosition with the Market price type.
            try
            {
                TCoreAPI.DialogWindow win = new TCoreAPI.DialogWindow(false);
                win.Owner = Application.Current.MainWindow;
                win.Width = 320;
                win.Height = 180;
                win.txtBlock1.Text = I4Framework.Func.GetResource("OrderManager.DialogWindow.k04", "") + Environment.NewLine
                             + I4Framework.Func.GetResource("OrderManager.DialogWindow.k05", "") + Environment.NewLine
                             + I4Framework.Func.GetResource("OrderManager.DialogWindow.k06", "");
                win.ShowDialog();

                // DialogResult is null when the window closes without a choice. Only an explicit
                // true goes on.
                if (win.DialogResult != null && win.DialogResult.Value == true)
                {

                    bool some_product = false;

                    // Items holds the grid's current items, so rows removed by the view's filter
                    // are not scanned.
                    var position_list = myDataGrid.Items.Cast<PositionData>().ToList();
                    if (position_list != null && position_list.Count > 0)
                    {
                        foreach (var pdata in position_list)
                        {
                            if (!pdata.IsShow)
                            {
                                continue;
                            }

                            // Matrix query 0 returns the order-type text, and query 6 is compared
                            // with "FALSE". The scan stops at the first shown row that matches
                            // both.
                            string _val = ToggleButtons.TradeAPI.GetOrderTypeMatrix(pdata.BrokerID, pdata.Account, pdata.Symbol, 0).ToUpper();
                            string _val2 = ToggleButtons.TradeAPI.GetOrderTypeMatrix(pdata.BrokerID, pdata.Account, pdata.Symbol, 6).ToUpper();

                            _val = _val.ToUpper();

                            if (_val.Contains("MARKET") && _val2 == "FALSE")
                            {
                                some_product = true;
                                break;
                            }
                        }
                    }

                    if (some_product)
                    {
                        var content = I4Framework.Func.GetResource("PositionReport.k95", "Some Products").ToString();
                        Window win2 = TCoreAPI.Util.ShowDialogMessage((int)MessageWindowButtonType.OKCancel, content);
                        // Only an explicit false stops the close. Closing the warning without a
                        // choice still goes ahead.
                        if (win2.DialogResult != null && win2.DialogResult.Value == false)
                        {
                            return;
                        }
                    }

                    // The grid's current Items are captured once. Each row is then closed by its
                    // own ClosePosition in turn on the UI thread, and each failure is logged
                    // separately.
                    var list_temp = myDataGrid.Items.Cast<PositionData>().ToList();
                    foreach (var data in list_temp)
                    {
                        try
                        {
                            ClosePosition(data, (int)DealPriceType.Market, 0);
                        }
                        catch (Exception ex)
                        {
                            I4Framework.Func.SystemLogger(Define.LogStatus.FAIL, this, ex.Message + Environment.NewLine + ex.StackTrace);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                I4Framework.Func.SystemLogger(Define.LogStatus.FAIL, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        private void btn_close_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // 平倉作業...(包含不同市場別、平倉種類)
                PositionData pdata = myDataGrid.SelectedItem as PositionData;
                // Opens ClosePositionWindow for the selected row, owned by this control's window,
                // or by the main window when the control is not inside one.
                ClosePositionWindow win = new ClosePositionWindow(pdata);

                var _win = Window.GetWindow(this);
                if (_win == null)
                {
                    win.Owner = Application.Current.MainWindow;
                }
                else
                {
                    win.Owner = _win;
                }

                win.ShowDialog();
            }
            catch (Exception ex)
            {
                I4Framework.Func.SystemLogger(Define.LogStatus.FAIL, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }

        }

        private void ClosePosition(PositionData pdata, int price_type = 0, int tick=0)
        {
            // Price type 0 means choose automatically from the order-type matrix: MARKET first,
            // then 5LVLMKT, then BST. If none is listed, a dialog names the symbol and nothing is
            // sent. Any other price_type is used as given. Stocks close LongAvailable on the row's
            // Side; futures and options close long and short availability as separate orders.
            try
            {
                I4Framework.Func.SystemLogger(Define.LogStatus.INFO, this, "[ClosePosition] brokerid=" + pdata.BrokerID + " account=" + pdata.Account + " symbol=" + pdata.Symbol + " GetOrderTypeMatrix start...");
                string tradingSupport = ToggleButtons.TradeAPI.GetOrderTypeMatrix(pdata.BrokerID, pdata.Account, pdata.Symbol, 0).ToUpper();
                I4Framework.Func.SystemLogger(Define.LogStatus.INFO, this, "[ClosePosition] brokerid=" + pdata.BrokerID + " account=" + pdata.Account + " symbol=" + pdata.Symbol + " GetOrderTypeMatrix=" + tradingSupport);
                tradingSupport = tradingSupport.ToUpper();
                var limitPriceType = price_type;


                if(price_type == 0)
                {
                    // Contains checks substrings of the upper-cased matrix text, so the order of
                    // the tests sets the preference. For example, "LIMIT:ROD;BST:IOC" has no
                    // MARKET and no 5LVLMKT and picks BST.
                    if (tradingSupport.Contains("MARKET"))
                    {
                        limitPriceType = (int)DealPriceType.Market;/* 市價 */
                    }
                    else if (tradingSupport.Contains("5LVLMKT"))
                    {
                        limitPriceType = (int)DealPriceType.FiveLevelMarket;/* 五檔市價 */
                    }
                    else if (tradingSupport.Contains("BST"))
                    {
                        limitPriceType = (int)DealPriceType.BST;/* BST */
                    }
                    else
                    {
                        I4Framework.Func.SystemLogger(Define.LogStatus.INFO, this, pdata.Symbol + " 平倉支援單別找不到 OrderTypeMatrix=" + tradingSupport);
                        var symbolName = Util.GetSymbolName(pdata.Symbol);
                        var commandWindow = new DialogWindow(6, true, "", "");

                        commandWindow.Owner = I4Framework.Prop.MainWindow;
                        // The dialog text is the resource message with the symbol name in brackets
                        // on a second line.
                        commandWindow.text1.Text = I4Framework.Func.GetResource("CloseAllPosition.k11", "Order type not support").ToString() + Environment.NewLine + "(" + symbolName + ")";
                        commandWindow.ShowDialog();
                        return;
                    }


                }

                // A stock row closes only when its net quantity is long and some long quantity is
                // free. The order size is LongAvailable, not Qty. Other stock rows are only
                // logged.
                if (pdata.Symbol.StartsWith("TC.S."))/* 股票 */
                {
                    if (pdata.Qty > 0 && pdata.LongAvailable > 0)
                    {
                        int qty = pdata.LongAvailable;
                        int side = pdata.Side;
                        CloseStockPosition(pdata, Math.Abs(qty), side, limitPriceType, tick);
                    }
                    else
                    {
                        I4Framework.Func.SystemLogger(Define.LogStatus.INFO, this, pdata.Symbol + " 不可平倉 Qty=" + pdata.Qty + " LongAvailable=" + pdata.LongAvailable);
                    }
                    
                }
                else if (pdata.Symbol.StartsWith("TC.F.") || pdata.Symbol.StartsWith("TC.O."))/* 期權、期貨 */
                {
                    // LongAvailable is closed with side 1 (sell) and ShortAvailable with side 2
                    // (buy). A row holding both sends two separate calls.
                    if (pdata.LongAvailable > 0)
                    {
                        int qty1 = pdata.LongAvailable;
                        int side1 = 1;
                        CloseFutureOptionPosition(pdata, qty1, side1, limitPriceType, tick);
                    }

                    if (pdata.ShortAvailable > 0)
                    {
                        int qty1 = pdata.ShortAvailable;
                        int side1 = 2;
                        CloseFutureOptionPosition(pdata, qty1, side1, limitPriceType, tick);
                    }
                }
            }
            catch (Exception ex)
            {
                I4Framework.Func.SystemLogger(Define.LogStatus.FAIL, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// 平股票部位
        /// </summary>
        /// <param name="pdata"></param>
        /// <param name="qty"></param>
        /// <param name="side"></param>
        /// <param name="price_type"></param>
        /// <param name="tick"></param>
        private void CloseStockPosition(PositionData pdata, int qty, int side, int price_type, int tick)
        {
            // Builds one stock order for qty shares: side 1 sells and side 2 buys. Any other side
            // value leaves Side at its default, and price_msg then holds only " Qty=".
            try
            {
                string account = pdata.Account;
                string product = pdata.Product;
                string broker_id = pdata.BrokerID;
                NOPStock stock = new NOPStock();
                stock.Symbol = pdata.Symbol;
                stock.BrokerID = broker_id;
                stock.Account = account;
                stock.OrderQty = Convert.ToInt32(qty);
                stock.Strategy = I4Framework.Func.GetResource("CancelPositionStrategy", "Close Position").ToString();

                // UserKey1 carries the member ID and UserKey3 the fixed tag "OrderTicket".
                // UserKey2 gets a JSON note further down.
                stock.UserKey1 = Member.MemberID;
                stock.UserKey3 = "OrderTicket";
                
                // A price_type not listed below leaves OrderType, TimeInForce and Price at their
                // defaults.
                switch (price_type)
                {
                    case 0://市價
                        //OrderType
                        stock.OrderType = (int)OrderType.MARKET;//市價 

                        //TimeInForce
                        stock.TimeInForce = (int)OrderPeriodType.IOC;//ROD=1 IOC=2 FOK=3

                        stock.Price = "0";

                        break;
                    case 1://對盤價
                        //OrderType
                        stock.OrderType = (int)OrderType.LIMIT;

                        //TimeInForce
                        stock.TimeInForce = (int)OrderPeriodType.ROD;
                        // Counter price: a sell takes the Bid and a buy takes the Ask, each
                        // converted to the symbol's trade format.
                        if(side == 1)
                        {
                            stock.Price = Util.ConvertToTrade(pdata.Symbol, pdata.Bid).ToString();
                        }
                        else
                        {
                            stock.Price = Util.ConvertToTrade(pdata.Symbol, pdata.Ask).ToString();
                        }

                        break;
                    case 2://超/跌價
                        //OrderType
                        stock.OrderType = (int)OrderType.LIMIT;

                        //TimeInForce
                        stock.TimeInForce = (int)OrderPeriodType.ROD;

                        // Offsets TradingPrice by tick steps: down for a sell, up for a buy. For
                        // example, tick 2 sets a sell two ticks below. A TradingPrice that does
                        // not parse starts from 0.
                        decimal price = 0;
                        decimal.TryParse(pdata.TradingPrice, out price);
                        if (side == 1)
                        {
                            price = Util.GetPriceByTick(pdata.Symbol, price, -tick);
                            
                        }
                        else
                        {
                            price = Util.GetPriceByTick(pdata.Symbol, price, tick);
                        }

                        stock.Price = Util.ConvertToTrade(pdata.Symbol, price.ToString()).ToString();

                        break;
                    case 3://五檔市價
                        //OrderType
                        stock.OrderType = (int)OrderType.FiveLevelMarket;

                        //TimeInForce
                        stock.TimeInForce = (int)OrderPeriodType.IOC;

                        stock.Price = "0";

                        break;
                    case 4://BST
                        //OrderType
                        stock.OrderType = (int)OrderType.BST;

                        //TimeInForce
                        stock.TimeInForce = (int)OrderPeriodType.IOC;

                        stock.Price = "0";

                        break;
                }

                
                string price_msg = "";

                if (side == 1)
                {
                    stock.Side = (int)TradeSide.Sell;
                    price_msg = "Sell";
                }
                else if(side == 2)
                {
                    stock.Side = (int)TradeSide.Buy;
                    price_msg = "Buy";
                }

                price_msg += " Qty=" + qty;

                // UserKey2 gets compact JSON such as {"MSG":"Sell Qty=300"}.
                var jsonObj = new JObject();
                jsonObj["MSG"] = price_msg;

                stock.UserKey2 = jsonObj.ToString(Newtonsoft.Json.Formatting.None, null);

                // When a trade API is present, the order goes straight to it, and a quantity of
                // zero or less stops here. Otherwise the order is sent as a Command message,
                // without that quantity check.
                if (ToggleButtons.TradeAPI != null)
                {
                    if (stock.OrderQty <= 0)
                    {
                        return;
                    }

                    int result = ToggleButtons.TradeAPI.NewOrder2((int)FunctionType.NewStock, stock);

                    I4Framework.Func.SystemLogger(Define.LogStatus.INFO, this,
                        "[New Order]"
                        + "[Exchange]" + stock.Exchange
                        + "[Security]" + stock.Security
                        + "[Symbol]" + stock.Symbol
                        + "[BrokerID]" + stock.BrokerID
                        + "[Account]" + stock.Account
                        + "[OrderQty]" + stock.OrderQty
                        + "[UserKey1]" + stock.UserKey1
                        + "[UserKey2]" + stock.UserKey2
                        + "[Side]" + stock.Side
                        + "[OrderType]" + stock.OrderType
                        + "[Price]" + stock.Price
                        + "[StopPrice]" + stock.StopPrice
                        + "[TimeInForce]" + stock.TimeInForce
                        + "[ExtCommands]" + stock.ExtCommands
                        );

                    // A negative NewOrder2 result is an error. GetNewOrderErrorMsg text is logged
                    // and shown in a modal dialog with the symbol name.
                    if (result < 0)
                    {
                        var symbolName = Util.GetSymbolName(stock.Symbol);
                        var resultStr = TCoreAPI.Util.GetNewOrderErrorMsg(result);

                        I4Framework.Func.SystemLogger(Define.LogStatus.INFO, this, "[New Order] error message = "+resultStr+" symbol = " + stock.Symbol);

                        DialogWindow win = new DialogWindow(6, true, "", "");
                        win.Owner = I4Framework.Prop.MainWindow;
                        win.text1.Text = resultStr + Environment.NewLine + "(" + symbolName + ")";
                        win.ShowDialog();
                    }
                }
                else
                {
                    I4Framework.Func.SendMessage(this, Define.MessageType.Command, stock, "Order.UserControl4.ClosePosition");
                }
            }
            catch (Exception ex)
            {
                I4Framework.Func.SystemLogger(Define.LogStatus.FAIL, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// 平期貨/選擇權部位
        /// </summary>
        /// <param name="pdata"></param>
        /// <param name="qty"></param>
        /// <param name="side"></param>
        /// <param name="price_type"></param>
        /// <param name="tick"></param>
        private void CloseFutureOptionPosition(PositionData pdata, int qty, int side, int price_type, int tick)
        {
            // Builds a futures/options close for qty on side 1 (sell) or side 2 (buy). When qty
            // exceeds what this code treats as closable, that part goes out with AUTO effect and
            // the rest as a second order with OPEN effect. Each send needs a trade API and a
            // positive quantity.
            try
            {
                string account = pdata.Account;
                string product = pdata.Product;
                string broker_id = pdata.BrokerID;
                NOPFutOpt futOpt = new NOPFutOpt();
                futOpt.Symbol = pdata.Symbol;
                futOpt.BrokerID = broker_id;
                futOpt.Account = account;
                futOpt.Strategy = I4Framework.Func.GetResource("CancelPositionStrategy", "Close Position").ToString();

                futOpt.UserKey1 = Member.MemberID;
                futOpt.UserKey3 = "OrderTicket";

                switch (price_type)
                {
                    case 0://市價
                        //OrderType
                        futOpt.OrderType = (int)OrderType.MARKET;

                        //TimeInForce
                        I4Framework.Func.SystemLogger(Define.LogStatus.INFO, this, "[CloseFutureOptionPosition] brokerid=" + broker_id + " account=" + account + " symbol=" + futOpt.Symbol + " GetOrderTypeMatrix start...");
                        // Market orders read the matrix again (not upper-cased here) and parse it
                        // as "TYPE:TIF,TIF;..." into the shared
                        // ToggleButtons.dict_orderTypeMatrix, overwriting the keys it contains.
                        // For example, "MARKET:IOC,FOK;LIMIT:ROD" maps MARKET to [IOC, FOK].
                        string tradingSupportOrderPeriod = ToggleButtons.TradeAPI.GetOrderTypeMatrix(broker_id, account, futOpt.Symbol, 0);
                        I4Framework.Func.SystemLogger(Define.LogStatus.INFO, this, "[CloseFutureOptionPosition] brokerid=" + broker_id + " account=" + account + " symbol=" + futOpt.Symbol + " GetOrderTypeMatrix=" + tradingSupportOrderPeriod);

                        
                        var arr = tradingSupportOrderPeriod.Split(';');
                        foreach (var str in arr)
                        {
                            if (str != "")
                            {
                                var arr2 = str.Split(':');
                                var list = arr2[1].Split(',').ToList<String>();
                                ToggleButtons.dict_orderTypeMatrix[arr2[0]] = list;
                            }
                        }

                        if (ToggleButtons.dict_orderTypeMatrix.ContainsKey("MARKET"))
                        {
                            var arr2 = ToggleButtons.dict_orderTypeMatrix["MARKET"];
                            // Time in force for market orders prefers ROD, then IOC, then FOK. If
                            // MARKET lists none of them, TimeInForce keeps its default.
                            if (arr2.Contains("ROD")) {
                                futOpt.TimeInForce = (int)OrderPeriodType.ROD;
                            }
                            else if (arr2.Contains("IOC"))
                            {
                                futOpt.TimeInForce = (int)OrderPeriodType.IOC;
                            }
                            else if (arr2.Contains("FOK"))
                            {
                                futOpt.TimeInForce = (int)OrderPeriodType.FOK;
                            }
                        }

                                                           
                        futOpt.Price = "0";
                        
                        break;
                    case 1://對盤價
                        //OrderType
                        futOpt.OrderType = 0x02;

                        //TimeInForce
                        futOpt.TimeInForce = (int)OrderPeriodType.ROD;

                        // Counter price as on the stock path: the Bid for a sell, the Ask for a
                        // buy.
                        if (side == 1)
                        {
                            futOpt.Price = Util.ConvertToTrade(pdata.Symbol, pdata.Bid).ToString();
                        }
                        else
                        {
                            futOpt.Price = Util.ConvertToTrade(pdata.Symbol, pdata.Ask).ToString();
                        }

                        break;
                    case 2://超/跌價
                        //OrderType
                        futOpt.OrderType = 0x02;

                        //TimeInForce
                        futOpt.TimeInForce = (int)OrderPeriodType.ROD;

                        // Tick offset from TradingPrice works the same as on the stock path.
                        decimal price = 0;
                        decimal.TryParse(pdata.TradingPrice, out price);
                        if(side == 1)
                        {
                            price = Util.GetPriceByTick(pdata.Symbol, price, -tick);
                            
                        }
                        else
                        {
                            price = Util.GetPriceByTick(pdata.Symbol, price, tick);
                        }

                        futOpt.Price = Util.ConvertToTrade(pdata.Symbol, price.ToString()).ToString();

                        break;
                    case 3://五檔市價
                        //OrderType
                        futOpt.OrderType = (int)OrderType.FiveLevelMarket;

                        //TimeInForce
                        futOpt.TimeInForce = (int)OrderPeriodType.IOC;

                        futOpt.Price = "0";

                        break;
                    case 4://BST
                        //OrderType
                        futOpt.OrderType = (int)OrderType.BST;

                        //TimeInForce
                        futOpt.TimeInForce = (int)OrderPeriodType.IOC;

                        futOpt.Price = "0";

                        break;
                }
                
                string price_msg = "";

                if (side == 1)
                {
                    futOpt.Side = (int)TradeSide.Sell;
                    price_msg = "Sell";
                }
                else if (side == 2)
                {
                    futOpt.Side = (int)TradeSide.Buy;
                    price_msg = "Buy";
                }

                price_msg += " Qty=" + qty;

                var jsonObj = new JObject();
                jsonObj["MSG"] = price_msg;

                // UserKey2 carries the same {"MSG":"Side Qty=n"} note as on stock orders.
                futOpt.UserKey2 = jsonObj.ToString(Newtonsoft.Json.Formatting.None, null);

                // The closable amount is all of LongAvailable for a sell, and ShortAvailable minus
                // Covered for a buy. For example, short 10 with 3 covered and qty 10 gives an AUTO
                // order for 7 and an OPEN order for 3.
                int todayCloseQty = 0;

                if (side == 1)
                {
                    todayCloseQty = pdata.LongAvailable;
                }
                else
                {
                    todayCloseQty = pdata.ShortAvailable - pdata.Covered;
                }

                if (qty > todayCloseQty)
                {
                    futOpt.PositionEffect = (int)PositionEffectType.AUTO;
                    futOpt.OrderQty = todayCloseQty;
                    futOpt.SlicedType = 0;
                    futOpt.DiscloseQty = 0;
                    // Symbols starting "TC.O.SSE" are sliced. At price types 1 or 2, more than 10
                    // lots gives SlicedType 1 with DiscloseQty 10; otherwise more than 5 lots
                    // gives DiscloseQty 5. For example, 12 lots at market gives DiscloseQty 5.
                    if (futOpt.Symbol.StartsWith("TC.O.SSE"))
                    {
                        if (price_type == 1 || price_type == 2)
                        {
                            if (futOpt.OrderQty > 10)
                            {
                                futOpt.SlicedType = 1;
                                futOpt.DiscloseQty = 10;
                            }
                        }
                        else
                        {
                            if (futOpt.OrderQty > 5)
                            {
                                futOpt.SlicedType = 1;
                                futOpt.DiscloseQty = 5;
                            }
                        }
                    }

                    // The AUTO part is skipped when the closable amount is zero or negative, but
                    // the OPEN remainder below is still sent.
                    if (ToggleButtons.TradeAPI != null && futOpt.OrderQty > 0)
                    {
                        int result = ToggleButtons.TradeAPI.NewOrder2((int)FunctionType.NewFutOpt, futOpt);
                        I4Framework.Func.SystemLogger(Define.LogStatus.INFO, this, "[New Order] " +
                        "●[Symbol]" + futOpt.Symbol +
                        " ●[BrokerID]" + futOpt.BrokerID + " ●[Account]" + futOpt.Account +
                        " ●[OrderQty]" + futOpt.OrderQty +
                        " ●[UserKey1]" + futOpt.UserKey1 + " ●[UserKey2]" + futOpt.UserKey2 + " ●[UserKey3]" + futOpt.UserKey3 +
                        " ●[Side]" + futOpt.Side + " ●[OrderType]" + futOpt.OrderType + " ●[PositionEffect]" + futOpt.PositionEffect +
                        " ●[TimeInForce]" + futOpt.TimeInForce + " ●[Price]" + futOpt.Price + " ●[ChasePrice]" + futOpt.ChasePrice + " ●[StopPrice]" + futOpt.StopPrice +
                        " ●[TouchPrice]" + futOpt.TouchPrice + " ●[TouchField]" + futOpt.TouchField + " ●[TouchCondition]" + futOpt.TouchCondition +
                        " ●[GroupType]" + futOpt.GroupType + " ●[GroupID]" + futOpt.GroupID +
                        " ●[ExtCommands]" + futOpt.ExtCommands + " ●[Synthetic]" + futOpt.Synthetic
                        );
                        if (result < 0)
                        {
                            var symbolName = Util.GetSymbolName(futOpt.Symbol);
                            var resultStr = TCoreAPI.Util.GetNewOrderErrorMsg(result);

                            I4Framework.Func.SystemLogger(Define.LogStatus.INFO, this, "[New Order] error message = " + resultStr + " symbol = " + futOpt.Symbol);

                            DialogWindow win = new DialogWindow(6, true, "", "");
                            win.Owner = I4Framework.Prop.MainWindow;
                            win.text1.Text = resultStr + Environment.NewLine + "(" + symbolName + ")";
                            win.ShowDialog();
                        }
                    }

                    // The remainder reuses the same futOpt object, so every field except effect,
                    // quantity and slicing carries over from the first order.
                    futOpt.PositionEffect = (int)PositionEffectType.OPEN;
                    futOpt.OrderQty = qty - todayCloseQty;               
                    futOpt.SlicedType = 0;
                    futOpt.DiscloseQty = 0;

                    if (futOpt.Symbol.StartsWith("TC.O.SSE"))
                    {
                        if (price_type == 1 || price_type == 2)
                        {
                            if (futOpt.OrderQty > 10)
                            {
                                futOpt.SlicedType = 1;
                                futOpt.DiscloseQty = 10;
                            }
                        }
                        else
                        {
                            if (futOpt.OrderQty > 5)
                            {
                                futOpt.SlicedType = 1;
                                futOpt.DiscloseQty = 5;
                            }
                        }
                    }

                    if (ToggleButtons.TradeAPI != null && futOpt.OrderQty > 0)
                    {
                        int result2 = ToggleButtons.TradeAPI.NewOrder2((int)FunctionType.NewFutOpt, futOpt);
                        I4Framework.Func.SystemLogger(Define.LogStatus.INFO, this, "[New Order] " +
                        "●[Symbol]" + futOpt.Symbol +
                        " ●[BrokerID]" + futOpt.BrokerID + " ●[Account]" + futOpt.Account +
                        " ●[OrderQty]" + futOpt.OrderQty +
                        " ●[UserKey1]" + futOpt.UserKey1 + " ●[UserKey2]" + futOpt.UserKey2 + " ●[UserKey3]" + futOpt.UserKey3 +
                        " ●[Side]" + futOpt.Side + " ●[OrderType]" + futOpt.OrderType + " ●[PositionEffect]" + futOpt.PositionEffect +
                        " ●[TimeInForce]" + futOpt.TimeInForce + " ●[Price]" + futOpt.Price + " ●[ChasePrice]" + futOpt.ChasePrice + " ●[StopPrice]" + futOpt.StopPrice +
                        " ●[TouchPrice]" + futOpt.TouchPrice + " ●[TouchField]" + futOpt.TouchField + " ●[TouchCondition]" + futOpt.TouchCondition +
                        " ●[GroupType]" + futOpt.GroupType + " ●[GroupID]" + futOpt.GroupID +
                        " ●[ExtCommands]" + futOpt.ExtCommands + " ●[Synthetic]" + futOpt.Synthetic
                        );

                        if (result2 < 0)
                        {
                            var symbolName = Util.GetSymbolName(futOpt.Symbol);
                            var resultStr = TCoreAPI.Util.GetNewOrderErrorMsg(result2);

                            I4Framework.Func.SystemLogger(Define.LogStatus.INFO, this, "[New Order] error message = " + resultStr + " symbol = " + futOpt.Symbol);

                            DialogWindow win = new DialogWindow(6, true, "", "");
                            win.Owner = I4Framework.Prop.MainWindow;
                            win.text1.Text = resultStr + Environment.NewLine + "(" + symbolName + ")";
                            win.ShowDialog();
                        }
                    }
                }
                else
                {
                    // When qty fits within the closable amount, one AUTO order for the full qty is
                    // sent, with the same slicing rule.
                    futOpt.PositionEffect = (int)PositionEffectType.AUTO;
                    futOpt.OrderQty = qty;
                    futOpt.SlicedType = 0;
                    futOpt.DiscloseQty = 0;
                    if (futOpt.Symbol.StartsWith("TC.O.SSE"))
                    {
                        if (price_type == 1 || price_type == 2)
                        {
                            if (futOpt.OrderQty > 10)
                            {
                                futOpt.SlicedType = 1;
                                futOpt.DiscloseQty = 10;
                            }
                        }
                        else
                        {
                            if (futOpt.OrderQty > 5)
                            {
                                futOpt.SlicedType = 1;
                                futOpt.DiscloseQty = 5;
                            }
                        }
                    }

                    if (ToggleButtons.TradeAPI != null && futOpt.OrderQty > 0)
                    {
                        int result2 = ToggleButtons.TradeAPI.NewOrder2((int)FunctionType.NewFutOpt, futOpt);
                        I4Framework.Func.SystemLogger(Define.LogStatus.INFO, this, "[New Order] " +
                        "●[Symbol]" + futOpt.Symbol +
                        " ●[BrokerID]" + futOpt.BrokerID + " ●[Account]" + futOpt.Account +
                        " ●[OrderQty]" + futOpt.OrderQty +
                        " ●[UserKey1]" + futOpt.UserKey1 + " ●[UserKey2]" + futOpt.UserKey2 + " ●[UserKey3]" + futOpt.UserKey3 +
                        " ●[Side]" + futOpt.Side + " ●[OrderType]" + futOpt.OrderType + " ●[PositionEffect]" + futOpt.PositionEffect +
                        " ●[TimeInForce]" + futOpt.TimeInForce + " ●[Price]" + futOpt.Price + " ●[ChasePrice]" + futOpt.ChasePrice + " ●[StopPrice]" + futOpt.StopPrice +
                        " ●[TouchPrice]" + futOpt.TouchPrice + " ●[TouchField]" + futOpt.TouchField + " ●[TouchCondition]" + futOpt.TouchCondition +
                        " ●[GroupType]" + futOpt.GroupType + " ●[GroupID]" + futOpt.GroupID +
                        " ●[ExtCommands]" + futOpt.ExtCommands + " ●[Synthetic]" + futOpt.Synthetic
                        );

                        if (result2 < 0)
                        {
                            var symbolName = Util.GetSymbolName(futOpt.Symbol);
                            var resultStr = TCoreAPI.Util.GetNewOrderErrorMsg(result2);

                            I4Framework.Func.SystemLogger(Define.LogStatus.INFO, this, "[New Order] error message = " + resultStr + " symbol = " + futOpt.Symbol);

                            DialogWindow win = new DialogWindow(6, true, "", "");
                            win.Owner = I4Framework.Prop.MainWindow;
                            win.text1.Text = resultStr + Environment.NewLine + "(" + symbolName + ")";
                            win.ShowDialog();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                I4Framework.Func.SystemLogger(Define.LogStatus.FAIL, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// 使用快速報價當前價 更新損益
        /// </summary>
        /// <param name="pd"></param>
        private void UseQuoteDataGreeks(PositionData pd)
        {
            // Replays the cached Greeks for a row that has none yet. OnQuoteGreeks updates every
            // row with that symbol, so one replay fills all of them, not just pd.
            try
            {
                if (pd.QuoteDataGreeks == null)
                {
                    if (dict_quoteDataGreeks.ContainsKey(pd.Symbol))
                    {
                        // The type code comes from the symbol prefix: 1 stock, 2 futures, 3
                        // options, 0 for anything else.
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
            catch (Exception ex)
            {
                I4Framework.Func.SystemLogger(Define.LogStatus.FAIL, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        private void UseQuoteData(PositionData pd)
        {
            // Same replay for plain quotes: when pd has no QuoteData and its symbol is cached,
            // OnQuote receives the cached object with a type derived from the prefix.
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
            catch (Exception ex)
            {
                I4Framework.Func.SystemLogger(Define.LogStatus.FAIL, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        private void myDataGrid_ColumnDisplayIndexChanged(object sender, DataGridColumnEventArgs e)
        {
            // Any column drag saves the whole layout at once.
            SaveColumnSetting();
        }

        /// <summary>
        /// 框架訊息處理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="MsgType"></param>
        /// <param name="MsgData"></param>
        /// <param name="Group"></param>
        public void OnFrameworkMessageEx(object sender, Define.MessageType MsgType, object MsgData, object Group)
        {
            // Dispatches framework messages by Group name. Group and, in most branches, MsgData
            // are read with ToString, so a null there ends in the catch and is only logged.
            try
            {
                if (Group.ToString() == "OrderManager_ShowQueryPositionFailMsgWindow")
                {
                    int msg_type = 0;
                    // Only numeric payloads show a dialog; other text is ignored.
                    if (int.TryParse(MsgData.ToString(), out msg_type))
                    {
                        ShowQueryFaileMessageWindow(msg_type);
                    }
                }
                else if (Group.ToString() == "OrderManager_ShowLoadingPosition")
                {
                    border_loading.Visibility = System.Windows.Visibility.Visible;

                    var appRpath = I4Framework.Prop.AppDictionariesRPath;

                    // The loading GIF path is relative to the application's site of origin and
                    // built from AppDictionariesRPath.
                    image_loading.GifSource = "pack://siteoforigin:,,,/" + appRpath + @"Images/loading.gif";
                }
                else if (Group.ToString() == "TCoreAPI_OnSymbolLookupUpdate")
                {
                    // Fills ProductName only where it is still empty; names already set are kept.
                    var position_data_list = Common.list_all_position.ToList();

                    foreach (var pdata in position_data_list)
                    {
                        if(pdata.ProductName == "")
                        {
                            pdata.ProductName = TCoreAPI.Util.GetSymbolName(pdata.Symbol);
                        }
                    }
                }
                else if (Group.ToString() == "OrderManager_PositionReloadOK")
                {
                    // A reply that arrives before the timeout disposes the timer, so the timeout
                    // dialog does not open.
                    if (reloadTimer != null)
                    {
                        reloadTimer.Dispose();
                        reloadTimer = null;
                    }
                    btn_reload.IsEnabled = true;
                    btn_reload.Content = I4Framework.Func.GetResource("PositionReport.k002", "Reload").ToString();
                    border_loading.Visibility = System.Windows.Visibility.Collapsed;
                }
                else if (Group.ToString() == "OrderManager_SetFilter")
                {
                    string _symbolList = MsgData.ToString();
                    // Empty text calls SetFilter(null). Otherwise the comma-separated text is
                    // split and passed as a list, for example "A,B" becomes two entries.
                    if (_symbolList == "")
                    {
                        SetFilter(null);
                    }
                    else
                    {
                        List<String> symbolList = _symbolList.Split(',').ToList<String>();
                        SetFilter(symbolList);
                    }
                }
                else if (Group.ToString() == "OrderManager_EnableAnalysisAll")
                {
                    string status = MsgData.ToString();
                    // Only the exact text "1" enables; anything else disables.
                    sodata.EnableAnalysisAll = status == "1" ? true : false;
                }
                else if (Group.ToString() == "OrderManager_RefreshPositionData" || Group.ToString() == "OrderManager_RefreshPositionData_Now" || Group.ToString() == "OrderManager_RefreshData")
                {
                    // A grid with a groupID reacts only to refreshes that carry the same ID, and
                    // ignores empty or null MsgData. A grid without one reacts to every refresh.
                    if (groupID != "")
                    {
                        if (MsgData != null && MsgData.ToString() != "")
                        {
                            string a_groupID = MsgData.ToString();
                            if (a_groupID != groupID)
                            {
                                return;
                            }
                        }
                        else
                        {
                            return;
                        }
                    }

                    // IsAnalysisAll ends true only when at least one row allows analysis and every
                    // such row is in analysis. With no eligible rows it stays false.
                    sodata.IsAnalysisAll = false;

                    if (myDataGrid.Items.Count > 0)
                    {
                        bool status = true;
                        int count = 0;
                        foreach (PositionData posdata in myDataGrid.Items)
                        {
                            if (posdata.EnableAnalysis)
                            {
                                count++;
                                if (!posdata.IsAnalysis)
                                {
                                    status = false;
                                    break;
                                }
                            }
                        }
                        if (count > 0)
                        {
                            sodata.IsAnalysisAll = status;
                        }
                    }

                    SetFilter(null);
                }
                else if (Group.ToString() == "OrderManager_ChangeProductType")
                {
                    // int.Parse throws on non-numeric text; the catch logs it and productType
                    // keeps its old value.
                    var productType = int.Parse(MsgData.ToString());
                    ToggleButtons.productType = productType;
                }
                else if (Group.ToString() == "OrderManager_PositionFreezeColumn")
                {
                    // A broadcast from subitem_Click reaches every registered grid, so all of them
                    // take the same frozen count.
                    myDataGrid.FrozenColumnCount = int.Parse(MsgData.ToString());
                }
                else if (Group.ToString() == "OrderManager_PositionColumnIndex")
                {
                    // Detaches, restores and reattaches so the display-index changes made by the
                    // restore do not trigger saves along the way.
                    myDataGrid.ColumnDisplayIndexChanged -= myDataGrid_ColumnDisplayIndexChanged;
                    Common.RestoreDataGridColumnInfo(myDataGrid, "OrderManager_PositionColumnIndex", this);
                    myDataGrid.ColumnDisplayIndexChanged += new EventHandler<DataGridColumnEventArgs>(myDataGrid_ColumnDisplayIndexChanged);
                }
                else if (Group.ToString() == "OrderManager_ReCalcPL")
                {
                    // Recomputes every row of that BrokerID-Account before the roll-up, so
                    // SendTotalPLToMargin reads fresh DayPL values.
                    string broker_acc = MsgData.ToString();

                    var position_data_list = Common.list_all_position.ToList();

                    foreach (var pdata in position_data_list)
                    {
                        if (pdata.BrokerID + "-" + pdata.Account == broker_acc)
                        {
                            CalculatePL(pdata);
                        }
                    }

                    SendTotalPLToMargin(broker_acc);
                }
                else if(Group.ToString() == "OrderManager_AddAllPosition")
                {
                    // Marks every eligible row that is not yet in analysis and sends all of them
                    // in one OrderManager_PositionAddAnalysis command. IsAnalysisAll is then set
                    // true even when no row was added.
                    var temp_list = new List<PositionData>();
                    foreach (PositionData posdata in myDataGrid.Items)
                    {
                        if (posdata.EnableAnalysis && !posdata.IsAnalysis)
                        {
                            posdata.IsAnalysis = true;
                            temp_list.Add(posdata);
                        }
                    }
                    I4Framework.Func.SendMessage(this, Define.MessageType.Command, temp_list, "OrderManager_PositionAddAnalysis");
                    sodata.IsAnalysisAll = true;
                }
            }
            catch (Exception ex)
            {
                I4Framework.Func.SystemLogger(Define.LogStatus.FAIL, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        private void StartRefreshTimer(int dueTime = 1000)
        {
            // Arms a one-shot refresh after dueTime ms (1000 by default). Calls made while one is
            // pending are dropped, so a burst of calls ends in a single SetFilter.
            try
            {
                if (refreshTimer == null)
                {
                    refreshTimer = new Timer(RefreshView, null, dueTime, 0);
                }
            }
            catch (Exception ex)
            {
                I4Framework.Func.SystemLogger(Define.LogStatus.FAIL, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        private void RefreshView(object state)
        {
            // Timer callback. It clears the timer first so the next StartRefreshTimer can arm a
            // new one, then queues SetFilter(null) at Background priority on the UI thread.
            try
            {
                if (refreshTimer != null)
                {
                    refreshTimer.Dispose();
                    refreshTimer = null;
                }

                this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new ThreadStart(() =>
                {
                    SetFilter(null);
                }));
            }
            catch (Exception ex)
            {
                I4Framework.Func.SystemLogger(Define.LogStatus.FAIL, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// 建立右鍵選單
        /// </summary>
        /// <returns></returns>
        public ContextMenu CreateContentMenu()
        {
            /* == 前端右鍵選單 == */
            ContextMenu cm = new ContextMenu();
            // Each item's int Tag selects a case in subitem_Click: 0 Open (the parent of the
            // submenu), 6 chart, 5 Flash, 4 Order Box, 1 freeze, 3 CSV, 2 column setting. The
            // top-level order puts the freeze item at Items[2].
            try
            {
                System.Windows.Controls.MenuItem menu_item_open = new System.Windows.Controls.MenuItem();
                menu_item_open.Header = I4Framework.Func.GetResource("PositionReport.Menu.k00", "Open...").ToString();
                menu_item_open.Tag = 0;
                menu_item_open.FontSize = 14;
                menu_item_open.Click += new RoutedEventHandler(subitem_Click);
                cm.Items.Add(menu_item_open);

                // The chart entry is added only when the stored TCSystemName starts with the
                // prefix tested here.
                String tmpSystemName = I4Framework.Func.GetAppGlobalPermanentData("TCSystemName", "", false);
                if (tmpSystemName.StartsWith("MCTrader"))
                {
                    System.Windows.Controls.MenuItem menu_item_mc = new System.Windows.Controls.MenuItem();
                    menu_item_mc.Header = I4Framework.Func.GetResource("PositionReport.Menu.k02", "Open MC Chart").ToString();
                    menu_item_mc.Tag = 6;
                    menu_item_mc.FontSize = 14;
                    System.Windows.Controls.Image mc_image = new System.Windows.Controls.Image();
                    mc_image.Source = I4Framework.Func.GetImageFromFile(this, I4Framework.Prop.AppDictionariesRPath + "Images/MultiCharts.png", System.Drawing.Imaging.ImageFormat.Png, true);
                    mc_image.Height = 16;
                    mc_image.Width = 16;
                    menu_item_mc.Icon = mc_image;
                    menu_item_mc.Click += new RoutedEventHandler(subitem_Click);
                    menu_item_open.Items.Add(menu_item_mc);
                }

                MenuItem sub_item = new MenuItem();
                sub_item.Header = I4Framework.Func.GetResource("PositionReport.Menu.k01", "Flash").ToString();
                sub_item.Tag = 5;
                sub_item.FontSize = 14;
                System.Windows.Controls.Image to_flash = new System.Windows.Controls.Image();
                to_flash.Source = I4Framework.Func.GetImageFromFile(this, I4Framework.Prop.AppDictionariesRPath + "Images/A00026.png", System.Drawing.Imaging.ImageFormat.Png, true);
                to_flash.Height = 16;
                to_flash.Width = 16;
                sub_item.Icon = to_flash;
                sub_item.Click += new RoutedEventHandler(subitem_Click);
                // Flash and Order Box sit inside the Open submenu, not at the top level.
                menu_item_open.Items.Add(sub_item);

                System.Windows.Controls.MenuItem menu_item_orderbox = new System.Windows.Controls.MenuItem();
                menu_item_orderbox.Header = I4Framework.Func.GetResource("PositionReport.k88", "Order Box").ToString();
                menu_item_orderbox.Tag = 4;
                menu_item_orderbox.FontSize = 14;
                menu_item_orderbox.Click += new RoutedEventHandler(subitem_Click);
                System.Windows.Controls.Image orderbox = new System.Windows.Controls.Image();
                orderbox.Source = I4Framework.Func.GetImageFromFile(this, I4Framework.Prop.AppDictionariesRPath + "Images/order_box.png", System.Drawing.Imaging.ImageFormat.Png, true);
                orderbox.Height = 16;
                orderbox.Width = 16;
                menu_item_orderbox.Icon = orderbox;
                menu_item_open.Items.Add(menu_item_orderbox);

                // This separator is Items[1], which keeps the freeze item at Items[2] where
                // myDataGrid_ContextMenuOpening expects it.
                cm.Items.Add(new Separator());

                sub_item = new MenuItem();
                // The header and icon set here are replaced each time the menu opens.
                sub_item.Header = I4Framework.Func.GetResource("TradeReport.k60", "").ToString();
                sub_item.Tag = 1;
                sub_item.FontSize = 14;
                sub_item.Click += new RoutedEventHandler(subitem_Click);
                to_flash = new System.Windows.Controls.Image();
                to_flash.Source = I4Framework.Func.GetImageFromFile(this, I4Framework.Prop.AppDictionariesRPath + "Images/column_lock.png", System.Drawing.Imaging.ImageFormat.Png, true);
                to_flash.Height = 16;
                to_flash.Width = 16;
                sub_item.Icon = to_flash;
                cm.Items.Add(sub_item);

                sub_item = new MenuItem();
                sub_item.Header = I4Framework.Func.GetResource("TradeReport.k62", "Column Setting").ToString();
                sub_item.Tag = 3;
                sub_item.FontSize = 14;
                sub_item.Click += new RoutedEventHandler(subitem_Click);
                to_flash = new System.Windows.Controls.Image();
                to_flash.Source = I4Framework.Func.GetImageFromFile(this, I4Framework.Prop.AppDictionariesRPath + "Images/csv.png", System.Drawing.Imaging.ImageFormat.Png, true);
                to_flash.Height = 16;
                to_flash.Width = 16;
                sub_item.Icon = to_flash;
                cm.Items.Add(sub_item);

                cm.Items.Add(new Separator());

                sub_item = new MenuItem();
                sub_item.Header = I4Framework.Func.GetResource("ColumnSettingWindow.k0100", "Column Setting").ToString();
                sub_item.Tag = 2;
                sub_item.FontSize = 14;
                sub_item.Click += new RoutedEventHandler(subitem_Click);
                to_flash = new System.Windows.Controls.Image();
                to_flash.Source = I4Framework.Func.GetImageFromFile(this, I4Framework.Prop.AppDictionariesRPath + "Images/tool.png", System.Drawing.Imaging.ImageFormat.Png, true);
                to_flash.Height = 16;
                to_flash.Width = 16;
                sub_item.Icon = to_flash;
                cm.Items.Add(sub_item);
            }
            catch (Exception ex)
            {
                I4Framework.Func.SystemLogger(Define.LogStatus.FAIL, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }

            // The menu is returned even if building failed partway, holding whatever items were
            // added before the exception.
            return cm;
        }

        /// <summary>
        /// The row under the last right-click, or null after a click on a header or outside any
        /// cell. The Flash and chart menu items read it.
        /// </summary>
        private PositionData temp_position_data = null;

        private void myDataGrid_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Cleared first so a right-click on a header or an empty area leaves no stale row
                // for the menu actions.
                temp_position_data = null;

                DependencyObject dep = (DependencyObject)e.OriginalSource;

                while ((dep != null) && !(dep is DataGridCell) && !(dep is DataGridColumnHeader))
                {
                    dep = VisualTreeHelper.GetParent(dep);
                }

                if (dep == null)
                {
                    return;
                }

                if (dep is DataGridColumnHeader)
                {
                    DataGridColumnHeader columnHeader = dep as DataGridColumnHeader;
                    // A header right-click sets the freeze column from the header's display index
                    // and picks no row.
                    frozenColumnIndex = columnHeader.DisplayIndex;
                }
                else if (dep is DataGridCell)
                {
                    DataGridCell cell = dep as DataGridCell;

                    // A cell right-click sets both the freeze column and the target row.
                    frozenColumnIndex = cell.Column.DisplayIndex;

                    while (dep != null && !(dep is DataGridRow))
                    {
                        dep = VisualTreeHelper.GetParent(dep);
                    }
                    DataGridRow row = dep as DataGridRow;
                    if (row != null)
                    {
                        // The row's index in Items is used to read its data item.
                        int r_index = FindRowIndex(row);

                        PositionData c_data = myDataGrid.Items[r_index] as PositionData;
                        if (c_data != null)
                        {
                            temp_position_data = c_data;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                I4Framework.Func.SystemLogger(Define.LogStatus.FAIL, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }



        private int FindRowIndex(DataGridRow row)
        {
            // Asks the DataGrid that owns the row for the row's item index. IndexFromContainer
            // returns -1 when the row is not one of its containers.
            DataGrid dataGrid = ItemsControl.ItemsControlFromItemContainer(row) as DataGrid;
            int index = dataGrid.ItemContainerGenerator.IndexFromContainer(row);
            return index;
        }

        /// <summary>
        /// 次選單點擊時動作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void subitem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MenuItem item = sender as MenuItem;
                // Tags are parsed from text. Tag 0 and any value not listed below do nothing.
                switch (int.Parse(item.Tag.ToString()))
                {
                    case 1: //凍結\解凍欄位
                        // This works as a toggle. With columns frozen it unfreezes to 0. Otherwise
                        // it freezes up to and including the right-clicked column, e.g. index 3
                        // gives 4 frozen columns, and without any right-click -1 gives 0. The
                        // count is saved (OrderManager_PositionFrozenColumn) and sent as
                        // OrderManager_PositionFreezeColumn, the group the panels register.
                        if (myDataGrid.FrozenColumnCount > 0)
                        {
                            frozenColumnIndex = -1;
                        }
                        myDataGrid.FrozenColumnCount = frozenColumnIndex + 1;
                        I4Framework.Func.SetAppCommonProperty("OrderManager_PositionFrozenColumn", myDataGrid.FrozenColumnCount.ToString());
                        I4Framework.Func.SendMessage(this, Define.MessageType.Command, myDataGrid.FrozenColumnCount, "OrderManager_PositionFreezeColumn");
                        break;
                    case 2: //欄位設置
                        // Converts the mouse point to screen coordinates; ShowSettingWindow then
                        // moves the window 70 left and 100 up from it.
                        Point p = Mouse.GetPosition(item);
                        Point win_point = item.PointToScreen(p);
                        ShowSettingWindow(win_point);
                        break;
                    case 3: //汇出csv
                        Common.ExportCsv(myDataGrid, I4Framework.Func.GetResource("TradeReport.k623", "Position").ToString(), 2);
                        break;
                    case 4: //open Order Box
                        // Opens a close order box for the selected row on side 1, which sizes it
                        // from LongAvailable whatever the row's direction.
                        PositionData posdata = myDataGrid.SelectedItem as PositionData;
                        if (posdata != null)
                        {
                            ShowOrderBox(posdata, 1, 1);
                        }
                        break;
                    case 5:// to Flash
                        // With no right-clicked row the symbol is empty: no I4_AddSymbol is sent,
                        // and the launch text ends at "?".
                        string _symbol = "";
                        if (temp_position_data != null)
                        {
                            _symbol = temp_position_data.Symbol;
                        }

                        if (_symbol != "")
                        {
                            TCoreAPI.DataObject symbol_object = new TCoreAPI.DataObject();
                            symbol_object.Symbol = _symbol;
                            I4Framework.Func.SendMessage(this, Define.MessageType.Command, symbol_object, "I4_AddSymbol");
                        }

                        I4Framework.Func.SendMessage(Application.Current, Define.MessageType.Command, "A00026?"+ _symbol, "I4_ExecApp");
                        break;
                    case 6:// to MC
                        if (temp_position_data != null)
                        {
                            object publishResult = null;
                            // Publishes the symbol on the MCOPENCHART topic through the quote
                            // connection. The chart item does nothing without a right-clicked row.
                            QuoteAPI.TopicPublish("MCOPENCHART", 1, temp_position_data.Symbol, ref publishResult);
                            I4Framework.Func.SystemLogger(Define.LogStatus.INFO, this, "TopicPublish MCOPENCHART "+ temp_position_data.Symbol);
                        }
                        break;
                    case 7:// 取消分組
                        // Cases 7 to 9 run the group buttons' handlers with null arguments, which
                        // they do not read.
                        btn_group_clear_Click(null, null);
                        break;
                    case 8:// 分組
                        btn_group1_Click(null, null);
                        break;
                    case 9:// 分組
                        btn_group2_Click(null, null);
                        break;
                }
            }
            catch (Exception ex)
            {
                I4Framework.Func.SystemLogger(Define.LogStatus.FAIL, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// 顯示設定視窗
        /// </summary>
        /// <param name="point"></param>
        private void ShowSettingWindow(Point point)
        {
            try
            {
                // Opens the column window modally at the shifted point.
                ColumnSettingWindow cWindow = new ColumnSettingWindow(this);
                cWindow.Top = point.Y - 100;
                cWindow.Left = point.X - 70;
                cWindow.ShowDialog();
            }
            catch (Exception ex)
            {
                I4Framework.Func.SystemLogger(Define.LogStatus.FAIL, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Applies ColumnSettingWindow.colDatas to the grid. Each text or template column whose
        /// header matches an entry's Name takes its visibility from Check, and a column with an
        /// empty header matches the entry named by the Quote.k19 resource. Columns with no match
        /// keep their visibility. The layout is saved afterwards.
        /// </summary>
        public void ModifyColumnSetting()
        {
            try
            {
                foreach (var col in myDataGrid.Columns)
                {
                    var _col = col as DataGridTextColumn;
                    if (_col != null)
                    {
                        foreach (var cData in ColumnSettingWindow.colDatas)
                        {
                            // The first matching entry wins, and the inner loop stops there.
                            if (_col.Header.ToString() == cData.Name)
                            {
                                _col.Visibility = cData.Check ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                                break;
                            }
                            else if (_col.Header.ToString() == "" && cData.Name == I4Framework.Func.GetResource("Quote.k19", "K-Bar").ToString())
                            {
                                _col.Visibility = cData.Check ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                                break;
                            }
                        }
                    }
                    else
                    {
                        var _col2 = col as DataGridTemplateColumn;
                        if (_col2 != null)
                        {
                            foreach (var cData in ColumnSettingWindow.colDatas)
                            {
                                if (_col2.Header.ToString() == cData.Name)
                                {
                                    _col2.Visibility = cData.Check ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                                    break;
                                }
                                else if (_col2.Header.ToString() == "" && cData.Name == I4Framework.Func.GetResource("Quote.k19", "K-Bar").ToString())
                                {
                                    _col2.Visibility = cData.Check ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                                    break;
                                }
                            }
                        }
                    }
                }
                SaveColumnSetting();
            }
            catch (Exception ex)
            {
                I4Framework.Func.SystemLogger(Define.LogStatus.FAIL, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Stores two comma lists in Columns order: one visibility flag (1/0) and one DisplayIndex
        /// per text or template column. For example, three columns with the middle one hidden and
        /// the first two swapped give "1,0,1" and "1,0,2". Other column types are left out of both
        /// lists.
        /// </summary>
        private void SaveColumnSetting()
        {
            try
            {
                List<int> tmpColInt = new List<int>();
                List<int> tmpColIndexInt = new List<int>();

                foreach (var col in myDataGrid.Columns)
                {
                    var _col = col as DataGridTextColumn;
                    if (_col != null)
                    {
                        tmpColInt.Add(_col.Visibility == System.Windows.Visibility.Visible ? 1 : 0);
                        tmpColIndexInt.Add(_col.DisplayIndex);
                    }
                    else
                    {
                        var _col2 = col as DataGridTemplateColumn;
                        if (_col2 != null)
                        {
                            tmpColInt.Add(_col2.Visibility == System.Windows.Visibility.Visible ? 1 : 0);
                            tmpColIndexInt.Add(_col2.DisplayIndex);
                        }
                    }
                }
                
                I4Framework.Func.SetAppCommonProperty("OrderManager_PositionColumnVisibleNew", string.Join(",", tmpColInt.ToArray()));
                I4Framework.Func.SetAppCommonProperty("OrderManager_PositionColumnIndexNew", string.Join(",", tmpColIndexInt.ToArray()));
            }
            catch (Exception ex)
            {
                I4Framework.Func.SystemLogger(Define.LogStatus.FAIL, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Reads the lists SaveColumnSetting wrote. If fewer flags were saved than the grid has
        /// columns, the extra columns are hidden and given display indices after the saved ones.
        /// For example, 3 saved and 5 columns appends "0,0" and indices 3 and 4.
        /// </summary>
        private void RestoreColumnSetting()
        {
            try
            {
                string tmpColName = I4Framework.Func.GetAppCommonProperty("OrderManager_PositionColumnVisibleNew", "").ToString();
                string tmpColIndexName = I4Framework.Func.GetAppCommonProperty("OrderManager_PositionColumnIndexNew", "").ToString();

                if (tmpColName != "")
                {
                    string[] arr = tmpColName.Split(',');
                    List<String> strList = new List<String>(arr);
                    if(strList.Count < myDataGrid.Columns.Count)
                    {
                        for(int i=1; i<= myDataGrid.Columns.Count-arr.Length; i++)
                        {
                            strList.Add("0");
                            tmpColIndexName = tmpColIndexName + "," + (arr.Length - 1 + i);
                        }
                    }

                    foreach (var col in myDataGrid.Columns)
                    {
                        var _col = col as DataGridTextColumn;
                        if (_col != null)
                        {
                            int index = myDataGrid.Columns.IndexOf(_col);
                            // Only text columns take the saved visibility; template columns keep
                            // theirs.
                            if(strList.Count > index)
                            {
                                if (strList[index] == "0")
                                {
                                    _col.Visibility = System.Windows.Visibility.Collapsed;
                                }
                                else
                                {
                                    _col.Visibility = System.Windows.Visibility.Visible;
                                }
                            }
                        }
                    }
                }

                if (tmpColIndexName != "")
                {
                    string[] arr = tmpColIndexName.Split(',');

                    // Inverts the saved list: entry i is column i's display position, so
                    // tmpColIndex[position] = i. For example, "1,0,2" puts column 1 at display 0,
                    // column 0 at 1 and column 2 at 2. An entry outside 0..length-1 or a
                    // non-numeric entry throws before any DisplayIndex is changed.
                    int[] tmpColIndex = new int[arr.Length];
                    for (int i = 0; i < arr.Length; i++)
                    {
                        tmpColIndex[int.Parse(arr[i])] = i;
                    }
                    for (int i = 0; i < tmpColIndex.Length; i++)
                    {
                        // Saved columns beyond the grid's current column count are skipped.
                        if (myDataGrid.Columns.Count > tmpColIndex[i])
                        {
                            myDataGrid.Columns[tmpColIndex[i]].DisplayIndex = i;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                I4Framework.Func.SystemLogger(Define.LogStatus.FAIL, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// 右鍵選單彈出時觸發 判斷是否顯示凍結/解凍選項
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void myDataGrid_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // Before the menu shows, Items[2] is relabelled. While any column is frozen it gets
            // the release text and unlock icon; otherwise the freeze text and lock icon. A new
            // image is loaded on every opening.
            try
            {
                DataGrid _myDataGrid = sender as DataGrid;
                if (_myDataGrid != null)
                {
                    if (myDataGrid.FrozenColumnCount > 0)
                    {
                        // The cast needs Items[2] to be a MenuItem, which CreateContentMenu's
                        // order guarantees.
                        MenuItem mi = (MenuItem)myDataGrid.ContextMenu.Items[2];
                        mi.Header = I4Framework.Func.GetResource("TradeReport.k61", "Release Column").ToString();
                        Image unfrozen_image = new Image();
                        unfrozen_image.Source = I4Framework.Func.GetImageFromFile(this, I4Framework.Prop.AppDictionariesRPath + "Images/column_unlock.png", System.Drawing.Imaging.ImageFormat.Png, true);
                        unfrozen_image.Height = 18;
                        unfrozen_image.Width = 18;
                        mi.Icon = unfrozen_image;
                    }
                    else
                    {
                        MenuItem mi = (MenuItem)myDataGrid.ContextMenu.Items[2];
                        mi.Header = I4Framework.Func.GetResource("TradeReport.k60", "Freeze Column").ToString();
                        Image frozen_image = new Image();
                        frozen_image.Source = I4Framework.Func.GetImageFromFile(this, I4Framework.Prop.AppDictionariesRPath + "Images/column_lock.png", System.Drawing.Imaging.ImageFormat.Png, true);
                        frozen_image.Height = 18;
                        frozen_image.Width = 18;
                        mi.Icon = frozen_image;
                    }
                }
            }
            catch (Exception ex)
            {
                I4Framework.Func.SystemLogger(Define.LogStatus.FAIL, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Loaded can fire again when the control is re-added to a visual tree. The one-time setup
        /// below runs only the first time.
        /// </summary>
        bool isFirstLoad = true;

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (isFirstLoad)
                {
                    isFirstLoad = false;

                    //全局永存
                    string targetList = I4Framework.Func.GetAppCommonProperty("TargetSymbolList", "").ToString();
                    // A saved TargetSymbolList goes to SetFilter as a comma-split list; an empty
                    // one calls SetFilter(null).
                    if(targetList == "")
                    {
                        SetFilter(null);
                    }
                    else
                    {
                        var strList = targetList.Split(',').ToList<String>();
                        SetFilter(strList);
                    }
                    

                    try
                    {
                        // The Tag sets the initial columns, as either "buttons:columns" or
                        // "columns". Before the ':', the first comma item decides, and "0" hides
                        // grid_buttons. The column part lists the indexes to show and all others
                        // are hidden. For example, "0:1,3" hides the buttons and shows only
                        // columns 1 and 3.
                        if (this.Tag != null)
                        {
                            string tag = this.Tag.ToString();
                            string[] arr;
                            if (tag.IndexOf(":") > 0)//true:欄位設定 false:列印設定
                            {
                                var tmpArr = tag.Split(':');
                                if(tmpArr[0].Contains(','))//分頁上下頁 按鈕
                                {
                                    var arrPrint = tmpArr[0].Split(',');
                                    if (arrPrint[0] == "0")
                                    {
                                        grid_buttons.Visibility = Visibility.Collapsed;
                                    }
                                }
                                else
                                {
                                    if (tmpArr[0] == "0")
                                    {
                                        grid_buttons.Visibility = Visibility.Collapsed;
                                    }
                                }
                                if (tmpArr[1].Trim() != "")
                                {
                                    arr = tmpArr[1].Split(',');
                                }
                                else
                                {
                                    arr = new string[0];
                                }
                            }
                            else
                            {
                                arr = tag.Split(',');
                            }

                            // An empty column list leaves every column as it was.
                            if (arr.Length > 0)
                            {
                                for (int i = 0; i < myDataGrid.Columns.Count; i++)
                                {
                                    if (arr.Contains(i.ToString()))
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
                        // The menu is attached after the Tag columns and before
                        // RestoreColumnSetting, so saved visibility and order take precedence over
                        // the Tag.
                        myDataGrid.ContextMenu = CreateContentMenu();
                        myDataGrid.ContextMenuOpening += new ContextMenuEventHandler(myDataGrid_ContextMenuOpening);

                        //欄位設定
                        RestoreColumnSetting();
                    }
                    catch (Exception ex)
                    {
                        I4Framework.Func.SystemLogger(Define.LogStatus.FAIL, this, ex.Message + Environment.NewLine + ex.StackTrace);
                    }
                }

                // Runs on every Loaded, including the first, after the target-list call above.
                SetFilter(null);
            }
            catch (Exception ex)
            {
                I4Framework.Func.SystemLogger(Define.LogStatus.FAIL, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Per-row analysis checkbox. Its Tag goes out as is in an add or remove analysis
                // command, then IsAnalysisAll is recomputed the same way as on refresh, and
                // SetFilter(null) reapplies the view.
                CheckBox cBox = sender as CheckBox;
                if (cBox != null && cBox.Tag != null)
                {
                    object v = cBox.Tag;
                    if (cBox.IsChecked == true)
                    {
                        I4Framework.Func.SendMessage(this, Define.MessageType.Command, v, "OrderManager_PositionAddAnalysis");
                    }
                    else
                    {
                        I4Framework.Func.SendMessage(this, Define.MessageType.Command, v, "OrderManager_PositionRemoveAnalysis");
                    }

                    sodata.IsAnalysisAll = false;

                    if (myDataGrid.Items.Count > 0)
                    {
                        bool status = true;
                        int count = 0;
                        foreach (PositionData posdata in myDataGrid.Items)
                        {
                            if (posdata.EnableAnalysis)
                            {
                                count++;
                                if (!posdata.IsAnalysis)
                                {
                                    status = false;
                                    break;
                                }
                            }
                        }
                        if (count > 0)
                        {
                            sodata.IsAnalysisAll = status;
                        }
                    }
                    SetFilter(null);
                }
            }
            catch (Exception ex)
            {
                I4Framework.Func.SystemLogger(Define.LogStatus.FAIL, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// 強制停利停損按鈕+ ,- 執行單
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Grid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Maps the clicked element's Tag to an order box for the selected row. "0" closes
                // with side 0 (the size follows Qty's sign), "1" closes from LongAvailable, "2"
                // from ShortAvailable, and "3" opens a cover order on side 1.
                Grid btn = sender as Grid;
                if (btn != null && btn.Tag != null)
                {
                    PositionData posdata = myDataGrid.SelectedItem as PositionData;
                    if (btn.Tag.ToString() == "0")
                    {
                        ShowOrderBox(posdata, 0, 1);
                    }
                    else if (btn.Tag.ToString() == "1")
                    {
                        ShowOrderBox(posdata, 1, 1);
                    }
                    else if (btn.Tag.ToString() == "2")
                    {
                        ShowOrderBox(posdata, 2, 1);
                    }
                    else if (btn.Tag.ToString() == "3")
                    {
                        ShowOrderBox(posdata, 1, 2);
                    }
                }
            }
            catch (Exception ex)
            {
                I4Framework.Func.SystemLogger(Define.LogStatus.FAIL, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// 在有委託單畫面上 建立單
        /// </summary>
        /// <param name="pdata"></param>
        /// <param name="side"></param>
        /// <param name="type">0:新單 1:平倉單 2:覆蓋單</param>
        private void ShowOrderBox(PositionData pdata, int side, int type)
        {
            // Opens the shared order box. Type 0 is a new order of 1 lot (100 for "TC.S." stocks).
            // Type 1 closes, sized by LongAvailable for side 1, ShortAvailable for side 2, and by
            // Qty's sign for side 0. Type 2 uses Covered. Any other type leaves the box empty on
            // first creation, or unchanged later.
            try
            {
                int orderQty = 1;
                if (pdata.Symbol.StartsWith("TC.S."))
                {
                    orderQty = 100;
                }

                // The account choices merge accountMap and accountGroupMap as unique
                // "BrokerID,Account" entries, with comma rather than dash.
                List<string> accList = new List<string>();

                foreach(var item in Common.accountMap.Values.ToList())
                {
                    if(!accList.Contains(item.BrokerID + "," + item.Account))
                    {
                        accList.Add(item.BrokerID + "," + item.Account);
                    }
                }
                
                foreach (var item in Common.accountGroupMap.Values.ToList())
                {
                    if (!accList.Contains(item.BrokerID + "," + item.Account))
                    {
                        accList.Add(item.BrokerID + "," + item.Account);
                    }
                }

                NewOrderBox.OrderBox orderBox = null;

                // The first call creates the window and sets its owner, taskbar flag and startup
                // location. Later calls refill the existing box through SetData with the same
                // arguments and keep the owner from the first call.
                if (orderBoxWin == null)
                {
                    orderBoxWin = new OrderBoxWindow();

                    if(type == 0)
                    {
                        if (side == 0)//ALL
                        {
                            orderBox = new NewOrderBox.OrderBox((int)BoxType.NewOrder, pdata.Account, pdata.BrokerID, pdata.Symbol, orderQty, side, "", accList);
                        }
                        else if (side == 1)
                        {
                            orderBox = new NewOrderBox.OrderBox((int)BoxType.NewOrder, pdata.Account, pdata.BrokerID, pdata.Symbol, orderQty, side, "", accList);
                        }
                        else
                        {
                            orderBox = new NewOrderBox.OrderBox((int)BoxType.NewOrder, pdata.Account, pdata.BrokerID, pdata.Symbol, orderQty, side, "", accList);
                        }

                        orderBoxWin.Content = orderBox;
                    }
                    else if (type == 1)
                    {
                        if (side == 0)//ALL
                        {
                            // Side 0 picks by net quantity: Qty > 0 uses LongAvailable; zero or
                            // negative uses ShortAvailable.
                            if (pdata.Qty > 0)
                            {
                                orderBox = new NewOrderBox.OrderBox((int)BoxType.ClosePosition, pdata.Account, pdata.BrokerID, pdata.Symbol, pdata.LongAvailable, side, "", accList);
                            }
                            else
                            {
                                orderBox = new NewOrderBox.OrderBox((int)BoxType.ClosePosition, pdata.Account, pdata.BrokerID, pdata.Symbol, pdata.ShortAvailable, side, "", accList);
                            }
                        }
                        else if (side == 1)
                        {
                            orderBox = new NewOrderBox.OrderBox((int)BoxType.ClosePosition, pdata.Account, pdata.BrokerID, pdata.Symbol, pdata.LongAvailable, side, "", accList);
                        }
                        else
                        {
                            orderBox = new NewOrderBox.OrderBox((int)BoxType.ClosePosition, pdata.Account, pdata.BrokerID, pdata.Symbol, pdata.ShortAvailable, side, "", accList);
                        }
                        orderBoxWin.Content = orderBox;
                    }
                    else if (type == 2)
                    {
                        if (side == 1)
                        {
                            orderBox = new NewOrderBox.OrderBox((int)BoxType.CoverOrder, pdata.Account, pdata.BrokerID, pdata.Symbol, pdata.Covered, side, "", accList);
                        }
                        else
                        {
                            orderBox = new NewOrderBox.OrderBox((int)BoxType.CoverOrder, pdata.Account, pdata.BrokerID, pdata.Symbol, pdata.Covered, side, "", accList);
                        }
                        orderBoxWin.Content = orderBox;
                    }
                    
                    orderBoxWin.ShowInTaskbar = true;
                    orderBoxWin.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    var thisWin = Window.GetWindow(this);
                    orderBoxWin.Owner = thisWin;
                }
                else
                {
                    // If the window's Content is not an OrderBox, nothing is refilled before it is
                    // shown.
                    var box = orderBoxWin.Content as NewOrderBox.OrderBox;
                    if(box != null)
                    {
                        if (type == 0)
                        {
                            if (side == 0)//ALL
                            {
                                box.SetData((int)BoxType.NewOrder, pdata.Account, pdata.BrokerID, pdata.Symbol, orderQty, side, "", accList);
                            }
                            else if (side == 1)
                            {
                                box.SetData((int)BoxType.NewOrder, pdata.Account, pdata.BrokerID, pdata.Symbol, orderQty, side, "", accList);
                            }
                            else
                            {
                                box.SetData((int)BoxType.NewOrder, pdata.Account, pdata.BrokerID, pdata.Symbol, orderQty, side, "", accList);
                            }
                        }
                        else if (type == 1)
                        {
                            if (side == 0)//ALL
                            {
                                if (pdata.Qty > 0)
                                {
                                    box.SetData((int)BoxType.ClosePosition, pdata.Account, pdata.BrokerID, pdata.Symbol, pdata.LongAvailable, side, "", accList);
                                }
                                else
                                {
                                    box.SetData((int)BoxType.ClosePosition, pdata.Account, pdata.BrokerID, pdata.Symbol, pdata.ShortAvailable, side, "", accList);
                                }
                            }
                            else if (side == 1)
                            {
                                box.SetData((int)BoxType.ClosePosition, pdata.Account, pdata.BrokerID, pdata.Symbol, pdata.LongAvailable, side, "", accList);
                            }
                            else
                            {
                                box.SetData((int)BoxType.ClosePosition, pdata.Account, pdata.BrokerID, pdata.Symbol, pdata.ShortAvailable, side, "", accList);
                            }
                        }
                        else if (type == 2)
                        {
                            if (side == 1)
                            {
                                box.SetData((int)BoxType.CoverOrder, pdata.Account, pdata.BrokerID, pdata.Symbol, pdata.Covered, side, "", accList);
                            }
                            else
                            {
                                box.SetData((int)BoxType.CoverOrder, pdata.Account, pdata.BrokerID, pdata.Symbol, pdata.Covered, side, "", accList);
                            }
                        }
                    }
                }
                orderBoxWin.ShowDialog();
            }
            catch (Exception ex)
            {
                I4Framework.Func.SystemLogger(Define.LogStatus.FAIL, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// 在有委託單畫面上 建委託單
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Grid_MouseLeftButtonUp_1(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Tag "1" opens a new-order box on side 2 and "2" on side 1 for the selected row;
                // other tags do nothing.
                Grid btn = sender as Grid;
                if (btn != null && btn.Tag != null)
                {
                    PositionData posdata = myDataGrid.SelectedItem as PositionData;
                    if (btn.Tag.ToString() == "1")
                    {
                        ShowOrderBox(posdata, 2, 0);
                    }
                    else if (btn.Tag.ToString() == "2")
                    {
                        ShowOrderBox(posdata, 1, 0);
                    }
                }
            }
            catch (Exception ex)
            {
                I4Framework.Func.SystemLogger(Define.LogStatus.FAIL, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// 新建單委託
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Button version of Grid_MouseLeftButtonUp_1 with the same Tag mapping.
                Button btn = sender as Button;
                if (btn != null && btn.Tag != null)
                {
                    PositionData posdata = myDataGrid.SelectedItem as PositionData;
                    if (btn.Tag.ToString() == "1")
                    {
                        ShowOrderBox(posdata, 2, 0);
                    }
                    else if (btn.Tag.ToString() == "2")
                    {
                        ShowOrderBox(posdata, 1, 0);
                    }
                }
            }
            catch (Exception ex)
            {
                I4Framework.Func.SystemLogger(Define.LogStatus.FAIL, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// 行權
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Image_MouseLeftButtonUp_positive(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // The image's Tag is the row. With free long quantity, ExerciseWindow opens for
                // it; otherwise the shortage is logged and a DialogWindow with code 10 is shown.
                Image btn = sender as Image;
                var pdata = btn.Tag as PositionData;
                if (pdata.LongAvailable > 0)
                {
                    ExerciseWindow win = new ExerciseWindow(pdata);
                    win.ShowDialog();
                }
                else
                {
                    I4Framework.Func.SystemLogger(Define.LogStatus.INFO, this, "可行权数量不足 Symbol=" + pdata.Symbol + " LongAvailable=" + pdata.LongAvailable);
                    DialogWindow win = new DialogWindow(10, true, "", "");
                    win.Owner = Application.Current.MainWindow;
                    win.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                I4Framework.Func.SystemLogger(Define.LogStatus.FAIL, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// 棄權
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Image_MouseLeftButtonUp_negative(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Only shows the DialogWindow built with code 9; nothing is sent from here.
                DialogWindow win = new DialogWindow(9, true, "", "");
                win.Owner = Application.Current.MainWindow;

                win.ShowDialog();
            }
            catch (Exception ex)
            {
                I4Framework.Func.SystemLogger(Define.LogStatus.FAIL, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// 表格的漏斗按鈕
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void image_filter_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Fills the popup for the funnel's filter type. Values already ticked are listed
            // first, ticked and sorted. Then candidate values from shown positions follow,
            // unticked and sorted. If the popup was closed, it opens, the select-all caption
            // changes, and the _temp list becomes a copy of the committed list for Cancel.
            try
            {
                var btn = sender as Image;
                floatingFilter.PlacementTarget = btn;

                // The old checkboxes are removed on every click, so the list always reflects the
                // current positions.
                stackPanel_product.Children.Clear();

                if (btn.Tag != null)
                {
                    filter_type = btn.Tag.ToString();

                    if (filter_type == "product")
                    {
                        list_filter_symbol.Sort();

                        // Until the popup opens, the _temp list collects the unticked candidates,
                        // so no value is listed twice.
                        list_filter_symbol_temp.Clear();

                        foreach (var symbol in list_filter_symbol)
                        {
                            var sp = new StackPanel();
                            sp.Orientation = Orientation.Horizontal;

                            var cBox = new CheckBox();
                            cBox.Tag = symbol;
                            cBox.IsChecked = true;
                            cBox.VerticalAlignment = VerticalAlignment.Center;
                            cBox.Click += new RoutedEventHandler(checkBox_Click);

                            cBox.Content = Util.GetProductShowName(symbol);

                            if (Common.AppExtendedResources == "Dark")
                            {
                                cBox.Foreground = I4Framework.Func.GetResource("DataGridFG") as System.Windows.Media.SolidColorBrush;
                            }

                            sp.Children.Add(cBox);

                            stackPanel_product.Children.Add(sp);
                        }

                        var position_data_list = Common.list_all_position.ToList();

                        foreach (var pdata in position_data_list)
                        {
                            // A row adds its symbol only if it is shown, not yet ticked, belongs
                            // to an account shown for this grid's groupID, and is not already
                            // listed. With no dict entry for groupID, nothing is added.
                            if (pdata.IsShow && !list_filter_symbol.Contains(pdata.Symbol) && Common.dict_groupID_showAcc.ContainsKey(this.groupID) && Common.dict_groupID_showAcc[this.groupID].Contains(pdata.BrokerID + "-" + pdata.Account) && !list_filter_symbol_temp.Contains(pdata.Symbol))
                            {
                                list_filter_symbol_temp.Add(pdata.Symbol);
                            }
                        }

                        list_filter_symbol_temp.Sort();

                        foreach (var symbol in list_filter_symbol_temp)
                        {
                            var sp = new StackPanel();
                            sp.Orientation = Orientation.Horizontal;

                            var cBox = new CheckBox();
                            cBox.Tag = symbol;
                            cBox.VerticalAlignment = VerticalAlignment.Center;
                            cBox.Click += new RoutedEventHandler(checkBox_Click);

                            cBox.Content = Util.GetProductShowName(symbol);

                            if (Common.AppExtendedResources == "Dark")
                            {
                                cBox.Foreground = I4Framework.Func.GetResource("DataGridFG") as System.Windows.Media.SolidColorBrush;
                            }

                            sp.Children.Add(cBox);

                            stackPanel_product.Children.Add(sp);
                        }

                        // Only a first opening takes the snapshot. A click while the popup is open
                        // keeps the candidate list in _temp.
                        if (!floatingFilter.IsOpen)
                        {
                            floatingFilter.IsOpen = true;
                            checkBox_filterAll.Content = I4Framework.Func.GetResource("PositionReport.k04", "").ToString();
                            list_filter_symbol_temp.Clear();
                            foreach (var symbol in list_filter_symbol)
                            {
                                list_filter_symbol_temp.Add(symbol);
                            }
                        }
                    }
                    else if (filter_type == "account")
                    {
                        list_filter_brokerAcc.Sort();

                        list_filter_brokerAcc_temp.Clear();

                        foreach (var brokerID_acc in list_filter_brokerAcc)
                        {
                            var sp = new StackPanel();
                            sp.Orientation = Orientation.Horizontal;

                            var cBox = new CheckBox();
                            cBox.Tag = brokerID_acc;
                            cBox.IsChecked = true;
                            cBox.VerticalAlignment = VerticalAlignment.Center;
                            cBox.Click += new RoutedEventHandler(checkBox_Click);

                            TextBlock txtBlock = new TextBlock();
                            // Labels "BrokerID-Account" as the broker name plus the rest, keeping
                            // any later dashes. For example, "B1-123-4" shows B1's name followed
                            // by "-123-4". A value with no dash is shown as is.
                            var list = brokerID_acc.Split('-');
                            if (list.Length > 1)
                            {
                                string brokerID = list[0];
                                var brokerName = TCoreAPI.Util.GetBrokerName(brokerID);
                                string result = brokerName;
                                for (int i = 1; i < list.Length; i++)
                                {
                                    result = result + "-" + list[i];
                                }

                                txtBlock.Text = result;
                            }
                            else
                            {
                                txtBlock.Text = brokerID_acc;
                            }

                            cBox.Content = txtBlock;

                            if (Common.AppExtendedResources == "Dark")
                            {
                                cBox.Foreground = I4Framework.Func.GetResource("DataGridFG") as System.Windows.Media.SolidColorBrush;
                            }

                            sp.Children.Add(cBox);

                            stackPanel_product.Children.Add(sp);
                        }

                        var position_data_list = Common.list_all_position.ToList();

                        foreach (var pdata in position_data_list)
                        {
                            string brokerID_acc = pdata.BrokerID + "-" + pdata.Account;
                            // Same rule as the product list, keyed by BrokerID-Account.
                            if (pdata.IsShow && !list_filter_brokerAcc.Contains(brokerID_acc) && Common.dict_groupID_showAcc.ContainsKey(this.groupID) && Common.dict_groupID_showAcc[this.groupID].Contains(brokerID_acc) && !list_filter_brokerAcc_temp.Contains(brokerID_acc))
                            {
                                list_filter_brokerAcc_temp.Add(brokerID_acc);
                            }
                        }

                        list_filter_brokerAcc_temp.Sort();

                        foreach (var brokerID_acc in list_filter_brokerAcc_temp)
                        {
                            var sp = new StackPanel();
                            sp.Orientation = Orientation.Horizontal;

                            var cBox = new CheckBox();
                            cBox.Tag = brokerID_acc;
                            cBox.VerticalAlignment = VerticalAlignment.Center;
                            cBox.Click += new RoutedEventHandler(checkBox_Click);
                            
                            TextBlock txtBlock = new TextBlock();
                            var list = brokerID_acc.Split('-');
                            if (list.Length > 1)
                            {
                                string brokerID = list[0];
                                var brokerName = TCoreAPI.Util.GetBrokerName(brokerID);
                                string result = brokerName;
                                for (int i = 1; i < list.Length; i++)
                                {
                                    result = result + "-" + list[i];
                                }

                                txtBlock.Text = result;
                            }
                            else
                            {
                                txtBlock.Text = brokerID_acc;
                            }

                            cBox.Content = txtBlock;
                            if (Common.AppExtendedResources == "Dark")
                            {
                                cBox.Foreground = I4Framework.Func.GetResource("DataGridFG") as System.Windows.Media.SolidColorBrush;
                            }

                            sp.Children.Add(cBox);

                            stackPanel_product.Children.Add(sp);
                        }

                        if (!floatingFilter.IsOpen)
                        {
                            floatingFilter.IsOpen = true;
                            checkBox_filterAll.Content = I4Framework.Func.GetResource("PositionReport.k03", "").ToString();
                            list_filter_brokerAcc_temp.Clear();

                            foreach (var str in list_filter_brokerAcc)
                            {
                                list_filter_brokerAcc_temp.Add(str);
                            }
                        }
                    }
                    else if (filter_type == "currency")
                    {
                        list_filter_currency.Sort();

                        list_filter_currency_temp.Clear();

                        foreach (var currencyToClient in list_filter_currency)
                        {
                            var sp = new StackPanel();
                            sp.Orientation = Orientation.Horizontal;

                            var cBox = new CheckBox();
                            cBox.Tag = currencyToClient;
                            cBox.IsChecked = true;
                            cBox.VerticalAlignment = VerticalAlignment.Center;
                            cBox.Click += new RoutedEventHandler(checkBox_Click);
                            cBox.Content = currencyToClient;

                            if (Common.AppExtendedResources == "Dark")
                            {
                                cBox.Foreground = I4Framework.Func.GetResource("DataGridFG") as System.Windows.Media.SolidColorBrush;
                            }

                            sp.Children.Add(cBox);

                            stackPanel_product.Children.Add(sp);
                        }

                        var position_data_list = Common.list_all_position.ToList();

                        foreach (var pdata in position_data_list)
                        {
                            string currencyToClient = pdata.CurrencyToClient;
                            // Same rule again, keyed by the position's CurrencyToClient, while the
                            // account check still uses BrokerID-Account.
                            if (pdata.IsShow && !list_filter_currency.Contains(currencyToClient) && Common.dict_groupID_showAcc.ContainsKey(this.groupID) && Common.dict_groupID_showAcc[this.groupID].Contains(pdata.BrokerID + "-" + pdata.Account) && !list_filter_currency_temp.Contains(currencyToClient))
                            {
                                list_filter_currency_temp.Add(currencyToClient);
                            }
                        }

                        list_filter_currency_temp.Sort();

                        foreach (var currencyToClient in list_filter_currency_temp)
                        {
                            var sp = new StackPanel();
                            sp.Orientation = Orientation.Horizontal;

                            var cBox = new CheckBox();
                            cBox.Tag = currencyToClient;
                            cBox.VerticalAlignment = VerticalAlignment.Center;
                            cBox.Click += new RoutedEventHandler(checkBox_Click);

                            cBox.Content = currencyToClient;

                            if (Common.AppExtendedResources == "Dark")
                            {
                                cBox.Foreground = I4Framework.Func.GetResource("DataGridFG") as System.Windows.Media.SolidColorBrush;
                            }

                            sp.Children.Add(cBox);

                            stackPanel_product.Children.Add(sp);
                        }

                        if (!floatingFilter.IsOpen)
                        {
                            floatingFilter.IsOpen = true;
                            checkBox_filterAll.Content = I4Framework.Func.GetResource("PositionReport.k42", "").ToString();
                            list_filter_currency_temp.Clear();

                            foreach (var str in list_filter_currency)
                            {
                                list_filter_currency_temp.Add(str);
                            }
                        }
                    }
                }

                // Handled stops the mouse-down from routing further up, for example to the column
                // header under the funnel.
                e.Handled = true;
            }
            catch(Exception ex)
            {
                I4Framework.Func.SystemLogger(Define.LogStatus.FAIL, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }


        /// <summary>
        /// 表格漏斗篩選功能的 checkbox 勾選動作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void checkBox_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Ticking adds the Tag value to the committed list of the current filter type, and
                // unticking removes it. The grid changes only when OK calls SetFilter.
                CheckBox cBox = sender as CheckBox;
                if (cBox.Tag != null)
                {
                    if (filter_type == "product")
                    {
                        string symbol = cBox.Tag.ToString();
                        if (cBox.IsChecked == true)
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
                        string brokerID_acc = cBox.Tag.ToString();
                        if (cBox.IsChecked == true)
                        {
                            if (!list_filter_brokerAcc.Contains(brokerID_acc))
                            {
                                list_filter_brokerAcc.Add(brokerID_acc);
                            }
                        }
                        else
                        {
                            if (list_filter_brokerAcc.Contains(brokerID_acc))
                            {
                                list_filter_brokerAcc.Remove(brokerID_acc);
                            }
                        }
                    }
                    else if (filter_type == "currency")
                    {
                        string currencyToClient = cBox.Tag.ToString();
                        if (cBox.IsChecked == true)
                        {
                            if (!list_filter_currency.Contains(currencyToClient))
                            {
                                list_filter_currency.Add(currencyToClient);
                            }
                        }
                        else
                        {
                            if (list_filter_currency.Contains(currencyToClient))
                            {
                                list_filter_currency.Remove(currencyToClient);
                            }
                        }
                    }

                    var isChecked = true;
                    // Every child of stackPanel_product must be a StackPanel whose first child is
                    // a CheckBox, as image_filter_MouseLeftButtonDown builds them. With no
                    // children, select-all ends up ticked.
                    foreach (StackPanel sp in stackPanel_product.Children)
                    {
                        var cBox2 = sp.Children[0] as CheckBox;
                        if (cBox2.IsChecked == false)
                        {
                            isChecked = false;
                            break;
                        }
                    }

                    if (isChecked)
                    {
                        checkBox_filterAll.IsChecked = true;
                    }
                    else
                    {
                        checkBox_filterAll.IsChecked = false;
                    }
                }
            }
            catch(Exception ex)
            {
                I4Framework.Func.SystemLogger(Define.LogStatus.FAIL, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// 漏斗按鈕對應的Popup 滑鼠離開時觸發
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void floatingProductFilter_MouseLeave(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// 漏斗 篩選 確定按鈕
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_filter_ok_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Closes the popup and drops the snapshot for the current type. The header gets
                // the filtered style (the "2" variants) when its list has entries and the plain
                // style when it is empty.
                floatingFilter.IsOpen = false;

                if (filter_type == "product")
                {
                    list_filter_symbol_temp.Clear();
                    if (list_filter_symbol.Count > 0)
                    {
                        var style = this.Resources["ProductColumnHeaderStyle2"] as Style;
                        if (Common.AppExtendedResources == "Dark")
                        {
                            style = this.Resources["ProductColumnHeaderStyle2_white"] as Style;
                        }
                        myDataGrid.Columns[4].HeaderStyle = style;
                    }
                    else
                    {
                        var style = this.Resources["ProductColumnHeaderStyle"] as Style;
                        if (Common.AppExtendedResources == "Dark")
                        {
                            style = this.Resources["ProductColumnHeaderStyle_white"] as Style;
                        }
                        myDataGrid.Columns[4].HeaderStyle = style;
                    }
                }
                else if (filter_type == "account")
                {
                    list_filter_brokerAcc_temp.Clear();
                    if (list_filter_brokerAcc.Count > 0)
                    {
                        var style = this.Resources["ShowAccountColumnHeaderStyle2"] as Style;
                        if (Common.AppExtendedResources == "Dark")
                        {
                            style = this.Resources["ShowAccountColumnHeaderStyle2_white"] as Style;
                        }
                        myDataGrid.Columns[3].HeaderStyle = style;
                    }
                    else
                    {
                        var style = this.Resources["ShowAccountColumnHeaderStyle"] as Style;
                        if (Common.AppExtendedResources == "Dark")
                        {
                            style = this.Resources["ShowAccountColumnHeaderStyle_white"] as Style;
                        }
                        myDataGrid.Columns[3].HeaderStyle = style;
                    }
                }
                else if (filter_type == "currency")
                {
                    list_filter_currency_temp.Clear();
                    if (list_filter_currency.Count > 0)
                    {
                        foreach (var col in myDataGrid.Columns)
                        {
                            var _col = col as DataGridTextColumn;
                            if (_col != null && _col.Header.ToString() == I4Framework.Func.GetResource("PositionReport.k42", "").ToString())
                            {
                                var style = this.Resources["CurrencyColumnHeaderStyle2"] as Style;
                                if (Common.AppExtendedResources == "Dark")
                                {
                                    style = this.Resources["CurrencyColumnHeaderStyle2_white"] as Style;
                                }
                                _col.HeaderStyle = style;
                                break;
                            }
                        }
                    }
                    else
                    {
                        foreach (var col in myDataGrid.Columns)
                        {
                            var _col = col as DataGridTextColumn;
                            if (_col != null && _col.Header.ToString() == I4Framework.Func.GetResource("PositionReport.k42", "").ToString())
                            {
                                var style = this.Resources["CurrencyColumnHeaderStyle"] as Style;
                                if (Common.AppExtendedResources == "Dark")
                                {
                                    style = this.Resources["CurrencyColumnHeaderStyle_white"] as Style;
                                }
                                _col.HeaderStyle = style;
                                break;
                            }
                        }
                    }
                }

                // The clear button reflects all three filters, not only the one just edited.
                if (list_filter_currency.Count == 0 && list_filter_symbol.Count == 0 && list_filter_brokerAcc.Count == 0)
                {
                    btn_clearFilter.Visibility = System.Windows.Visibility.Collapsed;
                }
                else
                {
                    btn_clearFilter.Visibility = System.Windows.Visibility.Visible;
                }

                // Called last, after the lists and header styles are settled.
                SetFilter(null);
            }
            catch (Exception ex)
            {
                I4Framework.Func.SystemLogger(Define.LogStatus.FAIL, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// 全選
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void checkBox_filterAll_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Ticking checks every listed box and adds each Tag to the committed list.
                // Unticking empties the committed list for this type and unchecks all boxes.
                if (checkBox_filterAll.IsChecked == true)
                {
                    foreach (StackPanel sp in stackPanel_product.Children)
                    {
                        var cBox = sp.Children[0] as CheckBox;
                        if (cBox != null)
                        {
                            cBox.IsChecked = true;
                            string _val = cBox.Tag.ToString();
                            if (filter_type == "product")
                            {
                                if (!list_filter_symbol.Contains(_val))
                                {
                                    list_filter_symbol.Add(_val);
                                }
                            }
                            else if (filter_type == "account")
                            {
                                if (!list_filter_brokerAcc.Contains(_val))
                                {
                                    list_filter_brokerAcc.Add(_val);
                                }
                            }
                            else if (filter_type == "currency")
                            {
                                if (!list_filter_currency.Contains(_val))
                                {
                                    list_filter_currency.Add(_val);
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
                        var cBox = sp.Children[0] as CheckBox;
                        if (cBox != null)
                        {
                            cBox.IsChecked = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                I4Framework.Func.SystemLogger(Define.LogStatus.FAIL, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// 漏斗 取消 按鈕
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_filter_cancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Restores the committed list for the current type from the _temp copy, undoing
                // the box clicks, then closes the popup without calling SetFilter.
                if (filter_type == "product")
                {
                    list_filter_symbol.Clear();
                    foreach (var symbol in list_filter_symbol_temp)
                    {
                        list_filter_symbol.Add(symbol);
                    }
                }
                else if (filter_type == "account")
                {
                    list_filter_brokerAcc.Clear();
                    foreach (var brokerID_acc in list_filter_brokerAcc_temp)
                    {
                        list_filter_brokerAcc.Add(brokerID_acc);
                    }
                }
                else if (filter_type == "currency")
                {
                    list_filter_currency.Clear();
                    foreach (var currencyToClient in list_filter_currency_temp)
                    {
                        list_filter_currency.Add(currencyToClient);
                    }
                }

                floatingFilter.IsOpen = false;
            }
            catch (Exception ex)
            {
                I4Framework.Func.SystemLogger(Define.LogStatus.FAIL, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        private void CheckBox_Click_1(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// 將是否展開的屬性記錄下來
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Expander_Expanded(object sender, RoutedEventArgs e)
        {
            // Records the group's expanded state under the Expander's Tag in the static
            // IsExpandConverter.dict. An Expander without a Tag records nothing.
            var exp = sender as Expander;
            if (exp.Tag != null)
            {
                string tag = exp.Tag.ToString();
                Order.Converter.IsExpandConverter.dict[tag] = true;
            }
        }

        /// <summary>
        /// 將是否展開的屬性記錄下來
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Expander_Collapsed(object sender, RoutedEventArgs e)
        {
            // Same as Expander_Expanded, storing false.
            Expander exp = sender as Expander;
            if (exp.Tag != null)
            {
                string tag = exp.Tag.ToString();
                Order.Converter.IsExpandConverter.dict[tag] = false;
            }
        }

        /// <summary>
        /// 設定表格的分組顯示
        /// </summary>
        /// <param name="list"></param>
        /// <param name="grouplist"></param>
        public void SetGroup(List<String> list, List<String> grouplist)
        {
            // Replaces the view's grouping with one PropertyGroupDescription per property name in
            // list, in order, so the first name is the outer level. grouplist supplies only the
            // caption: empty shows the TradeReport.k43 text; otherwise names are joined by " > "
            // in full-width brackets, for example "（Exchange > ProductType）".
            try
            {
                if (view == null)
                {
                    return;
                }
                view.GroupDescriptions.Clear();
                for (int i = 0; i < list.Count; i++)
                {
                    view.GroupDescriptions.Add(new PropertyGroupDescription(list[i]));
                }

                group_list.Clear();

                if(grouplist.Count == 0)
                {
                    txt_group.Text = I4Framework.Func.GetResource("TradeReport.k43").ToString();
                }
                else
                {
                    // Adds the group style again only if the collection has been emptied since the
                    // constructor.
                    if(myDataGrid.GroupStyle.Count == 0)
                    {
                        GroupStyle gs = new GroupStyle();
                        gs.ContainerStyleSelector = this.FindResource("groupItemStyleSelector") as GroupItemStyleSelector2;
                        myDataGrid.GroupStyle.Add(gs);
                    }

                    txt_group.Text = "（";
                    for (int i = 0; i < grouplist.Count; i++)
                    {
                        if(i != 0)
                        {
                            txt_group.Text += " > ";
                        }

                        txt_group.Text += grouplist[i];

                        group_list.Add(grouplist[i]);
                    }
                    txt_group.Text += "）";
                }
            }
            catch (Exception ex)
            {
                I4Framework.Func.SystemLogger(Define.LogStatus.FAIL, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }




        /// <summary>
        /// 表格左右滑動時 處理分組效果
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void myDataGrid_ScrollChanged(Object sender, ScrollChangedEventArgs e)
        {
            // When the grid is grouped and scrolled sideways, moves the group headers' toggle
            // buttons right by the horizontal offset so they keep their on-screen position.
            // Vertical scrolls do nothing.
            DataGrid dataGrid = (DataGrid)sender;

            if (dataGrid.IsGrouping && e.HorizontalChange != 0)
            {
                TraverseVisualTree(dataGrid, e.HorizontalOffset);
            }
        }

        /// <summary>
        /// 處理分組效果
        /// </summary>
        private void TraverseVisualTree(DependencyObject reference, double offset)
        {
            // Recursive depth-first walk. Each ToggleButton that is not a CheckBox gets a left
            // margin equal to offset, and the walk does not go into it. Other elements are
            // searched further down. CheckBox is excluded because it derives from ToggleButton.
            var subcount = VisualTreeHelper.GetChildrenCount(reference);
            if (subcount == 0)
            {
                return;
            }

            for (var i = 0; i < subcount; i++)
            {
                var subreference = VisualTreeHelper.GetChild(reference, i);
                if (subreference is ToggleButton)
                {
                    if (!(subreference is CheckBox))
                    {
                        var togglebutton = (ToggleButton)subreference;
                        togglebutton.Margin = new Thickness(offset, 0, 0, 0);
                    }
                }
                else
                {
                    this.TraverseVisualTree(subreference, offset);
                }
            }
        }

        /// <summary>
        /// 套用分組條件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_group1_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Groups by ShowAccount, then ProductType. The caption's first level is the
                // PositionReport.k03 text, and the second is the literal "ProductType".
                List<String> list = new List<string>();
                list.Add("ShowAccount");
                list.Add("ProductType");

                List<String> list2 = new List<string>();
                list2.Add(I4Framework.Func.GetResource("PositionReport.k03", null).ToString());
                list2.Add("ProductType");

                SetGroup(list, list2);
            }
            catch (Exception ex)
            {
                I4Framework.Func.SystemLogger(Define.LogStatus.FAIL, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        private void btn_group2_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Groups by Exchange, ProductType and LeftDayString. The caption shows "LeftDay"
                // for the third level.
                List<String> list = new List<string>();
                list.Add("Exchange");
                list.Add("ProductType");
                list.Add("LeftDayString");

                List<String> list2 = new List<string>();
                list2.Add("Exchange");
                list2.Add("ProductType");
                list2.Add("LeftDay");

                SetGroup(list, list2);
            }
            catch (Exception ex)
            {
                I4Framework.Func.SystemLogger(Define.LogStatus.FAIL, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        private void btn_group3_Click(object sender, RoutedEventArgs e)
        {

        }

        private void btn_group_clear_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Clears only the view's grouping; txt_group and group_list keep their last
                // values.
                if (view != null)
                {
                    view.GroupDescriptions.Clear();
                }
            }
            catch (Exception ex)
            {
                I4Framework.Func.SystemLogger(Define.LogStatus.FAIL, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }
    }
}
