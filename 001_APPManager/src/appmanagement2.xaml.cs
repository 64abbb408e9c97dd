/*
 * Builds the app-manager toolbar: one row of icons for the locally installed charting tools and
 * one row of app tiles that can be added, removed and updated. The constructor lists the charting
 * tools, registers four message groups and hooks Loaded, which restarts the shared timers and
 * sizes the main window after layout. Adding or removing a tile resizes the window and the toolbar
 * column. "Update all" fills the shared update queue and closes running app processes before the
 * first update starts. Each "PleaseDoNextAppUpdate" message then continues either the queue or a
 * layout-driven pass that launches the layout's apps at the end.
 */
using I4Framework;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace APPManager
{
    /// <summary>
    /// appmanagement2.xaml 的交互逻辑
    /// </summary>
    public partial class AppManagement2 : UserControl
    {
        /// <summary>
        /// Last constructed instance, set in the constructor, so other code can reach the live
        /// control without a reference to it.
        /// </summary>
        public static AppManagement2 self;
        /// <summary>
        /// True while a layout-driven update pass (CheckIfAppNeedUpdate2) still has apps to update;
        /// it decides how the next "PleaseDoNextAppUpdate" message is handled.
        /// </summary>
        private bool updateAll_applayout = false;
        /// <summary>
        /// Layout whose apps are launched once the layout-driven update pass runs out of apps; kept
        /// between messages because each step runs in a separate call.
        /// </summary>
        private string updateAll_layout_name = "";

        public AppManagement2()
        {
            InitializeComponent();
            // Set before ShowMCApps and the message registration so anything reached through the
            // static field during the rest of construction already sees this instance.
            self = this;
            Loaded += AppManagement2_Loaded;
            // These four group names are the ones OnFrameworkMessageEx switches on; any other
            // group reaching it falls to the default branch and is ignored.
            Func.RegisterMessage(this, "RefreshUpdateCount", false);
            Func.RegisterMessage(this, "PleaseDoNextAppUpdate", false);
            Func.RegisterMessage(this, "CancelUpdateAll", false);
            Func.RegisterMessage(this, "UpdateAppCountText", false);
            // The charting-tool icons are built once here, so tools installed later do not appear
            // until a new instance is created.
            ShowMCApps();
            try
            {
                // Only window postfix "4" with a non-Dark theme recolors the two separator lines;
                // a failure here is swallowed so theming never stops construction.
                if (MainContent.MainWindowPostfix == "4" && MainContent.AppExtendedResources != "Dark")
                {
                    line1.Stroke = new BrushConverter().ConvertFromString("#DBDEE1") as SolidColorBrush;
                    line2.Stroke = new BrushConverter().ConvertFromString("#DBDEE1") as SolidColorBrush;
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Adds one clickable icon for an executable, taking the picture from the file's associated
        /// Windows icon; a path that no longer exists is skipped silently.
        /// </summary>
        private void AddMCApp(string exePath, string tag, string name)
        {
            if (File.Exists(exePath))
            {
                Image image = new Image();
                image.Style = (Style)Func.GetResource("AppItemImageStyle", null);
                image.ToolTip = name;
                // The tag is passed to ExecMCApp on click, and item_MouseLeftButtonUp ignores
                // icons whose tag is null.
                image.Tag = tag;
                image.VerticalAlignment = VerticalAlignment.Top;
                image.Margin = new Thickness(5, 8, 5, 5);
                image.UseLayoutRounding = true;
                // ExtractAssociatedIcon gives a GDI icon, and CreateBitmapSourceFromHIcon turns
                // its handle into a WPF image source at the icon's own size.
                System.Drawing.Icon icon = System.Drawing.Icon.ExtractAssociatedIcon(exePath);
                ImageSource imageSource = System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
                image.Source = imageSource;
                image.MouseLeftButtonUp += item_MouseLeftButtonUp;
                this.stackPanel_mc.Children.Add(image);
            }
        }

        /// <summary>
        /// Probes two install roots for each charting tool and adds at most one icon per tool, from
        /// the first root where the executable exists. Any exception is logged and ends the scan,
        /// so icons added before it stay in the panel.
        /// </summary>
        private void ShowMCApps()
        {
            try
            {
                string mc_root32 = MainContent.mc_root32;
                string mc_root64 = MainContent.mc_root64;
                string mc_exe32 = MainContent.mc_exe32;
                string mc_exe64 = MainContent.mc_exe64;
                // On a 64-bit OS the two roots and executable names are swapped, so the 64-bit
                // install is probed first and the 32-bit one becomes the fallback.
                if (Environment.Is64BitOperatingSystem)
                {
                    mc_root32 = MainContent.mc_root64;
                    mc_root64 = MainContent.mc_root32;
                    mc_exe32 = MainContent.mc_exe64;
                    mc_exe64 = MainContent.mc_exe32;
                }
                if (File.Exists(mc_root32 + mc_exe32))
                {
                    string exePath = mc_root32 + mc_exe32;
                    // The main charting app gets the short tag "MC"; the helper tools below use
                    // their executable file name as the tag.
                    string tag = "MC";
                    string name = "MultiCharts";
                    AddMCApp(exePath, tag, name);
                }
                else if (File.Exists(mc_root64 + mc_exe64))
                {
                    string exePath = mc_root64 + mc_exe64;
                    string tag = "MC";
                    string name = "MultiCharts";
                    AddMCApp(exePath, tag, name);
                }

                // Helper executables are looked up by a fixed file name in whichever root holds
                // them, and each is probed separately from the main app, so tools can come from
                // different roots.
                if (File.Exists(mc_root32 + "QuoteManager.exe"))
                {
                    string exePath = mc_root32 + "QuoteManager.exe";
                    string tag = "QuoteManager.exe";
                    // The display name comes from a localized resource key, with the English text
                    // as the fallback when the key is missing.
                    string name = Func.GetResource("APPM.k107", "QuoteManager").ToString();
                    AddMCApp(exePath, tag, name);
                }
                else if (File.Exists(mc_root64 + "QuoteManager.exe"))
                {
                    string exePath = mc_root64 + "QuoteManager.exe";
                    string tag = "QuoteManager.exe";
                    string name = Func.GetResource("APPM.k107", "QuoteManager").ToString();
                    AddMCApp(exePath, tag, name);
                }

                if (File.Exists(mc_root32 + "PLEditor.exe"))
                {
                    string exePath = mc_root32 + "PLEditor.exe";
                    string tag = "PLEditor.exe";
                    string name = Func.GetResource("APPM.k108", "PowerLanguage Editor").ToString();
                    AddMCApp(exePath, tag, name);
                }
                else if (File.Exists(mc_root64 + "PLEditor.exe"))
                {
                    string exePath = mc_root64 + "PLEditor.exe";
                    string tag = "PLEditor.exe";
                    string name = Func.GetResource("APPM.k108", "PowerLanguage Editor").ToString();
                    AddMCApp(exePath, tag, name);
                }

                if (File.Exists(mc_root32 + "OR3DVisualizer.exe"))
                {
                    string exePath = mc_root32 + "OR3DVisualizer.exe";
                    string tag = "OR3DVisualizer.exe";
                    string name = Func.GetResource("APPM.k109", "3D Optimization Charts").ToString();
                    AddMCApp(exePath, tag, name);
                }
                else if (File.Exists(mc_root64 + "OR3DVisualizer.exe"))
                {
                    string exePath = mc_root64 + "OR3DVisualizer.exe";
                    string tag = "OR3DVisualizer.exe";
                    string name = Func.GetResource("APPM.k109", "3D Optimization Charts").ToString();
                    AddMCApp(exePath, tag, name);
                }

                if (File.Exists(mc_root32 + "AlviZo.exe"))
                {
                    string exePath = mc_root32 + "AlviZo.exe";
                    string tag = "AlviZo.exe";
                    string name = Func.GetResource("APPM.k110", "Portfolio Trader").ToString();
                    // The version check has its own try block, so an unreadable version or a null
                    // ProductVersion leaves the default name and the icon is still added.
                    try
                    {
                        FileVersionInfo fileVersion = FileVersionInfo.GetVersionInfo(mc_root32 + "AlviZo.exe");
                        string productVersion = fileVersion.ProductVersion;
                        // A product version starting with "8.8" gets a different display name for
                        // the same executable.
                        if (productVersion.StartsWith("8.8"))
                        {
                            name = Func.GetResource("APPM.k111", "Portfolio Backtester").ToString();
                        }
                    }
                    catch (Exception) { }
                    AddMCApp(exePath, tag, name);
                }
                else if (File.Exists(mc_root64 + "AlviZo.exe"))
                {
                    string exePath = mc_root64 + "AlviZo.exe";
                    string tag = "AlviZo.exe";
                    string name = Func.GetResource("APPM.k110", "Portfolio Trader").ToString();
                    try
                    {
                        FileVersionInfo fileVersion = FileVersionInfo.GetVersionInfo(mc_root64 + "AlviZo.exe");
                        string productVersion = fileVersion.ProductVersion;
                        if (productVersion.StartsWith("8.8"))
                        {
                            name = Func.GetResource("APPM.k111", "Portfolio Backtester").ToString();
                        }
                    }
                    catch (Exception) { }
                    AddMCApp(exePath, tag, name);
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Forwards an icon click to ExecMCApp with the tooltip text as the display name and the
        /// tag as the executable key; a sender that is not an Image throws and is logged.
        /// </summary>
        private void item_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Image image = sender as Image;
                if (image.Tag != null)
                {
                    string tip = image.ToolTip.ToString();
                    string tag = image.Tag.ToString();
                    MainContent.self.ExecMCApp(tip, tag);
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// The "go to app list" area switches the main content to page index 1.
        /// </summary>
        private void stackPanel_goToAppList_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            MainContent.self.ShowPage(1);
        }

        /// <summary>
        /// Queues every tile whose update button is visible and starts the first update. If a login
        /// button is visible, a login dialog is shown instead and nothing is queued.
        /// </summary>
        private void btn_updateAll_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The visible btn3 or menu-bar btn4 is used as the sign that no user is logged in;
                // the whole update-all path is skipped in that case.
                if ((MainContent.self.btn3.Visibility == Visibility.Visible) || (MenuBar.btn4 != null && MenuBar.btn4.Visibility == Visibility.Visible))
                {
                    DialogWindow loginWin = new DialogWindow((int)Define.DialogType.LOGIN, true);
                    try
                    {
                        // Owner setting is tried first; if it throws, the dialog is shown as a
                        // standalone window with its own taskbar entry and a title built from
                        // localized resources.
                        loginWin.Owner = Application.Current.MainWindow;
                        if (MainContent.MainWindowPostfix == "4")
                        {
                            loginWin.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
                        }
                    }
                    catch (Exception)
                    {
                        loginWin.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                        loginWin.ShowInTaskbar = true;
                        loginWin.Title = Func.GetResource("App.LoginWindowTitle", Func.GetResource("App.Name", "").ToString()).ToString() + Func.GetAppGlobalPermanentData("Postfix." + Prop.AppCulture, "", false).ToString();
                    }
                    bool? result = loginWin.ShowDialog();
                    
                    loginWin.Activate();
                    return;
                }
                
                // The shared cancel flag is cleared first, so a cancel from an earlier batch does
                // not stop this one.
                APPManager.Download.DownloadingApp.cancelDownload = false;
                foreach (AppListItemSmall2 item in stackPanel.Children)
                {
                    // Ids already in the shared queue are not added again, so a second click does
                    // not queue duplicates.
                    if (item.btn_update.Visibility == Visibility.Visible && !MainContent.update_queue.Contains(item.appId))
                    {
                        MainContent.update_queue.Add(item.appId);
                    }
                }
                // A true result means the running apps were not closed (declined or failed); the
                // queue stays filled but no update is started.
                if (AppList.KillRunningApps(MainContent.update_queue))
                {
                    return;
                }
                MainContent.GrayWindow(false);
                // Queued tiles have update and delete disabled and show "Waiting" until their turn
                // comes.
                foreach (AppListItemSmall2 item in stackPanel.Children)
                {
                    if (MainContent.update_queue.Contains(item.appId))
                    {
                        item.btn_update.IsEnabled = false;
                        item.btn_delete.IsEnabled = false;
                        item.btn_update.Content = Func.GetResource("APPM.k949", "Waiting").ToString();
                    }
                }

                // In manager mode "2" the large tiles for the same ids are also switched from
                // execute to a disabled "Waiting" install button.
                if (MainContent.NewAppManager == "2")
                {
                    foreach (AppListItemBig2 item in MainContent.list_appListItemBig2)
                    {
                        if (MainContent.update_queue.Contains(item.appId))
                        {
                            item.btn_execute.Visibility = Visibility.Collapsed;
                            item.btn_install.Visibility = Visibility.Visible;
                            item.btn_install.IsEnabled = false;
                            item.btn_install.Content = Func.GetResource("APPM.k949", "Waiting").ToString();
                        }
                    }
                }
                
                // Starts processing the queue; later steps are driven by "PleaseDoNextAppUpdate"
                // messages handled in OnFrameworkMessageEx.
                MainContent.self.CheckUpdateQueue();
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Each time the control loads, the shared update timer is restarted after 100 ms and the
        /// app-id list timer after 1000 ms, both keeping their configured periods.
        /// </summary>
        private void AppManagement2_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (MainContent.self.updateTimer != null)
                {
                    MainContent.self.updateTimer.Change(100, MainContent.self.timerStartTime);
                }
                if (MainContent.self.appIdListTimer != null)
                {
                    MainContent.self.appIdListTimer.Change(1000, MainContent.self.appIdListTimerStartTime);
                }
                // Sizing is posted at ContextIdle so it runs after the pending layout pass, once
                // the panels hold their items.
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ContextIdle, new System.Threading.ThreadStart(delegate ()
                {
                    UpdateAppManagerWidth();
                }));
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Inserts a tile at its place in the saved order when manager mode is "1" or "2" and an
        /// order list exists; otherwise appends it. A tile already in the panel is not added twice,
        /// but the window is still resized.
        /// </summary>
        public void AddItem(AppListItemSmall2 item)
        {
            try
            {
                if (MainContent.NewAppManager == "1" || MainContent.NewAppManager == "2")
                {
                    if (MainContent.AppItemOrder.Count > 0)
                    {
                        if (!stackPanel.Children.Contains(item))
                        {
                            if (stackPanel.Children.Count == 0)
                            {
                                stackPanel.Children.Add(item);
                            }
                            else
                            {
                                bool check = false;
                                // The children are copied to an array first, so inserting into the
                                // panel does not change the collection being looped over.
                                foreach (AppListItemSmall2 ai in stackPanel.Children.Cast<AppListItemSmall2>().ToArray())
                                {
                                    // The new tile goes before the first child that has no saved
                                    // position or a later one. With order [A,B,C] and panel [A,C],
                                    // adding B (index 1) skips A (0) and goes before C (2), giving
                                    // [A,B,C]. A tile missing from the order never matches and is
                                    // appended.
                                    var index_i = MainContent.AppItemOrder.IndexOf(item.appId);
                                    var index_ai = MainContent.AppItemOrder.IndexOf(ai.appId);
                                    if (index_ai < 0 && index_i >= 0)
                                    {
                                        int c = stackPanel.Children.IndexOf(ai);
                                        stackPanel.Children.Insert(c, item);
                                        check = true;
                                        break;
                                    }
                                    else if (index_i >= 0 && index_ai >= 0 && index_i < index_ai)
                                    {
                                        int c = stackPanel.Children.IndexOf(ai);
                                        stackPanel.Children.Insert(c, item);
                                        check = true;
                                        break;
                                    }
                                }
                                if (!check)
                                {
                                    stackPanel.Children.Add(item);
                                }
                            }
                        }
                    }
                    else
                    {
                        if (!stackPanel.Children.Contains(item))
                        {
                            stackPanel.Children.Add(item);
                        }
                    }
                }
                else
                {
                    if (!stackPanel.Children.Contains(item))
                    {
                        stackPanel.Children.Add(item);
                    }
                }
                // The background, window width and toolbar column are refreshed after every add,
                // since the tile count feeds both sizes.
                UpdateItemBGColor();
                UpdateAppManagerWidth();
                UpdateToolBarWidth();
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Collapses the tile column and its separator when no tiles are shown, and lets the column
        /// size to its content otherwise.
        /// </summary>
        private void UpdateToolBarWidth()
        {
            try
            {
                if (stackPanel.Children.Count == 0)
                {
                    grid.ColumnDefinitions[1].Width = new GridLength(0);
                    line1.Visibility = Visibility.Collapsed;
                }
                else
                {
                    grid.ColumnDefinitions[1].Width = new GridLength(1, GridUnitType.Auto);
                    line1.Visibility = Visibility.Visible;
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Sets the main window width to 45 per tile and per tool icon, plus 45 and 5, clamped to
        /// 365–1000. Example: 3 tiles and 2 icons give 5*45+50 = 275, raised to 365; 20 tiles and 5
        /// icons give 1175, capped at 1000.
        /// </summary>
        private void UpdateAppManagerWidth()
        {
            try
            {
                int count1 = stackPanel.Children.Count;
                int count2 = stackPanel_mc.Children.Count;
                double width = 0;
                if (count1 > 0)
                {
                    width += count1 * 45;
                }
                if (count2 > 0)
                {
                    width += count2 * 45;
                }
                width += 45;
                width += 5;

                if (width > 1000)
                {
                    width = 1000;
                }
                if (width < 365)
                {
                    width = 365;
                }

                // The width is applied to the application main window, not to this control, so the
                // whole window grows or shrinks with the tile count.
                Application.Current.MainWindow.Width = width;
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Removing a tile that is not in the panel still refreshes the sizes; there is no error
        /// for a missing tile.
        /// </summary>
        public void RemoveItem(AppListItemSmall2 item)
        {
            try
            {
                if (stackPanel.Children.Contains(item))
                {
                    stackPanel.Children.Remove(item);
                }
                UpdateItemBGColor();
                UpdateAppManagerWidth();
                UpdateToolBarWidth();
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        private void UpdateItemBGColor()
        {
        }

        /// <summary>
        /// Starts an update on every small tile whose id is in the queue, working on a copy so the
        /// queue can change meanwhile. Only the last matched id is taken off the queue afterward.
        /// </summary>
        private void CheckIfAppNeedUpdate()
        {
            try
            {
                string ctemp = "";
                foreach (string appid in MainContent.update_queue.ToList())
                {
                    foreach (AppListItemSmall2 item in MainContent.list_appListItemSmall2)
                    {
                        if (item.appId == appid)
                        {
                            ctemp = appid;
                            item.DoUpdate(false);
                            break;
                        }
                    }
                }
                MainContent.update_queue.Remove(ctemp);
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// One step of the layout-driven update: starts the first tile that has a pending update
        /// and belongs to the layout, then waits for the next "PleaseDoNextAppUpdate" message to
        /// call it again. When no tile matches, it launches the layout's apps.
        /// </summary>
        public void CheckIfAppNeedUpdate2(string layout_name = "")
        {
            try
            {
                bool check = false;
                string ctemp = "";
                foreach (var item in stackPanel.Children)
                {
                    var ali = item as AppListItemSmall2;
                    // A tile counts only if its id is both in the pending-update table and in the
                    // layout's app table; the loop stops after starting one update.
                    if (ali != null && MainContent.self.hash_update_app.ContainsKey(ali.appId) && MainContent.hash_layout_appid.ContainsKey(ali.appId))
                    {
                        check = true;
                        ctemp = ali.appId;
                        ali.DoUpdate(true);
                        break;
                    }
                }
                // With no match, ctemp stays empty and the Remove finds nothing to take out.
                MainContent.update_queue.Remove(ctemp);
                if (!check)
                {
                    updateAll_applayout = false;
                    // Uses the layout-settings screen when it exists, and the workspace otherwise,
                    // to launch the layout's apps.
                    if (LayoutSetting.self == null)
                    {
                        SystemManager.WorkSpace.self.ExecuteLayoutApps(null, layout_name);
                    }
                    else
                    {
                        LayoutSetting.self.ExecuteLayoutApps(null, layout_name);
                    }
                }
                else
                {
                    // Keeps the layout name so the next message step can finish with the same
                    // layout once all its updates are done.
                    updateAll_applayout = true;
                    updateAll_layout_name = layout_name;
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Framework message handler for the groups registered in the constructor; the group name
        /// decides the action and any exception is logged.
        /// </summary>
        public void OnFrameworkMessageEx(object sender, Define.MessageType MsgType, object MsgData, object Group)
        {
            try
            {
                switch (Group.ToString())
                {
                    case "PleaseDoNextAppUpdate":
                        // A layout-driven pass takes priority; otherwise the next queued update
                        // starts only when the queue is not empty.
                        if (updateAll_applayout)
                        {
                            CheckIfAppNeedUpdate2(updateAll_layout_name);
                        }
                        else
                        {
                            if (MainContent.update_queue.Count > 0)
                            {
                                MainContent.self.CheckUpdateQueue();
                            }
                        }
                        break;
                    case "CancelUpdateAll":
                        // Only ends the layout-driven pass; the layout's apps are then not
                        // launched when the updates stop.
                        updateAll_applayout = false;
                        break;
                    case "RefreshUpdateCount": // the tiles send the count of apps to update
                    case "UpdateAppCountText":
                        // An empty or "0" count hides the badge; any other text is shown as it is,
                        // without a numeric check.
                        if (MsgData.ToString() == "" || MsgData.ToString() == "0")
                        {
                            border_count.Visibility = Visibility.Collapsed;
                            text_count.Text = "";
                        }
                        else
                        {
                            border_count.Visibility = Visibility.Visible;
                            text_count.Text = MsgData.ToString();
                        }
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Finds running processes whose executable lies under the apps folder, or under one app's
        /// subfolder per given id, asks to close them, and kills them on consent. Returns false
        /// when nothing runs or all were killed, and true when the caller must stop.
        /// </summary>
        public static bool KillRunningApps(List<String> list_appid = null)
        {
            try
            {
                List<Process> list_process = new List<Process>();
                Process[] processList = Process.GetProcesses();
                foreach (Process process in processList)
                {
                    try
                    {
                        // With a null list every process under the apps folder counts; with a
                        // list, only those under one of the named app subfolders.
                        if (list_appid == null)
                        {
                            // Reading MainModule throws for some processes (access rights or
                            // bitness), so each process is checked in its own try and such
                            // processes are skipped.
                            if (process.MainModule.FileName.StartsWith(Prop.AppRootPath + "AppFiles"))
                            {
                                list_process.Add(process);
                            }
                        }
                        else
                        {
                            foreach (string appid in list_appid)
                            {
                                // StartsWith is a plain prefix test on the full path, matched per
                                // id, so a process can be added once for each id whose folder path
                                // is a prefix of its path.
                                if (process.MainModule.FileName.StartsWith(Prop.AppRootPath + "AppFiles\\" + appid))
                                {
                                    list_process.Add(process);
                                }
                            }
                        }
                    }
                    catch (Exception) { }
                }
                if (list_process.Count > 0)
                {
                    DialogWindow loginWin = new DialogWindow((int)Define.DialogType.KILL_RUNNING_APP, true);
                    try
                    {
                        loginWin.Owner = Prop.MainWindow;
                    }
                    catch (Exception)
                    {
                        loginWin.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                        loginWin.ShowInTaskbar = true;
                        loginWin.Title = Func.GetResource("App.LoginWindowTitle", Func.GetResource("App.Name", "").ToString()).ToString() + Func.GetAppGlobalPermanentData("Postfix." + Prop.AppCulture, "", false).ToString();
                    }
                    loginWin.ShowDialog();
                    loginWin.Activate();
                    // A dialog closed without a result reaches the final return true, the same as
                    // a refusal.
                    if (loginWin.DialogResult.HasValue)
                    {
                        if (loginWin.DialogResult.Value)
                        {
                            // A second, non-modal window stays open while the processes are being
                            // killed and is closed in the finally block, even if a kill fails.
                            DialogWindow loginWin2 = new DialogWindow((int)Define.DialogType.KILLING_APPS, false);
                            try
                            {
                                loginWin2.Owner = Application.Current.MainWindow;
                            }
                            catch (Exception)
                            {
                                loginWin2.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                            }
                            loginWin2.Show();
                            loginWin2.Activate();
                            try
                            {
                                // Processes are killed in parallel and each is waited on until it
                                // exits. A failing kill reaches the outer catch, which logs it and
                                // returns true.
                                System.Threading.Tasks.Parallel.ForEach(list_process, (p) =>
                                {
                                    p.Kill();
                                    p.WaitForExit();
                                });
                            }
                            finally
                            {
                                loginWin2.Close();
                            }
                            return false;
                        }
                        else
                        {
                            return true;
                        }
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.ERROR, Application.Current, ex.Message + Environment.NewLine + ex.StackTrace);
                return true;
            }
            return true;
        }

        /// <summary>
        /// Opens the shared app-store window, putting its page back and resetting the two menu
        /// buttons if its content was cleared.
        /// </summary>
        private void image_appstore_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (MainContent.appStoreWin.Context.Content == null)
                {
                    MainContent.appStoreWin.Context.Content = MainContent.page1_3;
                    MenuBar2.self.btn1.Visibility = Visibility.Visible;
                    MenuBar2.self.btn1_2.Visibility = Visibility.Collapsed;
                }
                // The store window hides instead of closing (see AppStoreWindow_Closing), so the
                // same instance is shown again each time.
                MainContent.appStoreWin.Show();
                MainContent.appStoreWin.Activate();
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.ERROR, Application.Current, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Turns the vertical wheel into horizontal scrolling by 35 pixels per event, whatever the
        /// delta size. Marking the event handled stops the viewer's own vertical scrolling.
        /// </summary>
        private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            ScrollViewer sv = (ScrollViewer)sender;
            if (e.Delta > 0)//判断滚轮是向上还是向下滑动    
            {
                sv.ScrollToHorizontalOffset(sv.HorizontalOffset - 35);
            }
            else
            {
                sv.ScrollToHorizontalOffset(sv.HorizontalOffset + 35);
            }
            e.Handled = true;
        }

        /// <summary>
        /// The horizontal scrollbar is visible only while the pointer is over the tile area.
        /// </summary>
        private void ScrollViewer_MouseLeave(object sender, MouseEventArgs e)
        {
            scrollViewer_apps.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
        }

        private void ScrollViewer_MouseEnter(object sender, MouseEventArgs e)
        {
            scrollViewer_apps.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
        }
    }

    /// <summary>
    /// AppStoreWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AppStoreWindow : Window
    {
        /// <summary>
        /// Window that hosts the shared store page; it is hidden rather than closed so it can be
        /// shown again.
        /// </summary>
        public AppStoreWindow()
        {
            InitializeComponent();
            Loaded += AppStoreWindow_Loaded;
            // Holds the same shared page object that image_appstore_MouseLeftButtonUp restores
            // when the content is empty.
            Context.Content = MainContent.page1_3;
            Closing += AppStoreWindow_Closing;
            if (MainContent.AppExtendedResources == "Dark")
            {
                Style = Func.GetResource("BlackWindow", null) as Style;
            }

            // Called directly because the close button and title bar come from the window
            // template. If the template is not applied yet, both parts are null and nothing is
            // hooked.
            this.OnApplyTemplate();
        }

        void AppStoreWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The icon is copied from the main window on load, when that window's icon is
            // available.
            Icon = Prop.MainWindow.Icon;
        }

        /// <summary>
        /// Wires the template's close button to hide the window and its title bar border to drag
        /// it, since the custom template has no system chrome for these.
        /// </summary>
        public override void OnApplyTemplate()
        {
            Button btnMin = this.GetTemplateChild("PART_Close") as Button;
            if (btnMin != null)
            {
                btnMin.Click += btn_close_Click;
            }
            Border title = this.GetTemplateChild("PART_TITLEBAR") as Border;
            if (title != null)
            {
                title.MouseLeftButtonDown += bdr_MouseLeftButtonDown;
            }
        }

        void btn_close_Click(object sender, RoutedEventArgs e)
        {
            Hide();
        }

        void bdr_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        /// <summary>
        /// Cancelling the close and hiding instead keeps the window object alive for the next Show
        /// from the toolbar.
        /// </summary>
        void AppStoreWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            Hide();
            e.Cancel = true;
        }

        /// <summary>
        /// Escape goes through the same path as the close button and only hides the window.
        /// </summary>
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                btn_close_Click(null, null);
            }
        }
    }
}
