/*
 * Lets the user pick a product for risk settings, either from a lazily loaded classification tree
 * fed by QuoteAPI or by typing into the Text_Contract autocomplete box, then sends the chosen key
 * and name through Func.SendMessage and saves the name to a file. The root of the tree is built
 * once the quote API reports that classifications are ready. Selecting or expanding a node splits
 * its comma-joined Tag into up to five query parameters, and GetSymbolClassification appends that
 * node's children; a placeholder child marks a node whose children are not yet loaded. Picking a
 * leaf fills select_key and select_name, which gate the OK button, and OK, tree double-click,
 * Enter and a dropdown pick all end in btn_ok_Click. The window is reused: every close is turned
 * into Hide, and each showing realigns it with parent_win.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.IO;
using I4Framework;
using TCQuoteWrapperAPILib;
namespace APPManager.SystemManager
{
    /// <summary>
    /// Interaction logic for RiskSettingProductSelectWindow.xaml
    /// </summary>
    public partial class RiskSettingProductSelectWindow : Window
    {
        /// <summary>
        /// Static reference that each constructor call points at the newest instance.
        /// </summary>
        public static RiskSettingProductSelectWindow self;
        /// <summary>
        /// Shared by all instances. While it is null, Loaded starts ConnectQuoteAPI on a new
        /// thread; GetSymbolClassification queries it directly.
        /// </summary>
        public static TCQuoteAPIEx QuoteAPI = null;
        /// <summary>
        /// select_key and select_name hold the current pick. Both must be non-empty for OK to be
        /// enabled or for anything to be sent. They come from a tree leaf's Tag and Header, or from
        /// a lookup result's ID and Name.
        /// </summary>
        public string select_key = "";
        public string select_name = "";
        /// <summary>
        /// Static flag set by QuoteAPI_OnSymbolClassificationsUpdate. It lets a later Loaded build
        /// the root level at once instead of waiting for another update.
        /// </summary>
        private static bool symbolClassisifationsReady = false;
        /// <summary>
        /// Bound as the DataContext of Text_Contract in the constructor; the Enter handler reads
        /// its first entry after a lookup.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<SymbolLookupData> symbolList = new System.Collections.ObjectModel.ObservableCollection<SymbolLookupData>();
        /// <summary>
        /// The node whose children are being loaded. GetSymbolClassification prefixes its Tag onto
        /// new child tags and appends the children to it. It is null while the root level is built.
        /// </summary>
        private TreeViewItem m_treeViewItem;
        public Window parent_win;
        private string strSymbolName = "";
        private int listResultCount = 20;    // max autocomplexbox displaying result items
        public RiskSettingProductSelectWindow()
        {
            InitializeComponent();
            self = this;
            Text_Contract.DataContext = symbolList;
            if (MainContent.AppExtendedResources == "Dark")
            {
                this.Style = Func.GetResource("BlackWindow", null) as Style;
            }
            // Hooks a PART_Close button if the template already provides one; the method checks
            // for null, so nothing happens when the part is absent.
            OnApplyTemplate();

            this.Loaded += new RoutedEventHandler(RiskSettingProductSelectWindow_Loaded);
            treeView.SelectedItemChanged += new RoutedPropertyChangedEventHandler<object>(treeView_SelectedItemChanged);
            btn_ok.Click += new RoutedEventHandler(btn_ok_Click);
            btn_cancel.Click += new RoutedEventHandler(btn_cancel_Click);
            // The Closing handler cancels every close, so the instance and its loaded tree survive
            // for the next showing.
            this.Closing += new CancelEventHandler(RiskSettingProductSelectWindow_Closing);
            this.IsVisibleChanged += new DependencyPropertyChangedEventHandler(RiskSettingProductSelectWindow_IsVisibleChanged);

            // Animation for DownloadIndicator1, which GetSymbolClassification shows while it
            // builds a tree level.
            this.DownloadIndicator1.GifSource = Prop.AppDictionariesAPath + @"Images\loading.gif";
        }

        /// <summary>
        /// Runs on both show and hide, because the window is kept alive with Hide. It realigns the
        /// window with parent_win and re-evaluates OK, so a pick left over from the previous
        /// showing keeps OK enabled.
        /// </summary>
        private void RiskSettingProductSelectWindow_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                this.Top = parent_win.Top;
                // Centers horizontally on the parent. With parent Left 100, parent width 800 and
                // this width 400, Left = 100 + 400 - 200 = 300. Top matches the parent's top.
                this.Left = parent_win.Left + parent_win.ActualWidth / 2 - this.ActualWidth / 2;

                if (select_key != "" && select_name != "")
                {
                    btn_ok.IsEnabled = true;
                }
                else
                {
                    btn_ok.IsEnabled = false;
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(I4Framework.Define.LogStatus.Error, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Wires a PART_Close button from the window template, if there is one, to the same
        /// hide-and-return behavior as Cancel.
        /// </summary>
        public override void OnApplyTemplate()
        {
            Button closeButton = this.GetTemplateChild("PART_Close") as Button;
            if (closeButton != null)
            {
                closeButton.Click += new RoutedEventHandler(btn_close_Click);
            }
        }

        private void btn_close_Click(object sender, RoutedEventArgs e)
        {
            Hide();
            parent_win.Activate();
        }

        /// <summary>
        /// Cancels every close request and hides instead, then gives focus back to parent_win.
        /// </summary>
        private void RiskSettingProductSelectWindow_Closing(object sender, CancelEventArgs e)
        {
            Hide();
            parent_win.Activate();
            e.Cancel = true;
        }

        private void btn_cancel_Click(object sender, RoutedEventArgs e)
        {
            Hide();
            parent_win.Activate();
        }

        /// <summary>
        /// Common commit path for OK, tree double-click, Enter and dropdown picks. With a complete
        /// pick it sends "key,name" with the APPM_AddRiskProduct command and saves the name. In
        /// every case it then clears the autocomplete box, hides the window and activates the
        /// parent. select_key and select_name are left as they are.
        /// </summary>
        private void btn_ok_Click(object sender, RoutedEventArgs e)
        {
            if (select_key != "" && select_name != "")
            {              
                Func.SendMessage(this, I4Framework.Define.MessageType.ProductManager, select_key + "," + select_name, "APPM_AddRiskProduct");
                SaveProductName(select_key, select_name);
            }
            Text_Contract.SelectedItem = null;
            Text_Contract.Text = "";

            Hide();
            parent_win.Activate();
        }

        /// <summary>
        /// Records the name in RiskSettingWindow.dict_product_name, then rewrites
        /// product_key_name.txt in the parent folder of Prop.AppUsersRootPath from the whole
        /// dictionary, one "key;name" line per entry, e.g. "K1;N1". The StreamWriter constructor
        /// overwrites the file, so the file mirrors the dictionary at this moment, and a repeated
        /// key just gets its new name. Errors are logged and not rethrown.
        /// </summary>
        private void SaveProductName(string select_key, string select_name)
        {
            try
            {
                RiskSettingWindow.dict_product_name[select_key] = select_name;
                DirectoryInfo di = new DirectoryInfo(Prop.AppUsersRootPath);
                string path = di.Parent.FullName + "\\product_key_name.txt";
                StreamWriter sw = new StreamWriter(path);
                string key_name_line = "";
                // ToList copies the keys before the loop reads the dictionary.
                foreach (string key in RiskSettingWindow.dict_product_name.Keys.ToList())
                {
                    key_name_line = key + ";" + RiskSettingWindow.dict_product_name[key];
                    sw.WriteLine(key_name_line);
                }

                sw.Close();
            }
            catch (Exception ex)
            {
                Func.SystemLogger(I4Framework.Define.LogStatus.Error, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        private void RiskSettingProductSelectWindow_Loaded(object sender, RoutedEventArgs e)
        {
            try
           {
                // With no QuoteAPI yet, the ConnectQuoteAPI thread is started. With QuoteAPI present
                // but the update not yet received, the tree stays empty until
                // QuoteAPI_OnSymbolClassificationsUpdate runs.
                if (QuoteAPI == null)
                {
                    new Thread(ConnectQuoteAPI).Start();
                }
                else if (symbolClassisifationsReady)
                {
                    GetSymbolClassification("", "", "", "", "");
                }
                // Same positioning and OK gating as IsVisibleChanged, applied to the first
                // showing.
                this.Top = parent_win.Top;
                this.Left = parent_win.Left + parent_win.ActualWidth / 2 - this.ActualWidth / 2;

                if (select_key != "" && select_name != "")
                {
                    btn_ok.IsEnabled = true;
                }
                else
                {
                    btn_ok.IsEnabled = false;
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(I4Framework.Define.LogStatus.Error, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Marks classifications as ready for later loads and rebuilds the root level.
        /// GetSymbolClassification posts its UI work to the dispatcher, so this can be raised off
        /// the UI thread.
        /// </summary>
        void QuoteAPI_OnSymbolClassificationsUpdate()
        {
            try
            {
                Func.SystemLogger(I4Framework.Define.LogStatus.Routine, this, "[QuoteAPI_OnSymbolClassificationsUpdate]");
                symbolClassisifationsReady = true;
                GetSymbolClassification("", "", "", "", "");
            }
            catch (Exception ex)
            {
                Func.SystemLogger(I4Framework.Define.LogStatus.Error, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Only logs the API's command message, type and code.
        /// </summary>
        void QuoteAPI_OnCommandMsg(int MsgType, int MsgCode, string MsgString)
        {
            Func.SystemLogger(I4Framework.Define.LogStatus.Routine, this, "[QuoteAPI_OnCommandMsg] MsgType=" + MsgType + " MsgCode=" + MsgCode + " MsgString=" + MsgString);
        }

        /// <summary>
        /// Builds a loading GifImage over the grid and adds it to myGrid. It spans three rows and
        /// two columns starting at row 2, because the later SetRow overrides row 0. It uses the
        /// LoadingIndicator style and a site-of-origin pack URI to loading.gif. If an error occurs,
        /// the image is still returned but may not have been added.
        /// </summary>
        private GifImage GenerateGif()
        {
            GifImage gifImage = new GifImage();
            try
            {
                Grid.SetRow(gifImage, 0);
                Grid.SetColumn(gifImage, 0);
                Grid.SetRowSpan(gifImage, 3);
                Grid.SetColumnSpan(gifImage, 2);
                gifImage.Style = (Style)Func.GetResource("LoadingIndicator", null);

                string sitePath = Prop.AppDictionariesRPath;
                string sitePath_0 = @"pack://siteoforigin:,,,/";
                gifImage.GifSource = sitePath_0 + sitePath + @"Images/loading.gif";
                Grid.SetRow(gifImage, 2);

                this.myGrid.Children.Add(gifImage);
            }
            catch (Exception err)
            {
                I4Framework.Func.SystemLogger(I4Framework.Define.LogStatus.Error, this, err.Message + Environment.NewLine + err.StackTrace);
            }
            return gifImage;
        }

        /// <summary>
        /// Fetches one level of the classification tree and builds it. The five parameters are the
        /// comma-separated parts of the parent's Tag, and all are empty for the root. QuoteAPI is
        /// queried on the calling thread, and its reply is "code,header" entries joined by '|'. Two
        /// dispatcher posts follow. The Normal one clears the tree for a root request and shows the
        /// busy indicator. The ContextIdle one runs after it, creates the items and hides the
        /// indicator.
        /// </summary>
        private void GetSymbolClassification(string param1, string param2, string param3, string param4, string param5)
        {
            try
            {
                // The query finishes before any dispatcher work is posted, so the caller's thread
                // waits on the API. When the call comes from a selection, that is the UI thread.
                string tempClassList = QuoteAPI.GetSymbolClassifications(param1, param2, param3, param4, param5);
                Trace.WriteLine(tempClassList);
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new ThreadStart(delegate()
                {
                    if (param1 == "")
                    {
                        treeView.Items.Clear();
                        m_treeViewItem = null;
                    }
                    this.DownloadIndicator1.Visibility = Visibility.Visible;
                    this.treeView.IsEnabled = false;
                }));
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ContextIdle, new ThreadStart(delegate()
                {
                    try
                    {
                        if (tempClassList != "")
                        {
                            string[] classList = tempClassList.Split('|');
                            for (int i = 0; i < classList.Length; i++)
                            {
                                string param3_t = classList[i].Split(',')[0];
                                string header = classList[i].Split(',')[1];
                                string tag = "";
                                // A child's tag is the parent's tag plus its own code. Under a
                                // node tagged "MCTCORE_FUT", code X gives "MCTCORE_FUT,X", so the
                                // number of comma parts equals the depth.
                                if (m_treeViewItem != null)
                                {
                                    tag = m_treeViewItem.Tag.ToString() + "," + param3_t;
                                }
                                else
                                {
                                    tag = param3_t;
                                }

                                if (param1 == "")
                                {
                                    // At the root, only classifications listed in this app
                                    // property are kept (the default is three codes). An
                                    // entry not in the list is skipped, and the entries after
                                    // it are still checked.
                                    string tags = Func.GetAppCommonProperty("RiskSettingSymboClassification", "MCTCORE_FUT,MCTCORE_OPT,MCTCORE_STK").ToString();
                                    List<string> tagList = tags.Split(',').ToList();
                                    if (!tagList.Contains(tag))
                                    {
                                        this.DownloadIndicator1.Visibility = Visibility.Collapsed;
                                        this.treeView.IsEnabled = true;
                                        continue;
                                    }

                                    // Root nodes get one placeholder child with an empty Tag and
                                    // Header so that they show an expander. GetChildItem treats
                                    // that empty Tag as "not loaded yet".
                                    TreeViewItem treeViewItem = new TreeViewItem();
                                    treeViewItem.Header = header;
                                    treeViewItem.Tag = tag;

                                    TreeViewItem item = new TreeViewItem();
                                    item.Tag = "";
                                    item.Header = "";
                                    treeViewItem.Items.Add(item);

                                    treeView.Items.Add(treeViewItem);
                                }
                                else
                                {
                                    // Non-root nodes are expandable by default. Option nodes
                                    // become leaves once param5 is set (the parent has five
                                    // parts), future nodes once param3 is set (the parent has
                                    // three), and stock nodes when their code contains "TC.S.". A
                                    // leaf's Tag is replaced by its bare code, which later becomes
                                    // select_key; other nodes keep the path tag.
                                    bool ishidden = true;

                                    bool isALL = false;
                                    if (tag.ToUpper().Contains("OPT"))
                                    {
                                        if (param5 != "")
                                        {
                                            ishidden = false;
                                            // isALL holds only for the first entry of an option or
                                            // future leaf level whose path has no ",HOT" segment.
                                            // It puts a "<name> ALL" node ahead of that entry.
                                            if (!tag.ToUpper().Contains(",HOT") && i == 0)
                                                isALL = true;
                                            tag = param3_t;
                                        }
                                    }
                                    else if (tag.ToUpper().Contains("FUT"))
                                    {
                                        if (param3 != "")
                                        {
                                            ishidden = false;
                                            if (!tag.ToUpper().Contains(",HOT") && i == 0)
                                                isALL = true;
                                            tag = param3_t;   
                                        }
                                    }
                                    else if (tag.ToUpper().Contains("STK"))
                                    {
                                        if (param3_t.ToUpper().Contains("TC.S."))
                                        {
                                            ishidden = false;
                                            tag = param3_t; 
                                        }
                                        else
                                        {
                                            ishidden = true;
                                        }
                                    }
                                    if (isALL)
                                    {
                                        TreeViewItem tviALL = new TreeViewItem();
                                        if (m_treeViewItem != null)
                                        {
                                            // Under a node headed C or P, the ALL label prepends
                                            // up to two ancestor headers. Headers A, B and C
                                            // (great-grandparent, grandparent, node) give "ABC
                                            // ALL" with the default resource text.
                                            if (m_treeViewItem.Header.ToString().ToUpper() == "C" || m_treeViewItem.Header.ToString().ToUpper() == "P")
                                            {
                                                string tviHeader = "";
                                                tviHeader = m_treeViewItem.Header.ToString();
                                                TreeViewItem tvi1 = m_treeViewItem.Parent as TreeViewItem;
                                                if (tvi1 != null)
                                                {
                                                    tviHeader = tvi1.Header.ToString() + tviHeader;
                                                    TreeViewItem tvi0 = tvi1.Parent as TreeViewItem;
                                                    if (tvi0 != null)
                                                    {
                                                        tviHeader = tvi0.Header.ToString() + tviHeader;
                                                    }
                                                }
                                                tviALL.Header = Func.GetResource("APPM.k3704", "[NAME] ALL").ToString().Replace("[NAME]", tviHeader);
                                            }
                                            else
                                            {
                                                tviALL.Header = Func.GetResource("APPM.k3704", "[NAME] ALL").ToString().Replace("[NAME]", m_treeViewItem.Header.ToString());
                                            }


                                            // The ALL node's Tag is the first entry's code without
                                            // its last dot segment: "A.B.C.D" gives "A.B.C", and a
                                            // code with no dot gives an empty Tag.
                                            string combKey = "";
                                            string[] param = param3_t.Split('.');
                                            for (int p = 0; p < param.Length - 1; p++)
                                            {
                                                if (combKey != "")
                                                    combKey += ".";
                                                combKey += param[p];      
                                            }

                                            tviALL.Tag = combKey;
                                            m_treeViewItem.Items.Add(tviALL);
                                        }
                                    }


                                    // Every child, leaf or not, gets the double-click handler; the
                                    // handler commits only when the pick is complete.
                                    TreeViewItem treeViewItem = new TreeViewItem();
                                    treeViewItem.Header = header;
                                    treeViewItem.Tag = tag;
                                    treeViewItem.MouseDoubleClick += new MouseButtonEventHandler(item_MouseDoubleClick);
                                    // Non-leaf children get the same placeholder as root nodes, so
                                    // they can be expanded and loaded later.
                                    if (ishidden)
                                    {
                                        TreeViewItem item = new TreeViewItem();
                                        item.Tag = "";
                                        item.Header = "";
                                        treeViewItem.Items.Add(item);
                                    }

                                    m_treeViewItem.Items.Add(treeViewItem);
                                }


                            }
                        }
                        // Reached after the whole level is built, or when the reply is empty; it
                        // ends the busy state the Normal post began.
                        this.DownloadIndicator1.Visibility = Visibility.Collapsed;
                        this.treeView.IsEnabled = true;
                    }
                    catch (Exception ex)
                    {
                        I4Framework.Func.SystemLogger(I4Framework.Define.LogStatus.Error, this, ex.StackTrace);
                    }
                }));
            }
            catch (Exception ex)
            {
                I4Framework.Func.SystemLogger(I4Framework.Define.LogStatus.Error, this, ex.StackTrace);
            }
        }

        /// <summary>
        /// Commits through btn_ok_Click only when select_key and select_name are both set, which a
        /// leaf selection does.
        /// </summary>
        private void item_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (select_key != "" && select_name != "")
                {
                    btn_ok_Click(null, null);
                }
            }
            catch (Exception ex)
            {
                I4Framework.Func.SystemLogger(I4Framework.Define.LogStatus.Error, this, ex.StackTrace);
            }
        }

        /// <summary>
        /// Detaches itself while it works so that selection changes made during loading do not
        /// re-enter it, then reattaches. The selected node becomes m_treeViewItem before
        /// GetChildItem runs, because children are appended to it.
        /// </summary>
        private void treeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            try
            {
                m_treeViewItem = null;
                treeView.SelectedItemChanged -= new RoutedPropertyChangedEventHandler<object>(treeView_SelectedItemChanged);
                TreeViewItem tvi = treeView.SelectedItem as TreeViewItem;
                if (tvi != null)
                {
                    m_treeViewItem = tvi;
                    if (tvi.Tag != null)
                    {
                        GetChildItem(tvi);
                    }
                }
                treeView.SelectedItemChanged += new RoutedPropertyChangedEventHandler<object>(treeView_SelectedItemChanged);
            }
            catch (Exception ex)
            {
                I4Framework.Func.SystemLogger(I4Framework.Define.LogStatus.Error, this, ex.StackTrace);
            }
        }

        /// <summary>
        /// Works out from a node's children what kind of node it is. A first child with an empty
        /// Tag is the placeholder: it is removed and the level is loaded. A first child with a Tag
        /// means the level is already loaded, so nothing is fetched. In both cases the pick is
        /// cleared. A node with no children is a leaf, and its Tag and Header become the pick. OK
        /// is then enabled or disabled to match.
        /// </summary>
        private void GetChildItem(TreeViewItem tvItem)
        {
            try
            {
                if (tvItem != null && tvItem.Tag!=null)
                {
                    string key = tvItem.Tag.ToString();
                    bool isAdd = true;
                    if (tvItem.Items.Count > 0)
                    {
                        TreeViewItem tvi = tvItem.Items[0] as TreeViewItem;
                        if (tvi.Tag.ToString() != "")
                        {
                            isAdd = false;
                        }
                        else
                        {
                            tvItem.Items.Clear();
                        }
                        select_key = "";
                        select_name = "";
                    }
                    else
                    {
                        isAdd = false;
                        select_key = tvItem.Tag.ToString(); ;
                        select_name = tvItem.Header.ToString();
                    }
                    if (select_key != "" && select_name != "")
                    {
                        btn_ok.IsEnabled = true;
                    }
                    else
                    {
                        btn_ok.IsEnabled = false;
                    }

                    if (key != null && key !="")
                    {
                        if (isAdd)
                        {
                            string param1 = "";
                            string param2 = "";
                            string param3 = "";
                            string param4 = "";
                            string param5 = "";
                            // Tag parts map in order onto param1 to param5. "MCTCORE_FUT,X,Y"
                            // gives param1 "MCTCORE_FUT", param2 "X" and param3 "Y", and the
                            // unused parameters stay empty. A key with more than five parts
                            // matches no branch and leaves all five empty.
                            string[] param = key.Split(',');
                            if (param.Length <= 1)
                            {
                                param1 = param[0];
                            }
                            else if (param.Length <= 2)
                            {
                                param1 = param[0];
                                param2 = param[1];
                            }
                            else if (param.Length <= 3)
                            {
                                param1 = param[0];
                                param2 = param[1];
                                param3 = param[2];
                            }
                            else if (param.Length <= 4)
                            {
                                param1 = param[0];
                                param2 = param[1];
                                param3 = param[2];
                                param4 = param[3];
                            }
                            else if (param.Length <= 5)
                            {
                                param1 = param[0];
                                param2 = param[1];
                                param3 = param[2];
                                param4 = param[3];
                                param5 = param[4];
                            }

                            // Children are appended to m_treeViewItem, which both callers set to
                            // this node before calling.
                            GetSymbolClassification(param1, param2, param3, param4, param5);
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                I4Framework.Func.SystemLogger(I4Framework.Define.LogStatus.Error, this, ex.StackTrace);
            }
        }

        /// <summary>
        /// Handler for an expander toggle. Selection-change handling is detached while IsSelected
        /// is set, so the node is not loaded a second time through treeView_SelectedItemChanged.
        /// Expanding loads the clicked node's children and selects it; collapsing reselects the
        /// tree's current selection.
        /// </summary>
        private void Expander_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                m_treeViewItem = null;               
                ToggleButton tb = sender as ToggleButton;
                treeView.SelectedItemChanged -= new RoutedPropertyChangedEventHandler<object>(treeView_SelectedItemChanged);
                if (tb.IsChecked == true)
                {
                    TreeViewItem tvi = tb.TemplatedParent as TreeViewItem;
                    if (tvi != null)
                    {
                        m_treeViewItem = tvi;
                        if (tvi.Tag != null)
                        {
                            GetChildItem(tvi);
                        }
                        m_treeViewItem.IsSelected = true;
                    }
                }
                else
                {
                    m_treeViewItem = treeView.SelectedItem as TreeViewItem;
                    m_treeViewItem.IsSelected = true;
                }
                treeView.SelectedItemChanged += new RoutedPropertyChangedEventHandler<object>(treeView_SelectedItemChanged);
            }
            catch (Exception ex)
            {
                I4Framework.Func.SystemLogger(I4Framework.Define.LogStatus.Error, this, ex.StackTrace);
            }
        }

        /// <summary>
        /// Escape sets DialogResult to false, which asks WPF to close the window; the Closing
        /// handler turns that request into Hide.
        /// </summary>
        void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                this.DialogResult = false;
            }
        }

        #region Text_Contract

        /// <summary>
        /// Double-click and keyboard focus both select all the text in the box's inner TextBox
        /// named "Text", so typing replaces the previous query.
        /// </summary>
        private void Text_Contract_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                AutoCompleteBox textbox = sender as AutoCompleteBox;
                if (textbox != null)
                {
                    TextBox autotext = this.FindVisualChildNamed<TextBox>(textbox, "Text");
                    if (autotext != null)
                    {
                        autotext.SelectAll();
                    }
                }
            }
            catch (Exception ex)
            {
                I4Framework.Func.SystemLogger(I4Framework.Define.LogStatus.Error, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        private void Text_Contract_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            try
            {
                AutoCompleteBox textbox = sender as AutoCompleteBox;
                if (textbox != null)
                {
                    TextBox autotext = this.FindVisualChildNamed<TextBox>(textbox, "Text");
                    if (autotext != null)
                    {
                        autotext.SelectAll();
                    }
                }
            }
            catch (Exception ex)
            {
                I4Framework.Func.SystemLogger(I4Framework.Define.LogStatus.Error, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// event handler for when autocompleabox change the textbox text.
        /// textEmpty put sometimes get focus while user is keying, textblock will block textbox.
        /// change textEmpty visibility to hide it.
        /// </summary>
        private void Text_Contract_TextChanged(object sender, RoutedEventArgs e)
        {
            if (Text_Contract.Text == string.Empty)
                textEmpty.Visibility = Visibility.Visible;
            else
                textEmpty.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Calls DoSymbolLookup with the typed text each time the box asks for suggestions.
        /// </summary>
        private void Text_Contract_Populating(object sender, PopulatingEventArgs e)
        {
            DoSymbolLookup(Text_Contract.Text);
        }

        /// <summary>
        /// 按下 下拉泛選單, 後得處理動作
        /// </summary>        
        private void Text_Contract_DropDownClosing(object sender, RoutedPropertyChangingEventArgs<bool> e)
        {
            // Only a selected suggestion counts. Its ID and Name become the pick, and it is
            // committed at once; closing the list with no selection does nothing.
            try
            {
                if (this.Text_Contract.SelectedItem == null)
                    return;

                var symbolLookupData = this.Text_Contract.SelectedItem as SymbolLookupData;
                strSymbolName = symbolLookupData.Name;

                select_key = symbolLookupData.ID;
                select_name = symbolLookupData.Name;
                btn_ok_Click(null, null);
            }
            catch (Exception ex)
            {
                Func.SystemLogger(I4Framework.Define.LogStatus.Error, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }
        private void Text_Contract_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// 按下鍵盤上 [Enter] 鍵事件處理
        /// </summary>
        private void Text_Contract_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // Enter runs the lookup for the current text and commits the first entry of
                // symbolList. With no results nothing is sent, and the window stays open.
                if (e.Key == Key.Enter)
                {
                    DoSymbolLookup(Text_Contract.Text);

                    if (symbolList.Count > 0)
                    {
                        select_key = symbolList[0].ID;
                        select_name = symbolList[0].Name;
                        btn_ok_Click(null, null);
                    }

                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(I4Framework.Define.LogStatus.Error, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }
        /// <summary>
        /// Registers an outside-click handler, which removes itself when it fires, and focuses the
        /// inner text box.
        /// </summary>
        private void Text_Contract_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Mouse.AddPreviewMouseDownOutsideCapturedElementHandler(this, OnMouseDownOutsideElement);

                AutoCompleteBox textbox = sender as AutoCompleteBox;
                if (textbox != null)
                {
                    TextBox autotext = this.FindVisualChildNamed<TextBox>(textbox, "Text");
                    if (autotext != null)
                    {
                        autotext.Focus();
                    }
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(I4Framework.Define.LogStatus.Error, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }
        /// <summary>
        /// Depth-first search of the visual tree for a descendant of type childItem named theName.
        /// The name check casts the child to TextBox. No match returns null, and so does any
        /// exception during the walk.
        /// </summary>
        private childItem FindVisualChildNamed<childItem>(DependencyObject obj, string theName) where childItem : DependencyObject
        {
            try
            {

                for (int i = 0; i <= VisualTreeHelper.GetChildrenCount(obj) - 1; i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(obj, i);

                    if (child != null && child is childItem && ((TextBox)child).Name == theName)
                    {
                        return (childItem)child;

                    }
                    else
                    {
                        var childOfChild = FindVisualChildNamed<childItem>(child, theName);

                        if (childOfChild != null)
                        {
                            return childOfChild;
                        }
                    }
                }
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Moves keyboard focus away from Text_Contract after a click outside it. It walks up the
        /// logical parents to the first focusable one and makes it the focused element of the box's
        /// focus scope; if no parent is focusable, null is set.
        /// </summary>
        private void OnMouseDownOutsideElement(object sender, MouseButtonEventArgs e)
        {
            Trace.WriteLine("OnMouseDownOutsideElement");
            try
            {
                Mouse.RemovePreviewMouseDownOutsideCapturedElementHandler(this, OnMouseDownOutsideElement);
                FrameworkElement oFocusableParent = (FrameworkElement)Text_Contract.Parent;
                while (oFocusableParent != null && (oFocusableParent != null && !oFocusableParent.Focusable))
                {
                    oFocusableParent = (FrameworkElement)oFocusableParent.Parent;
                }
                DependencyObject scope = FocusManager.GetFocusScope(Text_Contract);
                FocusManager.SetFocusedElement(scope, oFocusableParent);
            }
            catch (Exception ex)
            {
                Func.SystemLogger(I4Framework.Define.LogStatus.Error, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }
        #endregion Text_Contract

        #region [Func] Func Extend
        /// <summary>
        /// Empties the suggestion list bound to Text_Contract; errors are logged.
        /// </summary>
        private void ClearSymbolList()
        {
            try
            {
                symbolList.Clear();
            }
            catch (Exception ex)
            {
                Func.SystemLogger(I4Framework.Define.LogStatus.Error, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }
        #endregion
    }
}
