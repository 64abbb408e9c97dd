/*
 * A WPF quote board that binds an ObservableCollection of row objects to myDataGrid, opens a quote
 * API connection on a background thread and rewrites matching rows whenever quote callbacks
 * arrive. Symbol sets come in through SubList, either from the per-user custom product file (when
 * the control's Tag starts with "1") or from framework messages. SubList drops the previous
 * subscriptions, rebuilds the rows through queued dispatcher work and then queues one subscription
 * per symbol. Clicks, double clicks, the bid/ask buttons, the context menu and row drags become
 * DataObject messages sent through I4Framework. Column visibility and display order are kept as
 * comma-separated app properties, written by SaveColumnSetting and reapplied by
 * RestoreColumnSetting.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Xceed.Wpf.Toolkit;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Diagnostics;
using System.ComponentModel;
using System.Windows.Documents.Serialization;
using Microsoft.Win32;
using TQuote;
using System.IO;
using System.Windows.Threading;
using System.Threading;
using System.Collections.ObjectModel;
using TCQuoteWrapperAPILib;
using System.Linq;
using CommonControl;
using System.IO.IsolatedStorage;
using System.Security.Permissions;
using System.Windows.Markup;

using DataObject = TCoreAPI.DataObject;

namespace Quote
{
    /// <summary>
    /// UserControl1.xaml 的互動邏輯
    /// </summary>
    public partial class UserControl1 : UserControl
    {
        /// <summary>
        /// Static, and overwritten by each constructor call, so it points at whichever instance was
        /// built last.
        /// </summary>
        public static UserControl1 self = null;
        /// <summary>
        /// Stays null until the connect thread started in UserControl_Loaded assigns it.
        /// DoSubSymbol and DoUnSubSymbol return early while it is null, so subscriptions asked for
        /// before then are not sent; the connection-success branch of QuoteAPI_OnCommandMsg
        /// resubscribes the stored symbols later.
        /// </summary>
        TCQuoteAPIEx QuoteAPI;

        /// <summary>
        /// Taken with GetPosition(null), so it is relative to the window and not the grid.
        /// PreviewMouseMove compares it with the current position against the system minimum drag
        /// distances.
        /// </summary>
        System.Windows.Point startPoint;
        /// <summary>
        /// Set only around the blocking DoDragDrop call in PreviewMouseMove, so further mouse moves
        /// during the drag do not start a second drag.
        /// </summary>
        bool isDragging = false;

        /// <summary>
        /// Changed by SubList only when a non-blank classname is passed, so a later call with ""
        /// keeps the previous value. The value "HOT" changes how GetRealSymbolString and
        /// GetCopyString rewrite the last symbol part, and it marks every row built by SubList with
        /// " *".
        /// </summary>
        private string ClassName = "";

        /// <summary>
        /// Holds the row being dragged; PreviewMouseMove sets it just before the drag preview is
        /// filled from its fields.
        /// </summary>
        public static readonly DependencyProperty DraggedItemProperty = DependencyProperty.Register("DraggedItem", typeof(Data), typeof(UIElement));
        public Data DraggedItem
        {
            get { return (Data)GetValue(DraggedItemProperty); }
            set { SetValue(DraggedItemProperty, value); }
        }
        /// <summary>
        /// Symbol of the most recently selected row, set in myDataGrid_SelectedCellsChanged. The
        /// context menu items, F10 and the web image all act on it, and it stays "" until a row has
        /// been selected.
        /// </summary>
        public string SymbolName = "";

        /// <summary>
        /// Lets only the first success message after a failure, or after startup, trigger a
        /// resubscription in QuoteAPI_OnCommandMsg.
        /// </summary>
        bool bConnected = false;
        /// <summary>
        /// The grid's ItemsSource. DataGrid_Sorting replaces it with a new sorted collection and
        /// rebinds the grid, so every method reads the field afresh instead of keeping a reference
        /// to an older collection.
        /// </summary>
        ObservableCollection<Data> data;

        /// <summary>
        /// Direction of the next sort: false sorts descending, true ascending. It is reset to false
        /// whenever a different column is sorted, so the first click on a new column always sorts
        /// descending.
        /// </summary>
        private bool sort = false;
        private string sortcolum = "";
        /// <summary>
        /// The column whose header currently carries the ▲ or ▼ mark; the mark is stripped from it
        /// before the next sort and after SubList rebuilds the rows.
        /// </summary>
        private DataGridColumn oldcolumn;
        /// <summary>
        /// The row under the mouse when the left button went down; PreviewMouseMove drags only this
        /// row and clears it once the button is released.
        /// </summary>
        private DataGridRow rowobj;
        /// <summary>
        /// Makes the context menu, column restore and custom product loading in UserControl_Loaded
        /// run once, even though WPF can raise Loaded more than once for the same control.
        /// </summary>
        private bool isLoaded = false;
        /// <summary>
        /// Cursor rendered from the drag preview control; DragSource_GiveFeedback applies it for as
        /// long as a drag lasts.
        /// </summary>
        System.Windows.Input.Cursor cursor_self = null;
        /// <summary>
        /// Kept index-aligned with m_allSymbolList: both are filled together only when SubList runs
        /// with isNew true, and the reconnect path (isNew false) reads the name for each symbol by
        /// the same index.
        /// </summary>
        private List<string> m_allNameList = new List<string>();
        private List<string> m_allSymbolList = new List<string>();
        /// <summary>
        /// Symbols currently subscribed. Its first entry also decides the column layout: a first
        /// symbol containing "TC.S." hides the BeginDate and EndDate columns and shows column 1.
        /// </summary>
        public List<string> m_subSymbolList = new List<string>();
        /// <summary>
        /// Products read from the custom file. It is handed to the product selector window,
        /// replaced in the ChangeCustom branch and trimmed by symbol in item4_Click.
        /// </summary>
        public List<ProductSelector.Data> custom_list = new List<ProductSelector.Data>();
        /// <summary>
        /// Symbols whose alert status is on. It is maintained by the UpdateAlertStatus message and
        /// consulted when SubList builds rows, so new rows show the alert icon right away.
        /// </summary>
        private List<string> alert_symbol = new List<string>();
        private double m_rowHeight = 27;
        private int m_rowCount = 0;
        private int m_scrollOffset = 0;

        /// <summary>
        /// Static, read once per construction from the app property with a default of "1". The
        /// value "0" makes Bid_Btn_Click and Ask_Btn_Click return without sending an order request.
        /// </summary>
        public static string EnableOrderBox = "";

        public int frac_Delta = 4;
        public int frac_Gamma = 4;
        public int frac_Theta = 4;
        public int frac_Vega = 4;
        public int frac_Rho = 4;
        public int frac_IV = 2;

        public UserControl1()
        {
            InitializeComponent();
            self = this;
            // The new object is not kept; only what its constructor does takes effect.
            new MainControl(true, false);

            EnableOrderBox = I4Framework.Func.GetAppCommonProperty("EnableOrderBox", "1").ToString();
            AllowDrop = false;
            myDataGrid.SelectedCellsChanged += new SelectedCellsChangedEventHandler(myDataGrid_SelectedCellsChanged);
            myDataGrid.MouseLeftButtonUp += new MouseButtonEventHandler(myDataGrid_MouseLeftButtonUp);
            myDataGrid.SizeChanged += new SizeChangedEventHandler(myDataGrid_SizeChanged);

            myDataGrid.MouseDoubleClick += new MouseButtonEventHandler(myDataGrid_MouseDoubleClick);
            myDataGrid.ColumnDisplayIndexChanged += new EventHandler<DataGridColumnEventArgs>(myDataGrid_ColumnDisplayIndexChanged);
            myDataGrid.MouseRightButtonUp += new MouseButtonEventHandler(myDataGrid_MouseRightButtonUp);
            myDataGrid.KeyUp += MyDataGrid_KeyUp;
            // The collection is created before ItemsSource is set, and it stays the bound instance
            // until a sort replaces it.
            data = new ObservableCollection<Data>();

            myDataGrid.ItemsSource = data;
            // These three groups are dispatched in OnFrameworkMessageEx; "ChangeCustom" is
            // registered separately, by SubCustomProduct.
            I4Framework.Func.RegisterMessage(this, "UpdateAlertStatus");
            I4Framework.Func.RegisterMessage(this, "TQuoteMouseEvents");
            I4Framework.Func.RegisterMessage(this, "ChangeColumnShowHide");
        }
        
        /// <summary>
        /// WPF reports F10 through SystemKey rather than Key, which is why SystemKey is tested. The
        /// request goes out only when the selected symbol starts with "TC.S.".
        /// </summary>
        private void MyDataGrid_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.SystemKey == Key.F10)
            {
                if (SymbolName.StartsWith("TC.S."))
                    I4Framework.Func.SendMessage(this, I4Framework.Define.MessageType.Request, SymbolName, "WebBrowser_QuoteMonitor");
            }
        }

        /// <summary>
        /// Walks up the visual tree from the clicked element to the enclosing cell and then to its
        /// row. Setting SelectedItem raises SelectedCellsChanged, which updates SymbolName before
        /// any context menu item acts on it. Clicks on headers or empty grid space find no cell and
        /// return at the null check.
        /// </summary>
        private void myDataGrid_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            // 右鍵要選取列

            DependencyObject obj = (DependencyObject)e.OriginalSource;

            while (obj != null && obj is DataGridCell == false)
            {
                obj = VisualTreeHelper.GetParent(obj);
            }

            if (obj == null) return;

            if (obj is DataGridCell)
            {
                (obj as DataGridCell).Focus();
                while (obj != null && obj is DataGridRow == false)
                {
                    obj = VisualTreeHelper.GetParent(obj);
                }
                DataGridRow dr = obj as DataGridRow;
                myDataGrid.SelectedItem = dr.DataContext;
            }
        }

        /// <summary>
        /// The walk stops at the first cell or column header, so only clicks that land inside a
        /// cell send I4_ChangeSymbol, as a Response carrying the selected row's symbol and C1.
        /// </summary>
        private void myDataGrid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            DependencyObject obj = (DependencyObject)e.OriginalSource;

            while (obj != null)
            {
                if (obj is DataGridCell || obj is DataGridColumnHeader)
                {
                    break;
                }
                obj = VisualTreeHelper.GetParent(obj);
            }

            if (obj != null && obj is DataGridCell)
            {
                if (myDataGrid.SelectedIndex >= 0)
                {
                    Data item = myDataGrid.SelectedItem as Data;
                    if (item != null)
                    {
                        DataObject obj2 = new DataObject();
                        obj2.Symbol = item.Symbol;
                        obj2.SecurityName = item.C1;
                        I4Framework.Func.SendMessage(this, I4Framework.Define.MessageType.Response, obj2, "I4_ChangeSymbol");
                    }
                }
            }
        }

        private void myDataGrid_ColumnDisplayIndexChanged(object sender, DataGridColumnEventArgs e)
        {
            //兩個DataGrid同時對一個Column ReOrder，會讓設定被抵銷，修正如下
            SaveColumnSetting();
        }

        /// <summary>
        /// A double click on a column header opens the column settings; a double click on a cell
        /// sends an OrderBox_PlaceOrder request priced from the clicked cell. Any exception, such
        /// as one raised while reading the cell, is logged as a warning and no request is sent.
        /// </summary>
        private void myDataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                DependencyObject obj = (DependencyObject)e.OriginalSource;

                bool ret = false;
                while (obj != null)
                {
                    if (obj is DataGridCell || obj is DataGridColumnHeader)
                    {
                        break;
                    }
                    obj = VisualTreeHelper.GetParent(obj);
                }

                if (obj != null && obj is DataGridColumnHeader)
                {
                    ShowSettingWindow();
                    ret = true;
                }

                if (!ret)
                {
                    bool IS_BASE_REAL2 = false;
                    int selindex = myDataGrid.SelectedIndex;
                    double i;
                    DataGridCellInfo dgc = myDataGrid.CurrentCell;
                    string str = "";
                    Data item = null;

                    // Columns whose header contains "量" are never read for a price; the selected
                    // row's C4 is used instead.
                    if (myDataGrid.CurrentCell.Column.Header.ToString().IndexOf("量") > -1)
                    {
                        IS_BASE_REAL2 = true;
                    }
                    else
                    {
                        DataGridBoundColumn bdc = dgc.Column as DataGridBoundColumn;
                        if (bdc != null)
                        {
                            // Reads the clicked cell's bound value without touching the visual
                            // cell: a throwaway element gets the row as DataContext and the
                            // column's own binding on its Tag. Only bound columns can be read this
                            // way; template columns leave str empty.
                            FrameworkElement target = new FrameworkElement() { DataContext = dgc.Item };
                            BindingOperations.SetBinding(target, FrameworkElement.TagProperty, bdc.Binding);
                            str = target.Tag.ToString();

                            // A value that does not parse as a number is dropped, so the C4
                            // fallback applies. For example, a cell showing "123.5" prices the
                            // order at "123.5", while a cell showing "▲1.5" fails to parse and the
                            // row's C4 is used.
                            if (!double.TryParse(str, out i))
                            {
                                str = "";
                            }
                        }

                        if (string.IsNullOrWhiteSpace(str))                        
                            IS_BASE_REAL2 = true;
                    }

                    if (selindex >= 0)
                    {
                        item = myDataGrid.SelectedItem as Data;
                        if (IS_BASE_REAL2)
                            str = item.C4;
                    }

                    // Quantity "1" and side "2" are fixed and match the values sent by the bid and
                    // ask buttons; only the price depends on where the user clicked.
                    DataObject o = new DataObject();
                    o.Symbol = item.Symbol;
                    o.SecurityName = item.C1;
                    o.Price = str;
                    o.Qty = "1";
                    o.Side = "2";
                    o.CallPut = item.CallPut;
                    o.StrikePrice = item.StrikePrice;
                    o.Month = item.Month;

                    I4Framework.Func.SendMessage(this, I4Framework.Define.MessageType.Request, o, "OrderBox_PlaceOrder");
                }
            }
            catch (Exception ex)
            {
                I4Framework.Func.SystemLogger(I4Framework.Define.LogStatus.WARN, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// The row comes from the clicked button's Tag, and the order price is the row's C2.
        /// Ask_Btn_Click is the same except that it prices from C3.
        /// </summary>
        private void Bid_Btn_Click(object sender, RoutedEventArgs e)
        {
            if (EnableOrderBox == "0")
                return;

            Data item = (sender as Button).Tag as Data;
            DataObject o = new DataObject();
            o.Symbol = item.Symbol;
            o.SecurityName = item.C1;
            o.Price = item.C2;
            o.Qty = "1";
            o.Side = "2";
            o.CallPut = item.CallPut;
            o.StrikePrice = item.StrikePrice;
            o.Month = item.Month;
            I4Framework.Func.SendMessage(this, I4Framework.Define.MessageType.Request, o, "OrderBox_PlaceOrder");
        }

        private void Ask_Btn_Click(object sender, RoutedEventArgs e)
        {
            if (EnableOrderBox == "0")
                return;

            Data item = (sender as Button).Tag as Data;
            DataObject o = new DataObject();
            o.Symbol = item.Symbol;
            o.SecurityName = item.C1;
            o.Price = item.C3;

            o.Qty = "1";
            o.Side = "2";
            o.CallPut = item.CallPut;
            o.StrikePrice = item.StrikePrice;
            o.Month = item.Month;
            I4Framework.Func.SendMessage(this, I4Framework.Define.MessageType.Request, o, "OrderBox_PlaceOrder");
        }

        private void myDataGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }

        /// <summary>
        /// On the first load the connection is made on a new thread, so the UI thread does not wait
        /// on Conn(), while the menu, column and custom-file setup is queued at ContextIdle and so
        /// runs after pending layout and input work. When QuoteAPI already exists, that setup runs
        /// at once if it has not run before.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (QuoteAPI == null)
            {
                new Thread(new ThreadStart(() =>
                {
                    // Same join as TQuoteUC: connect, then take the connection status and the quotes.
                    QuoteAPI = TCoreAPI.Quote.Conn();
                    QuoteAPI.OnCommandMsg += new _ITCQuoteAPIExEvents_OnCommandMsgEventHandler(QuoteAPI_OnCommandMsg);
                    QuoteAPI.OnQuoteData += new _ITCQuoteAPIExEvents_OnQuoteDataEventHandler(QuoteAPI_OnQuoteData);
                    QuoteAPI.OnSymbolLookupUpdate += QuoteAPI_OnSymbolLookupUpdate;
                })).Start();
                if (isLoaded)
                    return;

                 Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle,
                    (ThreadStart)delegate()
                    {
                        myDataGrid.ContextMenu = CreateContentMenu();
                        RestoreColumnSetting();
                        // A Tag whose first colon-separated field is "1" puts the control in
                        // custom-product mode: the product file is loaded and the extra menu items
                        // are added.
                        if (this.Tag != null && this.Tag.ToString().Split(':')[0] == "1")
                        {
                            SubCustomProduct();
                        }
                        isLoaded = true;
                    });
            }
            else
            {
                if (isLoaded)
                    return;

                myDataGrid.ContextMenu = CreateContentMenu();
                RestoreColumnSetting();
                if (this.Tag != null && this.Tag.ToString().Split(':')[0] == "1")
                {
                    SubCustomProduct();
                }
                isLoaded = true;
            }
        }

        /// <summary>
        /// Refreshes each row's C1 with the name the API now returns for that row's symbol.
        /// </summary>
        private void QuoteAPI_OnSymbolLookupUpdate()
        {
            foreach (Data subdata in data)
            {
                string symbolname = QuoteAPI.GetSymbolName(subdata.Symbol);
                subdata.C1 = symbolname;
            }
        }

        /// <summary>
        /// Reads the per-user custom product file and subscribes its products through SubList. A
        /// missing file is created holding one blank line, and the empty-list label is shown. Each
        /// non-empty line is "symbol:name"; lines with fewer than two colon-separated fields are
        /// skipped. Any exception is logged, and in that case ChangeCustom is not registered.
        /// </summary>
        private void SubCustomProduct()
        {
            try
            {
                string filename = "";

                filename = I4Framework.Prop.AppUsersRootPath + "ProductSelector.custom.txt";

                if (!System.IO.File.Exists(filename))
                {
                    System.IO.StreamWriter outfile = new System.IO.StreamWriter(filename);
                    string text = "";
                    outfile.WriteLine(text);
                    outfile.Close();
                    label.Visibility = Visibility.Visible;
                }
                else
                {
                    // Cleared only in the branch that reads the file; when the file has just been
                    // created, custom_list keeps whatever it held before.
                    custom_list.Clear();

                    System.IO.StreamReader sr = new System.IO.StreamReader(filename);
                    string result = null;
                    List<string> new_list = new List<string>();

                    while ((result = sr.ReadLine()) != null)
                    {
                        if (result == "")
                            continue;

                        string[] array = result.Split(':');
                        bool isNotfound = false;

                        if (array.Count() >= 2)
                        {
                            string symbol = array[0];
                            string name = array[1];

                            // 127.0.0.1 這邊用td lookup 會出現問題
                            List<string> strList = TCoreAPI.Quote.SymbolLookup(QuoteAPI, 0, symbol);
                            I4Framework.Func.SystemLogger(I4Framework.Define.LogStatus.DEBUG, this, "strList = " + string.Join(",", strList.ToArray()));

                            // The stored name is replaced only when the lookup returns something
                            // and its first entry does not contain "(null)". If the first entry
                            // were "A,B,Name", the third comma field "Name" would replace the name
                            // from the file; with fewer than three fields, the file's name is
                            // kept.
                            if (strList.Count() != 0 && !((strList[0]).ToLower()).Contains("(null)"))
                            {
                                string[] array2 = strList[0].Split(',');
                                // n = 0 1031xxxxx t  n = 1 1000xxxxx.m TAIEX(加權指數)
                                // n = 2 TC.F.TWF.MTX.HOT 小台期貨台指08  n = array.Length-1 TC.F.TWF.QB1.201511 小型電子期貨08Nov15
                                if (array2.Length >= 3)
                                {
                                    name = array2[2];
                                }
                            }

                            // Entries are rebuilt as "symbol,name" because SubList splits on
                            // commas, while the file itself uses colons.
                            new_list.Add(symbol + "," + name);
                            ProductSelector.Data p_item = new ProductSelector.Data(symbol, name);
                            custom_list.Add(p_item);
                        }
                    }

                    sr.Close();

                    // SubList runs with its defaults (isNew true, no class name), so every earlier
                    // subscription is dropped and the rows are rebuilt from this list.
                    SubList(new_list);

                    if (new_list.Count > 0)
                        label.Visibility = Visibility.Hidden;
                    else
                        label.Visibility = Visibility.Visible;
                }
                I4Framework.Func.RegisterMessage(this, "ChangeCustom");
            }
            catch (Exception ex)
            {
                I4Framework.Func.SystemLogger(I4Framework.Define.LogStatus.WARN, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Runs for clicks and also for selection set in code (right click, SelectSymbol). It
        /// updates SymbolName and broadcasts ChangeSymbol with Side "None" and the row's C4 as the
        /// price. An empty selection returns before anything changes.
        /// </summary>
        private void myDataGrid_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            try
            {
                Data item = myDataGrid.SelectedItem as Data;
                if (item == null)
                    return;

                SymbolName = item.Symbol;
                
                DataObject o = new DataObject();
                o.SecurityType = Convert.ToString(item.Security_Type);
                o.Exchange = item.Exchange;
                o.Security = item.Security;
                o.SecurityName = item.C1;
                o.Month = item.Month;
                o.CallPut = item.CallPut;
                o.StrikePrice = item.StrikePrice;
                o.Side = "None";
                o.Price = item.C4;
                o.Symbol = item.Symbol;

                I4Framework.Func.SendMessage(this, I4Framework.Define.MessageType.OnFrameworkMessageEx, o, "ChangeSymbol");
            }
            catch (Exception ex)
            {
                I4Framework.Func.SystemLogger(I4Framework.Define.LogStatus.WARN, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Works in two passes. First, visible columns other than 0, 10, 11 and 12 are auto-sized,
        /// with a layout pass each so ActualWidth is current, and their widths are summed. Then most
        /// columns get a star width proportional to their share of that sum; widths of 60 and 40
        /// give 0.6* and 0.4*. Columns 3 and 4 count toward the sum but are not converted.
        /// </summary>
        private void ResizeDataGridColumn(DataGrid dataGrid)
        {
            double sum = 0;
            for (int i = 0; i < dataGrid.Columns.Count; i++)
            {
                if (i == 0/*商品代號*/|| i == 11 /*報價時間*/|| i == 12/*叫買量*/|| i == 10 /*警示*/)
                {
                    continue;
                }

                if (dataGrid.Columns[i].Visibility != Visibility.Collapsed)
                {
                    dataGrid.Columns[i].Width = DataGridLength.Auto;
                    dataGrid.UpdateLayout();
                    sum = sum + dataGrid.Columns[i].ActualWidth;
                }
            }

            for (int i = 0; i < dataGrid.Columns.Count; i++)
            {
                if (i == 0 || i == 10)
                {
                    continue;
                }

                // Columns 3 and 4 stay at the Auto width set in the first pass, and columns 11 and
                // 12, which the first pass skips, keep whatever width they already had.
                if (i != 11 && i != 3 && i != 4 && i != 12)
                {
                    double width = dataGrid.Columns[i].ActualWidth;
                    dataGrid.Columns[i].Width = new DataGridLength(width / sum, DataGridLengthUnitType.Star);
                }
            }
        }

        /// <summary>
        /// Builds a new menu on each call. In custom-product mode two extra items come first: item2
        /// opens the product selector and item4 removes the selected product. An "Open" submenu
        /// holds the chart, Flash and OrderBox items; after it come the two copy items and the
        /// column-setting item. If building throws, the error is logged and the menu built up to
        /// that point is returned.
        /// </summary>
        public ContextMenu CreateContentMenu()
        {
            ContextMenu cm = new ContextMenu();

            try
            {
                if (this.Tag != null && this.Tag.ToString().Split(':')[0] == "1")
                {
                    MenuItem item2 = new MenuItem();
                    item2.Header = I4Framework.Func.GetResource("Quote.k16").ToString();
                    item2.Tag = this;
                    item2.FontSize = 14;
                    item2.Click += new RoutedEventHandler(item2_Click);
                    cm.Items.Add(item2);

                    MenuItem item4 = new MenuItem();
                    item4.Header = I4Framework.Func.GetResource("Quote.k17").ToString();
                    item4.Tag = this;
                    item4.FontSize = 14;
                    item4.Click += new RoutedEventHandler(item4_Click);
                    cm.Items.Add(item4);
                }

                MenuItem item1 = new MenuItem();
                // The two-argument GetResource calls give a fallback text for the header; k16,
                // k17, k48 and k53 are looked up with no fallback.
                item1.Header = I4Framework.Func.GetResource("Quote.k18", "Column Setting").ToString();
                item1.Tag = "1";
                item1.FontSize = 14;
                item1.Click += new RoutedEventHandler(item1_Click);

                MenuItem item5 = new MenuItem();
                item5.Header = I4Framework.Func.GetResource("Quote.k48").ToString();// MultiCharts
                Image image6 = new Image();
                image6.Source = I4Framework.Func.GetImageFromFile(this, I4Framework.Prop.AppDictionariesRPath + "Images/MultiCharts.png", System.Drawing.Imaging.ImageFormat.Png, true);
                image6.Height = 16;
                image6.Width = 16;
                item5.Icon = image6;
                item5.Tag = "1";
                item5.FontSize = 14;
                item5.Click += new RoutedEventHandler(item5_Click);

                MenuItem item6 = new MenuItem();
                item6.Header = I4Framework.Func.GetResource("Quote.k51", "CopyLineSymbol").ToString();
                item6.Tag = "1";
                item6.FontSize = 14;
                item6.Click += new RoutedEventHandler(item6_Click);

                MenuItem item7 = new MenuItem();
                item7.Header = I4Framework.Func.GetResource("Quote.k52", "CopyPageSymbol").ToString();
                item7.Tag = "1";
                item7.FontSize = 14;
                item7.Click += new RoutedEventHandler(item7_Click);

                MenuItem item8 = new MenuItem();
                item8.Header = I4Framework.Func.GetResource("OptionTrader.k0508", "Flash").ToString();
                item8.Tag = "Flash";
                item8.FontSize = 14;
                Image image8 = new Image();
                image8.Source = I4Framework.Func.GetImageFromFile(this, I4Framework.Prop.AppDictionariesRPath + "Images/A00026.png", System.Drawing.Imaging.ImageFormat.Png, true);
                image8.Height = 16;
                image8.Width = 16;
                item8.Icon = image8;
                item8.Click += new RoutedEventHandler(item8_Click);

                MenuItem item10 = new MenuItem();
                item10.Header = I4Framework.Func.GetResource("Quote.k54", "OrderBox").ToString();
                item10.Tag = "OrderBox";
                item10.FontSize = 14;
                Image image10 = new Image();
                image10.Source = I4Framework.Func.GetImageFromFile(this, I4Framework.Prop.AppDictionariesRPath + "Images/order_box.png", System.Drawing.Imaging.ImageFormat.Png, true);
                image10.Height = 16;
                image10.Width = 16;
                item10.Icon = image10;
                item10.Click += new RoutedEventHandler(item10_Click);

                MenuItem item9 = new MenuItem();
                item9.Header = I4Framework.Func.GetResource("Quote.k53", "Open").ToString();//"開啟";
                item9.Items.Add(item5);
                item9.Items.Add(item8);
                item9.Items.Add(item10);
                cm.Items.Add(item9);

                cm.Items.Add(new Separator());
                cm.Items.Add(item6);
                cm.Items.Add(item7);
                cm.Items.Add(new Separator());
                cm.Items.Add(item1);
            }
            catch (Exception ex)
            {
                I4Framework.Func.SystemLogger(I4Framework.Define.LogStatus.WARN, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }

            return cm;
        }

        /// <summary>
        /// Sends an order request carrying only the selected symbol, quantity "1" and side "2",
        /// with no price, so it also goes out when SymbolName is "".
        /// </summary>
        private void item10_Click(object sender, RoutedEventArgs e)
        {
            DataObject o = new DataObject();
            o.Symbol = SymbolName;
            o.Qty = "1";
            o.Side = "2";
            I4Framework.Func.SendMessage(this, I4Framework.Define.MessageType.Request, o, "OrderBox_PlaceOrder");
        }

        /// <summary>
        /// I4_AddSymbol is sent only when a symbol is selected, but the I4_ExecApp request goes to
        /// the application object either way: the fixed app key followed by "?" and the symbol,
        /// which may be empty.
        /// </summary>
        private void item8_Click(object sender, RoutedEventArgs e)
        {
            if (SymbolName != "")
            {
                DataObject o = new DataObject();
                o.Symbol = SymbolName;
                I4Framework.Func.SendMessage(this, I4Framework.Define.MessageType.Response, o, "I4_AddSymbol");
            }
            I4Framework.Func.SendMessage(System.Windows.Application.Current, I4Framework.Define.MessageType.Response, "A00026?" + SymbolName, "I4_ExecApp");
        }

        /// <summary>
        /// Publishes the chart topic with the symbol rewritten by GetRealSymbolString rather than
        /// the raw subscription symbol.
        /// </summary>
        private void item5_Click(object sender, RoutedEventArgs e)
        {
            object param = null;
            QuoteAPI.TopicPublish("MCOPENCHART", 1, GetRealSymbolString(SymbolName), ref param);
        }

        /// <summary>
        /// Refits the column widths through ResizeDataGridColumn.
        /// </summary>
        private void item_Click(object sender, RoutedEventArgs e)
        {
            ResizeDataGridColumn(myDataGrid);
        }

        private void item1_Click(object sender, RoutedEventArgs e)
        {
            ShowSettingWindow();
        }

        /// <summary>
        /// Shows the product selector over the main window with the current custom_list. The
        /// ChangeCustom branch of OnFrameworkMessageEx later copies
        /// ProductSelector.MainWindow.custom_list and resubscribes the list carried by that
        /// message.
        /// </summary>
        private void item2_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ProductSelector.MainWindow.ShowWindow(0, custom_list, I4Framework.Prop.MainWindow, false);
            }
            catch (Exception ex)
            {
                I4Framework.Func.SystemLogger(I4Framework.Define.LogStatus.WARN, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        private void item3_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The grid is measured and arranged to the printable area, offset by 5 units,
                // before PrintVisual, so that the printed layout fits the page size the user
                // picked.
                PrintDialog printDialog = new PrintDialog();
                if (printDialog.ShowDialog() == true)
                {
                    System.Windows.Size pageSize = new System.Windows.Size(printDialog.PrintableAreaWidth, printDialog.PrintableAreaHeight);
                    myDataGrid.Measure(pageSize);
                    myDataGrid.Arrange(new Rect(5, 5, pageSize.Width, pageSize.Height));
                    // Print the DataGrid
                    printDialog.PrintVisual(myDataGrid, I4Framework.Func.GetResource("Quote.k15").ToString());
                }
            }
            catch (Exception ex)
            {
                I4Framework.Func.SystemLogger(I4Framework.Define.LogStatus.WARN, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Removes the selected row and its product, then rewrites the custom file from the
        /// remaining rows in their current grid order. SelectedIndex is valid as an index into data
        /// because data is the grid's ItemsSource, including after a sort.
        /// </summary>
        private void item4_Click(object sender, RoutedEventArgs e)
        {
            int selindex = myDataGrid.SelectedIndex;
            if (selindex >= 0)
            {
                // custom_list keeps the file's order while a sort reorders the rows, so the
                // product is found there by its symbol. The file is then rewritten in the grid's
                // current row order as "symbol:name".
                Data item = data[selindex];
                // Unsubscribes at once on the calling thread, unlike DoUnSubSymbol, which queues
                // the call at Background priority.
                TCoreAPI.Quote.UnSubSymbol(QuoteAPI, 1, item.Symbol);
                data.RemoveAt(selindex);
                custom_list.RemoveAll(p => p.Symbol == item.Symbol);

                List<string> symbol_name_list = new List<string>();
                foreach (Data subdata in data)
                {
                    symbol_name_list.Add(string.Format("{0}:{1}", subdata.Symbol, subdata.C1));
                }
                SaveCustomProduct(symbol_name_list);

                if (data.Count > 0)
                    label.Visibility = Visibility.Hidden;
                else
                    label.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Copies the selected symbol in GetCopyString form; a selected symbol with fewer than four
        /// dot parts copies an empty string.
        /// </summary>
        private void item6_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Clipboard.SetDataObject(GetCopyString(SymbolName));
            }
            catch (Exception ex)
            {
                I4Framework.Func.SystemLogger(I4Framework.Define.LogStatus.WARN, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Copies every symbol of the current list in load order (m_allSymbolList), not in sorted
        /// grid order, with each one on its own line ending in "\n".
        /// </summary>
        private void item7_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string strcopy = "";
                foreach (string symbol in m_allSymbolList)
                {
                    strcopy = strcopy + GetCopyString(symbol) + "\n";
                }
                Clipboard.SetDataObject(strcopy);
            }
            catch (Exception ex)
            {
                I4Framework.Func.SystemLogger(I4Framework.Define.LogStatus.WARN, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Rewrites each dot-separated part longer than 5 characters. When ClassName is "HOT", such
        /// parts become "HOT", and this check comes first, so it also applies to "TC.S" symbols.
        /// Otherwise, for symbols without "TC.S", the first two characters are dropped. For
        /// example, "TC.F.TWF.MTX.201511" becomes "TC.F.TWF.MTX.1511", or "TC.F.TWF.MTX.HOT" when
        /// ClassName is "HOT".
        /// </summary>
        private string GetRealSymbolString(string symbol)
        {
            string str = "";
            string[] ssym = symbol.Split('.');

            for (int n = 0; n < ssym.Count(); ++n)
            {
                if (ssym[n].Length > 5 && ClassName == "HOT")
                {
                    ssym[n] = "HOT";
                }
                else if (ssym[n].Length > 5 && !symbol.Contains("TC.S"))
                {
                    ssym[n] =ssym[n].Substring(2);
                }

                str += (n == 0 ? "" : ".") + ssym[n];
            }

            return str;
        }

        /// <summary>
        /// Builds a short display form and returns "" for symbols with fewer than four dot parts.
        /// Symbols containing "TC.S" give part 3, a dot, then part 2, so "TC.S.X.Y.Z" gives "Y.X".
        /// Other symbols join the parts from index 2 onward: middle parts are joined with ".", and
        /// the last part follows a space, shortened like in GetRealSymbolString. For example,
        /// "TC.F.TWF.MTX.201511" gives "TWF.MTX 1511", and "TC.F.A.B" gives "A B".
        /// </summary>
        private string GetCopyString(string symbol)
        {
            string str = "";
            string[] ssym = symbol.Split('.');

            if (ssym.Count() > 3)
            {
                if (symbol.IndexOf("TC.S") > -1)
                {
                    //TC.S.XTAI.M1F.TXF.1035518200.C.35 => TXF 1035518200 TW
                    str = ssym[3] + "." + ssym[2];
                }
                else
                {
                    for (int n = 2; n < ssym.Count(); ++n)
                    {
                        if (n == 2)
                            str += ssym[n];
                        else if (n == ssym.Count() - 1)
                        {
                            if (ssym[n].Length > 5 && ClassName == "HOT")
                            {
                                str += " HOT";
                            }
                            else if (ssym[n].Length > 5)
                            {
                                str += " " + ssym[n].Substring(2);
                            }
                            else
                            {
                                str += " " + ssym[n];
                            }
                        }
                        else
                        {
                            str += "." + ssym[n];
                        }
                    }
                }
            }

            return str;
        }

        /// <summary>
        /// Shows the modal column dialog, then matches each text or template column by header text
        /// against the static ColumnSettingWindow.colDatas list. Visibility changes when the dialog
        /// result is either true or false; it is skipped only when the dialog result is null.
        /// </summary>
        private void ShowSettingWindow()
        {
            try
            {
                ColumnSettingWindow colsetw = new ColumnSettingWindow(this);
                colsetw.ShowDialog();

                if (colsetw.DialogResult.HasValue)
                {
                    foreach (object obj in myDataGrid.Columns)
                    {
                        DataGridTextColumn obj2 = obj as DataGridTextColumn;
                        if (obj2 != null)
                        {
                            // When the first subscribed symbol contains "TC.S.", the BeginDate and
                            // EndDate columns stay collapsed whatever the dialog chose.
                            if (m_subSymbolList.Count > 0 && m_subSymbolList[0].Contains("TC.S."))
                            {
                                if (obj2.SortMemberPath == "BeginDate" || obj2.SortMemberPath == "EndDate")
                                {
                                    obj2.Visibility = System.Windows.Visibility.Collapsed;
                                    continue;
                                }
                            }

                            foreach (ColumnData colInfo in ColumnSettingWindow.colDatas)
                            {
                                if (obj2.Header.ToString() == colInfo.Name)
                                {
                                    obj2.Visibility = colInfo.Check ? Visibility.Visible : Visibility.Collapsed;
                                    break;
                                }
                                else if (obj2.Header.ToString() == "" && colInfo.Name == I4Framework.Func.GetResource("Quote.k19", "K-Bar").ToString())
                                {
                                    obj2.Visibility = colInfo.Check ? Visibility.Visible : Visibility.Collapsed;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            DataGridTemplateColumn obj3 = obj as DataGridTemplateColumn;
                            if (obj3 != null)
                            {
                                foreach (ColumnData colInfo in ColumnSettingWindow.colDatas)
                                {
                                    if (obj3.Header.ToString() == colInfo.Name)
                                    {
                                        obj3.Visibility = colInfo.Check ? Visibility.Visible : Visibility.Collapsed;
                                        break;
                                    }
                                    else if (obj3.Header.ToString() == "" && colInfo.Name == I4Framework.Func.GetResource("Quote.k19", "K-Bar").ToString())
                                    {
                                        obj3.Visibility = colInfo.Check ? Visibility.Visible : Visibility.Collapsed;
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    SaveColumnSetting();
                }
            }
            catch (Exception ex)
            {
                I4Framework.Func.SystemLogger(I4Framework.Define.LogStatus.WARN, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Reapplies colDatas to the columns, then stores one visibility flag and one DisplayIndex
        /// for each text or template column, in Columns order. Other column kinds are left out of
        /// both lists. The same routine runs after a column reorder, after the settings dialog and
        /// on the ChangeColumnShowHide message.
        /// </summary>
        private void SaveColumnSetting()
        {
            try
            {
                //兩個DataGrid同時對一個Column ReOrder，會讓設定被抵銷，修正如下
                foreach (object obj in myDataGrid.Columns)
                {
                    DataGridTextColumn obj2 = obj as DataGridTextColumn;
                    if (obj2 != null)
                    {
                        foreach (ColumnData colInfo in ColumnSettingWindow.colDatas)
                        {
                            if (obj2.Header.ToString() == colInfo.Name)
                            {
                                obj2.Visibility = colInfo.Check ? Visibility.Visible : Visibility.Collapsed;
                                break;
                            }
                            else if (obj2.Header.ToString() == "" && colInfo.Name == I4Framework.Func.GetResource("Quote.k19", "K-Bar").ToString())
                            {
                                obj2.Visibility = colInfo.Check ? Visibility.Visible : Visibility.Collapsed;
                                break;
                            }
                        }
                    }
                    else
                    {
                        DataGridTemplateColumn obj3 = obj as DataGridTemplateColumn;
                        if (obj3 != null)
                        {
                            foreach (ColumnData colInfo in ColumnSettingWindow.colDatas)
                            {
                                if (obj3.Header.ToString() == colInfo.Name)
                                {
                                    obj3.Visibility = colInfo.Check ? Visibility.Visible : Visibility.Collapsed;
                                    break;
                                }
                                else if (obj3.Header.ToString() == "" && colInfo.Name == I4Framework.Func.GetResource("Quote.k19", "K-Bar").ToString())
                                {
                                    obj3.Visibility = colInfo.Check ? Visibility.Visible : Visibility.Collapsed;
                                    break;
                                }
                            }
                        }
                    }
                }

                List<int> columnOrder = new List<int>();
                List<int> columnDisplayIndex = new List<int>();
                string vis = I4Framework.Func.GetAppCommonProperty("ColumnVisible", "").ToString();
                // When ColumnVisible is still blank, the method returns before writing anything; a
                // value must already be stored before either property is saved.
                if (string.IsNullOrWhiteSpace(vis))
                    return;

                string[] visArr = vis.Split(',');
                int newcol = 0;
                foreach (object obj in myDataGrid.Columns)
                {
                    DataGridTextColumn obj2 = obj as DataGridTextColumn;
                    if (obj2 != null)
                    {
                        // In "TC.S." mode, BeginDate and EndDate store the flag previously saved
                        // at the same position, not their forced collapsed state, so the forced
                        // hide does not overwrite the user's stored choice.
                        if (m_subSymbolList.Count > 0 && m_subSymbolList[0].Contains("TC.S."))
                        {
                            if (obj2.SortMemberPath == "BeginDate" || obj2.SortMemberPath == "EndDate")
                            {
                                 columnOrder.Add(Convert.ToInt32(visArr[newcol]));
                                 columnDisplayIndex.Add(obj2.DisplayIndex);
                                 newcol++;
                                continue;
                            }
                        }
                        columnOrder.Add(obj2.Visibility == System.Windows.Visibility.Visible ? 1 : 0);
                        columnDisplayIndex.Add(obj2.DisplayIndex);
                        newcol++;
                    }
                    else
                    {
                        DataGridTemplateColumn obj3 = obj as DataGridTemplateColumn;
                        if (obj3 != null)
                        {
                            columnOrder.Add(obj3.Visibility == System.Windows.Visibility.Visible ? 1 : 0);
                            columnDisplayIndex.Add(obj3.DisplayIndex);
                            newcol++;
                        }
                    }
                }

                // Example: three columns that are visible, hidden and visible, shown at display
                // positions 0, 2 and 1, are saved as ColumnVisible "1,0,1" and ColumnOrder
                // "0,2,1".
                I4Framework.Func.SetAppCommonProperty("ColumnVisible", string.Join(",", columnOrder.ToArray()), false);
                I4Framework.Func.SetAppCommonProperty("ColumnOrder", string.Join(",", columnDisplayIndex.ToArray()), false);

            }
            catch (Exception ex)
            {
                I4Framework.Func.SystemLogger(I4Framework.Define.LogStatus.WARN, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Applies the stored visibility, or per-symbol defaults when nothing is stored, and then
        /// the stored display order. SubList calls it twice: first while m_subSymbolList still
        /// holds the previous symbols, and again from the queued row build once it holds the new
        /// ones. Any parse or index error is logged, leaving the columns partly restored.
        /// </summary>
        private void RestoreColumnSetting()
        {
            try
            {
                string vis = I4Framework.Func.GetAppCommonProperty("ColumnVisible","").ToString();
                string idx = I4Framework.Func.GetAppCommonProperty("ColumnOrder","").ToString();

                if (vis != "")
                {
                    string[] visArr = vis.Split(',');
                    List<string> visList = new List<string>(visArr);
                    //為應對Rho Vega新增欄位後若未設定導致設定失敗所做之處理
                    if (visList.Count < myDataGrid.Columns.Count)
                    {
                        for (int i = 1; i <= myDataGrid.Columns.Count - visArr.Length; i++)
                        {
                            visList.Add("0");
                            idx += "," + (visArr.Length - 1 + i);
                        }
                    }

                    foreach (object obj in myDataGrid.Columns)
                    {
                        DataGridTextColumn obj2 = obj as DataGridTextColumn;
                        if (obj2 != null)
                        {
                            int index = myDataGrid.Columns.IndexOf(obj2);
                            if (m_subSymbolList.Count > 0 && m_subSymbolList[0].Contains("TC.S."))
                            {
                                if (obj2.SortMemberPath == "BeginDate" || obj2.SortMemberPath == "EndDate")
                                {
                                    obj2.Visibility = System.Windows.Visibility.Collapsed;
                                    continue;
                                }
                            }
                            if (visList.Count > index)
                            {
                                if (visList[index] == "0")
                                    obj2.Visibility = System.Windows.Visibility.Collapsed;
                                else
                                    obj2.Visibility = System.Windows.Visibility.Visible;
                            }

                            // Column 1 is collapsed whenever the first subscribed symbol lacks
                            // "TC.S.", whatever the stored flag says.
                            if (index == 1 && m_subSymbolList.Count > 0 && !m_subSymbolList[0].Contains("TC.S."))
                            {
                                obj2.Visibility = System.Windows.Visibility.Collapsed;
                            }
                        }
                        else
                        {
                            DataGridTemplateColumn obj3 = obj as DataGridTemplateColumn;
                            if (obj3 != null)
                            {
                                int index = myDataGrid.Columns.IndexOf(obj3);
                                if (visList.Count > index)
                                {
                                    obj3.Visibility = visList[index] == "0" ? Visibility.Collapsed : Visibility.Visible;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Defaults when nothing is stored: these rules apply only once at least one
                    // symbol is subscribed, and they are decided by the first symbol. "TC.S."
                    // symbols hide BeginDate and EndDate and show Exchange; "TC.F." symbols hide
                    // Exchange; non-"TC.S." symbols show EndDate. Column 1 is shown only for
                    // "TC.S.".
                    foreach (System.Windows.Controls.DataGridColumn obj in myDataGrid.Columns)
                    {
                        DataGridTextColumn obj2 = obj as DataGridTextColumn;
                        int index = myDataGrid.Columns.IndexOf(obj2);
                        if (obj2 != null && m_subSymbolList.Count > 0)
                        {
                            
                            if (m_subSymbolList[0].Contains("TC.S."))
                            {
                                if (obj2.SortMemberPath == "BeginDate" || obj2.SortMemberPath == "EndDate")
                                {
                                    obj2.Visibility = System.Windows.Visibility.Collapsed;
                                    continue;
                                }

                                if (obj2.SortMemberPath == "Exchange")
                                {
                                    obj2.Visibility = System.Windows.Visibility.Visible;
                                    continue;
                                }
                            }
                            else
                            {
                                if (obj2.SortMemberPath == "Exchange" && m_subSymbolList[0].Contains("TC.F."))
                                {
                                    obj2.Visibility = System.Windows.Visibility.Collapsed;
                                    continue;
                                }

                                if (obj2.SortMemberPath == "EndDate")
                                {
                                    obj2.Visibility = System.Windows.Visibility.Visible;
                                    continue;
                                }
                            }

                            if (index == 1)
                            {
                                if (m_subSymbolList.Count > 0 && m_subSymbolList[0].Contains("TC.S."))
                                {
                                    obj2.Visibility = System.Windows.Visibility.Visible;
                                }
                                else
                                {
                                    obj2.Visibility = System.Windows.Visibility.Collapsed;
                                }
                            }
                        }
                    }
                }


                // The stored string gives each column's DisplayIndex in Columns order; the first
                // loop inverts it into "column at each display position", and the second applies
                // it position by position. For example, "2,0,1" yields column 1 at position 0,
                // column 2 at position 1 and column 0 at position 2.
                if (idx != "")
                {
                    string[] idxArr = idx.Split(',');
                    int[] columnDisplayIndex = new int[idxArr.Length];
                    for (int i = 0; i < idxArr.Length; i++)
                    {
                        columnDisplayIndex[int.Parse(idxArr[i])] = i;
                    }
                    for (int i = 0; i < columnDisplayIndex.Length; i++)
                    {
                        myDataGrid.Columns[columnDisplayIndex[i]].DisplayIndex = i;
                    }
                }
            }
            catch (Exception ex)
            {
                I4Framework.Func.SystemLogger(I4Framework.Define.LogStatus.WARN, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Overwrites the custom product file with the given lines, one per line, in the
        /// "symbol:name" form that SubCustomProduct reads back.
        /// </summary>
        private void SaveCustomProduct(List<string> symbol_name_list)
        {
            string filename = I4Framework.Prop.AppUsersRootPath + "ProductSelector.custom.txt";

            if (filename == "")
                return;

            System.IO.StreamWriter outfile = new System.IO.StreamWriter(filename);

            foreach (string text in symbol_name_list)
            {
                outfile.WriteLine(text);
            }

            outfile.Close();
        }

        /// <summary>
        /// Sends an AlertSetting request for the row in the button's Tag, with CallPut and
        /// StrikePrice left empty.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Data item = (sender as Button).Tag as Data;
            DataObject o = new DataObject();
            o.SecurityType = Convert.ToString(item.Security_Type);
            o.Security = item.Security;
            o.SecurityName = item.C1;
            o.Month = item.Month;
            o.CallPut = String.Empty;
            o.StrikePrice = String.Empty;
            o.Exchange = item.Exchange;
            o.Symbol = item.Symbol;
            I4Framework.Func.SendMessage(this, I4Framework.Define.MessageType.Request, o, "AlertSetting");
        }

        #region Drag/Drop/Copy/Paste
        /// <summary>
        /// Records where the press happened and which row lies under it, so that PreviewMouseMove
        /// can tell a drag from a click.
        /// </summary>
        private void DataGrid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            startPoint = e.GetPosition(null);
            rowobj = I4Framework.Utilities.TreeHelper.TryFindFromPoint<DataGridRow>((UIElement)sender, e.GetPosition(myDataGrid));
        }

        /// <summary>
        /// A drag starts only when the left button is held, the pointer has moved beyond the system
        /// minimum drag distance on either axis, and a row was under the original press. The
        /// payload is the row object under the "AddToPanel" format, and a preview control filled
        /// from the row becomes the drag cursor.
        /// </summary>
        private void DataGrid_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                if (rowobj != null)
                    rowobj = null;
                return;
            }
            System.Windows.Point mousePos = e.GetPosition(null);
            Vector diff = startPoint - mousePos;

            if (isDragging == false)
            {
                if (Math.Abs(diff.X) >
                    SystemParameters.MinimumHorizontalDragDistance ||
                    Math.Abs(diff.Y) >
                    SystemParameters.MinimumVerticalDragDistance)
                {
                    System.Windows.Controls.DataGridRow rowObj = rowobj;
                    if (rowObj != null)
                    {
                        isDragging = true;

                        DraggedItem = (Data)rowObj.Item;

                        //==============================
                        //在此利用事件和設定滑鼠cursor影像的方式
                        //讓drag時滑鼠cursor變成香到自訂控制項
                        //==============================
                        System.Windows.DataObject data = new System.Windows.DataObject();
                        data.SetData("AddToPanel", DraggedItem);
                        UserControl7 floater = new UserControl7(true);
                        floater.Width = 175;
                        floater.Height = 128;
                        floater.idLabel.Text = DraggedItem.C0;
                        floater.nameLabel.Text = DraggedItem.C1;
                        floater.timeLabel.Text = DraggedItem.C9;
                        floater.text_price.Text = DraggedItem.C4;
                        floater.text_percent.Text = string.Format("({0})", DraggedItem.C6);
                        floater.text_change.Text = DraggedItem.C5;
                        floater.text_volume.Text = string.Format("Vol: {0}", DraggedItem.C7);
                        floater.CD.BidPrice1 = DraggedItem.C2;
                        floater.CD.AskPrice1 = DraggedItem.C3;
                        floater.CD.BidVolume = string.Format("Vol: {0}", DraggedItem.BidVolume);
                        floater.CD.AskVolume = string.Format("Vol: {0}", DraggedItem.AskVolume);

                        // A price containing "/" is split at its first space: the part after the
                        // space goes to BidPrice2 and the part before it stays in BidPrice1. For
                        // example, "100 1/4" splits into "100" and "1/4". The ask price is split
                        // the same way.
                        if (floater.CD.BidPrice1.Contains("/"))
                        {
                            floater.CD.BidPrice2 = floater.CD.BidPrice1.Substring(floater.CD.BidPrice1.IndexOf(" ") + 1);
                            floater.CD.BidPrice1 = floater.CD.BidPrice1.Substring(0, floater.CD.BidPrice1.IndexOf(" "));
                        }
                        if (floater.CD.AskPrice1.Contains("/"))
                        {
                            floater.CD.AskPrice2 = floater.CD.AskPrice1.Substring(floater.CD.AskPrice1.IndexOf(" ") + 1);
                            floater.CD.AskPrice1 = floater.CD.AskPrice1.Substring(0, floater.CD.AskPrice1.IndexOf(" "));
                        }
                        // The preview background follows the arrow in the change text: the Red
                        // brush resource for ▲, Green for ▼ and Gray when neither appears.
                        if (floater.text_change.Text.Contains("▲"))
                        {
                            floater.backBorder.Background = I4Framework.Func.GetResource("CustomBorderBackgroundRedBrush") as SolidColorBrush;
                        }
                        else if (floater.text_change.Text.Contains("▼"))
                        {
                            floater.backBorder.Background = I4Framework.Func.GetResource("CustomBorderBackgroundGreenBrush") as SolidColorBrush;
                        }
                        else
                        {
                            floater.backBorder.Background = I4Framework.Func.GetResource("CustomBorderBackgroundGrayBrush") as SolidColorBrush;
                        }
                        floater.tempRec.Visibility = Visibility.Hidden;
                        floater.tempLabel.Visibility = Visibility.Hidden;

                        cursor_self = I4Framework.Utilities.CursorHelper.CreateCursor(floater, 0, 0, 96, 96);
                        GiveFeedbackEventHandler handler = new GiveFeedbackEventHandler(DragSource_GiveFeedback);
                        this.GiveFeedback += handler;
                        // DoDragDrop blocks until the drop or cancel. Only after it returns are
                        // isDragging cleared and the feedback handler removed, so the custom
                        // cursor applies only during this drag.
                        DragDrop.DoDragDrop(this, data, DragDropEffects.Copy);

                        isDragging = false;
                        this.GiveFeedback -= handler;
                    }
                }
            }
        }

        /// <summary>
        /// Marking the event handled stops WPF from replacing the preview cursor with its default
        /// drag cursors.
        /// </summary>
        private void DragSource_GiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            //設定cursor影像
            try
            {
                Mouse.SetCursor(cursor_self);
                e.Handled = true;
            }
            catch (Exception ex)
            {
                I4Framework.Func.SystemLogger(I4Framework.Define.LogStatus.WARN, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }
        #endregion

        /// <summary>
        /// Depth-first search of the visual tree that returns the first ScrollViewer found, or null
        /// when there is none, for example before the grid's template has been applied.
        /// </summary>
        private static ScrollViewer GetScrollbar(DependencyObject dep)
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(dep); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(dep, i);

                if (child != null && child is ScrollViewer)
                {
                    return child as ScrollViewer;
                }
                else
                {
                    ScrollViewer sub = GetScrollbar(child);

                    if (sub != null)
                        return sub;
                }
            }
            return null;
        }

        /// <summary>
        /// Queued at Normal priority; when it runs, it selects the first item in the grid's current
        /// Items whose symbol matches exactly and scrolls it into view. With no match, the
        /// selection is left as it was; an empty target does nothing.
        /// </summary>
        public void SelectSymbol(string targetSymbol)
        {
            if (targetSymbol != "")
            {
                Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                (ThreadStart)delegate()
                {
                    foreach (Data item in myDataGrid.Items)
                    {
                        if (item.Symbol == targetSymbol)
                        {
                            myDataGrid.SelectedItem = item;
                            myDataGrid.ScrollIntoView(item);
                            break;
                        }
                    }
                });
            }
        }
        
        /// <summary>
        /// With isNew true, entries are "symbol,name": the old subscriptions are dropped and the
        /// stored symbol and name lists are rebuilt. With isNew false, entries are bare symbols and
        /// names come from m_allNameList by position, which is how the reconnect path rebuilds rows
        /// from m_allSymbolList itself. The dispatcher work runs in priority order: the label
        /// update and the row clear (Normal), then the row build (Input), then one subscription per
        /// symbol (Background).
        /// </summary>
        public void SubList(List<string> subIDList, string classname="", bool isNew = true, string targetSymbol="")
        {
            // 新開面板需重新設定分隔線位置
            RestoreColumnSetting();

            if (!string.IsNullOrWhiteSpace(classname))
                ClassName = classname;

            Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                (ThreadStart)delegate()
                {
                    // The label is only hidden here, and only for a non-empty list; callers decide
                    // when to show it.
                    if (subIDList.Count > 0)
                        label.Visibility = Visibility.Collapsed;

                });

            try
            {
                if (isNew)
                {
                    // remove old
                    foreach (string symbol in m_subSymbolList)
                    {
                        DoUnSubSymbol(symbol);
                    }

                    m_allSymbolList.Clear();
                    m_allNameList.Clear();
                }

                // Cleared for both modes; the row build adds each symbol back as its row is
                // created.
                m_subSymbolList.Clear();

                Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                (ThreadStart)delegate()
                {
                    data.Clear();
                    
                    //retrieve the vertical scroll
                    ScrollViewer verticalScrollBar = UserControl1.GetScrollbar(myDataGrid);
                    if (verticalScrollBar != null)
                        verticalScrollBar.ScrollToHome();
                });

                Dispatcher.BeginInvoke(DispatcherPriority.Input,
                (ThreadStart)delegate()
                {
                    try
                    {
                        for (int i = 0; i < subIDList.Count; i++)
                        {
                            string subID = subIDList[i];
                            string symbol = "";
                            string name = "";
                            if (isNew)
                            {
                                string[] array = subID.Split(',');
                                symbol = array[0];
                                if (array.Length > 1)
                                    name = array[1];

                                m_allSymbolList.Add(symbol);
                                m_allNameList.Add(name);
                            }
                            else
                            {
                                symbol = subID;
                                name = m_allNameList[i];
                            }
                                
                            string[] array3 = symbol.Split('.');
                            string str1 = "";
                            // The row's first text is dot parts 3 and 4 joined by a space, or part
                            // 3 alone for a four-part symbol. For example, "TC.F.TWF.MTX.201511"
                            // gives "MTX 201511", and a symbol with fewer than four parts gives
                            // "".
                            if (array3.Length > 4)
                                str1 = array3[3] + " " + array3[4];
                            else if (array3.Length > 3)
                                str1 = array3[3];
                            string str2 = name;
                            Data datatemp = new Data(str1, str2,
                                "", "", "", "", "", "", "", "",
                                 -1, "", "", "", Visibility.Hidden);

                             // Rows are marked " *" in C11 when ClassName is "HOT" or when the
                             // symbol equals the "HotMonth" value the API returns for it.
                             string startmonth = QuoteAPI.GetInstrumentInfo("HotMonth", symbol);
                            if (ClassName == "HOT" || symbol == startmonth)
                            {
                                datatemp.C1 = datatemp.C1;
                                datatemp.C11 = " *";
                            }

                            datatemp.dataobj = datatemp;
                            datatemp.Symbol = symbol;
                            datatemp.AlertVisibility = alert_symbol.Contains(symbol) ? Visibility.Visible : Visibility.Hidden;
                            m_subSymbolList.Add(symbol);
                            data.Add(datatemp);

                            // Each subscription is queued at Background priority, so it starts
                            // only after the rows are built, and DoSubSymbol then runs the API
                            // calls on their own thread.
                            Dispatcher.BeginInvoke(DispatcherPriority.Background,
                                (ThreadStart)delegate()
                                {
                                    DoSubSymbol(symbol);
                                });
                        }
                        // Runs again now that m_subSymbolList holds the new symbols, so the
                        // symbol-dependent column rules match the new list.
                        RestoreColumnSetting();

                        if (oldcolumn != null)
                        {
                            string temp = oldcolumn.Header.ToString();
                            oldcolumn.Header = oldcolumn.Header.ToString().Replace(@"▲", "").Replace(@"▼", "");
                        }

                        myDataGrid.UpdateLayout();
                    }
                    catch(Exception ex)
                    {
                        I4Framework.Func.SystemLogger(I4Framework.Define.LogStatus.WARN, this, ex.Message + Environment.NewLine + ex.StackTrace);
                    }
                });
                SelectSymbol(targetSymbol);
            }
            catch (Exception ex)
            {
                I4Framework.Func.SystemLogger(I4Framework.Define.LogStatus.WARN, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Only the first success message after a failure, or after startup, resubscribes, via
        /// SubList with isNew false over the stored symbols and names. This also sends any
        /// subscriptions that were skipped while QuoteAPI was still null.
        /// </summary>
        void QuoteAPI_OnCommandMsg(int MsgType, int MsgCode, string MsgString)
        {
            if(MsgType == 2)//伺服器訊息
            {
                if (MsgCode == 0)//連線失敗
                {
                    bConnected = false;
                }
                else if(MsgCode == 1)//連線成功
                {
                    if (!bConnected)
                    {
                        bConnected = true;
                        SubList(m_allSymbolList, "", false);
                    }
                }
            }
            else if (MsgType == 3)//Tick訊息
            {
                I4Framework.Func.SystemLogger(I4Framework.Define.LogStatus.DEBUG, this, MsgString);
            }
        }

        /// <summary>
        /// Only data type 1 is handled. Security type 1 is read as QuoteDataStock and type 2 as
        /// QuoteDataFuture; anything else is ignored, as are quotes with an empty Exchange or
        /// Security. Every row whose symbol matches is updated, and any exception is logged.
        /// </summary>
        private void QuoteAPI_OnQuoteData(int SecurityType, int DataType, object QuoteData)
        {
            try
            {
                if (DataType != 1)
                    return;

                if (SecurityType == 1)
                {
                    QuoteDataStock quote = (QuoteDataStock)QuoteData;
                    if (quote.Exchange == "" || quote.Security == "")
                        return;

                    string security = quote.Security;
                    string date = quote.TradeDate.ToString();
                    string time = "";
                    try
                    {
                        // TradeDate is read as yyyymmdd digits and FilledTime as an hhmmss
                        // integer; for example, 93005 yields 9, 30 and 5, formatted as "09:30:05".
                        // The time is taken as UTC and converted to local time, and any parse
                        // failure leaves it empty.
                        if (date.Length >= 8)
                            date = date.Substring(0, 4) + "/" + date.Substring(4, 2) + "/" + date.Substring(6, 2);
                        time = string.Format("{0:00}:{1:00}:{2:00}", quote.FilledTime / 10000 % 100, quote.FilledTime / 100 % 100, quote.FilledTime % 100);
                        DateTime utcTime = DateTime.SpecifyKind(DateTime.Parse(date + " " + time), DateTimeKind.Utc);
                        DateTime localTime = utcTime.ToLocalTime();
                        date = localTime.ToShortDateString();
                        time = localTime.TimeOfDay.ToString();
                    }
                    catch (Exception)
                    {
                        time = "";
                    }

                    string symbol = quote.Symbol;
                    string change = "";
                    // long.MinValue counts as no value. The sign picks ▼ or ▲, and the magnitude
                    // is formatted for the symbol by ConvertToDisplay.
                    if (quote.Change != long.MinValue)
                    {
                        if (quote.Change < 0)
                            change = string.Format("▼{0}", TCoreAPI.Util.ConvertToDisplay(symbol, Math.Abs(quote.Change)));
                        else if (quote.Change > 0)
                            change = string.Format("▲{0}", TCoreAPI.Util.ConvertToDisplay(symbol, quote.Change));
                    }

                    string percent = "0.00%";
                    // The percent is the change over the reference price times 100: a change of
                    // 150 on a reference of 10000 gives "1.50%". A zero reference gives "-", and a
                    // missing change or reference keeps "0.00%".
                    if (quote.Change != long.MinValue && quote.ReferencePrice != long.MinValue)
                    {
                        if (quote.ReferencePrice == 0)
                            percent = "-";
                        else
                            percent = string.Format("{0:0.00}%", (double)quote.Change / (double)quote.ReferencePrice * 100);
                    }

                    // Ten bid and ten ask levels are summed. The ratio is bid / (bid + ask), so
                    // 300 against 100 gives 0.75, and -1 when both sums are zero.
                    double bidVolume = quote.BidVolume + quote.BidVolume1 + quote.BidVolume2 + quote.BidVolume3 + quote.BidVolume4 + quote.BidVolume5 + quote.BidVolume6 + quote.BidVolume7 + quote.BidVolume8 + quote.BidVolume9;
                    double askVolume = quote.AskVolume + quote.AskVolume1 + quote.AskVolume2 + quote.AskVolume3 + quote.AskVolume4 + quote.AskVolume5 + quote.AskVolume6 + quote.AskVolume7 + quote.AskVolume8 + quote.AskVolume9;
                    double bidRatio = (bidVolume + askVolume == 0) ? -1 : bidVolume / (bidVolume + askVolume);
                    // For these two security codes the ratio is always -1, however much volume is
                    // quoted.
                    if (security == "1000" || security == "4000")
                        bidRatio = -1;

                    for (int i = 0; i < data.Count; i++)
                    {
                        if (data[i].Symbol != quote.Symbol)
                            continue;

                        Data item = data[i];
                        // A price of 0 or long.MinValue is shown as "".
                        item.C2 = (quote.Bid == 0 || quote.Bid == long.MinValue) ? "" : TCoreAPI.Util.ConvertToDisplay(symbol, quote.Bid);
                        item.C3 = (quote.Ask == 0 || quote.Ask == long.MinValue) ? "" : TCoreAPI.Util.ConvertToDisplay(symbol, quote.Ask);
                        item.C4 = (quote.TradingPrice == 0 || quote.TradingPrice == long.MinValue) ? "" : TCoreAPI.Util.ConvertToDisplay(symbol, quote.TradingPrice);
                        // A change of exactly 0 blanks both the change and the percent text.
                        item.C5 = quote.Change == 0 ? "" : change;
                        item.C6 = quote.Change == 0 ? "" : percent;
                        item.C7 = (quote.TradeQuantity > 0 && quote.TradeQuantity != long.MinValue) ? quote.TradeQuantity.ToString() : "";
                        item.C8 = (quote.TradeVolume > 0 && quote.TradeVolume != long.MinValue) ? quote.TradeVolume.ToString() : "";
                        item.C9 = time;
                        item.C10 = bidRatio;
                        item.SymbolCode = GetCopyString(quote.Symbol);
                        // This string is written only when opening, high, low and trading prices
                        // are all non-zero; otherwise the row keeps its previous value.
                        if (quote.OpeningPrice != 0 && quote.HighPrice != 0 && quote.LowPrice != 0 && quote.TradingPrice != 0)
                            item.K = string.Format("{0},{1},{2},{3}", quote.OpeningPrice, quote.HighPrice, quote.LowPrice, quote.TradingPrice);

                        item.Color_Bid = getColorType(1, quote.Bid, quote.ReferencePrice, quote.UpperLimitPrice, quote.LowerLimitPrice);
                        item.Color_Ask = getColorType(1, quote.Ask, quote.ReferencePrice, quote.UpperLimitPrice, quote.LowerLimitPrice);
                        item.Color_Trade = getColorType(1, quote.TradingPrice, quote.ReferencePrice, quote.UpperLimitPrice, quote.LowerLimitPrice);
                        // Type 2 passes FlagOfBuySell in the lower-limit slot, so the color comes
                        // from the buy/sell flag and not from a price comparison.
                        item.Color_TradeQuantity = getColorType(2, quote.TradingPrice, quote.ReferencePrice, quote.UpperLimitPrice, quote.FlagOfBuySell);
                        item.Color_Change = getColorType(0, quote.TradingPrice, quote.ReferencePrice, quote.UpperLimitPrice, quote.LowerLimitPrice);
                        item.Security_Type = quote.SecurityType;
                        item.Security = quote.Security;
                        item.Month = "";
                        item.Exchange = quote.Exchange;
                        item.Symbol = quote.Symbol;
                        item.BidVolume = quote.BidVolume.ToString();
                        item.AskVolume = quote.AskVolume.ToString();
                        item.OpeningPrice = TCoreAPI.Util.ConvertToDisplay(symbol, quote.OpeningPrice);
                        item.ReferencePrice = TCoreAPI.Util.ConvertToDisplay(symbol, quote.ReferencePrice);
                        item.HighPrice = TCoreAPI.Util.ConvertToDisplay(symbol, quote.HighPrice);
                        item.LowPrice = TCoreAPI.Util.ConvertToDisplay(symbol, quote.LowPrice);
                        item.UpperLimitPrice = TCoreAPI.Util.ConvertToDisplay(symbol, quote.UpperLimitPrice);
                        item.LowerLimitPrice = TCoreAPI.Util.ConvertToDisplay(symbol, quote.LowerLimitPrice);
                        item.SettlementPrice = "-";
                        item.YClosedPrice = TCoreAPI.Util.ConvertToDisplay(symbol, quote.YClosedPrice);
                        item.YTradeVolume = (quote.YTradeVolume > 0 && quote.YTradeVolume != long.MinValue) ? quote.YTradeVolume.ToString() : "";
                        item.OpenInterest = "-";
                        item.YOpenInterest = "-";
                        item.Color_OpeningPrice = getColorType(1, quote.OpeningPrice, quote.ReferencePrice, quote.UpperLimitPrice, quote.LowerLimitPrice);
                        item.Color_HighPrice = getColorType(1, quote.HighPrice, quote.ReferencePrice, quote.UpperLimitPrice, quote.LowerLimitPrice);
                        item.Color_LowPrice = getColorType(1, quote.LowPrice, quote.ReferencePrice, quote.UpperLimitPrice, quote.LowerLimitPrice);
                        item.Color_UpperLimitPrice = getColorType(1, quote.UpperLimitPrice, quote.ReferencePrice, quote.UpperLimitPrice, quote.LowerLimitPrice);
                        item.Color_LowerLimitPrice = getColorType(1, quote.LowerLimitPrice, quote.ReferencePrice, quote.UpperLimitPrice, quote.LowerLimitPrice);
                        item.Color_SettlementPrice = 0;
                        item.Color_YClosedPrice = getColorType(1, quote.YClosedPrice, quote.ReferencePrice, quote.UpperLimitPrice, quote.LowerLimitPrice);
                    }
                }
                else if (SecurityType == 2)
                {
                    QuoteDataFuture quote = (QuoteDataFuture)QuoteData;
                    if (quote.Exchange == "" || quote.Security == "")
                        return;

                    string date = quote.TradeDate.ToString();
                    string time = "";
                    try
                    {
                        if (date.Length >= 8)
                            date = date.Substring(0, 4) + "/" + date.Substring(4, 2) + "/" + date.Substring(6, 2);
                        time = string.Format("{0:00}:{1:00}:{2:00}", quote.FilledTime / 10000 % 100, quote.FilledTime / 100 % 100, quote.FilledTime % 100);
                        DateTime utcTime = DateTime.SpecifyKind(DateTime.Parse(date + " " + time), DateTimeKind.Utc);
                        DateTime localTime = utcTime.ToLocalTime();
                        date = localTime.ToShortDateString();
                        time = localTime.TimeOfDay.ToString();
                    }
                    catch (Exception)
                    {
                        time = "";
                    }

                    string symbol = quote.Symbol;
                    string change = "";
                    if (quote.Change != long.MinValue)
                    {
                        if (quote.Change < 0)
                            change = string.Format("▼{0}", TCoreAPI.Util.ConvertToDisplay(symbol, Math.Abs(quote.Change))).Replace("▼0 ", "▼");
                        else if (quote.Change > 0)
                            change = string.Format("▲{0}", TCoreAPI.Util.ConvertToDisplay(symbol, quote.Change)).Replace("▲0 ", "▲");
                    }

                    string percent = "0.00%";
                    if (quote.Change != long.MinValue && quote.ReferencePrice != long.MinValue)
                    {
                        if (quote.ReferencePrice == 0)
                            percent = "-";
                        else
                            percent = string.Format("{0:0.00}%", (double)quote.Change / (double)quote.ReferencePrice * 100);
                    }

                    double bidVolume = quote.BidVolume + quote.BidVolume1 + quote.BidVolume2 + quote.BidVolume3 + quote.BidVolume4 + quote.BidVolume5 + quote.BidVolume6 + quote.BidVolume7 + quote.BidVolume8 + quote.BidVolume9;
                    double askVolume = quote.AskVolume + quote.AskVolume1 + quote.AskVolume2 + quote.AskVolume3 + quote.AskVolume4 + quote.AskVolume5 + quote.AskVolume6 + quote.AskVolume7 + quote.AskVolume8 + quote.AskVolume9;
                    double bidRatio = (bidVolume + askVolume == 0) ? -1 : bidVolume / (bidVolume + askVolume);

                    for (int i = 0; i < data.Count; i++)
                    {
                        if (data[i].Symbol != quote.Symbol)
                            continue;

                        Data item = data[i];
                        item.C2 = (quote.BestBid == 0 || quote.BestBid == long.MinValue) ? "" : TCoreAPI.Util.ConvertToDisplay(symbol, quote.BestBid);
                        item.C3 = (quote.BestAsk == 0 || quote.BestAsk == long.MinValue) ? "" : TCoreAPI.Util.ConvertToDisplay(symbol, quote.BestAsk);
                        item.C4 = (quote.TradingPrice == 0 || quote.TradingPrice == long.MinValue) ? "" : TCoreAPI.Util.ConvertToDisplay(symbol, quote.TradingPrice);
                        item.C5 = quote.Change == 0 ? "" : change;
                        item.C6 = quote.Change == 0 ? "" : percent;
                        item.C7 = (quote.TradeQuantity > 0 && quote.TradeQuantity != long.MinValue) ? quote.TradeQuantity.ToString() : "";
                        item.C8 = (quote.TradeVolume > 0 && quote.TradeVolume != long.MinValue) ? quote.TradeVolume.ToString() : "";
                        item.C9 = time;
                        item.C10 = bidRatio;
                        item.SymbolCode = GetCopyString(quote.Symbol);
                        item.BeginDate = quote.BeginDate != 0 ? quote.BeginDate.ToString() : "";
                        item.EndDate = quote.EndDate != 0 ? quote.EndDate.ToString() : "";

                        // The first value of the K string is yesterday's close when it is
                        // non-zero, and the opening price only when the close is 0.
                        long openPrice = quote.YClosedPrice == 0 ? quote.OpeningPrice : quote.YClosedPrice;
                        if (openPrice != 0 && quote.HighPrice != 0 && quote.LowPrice != 0 && quote.TradingPrice != 0)
                            item.K = string.Format("{0},{1},{2},{3}", openPrice, quote.HighPrice, quote.LowPrice, quote.TradingPrice);

                        item.Color_Bid = getColorType(1, quote.BestBid, quote.ReferencePrice, quote.UpperLimitPrice, quote.LowerLimitPrice);
                        item.Color_Ask = getColorType(1, quote.BestAsk, quote.ReferencePrice, quote.UpperLimitPrice, quote.LowerLimitPrice);
                        item.Color_Trade = getColorType(1, quote.TradingPrice, quote.ReferencePrice, quote.UpperLimitPrice, quote.LowerLimitPrice);
                        item.Color_TradeQuantity = getColorType(2, quote.TradingPrice, quote.ReferencePrice, quote.UpperLimitPrice, quote.FlagOfBuySell);
                        item.Color_Change = getColorType(0, quote.TradingPrice, quote.ReferencePrice, quote.UpperLimitPrice, quote.LowerLimitPrice);
                        item.Security_Type = quote.SecurityType;
                        item.Security = quote.Security;
                        item.Month = quote.Month;
                        item.Exchange = quote.Exchange;
                        item.Symbol = quote.Symbol;
                        item.BidVolume = quote.BestBidVolume.ToString();
                        item.AskVolume = quote.BestAskVolume.ToString();
                        item.OpeningPrice = TCoreAPI.Util.ConvertToDisplay(symbol, quote.OpeningPrice);
                        item.ReferencePrice = TCoreAPI.Util.ConvertToDisplay(symbol, quote.ReferencePrice);
                        item.HighPrice = TCoreAPI.Util.ConvertToDisplay(symbol, quote.HighPrice);
                        item.LowPrice = TCoreAPI.Util.ConvertToDisplay(symbol, quote.LowPrice);
                        item.UpperLimitPrice = TCoreAPI.Util.ConvertToDisplay(symbol, quote.UpperLimitPrice);
                        item.LowerLimitPrice = TCoreAPI.Util.ConvertToDisplay(symbol, quote.LowerLimitPrice);
                        item.SettlementPrice = TCoreAPI.Util.ConvertToDisplay(symbol, quote.SettlementPrice);
                        item.YClosedPrice = TCoreAPI.Util.ConvertToDisplay(symbol, quote.YClosedPrice);
                        item.YTradeVolume = (quote.YTradeVolume > 0 && quote.YTradeVolume != long.MinValue) ? quote.YTradeVolume.ToString() : "";
                        item.OpenInterest = quote.OpenInterest.ToString();
                        item.YOpenInterest = quote.YOpenInterest.ToString();
                        item.Color_OpeningPrice = getColorType(1, quote.OpeningPrice, quote.ReferencePrice, quote.UpperLimitPrice, quote.LowerLimitPrice);
                        item.Color_HighPrice = getColorType(1, quote.HighPrice, quote.ReferencePrice, quote.UpperLimitPrice, quote.LowerLimitPrice);
                        item.Color_LowPrice = getColorType(1, quote.LowPrice, quote.ReferencePrice, quote.UpperLimitPrice, quote.LowerLimitPrice);
                        item.Color_UpperLimitPrice = getColorType(1, quote.UpperLimitPrice, quote.ReferencePrice, quote.UpperLimitPrice, quote.LowerLimitPrice);
                        item.Color_LowerLimitPrice = getColorType(1, quote.LowerLimitPrice, quote.ReferencePrice, quote.UpperLimitPrice, quote.LowerLimitPrice);
                        item.Color_SettlementPrice = getColorType(1, quote.SettlementPrice, quote.ReferencePrice, quote.UpperLimitPrice, quote.LowerLimitPrice);
                        item.Color_YClosedPrice = getColorType(1, quote.YClosedPrice, quote.ReferencePrice, quote.UpperLimitPrice, quote.LowerLimitPrice);
                    }
                }
            }
            catch (Exception ex)
            {
                I4Framework.Func.SystemLogger(I4Framework.Define.LogStatus.WARN, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Dispatches on the Group string. TQuoteMouseEvents starts a drag on behalf of another
        /// control; ChangeCustom replaces the custom products and resubscribes; UpdateAlertStatus
        /// updates the alert set and every row's icon; ChangeColumnShowHide saves the column
        /// setting.
        /// </summary>
        public void OnFrameworkMessageEx(object sender, I4Framework.Define.MessageType MsgType, object MsgData,
            object Group)
        {

            string group = Group.ToString();
            if (group == "TQuoteMouseEvents")
            {
                // Builds the same preview cursor as a row drag, but the payload goes under
                // "AddToPanelT" and the data comes from the message. After the drop, a "DragOver"
                // Response is sent.
                TQuote.TQuoteMouseEvents tqme = (TQuote.TQuoteMouseEvents)MsgData;
                System.Windows.DataObject o = new System.Windows.DataObject();
                o.SetData("AddToPanelT", tqme);

                //==============================
                //在此利用事件和設定滑鼠cursor影像的方式
                //讓drag時滑鼠cursor變成香到自訂控制項
                //==============================
                UserControl7 floater = new UserControl7(true);
                floater.Width = 175;
                floater.Height = 128;
                floater.nameLabel.Text = tqme.strName;
                floater.timeLabel.Text = tqme.strTime;
                floater.text_price.Text = tqme.strPrice;
                floater.text_percent.Text = string.Format("({0})", tqme.strPercent);
                floater.text_change.Text = tqme.strChange;
                floater.text_volume.Text = string.Format("Vol: {0}", tqme.strVolume);
                floater.CD.BidPrice1 = tqme.strBidPrice;
                floater.CD.AskPrice1 = tqme.strAskPrice;
                floater.CD.BidVolume = string.Format("Vol: {0}", tqme.nBidVol);
                floater.CD.AskVolume = string.Format("Vol: {0}", tqme.nAskVol);

                if (floater.CD.BidPrice1.Contains("/"))
                {
                    floater.CD.BidPrice2 = floater.CD.BidPrice1.Substring(floater.CD.BidPrice1.IndexOf(" ") + 1);
                    floater.CD.BidPrice1 = floater.CD.BidPrice1.Substring(0, floater.CD.BidPrice1.IndexOf(" "));
                }
                if (floater.CD.AskPrice1.Contains("/"))
                {
                    floater.CD.AskPrice2 = floater.CD.AskPrice1.Substring(floater.CD.AskPrice1.IndexOf(" ") + 1);
                    floater.CD.AskPrice1 = floater.CD.AskPrice1.Substring(0, floater.CD.AskPrice1.IndexOf(" "));
                }
                if (floater.text_change.Text.Contains("▲"))
                {
                    floater.backBorder.Background = I4Framework.Func.GetResource("CustomBorderBackgroundRedBrush") as SolidColorBrush;
                }
                else if (floater.text_change.Text.Contains("▼"))
                {
                    floater.backBorder.Background = I4Framework.Func.GetResource("CustomBorderBackgroundGreenBrush") as SolidColorBrush;
                }
                else
                {
                    floater.backBorder.Background = I4Framework.Func.GetResource("CustomBorderBackgroundGrayBrush") as SolidColorBrush;
                }
                floater.tempRec.Visibility = Visibility.Hidden;
                floater.tempLabel.Visibility = Visibility.Hidden;

                cursor_self = I4Framework.Utilities.CursorHelper.CreateCursor(floater, 0, 0, 96, 96);
                GiveFeedbackEventHandler handler = new GiveFeedbackEventHandler(DragSource_GiveFeedback);
                this.GiveFeedback += handler;
                DragDrop.DoDragDrop(this, o, DragDropEffects.Copy);
                I4Framework.Func.SendMessage(this, I4Framework.Define.MessageType.Response, "", "DragOver");

                this.GiveFeedback -= handler;
            }
            else if (group == "ChangeCustom")
            {
                // Copies the selector's static list instead of keeping a reference to it, then
                // subscribes the "symbol,name" entries carried in MsgData through SubList.
                custom_list.Clear();
                foreach (ProductSelector.Data subdata in ProductSelector.MainWindow.custom_list)
                {
                    custom_list.Add(subdata);
                }
                List<string> new_list = MsgData as List<string>;
                SubList(new_list);

                if (new_list.Count > 0)
                    label.Visibility = Visibility.Collapsed;
                else
                    label.Visibility = Visibility.Visible;
            }
            else if (group == "UpdateAlertStatus")
            {
                if (MsgType != I4Framework.Define.MessageType.OnFrameworkMessageEx)
                    return;

                // Expects at least four entries: index 2 is the symbol and index 3 the status.
                // Status 2 adds the symbol to the alert set and any other value removes it. Every
                // row's icon is then reset from the set.
                string[] sym = MsgData as string[];
                if (sym == null || sym.GetLength(0) < 4)
                    return;
                string symbol = sym[2];
                if (Convert.ToInt32(sym[3]) == 2)
                {
                    if (!alert_symbol.Contains(symbol))
                        alert_symbol.Add(symbol);
                }
                else
                {
                    if (alert_symbol.Contains(symbol))
                        alert_symbol.Remove(symbol);
                }

                foreach(Data item in data)
                {
                    if (alert_symbol.Contains(item.Symbol))
                        item.AlertVisibility = Visibility.Visible;
                    else
                        item.AlertVisibility = Visibility.Hidden;
                }
            }
            else if (group == "ChangeColumnShowHide")
            {
                SaveColumnSetting();
            }
        }

        /// <summary>
        /// Handles sorting itself: it marks the event handled, builds a new ordered collection with
        /// SemiNumericComparer and rebinds ItemsSource to it. Example: a first click on C4 sorts
        /// descending and appends ▼; a second click sorts ascending with ▲. A SortMemberPath
        /// missing from both switches still toggles the arrow but leaves the row order unchanged.
        /// </summary>
        private void DataGrid_Sorting(object sender, DataGridSortingEventArgs e)
        {
            if (sortcolum != e.Column.SortMemberPath)
            {
                sort = false;
            }

            sortcolum = e.Column.SortMemberPath;

            SemiNumericComparer dirComparer = new SemiNumericComparer();

            DataGridColumn datecolumn = e.Column;
            e.Handled = true;
            if (oldcolumn != null)
            {
                string temp = oldcolumn.Header.ToString();
                oldcolumn.Header = oldcolumn.Header.ToString().Replace(@"▲", "").Replace(@"▼", "");
            }

            if (sort)
            {
                // The header becomes a string with the arrow appended; the next sort or SubList
                // strips the arrow by text replacement.
                datecolumn.Header = datecolumn.Header + @"▲";

                switch (sortcolum)
                {
                    case "C0": 
                        data = new ObservableCollection<Data>(data.OrderBy(x => x.C0, dirComparer)); break;
                    case "C1":
                        data = new ObservableCollection<Data>(data.OrderBy(x => x.C1, dirComparer)); break;
                    case "C2":
                        data = new ObservableCollection<Data>(data.OrderBy(x => x.C2, dirComparer)); break;
                    case "C3":
                        data = new ObservableCollection<Data>(data.OrderBy(x => x.C3, dirComparer)); break;
                    case "C4":
                        data = new ObservableCollection<Data>(data.OrderBy(x => x.C4, dirComparer)); break;
                    case "C5":
                        data = new ObservableCollection<Data>(data.OrderBy(x => x.C5, dirComparer)); break;
                    case "C6":
                        data = new ObservableCollection<Data>(data.OrderBy(x => x.C6, dirComparer)); break;
                    case "C7":
                        data = new ObservableCollection<Data>(data.OrderBy(x => x.C7, dirComparer)); break;
                    case "C8":
                        data = new ObservableCollection<Data>(data.OrderBy(x => x.C8, dirComparer)); break;
                    case "C9":
                        data = new ObservableCollection<Data>(data.OrderBy(x => x.C9, dirComparer)); break;
                    case "BidVolume":
                        data = new ObservableCollection<Data>(data.OrderBy(x => x.BidVolume, dirComparer)); break;
                    case "AskVolume":
                        data = new ObservableCollection<Data>(data.OrderBy(x => x.AskVolume, dirComparer)); break;
                    case "OpeningPrice":
                        data = new ObservableCollection<Data>(data.OrderBy(x => x.OpeningPrice, dirComparer)); break;
                    case "ReferencePrice":
                        data = new ObservableCollection<Data>(data.OrderBy(x => x.ReferencePrice, dirComparer)); break;
                    case "HighPrice":
                        data = new ObservableCollection<Data>(data.OrderBy(x => x.HighPrice, dirComparer)); break;
                    case "LowPrice":
                        data = new ObservableCollection<Data>(data.OrderBy(x => x.LowPrice, dirComparer)); break;
                    case "UpperLimitPrice":
                        data = new ObservableCollection<Data>(data.OrderBy(x => x.UpperLimitPrice, dirComparer)); break;
                    case "LowerLimitPrice":
                        data = new ObservableCollection<Data>(data.OrderBy(x => x.LowerLimitPrice, dirComparer)); break;
                    case "SettlementPrice":
                        data = new ObservableCollection<Data>(data.OrderBy(x => x.SettlementPrice, dirComparer)); break;
                    case "YClosedPrice":
                        data = new ObservableCollection<Data>(data.OrderBy(x => x.YClosedPrice, dirComparer)); break;
                    case "YTradeVolume":
                        data = new ObservableCollection<Data>(data.OrderBy(x => x.YTradeVolume, dirComparer)); break;
                    case "OpenInterest":
                        data = new ObservableCollection<Data>(data.OrderBy(x => x.OpenInterest, dirComparer)); break;
                    case "YOpenInterest":
                        data = new ObservableCollection<Data>(data.OrderBy(x => x.YOpenInterest, dirComparer)); break;
                    case "SymbolCode":
                        data = new ObservableCollection<Data>(data.OrderBy(x => x.SymbolCode, dirComparer)); break;
                    case "BeginDate":
                        data = new ObservableCollection<Data>(data.OrderBy(x => x.BeginDate, dirComparer)); break;
                    case "EndDate":
                        data = new ObservableCollection<Data>(data.OrderBy(x => x.EndDate, dirComparer)); break;
                }
            }
            else
            {
                datecolumn.Header = datecolumn.Header + @"▼";
                switch (sortcolum)
                {
                    case "C0":
                        data = new ObservableCollection<Data>(data.OrderByDescending(x => x.C0, dirComparer)); break;
                    case "C1":
                        data = new ObservableCollection<Data>(data.OrderByDescending(x => x.C1, dirComparer)); break;
                    case "C2":
                        data = new ObservableCollection<Data>(data.OrderByDescending(x => x.C2, dirComparer)); break;
                    case "C3":
                        data = new ObservableCollection<Data>(data.OrderByDescending(x => x.C3, dirComparer)); break;
                    case "C4":
                        data = new ObservableCollection<Data>(data.OrderByDescending(x => x.C4, dirComparer)); break;
                    case "C5":
                        data = new ObservableCollection<Data>(data.OrderByDescending(x => x.C5, dirComparer)); break;
                    case "C6":
                        data = new ObservableCollection<Data>(data.OrderByDescending(x => x.C6, dirComparer)); break;
                    case "C7":
                        data = new ObservableCollection<Data>(data.OrderByDescending(x => x.C7, dirComparer)); break;
                    case "C8":
                        data = new ObservableCollection<Data>(data.OrderByDescending(x => x.C8, dirComparer)); break;
                    case "C9":
                        data = new ObservableCollection<Data>(data.OrderByDescending(x => x.C9, dirComparer)); break;
                    case "BidVolume":
                        data = new ObservableCollection<Data>(data.OrderByDescending(x => x.BidVolume, dirComparer)); break;
                    case "AskVolume":
                        data = new ObservableCollection<Data>(data.OrderByDescending(x => x.AskVolume, dirComparer)); break;
                    case "OpeningPrice":
                        data = new ObservableCollection<Data>(data.OrderByDescending(x => x.OpeningPrice, dirComparer)); break;
                    case "ReferencePrice":
                        data = new ObservableCollection<Data>(data.OrderByDescending(x => x.ReferencePrice, dirComparer)); break;
                    case "HighPrice":
                        data = new ObservableCollection<Data>(data.OrderByDescending(x => x.HighPrice, dirComparer)); break;
                    case "LowPrice":
                        data = new ObservableCollection<Data>(data.OrderByDescending(x => x.LowPrice, dirComparer)); break;
                    case "UpperLimitPrice":
                        data = new ObservableCollection<Data>(data.OrderByDescending(x => x.UpperLimitPrice, dirComparer)); break;
                    case "LowerLimitPrice":
                        data = new ObservableCollection<Data>(data.OrderByDescending(x => x.LowerLimitPrice, dirComparer)); break;
                    case "SettlementPrice":
                        data = new ObservableCollection<Data>(data.OrderByDescending(x => x.SettlementPrice, dirComparer)); break;
                    case "YClosedPrice":
                        data = new ObservableCollection<Data>(data.OrderByDescending(x => x.YClosedPrice, dirComparer)); break;
                    case "YTradeVolume":
                        data = new ObservableCollection<Data>(data.OrderByDescending(x => x.YTradeVolume, dirComparer)); break;
                    case "OpenInterest":
                        data = new ObservableCollection<Data>(data.OrderByDescending(x => x.OpenInterest, dirComparer)); break;
                    case "YOpenInterest":
                        data = new ObservableCollection<Data>(data.OrderByDescending(x => x.YOpenInterest, dirComparer)); break;
                    case "SymbolCode":
                        data = new ObservableCollection<Data>(data.OrderByDescending(x => x.SymbolCode, dirComparer)); break;
                    case "BeginDate":
                        data = new ObservableCollection<Data>(data.OrderByDescending(x => x.BeginDate, dirComparer)); break;
                    case "EndDate":
                        data = new ObservableCollection<Data>(data.OrderByDescending(x => x.EndDate, dirComparer)); break;
                }
            }
            oldcolumn = datecolumn;
            sort = !sort;
            myDataGrid.ItemsSource = data;
            myDataGrid.UpdateLayout();
        }

        /// <summary>
        /// Returns 0 for no color, 1 above the reference, 2 below it, 3 at or above the upper limit
        /// and 4 at or below the lower limit; for type 2, flag 2 gives 1 and flag 1 gives 2. When
        /// either limit is 0 or long.MinValue, types 1 and 2 fall back to the plain reference
        /// comparison. For example, with reference 100, upper 110 and lower 90, values 105, 110 and
        /// 90 give 1, 3 and 4.
        /// </summary>
        private int getColorType(int type, long value, 
                                    long reference, long upper, long lower)
        {
            //type= 0  漲跌 type =1  資訊
            //type = 2  flagofbuysell
            if (value == long.MinValue)
                return 0;

            if (upper == 0 || lower == 0 || upper == long.MinValue || lower == long.MinValue)
                type = 0;

            if (type == 0)
            {
                if (value == 0)//為0則不上色
                {
                    return 0;
                }
                else if (value == reference)
                {
                    return 0;
                }
                else if (value > reference)
                {
                    return 1;
                }
                else if (value < reference)
                {
                    return 2;
                }
            }
            else if (type == 1)
            {
                if (value == 0)//為0則不上色
                {
                    return 0;
                }
                else if (value == reference)
                {
                    return 0;
                }
                else if (value >= upper)
                    return 3;
                else if (value <= lower)
                    return 4;
                else if (value > reference)
                {
                    return 1;
                }
                else if (value < reference)
                {
                    return 2;
                }
            }
            else if (type == 2)
            {
                if (lower == 2)
                    return 1;
                if (lower == 1)
                    return 2;
            }
            return 0;
        }
        
        /// <summary>
        /// Broadcasts AlertLog with no data.
        /// </summary>
        private void Image_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            I4Framework.Func.SendMessage(this, I4Framework.Define.MessageType.Broadcast, null, "AlertLog");
        }

        /// <summary>
        /// Sends the selected symbol to the web monitor, or "" when no row has been selected.
        /// </summary>
        private void WebImage_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            I4Framework.Func.SendMessage(this, I4Framework.Define.MessageType.Request, SymbolName, "WebBrowser_QuoteMonitor");
        }

        private void myDataGrid_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
        }

        /// <summary>
        /// Each call starts its own thread for the quote and Greeks subscriptions, so a long list
        /// starts one thread per symbol.
        /// </summary>
        private void DoSubSymbol(string symbol)
        {
            if (symbol == "" || QuoteAPI == null)
                return;

            new Thread(new ThreadStart(() =>
                    {
                        TCoreAPI.Quote.SubSymbol(QuoteAPI, 1, symbol);
                        TCoreAPI.Quote.SubGreeks(QuoteAPI, symbol, "");
                    })).Start();
        }

        /// <summary>
        /// Unlike DoSubSymbol, the unsubscribe calls are queued at Background priority and run on
        /// the UI thread.
        /// </summary>
        private void DoUnSubSymbol(string symbol)
        {
            if (symbol == "" || QuoteAPI == null)
                return;
            Dispatcher.BeginInvoke(DispatcherPriority.Background,
                (ThreadStart)delegate()
                {
                    
                    TCoreAPI.Quote.UnSubSymbol(QuoteAPI, 1, symbol);
                    TCoreAPI.Quote.UnSubGreeks(QuoteAPI, symbol, "");
                });
        }

        /// <summary>
        /// Unsubscribes every current symbol, then subscribes the slice of m_allSymbolList from
        /// new_start to new_end inclusive, cut off at the list's end. For example, 10 to 19 with 15
        /// symbols subscribes indices 10 to 14.
        /// </summary>
        private void DoSubAndUnSub(int old_start, int old_end, int new_start, int new_end)
        {
            foreach(string symbol in m_subSymbolList)
            {
                DoUnSubSymbol(symbol);
            }
            m_subSymbolList.Clear();
            for (int n = new_start; (n <= new_end && n < m_allSymbolList.Count()); ++n)
            {
                m_subSymbolList.Add(m_allSymbolList[n]);
            }

            foreach (string symbol in m_subSymbolList)
            {
                DoSubSymbol(symbol);
            }
        }
    }
}
