/*
 * Manages the connection to the external TCore process through memberAPI, and the login and logout
 * flow built on it. ConnectTCore connects and retries up to three failures in a row. On success it
 * hands off to AfterTCoreConnected, which picks, reuses or shows a login window. TCLogInOut either
 * connects or logs out: it asks for confirmation, runs CheckMCRunning and
 * CheckAliveOrderFromTCore, kills the Apps and TCore processes, then calls AfterTCoreDisconnected
 * to reset shared data and windows on the dispatcher. The methods share static state such as
 * memberAPI, loginWin, islogined, TCore_ReConnect_count and windowSate, and tcore_process_Exited
 * reacts when the watched TCore process ends.
 */
using I4Framework;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Threading;


namespace APPManager
{
    public partial class MainContent : UserControl
    {
        /// <summary>
        /// Static handler for the watched TCore process ending. It detaches itself and clears the
        /// shared tcore_process reference, so later events and callers see no process. Exit code 0
        /// passes silently. Exit code -1 skips the alert. Any other code except 259 shows the crash
        /// alert on the UI thread and blocks until that call returns. Every exit code except 259
        /// then kills the Apps processes.
        /// </summary>
        private static void tcore_process_Exited(object sender, EventArgs e)
        {
            try
            {
                if (tcore_process != null)
                {
                    Func.SystemLogger(Define.LogStatus.DEBUG, System.Windows.Application.Current, "[tcore_process_Exited] TCore.exe exited ExitCode="+ tcore_process.ExitCode);

                    // The exit code is copied before the reference is nulled, because the switch
                    // and the kill decision below still need it after tcore_process is gone.
                    int exit_code = tcore_process.ExitCode;
                    tcore_process.EnableRaisingEvents = false;
                    tcore_process.Exited -= tcore_process_Exited;
                    tcore_process = null;
                    
                    // 259 is the only code that leaves the Apps processes running. For example,
                    // exit code 3 keeps isKillWLService true and also shows the crash alert.
                    bool isKillWLService = true;
                    if (exit_code == 259)
                    {
                        isKillWLService = false;
                    }

                    switch (exit_code) {                        
                        case 0:
                            break;
                        case 259:
                            //STILL_ACTIVE
                            break;
                        default:
                            // A code of -1 gets no alert but still reaches the Apps kill below,
                            // because isKillWLService stays true.
                            if (exit_code != -1)
                            {
                                //TCore崩潰訊息
                                DispatcherOperation dispatcherOperation = System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (ThreadStart)delegate
                                {
                                    ShowCrashOrderAlertMessage();
                                });

                                //等待Message顯示才繼續下面動作
                                dispatcherOperation.Wait();
                            }
                            break;

                    }

                    if (isKillWLService)
                    {
                        // The Apps kill runs after the alert has returned, so the alert appears
                        // before the apps close.
                        KillProcess("Apps", false, true);
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged. Because the handler has already unsubscribed, it
                // will not run again for this process.
                Func.SystemLogger(Define.LogStatus.EXCEPTION, System.Windows.Application.Current, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        private void SendBrokerListUrlDomain()
        {
            try
            {
                string url = Func.GetAppGlobalPermanentData("BrokerListUrl", "");
                // Replace strips the scheme text wherever it appears, and only the part before the
                // first slash is kept. An empty setting splits into one empty element, so the
                // domain becomes empty rather than throwing.
                string url2 = url.Replace("http://", "").Replace("https://", "");
                string[] url_parts = url2.Split('/');
                string domain = url_parts[0];
                // The scheme is taken from the original url because url2 no longer has it. A value
                // with no scheme is published as the bare host.
                if (url.StartsWith("http://"))
                {
                    domain = "http://" + domain;
                }
                else if (url.StartsWith("https://"))
                {
                    domain = "https://" + domain;
                }

                // Both values go to the member API as named general services. If memberAPI is
                // null, the resulting exception is logged and neither value is sent.
                memberAPI.SetGeneralService("AppManager_PassCode", Common.pass_code);
                memberAPI.SetGeneralService("AppManager_BrokerListDomain", domain);
                
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.EXCEPTION, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Connects memberAPI to TCore and branches on the returned state. A positive state leads
        /// to AfterTCoreConnected. A zero or negative state kills TCore and retries recursively
        /// until three failures in a row shut the app down. Any exception kills the current
        /// process.
        /// </summary>
        public static void ConnectTCore(bool isShowAppManager = true)
        {   
            try
            {
                Func.SystemLogger(Define.LogStatus.DEBUG, self, "[ConnectTCore] TCore Connect Start");

                // Host defaults to "." and the system name to a fixed default when the global
                // settings have no value.
                string host = Func.GetAppGlobalPermanentData("TCHostAddress", ".").ToString();
                string sysname = Func.GetAppGlobalPermanentData("TCSystemName", "JALRELOR").ToString();

                // SIM sessions use a separate system name with a "_SIM" suffix. WaitTCoreExit
                // builds the same name for its registry lookup, so the two must stay in step.
                if (SessionType == "SIM")
                {
                    sysname = sysname + "_SIM";
                }


                Func.SystemLogger(Define.LogStatus.DEBUG, self, "[ConnectTCore] memberAPI.Connect TCSystemName=" + sysname);

                // The branches below read connect_state as follows: -3 ends the application, -2,
                // -4 and -5 kill TCore without a message box, any other value of zero or less
                // shows a message and kills TCore, and a positive value counts as connected.
                int connect_state = memberAPI.Connect(host, sysname);

                Func.SystemLogger(Define.LogStatus.DEBUG, self, "[ConnectTCore] TCore Connect Return = " + connect_state);

                //TCore Process 啟動偵測
                FindTCoreProcess();

                TCoreLoginTime = 0;
                // TryParse sets TCoreLoginTime to 0 when the setting is not a number, and negative
                // values are clamped to 0 below, so the result is never negative.
                int.TryParse(Func.GetAppCommonProperty("TCoreLoginTime", "0").ToString(), out TCoreLoginTime);
                if (TCoreLoginTime < 0)
                {
                    TCoreLoginTime = 0;
                }



                // The flag is stored before any branch, so it is set even when the connection
                // fails.
                showManager = isShowAppManager;

                object v = new object();
                memberAPI.DoSomething(8, 120421, "", ref v);//AppManager關閉時設定等會post message回來key=120421

                // -3 shows the message, kills TCore and then kills the current process, so the
                // retry logic below never runs for this state.
                if (connect_state == -3)
                {
                    Func.SystemLogger(Define.LogStatus.DEBUG, self, "TCore Unavailable (" + connect_state + ")");

                    System.Windows.MessageBox.Show(Func.GetResource("APPM.k960", "Can not connect to TCore").ToString());
                    KillProcess("TCore", false, true);

                    System.Diagnostics.Process.GetCurrentProcess().Kill();
                } 
                else if (connect_state == -4 ||
                    connect_state == -5 ||
                    connect_state == -2) 
                {
                    Func.SystemLogger(Define.LogStatus.DEBUG, self, "TCore API Connect Timeout (" + connect_state + ")");
                    
                    KillProcess("TCore", false, true);
                }
                else if (connect_state <= 0) 
                {
                    System.Windows.MessageBox.Show("TCore API Connect Fail (" + connect_state + ")");
                    Func.SystemLogger(Define.LogStatus.DEBUG, self, "TCore API Connect Fail (" + connect_state + ")");
                    KillProcess("TCore", false, true);
                }

                // The raw connect state is kept for AfterTCoreDisconnected, which skips hiding the
                // main window when it is -3.
                windowSate = connect_state;

            // Re Connect
            if (connect_state <= 0)
            {                    
                // The counter is reset only in AfterTCoreConnected. Three failures in a row
                // therefore go 1 (retry), 2 (retry), 3 (shutdown).
                TCore_ReConnect_count++;
                if (TCore_ReConnect_count >= 3)
                {
                        // The && short-circuits: if killing Apps returns false, TCore is not
                        // killed here. If either kill returns false, the method ends without
                        // retrying or exiting. The counter stays at 3 or more, so the next failed
                        // call lands here again at once.
                        if (KillProcess("Apps", false, true) && KillProcess("TCore", false, true))
                        {
                            Func.SystemLogger(Define.LogStatus.DEBUG, System.Windows.Application.Current, "TCore API 重連次數到達 " + TCore_ReConnect_count + " 次，關閉系統");

                            KillProcess("TCore", false, true);
                            //關閉AppManager
                            System.Diagnostics.Process.GetCurrentProcess().Kill();

                        }

                }
                else
                {
                    // The retry uses the default argument, so showManager becomes true on retries
                    // even if the first call passed false.
                    ConnectTCore();
                }

            }
                else
                {                    
                    AfterTCoreConnected();
                }


            }
            catch (Exception ex)
            {
                // Any exception during connection terminates the whole application after logging.
                Func.SystemLogger(Define.LogStatus.EXCEPTION, null, ex.Message + Environment.NewLine + ex.StackTrace);
                System.Diagnostics.Process.GetCurrentProcess().Kill();
            }   
        }

        /// <summary>
        /// Runs after a successful connect. It resets the retry counter and creates a login window
        /// only if none exists. It then closes the start window and splash screen and either shows
        /// the login window or performs an external login.
        /// </summary>
        private static void AfterTCoreConnected()
        {
            try
            {
                //Reset TCore_ReConnect_count
                TCore_ReConnect_count = 0;

                // An existing login window is reused; only its login and register buttons are
                // re-enabled through the shared login data.
                if (loginWin != null)
                {
                    Func.SystemLogger(Define.LogStatus.DEBUG, System.Windows.Application.Current, "login window is not null -> enable login button");

                    Common.loginData.LoginEnable = true;
                    Common.loginData.RegisterEnable = true;
                }
                else
                {
                    Func.SystemLogger(Define.LogStatus.DEBUG, System.Windows.Application.Current, "login window is null -> create new login window");

                    // Window choice: key "Algo" gives TCoreLoginWindow2. Any other non-empty key
                    // gives TCoreLoginWindow4 when NewAppManager is "2", otherwise
                    // TCoreLoginWindow3. An empty key gives TCoreLoginWindow4 when NewAppManager
                    // is "2" or the system name has the checked prefix, otherwise
                    // TCoreLoginWindow.
                    string key = Func.GetAppGlobalPermanentData("LoginWindowKey", "");
                    if (key == "Algo")
                    {
                        loginWin = new TCoreLoginWindow2();
                    }
                    else if (key != "")
                    {
                        if (NewAppManager == "2")
                        {
                            loginWin = new TCoreLoginWindow4();
                        }
                        else
                        {
                            // is_algo_oem is set only on this branch and is never cleared here.
                            Common.is_algo_oem = true;
                            loginWin = new TCoreLoginWindow3();
                        }
                    }
                    else
                    {
                        if (NewAppManager == "2")
                        {
                            loginWin = new TCoreLoginWindow4();
                        }
                        else if (Func.GetAppGlobalPermanentData("TCSystemName", "").StartsWith("TOUCAN"))
                        {
                            loginWin = new TCoreLoginWindow4();
                        }
                        else
                        {
                            loginWin = new TCoreLoginWindow();
                        }
                    }

                }

                Func.SystemLogger(Define.LogStatus.DEBUG, System.Windows.Application.Current, "CloseSplashScreen");

                // The start window and splash screen close before the login window appears, so
                // they never sit on top of it.
                if (startWin != null) {
                    startWin.Close();
                }
                Func.CloseSplashScreen();


                // A login window that is already visible is left alone. This prevents a second
                // Show or a repeated external login when the method runs again.
                if (loginWin.Visibility != Visibility.Visible)
                {
                    Func.SystemLogger(Define.LogStatus.DEBUG, System.Windows.Application.Current, "login window not visible -> show login window");

                    if (m_notifyIcon != null)
                    {
                        m_notifyIcon.Visible = true;
                    }

                    // With an external login, the stored credentials are used directly and the
                    // login window is not shown.
                    if (extern_login)
                    {
                        Common.DoLoginEx(extern_id, extern_pwd, extern_broker, extern_account);
                    }
                    else
                    {
                        loginWin.WindowState = WindowState.Normal;
                        loginWin.Show();
                        loginWin.Activate();
                    }
                }
                else
                {
                    Func.SystemLogger(Define.LogStatus.DEBUG, System.Windows.Application.Current, "login window is visible -> do nothing");
                }
                

            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.EXCEPTION, null, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// If not logged in, connects through ConnectTCore. If logged in, logs out: an optional
        /// confirmation, the CheckMCRunning and CheckAliveOrderFromTCore checks, a loading dialog
        /// while the Apps and TCore processes are killed, then AfterTCoreDisconnected. Nothing
        /// happens when memberAPI is null.
        /// </summary>
        public void TCLogInOut(bool showWarningMessage = true)
        {
            try
            {
                if (memberAPI != null)
                {
                    if (islogined)
                    {
                        if (showWarningMessage)
                        {
                            //顯示登出確認
                            DialogWindow dialogWindow = new DialogWindow(3, true, "", "", true);
                            try
                            {
                                // Setting Owner can throw, so the catch falls back to a centered,
                                // taskbar-visible dialog with its own title.
                                dialogWindow.Owner = System.Windows.Application.Current.MainWindow;
                                if (MainWindowPostfix == "4")
                                {
                                    dialogWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                                }
                            }
                            catch (System.Exception)
                            { 
                                //Exception: 'this' cannot be accessed while creating DependencyObject
                                dialogWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                                dialogWindow.ShowInTaskbar = true;
                                dialogWindow.Title = Func.GetResource("App.LoginWindowTitle", Func.GetResource("App.Name", "").ToString()).ToString() + Func.GetAppGlobalPermanentData("Postfix." + Prop.AppCulture, "",false).ToString();
                            }
                            // ShowDialog blocks until the user answers, so the checks below run
                            // only after the confirmation closes.
                            dialogWindow.ShowDialog();
                            dialogWindow.Activate();

                            //判斷場控是否尚未關閉,若尚在執行則結束
                            bool isMCgoRunning = CheckMCRunning();
                            // CheckMCRunning runs whatever the user answered. If it reports true,
                            // logout stops here even after a yes.
                            if (isMCgoRunning) return;

                            //顯示登出確認視窗,如果按下否，則結束此function，停留在App Manager
                            if (dialogWindow.DialogResult == true)
                            {
                                // A false result, meaning the user declined while orders are
                                // pending, leaves the user logged in.
                                bool isCheckPassed = CheckAliveOrderFromTCore();
                                if (isCheckPassed)
                                {
                                    //執行登出
                                    DialogWindow dialogWindow2 = new DialogWindow(32, false, "", "", true);
                                    try
                                    {
                                        dialogWindow2.Owner = System.Windows.Application.Current.MainWindow;
                                        if (MainWindowPostfix == "4")
                                        {
                                            dialogWindow2.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                                        }
                                    }
                                    catch (System.Exception)
                                    {
                                        dialogWindow2.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                                    }
                                    // Show, not ShowDialog, keeps the loading window up without
                                    // blocking while the kills below run on this thread.
                                    dialogWindow2.Show();
                                    dialogWindow2.Activate();

                                    // Apps are killed before TCore, and TCore is killed with the
                                    // force flag set.
                                    KillProcess("Apps", false, true);
                                                               
                                    bool isForce = true;
                                    KillProcess("TCore", isForce, true);

                                    //執行完登出,關閉顯示loading視窗之後,再顯示開啟登入視窗
                                    dialogWindow2.Close();
                                    // The loading window closes before the reset, and
                                    // AfterTCoreDisconnected queues the UI reset on the
                                    // dispatcher.
                                    AfterTCoreDisconnected();
                                }
                            }
                        }
                        else
                        {
                            //執行登出
                            bool isCheckPassed = CheckAliveOrderFromTCore();
                            // Same logout sequence without the confirmation dialog and without the
                            // CheckMCRunning check.
                            if (isCheckPassed)
                            {
                                DialogWindow dialogWindow2 = new DialogWindow(32, false, "", "", true);
                                try
                                {
                                    dialogWindow2.Owner = System.Windows.Application.Current.MainWindow;
                                    if (MainWindowPostfix == "4")
                                    {
                                        dialogWindow2.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                                    }
                                }
                                catch (System.Exception)
                                {
                                    dialogWindow2.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                                }
                                dialogWindow2.Show();
                                dialogWindow2.Activate();

                                KillProcess("Apps", false, true);
                                
                                bool isForce = true;
                                KillProcess("TCore", isForce, true);
                                
                                dialogWindow2.Close();
                                AfterTCoreDisconnected();
                            }
                        }
                    }
                    else {
                        // When not logged in, the same call is used to connect, with the main
                        // window shown by default.
                        ConnectTCore();
                    }
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.EXCEPTION, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }

        }

        /// <summary>
        /// Blocks the calling thread until every running process whose executable path matches the
        /// TCore path in the registry has exited. It returns at once when the registry key is
        /// missing.
        /// </summary>
        public static void WaitTCoreExit()
        {
            try
            {

                List<Process> tradeAccountProcess = new List<Process>();
                Process[] allProcess = System.Diagnostics.Process.GetProcesses();
                //此部分直接讀regedit底下的TC_TCore的值來找TCore.exe
                string sysName = Func.GetAppGlobalPermanentData("TCSystemName", "");

                if (SessionType == "SIM")
                {
                    sysName = sysName + "_SIM";
                }

                // GetValue returns null when the key does not exist, which ends the wait. If the
                // key exists but the value is missing, the "" default comes back instead.
                object result = Microsoft.Win32.Registry.GetValue("HKEY_LOCAL_MACHINE\\Software\\JALRELOR\\" + sysName, "TCore", "");
                if (result == null)
                {
                    return;
                }
                string rStr = result.ToString();
                string tradeAccountSoftwarePath = rStr;
                foreach (Process process in allProcess)
                {
                    try
                    {
                        // MainModule throws for processes that cannot be inspected, and those are
                        // skipped silently. The path comparison is an exact, case-sensitive string
                        // match.
                        if (process.MainModule.FileName == tradeAccountSoftwarePath)
                        {
                            tradeAccountProcess.Add(process);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                foreach (Process process in tradeAccountProcess)
                {
                    // Polls once a second with no timeout, so a process that never exits keeps
                    // this method waiting indefinitely.
                    do
                    {
                        process.Refresh();
                        Thread.Sleep(1000);
                    }
                    while (!process.HasExited);                  
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.EXCEPTION, System.Windows.Application.Current, ex.Message + Environment.NewLine + ex.StackTrace);
            }

            
        }

        /// <summary>
        /// Decides whether logout may proceed. It returns false only when TCore reports a positive
        /// count and the user explicitly answers no in the warning dialog. Every other case returns
        /// true: not connected, a non-numeric or zero count, a dialog with no result, or an
        /// exception.
        /// </summary>
        private static bool CheckAliveOrderFromTCore()
        {
            try
            {
                // Without a connection there is nothing to ask TCore, so the check passes.
                if (!memberAPIConnected) {
                    return true;
                }

                string count_str = memberAPI.GetGeneralService("MarketingCount");
                int count = 0;
                // A non-numeric reply fails TryParse and a count of zero or less skips the dialog;
                // both fall through to true.
                if (int.TryParse(count_str, out count))
                {
                    if (count > 0)
                    {
                        Func.SystemLogger(Define.LogStatus.DEBUG, null, "[CheckAliveOrderFromTCore] 2");
                        DialogWindow dialogWindow = new DialogWindow(16, true, "", "", true);
                        try
                        {
                            dialogWindow.Owner = I4Framework.Prop.MainWindow;
                            if (MainWindowPostfix == "4")
                            {
                                dialogWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                            }
                        }
                        catch (System.Exception)
                        {
                            //Exception: 'this' cannot be accessed while creating DependencyObject
                            dialogWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                            dialogWindow.ShowInTaskbar = true;
                            dialogWindow.Title = Func.GetResource("App.LoginWindowTitle", Func.GetResource("App.Name", "").ToString()).ToString() + Func.GetAppGlobalPermanentData("Postfix." + Prop.AppCulture, "", false).ToString();
                        }
                        // The dialog text holds a "[count]" placeholder; with a count of 4 it is
                        // replaced by "4".
                        dialogWindow.text3.Text = dialogWindow.text3.Text.Replace("[count]", count.ToString());
                        dialogWindow.ShowDialog();
                        dialogWindow.Activate();
                               
                        // Only an explicit false blocks logout. A null DialogResult counts as
                        // passing.
                        if (dialogWindow.DialogResult.HasValue)
                        {
                            if (dialogWindow.DialogResult.Value == false) return false;
                            }
                        }
                    }


                    return true;
                }
                catch (Exception ex)
                {
                    Func.SystemLogger(Define.LogStatus.EXCEPTION, null, ex.Message + Environment.NewLine + ex.StackTrace);
                    // On an exception the check passes, so logout still goes ahead.
                    return true;
                }
        }

        /// <summary>
        /// Sends the lock setting to TCore through memberAPI.DoSomething. When lock is enabled and
        /// a password is set, it sends the configured minutes; when lock is not enabled, it sends
        /// zero.
        /// </summary>
        public void DoLock()
        {
            try
            {
                string LockEnable = Func.GetAppPermanentData("LockEnable", "");
                if (LockEnable == "1")
                {
                    // int.Parse throws for a non-numeric LockMinute, and that lands in the catch
                    // without sending anything. When lock is enabled but the password is empty,
                    // nothing is sent either.
                    string LockMinute = Func.GetAppPermanentData("LockMinute", "10");
                    string LockPassword = Func.GetAppPermanentData("LockPassword", "");
                    if (LockPassword != "")
                    {
                        object result = null;
                        memberAPI.DoSomething(33, int.Parse(LockMinute), "", ref result);                       
                        Func.SystemLogger(Define.LogStatus.DEBUG, this, "Do App Lock min=" + LockMinute);
                    }
                }
                else
                {
                    // Any LockEnable value other than "1", including an empty one, sends zero
                    // minutes.
                    object result = null;
                    memberAPI.DoSomething(33, 0, "", ref result);               
                    Func.SystemLogger(Define.LogStatus.DEBUG, this, "Do App Lock min=" + 0);
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.EXCEPTION, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }    

        /// <summary>
        /// Resets login state after logout. It clears the connection flag and login id, then queues
        /// two dispatcher jobs: the first disables and relabels menu items, resets pages and caches
        /// and hides the tool windows; the second re-enables the login menu item.
        /// </summary>
        private void AfterTCoreDisconnected()
        {
            try
            {
                memberAPIConnected = false;
                login_id = "";
                if (MainWindowPostfix == "4" && StatusBar.self != null)
                {
                    StatusBar.self.ChangeLoginID(login_id);
                }
                // The no-suspend setting is turned off as soon as the session ends.
                SystemManager.Setting.DisableNoSystemSuspend();
                // The UI work is queued, not run inline, so this method returns before any of it
                // happens.
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (ThreadStart)delegate {
                    try
                    {
                        loginMenuItem.Enabled = false;
                        loginMenuItem.Text = Func.GetResource("APPM.k807", null).ToString();
                        // m_notifyIcon must be set. If it is null, the exception skips the rest of
                        // this first block, including hiding the main window, but the second block
                        // below still runs.
                        foreach (var item in m_notifyIcon.ContextMenuStrip.Items)
                        {
                            var toolstrip = item as System.Windows.Forms.ToolStripMenuItem;
                            if (toolstrip != null && toolstrip.Tag != null)
                            {
                                // Only tray items tagged "1" to "5" are disabled; items with other
                                // tags or no tag stay as they are.
                                if (toolstrip.Tag.ToString() == "1" || toolstrip.Tag.ToString() == "2" || toolstrip.Tag.ToString() == "3"
                                    || toolstrip.Tag.ToString() == "4" || toolstrip.Tag.ToString() == "5")
                                {
                                    toolstrip.Enabled = false;
                                }
                            }
                        }
                        // When the last connect state was -3, the main window is left as it is.
                        if (windowSate != -3)
                        {
                            Prop.MainWindow.Hide();                          
                            // islogined is not cleared in this method. When it is still true, the
                            // main window is shown again right after being hidden.
                            if (islogined)
                            {
                                ShowMainWindow(true, -1, -1);
                            }                           
                        }                                        
                    }
                    catch (Exception ex)
                    {
                        Func.SystemLogger(Define.LogStatus.EXCEPTION, this, ex.Message + Environment.NewLine + ex.StackTrace);
                    }

                    try
                    {
                        // ShowApps "1" shows page 1 unless MainWindowPostfix is "4". Any other
                        // ShowApps value shows page 3.
                        if (ShowApps == "1")
                        {   
                            if (MainWindowPostfix != "4")
                                ShowPage(1, 1, "", "");
                        }
                        else
                        {
                            ShowPage(3, 1, "", "");
                        }
                        systemManager.Hide();

                        // Broker, account, group and connection caches and the page panels are
                        // emptied, so the next login refills them from scratch.
                        SystemManager.TradeAccount.dict_broker_name.Clear();
                        SystemManager.TradeAccount.dict_broker_canChangePwd.Clear();
                        SystemManager.TradeAccount.dict_account.Clear();
                        SystemManager.TradeAccount.hash_trade_account.Clear();
                        SystemManager.TradeAccount.hash_trade_account2.Clear();
                        SystemManager.TradeAccount.hash_trade_group_default.Clear();
                        SystemManager.TradeAccount.hash_trade_group.Clear();
                        SystemManager.ConnectionWindow.connDatas.Clear();
                        SystemManager.ConnectionWindow.connDatas_login.Clear();
                        page3.stackPanel1.Children.Clear();
                        page3.stackPanel2.Children.Clear();                       
                        page4.stackPanel1.Children.Clear();

                        // Each tool window may not have been created yet, so each is null-checked
                        // before hiding.
                        if (appStoreWin != null)
                        {
                            appStoreWin.Hide();
                        }
                        if (connWin != null)
                        {
                            connWin.Hide();
                        }
                        if (helpWin != null)
                        {
                            helpWin.Hide();
                        }
                        if (settingWin != null)
                        {
                            settingWin.Hide();
                        }
                        if (tradeAccountGroupWin != null)
                        {
                            tradeAccountGroupWin.Hide();
                        }
                        if (announceWin != null)
                        {
                            announceWin.Hide();
                        }
                        if (quoteWin != null)
                        {
                            quoteWin.Hide();
                        }
                        if (priceWin != null)
                        {
                            priceWin.Hide();
                        }
                        if (riskWin != null)
                        {
                            riskWin.Hide();
                        }
                        if (mcgoWin != null)
                        {
                            mcgoWin.Hide();
                        }                        
                    }
                    catch (Exception ex)
                    {
                        Func.SystemLogger(Define.LogStatus.EXCEPTION, this, ex.Message + Environment.NewLine + ex.StackTrace);
                    }
                    

                });

                    // Queued at the same priority on the same dispatcher, this job runs after the
                    // reset above, so the login menu item is re-enabled only after cleanup
                    // finishes.
                    this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (ThreadStart)delegate
                    {
                        loginMenuItem.Enabled = true;
                    });
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.EXCEPTION, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }
    }
}
