/*
 * Part of MainContent that opens web pages in a modal window, reacts to member login and logout
 * notices, launches the MC program and restores a saved app layout. Login notices update the
 * shared islogined and login_id state, persisted login properties, the status bar, the tray menu
 * and any pending shortcut launch; UI work is queued on the control's dispatcher. ExecMCApp picks
 * a 32- or 64-bit install root, ends stray tsServer.exe processes, starts the program and polls
 * for its window on a worker thread. LoadDefalutAppLayout checks each app a layout names and calls
 * ReDownloadErrorApp for broken ones; the timer setters run app-list and update checks on a
 * schedule.
 */
using APPManager.Download;
using I4Framework;
using static I4Framework.Define;
using I4Framework.Serializable;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Management;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Forms;
using System.Windows.Navigation;
using System.Windows.Threading;
using Application = System.Windows.Application;
using Clipboard = System.Windows.Clipboard;
using ContextMenu = System.Windows.Controls.ContextMenu;
using DataFormats = System.Windows.DataFormats;
using DataObject = System.Windows.DataObject;
using DragDrop = System.Windows.DragDrop;
using DragDropEffects = System.Windows.DragDropEffects;
using DragEventArgs = System.Windows.DragEventArgs;
using MenuItem = System.Windows.Controls.MenuItem;
using Process = System.Diagnostics.Process;
using RichTextBox = System.Windows.Controls.RichTextBox;
using Timer = System.Threading.Timer;
using UserControl = System.Windows.Controls.UserControl;
using WebBrowser = System.Windows.Controls.WebBrowser;

