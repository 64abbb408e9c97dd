/*
 * Drives the main window's Apps menu, its system menu commands, the controller settings tabs and
 * the shutdown and self-update paths. Launched apps get menu entries placed by the AppItemOrder
 * ranking, and clicking one forwards to the matching AppListItemSmall2 tile. Install-complete
 * events rebuild settings tabs from each controller folder's culture-specific info.xml and flag
 * tabs whose controller has a pending zip. Closing either hides the window or runs CloseSystem.
 * CloseSystem and DoSystemUpdate both stop Apps before TCore, and only then end the current
 * process.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Permissions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using APPManager.Download;
using APPManager.SystemManager;
using APPManager.UserControls;
using Gma.QrCodeNet.Encoding.Windows.Render;
using I4Framework;
using static I4Framework.Define;
using I4Framework.Serializable;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SevenZip;
using TCMemberLoginAPILib;
using Control = System.Windows.Controls.Control;
using MessageBox = System.Windows.MessageBox;
using UserControl = System.Windows.Controls.UserControl;
using MenuItem = System.Windows.Controls.MenuItem;
using Application = System.Windows.Application;
using Timer = System.Threading.Timer;
using BarcodeQrCode;

namespace APPManager
{
    /// <summary>
    /// MainContent.xaml 的互動邏輯
    /// </summary>
    public partial class MainContent : UserControl
    {
        /// <summary>
        /// Removes the first menu entry whose Tag text equals appid and stops there. Entries that
        /// are not MenuItem, such as separators, are skipped. Any exception is logged together with
        /// json_appIdList.
        /// </summary>
        public void RemoveAppMenuItem(string appid)
        {
            try
            {
                // Iterates a snapshot array so that removing from menu_apps.Items cannot disturb
                // the enumeration.
                foreach (object item in menu_apps.Items.Cast<object>().ToArray())
                {
                    MenuItem item_inner = item as MenuItem;
                    if (item_inner != null && item_inner.Tag.ToString() == appid)
                    {
                        menu_apps.Items.Remove(item);
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.Error, this, ex.Message + Environment.NewLine + ex.StackTrace + " app list data = " + json_appIdList);
            }
        }

        /// <summary>
        /// Adds a menu entry for appid unless one with the same Tag is already present, so repeated
        /// calls for one app leave a single entry. The Tag holds the appid and the icon is copied
        /// from the matching tile.
        /// </summary>
        public void AddAppMenuItem(string appid, string appname)
        {
            try
            {
                foreach (object item in menu_apps.Items.Cast<object>().ToArray())
                {
                    MenuItem item_inner = item as MenuItem;

                    if (item_inner != null && item_inner.Tag.ToString() == appid)
                    {
                        return;
                    }
                }

                MenuItem mi = new MenuItem();
                mi.Header = appname;
                mi.Tag = appid;
                // All app entries share item_Click, which uses the Tag to find the tile to
                // trigger.
                mi.Click += item_Click;

                // Reuses the tile's image source at 16x16. If no tile has this appid, the entry
                // has no icon.
                foreach (AppListItemSmall2 asm in list_appListItemSmall2)
                {
                    if (asm.appId == appid)
                    {
                        Image img = new Image();
                        img.Source = asm.image.Source;
                        img.Height = 16;
                        img.Width = 16;
                        mi.Icon = img;
                        break;
                    }
                }

                // With no ordering list, entries are appended in arrival order. With one, the loop
                // below inserts before the first existing entry the new one should precede.
                if (AppItemOrder.Count > 0)
                {
                    // An empty menu has nothing to compare against, so the entry is simply added.
                    if (menu_apps.Items.Count == 0)
                    {
                        menu_apps.Items.Add(mi);
                    }
                    else
                    {
                        bool check_success = false;
                        foreach (object item in menu_apps.Items.Cast<object>().ToArray())
                        {
                            MenuItem mi_inner = item as MenuItem;
                            // A non-MenuItem or an untagged item marks the end of the app entries,
                            // so the new entry goes just before it. Example: with order [A,B,C]
                            // and menu [A, C, separator], adding D, which is not in the order,
                            // matches neither rule below and lands before the separator.
                            if (mi_inner == null || mi_inner.Tag == null)
                            {
                                int index = menu_apps.Items.IndexOf(item);
                                menu_apps.Items.Insert(index, mi);
                                check_success = true;
                                break;
                            }
                            int order_index_mi = AppItemOrder.IndexOf(mi.Tag.ToString());
                            int order_index_mi_inner = AppItemOrder.IndexOf(mi_inner.Tag.ToString());
                            // Ranked apps go ahead of any unranked app already listed.
                            if (order_index_mi_inner < 0 && order_index_mi >= 0)
                            {
                                int index = menu_apps.Items.IndexOf(mi_inner);
                                menu_apps.Items.Insert(index, mi);
                                check_success = true;
                                break;
                            }
                            // Both ranked: insert before the first entry with a higher rank.
                            // Example: with order [A,B,C] and menu [A,C], adding B compares 1<0
                            // (no), then 1<2 (yes), so B goes before C.
                            if (order_index_mi >= 0 && order_index_mi_inner >= 0 && order_index_mi < order_index_mi_inner)
                            {
                                int index = menu_apps.Items.IndexOf(mi_inner);
                                menu_apps.Items.Insert(index, mi);
                                check_success = true;
                                break;
                            }
                        }
                        // No position matched, for example the new entry ranks after every ranked
                        // entry and no separator follows, so it goes at the end.
                        if (!check_success)
                        {
                            menu_apps.Items.Add(mi);
                        }
                    }
                }
                else
                {
                    menu_apps.Items.Add(mi);
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.Error, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Makes a menu click behave like a click on the app's tile image, by calling that tile's
        /// mouse-up handler with null event args. Entries without a Tag do nothing.
        /// </summary>
        void item_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MenuItem mi = sender as MenuItem;

                if (mi.Tag == null)
                    return;

                string tag = mi.Tag.ToString();

                foreach (AppListItemSmall2 item in list_appListItemSmall2)
                {
                    if (item.appId == tag)
                    {
                        item.image_MouseLeftButtonUp(item.image, null);
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.Error, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Dispatches system menu commands by the clicked MenuItem's Tag string. Most windows are
        /// created on first use and kept in fields, so later clicks reshow and activate the same
        /// instance. A non-MenuItem sender is treated as the system-message image.
        /// </summary>
        void menu_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MenuItem mi = sender as MenuItem;

                if (mi != null)
                {
                    switch (mi.Tag.ToString())
                    {
                        case "kill_apps":
                            // Stops the Apps processes only. TCore and this window stay up.
                            KillProcess("Apps", false, true);
                            break;
                        case "logout":
                            // Logout reuses the exit button handler; null sender and args are
                            // passed.
                            btn_exit_Click(null, null);
                            break;
                        case "connections":
                            connWin.Show();
                            connWin.Activate();
                            break;
                        case "app_store":
                            // The store page is placed into the store window only the first time,
                            // so page1_3 keeps its state between openings.
                            if (appStoreWin.Context.Content == null)
                            {
                                appStoreWin.Context.Content = page1_3;
                            }
                            appStoreWin.Show();
                            appStoreWin.Activate();
                            break;
                        case "help":
                            if (helpWin == null)
                            {
                                helpWin = new HelpWindow();
                            }
                            helpWin.Show();
                            helpWin.Activate();
                            break;
                        case "system_setting":
                            if (settingWin == null)
                            {
                                settingWin = new SettingWindow();
                            }
                            settingWin.Show();
                            settingWin.Activate();
                            break;
                        case "system_update":
                            // Counts open update confirmations on self before the modal dialog of
                            // type 1 blocks this handler.
                            self.UpdateConfirmDialogCount++;
                            DialogWindow diag = new DialogWindow(1, true, "", "", true);
                            diag.Owner = System.Windows.Application.Current.MainWindow;
                            diag.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
                            diag.ShowDialog();
                            break;
                        case "trace_account_group":
                            if (tradeAccountGroupWin == null)
                            {
                                tradeAccountGroupWin = new TradeAccountGroupWindow();
                            }
                            tradeAccountGroupWin.Show();
                            tradeAccountGroupWin.Activate();
                            break;
                        case "quote":
                            if (quoteWin == null)
                            {
                                quoteWin = new QuoteAccountWindow();
                            }
                            quoteWin.Show();
                            quoteWin.Activate();
                            break;
                        case "price_display":
                            if (priceWin == null)
                            {
                                priceWin = new PriceDisplayWindow();
                            }
                            priceWin.Show();
                            priceWin.Activate();
                            break;
                        case "mc_alertTopic":
                            // ret receives the TopicPublish output but is not read afterwards.
                            object ret = null;
                            memberAPI.TopicPublish("ALERT_TOPIC", 0, "MCTraderTrade", ref ret);
                            Func.SystemLogger(LogStatus.Normal, this, "TopicPublish ALERT_TOPIC 0");
                            break;
                        case "mc_changeHot":
                            // Confirmation dialog. Only an explicit true result publishes
                            // MCCHANGEHOT with value 1.
                            DialogWindow diag_changeHot = new DialogWindow((int)DialogWindow.DialogType.ChangeHot, true, "", "", true);
                            try
                            {
                                // If setting Owner throws, for example when the main window has
                                // not yet been shown, the catch makes the dialog stand alone:
                                // centered, in the taskbar, with the app title plus the culture
                                // postfix.
                                diag_changeHot.Owner = System.Windows.Application.Current.MainWindow;
                                // A MainWindowPostfix of "4" centers the dialog on screen rather
                                // than using the default position.
                                if (MainWindowPostfix == "4")
                                {
                                    diag_changeHot.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
                                }
                            }
                            catch (Exception)
                            {
                                diag_changeHot.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
                                diag_changeHot.ShowInTaskbar = true;
                                diag_changeHot.Title = Func.GetResource("App.LoginWindowTitle", Func.GetResource("App.Name", "").ToString()) + Func.GetAppGlobalPermanentData("Postfix." + Prop.AppCulture);
                            }

                            diag_changeHot.ShowDialog();
                            diag_changeHot.Activate();
                            if (diag_changeHot.DialogResult != null && diag_changeHot.DialogResult.Value == true)
                            {
                                // ret was declared in the mc_alertTopic case. Switch sections
                                // share one scope, so here it is only reassigned.
                                ret = null;
                                memberAPI.TopicPublish("MCCHANGEHOT", 1, "", ref ret);
                                Func.SystemLogger(LogStatus.Normal, this, "TopicPublish MCCHANGEHOT 1");
                            }
                            break;
                        case "risk_setting":
                            // Unlike the other windows, an existing risk window is reloaded before
                            // being reshown, so it reflects current settings rather than what it
                            // held when last closed.
                            if (riskWin == null)
                            {
                                riskWin = new RiskSettingWindow();
                            }
                            else
                            {
                                riskWin.Reload();
                            }
                            riskWin.Show();
                            riskWin.Activate();
                            break;
                        case "mcgo_setting":
                            if (mcgoWin == null)
                            {
                                mcgoWin = new MCgoSettingWindow();
                            }
                            else
                            {
                                // Same reload-on-reuse rule as the risk setting window.
                                mcgoWin.Reload();
                            }
                            mcgoWin.Show();
                            mcgoWin.Activate(); 
                            break;
                    }
                }
                else
                {
                    Image img = sender as Image;
                    // Only an Image whose Tag is "system_message" opens the log. Other images are
                    // ignored.
                    if (img != null && img.Tag.ToString() == "system_message")
                    {
                        ShowSystemMessageLog();
                    }
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.Error, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Queues, on the UI thread, removal of settings tabs whose APPID is no longer in
        /// list_controller. Tabs without a Hashtable tag are kept. If none remain, the settings
        /// button is hidden, and the view moves to page 1,1 when the settings page is on screen.
        /// Returns at once when page8 does not exist.
        /// </summary>
        void UpdateControllerList()
        {
            if (page8 == null)
                return;

            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,
                new ThreadStart(delegate
                {
                    // Tabs are collected first and removed afterwards, because removing from
                    // tabControl.Items while enumerating it would break the foreach.
                    List<TabItem> removeList = new List<TabItem>();
                    foreach (TabItem tabItem in page8.tabControl.Items)
                    {
                        if (tabItem.Tag != null)
                        {
                            Hashtable hash = tabItem.Tag as Hashtable;
                            // list_controller is viewed as IEnumerable<object>, so Contains
                            // compares the boxed APPID with object Equals.
                            if (hash != null && !((IEnumerable<object>)list_controller).Contains(hash["APPID"]))
                            {
                                removeList.Add(tabItem);
                            }
                        }
                    }
                    foreach (TabItem item in removeList)
                    {
                        page8.tabControl.Items.Remove(item);
                    }
                    // The visibility check means the page switch happens only when the last tab
                    // has just gone, not on every call with an empty control.
                    if (page8.tabControl.Items.Count == 0 && btn11.Visibility == System.Windows.Visibility.Visible)
                    {
                        btn11.Visibility = System.Windows.Visibility.Collapsed;
                        if (Context.Content == page8)
                        {
                            ShowPage(1, 1);
                        }
                    }
                }));
        }

        /// <summary>
        /// A failed download lifts the gray overlay. The event can arrive off the UI thread, hence
        /// the dispatcher.
        /// </summary>
        void downloadingWindow_OnFailedEvent(object sender, EventArgs e)
        {
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,
                new ThreadStart(delegate
                {
                    GrayWindow(false);
                }));
        }

        void downloadingWindow_OnDownloadCompletedEvent(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// After an install, if the app was queued to run, a LoadApp message is published for its
        /// appId. In that case the overlay is left to the load path. Otherwise, and when the sender
        /// is not a DownloadingApp, the overlay is lifted here.
        /// </summary>
        void downloadingWindow_OnInstalledCompletedEvent(object sender, EventArgs e)
        {
            DownloadingApp downloadingApp = sender as DownloadingApp;
            if (downloadingApp != null)
            {
                if (hash_waitToExec_app.ContainsKey(downloadingApp.appId))
                {
                    Func.SendMessage(this, MessageType.Publish, downloadingApp.appId, "LoadApp");
                }
                else
                {
                    Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,
                    new ThreadStart(delegate
                    {
                        GrayWindow(false);
                    }));
                }
            }
            else
            {
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,
                    new ThreadStart(delegate
                    {
                        GrayWindow(false);
                    }));
            }

            // Runs on every path, so settings tabs of newly installed controllers are added.
            AddSystemSetting();
        }

        /// <summary>
        /// Scans every subfolder of controllerPath for a folder named after the AppCulture setting
        /// and reads its info.xml. It adds one settings tab per NAME entry, paired by position with
        /// the COMPONENT entry, so "General,Risk" with "X.Gen,X.Risk" yields two tabs. The work is
        /// queued on the UI thread. Errors in one controller are logged with tag 1 and the scan
        /// moves on; errors in the folder scan itself are logged with tag 2.
        /// </summary>
        void AddSystemSetting()
        {
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,
                new ThreadStart(delegate
                {
                    try
                    {
                        string appCulture = Func.GetAppGlobalPermanentData("AppCulture", "");

                        //設定項目
                        string path = controllerPath;
                        DirectoryInfo parentFolder = new DirectoryInfo(path);
                        DirectoryInfo[] controllerList = parentFolder.GetDirectories();
                        foreach (DirectoryInfo controller in controllerList)
                        {
                            try
                            {
                                // With an empty culture no controller is scanned, since the
                                // resource and info paths depend on it.
                                if (appCulture != "" && Directory.Exists(controller.FullName + "\\" + appCulture))
                                {
                                    string subAppId2 = controller.FullName + "\\" + appCulture + "\\info.xml";
                                    Property<string, string> property = AppInfo.GetAppInfoMap(subAppId2, this);
                                    // Both keys must be present. COMPONENT needs at least as many
                                    // comma entries as NAME, otherwise indexing throws and the
                                    // rest of that controller is skipped via the tag 1 catch.
                                    if (property != null && property.ContainsKey("NAME") && property.ContainsKey("COMPONENT"))
                                    {
                                        string[] name = property["NAME"].Split(',');
                                        string[] component = property["COMPONENT"].Split(',');
                                        for (int i = 0; i < name.Length; i++)
                                        {
                                            string key = name[i];
                                            string component_key = component[i];

                                            string dll_path = "";
                                            // The DLL is searched in the controller root, not the
                                            // culture folder. If several DLLs exist, the last one
                                            // returned by GetFiles is used.
                                            FileInfo[] dirfile = controller.GetFiles();
                                            foreach (FileInfo file in dirfile)
                                            {
                                                if (file.Extension.ToLower() == ".dll")
                                                {
                                                    dll_path = file.FullName;
                                                }
                                            }

                                            // This runs at start-up and after each install: a controller
                                            // tab already on the page is not added again.
                                            bool found = page8.tabControl.Items.OfType<TabItem>().Any(t => t.Tag is Hashtable h && (string)h["APPID"] == controller.Name && (string)h["NAME"] == key);

                                            // This table becomes the tab Tag. UpdateControllerList
                                            // reads APPID from it, tabItem_Loaded reads APPID and
                                            // NAME, and the duplicate check matches on APPID plus
                                            // NAME.
                                            Hashtable controllerHash = new Hashtable();
                                            controllerHash["APPID"] = controller.Name;
                                            controllerHash["NAME"] = key;
                                            controllerHash["COMPONENT"] = component_key;
                                            controllerHash["DLL"] = dll_path;
                                            controllerHash["RESOURCE"] = controller.FullName + "\\" + appCulture; ;
                                            controllerHash["PATH"] = controller.FullName;

                                            if (!found)
                                            {
                                                //New settings tab page.
                                                TabItem newTab = new TabItem();
                                                //Header tab page.
                                                newTab.Header = key;
                                                newTab.Tag = controllerHash;
                                                newTab.Loaded += tabItem_Loaded;

                                                // The string and style dictionaries are loaded
                                                // before the component is created, so the control
                                                // can resolve its resources when constructed.
                                                string controllerResource = controllerHash["RESOURCE"].ToString();
                                                Func.LoadResourceDictionary(controllerResource + "\\Setting.Strings.xaml");
                                                Func.LoadResourceDictionary(controllerResource + "\\Setting.Styles.xaml");

                                                // COMPONENT is the class to instantiate from the
                                                // DLL. If nothing comes back, or the result is not a
                                                // UserControl, the tab is still added, with no
                                                // content.
                                                object controlObject = Func.LoadAssemblyClass(dll_path, component_key);

                                                if (controlObject != null)
                                                {
                                                    //Will load the setting UI.
                                                    UserControl control = controlObject as UserControl;

                                                    if (control != null)
                                                    {
                                                        Hashtable controlHash = new Hashtable();
                                                        // The control gets its own Tag carrying the culture
                                                        // resource folder as PATH.
                                                        controlHash["PATH"] = controllerHash["RESOURCE"].ToString();
                                                        control.Tag = controlHash;

                                                        //Load from setting UI.
                                                        newTab.Content = control;

                                                        //check is need update
                                                        DirectoryInfo dir = new DirectoryInfo(controllerPath);
                                                        // A zip in controllerPath whose name starts with the
                                                        // APPID marks the tab. Example: APPID "abc" and
                                                        // "abc_2.zip" give the header "Name(Need update)",
                                                        // using resource APPM.k1302. The match is by prefix
                                                        // only.
                                                        FileInfo[] filelist = dir.GetFiles();
                                                        foreach (FileInfo file_inner in filelist)
                                                        {
                                                            if (file_inner.Extension.ToLower() == ".zip" && file_inner.Name.StartsWith(controllerHash["APPID"].ToString()))
                                                            {
                                                                newTab.Header = controllerHash["NAME"].ToString() + "(" + Func.GetResource("APPM.k1302", "Need update") + ")";
                                                                break;
                                                            }
                                                        }
                                                    }
                                                }

                                                //Add this tab to Setting tabControl to show.
                                                page8.tabControl.Items.Add(newTab);
                                                // Any added tab makes the settings button visible.
                                                // UpdateControllerList hides it again once no tabs
                                                // remain.
                                                btn11.Visibility = System.Windows.Visibility.Visible;
                                            }
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                Func.SystemLogger(LogStatus.Error, this, "[AddSystemSetting] 1 " + ex.Message + Environment.NewLine + ex.StackTrace);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Func.SystemLogger(LogStatus.Error, this, "[AddSystemSetting] 2 " + ex.Message + Environment.NewLine + ex.StackTrace);
                    }
                }));
        }

        /// <summary>
        /// Repeats the pending-zip check each time a settings tab loads, so a zip that arrived
        /// after the tab was built still marks its header. Tabs whose Tag is not a Hashtable are
        /// left as they are.
        /// </summary>
        void tabItem_Loaded(object sender, RoutedEventArgs e)
        {
            TabItem tabItem = sender as TabItem;
            if (tabItem != null && tabItem.Tag != null)
            {
                Hashtable tabItemHash = tabItem.Tag as Hashtable;
                if (tabItemHash != null)
                {
                    DirectoryInfo dir = new DirectoryInfo(controllerPath);
                    FileInfo[] filelist = dir.GetFiles();
                    foreach (FileInfo file in filelist)
                    {
                        if (file.Extension.ToLower() == ".zip" && file.Name.StartsWith(tabItemHash["APPID"].ToString()))
                        {
                            tabItem.Header = tabItemHash["NAME"].ToString() + "(" + Func.GetResource("APPM.k1302", "Need update") + ")";
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Marks update.xml for update, stores the app name in it and saves it. It then stops Apps
        /// and TCore, starts the updater and kills this process. The stop-and-launch part runs only
        /// when CheckAliveOrderFromTCore returns true; otherwise the method ends after saving.
        /// </summary>
        public static void DoSystemUpdate()
        {
            Func.SystemLogger(LogStatus.Normal, Application.Current, "[DoSystemUpdate] start");
            string fileName = Prop.AppRootPath + "update.xml";
            System.Xml.XmlDocument xd = new System.Xml.XmlDocument();
            // A null XmlResolver stops the document from fetching external entities or DTDs while
            // loading.
            xd.XmlResolver = null;
            xd.Load(fileName);
            System.Xml.XmlNodeList xmlNodeList = xd.SelectNodes("//property");
            bool findAppManagerName = false;
            foreach (System.Xml.XmlNode xn in xmlNodeList)
            {
                // Attributes are read by position: the first is taken as the key and the second as
                // the value. A property element with fewer than two attributes would throw here.
                System.Xml.XmlAttributeCollection field = xn.Attributes;
                if (field[0].Value == "NeedUpdate")
                {
                    // NeedUpdate is set to "1". The two version keys are matched so they are left
                    // unchanged.
                    field[1].Value = "1";
                }
                else if (field[0].Value == "TCoreCurrVer")
                {
                }
                else if (field[0].Value == "TCoreNewVer")
                {
                }
                else if (field[0].Value == "AppManagerName")
                {
                    findAppManagerName = true;
                    field[1].Value = Func.GetResource("App.Name", "APP Manager").ToString();
                }
            }

            // When no AppManagerName entry exists, a <property key=... value=...> element is
            // appended under the root element. If there is no root element, parentNode is null and
            // the append throws.
            if (!findAppManagerName)
            {
                System.Xml.XmlAttribute attr1 = xd.CreateAttribute("key");
                attr1.Value = "AppManagerName";
                System.Xml.XmlAttribute attr2 = xd.CreateAttribute("value");
                attr2.Value = Func.GetResource("App.Name", "APP Manager").ToString();
                System.Xml.XmlNode parentNode = xd.SelectSingleNode("//root");
                System.Xml.XmlNode node = xd.CreateNode(System.Xml.XmlNodeType.Element, "property", null);
                node.Attributes.Append(attr1);
                node.Attributes.Append(attr2);
                parentNode.AppendChild(node);
            }

            // The file is saved before TCore is checked or any process is stopped, so the
            // NeedUpdate flag persists even when the update does not start.
            xd.Save(fileName);

            bool isTransactionModuleOccupy = CheckAliveOrderFromTCore();

            if (isTransactionModuleOccupy)
            {
                // A non-modal progress dialog (second argument false), so the kill steps below can
                // run while it is on screen.
                DialogWindow diag1 = new DialogWindow((int)DialogWindow.DialogType.UpdateProcessing, false, "", "", true);
                try
                {
                    diag1.Owner = System.Windows.Application.Current.MainWindow;
                    if (MainWindowPostfix == "4")
                    {
                        diag1.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
                    }
                }
                catch (Exception)
                {
                    diag1.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
                }
                diag1.Show();
                diag1.Activate();
                var killAppsSucess = KillProcess("Apps", false, true);
                // TCore is stopped only if stopping Apps succeeded; the && short-circuits.
                var killTCoreSucess = killAppsSucess && KillProcess("TCore", true, true);
                if (killAppsSucess && killTCoreSucess) 
                {
                    try
                    {
                        string updateProgram = Prop.FinalExeName;
                        // Prefers Prop.FinalExeName when it is set and present in the app root.
                        // Otherwise it falls back to UpdateI4Framework.exe, which must also exist.
                        if (updateProgram == "" || !File.Exists(Prop.AppRootPath + updateProgram))
                        {
                            updateProgram = "UpdateI4Framework.exe";
                        }
                        if (File.Exists(Prop.AppRootPath + updateProgram))
                        {
                            if (m_notifyIcon != null)
                            {
                                // The tray icon is disposed explicitly because killing the process
                                // below skips the normal shutdown that would remove it.
                                m_notifyIcon.Dispose();
                            }

                            Func.SystemLogger(LogStatus.Normal, Application.Current, "[DoSystemUpdate] start UpdateI4Framework");
                            ProcessStartInfo processStartInfo = new ProcessStartInfo();
                            processStartInfo.FileName = Prop.AppRootPath + updateProgram;
                            processStartInfo.WorkingDirectory = Prop.AppRootPath;
                            // Spaces in the title are replaced with "[]" so the title travels as
                            // one argument. Example: "APP Manager 4" becomes "APP[]Manager[]4".
                            // Any extern_args follow after a single space.
                            processStartInfo.Arguments = (Func.GetResource("App.LoginWindowTitle", Func.GetResource("App.Name", "").ToString()) + Func.GetAppGlobalPermanentData("Postfix." + Prop.AppCulture)).Replace(" ", "[]");
                            if (extern_args != "")
                            {
                                processStartInfo.Arguments = processStartInfo.Arguments + " " + extern_args;
                            }
                            processStartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                            processStartInfo.UseShellExecute = false;
                            processStartInfo.CreateNoWindow = true;
                            Process.Start(processStartInfo);
                            Func.SystemLogger(LogStatus.Normal, Application.Current, "[DoSystemUpdate] args = " + processStartInfo.Arguments);
                            // Ending the process here means diag1.Close below is reached only when
                            // the updater is missing, launching fails, or the kills did not both
                            // succeed.
                            Process.GetCurrentProcess().Kill();
                        }
                        else
                        {
                            MessageBox.Show(Func.GetResource("APPM.k959", "Update Manager not exist").ToString());
                        }
                    }
                    catch (Exception ex)
                    {
                        Func.SystemLogger(LogStatus.Error, null, ex.Message + Environment.NewLine + ex.StackTrace);
                    }
                }
                diag1.Close();
            }
        }

        /// <summary>
        /// Turns closing the main window into hiding it: the window is hidden and the close is
        /// cancelled, so the application keeps running.
        /// </summary>
        static void MainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            Func.SystemLogger(LogStatus.Normal, null, "[MainWindow_Closing]");
            System.Windows.Application.Current.MainWindow.Hide();
            e.Cancel = true;
        }

        /// <summary>
        /// Applies the saved CloseOption: "1" hides the window and "2" shuts everything down. When
        /// none is saved, the user picks one in CloseOptionWindow with the main window grayed.
        /// Cancelling leaves everything as it was.
        /// </summary>
        void btn_close_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string closeOption = Func.GetAppCommonProperty("CloseOption", "").ToString();

                if (closeOption == "")
                {
                    GrayWindow(true);
                    CloseOptionWindow win = new CloseOptionWindow();
                    win.Owner = System.Windows.Application.Current.MainWindow;
                    if (MainWindowPostfix == "4")
                    {
                        win.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
                    }
                    win.ShowDialog();

                    GrayWindow(false);
                    // If the user confirms without either radio button checked, closeOption stays
                    // "" and neither branch below acts.
                    if (win.DialogResult != null && win.DialogResult.Value == true)
                    {
                        if (win.radioBtn_hide.IsChecked != null && win.radioBtn_hide.IsChecked.Value == true)
                        {
                            closeOption = "1";
                        }
                        else if (win.radioBtn_close.IsChecked != null && win.radioBtn_close.IsChecked.Value == true)
                        {
                            closeOption = "2";
                        }
                        if (win.checkBox_doNotShowAgain.IsChecked != null && win.checkBox_doNotShowAgain.IsChecked.Value == true)
                        {
                            // The choice is stored only when "do not show again" is checked, and
                            // other components are told through AppManager_ChangeCloseOption.
                            Func.SetAppCommonProperty("CloseOption", closeOption);
                            Func.SendMessage(this, MessageType.Publish, null, "AppManager_ChangeCloseOption");
                        }
                    }
                    else
                    {
                        return;
                    }
                }

                if (closeOption == "1")
                {
                    Application.Current.MainWindow.Hide();
                }
                else if (closeOption == "2")
                {
                    bool killKey = true;
                    // Closing from this button asks CloseSystem to use the core quit path for
                    // TCore.
                    CloseSystem(killKey);
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.Error, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
            // Runs after every non-returning path, including errors, so the overlay never stays
            // on.
            GrayWindow(false);
        }

        /// <summary>
        /// Show main form(login and register).
        /// </summary>
        void ShowMainWindow(bool waitTCoreKill = true, double x = -1, double y = -1)
        {
            // Brings the main window forward and keeps it on screen when someone is logged in.
            // With no login and the login window hidden, it either restarts TCore and reconnects,
            // or, when waitTCoreKill is false, resets the login form to the failed state and
            // closes the loading dialog.
            Func.SystemLogger(LogStatus.Normal, this, "[ShowMainWindow] waitTCoreKill=" + waitTCoreKill + " x= " + x + " y=" + y);
            try
            {
                Func.SystemLogger(LogStatus.Normal, this, "[ShowMainWindow] waitTCoreKill=" + waitTCoreKill + " x=" + x + " y=" + y + " login_id=" + login_id);
                // While firstNeedChange_win is open in the normal state, nothing else is shown.
                if (firstNeedChange_win != null && firstNeedChange_win.WindowState == WindowState.Normal)
                {
                    Func.SystemLogger(LogStatus.Normal, this, "[ShowMainWindow] return... do nothing");
                    return;
                }
                if (login_id == "" && loginWin.Visibility != System.Windows.Visibility.Visible)
                {
                    if (waitTCoreKill)
                    {
                        // Stops TCore before reconnecting so the new connection does not meet the
                        // old instance.
                        KillProcess("TCore", false, true);
                        ConnectTCore(true);
                    }
                    else
                    {
                        if (login_id == "")
                        {
                            // Re-enables login and register with the login-failed message from
                            // resource ErrorMsg.k00.
                            Common.loginData.ErrMsg = Func.GetResource("ErrorMsg.k00", "Login fail").ToString();
                            Common.loginData.LoginEnable = true;
                            Common.loginData.RegisterEnable = true;
                            if (Common.loadingDialog != null)
                            {
                                Common.loadingDialog.Close();
                                Common.loadingDialog = null;
                            }
                        }
                    }
                }
                else
                {
                    System.Windows.Application.Current.MainWindow.WindowState = WindowState.Normal;
                    // Setting Topmost true, showing and activating, then clearing Topmost brings
                    // the window to the front without leaving it always on top.
                    System.Windows.Application.Current.MainWindow.Topmost = true;
                    System.Windows.Application.Current.MainWindow.Show();
                    System.Windows.Application.Current.MainWindow.Activate();
                    System.Windows.Application.Current.MainWindow.Topmost = false;

                    // Called before the bounds check below, which reads the workingArea_ bounds.
                    GetAllWorkingArea();

                    // Given a point, the window is centered on it. Example: x=800 with ActualWidth
                    // 400 gives Left=600.
                    if (x != -1 && y != -1)
                    {
                        System.Windows.Application.Current.MainWindow.Left = x - System.Windows.Application.Current.MainWindow.ActualWidth / 2;
                        System.Windows.Application.Current.MainWindow.Top = y - System.Windows.Application.Current.MainWindow.ActualHeight / 2;
                    }

                    // If the top-left corner lies outside the working area bounds, the window is
                    // moved to 0,0 so it cannot be left off screen.
                    if (!(System.Windows.Application.Current.MainWindow.Left >= workingArea_left &&
                        System.Windows.Application.Current.MainWindow.Left < workingArea_right &&
                        System.Windows.Application.Current.MainWindow.Top >= workingArea_top &&
                        System.Windows.Application.Current.MainWindow.Top < workingArea_bottom))
                    {
                        System.Windows.Application.Current.MainWindow.Left = 0;
                        System.Windows.Application.Current.MainWindow.Top = 0;
                    }

                    if (Common.isCTP)
                    {
                        this.btn12.Visibility = System.Windows.Visibility.Collapsed;
                    }
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.Error, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }
        /// <summary>
        /// Shuts down the whole application. Timers are disposed, Apps is stopped, then TCore, and
        /// the process is killed. Logged-in users can be asked to confirm, and an online MC blocks
        /// the close. If either kill fails, the method returns with the progress dialog still open
        /// and the process alive.
        /// </summary>
        public void CloseSystem(bool useCoreQuit = false, bool confirmMsg = true, bool killMCApp = true)
        {
            Func.SystemLogger(LogStatus.Normal, this, "CloseSystem useCoreQuit = " + useCoreQuit + " confirmMsg = " + confirmMsg);
            try
            {
                if(islogined){
                    // On confirmation, shutdown continues only when CheckAliveOrderFromTCore
                    // returns true. Declining, or a false result, lifts the overlay and returns.
                    if (confirmMsg)
                    {
                        DialogWindow diag_closeConfirm = new DialogWindow((int)DialogWindow.DialogType.CloseConfirm, true, "", "", true);
                        try
                        {
                            diag_closeConfirm.Owner = System.Windows.Application.Current.MainWindow;
                            if (MainWindowPostfix == "4")
                            {
                                diag_closeConfirm.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
                            }
                        }
                        catch (Exception)
                        {
                            diag_closeConfirm.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
                            diag_closeConfirm.ShowInTaskbar = true;
                            diag_closeConfirm.Title = Func.GetResource("App.LoginWindowTitle", Func.GetResource("App.Name", "").ToString()) + Func.GetAppGlobalPermanentData("Postfix." + Prop.AppCulture);
                        }
                        diag_closeConfirm.ShowDialog();
                        diag_closeConfirm.Activate();
                        if (diag_closeConfirm.DialogResult != null && diag_closeConfirm.DialogResult.Value == true)
                        {
                            var isTransactionModuleOccupy = CheckAliveOrderFromTCore();
                            if (!isTransactionModuleOccupy)
                            {
                                GrayWindow(false);
                                return;
                            }
                        }
                        else
                        {
                            GrayWindow(false);
                            return;
                        }
                    }
                }
                if (login_id != "")
                {
                    // CheckMCRunning returning true stops the close while any login id is set.
                    bool result = CheckMCRunning();// 關閉 Admin 前檢查MC是否在線;
                    if (result)
                    {
                        return;
                    }
                }

                DialogWindow diag = new DialogWindow((int)DialogWindow.DialogType.UpdateProcessing, false, "", "", true);
                try
                {
                    diag.Owner = System.Windows.Application.Current.MainWindow;
                    if (MainWindowPostfix == "4")
                    {
                        diag.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
                    }
                }
                catch (Exception)
                {
                    diag.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
                }
                diag.Show();
                diag.Activate();
                // The app list and update timers are disposed first, so no timer callback runs
                // while processes are being stopped.
                if (appIdListTimer != null)
                {
                    appIdListTimer.Dispose();
                }
                if (updateTimer != null)
                {
                    updateTimer.Dispose();
                }
                // killMCApp is passed to the Apps kill and useCoreQuit to the TCore kill. TCore is
                // attempted only after Apps succeeded.
                var killAppsSucess = KillProcess("Apps", false, killMCApp);
                var killTCoreSucess = killAppsSucess && KillProcess("TCore", useCoreQuit, true);
                if (killAppsSucess && killTCoreSucess)
                {
                    if (m_notifyIcon != null)
                    {
                        m_notifyIcon.Dispose();
                    }
                    diag.Close();
                    // The process is killed outright, so nothing after this line runs.
                    Process.GetCurrentProcess().Kill();
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.Error, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }
    }
}
