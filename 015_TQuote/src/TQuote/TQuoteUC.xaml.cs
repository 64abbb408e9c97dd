/*
 * Runs a three-grid option quote board: strikes in the middle grid, call and put rows on either
 * side, all bound through sorted ListCollectionViews to shared collections in Common. A
 * "QuoteMoniterMessage" makes GetSymbolClassification ask the quote API for the chain and create
 * one PriceData plus a call and a put OptionData per strike. It then marks the strikes at or
 * around the target price through SetATM and, for the CALL option type, subscribes quotes and
 * Greeks per symbol on worker threads. QuoteAPI_OnQuoteData turns each scaled quote or Greek
 * update into display strings, color codes and bar values on the OptionData found by strike in
 * Common's call or put dictionary. Mouse gestures and menu items become framework messages, and
 * column visibility, order and font size are mirrored between the call and put grids and stored as
 * app properties. Much of the state is static, so the quote connection, settings window, views and
 * drag payload are shared by every instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.ComponentModel;
using System.Threading;
using System.Reflection;
using System.Windows.Threading;
using System.Drawing.Imaging;

using TCoreAPI;

using I4Framework;
using I4Framework.Utilities;

using TCQuoteWrapperAPILib;

using DataObject = TCoreAPI.DataObject;

namespace TQuote
{
    /// <summary>
    /// Interaction logic for TQuote.xaml
    /// </summary>
    public partial class TQuoteUC : UserControl
    {
        /// <summary>
        /// Points at the most recently constructed control; the constructor sets it and nothing
        /// here clears it.
        /// </summary>
        public static TQuoteUC                  self = null;
        /// <summary>
        /// One quote API connection shared by every instance; TQuote_Loaded creates it on a worker
        /// thread only while it is still null, so it stays null until that thread has run
        /// Quote.Conn().
        /// </summary>
        public static TCQuoteAPIEx              QuoteAPI = null;
        /// <summary>
        /// Views over Common.priceDatas, optionDatasCall and optionDatasPut; they carry the strike
        /// sort and are detached and reattached as ItemsSource whenever a new chain loads.
        /// </summary>
        public static ListCollectionView        view1 = null, view2 = null, view3 = null;
        /// <summary>
        /// Font size for all three grids and for new PriceData rows; RestoreColumnSetting raises
        /// saved values below 11 to 11.
        /// </summary>
        public static int                       fontsize = 14;
        /// <summary>
        /// Set from each later QuoteMoniterMessage, with its commas turned into dots.
        /// </summary>
        private static string                   PageSymbolName = "";
        /// <summary>
        /// Month field of the last QuoteMoniterMessage; GetRealSymbolString and GetCopyString put
        /// it in place of a numeric fifth symbol segment.
        /// </summary>
        private static string                   YearMonth = "";
        /// <summary>
        /// Drag payload shared by both option grids: filled on each left press over a row and sent
        /// whole as "TQuoteMouseEvents" when a drag starts.
        /// </summary>
        public static TQuoteMouseEvents TQ = new TQuoteMouseEvents();
        /// <summary>
        /// Set to true when a QuoteMoniterMessage arrives; nothing in this class sets it back.
        /// </summary>
        public static bool                      bQuoteMonitor = false;

        /// <summary>
        /// Created on first use by ShowSettingWindow and reused afterwards; the font-size and
        /// column messages read their values from its controls, so they need it to exist.
        /// </summary>
        public static ColumnSettingWindow       setting_win = null;

        /// <summary>
        /// Lower strike of the pair bracketing the target price, kept by SetATM so JumpToATM can
        /// scroll back to it; null until that branch of SetATM runs.
        /// </summary>
        private PriceData APrice = null;
        /// <summary>
        /// Press position in window coordinates; the move handlers measure the drag distance from
        /// it.
        /// </summary>
        private Point startPoint;
        /// <summary>
        /// Its target object is the DataContext of the layout grid; its UnSub methods run before a
        /// new chain loads.
        /// </summary>
        public Target target = null;
        /// <summary>
        /// Both flags are kept as "1" or "0" strings, read from and written back to app properties.
        /// </summary>
        public string ColumnSync = "1";
        public string ColumnSymmetry = "1";

        /// <summary>
        /// Stops the move handlers from sending a second drag message; only a "DragOver" message
        /// clears it, so no further drag starts until one arrives.
        /// </summary>
        private bool isDragging = false;

        /// <summary>
        /// Binds the grids to the static views before any data arrives, so rows later added to
        /// Common's collections show up through the views. Column-reorder handlers are attached in
        /// TQuote_Loaded instead, after the saved order has been restored.
        /// </summary>
        public TQuoteUC()
        {
            InitializeComponent();
            Func.LoadResourceDictionary("pack://application:,,,/TQuote;component/Styles.xaml");

            this.target = new Target();
            self = this;

            this.grid.DataContext = this.target.target;
            this.dataGrid_Price.FontSize = fontsize;
            this.dataGrid_Call.FontSize = fontsize;
            this.dataGrid_Put.FontSize = fontsize;
            // Each view wraps a shared Common collection, so rows that GetSymbolClassification
            // adds there reach the grid without rebinding.
            view1 = new ListCollectionView(Common.priceDatas);
            this.dataGrid_Price.ItemsSource = view1;
            view2 = new ListCollectionView(Common.optionDatasCall);
            this.dataGrid_Call.ItemsSource = view2;
            view3 = new ListCollectionView(Common.optionDatasPut);
            this.dataGrid_Put.ItemsSource = view3;

            // Ascending strike order is the starting sort; the
            // "OptionTrader_ChangeStrikePriceSort" message and each chain load can replace it with
            // the saved choice.
            view1.SortDescriptions.Add(new SortDescription("Price", ListSortDirection.Ascending));
            view2.SortDescriptions.Add(new SortDescription("StrikePrice", ListSortDirection.Ascending));
            view3.SortDescriptions.Add(new SortDescription("StrikePrice", ListSortDirection.Ascending));    

            // Both borders share one handler that opens the column settings on a double click.
            this.border_Call.MouseLeftButtonDown += new MouseButtonEventHandler(border_CallPut_MouseLeftButtonDown);
            this.border_Put.MouseLeftButtonDown += new MouseButtonEventHandler(border_CallPut_MouseLeftButtonDown);

            // Selection handlers keep at most one grid selected, and the strike grid never keeps a
            // selection.
            this.dataGrid_Price.SelectedCellsChanged += new SelectedCellsChangedEventHandler(dataGrid_Price_SelectedCellsChanged);
            this.dataGrid_Call.SelectedCellsChanged += new SelectedCellsChangedEventHandler(dataGrid_Call_SelectedCellsChanged);
            this.dataGrid_Put.SelectedCellsChanged += new SelectedCellsChangedEventHandler(dataGrid_Put_SelectedCellsChanged);

            // Button-up on a cell publishes the row's symbol to the page; preview-down and
            // preview-move implement the drag that sends TQ.
            this.dataGrid_Call.MouseLeftButtonUp += new MouseButtonEventHandler(dataGrid_Call_MouseLeftButtonUp);
            this.dataGrid_Put.MouseLeftButtonUp += new MouseButtonEventHandler(dataGrid_Put_MouseLeftButtonUp);
            this.dataGrid_Price.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(dataGrid_Price_PreviewMouseLeftButtonDown);
            
            this.dataGrid_Put.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(dataGrid_Put_PreviewMouseLeftButtonDown);
            this.dataGrid_Call.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(dataGrid_Call_PreviewMouseLeftButtonDown);
             
            this.dataGrid_Put.PreviewMouseMove += new MouseEventHandler(dataGrid_Put_PreviewMouseMove);
            this.dataGrid_Call.PreviewMouseMove += new MouseEventHandler(dataGrid_Call_PreviewMouseMove);

            // Double clicks: an option cell opens the order box, an option header opens settings,
            // and any double click on the strike grid scrolls to the at-the-money strike.
            this.dataGrid_Call.MouseDoubleClick += new MouseButtonEventHandler(CallDataGrid_MouseDoubleClick);
            this.dataGrid_Put.MouseDoubleClick += new MouseButtonEventHandler(PutDataGrid_MouseDoubleClick);
            this.dataGrid_Price.MouseDoubleClick += new MouseButtonEventHandler(dataGridPrice_MouseDoubleClick);

            // Connection to the quote API and restoring the column layout wait for TQuote_Loaded.
            Loaded += new RoutedEventHandler(TQuote_Loaded);

            // A default of "1" applies to both flags when no property is stored.
            ColumnSync = Func.GetAppCommonProperty("ColumnSync", "1").ToString();
            ColumnSymmetry = Func.GetAppCommonProperty("ColumnSymmetry", "1").ToString();
            if (ColumnSymmetry == "0")
                ColumnSymmetry = "0";

			// Names the OptionData property whose value drives the bar in QuoteAPI_OnQuoteData and
			// in the "OptionTrader_ChangeBarValue" message.
			Common.BarValuePropertyName = Func.GetAppCommonProperty("BarValuePropertyName", "").ToString();

			CommonControl.MainControl cc = new CommonControl.MainControl(true, false);

			// OnFrameworkMessageEx switches on these group strings to decide what to do with each
			// message.
			Func.RegisterMessage(this, "OptionTrader_AddOrder", false);
			Func.RegisterMessage(this, "OptionTrader_DeleteOrder", false);
			Func.RegisterMessage(this, "OptionTrader_DeleteAllOrder", false);
			Func.RegisterMessage(this, "OptionTrader_UnSubSymbols", false);
			Func.RegisterMessage(this, "OptionTrader_EnableBuySell", false);
			Func.RegisterMessage(this, "OptionTrader_DisableBuySell", false);
			Func.RegisterMessage(this, "OptionTrader_ChangeBarValue", false);
			Func.RegisterMessage(this, "OptionTrader_ClearBarValue", false);
			Func.RegisterMessage(this, "OptionTrader_ChangeStrikePriceSort", false);
			Func.RegisterMessage(this, "OptionTrader_ChangeColumnShowHide", false);
			Func.RegisterMessage(this, "OptionTrader_ChangeFontSize", false);
			Func.RegisterMessage(this, "QuoteMoniterMessage", false);
            Func.RegisterMessage(this, "DragOver", false);
            Func.RegisterMessage(this, "TQuote_ChangPrice1", false);
        }

        /// <summary>
        /// Any double click in the strike grid, cell or header, recenters on the at-the-money
        /// strike.
        /// </summary>
        private void dataGridPrice_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            JumpToATM();
        }

		/// <summary>
		/// Opens the order box for a call row. The visual tree is walked up from the clicked
		/// element to its cell or header, and a header opens the column settings instead. For a
		/// cell, the order price is the value that cell shows, got by evaluating the column's
		/// binding against the row item; when the header contains 量 or the value is not numeric,
		/// the selected row's YClosedPrice is used instead. Any exception is logged by the catch
		/// and no order is sent.
		/// </summary>
		private void CallDataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			try
			{
				DependencyObject dep = (DependencyObject)e.OriginalSource;
				bool bIsHeaderColumn = false;
                
                // OriginalSource is usually a TextBlock or Border inside the cell or header, so
                // the loop climbs until it finds one of the two or passes the root.
                while ((dep != null) &&
                   !(dep is DataGridCell) &&
                   !(dep is DataGridColumnHeader))
                {
                    dep = VisualTreeHelper.GetParent(dep);
                }
                
                // A double click on a column header opens the column settings and skips the order.
                if (dep != null && dep is DataGridColumnHeader)
                {
                    ShowSettingWindow();
                    bIsHeaderColumn = true;
                }
				if (!bIsHeaderColumn)
				{
					bool bUsePrice = false;
					double ChooseValue;
					int iChooseIndex = dataGrid_Call.SelectedIndex;
					DataGridCellInfo dataGridCellInfo = dataGrid_Call.CurrentCell;
					string ChoosePriceStr = "";
					OptionData option = null;
					// Columns whose header text contains 量 never supply the price; the row's
					// YClosedPrice is used for them.
					if (!((dataGrid_Call.CurrentCell.Column.Header.ToString().IndexOf("量") > -1)))
					{
						DataGridBoundColumn dataGridBoundColumn = dataGridCellInfo.Column as DataGridBoundColumn;
						if (dataGridBoundColumn != null)
						{
							// A throwaway element with the row item as DataContext lets the
							// column's own Binding produce the value the cell shows, without
							// reading the cell's visual content. Example: a Bid cell showing
							// "125.5" gives ChoosePriceStr "125.5", while a change cell showing
							// "▲3" fails TryParse and falls back to YClosedPrice.
							FrameworkElement frameworkElement = new FrameworkElement
							{
								DataContext = dataGridCellInfo.Item
							};
							BindingOperations.SetBinding(frameworkElement, FrameworkElement.TagProperty, dataGridBoundColumn.Binding);
							ChoosePriceStr = frameworkElement.Tag.ToString();
							if (!double.TryParse(ChoosePriceStr, out ChooseValue))
							{
								ChoosePriceStr = "";
							}
						}
						if (string.IsNullOrWhiteSpace(ChoosePriceStr))
						{
							bUsePrice = true;
						}
					}
					else
					{
						bUsePrice = true;
					}
					if (iChooseIndex >= 0)
					{
						option = (dataGrid_Call.SelectedItem as OptionData);
						if (bUsePrice)
						{
							ChoosePriceStr = option.YClosedPrice;
						}
					}
					// Every cell sends quantity 1 and side "2" together with the row's symbol,
					// name, side, strike and month; the order box receives it under
					// "OrderBox_PlaceOrder".
					DataObject order = new DataObject();
					order.Symbol = option.Symbol;
					order.SecurityName = option.SecurityName;
					order.Price = ChoosePriceStr;
					order.Qty = "1";
					order.Side = "2";
					order.CallPut = option.CallPut;
					order.StrikePrice = option.StrikePrice.ToString();
					order.Month = option.Month;
					Func.SendMessage(this, Define.MessageType.ShowMessage, order, "OrderBox_PlaceOrder");
				}
			}
			catch(Exception ex)
			{
				Func.SystemLogger(Define.LogStatus.Error, this, ex.Message + Environment.NewLine + ex.StackTrace);
			}
		}

		/// <summary>
		/// Put-grid twin of CallDataGrid_MouseDoubleClick: same header test, same bound-value price
		/// with the 量 and non-numeric fallback to YClosedPrice, and same order fields, all read
		/// from dataGrid_Put.
		/// </summary>
		private void PutDataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			try
			{
				DependencyObject dep = (DependencyObject)e.OriginalSource;
                bool bIsHeaderColumn = false;
				while ((dep != null) &&
				   !(dep is DataGridCell) &&
                   !(dep is DataGridColumnHeader))
				{
					dep = VisualTreeHelper.GetParent(dep);
				}
				if (dep != null && dep is DataGridColumnHeader)
				{
					ShowSettingWindow();
                    bIsHeaderColumn = true;
				}
				if (!bIsHeaderColumn)
				{
					bool bUsePrice = false;
					double ChooseValue;
					int iChooseIndex = dataGrid_Put.SelectedIndex;
					DataGridCellInfo dataGridCellInfo = dataGrid_Put.CurrentCell;
					string ChoosePriceStr = "";
					OptionData option = null;
					if (!((dataGrid_Put.CurrentCell.Column.Header.ToString().IndexOf("量") > -1)))
					{
						DataGridBoundColumn dataGridBoundColumn = dataGridCellInfo.Column as DataGridBoundColumn;
						if (dataGridBoundColumn != null)
						{
							FrameworkElement frameworkElement = new FrameworkElement
							{
								DataContext = dataGridCellInfo.Item
							};
							BindingOperations.SetBinding(frameworkElement, FrameworkElement.TagProperty, dataGridBoundColumn.Binding);
							ChoosePriceStr = frameworkElement.Tag.ToString();
							if (!double.TryParse(ChoosePriceStr, out ChooseValue))
							{
								ChoosePriceStr = "";
							}
						}
						if (string.IsNullOrWhiteSpace(ChoosePriceStr))
						{
							bUsePrice = true;
						}
					}
					else
					{
						bUsePrice = true;
					}
					if (iChooseIndex >= 0)
					{
						option = (dataGrid_Put.SelectedItem as OptionData);
						if (bUsePrice)
						{
							ChoosePriceStr = option.YClosedPrice;
						}
					}
					DataObject order = new DataObject();
					order.Symbol = option.Symbol;
					order.SecurityName = option.SecurityName;
					order.Price = ChoosePriceStr;
					order.Qty = "1";
					order.Side = "2";
					order.CallPut = option.CallPut;
					order.StrikePrice = option.StrikePrice.ToString();
					order.Month = option.Month;
					Func.SendMessage(this, Define.MessageType.ShowMessage, order, "OrderBox_PlaceOrder");
				}
			}
			catch (Exception ex)
			{
				Func.SystemLogger(Define.LogStatus.Error, this, ex.Message + Environment.NewLine + ex.StackTrace);
			}
		}		
  
        /// <summary>
        /// Starts a drag from the call grid once the left button is held and the pointer has moved
        /// past the system drag threshold in either axis from startPoint. Example: with a threshold
        /// of 4 pixels, a 5-pixel sideways move starts it and a 3-pixel move does not. Only the
        /// first crossing sends TQ; isDragging blocks further sends until a "DragOver" message.
        /// </summary>
        private void dataGrid_Call_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed)
                return;

            DependencyObject dep = (DependencyObject)e.OriginalSource;
            // A press that began on a column header, for reordering or resizing, must not start a
            // symbol drag; only the direct OriginalSource is tested.
            if (dep is System.Windows.Controls.Primitives.DataGridColumnHeader)
                return;

            // Both points use window coordinates through GetPosition(null), matching how
            // startPoint was taken.
            Point position = e.GetPosition(null);
            Vector diff = startPoint - position;

            if (!isDragging &&
               (Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance ||
                Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance))
            {
                isDragging = true;
                Func.SendMessage(this, Define.MessageType.ShowMessage, TQ, "TQuoteMouseEvents");
            }
        }

        /// <summary>
        /// Records the press point and fills the shared TQ payload from the row under the pointer
        /// before any drag is known, so a later move only has to send it. A press outside a row,
        /// such as on a header or blank area, leaves TQ as it was.
        /// </summary>
        private void dataGrid_Call_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            startPoint = e.GetPosition(null);
            // Hit-testing at the press position finds the row even though the preview event runs
            // before the grid updates its selection.
            DataGridRow selectedItem = TreeHelper.TryFindFromPoint<DataGridRow>(sender as UIElement, e.GetPosition(dataGrid_Call));
            if (selectedItem == null)
                return;

            OptionData option = selectedItem.DataContext as OptionData;

            TQ.nAskVol = option.AskVolume;
            TQ.nBidVol = option.BidVolume;
            TQ.strVolume = option.TradeVolume;
            TQ.strBidPrice = option.Bid;
            TQ.strAskPrice = option.Ask;
            TQ.strChange = option.Change;
            TQ.strPercent = option.ChangePercent;
            TQ.strPrice = option.TradingPrice;
            TQ.strTime = option.UpdateTime;
            // The name is the second comma field of the first SymbolLookup result; with no entry,
            // or no comma in it, the name is left empty.
            List<string> list = QuoteAPI.SymbolLookup(0, option.Symbol, false);
            string[] pLinefeed = list.Count > 0 ? list[0].Split(',') : new string[0];
            TQ.strName = pLinefeed.Length > 1 ? pLinefeed[1] : "";
            TQ.strSymbol = option.Symbol;
        }

        /// <summary>
        /// Put-grid drag start. Unlike the call handler, it goes on only when the element under the
        /// press is a Grid, so presses over other element types never start a drag; the threshold
        /// test and the single send are the same.
        /// </summary>
        private void dataGrid_Put_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed)
                return;

            DependencyObject dep = (DependencyObject)e.OriginalSource;
            if (dep is Grid)
            {
                Point position = e.GetPosition(null);
                Vector diff = startPoint - position;

                if (!isDragging &&
                   (Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance ||
                    Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance))
                {
                    isDragging = true;
                    Func.SendMessage(this, Define.MessageType.ShowMessage, TQ, "TQuoteMouseEvents");
                }
            }
        }

        /// <summary>
        /// Fills TQ from the put row under the press, just as the call handler does for its own
        /// grid.
        /// </summary>
        private void dataGrid_Put_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            startPoint = e.GetPosition(null);
            DataGridRow selectedItem = TreeHelper.TryFindFromPoint<DataGridRow>(sender as UIElement, e.GetPosition(dataGrid_Put));
            if (selectedItem == null)
                return;

            OptionData option = selectedItem.DataContext as OptionData;

            TQ.nAskVol = option.AskVolume;
            TQ.nBidVol = option.BidVolume;
            TQ.strVolume = option.TradeVolume;
            TQ.strBidPrice = option.Bid;
            TQ.strAskPrice = option.Ask;
            TQ.strChange = option.Change;
            TQ.strPercent = option.ChangePercent;
            TQ.strPrice = option.TradingPrice;
            TQ.strTime = option.UpdateTime;
            List<string> list = QuoteAPI.SymbolLookup(0, option.Symbol, false);
            string[] pLinefeed = list.Count > 0 ? list[0].Split(',') : new string[0];
            TQ.strName = pLinefeed.Length > 1 ? pLinefeed[1] : "";
            TQ.strSymbol = option.Symbol;
        }

        /// <summary>
        /// Only a press on the header at DisplayIndex 0, the strike column, recenters on the
        /// at-the-money row.
        /// </summary>
        private void dataGrid_Price_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DependencyObject dep = (DependencyObject)e.OriginalSource;
            while ((dep != null) &&
               !(dep is DataGridCell) &&
               !(dep is DataGridColumnHeader))
            {
                dep = VisualTreeHelper.GetParent(dep);
            }
            // No cell or header above the source, as on a scrollbar, means nothing to do; presses
            // on cells fall through so selection works as usual.
            if (dep == null)
                return;
            if (dep is DataGridColumnHeader)
            {
                DataGridColumnHeader pPriceColumn = dep as DataGridColumnHeader;
                // DisplayIndex is used, not the position in Columns, so this follows whichever
                // header is currently shown first.
                if (pPriceColumn.DisplayIndex == 0)
                {
                    JumpToATM();
                }
            }
        }

        /// <summary>
        /// Returns the row's position among the grid's generated containers; IndexFromContainer
        /// gives -1 when the row is not one of them.
        /// </summary>
        private int FindRowIndex(DataGridRow row)
        {
            DataGrid dataGrid = ItemsControl.ItemsControlFromItemContainer(row) as DataGrid;

            // row.GetIndex() would give us the row index in realtion to all items in ItemsSource,
            // which is not what we want.
            int index = dataGrid.ItemContainerGenerator.IndexFromContainer(row);
            return index;
        }

        /// <summary>
        /// A plain click on a put cell tells the page to switch to that contract by sending its
        /// symbol and name as "I4_ChangeSymbol"; header clicks, and clicks with no OptionData
        /// selected, send nothing.
        /// </summary>
        private void dataGrid_Put_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            DependencyObject dep = (DependencyObject)e.OriginalSource;
            while ((dep != null) &&
               !(dep is DataGridCell) &&
               !(dep is DataGridColumnHeader))
            {
                dep = VisualTreeHelper.GetParent(dep);
            }
            if ((dep != null && dep is DataGridCell))
            {
                int iIndex = dataGrid_Put.SelectedIndex;
                if (iIndex >= 0)
                {
                    OptionData option = dataGrid_Put.SelectedItem as OptionData;
                    if (option != null)
                    {
                        DataObject dataObj = new DataObject();
                        dataObj.Symbol = option.Symbol;
                        dataObj.SecurityName = option.SecurityName;
                        Func.SendMessage(this, Define.MessageType.SendToPage, dataObj, "I4_ChangeSymbol");
                    }
                }
            }
        }

        /// <summary>
        /// Call-grid twin of the put handler above: a cell click with a selected OptionData sends
        /// its symbol and name as "I4_ChangeSymbol".
        /// </summary>
        private void dataGrid_Call_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            DependencyObject dep = (DependencyObject)e.OriginalSource;
            while ((dep != null) &&
               !(dep is DataGridCell) &&
               !(dep is DataGridColumnHeader))
            {
                dep = VisualTreeHelper.GetParent(dep);
            }
            if ((dep != null && dep is DataGridCell))
            {
                int iIndex = dataGrid_Call.SelectedIndex;
                if (iIndex >= 0)
                {
                    OptionData option = dataGrid_Call.SelectedItem as OptionData;
                    if (option != null)
                    {
                        DataObject dataObj = new DataObject();
                        dataObj.Symbol = option.Symbol;
                        dataObj.SecurityName = option.SecurityName;
                        Func.SendMessage(this, Define.MessageType.SendToPage, dataObj, "I4_ChangeSymbol");
                    }
                }
            }
        }

        /// <summary>
        /// Only a double click, ClickCount 2, on either border opens the settings; single clicks
        /// pass.
        /// </summary>
        private void border_CallPut_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
                ShowSettingWindow();
        }

        /// <summary>
        /// Mirrors the put grid's new column order onto the call grid. Both reorder handlers are
        /// detached first because setting DisplayIndex on the call grid raises its
        /// ColumnDisplayIndexChanged, which would copy the order back and bounce between the grids;
        /// both are reattached afterwards.
        /// </summary>
        private void dataGrid_Put_ColumnDisplayIndexChanged(object sender, System.Windows.Controls.DataGridColumnEventArgs e)
        {
            this.dataGrid_Call.ColumnDisplayIndexChanged -= new EventHandler<DataGridColumnEventArgs>(dataGrid_Call_ColumnDisplayIndexChanged);
            this.dataGrid_Put.ColumnDisplayIndexChanged -= new EventHandler<DataGridColumnEventArgs>(dataGrid_Put_ColumnDisplayIndexChanged);
            SetColumnOrderFromPut();
            this.dataGrid_Call.ColumnDisplayIndexChanged += new EventHandler<DataGridColumnEventArgs>(dataGrid_Call_ColumnDisplayIndexChanged);
            this.dataGrid_Put.ColumnDisplayIndexChanged += new EventHandler<DataGridColumnEventArgs>(dataGrid_Put_ColumnDisplayIndexChanged);
        }

        /// <summary>
        /// Call-side counterpart: detaches both handlers, mirrors the call order onto the put grid,
        /// then reattaches them.
        /// </summary>
        private void dataGrid_Call_ColumnDisplayIndexChanged(object sender, System.Windows.Controls.DataGridColumnEventArgs e)
        {
            this.dataGrid_Call.ColumnDisplayIndexChanged -= new EventHandler<DataGridColumnEventArgs>(dataGrid_Call_ColumnDisplayIndexChanged);
            this.dataGrid_Put.ColumnDisplayIndexChanged -= new EventHandler<DataGridColumnEventArgs>(dataGrid_Put_ColumnDisplayIndexChanged);
            SetColumnOrderFromCall();
            this.dataGrid_Call.ColumnDisplayIndexChanged += new EventHandler<DataGridColumnEventArgs>(dataGrid_Call_ColumnDisplayIndexChanged);
            this.dataGrid_Put.ColumnDisplayIndexChanged += new EventHandler<DataGridColumnEventArgs>(dataGrid_Put_ColumnDisplayIndexChanged);
        }

        /// <summary>
        /// Keeps a single selection across the three grids: a selection in the put grid clears the
        /// other two. All three handlers are detached first, so clearing another grid's selection
        /// does not run that grid's handler, which would in turn clear this one.
        /// </summary>
        private void dataGrid_Put_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            try
            {
                this.dataGrid_Price.SelectedCellsChanged -= new SelectedCellsChangedEventHandler(dataGrid_Price_SelectedCellsChanged);
                this.dataGrid_Call.SelectedCellsChanged -= new SelectedCellsChangedEventHandler(dataGrid_Call_SelectedCellsChanged);
                this.dataGrid_Put.SelectedCellsChanged -= new SelectedCellsChangedEventHandler(dataGrid_Put_SelectedCellsChanged);

                // An index of -1, a cleared selection, leaves the other grids alone.
                int index = dataGrid_Put.SelectedIndex;
                if (index >= 0)
                {
                    dataGrid_Price.SelectedIndex = -1;
                    dataGrid_Call.SelectedIndex = -1;
                }

                this.dataGrid_Price.SelectedCellsChanged += new SelectedCellsChangedEventHandler(dataGrid_Price_SelectedCellsChanged);
                this.dataGrid_Call.SelectedCellsChanged += new SelectedCellsChangedEventHandler(dataGrid_Call_SelectedCellsChanged);
                this.dataGrid_Put.SelectedCellsChanged += new SelectedCellsChangedEventHandler(dataGrid_Put_SelectedCellsChanged);
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.Error, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Same as the put handler, with the call grid keeping its selection.
        /// </summary>
        private void dataGrid_Call_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            try
            {
                this.dataGrid_Price.SelectedCellsChanged -= new SelectedCellsChangedEventHandler(dataGrid_Price_SelectedCellsChanged);
                this.dataGrid_Call.SelectedCellsChanged -= new SelectedCellsChangedEventHandler(dataGrid_Call_SelectedCellsChanged);

                this.dataGrid_Put.SelectedCellsChanged -= new SelectedCellsChangedEventHandler(dataGrid_Put_SelectedCellsChanged);
                int index = dataGrid_Call.SelectedIndex;
                if (index >= 0)
                {
                    dataGrid_Price.SelectedIndex = -1;
                    dataGrid_Put.SelectedIndex = -1;
                }

                this.dataGrid_Price.SelectedCellsChanged += new SelectedCellsChangedEventHandler(dataGrid_Price_SelectedCellsChanged);
                this.dataGrid_Call.SelectedCellsChanged += new SelectedCellsChangedEventHandler(dataGrid_Call_SelectedCellsChanged);
                this.dataGrid_Put.SelectedCellsChanged += new SelectedCellsChangedEventHandler(dataGrid_Put_SelectedCellsChanged);
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.Error, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Any selection in the strike grid is cleared at once, so only call and put rows are ever
        /// selected.
        /// </summary>
        private void dataGrid_Price_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            try
            {
                this.dataGrid_Price.SelectedIndex = -1;
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.Error, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Opens the column settings modally, building the window once and reusing that instance on
        /// later calls; the window receives this control in its constructor.
        /// </summary>
        private void ShowSettingWindow()
        {
            try
            {
                if (setting_win == null)
                    setting_win = new ColumnSettingWindow(this);
                setting_win.ShowDialog();
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.Error, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Copies the put grid's column order to the call grid and saves. DisplayIndex values are
        /// read per column into a comma string and inverted, so iDataOrderArr2[position] is the
        /// column shown there. Call column n-1-c stands for put column c; in symmetric mode
        /// positions are reversed as well, making the call grid a mirror image, otherwise it keeps
        /// the same left-to-right sequence. An empty grid gives an empty string, and nothing is
        /// changed or saved.
        /// </summary>
        private void SetColumnOrderFromPut()
        {
            string strOrder = "";
            foreach (DataGridColumn col in dataGrid_Put.Columns)
            {
                if (strOrder.Length > 0)
                    strOrder += ",";
                strOrder += col.DisplayIndex; 
            }
            if (strOrder != "")
            {
                string[] strOrders = strOrder.Split(',');
                int[] iDataOrderArr2 = new int[strOrders.Length];
                for (int i = 0; i < strOrders.Length; i++)
                    iDataOrderArr2[int.Parse(strOrders[i])] = i;

                if (ColumnSymmetry == "1")
                {
                    // Symmetric trace of that example: i=0 puts call column 2 at position 2, i=1
                    // puts call column 0 at position 1, and i=2 puts call column 1 at position 0,
                    // so the call grid reads columns 1,0,2, which is the put sequence 0,2,1 mapped
                    // through n-1-c and reversed.
                    for (int i = 0; i < iDataOrderArr2.Length; i++)
                        dataGrid_Call.Columns[iDataOrderArr2.Length - 1 - iDataOrderArr2[i]].DisplayIndex = iDataOrderArr2.Length - 1 - i;
                }
                else
                {
                    // Non-symmetric: call column n-1-c takes the same position that put column c
                    // has, giving call columns 2,0,1 for the example.
                    for (int i = 0; i < iDataOrderArr2.Length; i++)
                        dataGrid_Call.Columns[iDataOrderArr2.Length - 1 - iDataOrderArr2[i]].DisplayIndex = i;
                }

                // Persists both grids' visibility and order once the mirror is applied.
                SaveColumnSetting();
            }
        }

        /// <summary>
        /// Same procedure as SetColumnOrderFromPut with the roles swapped: the call order is
        /// inverted and mapped onto put column n-1-c, reversed in position when ColumnSymmetry is
        /// "1". The visibility message from the settings window also ends here, so its changes are
        /// saved through this call.
        /// </summary>
        private void SetColumnOrderFromCall()
        {
            string strOrder = "";
            foreach (DataGridColumn col in dataGrid_Call.Columns)
            {
                if (strOrder.Length > 0)
                    strOrder += ",";
                strOrder += col.DisplayIndex;
            }
            if (strOrder != "")
            {
                string[] strOrders = strOrder.Split(',');
                int[] iDataOrderArr2 = new int[strOrders.Length];
                for (int i = 0; i < strOrders.Length; i++)
                    iDataOrderArr2[int.Parse(strOrders[i])] = i;

                if (ColumnSymmetry == "1")
                {
                    for (int i = 0; i < iDataOrderArr2.Length; i++)
                        dataGrid_Put.Columns[iDataOrderArr2.Length - 1 - iDataOrderArr2[i]].DisplayIndex = iDataOrderArr2.Length - 1 - i;
                }
                else
                {
                    for (int i = 0; i < iDataOrderArr2.Length; i++)
                        dataGrid_Put.Columns[iDataOrderArr2.Length - 1 - iDataOrderArr2[i]].DisplayIndex = i;
                }

                SaveColumnSetting();
            }
        }

        /// <summary>
        /// Runs on each Loaded. The shared quote API is connected on a worker thread only when none
        /// exists yet, so this handler returns before the connection is up. The saved layout is
        /// restored before the reorder handlers are attached; attaching first would mirror each
        /// restored DisplayIndex onto the other grid and save again.
        /// </summary>
        private void TQuote_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (QuoteAPI == null)
                {
                    // Quote.Conn() and the event hookups run off the UI thread; QuoteAPI stays
                    // null until the thread assigns it.
                    Thread t = new Thread(delegate()
                    {
                        QuoteAPI = Quote.Conn();
                        // Connection status and quote or Greek updates arrive through these two
                        // events.
                        QuoteAPI.OnCommandMsg += new _ITCQuoteAPIExEvents_OnCommandMsgEventHandler(QuoteAPI_OnCommandMsg);
                        QuoteAPI.OnQuoteData += new _ITCQuoteAPIExEvents_OnQuoteDataEventHandler(QuoteAPI_OnQuoteData);

						CModule.AddMenuItem(this);
					});
                    t.Start();
                }

                RestoreColumnSetting();

                dataGrid_Call.ColumnDisplayIndexChanged += new EventHandler<DataGridColumnEventArgs>(dataGrid_Call_ColumnDisplayIndexChanged);
                dataGrid_Put.ColumnDisplayIndexChanged += new EventHandler<DataGridColumnEventArgs>(dataGrid_Put_ColumnDisplayIndexChanged);

                // Each grid gets its own menu instance built by CreateContextMenu.
                dataGrid_Call.ContextMenu = CreateContextMenu();
                dataGrid_Put.ContextMenu = CreateContextMenu();
                dataGrid_Price.ContextMenu = CreateContextMenu();
                // Appends the app version to the main window title each time this runs.
                Application.Current.MainWindow.Title = Application.Current.MainWindow.Title + " " + Prop.AppVersion;
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.Error, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Builds the right-click menu: an "Open" submenu with chart, flash and order-box items,
        /// copy-line and copy-page items, then column settings and go-ATM. Each item's Tag is the
        /// key item_Click switches on, and labels come from resources with English fallbacks. Items
        /// are added to the menu only after all are built, so an exception while building logs and
        /// returns an empty menu.
        /// </summary>
        private ContextMenu CreateContextMenu()
        {
            ContextMenu cm = new ContextMenu();
            try {
                MenuItem item2, item1, item_SymbolCopyLine, item_SymbolCopyPage, item_quote, item_flash, item_OpenInOrderBox;
                Image img = null;

                item2 = new MenuItem();
                item2.Header = Func.GetResource("OptionTrader.k0501", "Go ATM").ToString();
                item2.Tag = "2";
                item2.FontSize = 14;
				img = new Image();
				img.Source = Func.GetImageFromFile(this, Prop.AppDictionariesRPath + "Images/menuitem2.png", ImageFormat.Png, true);
				img.Height = 16;
                img.Width = 16;
                item2.Icon = img;
                item2.Click += new System.Windows.RoutedEventHandler(item_Click);

                item1 = new MenuItem();
                item1.Header = Func.GetResource("OptionTrader.k0500", "Column Setting").ToString();
                item1.Tag = "1";
                item1.FontSize = 14;
                img = new Image();
                img.Source = Func.GetImageFromFile(this, Prop.AppDictionariesRPath + "Images/menuitem1.png", ImageFormat.Png, true);
                img.Height = 16;
                img.Width = 16;
                item1.Icon = img;
                item1.Click += new System.Windows.RoutedEventHandler(item_Click);

                item_quote = new MenuItem();
                item_quote.Header = Func.GetResource("Quote.k48", null).ToString();
                item_quote.Tag = "3";
                item_quote.FontSize = 14;
                img = new Image();
                img.Source = Func.GetImageFromFile(this, Prop.AppDictionariesRPath + "Images/MultiCharts.png", ImageFormat.Png, true);
                img.Height = 16;
                img.Width = 16;
                item_quote.Icon = img;
                item_quote.Click += new System.Windows.RoutedEventHandler(item_Click);

                item_SymbolCopyLine = new MenuItem();
                item_SymbolCopyLine.Header = Func.GetResource("Quote.k51", "CopyLineSymbol").ToString();
                item_SymbolCopyLine.Tag = "4";
                item_SymbolCopyLine.FontSize = 14;
                item_SymbolCopyLine.Click += new System.Windows.RoutedEventHandler(item_Click);

                item_SymbolCopyPage = new MenuItem();
                item_SymbolCopyPage.Header = Func.GetResource("Quote.k52", "CopyPageSymbol").ToString();
                item_SymbolCopyPage.Tag = "5";
                item_SymbolCopyPage.FontSize = 14;
                item_SymbolCopyPage.Click += new System.Windows.RoutedEventHandler(item_Click);

                item_flash = new MenuItem();
                item_flash.Header = Func.GetResource("OptionTrader.k0508", "Flash").ToString();
                item_flash.Tag = "Flash";
                item_flash.FontSize = 14;
                img = new Image();
                img.Source = Func.GetImageFromFile(this, Prop.AppDictionariesRPath + "Images/A00026.png", ImageFormat.Png, true);
                img.Height = 16;
                img.Width = 16;
                item_flash.Icon = img;
                item_flash.Click += new System.Windows.RoutedEventHandler(item_Click);

                item_OpenInOrderBox = new MenuItem();
                item_OpenInOrderBox.Header = Func.GetResource("Quote.k54", "OrderBox").ToString();
                item_OpenInOrderBox.Tag = "OrderBox";
                item_OpenInOrderBox.FontSize = 14;
                img = new Image();
                img.Source = Func.GetImageFromFile(this, Prop.AppDictionariesRPath + "Images/order_box.png", ImageFormat.Png, true);
                img.Height = 16;
                img.Width = 16;
                item_OpenInOrderBox.Icon = img;
                item_OpenInOrderBox.Click += new System.Windows.RoutedEventHandler(item_Click);

                // The submenu has no Click handler or Tag; only its three children act.
                MenuItem item_OpenIn = new MenuItem();
                item_OpenIn.Header = Func.GetResource("Quote.k53", "Open").ToString();
                
                item_OpenIn.Items.Add(item_quote);
                item_OpenIn.Items.Add(item_flash);
                item_OpenIn.Items.Add(item_OpenInOrderBox);

                cm.Items.Add(item_OpenIn);
                cm.Items.Add(new Separator());
                cm.Items.Add(item_SymbolCopyLine);
                cm.Items.Add(item_SymbolCopyPage);
                cm.Items.Add(new Separator());
                cm.Items.Add(item1);
                cm.Items.Add(item2);
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.Error, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
            return cm;
        }

        /// <summary>
        /// Scrolls the strike grid to center APrice. The scroll is posted at ApplicationIdle so it
        /// runs after pending work; when ScrollToCenterOfView reports failure, JumpToATM posts
        /// itself again, retrying at each idle until it succeeds. With APrice null nothing happens.
        /// </summary>
        private void JumpToATM()
        {
            try
            {
                if (APrice != null)
                {
                    this.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new System.Action(delegate
                   {
                       if (!this.dataGrid_Price.ScrollToCenterOfView(APrice))
                           JumpToATM();
                   }));
                }
            }
            catch (Exception ex)
            {
               Func.SystemLogger(Define.LogStatus.Error, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Dispatches menu clicks by the item's Tag. Items that act on one contract use the put
        /// grid's selected row and fall back to the call grid's; since the selection handlers keep
        /// one grid selected at a time, that is the row the user chose. With neither grid selected,
        /// the resulting exception is logged by the catch.
        /// </summary>
        private void item_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MenuItem item = sender as MenuItem;
                if (item != null && item.Tag != null)
                {
                    switch (item.Tag.ToString())
                    {
                        case "1": ShowSettingWindow(); break;
                        case "2": JumpToATM(); break;

                        case "3": //open in quote
                            {
                                object code = null;
                                OptionData option_s = dataGrid_Put.SelectedItem as OptionData;
                                if (option_s == null)
                                    option_s = dataGrid_Call.SelectedItem as OptionData;
                                // Publishes the "MCOPENCHART" topic with the symbol converted by
                                // GetRealSymbolString.
                                QuoteAPI.TopicPublish("MCOPENCHART", 1, GetRealSymbolString(option_s.Symbol), ref code);
                                break;
                            }
                        case "4":
                            {
                                OptionData option_s = dataGrid_Put.SelectedItem as OptionData;
                                if (option_s == null)
                                    option_s = dataGrid_Call.SelectedItem as OptionData;
                                // Copies the short form built by GetCopyString, such as
                                // "Y.M.C9000.X" in the trace there.
                                Clipboard.SetDataObject(GetCopyString(option_s.Symbol));
                            }
                            break;
                        case "5":
                            // Copies every subscribed symbol in GetCopyString form, each followed
                            // by a newline.
                            string strSymbols = "";
                            foreach (string symbol in Common.list_sub_symbols)
                            {
                                strSymbols += GetCopyString(symbol) + "\n";
                            }
                            Clipboard.SetDataObject(strSymbols);
                            break;
                        case "Flash":
                            {
                                OptionData option_s = dataGrid_Put.SelectedItem as OptionData;
                                if (option_s == null)
                                    option_s = dataGrid_Call.SelectedItem as OptionData;
                                // An empty symbol skips the "I4_AddSymbol" message, but the launch
                                // message below is still sent.
                                if (option_s.Symbol != "")
                                {
                                    DataObject dataObj = new DataObject();
                                    dataObj.Symbol = option_s.Symbol;
                                    Func.SendMessage(this, Define.MessageType.SendToPage, dataObj, "I4_AddSymbol");
                                }
                                // Sent with Application.Current as sender; the symbol is appended
                                // after the question mark.
                                Func.SendMessage(Application.Current, Define.MessageType.SendToPage, "A00026?" + option_s.Symbol, "I4_ExecApp");
                                break;
                            }
                        case "OrderBox":
                            {
                                OptionData option = dataGrid_Put.SelectedItem as OptionData;
                                if (option == null)
                                    option = dataGrid_Call.SelectedItem as OptionData;
                                if (option.Symbol != "")
                                {
                                    DataObject order = new DataObject();
                                    order.Symbol = option.Symbol;
                                    order.Qty = "1";
                                    order.Side = "2";
                                    Func.SendMessage(this, Define.MessageType.ShowMessage, order, "OrderBox_PlaceOrder");
                                }
                                break;
                            }
                    }
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.Error, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Rebuilds a dotted symbol for the chart topic, changing only the fifth segment, index 4.
        /// If the segment before it is not "P" or "C" and it parses as an int, it becomes
        /// YearMonth; otherwise its first two characters are dropped. Example with YearMonth "M":
        /// "A.B.X.Y.123456.C.9000" becomes "A.B.X.Y.M.C.9000", while "A.B.X.Y.ZZ77.C.9000" becomes
        /// "A.B.X.Y.77.C.9000". A fifth segment shorter than two characters makes Substring throw,
        /// and item_Click's catch logs it.
        /// </summary>
        private string GetRealSymbolString(string symbol)
        {
			// TC.F.TWF.MTX.P.F1.TAO.C.00000.10.20150623

			string result = "";

			string[] symbols = symbol.Split(new [] { '.' });
            int idate = 0;
            bool bCheckPC = false;
            for (int i = 0; i < symbols.Count(); i++)
            {
                if (i == 4)
                {
                    if (!bCheckPC && int.TryParse(symbols[i], out idate))
                    {
                        symbols[i] = YearMonth;
                    }
                    else
                        symbols[i] = symbols[i].Substring(2);
                }

                result += (i == 0 ? "" : ".") + symbols[i];

                // The flag describes the segment just appended, so at i == 4 it tells whether
                // segment 3 was P or C.
                if (symbols[i] == "P" || symbols[i] == "C")
                    bCheckPC = true;
                else
                    bCheckPC = false;
            }
			return result;
        }

		/// <summary>
		/// Builds the short copy form: segments from index 3 on, with segment 2 moved to the end
		/// and segment 4 replaced as in GetRealSymbolString. Segments are joined with dots, except
		/// that the segment right after "P" or "C" is glued to it. Trace with YearMonth "M":
		/// "A.B.X.Y.123456.C.9000" gives "Y", ".M", ".C", "9000", then ".X", so "Y.M.C9000.X".
		/// Symbols with three or fewer segments return an empty string.
		/// </summary>
		private string GetCopyString(string symbol)
		{
			// TC.F.TWF.MTX.P.F1.TAO.C.00000.10.20150623
			string result = "";

			string[] symbols = symbol.Split(new[] { '.' });
			if (symbols.Count() > 3)
			{
				int idate = 0;
				bool bCheckPC = false;
				for (int i = 3; i < symbols.Count(); i++)
				{
					if (i == 4)
					{
						if (!bCheckPC && int.TryParse(symbols[i], out idate))
						{
							symbols[i] = YearMonth;
						}
						else
							symbols[i] = symbols[i].Substring(2);
					}

					// Segment 3 opens the result without a dot, and after a P or C segment the
					// next one, the strike in the trace, follows directly.
					if (i == 3 || bCheckPC)
						result += symbols[i];
					else
						result += "." + symbols[i];
					if (symbols[i] == "P" || symbols[i] == "C")
						bCheckPC = true;
					else
						bCheckPC = false;
				}
				result += "." + symbols[2];
			}
			return result;
		}

        //Upload changed setting to app
        private void SaveColumnSetting()
		{
            try
            {
                List<int> visible_call = new List<int>();
                List<int> order_call = new List<int>();
                foreach (DataGridColumn col in dataGrid_Call.Columns)
                {
                    visible_call.Add((col.Visibility == Visibility.Visible ? 1 : 0));
                    order_call.Add(col.DisplayIndex);
                }
                List<int> visible_put = new List<int>();
                List<int> order_put = new List<int>();
                foreach (DataGridColumn col in dataGrid_Put.Columns)
                {
                    visible_put.Add((col.Visibility == Visibility.Visible ? 1 : 0));
                    order_put.Add(col.DisplayIndex);
                }

                // This local hides the static fontsize; the call grid's current FontSize is what
                // gets saved.
                String fontsize = dataGrid_Call.FontSize.ToString();
                this.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle,
                    new ThreadStart(delegate
                    {
                        Func.SetAppCommonProperty("ColumnVisibleCall", String.Join(",", visible_call.ToArray()), false, null);
                        Func.SetAppCommonProperty("ColumnVisiblePut", String.Join(",", visible_put.ToArray()), false, null);
                        Func.SetAppCommonProperty("ColumnOrderCall", String.Join(",", order_call.ToArray()), false, null);
                        Func.SetAppCommonProperty("ColumnOrderPut", String.Join(",", order_put.ToArray()), false, null);
                        Func.SetAppCommonProperty("ColumnFontSize", fontsize, false, null);
                        Func.SetAppCommonProperty("ColumnSync", ColumnSync, false, null);
                        Func.SetAppCommonProperty("ColumnSymmetry", ColumnSymmetry, false, null);
                    }));
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.Error, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        //Load saved setting from app
        private void RestoreColumnSetting()
        {
            try
            {
                string strColumnVisibleCall = Func.GetAppCommonProperty("ColumnVisibleCall", "").ToString();
                string strColumnVisiblePut = Func.GetAppCommonProperty("ColumnVisiblePut", "").ToString();
                string strColumnOrderCall = Func.GetAppCommonProperty("ColumnOrderCall", "").ToString();
                string strColumnOrderPut = Func.GetAppCommonProperty("ColumnOrderPut", "").ToString();
                string strColumnFontSize = Func.GetAppCommonProperty("ColumnFontSize", "").ToString();
                if (strColumnVisibleCall != "")
                {
                    string[] VisibleCallArr = strColumnVisibleCall.Split(',');
                    List<string> ColumnVisibleCall = new List<string>(VisibleCallArr);
                    if (ColumnVisibleCall.Count < dataGrid_Call.Columns.Count)
                    {
                        // Example: 10 saved entries and 12 call columns add two "0" entries and
                        // extend the order with ",10,11", giving the new columns the last two
                        // positions.
                        for (int i = 1; i <= (dataGrid_Call.Columns.Count - VisibleCallArr.Length); i++)
                        {
                            ColumnVisibleCall.Add("0");
                            strColumnOrderCall = strColumnOrderCall + "," + (VisibleCallArr.Length - 1 + i);
                        }
                    }
                    foreach (DataGridColumn col in dataGrid_Call.Columns)
                    {
                        int index = dataGrid_Call.Columns.IndexOf(col);
                        // Columns beyond the list keep their current visibility; "0" hides a
                        // column and any other value shows it.
                        if (ColumnVisibleCall.Count > index)
                            col.Visibility = (ColumnVisibleCall[index] == "0" ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible);
                    }
                }
                if (strColumnVisiblePut != "")
                {
                    string[] VisiblePutArr = strColumnVisiblePut.Split(',');
                    List<string> ColumnVisiblePut = new List<string>(VisiblePutArr);
                    if (ColumnVisiblePut.Count < dataGrid_Put.Columns.Count)
                    {
                        for (int i = 1; i <= (dataGrid_Put.Columns.Count - VisiblePutArr.Length); i++)
                        {
                            // Example: 10 saved entries and 12 put columns insert two "0" entries
                            // at the front and prefix the order with "11,10,", so columns 0 and 1
                            // take positions 11 and 10 and the saved order moves to columns 2 to
                            // 11.
                            ColumnVisiblePut.Insert(0, "0");
                            strColumnOrderPut = (VisiblePutArr.Length - 1 + i) + "," + strColumnOrderPut;
                        }
                    }
                    foreach (DataGridColumn col in dataGrid_Put.Columns)
                    {
                        int index = dataGrid_Put.Columns.IndexOf(col);
                        if (ColumnVisiblePut.Count > index)
                            col.Visibility = (ColumnVisiblePut[index] == "0" ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible);
                    }
                }
                if (strColumnOrderCall != "")
                {
                    string[] strColumnOrders = strColumnOrderCall.Split(',');
                    int[] iOrderArr = new int[strColumnOrders.Length];
                    // Inverts column-to-position into position-to-column, then assigns positions
                    // in ascending order. Entries must be integers in 0..n-1 for n entries;
                    // anything else throws, the catch logs it, and the remaining steps, font size
                    // included, are skipped.
                    for (int i = 0; i < strColumnOrders.Length; i++)
                        iOrderArr[int.Parse(strColumnOrders[i])] = i;

                    for (int i = 0; i < iOrderArr.Length; i++)
                        dataGrid_Call.Columns[iOrderArr[i]].DisplayIndex = i;
                }
                if (strColumnOrderPut != "")
                {
                    string[] strColumnOrders = strColumnOrderPut.Split(',');
                    int[] iOrderArr = new int[strColumnOrders.Length];
                    for (int i = 0; i < strColumnOrders.Length; i++)
                        iOrderArr[int.Parse(strColumnOrders[i])] = i;

                    for (int i = 0; i < iOrderArr.Length; i++)
                        dataGrid_Put.Columns[iOrderArr[i]].DisplayIndex = i;
                }
                if (strColumnFontSize != "")
                {
					// Values below 11 are raised to 11; a non-numeric value throws into the catch.
					fontsize = int.Parse(strColumnFontSize);
					if (fontsize < 11)
						fontsize = 11;
                    dataGrid_Price.FontSize = fontsize;
                    dataGrid_Call.FontSize = fontsize;
                    dataGrid_Put.FontSize = fontsize;
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.Error, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }
   
        //連接訊息
        private void QuoteAPI_OnCommandMsg(int MsgType, int MsgCode, string MsgString)
        {
            if (MsgType == 2)
            {
                switch (MsgCode)
                {
                    //連線成功
                    case 1:
						Func.SystemLogger(Define.LogStatus.Debug, this, "[QuoteAPI_OnCommandMsg] CONNECT_STATUS_CONNECTED");
                        break;
                    //連線中斷
                    case 0:
                        break;
                }
            }
        }

        //報價
        private void QuoteAPI_OnQuoteData(int SecurityType, int DataType, object QuoteData)
        {
            try
            {
                if (DataType == 6) //Greek
                {
                    switch (SecurityType)
                    {
                        case 3:
                            {
                                TCQuoteWrapperAPILib.OptionGreeks quoteData = (TCQuoteWrapperAPILib.OptionGreeks)QuoteData;
                                if (!Common.list_sub_symbols.Contains(quoteData.Symbol))
                                    return;
                                // Greek fields arrive as integers scaled by 10,000,000,000, and
                                // long.MinValue means absent, which becomes "0" (or "" for BIV and
                                // SIV). Example with frac_IV 2: ImpVol 253400000000 becomes
                                // "25.34" and PreImpVol 240000000000 becomes "24.00%".
                                string hv20 = quoteData.HV_W4 == long.MinValue ? "0" : String.Format("{0:F" + Common.frac_IV + "}", Math.Round((decimal)quoteData.HV_W4 / 10000000000, Common.frac_IV));
                                string iv = quoteData.ImpVol == long.MinValue ? "0" : String.Format("{0:F" + Common.frac_IV + "}", Math.Round((decimal)quoteData.ImpVol / 10000000000, Common.frac_IV));
                                string pre_iv = quoteData.PreImpVol == long.MinValue ? "0%" : String.Format("{0:F" + Common.frac_IV + "}", Math.Round((decimal)quoteData.PreImpVol / 10000000000, Common.frac_IV)) + "%";
                                // Delta is divided by a further 100 after the common scale.
                                string delta = quoteData.Delta == long.MinValue ? "0" : String.Format("{0:F" + Common.frac_Delta + "}", Math.Round((decimal)quoteData.Delta / 10000000000 / 100, Common.frac_Delta));
                                string gamma = quoteData.Gamma == long.MinValue ? "0" : String.Format("{0:F" + Common.frac_Gamma + "}", Math.Round((decimal)quoteData.Gamma / 10000000000, Common.frac_Gamma));
                                string theta = quoteData.Theta == long.MinValue ? "0" : String.Format("{0:F" + Common.frac_Theta + "}", Math.Round((decimal)quoteData.Theta / 10000000000, Common.frac_Theta));
                                string vega = quoteData.Vega == long.MinValue ? "0" : String.Format("{0:F" + Common.frac_Vega + "}", Math.Round((decimal)quoteData.Vega / 10000000000, Common.frac_Vega));
                                string rho = quoteData.Rho == long.MinValue ? "0" : String.Format("{0:F" + Common.frac_Rho + "}", Math.Round((decimal)quoteData.Rho / 10000000000, Common.frac_Rho));
                                string bid_iv = quoteData.BIV == long.MinValue ? "" : String.Format("{0:F" + Common.frac_IV + "}", Math.Round((decimal)quoteData.BIV / 10000000000, Common.frac_IV));
                                string ask_iv = quoteData.SIV == long.MinValue ? "" : String.Format("{0:F" + Common.frac_IV + "}", Math.Round((decimal)quoteData.SIV / 10000000000, Common.frac_IV));
                                // Margin and the theoretical value are scaled but not rounded
                                // here; the theoretical value is rounded below to the tick size's
                                // decimals.
                                string margin = quoteData.Margin == long.MinValue ? "0" : (Convert.ToDecimal(quoteData.Margin) / 10000000000).ToString();
                                // The IV change is the difference of the two formatted values, so
                                // it carries their rounding: with the example above, 25.34 minus
                                // 24.00 gives "1.34%".
                                decimal nowIV = decimal.Parse(iv.Replace("%", ""));
                                decimal afterIV = decimal.Parse(pre_iv.Replace("%", ""));
                                string ivChange = (nowIV - afterIV) + "%";
                                string theoryVal = quoteData.TheoVal == long.MinValue ? "" : (Convert.ToDecimal(quoteData.TheoVal) / 10000000000).ToString();
                                //============================================================
                                // 有小數點理論價 需要使用商品上的小數點位數來處理四捨五入
                                //============================================================
                                if (theoryVal != "")
                                {
                                    // Decimal places come from the instrument's TickSize text: the
                                    // count of digits after the point in the parsed double's
                                    // ToString, so "0.05" gives 2 and "1" gives 0. An unparsable
                                    // tick size falls back to 2 places; if the instrument lookup
                                    // throws, point stays -1 and the value keeps its unrounded
                                    // form.
                                    int point = -1;
                                    try
                                    {
                                        TCoreAPI.Util.InstrumentInfo i = TCoreAPI.Util.GetInstrumentInfo(quoteData.Symbol);
                                        double dticktize;
                                        if (double.TryParse(i.TickSize, out dticktize))
                                        {
                                            // 切結束小數點
                                            string strticktize = dticktize.ToString();
                                            point = strticktize.IndexOf('.') < 0 ? 0 : (strticktize.Length - (strticktize.IndexOf('.') + 1));
                                        }
                                        else
                                        {
                                            point = 2;
                                        }
                                    }
                                    catch (Exception)
                                    {
                                    }
                                    if (point >= 0)
                                        theoryVal = String.Format("{0:F" + point + "}", Math.Round(Decimal.Parse(theoryVal), point, MidpointRounding.AwayFromZero));
                                }

                                // Each is formatted by ConvertToDisplay unless the raw value is
                                // long.MinValue, which gives an empty string.
                                string innerValue = (Convert.ToDecimal(quoteData.ExtVal) == long.MinValue ? "" : TCoreAPI.Util.ConvertToDisplay(quoteData.Symbol, quoteData.ExtVal));
                                string timeValue = (Convert.ToDecimal(quoteData.IntVal) == long.MinValue ? "" : TCoreAPI.Util.ConvertToDisplay(quoteData.Symbol, quoteData.IntVal));

                                // Sign codes for coloring: 0 for zero, 1 for positive, 2 for
                                // negative, taken from the formatted strings, so a value that
                                // rounds to zero gets 0.
                                int colorDelta = (Decimal.Parse(delta) == 0 ? 0 : (Decimal.Parse(delta) > 0 ? 1 : 2));
                                int colorGamma = (Decimal.Parse(gamma) == 0 ? 0 : (Decimal.Parse(gamma) > 0 ? 1 : 2));
                                int colorTheta = (Decimal.Parse(theta) == 0 ? 0 : (Decimal.Parse(theta) > 0 ? 1 : 2));
                                int colorVega = (Decimal.Parse(vega) == 0 ? 0 : (Decimal.Parse(vega) > 0 ? 1 : 2));
                                int colorRho = (Decimal.Parse(rho) == 0 ? 0 : (Decimal.Parse(rho) > 0 ? 1 : 2));
                                {
                                    // Side and strike come from the symbol: segment 5 is the side
                                    // (C, Call, P or Put in any case), segment 6 the strike, and
                                    // segment 7, when present, its fractional part. Example:
                                    // segments "C", "17" and "5" give a call at strike 17.5. An
                                    // unparsable strike becomes 0.
                                    string[] symbols = quoteData.Symbol.Split(new char[] { '.' });
                                    string iCallPutStrTemp = symbols[5];
                                    string priceStr = symbols[6];
                                    if (symbols.Length > 7)
                                        priceStr = symbols[6] + "." + symbols[7];

                                    decimal decPriceStr;
                                    decimal.TryParse(priceStr, out decPriceStr);
                                    OptionData option = null;
                                    if (iCallPutStrTemp.ToLower() == "c" || iCallPutStrTemp.ToLower() == "call")
                                    {
                                        if (Common.dict_optionDatas_call.ContainsKey(decPriceStr))
                                            option = Common.dict_optionDatas_call[decPriceStr];
                                    }
                                    else if (iCallPutStrTemp.ToLower() == "p" || iCallPutStrTemp.ToLower() == "put")
                                    {
                                        if (Common.dict_optionDatas_put.ContainsKey(decPriceStr))
                                            option = Common.dict_optionDatas_put[decPriceStr];
                                    }

                                    if (option != null)
                                    {
                                        option.HV20 = hv20;
                                        option.IV = iv;
                                        option.Delta = delta;
                                        option.Gamma = gamma;
                                        option.Theta = theta;
                                        option.Vega = vega;
                                        option.Rho = rho;
                                        option.Theory = theoryVal;
                                        option.TimeValue = innerValue;
                                        option.InnerValue = timeValue;
                                        option.BIV = bid_iv;
                                        option.SIV = ask_iv;
                                        option.PreIV = pre_iv;
                                        option.Margin = margin;
                                        option.IVChange = ivChange;
                                        option.ColorDelta = colorDelta;
                                        option.ColorGamma = colorGamma;
                                        option.ColorTheta = colorTheta;
                                        option.ColorVega = colorVega;
                                        option.ColorRho = colorRho;
                                    }
                                }
                                break;
                            }
                    }
                }
                else if (DataType == 1) //Quote data
                {
                    switch (SecurityType)
                    {
                        case 3:
                            {
                                // Quote updates: every price goes through ConvertToDisplay with
                                // long.MinValue turned into an empty string, and time, change,
                                // percent, colors, bar value and a value token are derived from
                                // the same update.
                                QuoteDataOption quoteData = (QuoteDataOption)QuoteData;
                                if (!Common.list_sub_symbols.Contains(quoteData.Symbol))
                                    return;
                                string tradeDate = quoteData.TradeDate.ToString();
                                string updateTime = "";

                                try
                                {
                                    // TradeDate as yyyyMMdd becomes yyyy/MM/dd, and FilledTime, an
                                    // HHMMSS integer, becomes HH:MM:SS; for example FilledTime
                                    // 13005 gives "01:30:05". The pair is read as UTC and
                                    // converted to local time, and any parse failure leaves
                                    // UpdateTime empty.
                                    if (tradeDate.Length >= 8)
                                        tradeDate = tradeDate.Substring(0, 4) + "/" + tradeDate.Substring(4, 2) + "/" + tradeDate.Substring(6, 2);
                                    updateTime = (String.Format("{0:00}:{1:00}:{2:00}", quoteData.FilledTime / 10000 % 100, quoteData.FilledTime / 100 % 100, quoteData.FilledTime % 100));
                                    DateTime datetime = DateTime.SpecifyKind(DateTime.Parse(tradeDate + " " + updateTime), DateTimeKind.Utc).ToLocalTime();
                                    tradeDate = datetime.ToShortDateString();
                                    updateTime = datetime.TimeOfDay.ToString();
                                }
                                catch (Exception )
                                {
                                    updateTime = "";
                                }
                                // Point value is looked up from the first quote's instrument; a
                                // failed parse leaves it zero, so the lookup repeats on the next
                                // quote.
                                if (Common.point_value == decimal.Zero)
                                {
                                    decimal.TryParse(TCoreAPI.Util.GetInstrumentInfo(quoteData.Symbol).PointValue, out Common.point_value);
                                }
                                string iCallPutStr = quoteData.CallPut;
                                string priceStr = quoteData.StrikePrice == long.MinValue ? "" : TCoreAPI.Util.ConvertToDisplay(quoteData.Symbol, quoteData.StrikePrice);
                                string askStr = quoteData.Ask == long.MinValue ? "" : TCoreAPI.Util.ConvertToDisplay(quoteData.Symbol, quoteData.Ask);
                                string bidStr = quoteData.Bid == long.MinValue ? "" : TCoreAPI.Util.ConvertToDisplay(quoteData.Symbol, quoteData.Bid);

                                string tradeStr = quoteData.TradingPrice == long.MinValue ? "" : TCoreAPI.Util.ConvertToDisplay(quoteData.Symbol, quoteData.TradingPrice);
                                string refPriceStr = quoteData.ReferencePrice == long.MinValue ? "" : TCoreAPI.Util.ConvertToDisplay(quoteData.Symbol, quoteData.ReferencePrice);

                                string openPriceStr = quoteData.OpeningPrice == long.MinValue ? "" : TCoreAPI.Util.ConvertToDisplay(quoteData.Symbol, quoteData.OpeningPrice);
                                string highPriceStr = quoteData.HighPrice == long.MinValue ? "" : TCoreAPI.Util.ConvertToDisplay(quoteData.Symbol, quoteData.HighPrice);
                                string lowPriceStr = quoteData.LowPrice == long.MinValue ? "" : TCoreAPI.Util.ConvertToDisplay(quoteData.Symbol, quoteData.LowPrice);
                                string YPriceStr = quoteData.YClosedPrice == long.MinValue ? "" : TCoreAPI.Util.ConvertToDisplay(quoteData.Symbol, quoteData.YClosedPrice);
                                string upperLimitPriceStr = quoteData.UpperLimitPrice == long.MinValue ? "" : TCoreAPI.Util.ConvertToDisplay(quoteData.Symbol, quoteData.UpperLimitPrice);
                                string lowerLimitPriceStr = quoteData.LowerLimitPrice == long.MinValue ? "" : TCoreAPI.Util.ConvertToDisplay(quoteData.Symbol, quoteData.LowerLimitPrice);

                                // Volume shows "0" when absent; quantity and yesterday's volume
                                // are printed as they come.
                                string qtyStr = quoteData.TradeQuantity.ToString();
                                string volumeStr = quoteData.TradeVolume == long.MinValue ? "0" : quoteData.TradeVolume.ToString();
                                string yvolumeStr = quoteData.YTradeVolume.ToString();
                                // Same tick-size rounding as the Greek path, except that an
                                // unparsable tick size rounds to 0 places here and the instrument
                                // lookup is not wrapped in its own try. Midpoints round away from
                                // zero: 12.345 at 2 places gives 12.35.
                                string theoryVal = quoteData.Theory == long.MinValue ? "" : (Convert.ToDecimal(quoteData.Theory) / 10000000000).ToString();
                                //============================================================
                                // 有小數點理論價 需要使用商品上的小數點位數來處理四捨五入
                                //============================================================
                                if (theoryVal != "")
                                {
                                    int point = -1;
                                    TCoreAPI.Util.InstrumentInfo i = TCoreAPI.Util.GetInstrumentInfo(quoteData.Symbol);
                                    double dticktize;
                                    if (double.TryParse(i.TickSize, out dticktize))
                                    {
                                        // 切結束小數點
                                        string strticktize = dticktize.ToString();
                                        point = strticktize.IndexOf('.') < 0 ? 0 : (strticktize.Length - (strticktize.IndexOf('.') + 1));
                                    }
                                    else
                                    {
                                        point = 0;
                                    }
                                    theoryVal = Math.Round(Decimal.Parse(theoryVal), point, MidpointRounding.AwayFromZero).ToString();
                                }
                                // TimeValue is converted for display; InnerValue is TradingPrice
                                // minus TimeValue, empty when either is long.MinValue.
                                string timeValue = (decimal.Parse(quoteData.TimeValue.ToString()) == long.MinValue ? "" : TCoreAPI.Util.ConvertToDisplay(quoteData.Symbol, quoteData.TimeValue));
                                string innerValue = ((quoteData.TradingPrice != long.MinValue && decimal.Parse(quoteData.TimeValue.ToString()) != long.MinValue) ? TCoreAPI.Util.ConvertToDisplay(quoteData.Symbol, quoteData.TradingPrice - quoteData.TimeValue) : "");

                                int openInterest = quoteData.OpenInterest;
                                int yopenInterest = quoteData.YOpenInterest;
                                string settlePrice = quoteData.SettlementPrice == long.MinValue ? "" : TCoreAPI.Util.ConvertToDisplay(quoteData.Symbol, quoteData.SettlementPrice);
                                // A new underlying reported by a quote is stored and subscribed
                                // through Target.self on a fresh thread, so repeated quotes with
                                // the same value do nothing. The future is stored only when
                                // Target.self exists, while the underlying is stored either way.
                                if (quoteData.Underlying != "" && Common.Underlying != quoteData.Underlying)
                                {
                                    Common.Underlying = quoteData.Underlying;
                                    if (Target.self != null)
                                    {
                                        Thread t = new Thread(delegate()
                                        {
                                            Target.self.SubUnderlying(Common.Underlying);
                                        });
                                        t.Start();
                                    }
                                }
                                if (quoteData.Future != "" && Common.Future != quoteData.Future)
                                {
                                    if (Target.self != null)
                                    {
                                        Common.Future = quoteData.Future;
                                        Thread t = new Thread(delegate()
                                        {
                                            Target.self.SubFuture(Common.Future);
                                        });
                                        t.Start();
                                    }
                                }
                                // The "HOT" item is stored whenever it changes, but subscribed
                                // only when the underlying starts with "TC.F." and not with
                                // "TC.F.TWF.".
                                string str3 = quoteData.GetStringItem("HOT");
                                if (str3 != "" && Common.Hot != str3)
                                {
                                    Common.Hot = str3;
                                    if (Common.Underlying.StartsWith("TC.F.") && !Common.Underlying.StartsWith("TC.F.TWF."))
                                    {
                                        Thread t = new Thread(delegate()
                                        {
                                            if (Target.self != null)
                                                Target.self.SubHot(Common.Hot);
                                        });
                                        t.Start();
                                    }
                                }
                                // The option style is taken from the first quote that arrives
                                // while it is empty; an empty style in that quote stores "0".
                                if (Common.option_style == "")
                                {
                                    if (quoteData.OptionStyle == "")
                                        Common.option_style = "0";
                                    else
                                        Common.option_style = quoteData.OptionStyle;
                                }
                                // Row height on the target switches to "Auto" once any HOT value
                                // is known, else "1".
                                if (Common.Hot != "")
                                    Target.self.target.RowHight = "Auto";
                                else
                                    Target.self.target.RowHight = "1";


                                string change = "";
                                string changePercent = "";
                                // The change shows ▼ with the absolute value when negative and ▲
                                // when positive, and stays empty when zero or absent.
                                if (quoteData.Change != long.MinValue)
                                {
                                    if (quoteData.Change < 0)
                                        change = string.Format("▼{0}", TCoreAPI.Util.ConvertToDisplay(quoteData.Symbol, Math.Abs(quoteData.Change)));
                                    else if (quoteData.Change > 0)
                                        change = string.Format("▲{0}", TCoreAPI.Util.ConvertToDisplay(quoteData.Symbol, quoteData.Change));
                                    else
                                        change = "";
                                }
                                // The percent uses the raw integers, so the display scale cancels:
                                // Change 50 on ReferencePrice 1000 gives "5.00%". A zero reference
                                // price shows "－", and "0.00%" stays when either value is absent.
                                changePercent = "0.00%";
                                if (quoteData.Change != long.MinValue && quoteData.ReferencePrice != long.MinValue)
                                {
                                    if (quoteData.ReferencePrice == 0)
                                        changePercent = "－";
                                    else
                                        changePercent = string.Format("{0:0.00}%", (double)quoteData.Change / (double)quoteData.ReferencePrice * 100);
                                }

                                // Color codes come from Common.getColorType against the reference
                                // and limit prices; the change color uses mode 0 and every other
                                // color mode 1.
                                int colorBid = Common.getColorType(1,
                                    quoteData.Bid,
                                    quoteData.ReferencePrice,
                                    quoteData.UpperLimitPrice,
                                    quoteData.LowerLimitPrice);
                                int colorAsk = Common.getColorType(1,
                                    quoteData.Ask,
                                    quoteData.ReferencePrice,
                                    quoteData.UpperLimitPrice,
                                    quoteData.LowerLimitPrice);
                                int colorTrade = Common.getColorType(1,
                                    quoteData.TradingPrice,
                                    quoteData.ReferencePrice,
                                    quoteData.UpperLimitPrice,
                                    quoteData.LowerLimitPrice);

                                int colorChange = Common.getColorType(0,
                                    quoteData.TradingPrice,
                                    quoteData.ReferencePrice,
                                    quoteData.UpperLimitPrice,
                                    quoteData.LowerLimitPrice);

                                int colorSettlement = Common.getColorType(1,
                                   quoteData.SettlementPrice,
                                   quoteData.ReferencePrice,
                                   quoteData.UpperLimitPrice,
                                   quoteData.LowerLimitPrice);
                                int colorOpeningPrice = Common.getColorType(1,
                                   quoteData.OpeningPrice,
                                   quoteData.ReferencePrice,
                                   quoteData.UpperLimitPrice,
                                   quoteData.LowerLimitPrice);
                                int colorHighPrice = Common.getColorType(1,
                                   quoteData.HighPrice,
                                   quoteData.ReferencePrice,
                                   quoteData.UpperLimitPrice,
                                   quoteData.LowerLimitPrice);
                                int colorLowPrice = Common.getColorType(1,
                                   quoteData.LowPrice,
                                   quoteData.ReferencePrice,
                                   quoteData.UpperLimitPrice,
                                   quoteData.LowerLimitPrice);
                                int colorYPrice = Common.getColorType(1,
                                   quoteData.YClosedPrice,
                                   quoteData.ReferencePrice,
                                   quoteData.UpperLimitPrice,
                                   quoteData.LowerLimitPrice);
                                int colorUpperLimitPrice = Common.getColorType(1,
                                   quoteData.UpperLimitPrice,
                                   quoteData.ReferencePrice,
                                   quoteData.UpperLimitPrice,
                                   quoteData.LowerLimitPrice);
                                int colorLowerLimitPrice = Common.getColorType(1,
                                   quoteData.LowerLimitPrice,
                                   quoteData.ReferencePrice,
                                   quoteData.UpperLimitPrice,
                                   quoteData.LowerLimitPrice);
                                // Unlike the Greek path, the strike key here is the displayed
                                // StrikePrice parsed with decimal.Parse, and the side comes from
                                // the CallPut field.
                                OptionData option = null;
                                {
                                    if (iCallPutStr.ToLower() == "c" || iCallPutStr.ToLower() == "call")
                                    {
                                        if (Common.dict_optionDatas_call.ContainsKey(decimal.Parse(priceStr)))
                                            option = Common.dict_optionDatas_call[decimal.Parse(priceStr)];
                                    }
                                    else if (iCallPutStr.ToLower() == "p" || iCallPutStr.ToLower() == "put")
                                    {
                                        if (Common.dict_optionDatas_put.ContainsKey(decimal.Parse(priceStr)))
                                            option = Common.dict_optionDatas_put[decimal.Parse(priceStr)];
                                    }

                                    if (option != null)
                                    {
                                        option.Ask = askStr;
                                        option.Bid = bidStr;
                                        option.TradingPrice = tradeStr;
                                        option.ReferencePrice = refPriceStr;
                                        option.OpeningPrice = openPriceStr;
                                        option.HighPrice = highPriceStr;
                                        option.LowPrice = lowPriceStr;
                                        option.YClosedPrice = YPriceStr;
                                        option.UpperLimitPrice = upperLimitPriceStr;
                                        option.LowerLimitPrice = lowerLimitPriceStr;
                                        option.TradeQuantity = qtyStr;
                                        option.TradeVolume = volumeStr;
                                        option.YTradeVolume = yvolumeStr;
                                        option.Change = change;
                                        option.ChangePercent = changePercent;
                                        option.OpenInterest = openInterest;
                                        option.YOpenInterest = yopenInterest;
                                        option.SettlementPrice = settlePrice;
                                        // endDate is the instance field that
                                        // GetSymbolClassification sets when the expiry changes.
                                        option.EndDate = endDate;
                                        option.UpdateTime = updateTime;
                                        option.ColorBid = colorBid;
                                        option.ColorAsk = colorAsk;
                                        option.ColorTrade = colorTrade;
                                        option.ColorChange = colorChange;
                                        option.ColorSettlement = colorSettlement;
                                        option.ColorOpeningPrice = colorOpeningPrice;
                                        option.ColorHighPrice = colorHighPrice;
                                        option.ColorLowPrice = colorLowPrice;
                                        option.ColorYClosedPrice = colorYPrice;
                                        option.ColorUpperLimitPrice = colorUpperLimitPrice;
                                        option.ColorLowerLimitPrice = colorLowerLimitPrice;

                                        // Name, month and side are copied as well, since the order
                                        // paths read them from the row.
                                        option.SecurityName = quoteData.SecurityName;
                                        option.Month = quoteData.Month;
                                        option.CallPut = quoteData.CallPut;

										// Bid and ask volumes also feed TQ's drag payload on the
										// next press.
										option.BidVolume = quoteData.BidVolume;
										option.AskVolume = quoteData.AskVolume;

                                        // BarValue reads the property named by
                                        // Common.BarValuePropertyName through reflection, strips
                                        // ▼, ▲ and %, and negates the number when ▼ was present.
                                        // Examples: "▼12" gives -12, "3.5%" gives 3.5, and an
                                        // unparsable value gives 0. When no such property exists,
                                        // BarValue is left as it was.
                                        if (option.GetType().GetProperty(Common.BarValuePropertyName) != null)
										{ 
											object propValue = option.GetType().GetProperty(Common.BarValuePropertyName).GetValue(option, null);
											string proValue = propValue.ToString().Replace("▼", "").Replace("▲", "").Replace("%", "").Trim();
											double proValue2 = 0;
											if (double.TryParse(proValue, out proValue2))
											{
												if (propValue.ToString().Contains("▼"))
													proValue2 = -proValue2;
												option.BarValue = proValue2;
											}
											else
											{
												option.BarValue = 0;
											}

											// 紀錄 目前最大漲跌幅
											if (Common.max_barValue < Math.Abs(proValue2))
											{
												// The maximum only grows here; each new maximum is
												// pushed to every call and put so all bars share one
												// scale. "OptionTrader_ChangeBarValue" recomputes it
												// from zero.
												Common.max_barValue = Math.Abs(proValue2);
												foreach (OptionData opb in Common.dict_optionDatas_call.Values)
                                                {
                                                    opb.MaxBarValue = Common.max_barValue;
												}
                                                foreach (OptionData opb in Common.dict_optionDatas_put.Values)
                                                {
                                                    opb.MaxBarValue = Common.max_barValue;
												}
											}
										}


										// The price for the value falls back to the reference
										// price when the trading price is missing, zero or
										// negative.
										double tradingPrice = 0;
										double.TryParse(option.TradingPrice, out tradingPrice);
										if (tradingPrice <= 0)
										{
											double.TryParse(option.ReferencePrice, out tradingPrice);
										}

										//計算成交額
										double value = 0;
										// Today's open interest is used when positive, else
										// yesterday's. Example: open interest 120 at price 35.5
										// gives 4260.
										if(openInterest > 0)
											value = openInterest * tradingPrice;
										else
											value = yopenInterest * tradingPrice;

										if (value < 0)
											Func.SystemLogger(Define.LogStatus.Debug, this, value.ToString());

										//傳出資 指定token
										String token = "";
										// Token layout is strike;value;OpenInterest;TradeVolume,
										// for example "9000;4260;120;85", sent to the page under
										// the call or put group according to the row's side.
										token = priceStr + ";" + value + ";" + option.OpenInterest + ";" + option.TradeVolume;
										if (iCallPutStr.ToLower() == "c" || iCallPutStr.ToLower() == "call")
											Func.SendMessage(this, Define.MessageType.SendToPage, token, "OptionTrader_ChangeCallValue");
										else
											Func.SendMessage(this, Define.MessageType.SendToPage, token, "OptionTrader_ChangePutValue");
                                    }
                                }
                                break;
                            }
                    }
                }
            }
            catch (Exception ex)
            {
				Func.SystemLogger(Define.LogStatus.Error, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Handles framework messages by group string, each case reading MsgData in its own format;
        /// an unmatched group does nothing, and any exception is logged.
        /// </summary>
        public void OnFrameworkMessageEx(object sender, Define.MessageType MsgType, object MsgData, object Group)
        {
            try
            {
                switch (Group.ToString())
				{ 
					case "TQuote_ChangPrice1":
						// MsgData's text replaces the strike grid's first column header.
						this.dataGrid_Price.Columns[0].Header = MsgData.ToString();
						break;

                    case "DragOver":
                        // Ends the drag state so the next press and move can start a new drag.
                        isDragging = false;
                        break;
                    case "QuoteMoniterMessage":
                
                         // Loads a new chain. The first message only rebuilds the call and put
                         // menus and clears bFirstTime. Each later one unsubscribes every current
                         // symbol, clears Common's data, detaches the grids and drops the target's
                         // future, HOT and underlying subscriptions, then parses MsgData as
                         // "symbol,name,flag,month,optiontype" for GetSymbolClassification.
                         // Missing trailing fields stay empty.
                         try
                        {
                            TQuoteUC.bQuoteMonitor = true;
                            if (bFirstTime)
                            {
                                bFirstTime = false;
                                dataGrid_Call.ContextMenu = CreateContextMenu();
                                dataGrid_Put.ContextMenu = CreateContextMenu();
                            }
                            else
                            {
                                // Unsubscribing works on a copy of the subscribed list, which is
                                // cleared right after.
                                List<string> quote_symbol = new List<string>();
                                foreach (string symbol_mix in Common.list_sub_symbols)
                                    quote_symbol.Add(symbol_mix);

                                if (this != null)
                                    UnSubQuote(quote_symbol);
                                Common.list_sub_symbols.Clear();
                                Common.ClearData();
                                // ItemsSource is detached while Common's collections are rebuilt
                                // and reattached to the same views once GetSymbolClassification
                                // finishes.
                                dataGrid_Call.ItemsSource = null;
                                dataGrid_Put.ItemsSource = null;
                                dataGrid_Price.ItemsSource = null;

                                if (target != null)
                                {
                                    target.UnSubFuture();
                                    target.UnSubHot();
                                    target.UnSubUnderlying();
                                }

                                string CodeName = MsgData.ToString();
                                // Example: "S,N,F,M,CALL" sets PageSymbolName to "S.N.F.M.CALL"
                                // and YearMonth to "M", and the CALL option type lets the chain
                                // subscribe quotes.
                                PageSymbolName = CodeName.Replace(',','.');
                                string[] CodeNameArray = CodeName.Split(',');
                                string symbol = "";
                                string name = "";
                                string strMonth = "";
                                string optiontype = "";

                                string flag = "";

                                if (CodeNameArray.Length > 0)
                                    symbol = CodeNameArray[0];
                                if (CodeNameArray.Length > 1)
                                    name = CodeNameArray[1];
                                if (CodeNameArray.Length > 2)
                                    flag = CodeNameArray[2];
                                if (CodeNameArray.Length > 3)
                                    strMonth = CodeNameArray[3];
                                if (CodeNameArray.Length > 4)
                                    optiontype = CodeNameArray[4];


                                YearMonth = strMonth;
                                GetSymbolClassification(symbol, name, flag, strMonth, optiontype);

                            }
                        }
                        catch (Exception ex)
                        {
							Func.SystemLogger(Define.LogStatus.Error, this, ex.Message + Environment.NewLine + ex.StackTrace);
                        }
                        break;

                    case "OptionTrader_ChangeFontSize":
						// Takes the size from the settings window's int_fontsize control, applies
						// it to all three grids and saves it.
						fontsize = (int)setting_win.int_fontsize.Value;

                        dataGrid_Price.FontSize = fontsize;
                        dataGrid_Call.FontSize = fontsize;
                        dataGrid_Put.FontSize = fontsize;

                        SaveColumnSetting();
                        break;

                    case "OptionTrader_ChangeColumnShowHide":

                        // Checkbox state is stored as "1" or "0", and ColumnSymmetry then governs
                        // the mirroring below.
                        this.ColumnSync = (setting_win.checkbox_sync.IsChecked == true ? "1" : "0");
                        this.ColumnSymmetry = (setting_win.checkbox_symmetry.IsChecked == true ? "1" : "0");

                        // Visibility is matched by header text against
                        // ColumnSettingWindow.colDatas names; a column with no matching name keeps
                        // its visibility.
                        foreach (DataGridColumn col in dataGrid_Call.Columns)
                        {
                            foreach (ColumnData colData in ColumnSettingWindow.colDatas)
                            {
                                if (col.Header.ToString() == colData.Name)
                                {
                                    col.Visibility = (colData.Call ? Visibility.Visible : Visibility.Collapsed);
                                    break;
                                }
                            }
                        }

                        foreach (DataGridColumn col in dataGrid_Put.Columns)
                        {
                            foreach (ColumnData colData in ColumnSettingWindow.colDatas)
                            {
                                if (col.Header.ToString() == colData.Name)
                                {
                                    col.Visibility = (colData.Put ? Visibility.Visible : Visibility.Collapsed);
                                    break;
                                }
                            }
                        }

                        // Mirrors the call order onto the put grid and saves visibility, order and
                        // both flags.
                        SetColumnOrderFromCall();
                        break;

                    case "OptionTrader_ChangeStrikePriceSort":
                        string sortType = MsgData.ToString();
                        // Sort "1" is ascending and "2" descending on strike for all three views;
                        // the choice is stored and reapplied on each chain load. Any other value
                        // changes no sort but still saves the layout.
                        if (sortType == "1")
                        {
                            Func.SetAppCommonProperty("StrikePriceSortType", "1", false, null);
                            view1.SortDescriptions.Clear();
                            view1.SortDescriptions.Add(new SortDescription("Price", ListSortDirection.Ascending));
                            view2.SortDescriptions.Clear();
                            view2.SortDescriptions.Add(new SortDescription("StrikePrice", ListSortDirection.Ascending));
                            view3.SortDescriptions.Clear();
                            view3.SortDescriptions.Add(new SortDescription("StrikePrice", ListSortDirection.Ascending));
                        }
                        else if (sortType == "2")
                        {
                            Func.SetAppCommonProperty("StrikePriceSortType", "2", false, null);
                            view1.SortDescriptions.Clear();
                            view1.SortDescriptions.Add(new SortDescription("Price", ListSortDirection.Descending));
                            view2.SortDescriptions.Clear();
                            view2.SortDescriptions.Add(new SortDescription("StrikePrice", ListSortDirection.Descending));
                            view3.SortDescriptions.Clear();
                            view3.SortDescriptions.Add(new SortDescription("StrikePrice", ListSortDirection.Descending));
                        }

                        SaveColumnSetting();
                        break;

                    case "OptionTrader_UnSubSymbols":
                        // MsgData is expected to be a List<string> of symbols to unsubscribe from
                        // quotes and Greeks.
                        List<string> unsub_symbols = MsgData as List<string>;
                        UnSubQuote(unsub_symbols);
                        break;
                    case "OptionTrader_ChangeBarValue":
                        // Rebuilds bars after BarValuePropertyName changed: stores the name,
                        // recomputes each row's bar as the quote path does, and takes the largest
                        // absolute value over calls and puts as the shared maximum, which every
                        // row receives. The named property must exist on OptionData, otherwise the
                        // exception is logged and the bars stay partly updated.
                        Common.max_barValue = 0.0;
						Func.SetAppCommonProperty("BarValuePropertyName", Common.BarValuePropertyName, false, null);
						double c_barValue = 0.0;
                        double p_barValue = 0.0;
						foreach (OptionData option in Common.optionDatasCall)
						{
							object propValue = option.GetType().GetProperty(Common.BarValuePropertyName).GetValue(option, null);
							string proValue = propValue.ToString().Replace("▼", "").Replace("▲", "").Replace("%", "").Trim();
							double proValue2 = 0;
							if (double.TryParse(proValue, out proValue2))
							{
								if (propValue.ToString().Contains("▼"))
									proValue2 = -proValue2;
								option.BarValue = proValue2;
							}
							else
							{
								option.BarValue = 0;
							}
							if (c_barValue < Math.Abs(proValue2))
							{
								c_barValue = Math.Abs(proValue2);
							}
						}
						foreach (OptionData option in Common.optionDatasPut)
						{
							object propValue = option.GetType().GetProperty(Common.BarValuePropertyName).GetValue(option, null);
							string proValue = propValue.ToString().Replace("▼", "").Replace("▲", "").Replace("%", "").Trim();
							double proValue2 = 0;
							if (double.TryParse(proValue, out proValue2))
							{
								if (propValue.ToString().Contains("▼"))
									proValue2 = -proValue2;
								option.BarValue = proValue2;
							}
							else
							{
								option.BarValue = 0;
							}

                            if (p_barValue < Math.Abs(proValue2))
                            {
                                p_barValue = Math.Abs(proValue2);
                            }
                        }

                        Common.max_barValue = Math.Max(c_barValue, p_barValue);
                        foreach (OptionData opb in Common.dict_optionDatas_call.Values)
                        {
                            opb.MaxBarValue = Common.max_barValue;
                        }
                        foreach (OptionData opb in Common.dict_optionDatas_put.Values)
                        {
                            opb.MaxBarValue = Common.max_barValue;
                        }
                        break;
					case "OptionTrader_ClearBarValue":
						// Zeros every bar; Common.max_barValue keeps its last value.
						foreach (OptionData option in Common.optionDatasCall)
						{
							option.BarValue = 0;
						}
						foreach (OptionData option in Common.optionDatasPut)
						{
							option.BarValue = 0;
						}
						break;
                }
            }
            catch (Exception ex)
            {
				Func.SystemLogger(Define.LogStatus.Error, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Builds the chain for one request. The API returns "|"-separated records of at least
        /// "symbol,name", and the strike comes from the symbol. Each new strike gets one PriceData
        /// plus a call and a put OptionData whose symbols are made by swapping ".P." and ".C.", so
        /// both sides exist even when only one is listed, and both variants join list_sub_symbols.
        /// After SetATM and the strike-list message, a CALL type computes the expiry and
        /// subscribes; the grids are then reattached and sorted on the dispatcher.
        /// </summary>
        private void GetSymbolClassification(string param1, string param2, string param3, string param4, string param5)
        {
            try
            {
                string strSymbolClassifications = QuoteAPI.GetSymbolClassifications(param1, param2, param3, param4, param5);
                if (strSymbolClassifications != "")
                {
                    string[] strSymbols = strSymbolClassifications.Split('|');
					for (int i = 0; i < strSymbols.Length; i++)
					{
						string symbol = strSymbols[i].Split(',')[0]; //TC.O.TWF.TXO.P.AL0.TX0.C.07100.10.201512
						string name = strSymbols[i].Split(',')[1];

						string[] items = symbol.Split('.');
						decimal price;

                        // Example: a symbol ending ".C.17.5" with eight segments gives 17.5, and a
                        // seven-segment symbol ending ".9000" gives 9000.
                        if (items.Length > 7)
                            price = decimal.Parse(items[6] + "." + items[7]);
                        else
                            price = decimal.Parse(items[items.Length-1]);

						// Duplicate strikes are skipped, so each strike gets one PriceData and at
						// most one call and one put entry.
						if (!Common.list_price.Contains(price))
						{
							Common.list_price.Add(price);

							PriceData priceData = new PriceData(price, fontsize);
							Common.priceDatas.Add(priceData);

							Common.dict_priceDatas[price] = priceData;

							if (!Common.dict_optionDatas_call.ContainsKey(price))
							{
								string call = symbol.Replace(".P.", ".C.");
								OptionData optionData = new OptionData(call, price);
								Common.dict_optionDatas_call[price] = optionData;
								Common.optionDatasCall.Add(optionData);
							}
							if (!Common.dict_optionDatas_put.ContainsKey(price))
							{
								string put = symbol.Replace(".C.", ".P.");
								OptionData optionData = new OptionData(put, price);
								Common.dict_optionDatas_put[price] = optionData;
								Common.optionDatasPut.Add(optionData);
							}
						}
                        // Symbols are recorded only while QuoteAPI exists, and they are subscribed
                        // later only for a CALL request.
                        if (!Common.list_sub_symbols.Contains(symbol))
                        {
                            string modSymbol = symbol.Replace(".C.", ".P.");
                            if (!Common.list_sub_symbols.Contains(modSymbol) && QuoteAPI != null)
                            {
                                Common.list_sub_symbols.Add(modSymbol);
                            }
                            modSymbol = symbol.Replace(".P.", ".C.");
                            if (!Common.list_sub_symbols.Contains(modSymbol) && QuoteAPI != null)
                            {
                                Common.list_sub_symbols.Add(modSymbol);
                            }
                        }
					}

					SetATM();

					// Broadcasts Common.list_price itself, which is sorted a few steps later.
					Func.SendMessage(this, Define.MessageType.SendToPage, Common.list_price, "OptionTrader_ChangeStrikePrices");

					// Only the CALL option type, in any case, fetches the expiry and subscribes;
					// other types build rows but subscribe nothing here.
					if (param5.ToUpper() == "CALL")
					{
                        if (Common.list_sub_symbols.Count > 0)
                        {
                            // The expiry comes from the first subscribed symbol. A yyyyMMdd value
                            // is shortened to yy/MM/dd and, when it differs from the stored one,
                            // the days left are counted from today with one added, so an expiry
                            // four days away gives 5. The header then shows that count with the
                            // "Day" resource.
                            string EndDate = QuoteAPI.GetExpirationDate(Common.list_sub_symbols[0]);
                            string strEndDate = "";

                            try
                            {
                                if (EndDate.Length >= 8)
                                {
                                    //EndDate = 20160324 , 轉成  16/03/24

                                    strEndDate = EndDate.Substring(2, 2) + "/" + EndDate.Substring(4, 2) + "/" + EndDate.Substring(6, 2);

                                    if (Common.end_date_option != strEndDate)
                                    {
                                        Common.end_date_option = strEndDate;

                                        DateTime now = Convert.ToDateTime(DateTime.Now.ToString("yyyy/MM/dd"));

                                        DateTime date2 = Convert.ToDateTime("20" + strEndDate);
                                        Common.left_day_option = date2.Subtract(now).Days + 1;
                                        endDate = strEndDate;
                                    }
                                }
                                else
                                    strEndDate = EndDate;
                                this.Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle,
                                   new ThreadStart(delegate
                                   {
                                       this.dataGrid_Price.Columns[0].Header = Common.left_day_option + Func.GetResource("OptionTrader.k0247", "Day").ToString();
                                   }));
                            }
                            catch (Exception ex)
                            {
                                // After a failure the stored date and day count reset, the error
                                // and the symbol's raw expiry are both logged, and the header
                                // shows 0 days.
                                Common.end_date_option = "";
								Common.left_day_option = 0;
                                Func.SystemLogger(Define.LogStatus.Error, this, ex.Message + Environment.NewLine + ex.StackTrace);
								Func.SystemLogger(Define.LogStatus.Error, this, "Symbol=" + Common.list_sub_symbols[0] + " EndDate=" + EndDate);
                                this.Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle,
                                 new ThreadStart(delegate
                                 {
                                     this.dataGrid_Price.Columns[0].Header = Common.left_day_option + Func.GetResource("OptionTrader.k0247", "Day").ToString();
                                 }));
                            }
                        }

                        foreach (string symbol in Common.list_sub_symbols)
                        {
							Func.SystemLogger(Define.LogStatus.Debug, this, "Symbol" + ":" + symbol + "	" + "EndDate" + "=" + QuoteAPI.GetExpirationDate(symbol));
							Thread t = new Thread(delegate()
							{
								Quote.SubSymbol(QuoteAPI, 1, symbol);
								Quote.SubGreeks(QuoteAPI, symbol, "");
							});
							t.Start();
                        }
                    }
					// The sort comes after SetATM, which walks list_price in the order it has at
					// that point.
					Common.list_price.Sort();

					// Reattaches the views and applies the saved strike sort, "1" ascending by
					// default or "2" descending.
					this.Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle,
					   new ThreadStart(delegate
						{
							this.dataGrid_Call.ItemsSource = view2;
							this.dataGrid_Put.ItemsSource = view3;
							this.dataGrid_Price.ItemsSource = view1;

							string sortType = Func.GetAppCommonProperty("StrikePriceSortType", "1").ToString();
							if (sortType == "1")
							{
								view1.SortDescriptions.Clear();
								view1.SortDescriptions.Add(new SortDescription("Price", ListSortDirection.Ascending));
								view2.SortDescriptions.Clear();
								view2.SortDescriptions.Add(new SortDescription("StrikePrice", ListSortDirection.Ascending));
								view3.SortDescriptions.Clear();
								view3.SortDescriptions.Add(new SortDescription("StrikePrice", ListSortDirection.Ascending));
							}
							else if (sortType == "2")
							{
								view1.SortDescriptions.Clear();
								view1.SortDescriptions.Add(new SortDescription("Price", ListSortDirection.Descending));
								view2.SortDescriptions.Clear();
								view2.SortDescriptions.Add(new SortDescription("StrikePrice", ListSortDirection.Descending));
								view3.SortDescriptions.Clear();
								view3.SortDescriptions.Add(new SortDescription("StrikePrice", ListSortDirection.Descending));
							}
						}));

                }
            }
            catch (Exception ex)
            {
				Func.SystemLogger(Define.LogStatus.Error, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Order from a Bid button: the button's Tag holds the row's OptionData and its Bid text
        /// becomes the price, with quantity 1 and side "2" as in the other order paths.
        /// </summary>
        private void BidButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Button button = sender as Button;
                if (button != null && button.Tag != null)
                {
                    OptionData option = button.Tag as OptionData;
                    DataObject order = new DataObject();
                    order.Symbol = option.Symbol;
                    order.SecurityName = option.SecurityName;
                    order.Price = option.Bid;
                    order.Qty = "1";
                    order.Side = "2";
                    order.CallPut = option.CallPut;
                    order.StrikePrice = option.StrikePrice.ToString();
                    order.Month = option.Month;
                    Func.SendMessage(this, Define.MessageType.ShowMessage, order, "OrderBox_PlaceOrder");
                }
            }
            catch (Exception ex)
            {
				Func.SystemLogger(Define.LogStatus.Error, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Same as BidButton_Click, with the Ask text as the price.
        /// </summary>
        private void AskButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Button button = sender as Button;
                if (button != null && button.Tag != null)
                {
                    OptionData option = button.Tag as OptionData;
                    DataObject order = new DataObject();
                    order.Symbol = option.Symbol;
                    order.SecurityName = option.SecurityName;
                    order.Price = option.Ask;
                    order.Qty = "1";
                    order.Side = "2";
                    order.CallPut = option.CallPut;
                    order.StrikePrice = option.StrikePrice.ToString();
                    order.Month = option.Month;
                    Func.SendMessage(this, Define.MessageType.ShowMessage, order, "OrderBox_PlaceOrder");
                }
            }
            catch (Exception ex)
            {
				Func.SystemLogger(Define.LogStatus.Error, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Colors the strike grid around Common.target_price_underlying after Common.SetPrices.
        /// With no positive target, the price_S strike turns orange and is scrolled to at once.
        /// Otherwise consecutive strike pairs are walked: an exact match turns orange; a target
        /// strictly between two strikes paints the lower with the call brush and the upper with the
        /// put brush, both in white text; every other visited strike turns light gray with black
        /// text.
        /// </summary>
        public void SetATM()
        {
            try
            {
				decimal targetPrice = Common.target_price_underlying;
				Common.SetPrices(targetPrice);
				if (targetPrice <= decimal.Zero)
				{
					PriceData priceData;
					priceData = Common.dict_priceDatas[Common.price_S];
					priceData.PriceBG = Brushes.Orange;

					int index = Common.list_price.IndexOf(Common.price_S);

					this.dataGrid_Price.ScrollToCenterOfView(priceData);
				}
				else
				{
					// Example: strikes 100, 105, 110 and target 107. At i=0, 100 has 105 next,
					// still below 107, so 100 turns gray; at i=1, 105 < 107 < 110, so 105 and 110
					// get the call and put brushes and i moves past 110. The loop visits pairs, so
					// the last strike is recolored only as an upper neighbour.
					for (int i = 0; i < Common.list_price.Count - 1; i++)
					{
						decimal price1 = Common.list_price[i];
						decimal price2 = Common.list_price[i + 1];

						if (price1 == targetPrice)
						{
							PriceData pd = Common.dict_priceDatas[price1];
							pd.PriceBG = Brushes.Orange;

							// Scrolling is posted at ApplicationIdle, and once a scroll succeeds
							// Common.isScrollIntoView stops later calls from posting more; they
							// only repaint.
							if (!Common.isScrollIntoView)
							{
								this.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new System.Action(delegate
								{
									if (this.dataGrid_Price.ScrollToCenterOfView(pd))
										Common.isScrollIntoView = true;
								}));
							}
						}
						else if (price1 < targetPrice && price2 > targetPrice)
						{
							PriceData pd1 = Common.dict_priceDatas[price1];
							PriceData pd2 = Common.dict_priceDatas[price2];

							pd1.PriceBG = Func.GetResource("OptionTrader.Call", null) as SolidColorBrush;
							pd2.PriceBG = Func.GetResource("OptionTrader.Put", null) as SolidColorBrush;

							pd1.PriceFG = Brushes.White;
							pd2.PriceFG = Brushes.White;

                            if (!Common.isScrollIntoView)
							{
                                // Only this branch sets APrice, which JumpToATM scrolls back to
                                // later.
                                APrice = pd1;
								this.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new System.Action(delegate
								{
									if (this.dataGrid_Price.ScrollToCenterOfView(pd1))
										Common.isScrollIntoView = true;
								}));
							}

							// Skips the upper strike so the next pass does not repaint it gray.
							i++;
						}
						else
						{
							PriceData pd3 = Common.dict_priceDatas[price1];
							pd3.PriceBG = Brushes.LightGray;
							pd3.PriceFG = Brushes.Black;
						}
					}
				}
			}
            catch (Exception ex)
            {
				Func.SystemLogger(Define.LogStatus.Error, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

		/// <summary>
		/// Makes the first QuoteMoniterMessage only build the menus.
		/// </summary>
		private bool bFirstTime =true;
		/// <summary>
		/// Expiry in yy/MM/dd form, copied onto each updated OptionData by the quote path.
		/// </summary>
		private string endDate = "";

        /// <summary>
        /// Unsubscribes quotes and Greeks for each symbol in turn, on the calling thread.
        /// </summary>
        public void UnSubQuote(List<string> list_symbol)
        {
            foreach (string symbol in list_symbol)
            {
                Quote.UnSubSymbol(QuoteAPI, 1, symbol);
                Quote.UnSubGreeks(QuoteAPI, symbol, "");
            }
        }
    }
}
