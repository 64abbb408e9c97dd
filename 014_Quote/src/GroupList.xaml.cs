/*
 * Drives a two-level picker for quote symbols: a combo box of top-level classifications and a
 * lazily filled tree beneath it. Both are fed by QuoteAPI.GetSymbolClassifications, which takes up
 * to five levels of a comma path and returns '|'-separated 'id,description' entries, a
 * 'TC.'-prefixed symbol list at a leaf, or the exact reply 'Call,C|Put,P'. On load a worker thread
 * connects the API and fills the combo; a combo selection starts GetGroupList, which rebuilds the
 * first tree level and then replays the saved path from the DefaultClassID app property or from
 * dict_classID. Selecting or expanding a node runs GetChildItem, which adds child nodes or hands
 * leaf symbols to UserControl1.SubList or a QuoteMoniterMessage. Worker threads reach the tree and
 * combo through Dispatcher.BeginInvoke, and the shared flags isFirst, IsFirstDC, isGetLastSymbol
 * and m_key decide whether a step persists the choice, reloads, or keeps walking the saved path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using TCoreAPI;
using TCQuoteWrapperAPILib;
using I4Framework;
using static I4Framework.Define;

namespace Quote
{
    public partial class GroupList : System.Windows.Controls.UserControl, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Points at the most recently constructed instance; the constructor sets it.
        /// </summary>
        public static GroupList self = null;
        /// <summary>
        /// Created on the Loaded worker thread by GetInitSymbolClassification; every
        /// GetSymbolClassifications call in this class goes through it.
        /// </summary>
        private TCQuoteAPIEx QuoteAPI = null;
        bool tcoreIsConnected = false;
        /// <summary>
        /// True until a combo selection has reloaded the tree; while true,
        /// comboBox_SelectionChanged reloads only if IsFirstDC is set, and a classification update
        /// clears m_key instead of resetting the saved class type.
        /// </summary>
        bool isFirst = true;
        bool isFirstTime = true;
        /// <summary>
        /// While true, each tree selection also runs SelectLastSymbol, so selecting one level of
        /// the saved path selects the next; GetGroupList's restore step sets it and
        /// SelectLastSymbol clears it at certain depths.
        /// </summary>
        bool isGetLastSymbol = false;
        int m_index = 0;
        GifImage LoadingIndicator;
        System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
        /// <summary>
        /// Marks a combo selection that comes from refilling the combo rather than from the user:
        /// such a selection reloads the tree but is not written back to the app properties.
        /// </summary>
        bool IsFirstDC = true;
        /// <summary>
        /// Last saved comma path (DefaultClassID app property), e.g. 'A,B,C'; its first part seeds
        /// DefaultSymbolClassType, and the whole path drives the restore in GetGroupList,
        /// GetDefaultDetail and SelectLastSymbol.
        /// </summary>
        string defaultClassID = "";
        /// <summary>
        /// Symbol delivered by a QuoteCustomChangeSymbol message; the next leaf load in
        /// GetChildItem uses it once and clears it.
        /// </summary>
        string targetSymbol = "";
        List<string> list_class = new List<string>();
        /// <summary>
        /// Maps a combo item's displayed text (m_classID) to the last tree path opened under that
        /// class, so switching back to a class restores its earlier position.
        /// </summary>
        Dictionary<string, string> dict_classID = new Dictionary<string, string>();
        System.Windows.Controls.Grid borderGrid;

        private System.Threading.Timer groupListTimer = null;
        private const int GetGroupListTimeInterval = 3000;
        string DefaultSymbolClassType = "";
        /// <summary>
        /// Key (ComboBoxItem.Name) of the selected top-level classification; GetGroupList passes it
        /// as the first level when building the tree.
        /// </summary>
        string m_classification = "";
        /// <summary>
        /// Path of the last node chosen under the current class; empty means the restore uses
        /// defaultClassID, otherwise dict_classID. Several TryGetValue calls write their out value
        /// straight into this field.
        /// </summary>
        string m_key = "";
        /// <summary>
        /// Displayed text of the selected combo item, used as the dict_classID key.
        /// </summary>
        string m_classID = "";

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged for the named property; the colour setters call it so bindings
        /// refresh.
        /// </summary>
        public void onPropertyChanged(string str)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(str));
        }
        /// <summary>
        /// The backing fields of the three colour properties are static, so a value set through one
        /// instance is seen by every instance; the getters return them directly.
        /// </summary>
        private static string textcolor = "Black";
        public string TextColor
        {
            get
            {
                return textcolor;
            }
            set
            {
                textcolor = value;
                onPropertyChanged("TextColor");
            }
        }
        private static string selectfcolor = "#FFDCEBFC";
        public string SelectFColor
        {
            get
            {
                return selectfcolor;
            }
            set
            {
                selectfcolor = value;
                onPropertyChanged("SelectFColor");
            }
        }
        private static string selectbcolor = "#FFC1DBFC";
        public string SelectBColor
        {
            get
            {
                return selectbcolor;
            }
            set
            {
                selectbcolor = value;
                onPropertyChanged("SelectBColor");
            }
        }
        private System.Data.DataView _rootNodes;
        public System.Data.DataView RootNodes
        {
            get { return this._rootNodes; }
        }

        /// <summary>
        /// Builds the control, reads the saved path and keeps its first part as the class to
        /// preselect, hooks the combo's selection handler, and registers for
        /// QuoteCustomChangeSymbol messages handled in OnFrameworkMessageEx.
        /// </summary>
        public GroupList()
        {
            InitializeComponent();
            Func.LoadResourceDictionary("pack://application:,,,/Quote;component/Styles.xaml");
            self = this;
            this.AllowDrop = false;
            // With a saved value such as 'F,X,Y', DefaultSymbolClassType becomes 'F', and the
            // first combo fill preselects the class whose key or text is 'F'.
            defaultClassID = Func.GetAppProperty("DefaultClassID", "").ToString();
            if (defaultClassID != "")
            {
                string[] arryclass = defaultClassID.Split(',');
                DefaultSymbolClassType = arryclass[0];
            }
            this.comboBox.SelectionChanged += comboBox_SelectionChanged;
            Func.RegisterMessage(this, "QuoteCustomChangeSymbol");
        }
        /// <summary>
        /// Refills the combo when the API reports new classifications. Before the first reload it
        /// keeps the constructor's class type and clears m_key, so the restore uses defaultClassID.
        /// Afterwards it rereads the saved class type and sets IsFirstDC. The refill is only
        /// queued, so IsFirstDC is already true when the refill selects an item, and that selection
        /// reloads the tree without persisting.
        /// </summary>
        void QuoteAPI_OnSymbolClassificationsUpdate()
        {
            Func.SystemLogger(Define.LogStatus.Information, this, "[QuoteAPI_OnSymbolClassificationsUpdate]");
            if (isFirst)
            {
                GetSymbolClassification(null, false);
                m_key = "";
            }
            else
            {
                GetSymbolClassification(null, true);
                IsFirstDC = true;
                
            }

        }
        /// <summary>
        /// Records the selected class key and text, persists them unless the selection came from a
        /// refill, reloads the tree on a worker thread, and switches main-page controls. Clearing
        /// the combo also raises this event with no selected item, which the null check ignores.
        /// </summary>
        void comboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                ComboBoxItem item = this.comboBox.SelectedItem as ComboBoxItem;
                if (item == null) return;
                m_classID= item.Content.ToString();
                m_classification = item.Name;
                if (IsFirstDC != true)
                {                    
                    // Both properties get the class key, so the next start preselects this class
                    // and defaultClassID's first level points at it.
                    Func.SetAppProperty("DefaultSymbolClassType", item.Name);
                    Func.SetAppProperty("DefaultClassID", item.Name);
                }
                // The reload runs for any selection after the first reload and for a selection
                // produced by a refill; both flags are then lowered, so a later refill must raise
                // IsFirstDC again to reload without persisting.
                if (isFirst == false || IsFirstDC == true)
                {
                    isFirst = false;
                    IsFirstDC =false;
                    // GetGroupList posts its tree work back to the dispatcher, so this thread
                    // mainly reads the saved path and queues the rebuild and restore steps in
                    // order.
                    System.Threading.Thread thread = new System.Threading.Thread(() => { GetGroupList(); });
                    thread.SetApartmentState(System.Threading.ApartmentState.MTA);
                    thread.Start();
                }
                // A class key containing OPT shows the main page's tq control and hides u1; any
                // other key does the reverse.
                if (m_classification.Contains("OPT"))
                {
                    (Prop.MainPage.FindName("u1") as UserControl).Visibility = System.Windows.Visibility.Hidden;
                    (Prop.MainPage.FindName("tq") as UserControl).Visibility = System.Windows.Visibility.Visible;

                }
                else
                {
                    (Prop.MainPage.FindName("u1") as UserControl).Visibility = System.Windows.Visibility.Visible;
                    (Prop.MainPage.FindName("tq") as UserControl).Visibility = System.Windows.Visibility.Hidden;
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.Error, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }
        /// <summary>
        /// Binds the colour properties to this instance, switches the colour fields for the Dark
        /// theme, sends an empty QuoteMoniterMessage and starts the API connection on a separate
        /// thread. The Dark values are written to the static fields directly, so no PropertyChanged
        /// is raised for them.
        /// </summary>
        private void UserControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            this.DataContext = this;
            if (Func.GetAppCommonProperty("AppExtendedResources", "").ToString() == "Dark")
            {
                textcolor = "White";
                selectfcolor = "Black";
                selectbcolor = "Black";
            }
            Func.SendMessage(this, Define.MessageType.Action, "", "QuoteMoniterMessage");
                new System.Threading.Thread(GetInitSymbolClassification).Start();
        }

        /// <summary>
        /// The Loaded thread's body: joins the quote API the way TQuoteUC does (connection status
        /// and, here, classification updates), then fills the class combo. If the classifications
        /// are not there yet, the first OnSymbolClassificationsUpdate fills it instead.
        /// </summary>
        private void GetInitSymbolClassification()
        {
            try
            {
                // Connects and subscribes only once; a later Loaded event reuses the connection
                // and only refills the combo.
                if (QuoteAPI == null)
                {
                    QuoteAPI = TCoreAPI.Quote.Conn();
                    QuoteAPI.OnCommandMsg += new _ITCQuoteAPIExEvents_OnCommandMsgEventHandler(QuoteAPI_OnCommandMsg);
                    QuoteAPI.OnSymbolClassificationsUpdate += QuoteAPI_OnSymbolClassificationsUpdate;
                }
                GetSymbolClassification(null, false);
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.Error, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// A double-click toggles the main window between Normal and Maximized; a minimized window
        /// is left as it is.
        /// </summary>
        private void borderGrid_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
            {
                if (System.Windows.Application.Current.MainWindow.WindowState == System.Windows.WindowState.Normal)
                    System.Windows.Application.Current.MainWindow.WindowState = System.Windows.WindowState.Maximized;
                else if (System.Windows.Application.Current.MainWindow.WindowState == System.Windows.WindowState.Maximized)
                    System.Windows.Application.Current.MainWindow.WindowState = System.Windows.WindowState.Normal;
            }
        }
        /// <summary>
        /// Loads the level below a tree node whose Tag holds a comma path. It either adds child
        /// nodes, or, at a leaf, saves the path and sends the leaf's symbols on. Already-loaded
        /// nodes and untagged nodes are left untouched, and any exception is logged.
        /// </summary>
        private void GetChildItem(TreeViewItem tvItem)
        {
            try
            {
                if (tvItem != null && tvItem.Tag != null)
                {
                    string classid = tvItem.Tag.ToString();
                    // isValue stays true when the node has no children or only the placeholder
                    // child (Tag ''); a real first child means this level was loaded before, so
                    // nothing is queried again.
                    bool isValue = true;
                    //子節點
                    if (tvItem.Items.Count > 0)
                    {
                        if ((tvItem.Items[0] as TreeViewItem).Tag.ToString() != "")
                        {
                            
                                isValue = false;
                            
                        }
                        else
                        {
                             // Removes the placeholder so the loaded children take its place.
                             tvItem.Items.Clear();
                             
                        }
                    }
                    if (classid != null && classid != "")
                    {
                        if (isValue == true)
                        {
                            // The Tag's parts are passed by position as s, c, o, t and q, and
                            // missing levels stay empty; e.g. 'A,B' queries (A, B, '', '', '').
                            string[] strs = classid.Split(',');
                            string s = "";
                            string c = "";
                            string o = "";
                            string t = "";
                            string q = "";
                            if (strs.Length <= 1)
                            {
                                s = strs[0];                                
                            }
                            else if (strs.Length <= 2)
                            {
                                s = strs[0];
                                c = strs[1];
                            }
                            else if (strs.Length <= 3)
                            {
                                s = strs[0];
                                c = strs[1];
                                o = strs[2];
                            }
                            else if (strs.Length <= 4)
                            {
                                s = strs[0];
                                c = strs[1];
                                o = strs[2];
                                t = strs[3];
                            }
                            else if (strs.Length <= 5)
                            {
                                s = strs[0];
                                c = strs[1];
                                o = strs[2];
                                t = strs[3];
                                q = strs[4];
                                // A five-level path is only recorded as the current key and saved
                                // as DefaultClassID; no children are added and nothing is sent to
                                // the quote list.
                                m_key = classid;
                                Func.SetAppProperty("DefaultClassID", classid);
                                string[] arry = QuoteAPI.GetSymbolClassifications(s, c, o, t, q).Split('|');
                                List<string> list = new List<string>();
                                for (int i = 0; i < arry.Length; i++)
                                {
                                    list.Add(arry[i]);
                                }
                                return;
                            }

                            string result = QuoteAPI.GetSymbolClassifications(s, c, o, t, q);
                            // An empty reply leaves the node with no children, since its
                            // placeholder was already removed.
                            if (result == "")
                            {
                                Func.SystemLogger(Define.LogStatus.Information, this, "[GetChildItem] 取得的分類表為空 " + "GetSymbolClassifications(" + s + "," + c + "," + o + "," + t + "," + q + ") -> " + result);
                                return;
                            }
                            // A 'TC.'-prefixed reply is the leaf symbol list: the node's path
                            // becomes this class's dict_classID entry and the saved
                            // DefaultClassID, and the symbols go to UserControl1.SubList with the
                            // third path level.
                            if (result.StartsWith("TC."))
                            {
                                // On a hit, m_key and the stored entry are set to classid; on a
                                // miss the pair is added, so either way dict_classID[m_classID]
                                // ends as classid.
                                if (dict_classID.TryGetValue(m_classID, out m_key))
                                {
                                        m_key = classid;
                                        dict_classID[m_classID] = m_key;
                                }
                                else
                                {
                                    dict_classID.Add(m_classID, classid);
                                }
                                Func.SetAppProperty("DefaultClassID", classid);
                                string[] symbollist = result.Split('|');
                                List<string> list = new List<string>();
                                for (int i = 0; i < symbollist.Length; i++)
                                {
                                    list.Add(symbollist[i]);
                                }
                                // A symbol from a QuoteCustomChangeSymbol message goes out once
                                // with this list and is then cleared, so later leaf loads pass an
                                // empty target.
                                if (targetSymbol != "")
                                {
                                    if (Quote.UserControl1.self != null)
                                        Quote.UserControl1.self.SubList(list, o,true, targetSymbol);
                                    targetSymbol = "";
                                }
                                else
                                {
                                    if (Quote.UserControl1.self != null)
                                        Quote.UserControl1.self.SubList(list, o, true, "");
                                }                                
                            }
                            else
                            {
                                // The exact reply 'Call,C|Put,P' is also treated as a leaf: for
                                // node 'A,B,C,D' the saved path and the QuoteMoniterMessage
                                // payload become 'A,B,C,D,Call', and no child nodes are added.
                                if (result == "Call,C|Put,P")
                                {
                                    if (dict_classID.TryGetValue(m_classID, out m_key))
                                    {
                                            m_key = classid;
                                            dict_classID[m_classID] = m_key;
                                    }
                                    else
                                    {
                                        dict_classID.Add(m_classID, classid);
                                    }
                                    string selectsymbol = s + "," + c + "," + o + "," + t + ",Call";
                                    Func.SetAppProperty("DefaultClassID", selectsymbol);
                                    Func.SendMessage(this, Define.MessageType.Action, selectsymbol, "QuoteMoniterMessage");
                                    string[] arry = QuoteAPI.GetSymbolClassifications(s, c, o, t, q).Split('|');
                                    List<string> list = new List<string>();
                                    for (int i = 0; i < arry.Length; i++)
                                    {
                                        list.Add(arry[i]);
                                    }
                                    return;
                                }
                                // Any other reply lists child levels as 'id,description' entries;
                                // an entry without a comma throws at s2[1], and that entry is
                                // logged and skipped while the loop goes on.
                                string[] strArry = result.Split('|');
                                for (int i = 0; i < strArry.Length; i++)
                                {
                                    try
                                    {
                                        string[] s2 = strArry[i].Split(',');
                                        string id = s2[0];
                                        string description = s2[1];

                                        TreeViewItem treeItem = new TreeViewItem();
                                        // The child's Tag is the parent's non-empty levels joined
                                        // by commas plus the new id, e.g. parent 'F,X' and id '07'
                                        // give 'F,X,07'; this method reads it back when the child
                                        // is selected.
                                        string classvalue = "";
                                        if (s != "")
                                        {
                                            classvalue += s;
                                        }
                                        if (c != "")
                                        {
                                            classvalue += "," + c;
                                        }
                                        if (o != "")
                                        {
                                            classvalue += "," + o;
                                        }
                                        if (t != "")
                                        {
                                            classvalue += "," + t;
                                        }
                                        if (q != "")
                                        {
                                            classvalue += "," + q;
                                        }

                                        classvalue += "," + id;

                                        treeItem.Tag = classvalue;
                                        treeItem.Header = description;
                                        int n;

                                        // Only paths containing 'option' in any letter case whose
                                        // id is not an integer get a placeholder child and so an
                                        // expander arrow; other children load their level when
                                        // they are selected.
                                        if (classvalue.ToLower().Contains("option") && !int.TryParse(id, out n))
                                        {
                                            TreeViewItem treeItem2 = new TreeViewItem();
                                            treeItem2.Tag = "";
                                            treeItem2.Header = "";
                                            treeItem.Items.Add(treeItem2);
                                        }
                                        tvItem.Items.Add(treeItem);
                                    }
                                    catch (Exception ex)
                                    {
                                        Func.SystemLogger(Define.LogStatus.Error, this, strArry[i]);
                                        Func.SystemLogger(Define.LogStatus.Error, this, ex.Message + Environment.NewLine + ex.StackTrace);
                                    }
                                }
                            }
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.Error, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }
        List<TreeViewItem> treeViewItemList = new List<TreeViewItem>();
        /// <summary>
        /// Selects the child of tvItem that lies on the saved path. The work is posted at
        /// ContextIdle, so it runs after pending higher-priority work. The selection raises
        /// SelectedItemChanged, which loads that child and, while isGetLastSymbol holds, calls this
        /// method again one level deeper, walking the whole path.
        /// </summary>
        private void SelectLastSymbol(TreeViewItem tvItem)
        {
            treeView.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ContextIdle, (System.Threading.ThreadStart)(() =>
            {
                try
                {
                    // While no path has been recorded under the current class (m_key empty), the
                    // path comes from defaultClassID; otherwise it comes from this class's
                    // dict_classID entry.
                    if (defaultClassID != "" && m_key == "") 
                    {
                        string[] arry = defaultClassID.Split(',');
                        foreach (TreeViewItem item in tvItem.Items)
                        {
                            // Prefixes of three, four and five levels are tried in that order
                            // against each child. Saved 'A,B,C,D' selects child 'A,B,C' under node
                            // 'A,B' through the first test, and child 'A,B,C,D' under node 'A,B,C'
                            // through the second.
                            if (arry.Length > 2 && arry[0] + "," + arry[1] + "," + arry[2] == item.Tag.ToString())
                            {
                                item.IsSelected = true;
                                item.BringIntoView();
                                break;
                            }
                            else if (arry.Length > 3 && arry[0] + "," + arry[1] + "," + arry[2] + "," + arry[3] == item.Tag.ToString())
                            {
                                item.IsSelected = true;
                                item.BringIntoView();
                                break;
                            }
                            else if (arry.Length > 4 && arry[0] + "," + arry[1] + "," + arry[2] + "," + arry[3] + "," + arry[4] == item.Tag.ToString())
                            {
                                item.IsSelected = true;
                                item.BringIntoView();
                                break;
                            }
                        }
                    }
                    else
                    {
                            if (dict_classID.TryGetValue(m_classID, out m_key))
                            {
                                string[] arry = m_key.Split(',');
                                foreach (TreeViewItem item in tvItem.Items)
                                {
                                    if (arry.Length > 2 && arry[0] + "," + arry[1] + "," + arry[2] == item.Tag.ToString())
                                    {
                                        // Clearing isGetLastSymbol ends the walk: after a
                                        // three-level match unless the class key contains OPT, and
                                        // after every four-level match.
                                        if (!arry[0].Contains("OPT"))
                                        {
                                            isGetLastSymbol = false;
                                        }
                                        item.IsSelected = true;
                                        item.BringIntoView();
                                        break;
                                    }
                                    else if (arry.Length > 3 && arry[0] + "," + arry[1] + "," + arry[2] + "," + arry[3] == item.Tag.ToString())
                                    {
                                        isGetLastSymbol = false;
                                        item.IsSelected = true;
                                        item.BringIntoView();
                                        break;
                                    }
                                    else if (arry.Length > 4 && arry[0] + "," + arry[1] + "," + arry[2] + "," + arry[3] + "," + arry[4] == item.Tag.ToString())
                                    {
                                        item.IsSelected = true;
                                        item.BringIntoView();
                                        break;
                                    }
                                }
                            }
                    }
                }
                catch (Exception e)
                {
                    // A failure clears the SelectClassID app property before it logs the key being
                    // restored.
                    Func.SetAppProperty("SelectClassID", "");
                    Func.SystemLogger(Define.LogStatus.Information, this, "SelectClassID = " + m_key);
                    Func.SystemLogger(Define.LogStatus.Error, this, e.Message + Environment.NewLine + e.StackTrace);
                }
            }
            ));
        }
        
        /// <summary>
        /// Every tree selection loads the selected node's children; during a restore it also
        /// continues down the saved path.
        /// </summary>
        private void treeView_SelectedItemChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<object> e)
        {
            try
            {
                TreeViewItem tvItem = treeView.SelectedItem as TreeViewItem;
                GetChildItem(tvItem);
                if (isGetLastSymbol)
                    SelectLastSymbol(tvItem);
            }
            catch (Exception t)
            {
                Func.SystemLogger(Define.LogStatus.Error, this, t.Message + Environment.NewLine + t.StackTrace);
            }
        }

        /// <summary>
        /// Fills the combo with the top-level classifications from an all-empty query, posted at
        /// ContextIdle. A 'key,value' entry becomes an item with Name key and Content value, and a
        /// bare entry is used for both. IsReset rereads DefaultSymbolClassType from the app
        /// properties; otherwise the constructor's value is kept.
        /// </summary>
        private void GetSymbolClassification(object state, bool IsReset = true)
        {
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ContextIdle, (System.Threading.ThreadStart)(() =>
                {
                    try
                    {
                            string result = QuoteAPI.GetSymbolClassifications("", "", "", "", "");
                            if (IsReset)
                            {
                                DefaultSymbolClassType = Func.GetAppProperty("DefaultSymbolClassType", "").ToString();
                            }
                                
                            Func.SystemLogger(Define.LogStatus.Information, this, "GetSymbolClassifications return = " + result);
                            if (result != "")
                            {
                                string[] strArry = result.Split('|');
                                int selectIndex = 0;
                                // Clearing raises SelectionChanged with no selection; setting
                                // SelectedIndex afterwards raises it again with the chosen item,
                                // and that second event reloads the tree.
                                comboBox.Items.Clear();
                                for (int i = 0; i < strArry.Length; i++)
                                {
                                    string strValue = strArry[i];
                                    string[] strArr = strValue.Split(',');
                                    if (strValue != "")
                                    {
                                        string key = "";
                                        string value = "";
                                        if (strArr.Length > 1)
                                        {
                                            key = strArr[0];
                                            value = strArr[1];
                                        }
                                        else
                                        {
                                            key = strValue;
                                            value = strValue;
                                        }
                                        bool isExist = false;
                                        foreach (ComboBoxItem item in comboBox.Items)
                                        {
                                            if (item.Name == strValue)
                                                isExist = true;
                                        }
                                        if (!isExist)
                                        {
                                            // The item whose key or text equals
                                            // DefaultSymbolClassType is preselected, e.g. 'F'
                                            // matches the entry 'F,Name' by its key; with no match
                                            // the selected index stays 0.
                                            if (DefaultSymbolClassType == key || DefaultSymbolClassType == value)
                                            {
                                                selectIndex = i;
                                                m_classification = key;
                                            }
                                            ComboBoxItem item = new ComboBoxItem();
                                            item.Name = key;
                                            item.Content = value;
                                            comboBox.Items.Add(item);
                                        }
                                    }
                                }
                                comboBox.SelectedIndex = selectIndex;
                                System.Threading.Thread thread = new System.Threading.Thread(() => 
                                { 
                                    GetGroupList(); 
                                });
                            }
                    }
                    catch (Exception ex)
                    {
                        Func.SystemLogger(Define.LogStatus.Error, this, ex.Message + Environment.NewLine + ex.StackTrace);
                    }
                }
            ));
        }
        /// <summary>
        /// MsgType 2 carries connection status: code 1 is logged as connected and sets
        /// tcoreIsConnected, and code 0 clears it; other types and codes are ignored.
        /// </summary>
        private void QuoteAPI_OnCommandMsg(int MsgType, int MsgCode, string MsgString)
        {
            if (MsgType == 2)
            {
                if (MsgCode == 0)
                {
                    tcoreIsConnected = false;
                }
                else if (MsgCode == 1)
                {
                    Func.SystemLogger(Define.LogStatus.Information, this, "[CONNECT_STATUS_CONNECTED]");
                    tcoreIsConnected = true;
                    if (isFirstTime == true)
                    {
                        isFirstTime = false;
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the first tree level for m_classification and queues the restore of the saved
        /// path. It runs on a worker thread. The loading indicator and the rebuild are posted at
        /// Normal priority and the restore at ContextIdle, so the dispatcher runs the restore after
        /// the rebuild has filled the tree and removed the indicator.
        /// </summary>
        private void GetGroupList()
        {
            try
            {
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (System.Threading.ThreadStart)(() =>
                    {
                        LoadingIndicator = GenerateGif();
                        LoadingIndicator.Visibility = System.Windows.Visibility.Visible;
                        comboBox.IsEnabled = false;
                    }));
                list_class.Clear();
                treeViewItemList = new List<TreeViewItem>();
                m_index = 0;
                string firstitem = "";
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (System.Threading.ThreadStart)(() =>
                {
                    try
                    {
                        // The handler is detached while the items are cleared and refilled, so
                        // removing a selected node does not run GetChildItem on nodes being
                        // discarded.
                        treeView.SelectedItemChanged -= treeView_SelectedItemChanged;
                        treeView.Items.Clear();
                        if (QuoteAPI != null)
                        {

                            // The reply lists second-level entries as 'name,description'; each
                            // becomes a node tagged 'class,name', e.g. class 'F' and entry
                            // 'X,desc' give Tag 'F,X'.
                            string[] arry = QuoteAPI.GetSymbolClassifications(m_classification, "", "", "", "").Split('|');
                            for (int i = 0; i < arry.Length; i++)
                            {
                                try
                                {
                                    string[] strs = arry[i].Split(',');
                                    string name = strs[0];
                                    string desc = strs[1];
                                    TreeViewItem treeItem = new TreeViewItem();
                                    treeItem.Tag = m_classification + "," + name;
                                    treeItem.Header = desc;
                                    if (string.IsNullOrWhiteSpace(firstitem))
                                    {
                                        firstitem = name;
                                    }
                                    // Every first-level node gets a placeholder child so it shows
                                    // an expander; GetChildItem replaces it on the first selection
                                    // or expansion.
                                    TreeViewItem treeItem2 = new TreeViewItem();
                                    treeItem2.Tag = "";
                                    treeItem2.Header = "";
                                    treeItem.Items.Add(treeItem2);
                                    treeView.Items.Add(treeItem);
                                }
                                catch (Exception ex)
                                {
                                    Func.SystemLogger(Define.LogStatus.Error, this, arry[i]);
                                    Func.SystemLogger(Define.LogStatus.Error, this, ex.Message + Environment.NewLine + ex.StackTrace);
                                }
                            }
                        }
                        treeView.SelectedItemChanged += treeView_SelectedItemChanged;
                        // Removes the indicator created by the first post and enables the combo
                        // again.
                        if (LoadingIndicator != null)
                        {
                            LoadingIndicator.Visibility = System.Windows.Visibility.Hidden;
                            LoadingIndicator.GifSource = "";
                            this.myGrid.Children.Remove(LoadingIndicator);
                            LoadingIndicator = null;
                            comboBox.IsEnabled = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        Func.SystemLogger(Define.LogStatus.Error, this, ex.Message + Environment.NewLine + ex.StackTrace);
                    }

                }));
                // Read on the worker thread after both posts are queued, so it holds what earlier
                // leaf loads and selections saved.
                defaultClassID = Func.GetAppProperty("DefaultClassID", "").ToString();
                Func.SystemLogger(Define.LogStatus.Information, this, "DefaultClassID = " + defaultClassID);
                treeView.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ContextIdle, (System.Threading.ThreadStart)(() =>
                {
                    // The walk flag is set before the selection below, so that selection continues
                    // into SelectLastSymbol through SelectedItemChanged.
                    isGetLastSymbol = true;
                    // Feeds the quote list for the saved path by following it, then each first
                    // child, down to a leaf.
                    GetDefaultDetail(defaultClassID);
                    //Last Selected Symbol because reconnection.
                    if (defaultClassID != "" && m_key == "") 
                    {
                        try
                        {
                            string[] arry = defaultClassID.Split(',');
                            foreach (TreeViewItem item in treeView.Items)
                            {
                               
                                // Only the first two levels are matched here, e.g. saved 'F,X,07'
                                // selects node 'F,X'; SelectLastSymbol reaches the deeper levels.
                                if (arry.Length > 1 && arry[0] + "," + arry[1] == item.Tag.ToString())
                                {
                                    item.IsSelected = true;
                                    item.BringIntoView();
                                    break;
                                }

                            }
                        }
                        catch (Exception ex)
                        {
                            Func.SystemLogger(Define.LogStatus.Error, this, "defaultClassID = " + defaultClassID);
                            Func.SystemLogger(Define.LogStatus.Error, this, ex.Message + Environment.NewLine + ex.StackTrace);
                        }
                    }
                    else if (dict_classID.TryGetValue(m_classID, out m_key))
                    {
                        try
                        {
                        string[] arry = m_key.Split(',');
                        foreach (TreeViewItem item in treeView.Items)
                        {

                            if (arry[0] + "," + arry[1] == item.Tag.ToString())
                            {
                                item.IsSelected = true;
                                item.BringIntoView();
                                break;
                            }

                        }
                    }
                        catch (Exception ex)
                        {
                            Func.SystemLogger(Define.LogStatus.Error, this, "SelectClassID = " + m_key);
                            Func.SystemLogger(Define.LogStatus.Error, this, ex.Message + Environment.NewLine + ex.StackTrace);
                        }
                    }
                }));

            }
            catch (Exception ex)
            {

                Func.SystemLogger(Define.LogStatus.Error, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Follows a comma path down to a leaf. It queries the path's levels; if the reply is a
        /// child list, it recurses with the first child's id appended. A 'TC.' list or
        /// 'Call,C|Put,P' reply goes to TransToQuote with the path plus the first entry's first
        /// field, e.g. 'A,B', then 'A,B,x1', until the payload 'A,B,x1,Call'. A path of more than
        /// five parts matches no branch, leaves result empty and ends the recursion.
        /// </summary>
        private void GetDefaultDetail(string id)
        {
            try
            {
                string[] strs = id.Split(',');
                string c = "";
                string o = "";
                string t = "";
                string q = "";
                string r = "";
                string result = "";
                if (strs.Length <= 1)
                {
                    c = strs[0];
                    result = QuoteAPI.GetSymbolClassifications(c, "", "", "", "");
                }
                else if (strs.Length <= 2)
                {
                    c = strs[0];
                    o = strs[1];
                    result = QuoteAPI.GetSymbolClassifications(c, o, "", "", "");
                }
                else if (strs.Length <= 3)
                {
                    c = strs[0];
                    o = strs[1];
                    t = strs[2];
                    result = QuoteAPI.GetSymbolClassifications(c, o, t, "", "");
                }
                else if (strs.Length <= 4)
                {
                    c = strs[0];
                    o = strs[1];
                    t = strs[2];
                    q = strs[3];
                    result = QuoteAPI.GetSymbolClassifications(c, o, t, q, "");
                }
                else if (strs.Length <= 5)
                {
                    c = strs[0];
                    o = strs[1];
                    t = strs[2];
                    q = strs[3];
                    r = strs[4];
                    result = QuoteAPI.GetSymbolClassifications(c, o, t, q, r);
                }

                if (result == "")
                {
                        Func.SystemLogger(Define.LogStatus.Information, this, "[GetChildItem] 取得的分類表為空 " + "GetSymbolClassifications(" + c + "," + o + "," + t + "," + q + "," + r + ") -> " + result);
                        return;
                }
                string[] arry = result.Split('|');
                
                if (arry.Count() > 0)
                {

                    string[] s2 = arry[0].Split(',');

                    if (result.StartsWith("TC.") || result == "Call,C|Put,P")
                    {
                        TransToQuote(result, id + "," + s2[0]);
                    }
                    else
                    {
                        GetDefaultDetail(id + "," + s2[0]);
                    }
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.Error, this, "ClassID = " + id);
                Func.SystemLogger(Define.LogStatus.Error, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }
        private void GetNoDefaultShow(string firstitem)
        {
            try
            {
                string c = "", o = "";
                if (QuoteAPI != null)
                {

                    string result = QuoteAPI.GetSymbolClassifications(m_classification, firstitem, "", "", "");
                    if (result == "")
                    {
                        Func.SystemLogger(Define.LogStatus.Information, this, "[GetChildItem] 取得的分類表為空 " + "GetSymbolClassifications(" + m_classification + "," + firstitem + ") -> " + result);
                        return;
                    }
                    string[] arry = result.Split('|');
                    if (arry.Count() > 0)
                    {

                        c = arry[0].Split(',')[0];

                        string res = QuoteAPI.GetSymbolClassifications(m_classification, firstitem, c, "", "");
                        string[] arry2 = res.Split('|');
                        if (arry2.Count() > 0)
                        {
                            if (res.StartsWith("TC.") || res == "Call,C|Put,P")
                            {
                                TransToQuote(res, c);
                            }
                            else
                            {
                                o = arry2[0].Split(',')[0];
                                string res2 = QuoteAPI.GetSymbolClassifications(m_classification, firstitem, c, o, "");
                                string[] arry3 = res2.Split('|');
                                if (res2.StartsWith("TC.") || res2 == "Call,C|Put,P")
                                {
                                    if (res2 == "Call,C|Put,P")
                                    {
                                        o = m_classification + "," + firstitem + "," + c + "," + o + ",Call";
                                    }
                                    TransToQuote(result, o);
                                }
                            }
                        }

                    }
                }
            }
            catch (Exception e)
            {
                Func.SystemLogger(Define.LogStatus.Error, this, e.Message + Environment.NewLine + e.StackTrace);
            }
        }
        /// <summary>
        /// Splits a 'TC.' reply into symbols for UserControl1.SubList, with classname as its class
        /// argument; any other reply sends classname as a QuoteMoniterMessage, as GetChildItem does
        /// for the Call/Put case.
        /// </summary>
        private void TransToQuote(string symbol,string classname)
        {
            if (symbol.StartsWith("TC."))
            {
                string[] symbollist = symbol.Split('|');
                List<string> list = new List<string>();
                for (int i = 0; i < symbollist.Length; i++)
                {
                    list.Add(symbollist[i]);
                }
                if (Quote.UserControl1.self != null)
                    Quote.UserControl1.self.SubList(list, classname, true, "");
            }
            else
            {
                Func.SendMessage(this, Define.MessageType.Action, classname, "QuoteMoniterMessage");
            }
        }
        /// <summary>
        /// Receives the framework messages registered in the constructor; a QuoteCustomChangeSymbol
        /// message stores its DataObject's Symbol for the next leaf load.
        /// </summary>
        public void OnFrameworkMessageEx(object sender, Define.MessageType MsgType, object MsgData, object Group)
        {
            
                string strGroup = Group.ToString();
                if (strGroup == "QuoteCustomChangeSymbol")
                {
                    DataObject dataobj = MsgData as DataObject;
                    targetSymbol = dataobj.Symbol;
                }
           
        }
        #region load gif
        /// <summary>
        /// Builds the loading indicator, styled by the LoadingIndicator resource and spanning three
        /// rows and two columns of myGrid, and adds it to the grid; GetGroupList removes it when
        /// the rebuild finishes.
        /// </summary>
        private GifImage GenerateGif()
        {
            var gif = new GifImage();
            System.Windows.Controls.Grid.SetRow(gif, 0);
            System.Windows.Controls.Grid.SetColumn(gif, 0);
            System.Windows.Controls.Grid.SetRowSpan(gif, 3);
            System.Windows.Controls.Grid.SetColumnSpan(gif, 2);
            gif.Style = (System.Windows.Style)Func.GetResource("LoadingIndicator", null);
            string Path = Prop.AppDictionariesRPath;
            // The animation file is loaded relative to the application's site of origin, under
            // Prop.AppDictionariesRPath.
            gif.GifSource = "pack://siteoforigin:,,,/" + Path + "Images/loading.gif";
            System.Windows.Controls.Grid.SetRow(gif, 1);
            this.myGrid.Children.Add(gif);
            return gif;
        }
        #endregion

        TreeViewItem SelectTreeViewItem(ItemCollection Collection, string Value)
        {
            if (Collection == null) return null;

            foreach (TreeViewItem Itm in Collection)
            {
                if (Itm.Tag != null && Itm.Tag.ToString().Equals(Value))
                {
                    Itm.IsSelected = true;

                    return Itm;
                }

                if (Itm.Items != null)
                {
                    var find = SelectTreeViewItem(Itm.Items, Value);
                    if (find != null)
                    {
                        Itm.IsExpanded = true;
                        Itm.BringIntoView();
                        return find;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Loads a node's children when its expander is checked. The selection handler is detached
        /// meanwhile, so GetChildItem runs once. SelectLastSymbol's selection is posted and runs
        /// after the handler is attached again, so it still triggers loading of the next level.
        /// </summary>
        private void Expander_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            var toggleButton = sender as System.Windows.Controls.Primitives.ToggleButton;
            treeView.SelectedItemChanged -= treeView_SelectedItemChanged;
            if (toggleButton.IsChecked == true)
            {
                TreeViewItem tvItem = toggleButton.TemplatedParent as TreeViewItem;
                if (tvItem != null && tvItem.Tag != null)
                {
                    Func.SystemLogger(Define.LogStatus.Information, this, tvItem.Tag.ToString());

                    GetChildItem(tvItem);
                    SelectLastSymbol(tvItem);
                }
            }
            treeView.SelectedItemChanged += treeView_SelectedItemChanged;
            
        }
    }
}