namespace APPManager
{
    /// <summary>
    /// MainContent.xaml 的互動邏輯
    /// </summary>
    public partial class MainContent : UserControl
    {
        #region 檢查功能
        /// <summary>
        /// Copies the loaded page's title onto WebWin, so it always labels the window made by the
        /// most recent ShowWebPage call; any failure is logged, not thrown.
        /// </summary>
        private void browser_LoadCompleted(object sender, NavigationEventArgs e)
        {
            try
            {
                WebBrowser browser = sender as WebBrowser;
                if (browser != null)
                {
                    // Document is a COM object, so dynamic reads Title late-bound; if the document
                    // has no usable Title, the exception falls to the catch below.
                    dynamic doc = browser.Document;
                    WebWin.Title = (string)doc.Title;
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.Error, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Shows a URL in a modal window owned by owner. An empty URL does nothing. An "ex:" URL
        /// goes to an outside program. Other URLs may be rewritten by GetUrl, have [LOCALE] filled
        /// in, and open in an embedded WebBrowser. ShowDialog blocks the caller until that window
        /// closes.
        /// </summary>
        public void ShowWebPage(System.Windows.Window owner, string url, bool needRedirect)
        {
            try
            {
                // Only the exact empty string returns here; a null url throws at StartsWith and is
                // logged by the outer catch.
                if (url == "")
                {
                    return;
                }
                if (url.StartsWith("ex:"))
                {
                    // Example: "ex:page.html" becomes "page.html". Replace removes every "ex:" in
                    // the string, not just the leading one.
                    url = url.Replace("ex:", "");
                    try
                    {
                        // If starting the URL directly throws, it is retried by passing it as an
                        // argument to the iexplore executable. If that also throws, the outer
                        // catch logs it.
                        System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(url));
                    }
                    catch (Exception)
                    {
                        System.Diagnostics.Process.Start("iexplore", url);
                    }
                    return;
                }
                // ReDirUrl only acts as a switch: when it is empty, needRedirect has no effect.
                // Its value is never passed to GetUrl here.
                string redirectUrl = Func.GetAppGlobalPermanentData("ReDirUrl", "", false);
                if ((needRedirect) && (redirectUrl != ""))
                {
                    url = GetUrl(url);
                }
                // The placeholder is replaced after the redirect step, so a [LOCALE] in GetUrl's
                // result is filled in too.
                url = url.Replace("[LOCALE]", url_locale);

                Func.SystemLogger(LogStatus.Debug, this, "[ShowWebPage] use WebBroswer");

                // WebWin is a field so both event handlers can reach the window; each call
                // overwrites the reference with the new window.
                WebWin = new Window();
                WebWin.Owner = owner;
                WebWin.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                WebWin.Width = WebBrowserWindowWidth;
                WebWin.Height = WebBrowserWindowHeight;
                WebWin.Icon = System.Windows.Application.Current.MainWindow.Icon;
                WebBrowser browser = new WebBrowser();
                browser.Navigate(url);
                browser.MessageHook += new System.Windows.Interop.HwndSourceHook(browser_MessageHook);
                browser.LoadCompleted += new System.Windows.Navigation.LoadCompletedEventHandler(browser_LoadCompleted);
                WebWin.Content = browser;
                WebWin.ShowDialog();
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.Error, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Closes WebWin when the browser's hook sees message 130. It returns zero and leaves
        /// handled unchanged, so the message still goes through normal processing.
        /// </summary>
        IntPtr browser_MessageHook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref Boolean handled)
        {
            if (msg == 130)
            {
                WebWin.Close();
            }
            return IntPtr.Zero;
        }
        #endregion

        #region Event
        /// <summary>
        /// A Status of 1 runs the login path. Any other value runs the logout path, which resets
        /// login state on the calling thread, queues only the menu text change, and sends
        /// ClearQuoteList.
        /// </summary>
        private void memberAPI_OnMemberStatus(string MemberID, int Status)
        {
            Func.SystemLogger(LogStatus.Debug, this, String.Format("[memberAPI_OnMemberStatus] MemberID={0}, Status={1}", MemberID, Status));
            if (Status == 1)
            {
                // BeginInvoke only queues the work, so this handler returns before islogined,
                // login_id or the menus change.
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(delegate
                {
                    try
                    {
                        islogined = true;

                        string Value;
                        // A server not starting with "http:" uses the MemberID from the event and
                        // saves login properties. Example: an "https:" address takes this branch,
                        // because its fifth character is 's', not ':'. An "http:" server skips all
                        // property writes.
                        if (!Common.tac_server.StartsWith("http:"))
                        {
                            Func.SystemLogger(LogStatus.Debug, this, Common.tac_server);
                            login_id = MemberID;
                            // The status bar only shows the login id when MainWindowPostfix is
                            // "4"; the same check appears on every path that changes login_id.
                            if (MainWindowPostfix == "4")
                            {
                                if (StatusBar.self != null)
                                {
                                    StatusBar.self.ChangeLoginID(login_id);
                                }
                            }
                            Func.SetAppCommonProperty("TACServerName", Common.tac_server_name, false, null);
                            // Any exception in these writes, such as a failed list_mobile_section
                            // lookup, is swallowed. The writes after the failing one are skipped.
                            try
                            {
                                Func.SetAppCommonProperty("LoginMCPRO", Common.LoginMCPRO.ToString(), false, null);

                                // A loginType other than 0 or 1 saves only TACServerName and
                                // LoginMCPRO.
                                if (Common.loginType == 0)
                                {
                                    Func.SetAppCommonProperty("LoginType", "0", false, null);
                                    // With no ThirdParty setting, the event's MemberID is saved,
                                    // except for "Quote_Only". With a ThirdParty value,
                                    // Common.loginData.Id is saved instead.
                                    Value = Func.GetAppGlobalPermanentData("ThirdParty", "", false);
                                    if (Value == "")
                                    {
                                        if (MemberID != "Quote_Only")
                                        {
                                            Func.SetAppCommonProperty("MemberID", MemberID, false, null);
                                        }
                                    }
                                    else
                                    {
                                        Func.SetAppCommonProperty("MemberID", Common.loginData.Id, false, null);
                                    }
                                    Func.SetAppCommonProperty("MobileSection", "", false, null);
                                }
                                else if (Common.loginType == 1)
                                {
                                    Func.SetAppCommonProperty("LoginType", "1", false, null);
                                    Func.SetAppCommonProperty("MemberID", Common.loginData.Id, false, null);
                                    Func.SetAppCommonProperty("MobileSection", Common.list_mobile_section[Common.loginData.MobileSection], false, null);
                                }
                            }
                            catch (System.Exception) { }
                            // This sits outside the try above, so it runs even when those writes
                            // fail. Both password forms are saved only when RememberPwd is "1",
                            // pwd_md5 is non-empty and the member is not "Quote_Only".
                            if (Func.GetAppCommonProperty("RememberPwd", "0").ToString() == "1" && Common.pwd_md5 != "" && MemberID != "Quote_Only")
                            {
                                Func.SetAppCommonProperty("MemberPwd", Common.pwd_md5, false, null);
                                Func.SetAppCommonProperty("MemberPwd2", Common.pwd_rsa, false, null);
                            }
                        }
                        else
                        {
                            login_id = Common.id;
                            if (MainWindowPostfix == "4")
                            {
                                if (StatusBar.self != null)
                                {
                                    StatusBar.self.ChangeLoginID(login_id);
                                }
                            }
                        }

                        // Keeps the system from suspending while logged in; the logout path calls
                        // DisableNoSystemSuspend to undo it.
                        APPManager.SystemManager.Setting.SetNoSystemSuspend();

                        if (UserInfo.self != null)
                        {
                            // For loginType 0 the panel gets login_id; otherwise it gets
                            // Common.id. On the "http:" branch both values are the same.
                            if (Common.loginType == 0)
                            {
                                UserInfo.self.ChangeLoginID(login_id);
                            }
                            else
                            {
                                UserInfo.self.ChangeLoginID(Common.id);
                            }
                        }

                        // KillTCore defaults to "1", so the command goes out only when "0" is
                        // stored explicitly.
                        if (Func.GetAppGlobalPermanentData("KillTCore", "1", false) == "0")
                        {
                            memberAPI_OnCommandMsg(9, 2, "");
                        }

                        DoLock();
                        if (Common.loginType == 0)
                        {
                            // Example: a resource text of "Log out" with login_id "A123" gives
                            // "Log out (A123)".
                            loginMenuItem.Text = Func.GetResource("APPM.k801", "Log out").ToString() + " (" + login_id + ")";
                        }
                        else
                        {
                            loginMenuItem.Text = Func.GetResource("APPM.k801", "Log out").ToString() + " (" + Common.id + ")";
                        }


                        // After login, tray items tagged "unlock" are hidden and every other
                        // tagged item is shown. Items with no tag keep their visibility.
                        if (m_notifyIcon != null)
                        {
                            if (m_notifyIcon.ContextMenuStrip != null)
                            {
                                foreach (ToolStripMenuItem item in m_notifyIcon.ContextMenuStrip.Items.OfType<ToolStripMenuItem>())
                                {
                                    if (item.Tag != null)
                                    {
                                        if (item.Tag.ToString() == "unlock")
                                        {
                                            item.Visible = false;
                                        }
                                        else
                                        {
                                            item.Visible = true;
                                        }
                                    }
                                }
                            }
                        }

                        // Enables tray items tagged "1" through "5"; items with other tags keep
                        // their Enabled state.
                        foreach (object item in m_notifyIcon.ContextMenuStrip.Items)
                        {
                            ToolStripMenuItem menu = item as ToolStripMenuItem;
                            if ((menu != null) && (menu.Tag != null))
                            {
                                if ((menu.Tag.ToString() == "1") || (menu.Tag.ToString() == "2") || (menu.Tag.ToString() == "3") || (menu.Tag.ToString() == "4") || (menu.Tag.ToString() == "5"))
                                {
                                    menu.Enabled = true;
                                }
                            }
                        }

                        // A launch requested from a shortcut before login runs once here. The flag
                        // is cleared before ExecRunAsApp, so a later login does not start it
                        // again.
                        if (runAppFromShortcut && appid_shortcut != "")
                        {
                            runAppFromShortcut = false;
                            Func.SystemLogger(LogStatus.Debug, this, "[ExecRunAsApp] 3");
                            ExecRunAsApp(appid_shortcut, "", true);
                            appid_shortcut = "";
                        }
                    }
                    catch (Exception ex)
                    {
                        Func.SystemLogger(LogStatus.Error, this, ex.Message + Environment.NewLine + ex.StackTrace);
                    }
                }));
            }
            else
            {
                // On logout the state resets right away on the calling thread, unlike the login
                // path, which waits for the dispatcher.
                islogined = false;
                login_id = "";
                if (MainWindowPostfix == "4")
                {
                    if (StatusBar.self != null)
                    {
                        StatusBar.self.ChangeLoginID(login_id);
                    }
                }
                APPManager.SystemManager.Setting.DisableNoSystemSuspend();
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(delegate
                {
                    try
                    {
                        loginMenuItem.Text = Func.GetResource("APPM.k807").ToString();
                    }
                    catch (Exception ex)
                    {
                        Func.SystemLogger(LogStatus.Error, this, ex.Message + Environment.NewLine + ex.StackTrace);
                    }
                }));
                // Sent for every non-1 status, so quote lists are cleared even when no login had
                // happened.
                Func.SendMessage(this, MessageType.MailComp, null, "ClearQuoteList");
            }
        }
        #endregion

        #region 執行外部程式
        /// <summary>
        /// Launches MC or another exe from the MC install roots. It checks the service key, picks
        /// the 32- or 64-bit root, ends stray tsServer.exe processes, runs ExecTCoreBatch and
        /// starts the process with a loading dialog. A worker thread waits for the program's main
        /// window and then closes that dialog.
        /// </summary>
        public void ExecMCApp(string name, string exe, int type = 0)
        {
            try
            {
                // Without mc_service_key in AppServiceKeyList, only dialog 53 is shown and nothing
                // is launched.
                if (!AppServiceKeyList.Contains(Common.mc_service_key))
                {
                    var dialog = new DialogWindow(53, true, name, "", true);
                    try
                    {
                        dialog.Owner = Application.Current.MainWindow;
                        if (MainContent.MainWindowPostfix == "4")
                        {
                            dialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                        }
                    }
                    catch (Exception)
                    {
                        dialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                        dialog.ShowInTaskbar = true;
                        dialog.Title = Func.GetResource("App.LoginWindowTitle", Func.GetResource("App.Name", "").ToString()).ToString() + Func.GetAppGlobalPermanentData("Postfix." + Prop.AppCulture, "", false).ToString();
                    }
                    dialog.ShowDialog();
                    dialog.Activate();
                    return;
                }

                bool mc_32_installed = false;
                bool mc_64_installed = false;

                // A type of 1 or 2 forces the 32- or 64-bit root without checking the disk. Any
                // other type looks for the file: "MC" maps to mc_exe32/mc_exe64, and other names
                // are looked up under that same name in both roots.
                if (type == 1)
                {
                    mc_32_installed = true;
                    mc_64_installed = false;
                }
                else if (type == 2)
                {
                    mc_32_installed = false;
                    mc_64_installed = true;
                }
                else
                {
                    if (exe == "MC")
                    {
                        if (File.Exists(mc_root32 + mc_exe32))
                        {
                            mc_32_installed = true;
                        }
                        if (File.Exists(mc_root64 + mc_exe64))
                        {
                            mc_64_installed = true;
                        }
                    }
                    else
                    {
                        if (File.Exists(mc_root32 + exe))
                        {
                            mc_32_installed = true;
                        }
                        if (File.Exists(mc_root64 + exe))
                        {
                            mc_64_installed = true;
                        }
                    }
                }

                string exePath = "";
                string qmPath = "";
                string mcpPath = "";
                string mcserverPath = "";

                // When both roots have the file, dialog 38 asks which one to use: a DialogResult
                // of true picks the 32-bit root and false picks the 64-bit root. cancel_exec
                // aborts, and a DialogResult with no value leaves exePath empty.
                if ((mc_32_installed) && (mc_64_installed == true))
                {
                    DialogWindow dialog = new DialogWindow(38, true, name, "", true);
                    dialog.image_close.Visibility = Visibility.Visible;
                    dialog.Owner = Prop.MainWindow;
                    dialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    dialog.ShowDialog();
                    if (dialog.cancel_exec)
                    {
                        return;
                    }

                    if (dialog.DialogResult.HasValue)
                    {
                        if (dialog.DialogResult.Value == true)
                        {
                            if (exe == "MC")
                            {
                                // For MC, the companion QuoteManager.exe, AlviZo.exe and
                                // tsServer.exe paths come from the same root; only these feed the
                                // process check below. Other exes leave them empty, which skips
                                // that check.
                                exePath = mc_root32 + mc_exe32;
                                qmPath = mc_root32 + "QuoteManager.exe";
                                mcpPath = mc_root32 + "AlviZo.exe";
                                mcserverPath = mc_root32 + "tsServer.exe";
                            }
                            else
                            {
                                exePath = mc_root32 + exe;
                            }
                        }
                        else
                        {
                            if (exe == "MC")
                            {
                                exePath = mc_root64 + mc_exe64;
                                qmPath = mc_root64 + "QuoteManager.exe";
                                mcpPath = mc_root64 + "AlviZo.exe";
                                mcserverPath = mc_root64 + "tsServer.exe";
                            }
                            else
                            {
                                exePath = mc_root64 + exe;
                            }
                        }
                    }
                }
                else if (mc_32_installed)
                {
                    if (exe == "MC")
                    {
                        exePath = mc_root32 + mc_exe32;
                        qmPath = mc_root32 + "QuoteManager.exe";
                        mcpPath = mc_root32 + "AlviZo.exe";
                        mcserverPath = mc_root32 + "tsServer.exe";
                    }
                    else
                    {
                        exePath = mc_root32 + exe;
                    }
                }
                else if (mc_64_installed)
                {
                    if (exe == "MC")
                    {
                        exePath = mc_root64 + mc_exe64;
                        qmPath = mc_root64 + "QuoteManager.exe";
                        mcpPath = mc_root64 + "AlviZo.exe";
                        mcserverPath = mc_root64 + "tsServer.exe";
                    }
                    else
                    {
                        exePath = mc_root64 + exe;
                    }
                }

                try
                {
                    // Before MC starts, tsServer.exe processes from the chosen install folder are
                    // killed. This happens only when neither QuoteManager.exe nor AlviZo.exe
                    // from that same folder is running. Installs in the other root are never
                    // touched.
                    if ((exe == "MC") && (qmPath != "") && (mcpPath != "") && (mcserverPath != ""))
                    {
                        // Starts true; any running QuoteManager or AlviZo from the chosen root
                        // sets it to false.
                        bool kill_tcheck = true;

                        List<Process> processes = new List<Process>();
                        // WMI gives each process's ExecutablePath, and the join on process id
                        // pairs it with a live Process object. A process that exits between the
                        // two snapshots drops out of the join.
                        string queryString = "SELECT ProcessId, ExecutablePath, CommandLine FROM Win32_Process";
                        using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(queryString))
                        using (ManagementObjectCollection results = searcher.Get())
                        {
                            var query = from p in Process.GetProcesses()
                                        join mo in results.Cast<ManagementObject>()
                                        on p.Id equals (int)(uint)mo["ProcessId"]
                                        select new
                                        {
                                            Process = p,
                                            Path = (string)mo["ExecutablePath"],
                                            CommandLine = (string)mo["CommandLine"],
                                        };

                            foreach (var q in query)
                            {
                                try
                                {
                                    // Paths are compared by exact string equality, so a difference
                                    // in case or separators means no match. A null ExecutablePath
                                    // never matches.
                                    if (q.Path == mcserverPath)
                                    {
                                        processes.Add(q.Process);
                                    }

                                    if ((q.Path == qmPath) || (q.Path == mcpPath))
                                    {
                                        kill_tcheck = false;
                                    }
                                }
                                catch (Exception) { }
                            }
                        }

                        if (kill_tcheck)
                        {
                            if (processes.Count > 0)
                            {
                                Func.SystemLogger(LogStatus.Debug, this, "kill tsServer.exe " + mcserverPath);

                                foreach (Process p in processes)
                                {
                                    // If Kill throws, the catch below logs it and the remaining
                                    // processes in the list are not killed, but the launch still
                                    // goes ahead.
                                    p.Kill();
                                }
                            }
                        }
                    }

                }
                catch (Exception ex)
                {
                    Func.SystemLogger(LogStatus.Error, this, ex.Message + Environment.NewLine + ex.StackTrace);
                }

                // Runs whether or not the tsServer cleanup succeeded.
                ExecTCoreBatch();

                Func.SystemLogger(LogStatus.Debug, this, "run MC App " + exePath);
                System.Diagnostics.ProcessStartInfo start = new System.Diagnostics.ProcessStartInfo(exePath);
                // If no root had the file, or the choice dialog gave no result, exePath is empty
                // and this FileInfo throws. The outer catch logs it, after ExecTCoreBatch has
                // already run.
                FileInfo fileinfo = new FileInfo(exePath);
                start.WorkingDirectory = fileinfo.DirectoryName;
                start.UseShellExecute = false;
                start.CreateNoWindow = true;
                // The "runas" verb is set only when IsInRole_Administrator holds and the OS major
                // version is 6 or later.
                if ((IsInRole_Administrator) && (Environment.OSVersion.Version.Major >= 6))
                {
                    start.Verb = "runas";
                }

                // The loading dialog is shown without blocking. It is closed either here on a null
                // process or later by the worker thread's dispatcher callbacks.
                DialogWindow loadingDialog = new DialogWindow(4, false, name, "", true);
                try
                {
                    loadingDialog.Owner = Application.Current.MainWindow;
                    if (MainContent.MainWindowPostfix == "4")
                    {
                        loadingDialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    }
                }
                catch (Exception)
                {
                    loadingDialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                }
                loadingDialog.Show();
                loadingDialog.Activate();

                Process mc_process = Process.Start(start);
                mc_process.EnableRaisingEvents = true;
                if (mc_process == null)
                {
                    GrayWindow(false);

                    if (loadingDialog != null)
                    {
                        loadingDialog.Close();
                        loadingDialog = null;
                    }
                }
                //开启线程等待MC载入完成
                IntPtr hwnd = IntPtr.Zero;
                // Polls every 100 ms until the process has a main window handle. Once the process
                // has exited, GetProcessById throws and the loop ends. Both queued callbacks use
                // the same captured loadingDialog, so the second one finds it null and only calls
                // GrayWindow(false) again.
                Thread thread = new Thread(new ThreadStart(delegate
                {
                    try
                    {
                        hwnd = mc_process.MainWindowHandle;
                        while (hwnd == IntPtr.Zero)
                        {
                            try
                            {
                                Thread.Sleep(100);
                                mc_process.Refresh();
                                mc_process = Process.GetProcessById(mc_process.Id);
                                hwnd = mc_process.MainWindowHandle;
                            }
                            catch (Exception)
                            {
                                break;
                            }
                        }
                        this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new ThreadStart(delegate
                        {
                            try
                            {
                                try
                                {
                                    GrayWindow(false);
                                }
                                catch (Exception) { }
                            }
                            finally
                            {
                                if (loadingDialog != null)
                                {
                                    loadingDialog.Close();
                                    loadingDialog = null;
                                }
                            }
                        }));
                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
                        this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new ThreadStart(delegate
                        {
                            GrayWindow(false);

                            if (loadingDialog != null)
                            {
                                loadingDialog.Close();
                                loadingDialog = null;
                            }
                        }));
                    }
                }));
                thread.SetApartmentState(ApartmentState.MTA);
                thread.Start();
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.Error, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Starts MC at startup unless DebugMode.txt exists or a process is already running from
        /// either configured MC path. The 64-bit install is preferred.
        /// </summary>
        private void AutoRunMC()
        {
            try
            {
                if (File.Exists(Prop.AppRootPath + "DebugMode.txt"))
                {
                    return;
                }

                bool isExisted = false;
                string appPath_64 = mc_root64 + mc_exe64;
                string appPath_32 = mc_root32 + mc_exe32;

                string queryString = "SELECT ProcessId, ExecutablePath, CommandLine FROM Win32_Process";
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(queryString))
                using (ManagementObjectCollection results = searcher.Get())
                {
                    var query = from p in Process.GetProcesses()
                                join mo in results.Cast<ManagementObject>()
                                on p.Id equals (int)(uint)mo["ProcessId"]
                                select new
                                {
                                    Process = p,
                                    Path = (string)mo["ExecutablePath"],
                                    CommandLine = (string)mo["CommandLine"],
                                };

                    foreach (var q in query)
                    {
                        try
                        {
                            if (q.Path == appPath_64 || q.Path == appPath_32)
                            {
                                isExisted = true;
                                break;
                            }
                        }
                        catch (Exception ex)
                        {
                            Func.SystemLogger(LogStatus.Error, this, ex.Message + Environment.NewLine + ex.StackTrace);
                        }
                    }
                }
                if (!isExisted)
                {
                    // When both 64-bit settings are non-empty, the 32-bit install is never tried,
                    // even if the 64-bit file is missing.
                    if (mc_root64 != "" && mc_exe64 != "")
                    {
                        if (File.Exists(mc_root64 + mc_exe64))
                        {
                            ExecMCApp("MultiCharts", "MC", 2);
                        }
                    }
                    else
                    {
                        if (mc_root32 != "" && mc_exe32 != "")
                        {
                            if (File.Exists(mc_root32 + mc_exe32))
                            {
                                ExecMCApp("MultiCharts", "MC", 1);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.Error, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Restores the default layout in one of two modes set by ShowApps. With ShowApps "1", a
        /// missing layout file clears DefaultLayout and shows the main window. With an empty name,
        /// the main window is shown except on the first call. In the other mode, the first call
        /// with needLoadDefaultLayout false only sets it, so a later call does the loading.
        /// </summary>
        private void LoadDefalutAppLayout()
        {
            Func.SystemLogger(LogStatus.Debug, this, "[LoadDefalutAppLayout] start");
            try
            {
                if (ShowApps == "1")
                {
                    string str = Func.GetAppCommonProperty("DefaultLayout", "").ToString();
                    if (str != "")
                    {
                        string filePath = "";
                        filePath = Prop.AppRootPath + "AppLayout_" + str + ".txt";
                        if (File.Exists(filePath))
                        {
                            // NewAppManager "2" loads through WorkSpace; any other value uses
                            // LayoutSetting. Either way the main window is hidden afterward.
                            if (NewAppManager == "2")
                            {
                                APPManager.SystemManager.WorkSpace.self.LoadLayout(str);
                            }
                            else
                            {
                                LayoutSetting.self.LoadLayout(str);
                            }
                            Application.Current.MainWindow.Hide();
                        }
                        else
                        {
                            Func.SetAppCommonProperty("DefaultLayout", "", false, null);
                            ShowMainWindow(false);
                        }
                    }
                    else
                    {
                        if (!isFirstTimeLoadDefalutAppLayout)
                        {
                            ShowMainWindow(false);
                        }
                    }
                }
                else
                {
                    if (needLoadDefaultLayout)
                    {
                        // This return, and the one after ReDownloadErrorApp, skip the
                        // isFirstTimeLoadDefalutAppLayout reset at the end.
                        if (File.Exists(Prop.AppRootPath + "DebugMode.txt"))
                        {
                            return;
                        }

                        string name = Func.GetAppGlobalPermanentData("DefaultLayout", "", false).ToString();
                        if (name != "")
                        {
                            string filePath = "";
                            filePath = Prop.AppRootPath + "AppLayout_" + name + ".txt";
                            if (File.Exists(filePath))
                            {
                                StreamReader reader1 = new StreamReader(filePath);
                                string line1 = null;
                                while ((line1 = reader1.ReadLine()) != null)
                                {
                                    // Each line is comma-separated, and only the first field, the
                                    // app id, is used here. Example: the line "1001,..." checks
                                    // appPath + "1001\AppInfo.xml".
                                    string[] data = line1.Split(',');
                                    string id = data[0];
                                    string appid_path = appPath + id + "\\";
                                    if (File.Exists(appid_path + "AppInfo.xml"))
                                    {
                                        try
                                        {
                                            // If the info map is null or unreadable, the app
                                            // folder is deleted. The check after the try then
                                            // finds no AppInfo.xml and starts a re-download.
                                            Property<string, string> p = AppInfo.GetAppInfoMap(appid_path + "AppInfo.xml", this, true);
                                            if (p == null)
                                            {
                                                Func.SystemLogger(LogStatus.Debug, this, "AppInfo.xml檔案不完整，移除App " + id);
                                                if (Directory.Exists(appid_path))
                                                {
                                                    DeleteDirectory(appid_path, null);
                                                }
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            Func.SystemLogger(LogStatus.Error, this, "[LoadDefalutAppLayout] 1 " + ex.Message + Environment.NewLine + ex.StackTrace);
                                            Func.SystemLogger(LogStatus.Debug, this, "讀取AppInfo.xml失敗，移除App " + id);
                                            if (Directory.Exists(appid_path))
                                            {
                                                DeleteDirectory(appid_path, null);
                                            }
                                        }
                                    }
                                    // One missing or removed app stops the whole layout load for
                                    // this call: the re-download starts and the method returns
                                    // without loading the layout.
                                    if (!File.Exists(appid_path + "AppInfo.xml"))
                                    {
                                        ReDownloadErrorApp(id);
                                        reader1.Close();
                                        return;
                                    }
                                }
                                reader1.Close();
                            }
                            // This runs even when the layout file does not exist; in that case no
                            // apps are checked first.
                            LayoutSetting.self.LoadLayout(name);
                            Application.Current.MainWindow.Hide();
                        }
                    }
                    else
                    {
                        needLoadDefaultLayout = true;
                    }
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.Error, this, "[LoadDefalutAppLayout] 2 " + ex.Message + Environment.NewLine + ex.StackTrace);
            }
            isFirstTimeLoadDefalutAppLayout = false;
        }

        /// <summary>
        /// Deletes the app's folder right away on the calling thread, then queues a download window
        /// on the dispatcher. The app id is recorded so the download handlers can act on it once
        /// installed.
        /// </summary>
        public void ReDownloadErrorApp(string appid)
        {
            Func.SystemLogger(LogStatus.Debug, this, "[ReDownloadErrorApp] " + appid);
            string appid_path = appPath + appid + "\\";
            Func.SystemLogger(LogStatus.Debug, this, "重新下載App，先移除App " + appid);
            if (Directory.Exists(appid_path))
            {
                DeleteDirectory(appid_path, this);
            }
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new ThreadStart(delegate
            {
                try
                {
                    // Key and value are both the app id. Indexer assignment overwrites an existing
                    // entry instead of throwing, so a repeat re-download is harmless here.
                    hash_waitToExec_app[appid] = appid;

                    DownloadingApp.cancelDownload = false;

                    // Example: UpdateBeta "2" gives "06". UpdateBeta "1" gives "06" only when
                    // OnlyRelease is "0"; its default "1" keeps "12", as does any other UpdateBeta
                    // value.
                    string update_beta = "12";
                    if (UpdateBeta == "2")
                    {
                        update_beta = "06";
                    }
                    else if (UpdateBeta == "1")
                    {
                        string only_release = Func.GetAppCommonProperty("OnlyRelease", "1").ToString();
                        if (only_release == "0")
                        {
                            update_beta = "06";
                        }
                    }
                    DownloadingApp downloadingWindow = new DownloadingApp(appid, "", "", update_beta, "1", "", false, true);
                    try
                    {
                        downloadingWindow.Owner = Application.Current.MainWindow;
                    }
                    catch (Exception)
                    {
                        downloadingWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    }
                    downloadingWindow.OnFailedEvent += new DownloadingApp.DownloadFailedDelegate(downloadingWindow_OnFailedEvent);
                    downloadingWindow.OnDownloadCompletedEvent += new DownloadingApp.DownloadCompletedDelegate(downloadingWindow_OnDownloadCompletedEvent);
                    downloadingWindow.OnInstalledCompletedEvent += new DownloadingApp.InstalledCompletedDelegate(downloadingWindow_OnInstalledCompletedEvent);
                    downloadingWindow.Show();
                    downloadingWindow.Activate();
                }
                catch (Exception ex)
                {
                    Func.SystemLogger(LogStatus.Error, this, ex.Message + Environment.NewLine + ex.StackTrace);
                }
            }));
        }
        #endregion

        /// <summary>
        /// System.Threading.Timer first calls CheckAppIdList after dueTime ms, then every
        /// periodTime ms, on thread-pool threads. Example: (0, 60000) runs at once and then every
        /// minute. Each call creates a new timer and overwrites appIdListTimer; the earlier timer
        /// is not disposed here.
        /// </summary>
        public void SetGetAppIdListTimer(int dueTime, int periodTime)
        {
            appIdListTimer = new Timer(CheckAppIdList, null, dueTime, periodTime);
        }

        /// <summary>
        /// Ignores the timer state and calls LoadAppsIdFromServer with an empty argument; it runs
        /// off the UI thread.
        /// </summary>
        private void CheckAppIdList(object state)
        {
            LoadAppsIdFromServer("");
        }

        /// <summary>
        /// Works like SetGetAppIdListTimer, but calls CheckUpdate and overwrites updateTimer.
        /// </summary>
        public void SetUpdateTimer(int dueTime, int periodTime)
        {
            updateTimer = new Timer(CheckUpdate, null, dueTime, periodTime);
        }
    }
}
