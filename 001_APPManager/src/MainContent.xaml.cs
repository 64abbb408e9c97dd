/*
 * Keeps the app manager's main content control in step with the main window, its tray icon and its
 * pages. It unpacks zipped controller packages over existing controller folders and writes each
 * package's version into that folder's SettingInfo.xml. It builds the tray icon's context menu and
 * shows the tray balloon. On OS logoff or shutdown it disconnects the account APIs. It routes page
 * requests to content pages or separate windows according to the NewAppManager and
 * MainWindowPostfix fields, and it wires main-window buttons the first time Loaded runs. Most
 * methods catch exceptions and log message plus stack trace through Func.SystemLogger instead of
 * rethrowing.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Threading;
using System.IO;
using System.Diagnostics;
using System.Windows.Resources;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;
using I4Framework;
using Application = System.Windows.Application;
using Button = System.Windows.Controls.Button;
using UserControl = System.Windows.Controls.UserControl;
using KeyEventHandler = System.Windows.Input.KeyEventHandler;
using Image = System.Drawing.Image;

namespace APPManager
{
    /// <summary>
    /// MainContent.xaml 的交互逻辑
    /// </summary>
    public partial class MainContent : UserControl
    {
        /// <summary>
        /// Scans only the top level of controllerPath for files named
        /// "&lt;controller&gt;_&lt;version&gt;.zip" and replaces the matching controller folder
        /// with the archive's contents. For example, "Alpha_2.1.zip" gives controller "Alpha" and
        /// version "2.1", which is later written into Alpha's SettingInfo.xml. Paths are built by
        /// plain string concatenation with no separator added, so controllerPath must already end
        /// with one. Any exception, including a badly named zip, ends the whole scan at the outer
        /// catch, and later zips wait for the next call.
        /// </summary>
        private void UnzipControllerFiles()
        {
            try
            {
                // If the folder is missing, the method returns quietly and nothing is logged.
                if (!Directory.Exists(controllerPath))
                {
                    return;
                }

                DirectoryInfo workDir = new DirectoryInfo(controllerPath);
                FileInfo[] files = workDir.GetFiles();

                foreach (FileInfo file in files)
                {
                    // The extension is lowercased before comparing, so ".ZIP" and ".Zip" files are
                    // handled too.
                    if (file.Extension.ToLower() == ".zip")
                    {
                        // Cuts the name at the first ".zip", matched in any case, so
                        // "Alpha_2.1.ZIP" becomes "Alpha_2.1".
                        string name = file.Name.Substring(0, file.Name.IndexOf(".zip", StringComparison.OrdinalIgnoreCase));
                        // Only the first two underscore parts are used: "A_1_2.zip" gives version
                        // "1". A name with no underscore makes s[1] throw, and the outer catch
                        // ends the scan.
                        string[] s = name.Split('_');
                        string controllerName = s[0];
                        string controllerVersion = s[1];

                        // A zip is unpacked only when a folder for that controller already exists.
                        // Zips for unknown controllers stay in place untouched.
                        if (Directory.Exists(controllerPath + controllerName))
                        {
                            // The old folder is removed first so files left from the previous
                            // version do not mix with the new ones.
                            DeleteDirectory(controllerPath + controllerName, this);
                            // The encoding name comes from the AppBinaryEncoding app property,
                            // defaulting to "UTF8", and is passed to UnZip. An unknown name makes
                            // GetEncoding throw, which ends the scan before this zip is extracted.
                            System.Text.Encoding value = System.Text.Encoding.GetEncoding(Func.GetAppProperty("AppBinaryEncoding", "UTF8").ToString());
                            UnZip(file.FullName, controllerPath + controllerName, value);
                            // The archive is deleted only after extraction, so a failed UnZip
                            // leaves the zip for a later attempt. A successful one is not
                            // processed twice.
                            File.Delete(file.FullName);

                            // The settings file is optional. Without it, the package is extracted
                            // and the version from the file name is simply not recorded.
                            string settinginfoPath = controllerPath + controllerName + @"\SettingInfo.xml";
                            if (File.Exists(settinginfoPath))
                            {
                                I4Framework.Serializable.Property<string, string> settingInfo = new I4Framework.Serializable.Property<string, string>();
                                System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(settinginfoPath);
                                // With no resolver set, the reader does not fetch external DTDs or
                                // entities referenced by the file.
                                reader.XmlResolver = null;
                                settingInfo.ReadXml(reader);
                                reader.Close();
                                // The version parsed from the zip name overwrites any VERSION
                                // value that came inside the package.
                                settingInfo["VERSION"] = controllerVersion;
                                // The file is rewritten in place as indented UTF-8, whatever its
                                // original encoding was.
                                System.Xml.XmlTextWriter writer = new System.Xml.XmlTextWriter(settinginfoPath, System.Text.Encoding.UTF8);
                                writer.Formatting = System.Xml.Formatting.Indented;
                                settingInfo.WriteXml(writer);
                                writer.Close();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(I4Framework.Define.LogStatus.Error, this, new string[] { ex.Message + Environment.NewLine + ex.StackTrace });
            }
        }

        /// <summary>
        /// Reacts to visibility changes of this control. The first time the main window is found
        /// not visible, the tray balloon is shown once, and the isFirstTimeHideWindow flag stops it
        /// from showing again. While no user is logged in (login_id is empty), a visible main
        /// window is hidden again.
        /// </summary>
        private void MainContent_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (isFirstTimeHideWindow == true && Application.Current.MainWindow.Visibility != Visibility.Visible)
            {
                isFirstTimeHideWindow = false;
                ShowNotifyIconBalloon();
            }

            if (Application.Current.MainWindow.Visibility == Visibility.Visible && login_id == "")
            {
                // The hide is queued on the dispatcher at ContextIdle priority instead of being
                // called directly, so it runs after the current visibility change has been
                // handled.
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ContextIdle, new System.Threading.ThreadStart(() =>
                {
                    Prop.MainWindow.Hide();
                }));
            }
        }

        #region 系統匣

        /// <summary>
        /// Static so it can be called without an instance, which is also why errors are logged
        /// against Application.Current. It returns silently when the tray icon has not been
        /// created. The balloon text is two lines: the k927 resource string, then the app name
        /// followed by the culture-specific postfix stored under "Postfix.&lt;culture&gt;".
        /// </summary>
        public static void ShowNotifyIconBalloon()
        {
            try
            {
                if (m_notifyIcon == null)
                {
                    return;
                }
                m_notifyIcon.BalloonTipText = Func.GetResource("APPM.k927", "") + Environment.NewLine + Func.GetResource("App.Name", "APP Manager") + Func.GetAppGlobalPermanentData("Postfix." + Prop.AppCulture, "", false);
                m_notifyIcon.BalloonTipTitle = " ";
                m_notifyIcon.BalloonTipIcon = ToolTipIcon.Info;
                // The icon is made visible before the balloon is shown, because a balloon only
                // appears for a visible tray icon. The 5000 ms timeout is a request that Windows
                // may adjust.
                m_notifyIcon.Visible = true;
                m_notifyIcon.ShowBalloonTip(5000);
            }
            catch (Exception ex)
            {
                Func.SystemLogger(I4Framework.Define.LogStatus.Error, Application.Current, new string[] { ex.Message + Environment.NewLine + ex.StackTrace });
            }
        }

        #endregion

        #region 關閉系統

        /// <summary>
        /// Handles the OS session ending. Logoff and SystemShutdown, the only two SessionEndReasons
        /// values, run the same steps. The four API connections are disconnected first, then
        /// memberAPI.CoreQuit is called. When memberAPI is null, none of the four is disconnected,
        /// even if one exists.
        /// </summary>
        private void SystemEvents_SessionEnding(object sender, SessionEndingEventArgs e)
        {
            Func.SystemLogger(I4Framework.Define.LogStatus.Info, this, new string[] { "[SystemEvents_SessionEnding] start" });

            switch (e.Reason)
            {
                case SessionEndReasons.Logoff:
                    if (memberAPI != null)
                    {
                        // The null-conditional calls let any of the four API objects be absent
                        // without stopping the rest of the shutdown.
                        QuoteAccountAPI?.Disconnect();
                        TradeAccountAPI?.Disconnect();
                        QuoteAdvAPI?.Disconnect();
                        TradeAdvAPI?.Disconnect();

                        memberAPI.CoreQuit();
                    }
                    Func.SystemLogger(I4Framework.Define.LogStatus.Info, this, new string[] { "[SystemEvents_SessionEnding] OS Logoff" });
                    break;
                case SessionEndReasons.SystemShutdown:
                    if (memberAPI != null)
                    {
                        QuoteAccountAPI?.Disconnect();
                        TradeAccountAPI?.Disconnect();
                        QuoteAdvAPI?.Disconnect();
                        TradeAdvAPI?.Disconnect();

                        memberAPI.CoreQuit();
                    }
                    Func.SystemLogger(I4Framework.Define.LogStatus.Info, this, new string[] { "[SystemEvents_SessionEnding] OS Shutdown" });
                    break;
            }

            Func.SystemLogger(I4Framework.Define.LogStatus.Info, this, new string[] { "[SystemEvents_SessionEnding] end" });
        }

        #endregion

        #region 工具列


        /// <summary>
        /// Builds a new tray context menu on every call and attaches it to m_notifyIcon. Each
        /// item's Tag string is what mi_Click receives to decide the action. Items, in order:
        /// account "4", quote "3", apps "2" (only when ShowApps is "1"), settings "1", website "0",
        /// an optional separator plus show-top-app "5", unlock (hidden), message log, a separator,
        /// login/logout (only when ShowLogout is "1"), and close. The method has no catch, so a
        /// missing image file makes Image.FromFile throw out of it.
        /// </summary>
        private void CreateSystemTrayMenu2()
        {
            // 建立系统托盘区域选项
            ContextMenuStrip cms = new ContextMenuStrip();
            if (m_notifyIcon != null)
            {
                m_notifyIcon.ContextMenuStrip = cms;
            }
            if (cms != null)
            {
                ToolStripMenuItem item;

                item = new ToolStripMenuItem();
                item.Text = Func.GetResource("APPM.k806", "Account management").ToString();
                item.Tag = "4";
                // Icons are read from the Images folder under Prop.AppDictionariesAPath.
                item.Image = Image.FromFile(Prop.AppDictionariesAPath + @"Images\systemtray_account.png");
                item.Click += new System.EventHandler(mi_Click);
                cms.Items.Add(item);

                item = new ToolStripMenuItem();
                item.Text = Func.GetResource("APPM.k805", "Quote service").ToString();
                item.Tag = "3";
                item.Image = Image.FromFile(Prop.AppDictionariesAPath + @"Images\systemtray_quote.png");
                item.Click += new System.EventHandler(mi_Click);
                cms.Items.Add(item);




                // The apps entry appears only when ShowApps is "1", so tag "2" is absent from the
                // menu otherwise.
                if (ShowApps == "1")
                {
                    item = new ToolStripMenuItem();
                    item.Text = Func.GetResource("APPM.k804", "Apps management").ToString();
                    item.Tag = "2";
                    item.Image = Image.FromFile(Prop.AppDictionariesAPath + @"Images\systemtray_apps.png");
                    item.Click += new System.EventHandler(mi_Click);
                    cms.Items.Add(item);
                }

                item = new ToolStripMenuItem();
                item.Text = Func.GetResource("APPM.k803", "Settings").ToString();
                item.Tag = "1";
                item.Image = Image.FromFile(Prop.AppDictionariesAPath + @"Images\systemtray_setting.png");
                item.Click += new System.EventHandler(mi_Click);
                cms.Items.Add(item);

                item = new ToolStripMenuItem();
                item.Text = Func.GetResource("APPM.k802", "Website").ToString();
                item.Tag = "0";
                item.Image = Image.FromFile(Prop.AppDictionariesAPath + @"Images\systemtray_web.png");
                item.Click += new System.EventHandler(mi_Click);
                cms.Items.Add(item);

                // The same ShowApps check adds a separator and the "5" item that shows the top
                // app.
                if (ShowApps == "1")
                {
                    ToolStripSeparator toolStripSeparator1 = new ToolStripSeparator();
                    toolStripSeparator1.Tag = "";
                    cms.Items.Add(toolStripSeparator1);
                    item = new ToolStripMenuItem();
                    item.Text = Func.GetResource("APPM.k810", "Show top app").ToString();
                    item.Tag = "5";
                    item.Image = Image.FromFile(Prop.AppDictionariesAPath + @"Images\systemtray_apps.png");
                    item.Click += new System.EventHandler(mi_Click);
                    cms.Items.Add(item);
                }

                item = new ToolStripMenuItem();
                item.Text = Func.GetResource("APPM.k808", "Unlock").ToString();
                item.Tag = "unlock";
                item.Image = Image.FromFile(Prop.AppDictionariesAPath + @"Images\systemtray_unlock.png");
                item.Click += new System.EventHandler(mi_Click);
                cms.Items.Add(item);
                // The unlock item is added hidden and becomes visible only in the lock-screen
                // branch at the end of this method.
                item.Visible = false;

                item = new ToolStripMenuItem();
                item.Text = Func.GetResource("APPM.k811", "Message Log").ToString();
                item.Tag = "log";
                item.Image = Image.FromFile(Prop.AppDictionariesAPath + @"Images\systemtray_log.png");
                item.Click += new System.EventHandler(mi_Click);
                cms.Items.Add(item);


                ToolStripSeparator toolStripSeparator = new ToolStripSeparator();
                toolStripSeparator.Tag = "";
                cms.Items.Add(toolStripSeparator);

                // loginMenuItem is a field reused across calls. With no login_id it reads "Log
                // in". Otherwise it reads "Log out" followed by login_id when Common.loginType is
                // 0, or by Common.id for any other login type.
                if (login_id == "")
                {
                    loginMenuItem.Text = Func.GetResource("APPM.k807", "Log in").ToString();
                }
                else
                {
                    if (Common.loginType == 0)
                    {
                        loginMenuItem.Text = Func.GetResource("APPM.k801", "Log out") + " (" + login_id + ")";
                    }
                    else
                    {
                        loginMenuItem.Text = Func.GetResource("APPM.k801", "Log out") + " (" + Common.id + ")";
                    }
                }
                loginMenuItem.Tag = "loginout";
                loginMenuItem.Click += new System.EventHandler(mi_Click);
                // The login/logout item gets its text and handler every time, but it is added to
                // the menu only when the global ShowLogout value is "1".
                if (Func.GetAppGlobalPermanentData("ShowLogout", "0", false) == "1")
                {
                    cms.Items.Add(loginMenuItem);
                }
                item = new ToolStripMenuItem();
                item.Text = Func.GetResource("APPM.k809", "Close system").ToString();
                item.Tag = "close";
                item.Image = Image.FromFile(Prop.AppDictionariesAPath + @"Images\systemtray_exit.png");
                item.Click += new System.EventHandler(mi_Click);
                cms.Items.Add(item);
            }

            // Items tagged "1" to "5" start disabled. Separators fail the ToolStripMenuItem cast
            // and are skipped. Website, unlock, log, login/logout and close stay enabled.
            foreach (var item in m_notifyIcon.ContextMenuStrip.Items)
            {
                ToolStripMenuItem i = item as ToolStripMenuItem;
                if (i != null && i.Tag != null)
                {
                    if (i.Tag.ToString() == "1"
                        || i.Tag.ToString() == "2"
                        || i.Tag.ToString() == "3"
                        || i.Tag.ToString() == "4"
                        || i.Tag.ToString() == "5")//如果沒資料，先disable
                    {
                        i.Enabled = false;
                    }
                }
            }

            // When the main window's LockWindowBorder is visible, only unlock and close stay
            // visible, and the hidden unlock item is shown. Separators are not ToolStripMenuItem,
            // so OfType skips them and they keep their visibility. A LockWindowBorder that cannot
            // be found leaves the menu as built.
            Border LockWindowBorder = Prop.MainWindow.FindName("LockWindowBorder") as Border;
            if (LockWindowBorder != null)
            {
                if (LockWindowBorder.Visibility == Visibility.Visible)
                {
                    if (m_notifyIcon.ContextMenuStrip != null)
                    {
                        foreach (ToolStripMenuItem i in m_notifyIcon.ContextMenuStrip.Items.OfType<ToolStripMenuItem>())
                        {
                            if (i.Tag != null)
                            {
                                if (i.Tag.ToString() != "unlock" && i.Tag.ToString() != "close")
                                {
                                    i.Visible = false;
                                }
                                else
                                {
                                    i.Visible = true;
                                }
                            }
                        }
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Closes the system with false as the first CloseSystem argument, while the close-button
        /// path passes true.
        /// </summary>
        private void btn10_Click(object sender, RoutedEventArgs e)
        {
            Func.SystemLogger(I4Framework.Define.LogStatus.Info, this, new string[] { "CloseSystem from btn10_Click" });
            CloseSystem(false, true, true);
        }

        /// <summary>
        /// Only disables the button itself. Nothing here enables it again.
        /// </summary>
        private void btn4_Click(object sender, RoutedEventArgs e)
        {
            btn4.IsEnabled = false;
        }

        /// <summary>
        /// Increments the update-confirm dialog counter before opening the dialog. The dialog is
        /// modal and owned by the main window, and it is centred on the screen when
        /// MainWindowPostfix is "4".
        /// </summary>
        private void btn3_Click(object sender, RoutedEventArgs e)
        {
            self.UpdateConfirmDialogCount++;
            DialogWindow d = new DialogWindow(1, true, "", "", true);
            d.Owner = Application.Current.MainWindow;
            if (MainWindowPostfix == "4")
            {
                d.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
            d.ShowDialog();
        }


        #region 視窗功能按鈕

        /// <summary>
        /// Uses the clicked button's Tag as the page number. A null or non-integer Tag is ignored.
        /// If the sender is not a Button, b is null and the resulting exception is caught and
        /// logged. p2 keeps its default of 1.
        /// </summary>
        private void btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Button b = sender as Button;
                if (b.Tag != null)
                {
                    int page = -1;
                    if (int.TryParse(b.Tag.ToString(), out page) == true)
                    {
                        ShowPage(page);
                    }
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(I4Framework.Define.LogStatus.Error, this, new string[] { ex.Message + Environment.NewLine + ex.StackTrace });
            }
        }

        /// <summary>
        /// Switches the visible content by NewAppManager mode. "1" swaps Context between the *_2
        /// pages and restyles MenuBar buttons. "2" toggles paired MenuBar2 buttons and, when
        /// MainWindowPostfix is "4", opens separate windows instead. Any other mode maps p1
        /// straight to a page field. p2 picks a sub-page for page 3. brokerName and account, when
        /// both are non-empty, open that account's info page after the switch. A p1 that a mode
        /// does not handle leaves the content as it was.
        /// </summary>
        public void ShowPage(int p1 = 1, int p2 = 1, string brokerName = "", string account = "")
        {
            try
            {
                if (NewAppManager == "1")
                {
                    // All three buttons are reset to their unselected style first, so after the
                    // switch only the chosen one shows as selected.
                    MenuBar.btn1.Style = Func.GetResource("APPM.MenuItem1", null) as Style;
                    MenuBar.btn2.Style = Func.GetResource("APPM.MenuItem2", null) as Style;
                    MenuBar.btn3.Style = Func.GetResource("APPM.MenuItem3", null) as Style;

                    switch (p1)
                    {
                        case 1:
                            Context.Content = page1_2;
                            MenuBar.btn1.Style = Func.GetResource("APPM.MenuItem1_Selected", null) as Style;
                            break;
                        case 2:
                            Context.Content = page2_2;
                            MenuBar.btn2.Style = Func.GetResource("APPM.MenuItem2_Selected", null) as Style;
                            break;
                        case 3:
                            page3_2.ShowPage(p2);
                            Context.Content = page3_2;
                            // The account search is queued at ContextIdle, so it runs after the
                            // page switch and sub-page change have been processed, and outside
                            // this method's try block.
                            this.Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new System.Threading.ThreadStart(() =>
                            {
                                if (brokerName != "" && account != "")
                                {


                                    // The broker name matches by substring and the account by
                                    // exact equality. break leaves only the current panel's loop,
                                    // so a match in both stackPanel1 and stackPanel2 opens the
                                    // info page twice.
                                    foreach (APPManager.SystemManager.AccountListItem a in APPManager.SystemManager.TradeAccount.self.stackPanel1.Children)
                                    {
                                        if (a.brokerName.Contains(brokerName) && a.account == account)
                                        {
                                            a.JumpIntoAccountInfoPage();
                                            break;
                                        }
                                    }
                                    foreach (APPManager.SystemManager.AccountListItem a in APPManager.SystemManager.TradeAccount.self.stackPanel2.Children)
                                    {
                                        if (a.brokerName.Contains(brokerName) && a.account == account)
                                        {
                                            a.JumpIntoAccountInfoPage();
                                            break;
                                        }
                                    }
                                }
                            }));

                            MenuBar.btn3.Style = Func.GetResource("APPM.MenuItem3_Selected", null) as Style;
                            break;
                    }
                }
                else if (NewAppManager == "2")
                {
                    // If MenuBar2 has no instance yet, no page is switched, but the back button is
                    // still disabled below.
                    if (MenuBar2.self != null)
                    {
                        // Each menu entry is a pair: btnN is the selected look and btnN_2 the
                        // unselected one. All pairs are reset to unselected first. With postfix
                        // "4" the third pair is left alone here.
                        MenuBar2.self.btn1_2.Visibility = Visibility.Visible;
                        MenuBar2.self.btn2_2.Visibility = Visibility.Visible;
                        if (MainWindowPostfix != "4")
                        {
                            MenuBar2.self.btn3_2.Visibility = Visibility.Visible;
                        }
                        MenuBar2.self.btn1.Visibility = Visibility.Hidden;
                        MenuBar2.self.btn2.Visibility = Visibility.Hidden;
                        if (MainWindowPostfix != "4")
                        {
                            MenuBar2.self.btn3.Visibility = Visibility.Hidden;
                        }

                        switch (p1)
                        {
                            case 1:
                                if (MainWindowPostfix == "4")
                                {
                                    // With postfix "4", pages 1 and 2 open in the separate
                                    // appStoreWin. Topmost is turned on and off around Show and
                                    // Activate to bring the window to the front without leaving it
                                    // always on top.
                                    appStoreWin.Context.Content = page1_3;
                                    appStoreWin.Topmost = true;
                                    appStoreWin.Show();
                                    appStoreWin.Activate();
                                    appStoreWin.Topmost = false;
                                }
                                else
                                {
                                    Context.Content = page1_3;
                                }
                                MenuBar2.self.btn1.Visibility = Visibility.Visible;
                                MenuBar2.self.btn1_2.Visibility = Visibility.Hidden;
                                break;
                            case 2:
                                if (MainWindowPostfix == "4")
                                {
                                    appStoreWin.Context.Content = page2_2;
                                    appStoreWin.Topmost = true;
                                    appStoreWin.Show();
                                    appStoreWin.Activate();
                                    appStoreWin.Topmost = false;
                                }
                                else
                                {
                                    Context.Content = page2_2;
                                }
                                MenuBar2.self.btn2.Visibility = Visibility.Visible;
                                MenuBar2.self.btn2_2.Visibility = Visibility.Hidden;
                                break;
                        }
                        // Page 3 is handled in a second switch. In either switch, other p1 values
                        // only change the button pairs reset above.
                        switch (p1)
                        {
                            case 3:
                                if (MainWindowPostfix == "4")
                                {
                                    // With postfix "4", p2 picks the window: 1 for connection, 2
                                    // for quote account, and any other value for settings. Each
                                    // window is created on first use and then reused, and the same
                                    // Topmost toggle brings it to the front.
                                    if (p2 == 1)
                                    {
                                        if (connWin == null)
                                        {
                                            connWin = new SystemManager.ConnectionWindow();
                                        }
                                        connWin.Topmost = true;
                                        connWin.Show();
                                        connWin.Activate();
                                        connWin.Topmost = false;
                                    }
                                    else if (p2 == 2)
                                    {
                                        if (quoteWin == null)
                                        {
                                            quoteWin = new SystemManager.QuoteAccountWindow();
                                        }
                                        quoteWin.Topmost = true;
                                        quoteWin.Show();
                                        quoteWin.Activate();
                                        quoteWin.Topmost = false;
                                    }
                                    else
                                    {
                                        if (settingWin == null)
                                        {
                                            settingWin = new SystemManager.SettingWindow();
                                        }
                                        settingWin.Topmost = true;
                                        settingWin.Show();
                                        settingWin.Activate();
                                        settingWin.Topmost = false;
                                    }
                                }
                                else
                                {
                                    page3_2.ShowPage(p2);
                                    Context.Content = page3_2;
                                    this.Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new System.Threading.ThreadStart(() =>
                                    {
                                        if (brokerName != "" && account != "")
                                        {


                                            foreach (APPManager.SystemManager.AccountListItem a in APPManager.SystemManager.TradeAccount.self.stackPanel1.Children)
                                            {
                                                if (a.brokerName.Contains(brokerName) && a.account == account)
                                                {
                                                    a.JumpIntoAccountInfoPage();
                                                    break;
                                                }
                                            }
                                            foreach (APPManager.SystemManager.AccountListItem a in APPManager.SystemManager.TradeAccount.self.stackPanel2.Children)
                                            {
                                                if (a.brokerName.Contains(brokerName) && a.account == account)
                                                {
                                                    a.JumpIntoAccountInfoPage();
                                                    break;
                                                }
                                            }
                                        }
                                    }));
                                }
                                // This runs for page 3 under postfix "4" as well, even though that
                                // pair was not reset above.
                                MenuBar2.self.btn3.Visibility = Visibility.Visible;
                                MenuBar2.self.btn3_2.Visibility = Visibility.Hidden;
                                break;
                        }

                    }
                    // Every call in mode "2" ends with the back button disabled.
                    EnableBackButton(false);
                }
                else
                {
                    // In the original layout, page 1 shows page3 when apps are hidden (ShowApps
                    // "0"). Page 2 and values outside 1 and 3–9 leave the content unchanged.
                    switch (p1)
                    {
                        case 1:
                            if (ShowApps == "0")
                            {
                                Context.Content = page3;
                            }
                            else
                            {
                                Context.Content = page1;
                            }
                            break;
                        case 3:
                            Context.Content = page3;
                            break;
                        case 4:
                            Context.Content = page4;
                            break;
                        case 5:
                            Context.Content = page5;
                            break;
                        case 6:
                            Context.Content = page6;
                            break;
                        case 7:
                            Context.Content = page7;
                            break;
                        case 8:
                            Context.Content = page8;
                            break;
                        case 9:
                            Context.Content = page9;
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(I4Framework.Define.LogStatus.Error, this, new string[] { ex.Message + Environment.NewLine + ex.StackTrace });
            }
        }


        /// <summary>
        /// Opens the info page of the app whose appId matches. Mode "2" stops at the first match in
        /// list_appListItemBig2, and mode "1" does nothing. Otherwise stackPanel1 and then
        /// stackPanel2 of AppList are searched, skipping children that are not AppListItem, such as
        /// category items, and the method returns at the first match. An unknown id changes
        /// nothing.
        /// </summary>
        public void ShowAppInfoPage(String appid)
        {
            if (NewAppManager == "2")
            {
                foreach (AppListItemBig2 a in list_appListItemBig2)
                {
                    if (a.appId == appid)
                    {
                        a.GoToInfoPage();
                        break;
                    }
                }
            }
            else if (NewAppManager == "1")
            {
                return;
            }
            else
            {
                foreach (var child in AppList.self.stackPanel1.Children)
                {
                    var c = child as AppListItem;
                    if (c != null)
                    {
                        if (c.appId == appid)
                        {
                            c.GoInfoPage();
                            return;
                        }
                    }
                }

                foreach (var child in AppList.self.stackPanel2.Children)
                {
                    var c = child as AppListItem;
                    if (c != null)
                    {
                        if (c.appId == appid)
                        {
                            c.GoInfoPage();
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The block guarded by isLoaded runs once: it restores the window size for postfix "4" and
        /// attaches handlers to named main-window elements, skipping any that FindName cannot find.
        /// Everything after that block runs on every Loaded: the starting page, category headers in
        /// mode "0", a fresh read of MainWindowPostfix, and title-bar/close-button wiring. The
        /// checks before the re-read see the value the field already held.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (isLoaded == false)
                {
                    isLoaded = true;

                    if (MainWindowPostfix == "4")
                    {
                        RestoreWindowSize();
                        string enableMCgoSetting = Func.GetAppGlobalPermanentData("EnableMCgoSetting", "0", false);
                        if (enableMCgoSetting == "1")
                        {
                            // The MCgo setting menu item starts hidden and is shown here only when
                            // the global EnableMCgoSetting value is "1".
                            menuItem_mcgo_setting.Visibility = Visibility.Visible;
                        }
                    }

                    System.Windows.Controls.Image image_logo = Prop.MainWindow.FindName("image_logo") as System.Windows.Controls.Image;
                    if (image_logo != null)
                    {
                        image_logo.MouseLeftButtonUp += new MouseButtonEventHandler(image_logo_MouseLeftButtonUp);
                    }

                    Button btn_close = Prop.MainWindow.FindName("TCM_MainWindowClose") as Button;
                    if (btn_close != null)
                    {
                        btn_close.Click += new RoutedEventHandler(btn_close_Click);
                    }

                    // btn_back and btn_unlock are kept in fields, unlike the other buttons found
                    // here, which are only local variables.
                    btn_back = Prop.MainWindow.FindName("btn_back") as Button;
                    if (btn_back != null)
                    {
                        btn_back.Click += new RoutedEventHandler(btn_back_Click);
                    }

                    btn_unlock = Prop.MainWindow.FindName("TCM_btn_unlock") as Button;
                    if (btn_unlock != null)
                    {
                        btn_unlock.Click += new RoutedEventHandler(btn_unlock_Click);
                    }

                    passwordBox_unlock = Prop.MainWindow.FindName("text_password") as PasswordBox;
                    if (passwordBox_unlock != null)
                    {
                        passwordBox_unlock.KeyDown += new KeyEventHandler(passwordBox_lock_KeyDown);
                    }
                    Button btn_exit = Prop.MainWindow.FindName("btn_logout") as Button;
                    if (btn_exit != null)
                    {
                        btn_exit.Click += new RoutedEventHandler(btn_exit_Click);
                    }

                    System.Windows.Controls.Image image_feedback = Prop.MainWindow.FindName("image_feedback") as System.Windows.Controls.Image;
                    if (image_feedback != null)
                    {
                        image_feedback.MouseLeftButtonUp += new MouseButtonEventHandler(image_feedback_MouseLeftButtonUp);
                    }

                    TextBlock text_feedback = Prop.MainWindow.FindName("text_feedback") as TextBlock;
                    if (text_feedback != null)
                    {
                        text_feedback.MouseLeftButtonUp += new MouseButtonEventHandler(text_feedback_MouseLeftButtonUp);
                    }
                }

                // With apps hidden, the window opens on page 3. With apps shown and postfix "4",
                // no page is switched on load.
                if (ShowApps == "0")
                {
                    ShowPage(3);
                }
                else
                {
                    if (MainWindowPostfix == "4")
                    {

                    }
                    else
                    {
                        ShowPage(1);
                    }
                }

                if (NewAppManager == "0")
                {
                    // AppCategoryOrder is a comma-separated list of category numbers. Each
                    // positive number adds one hidden category item to both app panels, labelled
                    // with the number text. For example, "2,0,5" adds items for "2" and "5" and
                    // skips "0". A non-numeric entry makes int.Parse throw, and the outer catch
                    // then skips the rest of this method.
                    if (AppCategoryOrder != "")
                    {
                        String[] listOfOrder = AppCategoryOrder.Split(',');
                        for (int ii = 0; ii < listOfOrder.Length; ii++)
                        {
                            AppListCategoryItem cateItem = new AppListCategoryItem();
                            AppListCategoryItem cateItem2 = new AppListCategoryItem();
                            int sort = int.Parse(listOfOrder[ii]);
                            if (sort > 0)
                            {
                                cateItem.cate = listOfOrder[ii];
                                cateItem2.cate = listOfOrder[ii];
                                cateItem.text.Text = listOfOrder[ii];
                                cateItem2.text.Text = listOfOrder[ii];

                                cateItem.Visibility = Visibility.Hidden;
                                cateItem2.Visibility = Visibility.Hidden;
                                AppList.self.stackPanel1.Children.Add(cateItem);
                                AppList.self.stackPanel2.Children.Add(cateItem2);
                            }
                        }
                    }
                }

                try
                {
                    // Read after the postfix checks above, so those checks used the field's
                    // earlier value while the wiring below uses this one.
                    MainWindowPostfix = Func.GetAppCommonProperty("MainWindowPostfix", "").ToString();
                    AppExtendedResources = Func.GetAppCommonProperty("AppExtendedResources", "").ToString();

                    if (MainWindowPostfix == "4")
                    {
                        // With postfix "4", a mouse-down on the main window's title bar is routed
                        // to borderGrid_MouseLeftButtonDown.
                        FrameworkElement l_eventSource = Prop.MainWindow.FindName("I4F_MainWindowTitleBar") as FrameworkElement;
                        if (l_eventSource != null)
                        {
                            // Loaded runs again each time the control re-enters the tree, so the
                            // handlers are taken off before they are added, leaving one of each.
                            l_eventSource.MouseLeftButtonDown -= borderGrid_MouseLeftButtonDown;
                            l_eventSource.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(borderGrid_MouseLeftButtonDown);
                        }

                        Button btn_closeSystem = Prop.MainWindow.FindName("btn_closeSystem") as Button;
                        if (btn_closeSystem != null)
                        {
                            btn_closeSystem.Click -= btn_closeSystem_Click;
                            btn_closeSystem.Click += new RoutedEventHandler(btn_closeSystem_Click);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Func.SystemLogger(I4Framework.Define.LogStatus.Error, this, new string[] { ex.Message + Environment.NewLine + ex.StackTrace });
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(I4Framework.Define.LogStatus.Error, this, new string[] { ex.Message + Environment.NewLine + ex.StackTrace });
            }
        }

        /// <summary>
        /// With postfix "4", holding exactly Ctrl (no other modifier) closes at once. Otherwise the
        /// saved CloseOption decides: "1" hides the main window and "2" closes. With no saved
        /// option, a modal dialog asks while the main window is grayed. A confirmed choice is saved
        /// only when "do not show again" is ticked. A cancelled dialog returns, and any other saved
        /// value does nothing. Without postfix "4" the button always closes.
        /// </summary>
        private void btn_closeSystem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (MainWindowPostfix == "4")
                {
                    if (System.Windows.Forms.Control.ModifierKeys == System.Windows.Forms.Keys.Control)
                    {
                        Func.SystemLogger(I4Framework.Define.LogStatus.Info, this, new string[] { "CloseSystem from btn_closeSystem_Click" });
                        bool isSystemShutdown = true;
                        CloseSystem(isSystemShutdown, true, true);
                    }
                    else
                    {

                        string config = Func.GetAppCommonProperty("CloseOption", "").ToString();
                        if (config == "")
                        {
                            // The window is grayed only while the modal dialog is open and
                            // restored as soon as ShowDialog returns.
                            GrayWindow(true);
                            CloseOptionWindow w = new CloseOptionWindow();
                            w.Owner = Application.Current.MainWindow;
                            if (MainWindowPostfix == "4")
                            {
                                w.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                            }
                            w.ShowDialog();
                            GrayWindow(false);

                            if (w.DialogResult.HasValue)
                            {
                                if (w.DialogResult == true)
                                {
                                    // If the dialog is confirmed with neither radio button
                                    // checked, config stays empty, so nothing happens and nothing
                                    // is saved.
                                    if (w.radioBtn_hide.IsChecked == true)
                                    {
                                        config = "1";
                                    }
                                    else if (w.radioBtn_close.IsChecked == true)
                                    {
                                        config = "2";
                                    }

                                    if (w.checkBox_doNotShowAgain.IsChecked == true)
                                    {
                                        // The choice is stored as a common property and announced
                                        // with an AppManager_ChangeCloseOption system message.
                                        Func.SetAppCommonProperty("CloseOption", config, false, null);
                                        Func.SendMessage(this, I4Framework.Define.MessageType.System, null, "AppManager_ChangeCloseOption");
                                    }
                                }
                                else
                                {
                                    return;
                                }
                            }
                        }
                        if (config == "1")
                        {
                            Application.Current.MainWindow.Hide();
                        }
                        else if (config == "2")
                        {
                            bool isSystemShutdown = true;
                            CloseSystem(isSystemShutdown, true, true);
                        }
                    }
                }
                else
                {
                    Func.SystemLogger(I4Framework.Define.LogStatus.Info, this, new string[] { "CloseSystem from btn_closeSystem_Click" });
                    bool isSystemShutdown = true;
                    CloseSystem(isSystemShutdown, true, true);
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(I4Framework.Define.LogStatus.Error, this, new string[] { ex.Message + Environment.NewLine + ex.StackTrace });
            }
        }

        /// <summary>
        /// The feedback text and feedback image both open the global FeedbackUrl through
        /// self.ShowWebPage, owned by the main window.
        /// </summary>
        private void text_feedback_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            self.ShowWebPage(Application.Current.MainWindow, Func.GetAppGlobalPermanentData("FeedbackUrl", "", false).ToString(), false);
        }

        private void image_feedback_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            self.ShowWebPage(Application.Current.MainWindow, Func.GetAppGlobalPermanentData("FeedbackUrl", "", false).ToString(), false);
        }

        /// <summary>
        /// Opens the HelpSite1 URL from global data, falling back to the WebSite app property, with
        /// the shell's default handler. An empty URL does nothing. If the first launch throws, the
        /// error is logged and the same URL is launched again with iexplore. That second launch is
        /// not inside a try.
        /// </summary>
        private void image_logo_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                string Url = Func.GetAppGlobalPermanentData("HelpSite1", Func.GetAppProperty("WebSite", "").ToString(), false).ToString();
                if (Url != "")
                {
                    Process.Start(new ProcessStartInfo(Url));
                    return;
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(I4Framework.Define.LogStatus.Error, this, new string[] { ex.Message + Environment.NewLine + ex.StackTrace });
                string Url = Func.GetAppGlobalPermanentData("HelpSite1", Func.GetAppProperty("WebSite", "").ToString(), false).ToString();
                if (Url != "")
                {
                    Process.Start("iexplore", Url);
                }
            }
        }

        #endregion
    }
}
