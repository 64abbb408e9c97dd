/*
 * Finds, stops and checks external processes by joining the live process list with a WMI
 * Win32_Process query, so each process can be matched by executable path as well as by name.
 * Processes are matched by path prefix: the app folder under Prop.AppRootPath, a per-app
 * subfolder, the folder resolved from the TCore registry value, or the mc_root32/mc_root64 roots.
 * CheckProcess, KillProcess and ProcessRunning read the process list fresh on each call. When
 * KillProcess is asked to quit TCore through memberAPI, ForceKillTCore runs on a one-shot timer as
 * a fallback. The file also shows the message log window, handles menu clicks, deletes directories
 * recursively and writes plugin registry values.
 */
using I4Framework;
using I4Framework.WebAPI;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace APPManager
{
    public partial class MainContent : UserControl
    {
        /// <summary>
        /// Returns true only when matching processes are running and the user closes the alert with
        /// a false result. Every other case returns false: the postfix is not "4", nothing matches,
        /// the user answers true, the dialog has no result, or an error is logged.
        /// </summary>
        private bool CheckMCRunning()
        {
            // The check only applies when MainWindowPostfix is "4"; any other mode skips the
            // process scan entirely.
            if (MainWindowPostfix != "4")
            {
                return false;
            }

            bool ret = false;

            try
            {
                bool isMCRunning = false;

                string query = @"SELECT ProcessId, ExecutablePath, CommandLine FROM Win32_Process";
                using (ManagementObjectSearcher mos = new ManagementObjectSearcher(query))
                {
                    using (ManagementObjectCollection moc = mos.Get())
                    {
                        // Joins Process.GetProcesses with the WMI rows on process id to give each
                        // Process its ExecutablePath and CommandLine. WMI reports ProcessId as
                        // uint, so it is unboxed as uint before the int cast; a direct (int) unbox
                        // would throw.
                        var tmp = from p in Process.GetProcesses() join mo in moc.Cast<ManagementObject>() on p.Id equals (int)(uint)mo["ProcessId"] select new { Process = p, Path = (string)mo["ExecutablePath"], CommandLine = (string)mo["CommandLine"], };
                        foreach (var item in tmp)
                        {
                            // ExecutablePath can be null for processes whose path cannot be read.
                            // StartsWith then throws, and the empty catch skips that process.
                            try
                            {
                                // An empty root disables that branch. Without the guard,
                                // StartsWith("") would match every path.
                                if (mc_root32 != "" && item.Path.StartsWith(mc_root32))
                                {
                                    // A process counts only when it sits under one of the roots
                                    // and has one of these four exact names. The first hit ends
                                    // the scan.
                                    if (item.Process.ProcessName == "MultiCharts" || item.Process.ProcessName == "MultiCharts64" || item.Process.ProcessName == "AlviZo" || item.Process.ProcessName == "QuoteManager")
                                    {
                                        isMCRunning = true;
                                        break;
                                    }
                                }

                                if (mc_root64 != "" && item.Path.StartsWith(mc_root64))
                                {
                                    if (item.Process.ProcessName == "MultiCharts" || item.Process.ProcessName == "MultiCharts64" || item.Process.ProcessName == "AlviZo" || item.Process.ProcessName == "QuoteManager")
                                    {
                                        isMCRunning = true;
                                        break;
                                    }
                                }
                            }
                            catch (Exception) { }
                        }
                    }
                }

                if (isMCRunning)
                {
                    var oDialog = new DialogWindow((int)Define.DialogID.Alert_MCIsRunning, true);
                    try
                    {
                        // Setting Owner can throw, for example when the main window has not been
                        // shown yet. The catch then makes the dialog a standalone, centered
                        // taskbar window with its own title.
                        oDialog.Owner = Application.Current.MainWindow;
                        if (MainContent.MainWindowPostfix == "4")
                        {
                            oDialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                        }
                    }
                    catch (Exception)
                    {
                        oDialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                        oDialog.ShowInTaskbar = true;
                        // Builds the title from the login window title resource, with the app name
                        // as its fallback, followed by the culture-specific postfix stored in
                        // global permanent data.
                        oDialog.Title = Func.GetResource("App.LoginWindowTitle", Func.GetResource("App.Name", String.Empty).ToString()).ToString() + Func.GetAppGlobalPermanentData("Postfix." + Prop.AppCulture, "", false).ToString();
                    }
                    oDialog.ShowDialog();
                    oDialog.Activate();

                    // A true result means "continue", so ret stays false. A false result makes the
                    // method report that the processes are running. A dialog closed without a
                    // result leaves ret false.
                    if (oDialog.DialogResult.HasValue)
                    {
                        if (oDialog.DialogResult.Value == true)
                        {
                            ret = false;
                        }
                        else
                        {
                            ret = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.Error, this, new string[] { ex.Message + Environment.NewLine + ex.StackTrace });
            }

            return ret;
        }

        /// <summary>
        /// Returns true as soon as one running process matches the rule chosen by name. It returns
        /// false when none match, or when an error occurs; errors are logged.
        /// </summary>
        public static bool CheckProcess(string name)
        {
            try
            {
                // The registry instance key is the TCSystemName setting, with "_SIM" appended in a
                // SIM session. KillProcess and ForceKillTCore repeat the same lookup.
                string instanceName = Func.GetAppGlobalPermanentData("TCSystemName", "", false);
                if (SessionType == "SIM")
                {
                    instanceName += "_SIM";
                }

                // Reads the TCore value under the instance key in HKLM. Its parent directory
                // becomes the folder where TCore processes must live. For example, a value of
                // C:\A\TCore\TCore.exe gives C:\A\TCore. Without the value, the app root is used
                // instead.
                object o = Registry.GetValue("HKEY_LOCAL_MACHINE\\Software\\JALRELOR\\" + instanceName, "TCore", null);
                string tcorePath = "";
                if (o != null)
                {
                    DirectoryInfo di = new DirectoryInfo(o.ToString());
                    tcorePath = di.Parent.FullName;
                }
                else
                {
                    tcorePath = Prop.AppRootPath;
                }

                string query = @"SELECT ProcessId, ExecutablePath, CommandLine FROM Win32_Process";
                using (ManagementObjectSearcher mos = new ManagementObjectSearcher(query))
                {
                    using (ManagementObjectCollection moc = mos.Get())
                    {
                        var tmp = from p in Process.GetProcesses() join mo in moc.Cast<ManagementObject>() on p.Id equals (int)(uint)mo["ProcessId"] select new { Process = p, Path = (string)mo["ExecutablePath"], CommandLine = (string)mo["CommandLine"], };
                        foreach (var item in tmp)
                        {
                            try
                            {
                                // "Apps" is a special name: any executable under the AppFiles
                                // folder matches, whatever its process name. The prefix is built
                                // by plain concatenation, so the result depends on how
                                // Prop.AppRootPath ends.
                                if (name == "Apps")
                                {
                                    if (item.Path.StartsWith(Prop.AppRootPath + "AppFiles"))
                                    {
                                        return true;
                                    }
                                }
                                else if (name == "TCore")
                                {
                                    // For TCore, the process name must start with "TCore" and the
                                    // executable must sit under the registry-derived folder, so
                                    // copies from other install locations are ignored.
                                    if (item.Process.ProcessName.StartsWith(name) && item.Path.StartsWith(tcorePath))
                                    {
                                        return true;
                                    }
                                }
                                else
                                {
                                    // Any other name matches by process-name prefix, limited to
                                    // executables under the app root.
                                    if (item.Process.ProcessName.StartsWith(name) && item.Path.StartsWith(Prop.AppRootPath))
                                    {
                                        return true;
                                    }
                                }
                            }
                            catch (Exception) { }
                        }
                    }
                }

                return false;
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.Error, Application.Current, new string[] { ex.Message + Environment.NewLine + ex.StackTrace });
            }

            return false;
        }

        /// <summary>
        /// Returns false only when an exception escapes to the outer catch. Errors on single
        /// processes, and errors in the CoreQuit sequence, are swallowed, and the method still
        /// returns true.
        /// </summary>
        public static bool KillProcess(string name, bool useCoreQuit = false, bool killMCApp = true)
        {
            Func.SystemLogger(Define.LogStatus.Print, null, new string[] { "[KillProcess] name=" + name + " useCoreQuit=" + useCoreQuit });

            try
            {
                // A graceful path: rather than killing TCore, it disconnects the account APIs and
                // asks memberAPI to quit TCore.
                if (useCoreQuit && name == "TCore")
                {
                    try
                    {
                        Timer t = null;

                        // When KillTCore is "1" (the default), a one-shot watchdog calls
                        // ForceKillTCore after 12000 ms unless it is disposed first. A period of 0
                        // means the callback runs once at most.
                        if (Func.GetAppGlobalPermanentData("KillTCore", "1") == "1")
                        {
                            t = new Timer(ForceKillTCore, null, 12000, 0);
                        }
                        
                        Trace.WriteLine("TCore CoreQuit & Disconnect......start");
                        Trace.WriteLine("QuoteAccountAPI Disconnect");
                        // The four account APIs are disconnected before CoreQuit; the
                        // null-conditional calls skip any that were never created. memberAPI has
                        // no null check, so a null memberAPI throws into the empty catch.
                        QuoteAccountAPI?.Disconnect();
                        Trace.WriteLine("TradeAccountAPI Disconnect");
                        TradeAccountAPI?.Disconnect();
                        Trace.WriteLine("QuoteAdvAPI Disconnect");
                        QuoteAdvAPI?.Disconnect();
                        Trace.WriteLine("TradeAdvAPI Disconnect");
                        TradeAdvAPI?.Disconnect();

                        Trace.WriteLine("MemberLoginAPI CoreQuit");
                        memberAPI.CoreQuit();
                        Trace.WriteLine("MemberLoginAPI Disconnect");
                        memberAPI.Disconnect();
                        Trace.WriteLine("TCore CoreQuit & Disconnect......OK");

                        // The timer is disposed only when the whole sequence completes. If any
                        // call throws, the timer stays armed and the forced kill still runs after
                        // 12 seconds.
                        if (t != null)
                        {
                            t.Dispose();
                            t = null;
                        }

                        return true;
                    }
                    catch (Exception) { }
                }
                else
                {
                    string instanceName = Func.GetAppGlobalPermanentData("TCSystemName", "", false);
                    if (SessionType == "SIM")
                    {
                        instanceName += "_SIM";
                    }

                    object o = Registry.GetValue("HKEY_LOCAL_MACHINE\\Software\\JALRELOR\\" + instanceName, "TCore", null);
                    string tcorePath = "";
                    if (o != null)
                    {
                        DirectoryInfo di = new DirectoryInfo(o.ToString());
                        tcorePath = di.Parent.FullName;
                    }
                    else
                    {
                        tcorePath = Prop.AppRootPath;
                    }

                    // Builds folder prefixes for the app IDs in list_keepAliveAppID. Processes
                    // under these folders survive an "Apps" kill.
                    List<string> tmpkeepAliveForderPathList = new List<string>();
                    foreach (string keepAliveID in list_keepAliveAppID)
                    {
                        tmpkeepAliveForderPathList.Add(Prop.AppRootPath + @"AppFiles\" + keepAliveID);
                    }

                    string query = @"SELECT ProcessId, ExecutablePath, CommandLine FROM Win32_Process";
                    using (ManagementObjectSearcher mos = new ManagementObjectSearcher(query))
                    {
                        using (ManagementObjectCollection moc = mos.Get())
                        {
                            var tmp = from p in Process.GetProcesses() join mo in moc.Cast<ManagementObject>() on p.Id equals (int)(uint)mo["ProcessId"] select new { Process = p, Path = (string)mo["ExecutablePath"], CommandLine = (string)mo["CommandLine"], };
                            foreach (var item in tmp)
                            {
                                try
                                {
                                    // For "Apps", processes under a keep-alive folder are left
                                    // alone. Other processes under AppFiles are killed, and each
                                    // kill waits for the exit. Processes outside AppFiles are
                                    // killed only in postfix "4" mode, when killMCApp is set and
                                    // they sit under a non-empty mc root.
                                    if (name == "Apps")
                                    {
                                        bool keepAliveFlag = false;

                                        foreach (string keepAliveForderPath in tmpkeepAliveForderPathList)
                                        {
                                            if (item.Path.StartsWith(keepAliveForderPath))
                                            {
                                                keepAliveFlag = true;
                                                break;
                                            }
                                        }

                                        if (!keepAliveFlag)
                                        {
                                            if (item.Path.StartsWith(Prop.AppRootPath + "AppFiles"))
                                            {
                                                item.Process.Kill();
                                                item.Process.WaitForExit();
                                            }
                                            else
                                            {
                                                if (MainContent.MainWindowPostfix == "4")
                                                {
                                                    if (killMCApp)
                                                    {
                                                        // The two root checks are separate ifs. If both
                                                        // roots are prefixes of the same path, the second
                                                        // Kill hits a process that has already exited,
                                                        // throws, and the per-item catch swallows it.
                                                        if (MainContent.mc_root32 != "" && item.Path.StartsWith(MainContent.mc_root32))
                                                        {
                                                            Func.SystemLogger(Define.LogStatus.Print, null, new string[] { "kill process id=" + item.Process.Id });
                                                            item.Process.Kill();
                                                            item.Process.WaitForExit();
                                                        }

                                                        if (MainContent.mc_root64 != "" && item.Path.StartsWith(MainContent.mc_root64))
                                                        {
                                                            Func.SystemLogger(Define.LogStatus.Print, null, new string[] { "kill process id=" + item.Process.Id });
                                                            item.Process.Kill();
                                                            item.Process.WaitForExit();
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    else if (item.Process.ProcessName.StartsWith(name) && item.Path.StartsWith(tcorePath))
                                    {
                                        if (name == "TCore")
                                        {
                                            // The KillTCore setting can veto killing TCore here
                                            // too; in that case it is only logged and the process
                                            // keeps running.
                                            if (Func.GetAppGlobalPermanentData("KillTCore", "1") == "1")
                                            {
                                                item.Process.Kill();
                                                item.Process.WaitForExit();
                                            }
                                            else
                                            {
                                                Func.SystemLogger(Define.LogStatus.Print, Application.Current, new string[] { "KillTCore = 0 ...... Do NOT kill TCore!!" });
                                            }
                                        }
                                        else
                                        {
                                            item.Process.Kill();
                                            item.Process.WaitForExit();
                                        }
                                    }
                                    else if (item.Process.ProcessName.StartsWith(name) && item.Path.StartsWith(Prop.AppRootPath))
                                    {
                                        item.Process.Kill();
                                        item.Process.WaitForExit();
                                    }
                                }
                                catch (Exception) { }
                            }
                        }
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.Error, Application.Current, new string[] { ex.Message + Environment.NewLine + ex.StackTrace });
            }

            return false;
        }

        /// <summary>
        /// Called by the 12-second watchdog on a thread-pool thread, or directly. It disconnects
        /// memberAPI if present, then kills every process whose name starts with "TCore" and whose
        /// main module sits under the folder resolved from the registry.
        /// </summary>
        public static void ForceKillTCore(object state)
        {
            try
            {
                Func.SystemLogger(Define.LogStatus.Print, Application.Current, new string[] { "[ForceKillTCore] CoreQuit timeout(12s)!! force to kill TCore.exe process" });

                if (memberAPI != null)
                {
                    memberAPI.Disconnect();
                } 
                
                string instanceName = Func.GetAppGlobalPermanentData("TCSystemName", "", false);
                if (SessionType == "SIM")
                {
                    instanceName += "_SIM";
                }

                object o = Registry.GetValue("HKEY_LOCAL_MACHINE\\Software\\JALRELOR\\" + instanceName, "TCore", null);
                string tcorePath = "";
                if (o != null)
                {
                    DirectoryInfo di = new DirectoryInfo(o.ToString());
                    tcorePath = di.Parent.FullName;
                }
                else
                {
                    tcorePath = Prop.AppRootPath;
                }

                foreach (Process item in Process.GetProcesses())
                {
                    try
                    {
                        // MainModule is used here instead of WMI. Reading it can throw for
                        // processes that cannot be accessed, or that have a different bitness; the
                        // per-process catch skips those.
                        if (item.ProcessName.StartsWith("TCore") && item.MainModule.FileName.StartsWith(tcorePath))
                        {
                            item.Kill();
                            item.WaitForExit();
                        }
                    }
                    catch (Exception) { }
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.Error, Application.Current, new string[] { ex.Message + Environment.NewLine + ex.StackTrace });
            }
        }

        /// <summary>
        /// Brings an open, visible log window to the front. Otherwise it builds a new window around
        /// a fresh SystemMessageLogViewer. A window that exists but is not visible is replaced, not
        /// reused.
        /// </summary>
        public void ShowSystemMessageLog()
        {
            try
            {
                if (systemMessageLogWindow != null && systemMessageLogWindow.Visibility == Visibility.Visible)
                {
                    systemMessageLogWindow.Activate();
                }
                else
                {
                    systemMessageLogViewer = new SystemMessageLogViewer();

                    systemMessageLogWindow = new Window();
                    // Escape closes the window. The Closed handler clears both fields, so the next
                    // call builds a new window.
                    systemMessageLogWindow.KeyDown += new KeyEventHandler(systemMessageLogWindow_KeyDown);
                    systemMessageLogWindow.Style = Func.GetResource("AppWindowStyle", null) as Style;
                    systemMessageLogWindow.Closed += new EventHandler(systemMessageLogWindow_Closed);
                    systemMessageLogWindow.ResizeMode = ResizeMode.NoResize;

                    systemMessageLogWindow.Icon = Application.Current.MainWindow.Icon;
                    systemMessageLogWindow.Title = Func.GetResource("APPM.k811", "Message Log").ToString();
                    systemMessageLogWindow.Height = 550;
                    systemMessageLogWindow.Width = 350;
                    systemMessageLogWindow.Content = systemMessageLogViewer;

                    // Places the window near the bottom-right of the work area. For example, a
                    // work area with Right 1920 and Bottom 1040 gives Left = 1920 - 350 - 250 =
                    // 1320 and Top = 1040 - 550 - 10 = 480.
                    Rect workingArea = SystemParameters.WorkArea;
                    systemMessageLogWindow.Left = workingArea.Right - systemMessageLogWindow.Width - 250;
                    systemMessageLogWindow.Top = workingArea.Bottom - systemMessageLogWindow.Height - 10;
                    systemMessageLogWindow.Show();
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.Error, Application.Current, new string[] { ex.Message + Environment.NewLine + ex.StackTrace });
            }
        }

        private void systemMessageLogWindow_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.Key == Key.Escape)
                {
                    systemMessageLogWindow.Close();
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.Error, Application.Current, new string[] { ex.Message + Environment.NewLine + ex.StackTrace });
            }
        }

        private void systemMessageLogWindow_Closed(object sender, EventArgs e)
        {
            systemMessageLogWindow = null;
            systemMessageLogViewer = null;
        }

        /// <summary>
        /// Handles Windows Forms ToolStripMenuItem clicks, choosing the action from the item's Tag
        /// string. A null Tag throws, and the error is logged by the outer catch. Unknown tags do
        /// nothing.
        /// </summary>
        private void mi_Click(object sender, EventArgs e)
        {
            try
            {
                System.Windows.Forms.ToolStripMenuItem mi = sender as System.Windows.Forms.ToolStripMenuItem;
                if (mi == null)
                    return;

                string functionCode = mi.Tag.ToString();
                switch (functionCode)
                {
                    case "log":
                        ShowSystemMessageLog();
                        break;
                    case "unlock":
                        ShowMainWindow(true);
                        break;
                    case "close":
                        Func.SystemLogger(Define.LogStatus.Print, this, new string[] { "CloseSystem from mi_Click close" });
                        CloseSystem(true, true, true);
                        break;

                    // Hides every window except the main window and sets needLoadDefaultLayout
                    // before TCLogInOut(true) runs.
                    case "loginout":
                        foreach (Window window in Application.Current.Windows)
                        {
                            if (window != Application.Current.MainWindow)
                            {
                                window.Hide();
                            }
                        }
                        needLoadDefaultLayout = true;

                        TCLogInOut(true);
                        break;
                    // Tags "1" to "4" open pages whose numbers depend on NewAppManager: "1", "2",
                    // or any other value. In mode "1", tags "1", "3" and "4" also switch the
                    // SystemSettingPage sub-page through its static self.
                    case "1":
                        if (MainContent.NewAppManager == "1")
                        {
                            ShowPage(3, 1);

                            SystemSettingPage.self.ShowPage(3);
                        }
                        else
                        {
                            if (MainContent.NewAppManager == "2")
                            {
                                ShowPage(3, 3);
                            }
                            else
                            {
                                ShowPage(5, 1);
                            }
                        }

                        // In postfix "4" mode the main window is not shown after the page switch;
                        // in every other mode it is.
                        if (MainWindowPostfix != "4")
                        {
                            ShowMainWindow(true);
                        }
                        break;
                    case "2":
                        if (MainContent.NewAppManager == "1")
                        {
                            ShowPage(2, 1);
                        }
                        else
                        {
                            if (MainContent.NewAppManager == "2")
                            {
                                ShowPage(2, 1);
                            }
                            else
                            {
                                ShowPage(1, 1);
                            }
                        }

                        if (MainWindowPostfix != "4")
                        {
                            ShowMainWindow(true);
                        }
                        break;
                    case "3":
                        if (MainContent.NewAppManager == "1")
                        {
                            ShowPage(3, 1);

                            SystemSettingPage.self.ShowPage(2);
                        }
                        else
                        {
                            if (MainContent.NewAppManager == "2")
                            {
                                ShowPage(3, 2);
                            }
                            else
                            {
                                ShowPage(4, 1);
                            }
                        }

                        if (MainWindowPostfix != "4")
                        {
                            ShowMainWindow(true);
                        }
                        break;
                    case "4":
                        if (MainContent.NewAppManager == "1")
                        {
                            ShowPage(3, 1);

                            SystemSettingPage.self.ShowPage(1);
                        }
                        else
                        {
                            if (MainContent.NewAppManager == "2")
                            {
                                ShowPage(3, 1);
                            }
                            else
                            {
                                ShowPage(3, 1);
                            }
                        }

                        if (MainWindowPostfix != "4")
                        {
                            ShowMainWindow(true);
                        }
                        break;
                    case "5":
                        object topicData = "";
                        // Publishes finish_start on the AppManager_Command topic with an empty
                        // payload. memberAPI must already exist.
                        memberAPI.TopicPublish("AppManager_Command", (int)TCMemberLoginAPILib.TopicPub.finish_start, "", ref topicData);
                        break;
                    case "0":
                        string help_site = Func.GetAppGlobalPermanentData("HelpSite1", "").ToString();
                        try
                        {
                            // Opens the HelpSite1 address through the shell. If that throws, it
                            // starts a named executable with the address as its argument instead.
                            Process.Start(new ProcessStartInfo(help_site));
                        }
                        catch (Exception)
                        {
                            Process.Start("iexplore", help_site);
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.Error, this, new string[] { ex.Message + Environment.NewLine + ex.StackTrace });
            }
        }
        
        /// <summary>
        /// Returns true when processes from AppFiles\appId stay running, or when an error occurs.
        /// It returns false when none are running, or when all were killed. isForce is checked
        /// before isAlert. With neither flag set, the method only reports whether any matching
        /// process exists.
        /// </summary>
        public static bool ProcessRunning(string exeFullName, string appId, string appName, bool isAlert, bool isForce = false)
        {
            try
            {
                List<System.Diagnostics.Process> list = new List<System.Diagnostics.Process>();

                string query = @"SELECT ProcessId, ExecutablePath, CommandLine FROM Win32_Process";
                using (ManagementObjectSearcher mos = new ManagementObjectSearcher(query))
                {
                    using (ManagementObjectCollection moc =  mos.Get())
                    {
                        var tmp = from p in Process.GetProcesses() join mo in moc.Cast<ManagementObject>() on p.Id equals (int)(uint)mo["ProcessId"] select new { Process = p, Path = (string)mo["ExecutablePath"], CommandLine = (string)mo["CommandLine"], };
                        foreach (var item in tmp)
                        {
                            try
                            {
                                // Matches by path prefix under the app's own folder, so every
                                // executable that app starts counts, whatever its name.
                                if (item.Path.StartsWith(Prop.AppRootPath + "AppFiles\\" + appId))
                                {
                                    list.Add(item.Process);
                                }
                            }
                            catch (Exception) { }
                        }
                    }
                }
                Func.SystemLogger(Define.LogStatus.Print, Application.Current, new string[] { "[ProcessRunning] appId=" + appId + " count=" + list.Count});

                // A forced kill stops at the first failure and returns true. After a full success
                // it ungrays the main window and returns false. With an empty list, this branch is
                // skipped and the method returns false without calling GrayWindow.
                if (isForce && list.Count > 0)
                {
                    foreach (var item in list)
                    {
                        try
                        {
                            item.Kill();
                            item.WaitForExit();
                            Func.SystemLogger(Define.LogStatus.Print, Application.Current, new string[] {appId + " process is killed"});
                        }
                        catch (Exception ex1)
                        {
                            Func.SystemLogger(Define.LogStatus.Error, Application.Current, new string[] { ex1.Message + Environment.NewLine + ex1.StackTrace });
                            return true;
                        }
                    }
                    GrayWindow(false);
                    return false;
                }
                else if (isAlert && list.Count > 0)
                {
                    // Asks the user before killing. Only a true result goes on to the kill; any
                    // other answer ungrays the window and returns true.
                    var oDialog = new DialogWindow((int)Define.DialogID.Alert_LezoIsRunningClose, true);
                    try
                    {
                        oDialog.Owner = Prop.MainWindow;
                        if (MainContent.MainWindowPostfix == "4")
                        {
                            oDialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                        }
                    }
                    catch (Exception)
                    {
                        oDialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                        oDialog.ShowInTaskbar = true;
                        oDialog.Title = Func.GetResource("App.LoginWindowTitle", Func.GetResource("App.Name", String.Empty).ToString()).ToString() + Func.GetAppGlobalPermanentData("Postfix." + Prop.AppCulture, "", false).ToString();
                    }
                    oDialog.ShowDialog();
                    oDialog.Activate();

                    if (oDialog.DialogResult.HasValue)
                    {
                        if (oDialog.DialogResult.Value == true)
                        {
                            // A non-modal wait dialog stays open during the kills. It is closed on
                            // both the success path and the failure path, before the result is
                            // returned.
                            var oDialog1 = new DialogWindow((int)Define.DialogID.Alert_AppManagerWait, false);
                            try
                            {
                                oDialog1.Owner = Application.Current.MainWindow;
                                if (MainContent.MainWindowPostfix == "4")
                                {
                                    oDialog1.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                                }
                            }
                            catch (Exception)
                            {
                                oDialog1.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                            }
                            oDialog1.Show();
                            oDialog1.Activate();

                            try
                            {
                                // One failed Kill or WaitForExit stops the loop, so later
                                // processes in the list are left running and the method returns
                                // true.
                                foreach (var item in list)
                                {
                                    item.Kill();
                                    item.WaitForExit();
                                    Func.SystemLogger(Define.LogStatus.Print, Application.Current, new string[] { appId + " process is killed" });
                                }
                            }
                            catch (Exception ex1)
                            {
                                Func.SystemLogger(Define.LogStatus.Error, Application.Current, new string[] { ex1.Message + Environment.NewLine + ex1.StackTrace });
                                oDialog1.Close();
                                GrayWindow(false);
                                return true;
                            }
                            oDialog1.Close();
                            GrayWindow(false);
                            return false;
                        }
                    }
                    GrayWindow(false);
                    return true;
                }
                else if (list.Count > 0)
                {
                    return true;
                }

                return false;
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.Error, Application.Current, new string[] { ex.Message + Environment.NewLine + ex.StackTrace });
            }

            // Exceptions outside the per-item handlers are logged, and the method returns true,
            // treating the app as still running.
            return true;
        }

        /// <summary>
        /// Deletes a directory tree depth-first and returns true if the directory is gone
        /// afterwards, including when it never existed. The log line is written only when sender is
        /// given; the recursive calls pass none, so only the top directory is logged.
        /// </summary>
        public static bool DeleteDirectory(string target_dir, object sender = null)
        {
            if(sender != null)
            {
                Func.SystemLogger(Define.LogStatus.Print, null, new string[] { "[DeleteDirectory] " + (sender != null ? "(" + sender + ") " : "") + target_dir });
            }

            if (!Directory.Exists(target_dir))
            {
                return true;
            }

            try
            {
                string[] files = Directory.GetFiles(target_dir);
                string[] dirs = Directory.GetDirectories(target_dir);
                        
                foreach (string file in files)
                {
                    // Resets file attributes to Normal before each delete, because File.Delete
                    // throws on read-only files.
                    File.SetAttributes(file, FileAttributes.Normal);
                    File.Delete(file);
                }

                foreach (string dir in dirs)
                {
                    // The recursive result is ignored. A failed subdirectory logs its own error,
                    // and the later non-recursive Directory.Delete on this folder then throws
                    // because it is not empty, so the failure reaches the caller as false.
                    DeleteDirectory(dir);
                }

                // recursive is false here because the files and subdirectories have already been
                // removed above.
                Directory.Delete(target_dir, false);

                return true;
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.Error, Application.Current, new string[] { "[DeleteDirectory] Directory = " + target_dir });
                Func.SystemLogger(Define.LogStatus.Error, Application.Current, new string[] { ex.Message + Environment.NewLine + ex.StackTrace });
            }

            return false;
        }

        /// <summary>
        /// Writes Prop.AppRootPath into two HKCU plugin keys: as "Last" under the quote plugin key,
        /// and under the MCTradePluginKey setting (default "MCTCORE") under the trade plugin key.
        /// Keys that do not exist are skipped, not created. Errors are logged.
        /// </summary>
        public static void SetMCPluginValue()
        {
            try
            {
                string mctrade_key = Func.GetAppGlobalPermanentData("MCTradePluginKey", "MCTCORE");
                // ReadWriteSubTree opens the key writable; a key opened read-only would make
                // SetValue throw.
                RegistryKey regKeyGet1 = Registry.CurrentUser.OpenSubKey(@"Software\DradaRen\MCTCore\MCQuotePlugin", RegistryKeyPermissionCheck.ReadWriteSubTree);
                if (regKeyGet1 != null)
                {
                    regKeyGet1.SetValue("Last", Prop.AppRootPath, RegistryValueKind.String);
                    Func.SystemLogger(Define.LogStatus.Print, Application.Current, new string[] { "[SetMCPluginValue] set HKEY_CURRENT_USER\\Software\\DradaRen\\MCTCore\\MCQuotePlugin key=Last value=" + Prop.AppRootPath });
                }

                RegistryKey regKeyGet2 = Registry.CurrentUser.OpenSubKey(@"Software\DradaRen\MCTCore\MCTradePlugin", RegistryKeyPermissionCheck.ReadWriteSubTree);
                if (regKeyGet2 != null)
                {
                    regKeyGet2.SetValue(mctrade_key, Prop.AppRootPath, RegistryValueKind.String);
                    Func.SystemLogger(Define.LogStatus.Print, Application.Current, new string[] { "[SetMCPluginValue] set HKEY_CURRENT_USER\\Software\\DradaRen\\MCTCore\\MCTradePlugin key=" + mctrade_key + " value=" + Prop.AppRootPath });
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.Error, null, new string[] { ex.Message + Environment.NewLine + ex.StackTrace });
            }
        }
    }
}
