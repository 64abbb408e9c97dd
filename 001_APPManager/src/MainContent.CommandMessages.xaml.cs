/*
 * Turns each command message from memberAPI, a (MsgType, MsgCode, MsgString) triple, into action
 * for the MainContent control: login progress and completion, connection state, settings files,
 * account password resets, and tray or dialog notices. A few steps act directly on the thread that
 * raised the event: topic subscriptions for type 2 code 1, queuing the shutdown for type 90, and
 * login-time bookkeeping for type 2 code 9. All other handling is queued to the control's
 * Dispatcher as one operation. Some branches queue further operations, so their work runs only
 * after the current one returns. Shared fields such as memberAPIConnected, SYSTEM_STATUS_LOGINOK,
 * loginWin and Common.loadingDialog tie this handler to the rest of the partial class.
 */
namespace APPManager
{
    using CefSharp;
    using CefSharp.Wpf;
    using I4Framework;
    using static I4Framework.Define;
    using Microsoft.Win32;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using ReadINI;
    using System;
    using System.Windows;
    using System.Windows.Markup;
    using System.Collections.Generic;
    using System.Windows.Controls;
    using System.Data.SqlClient;
    using System.Diagnostics;
    using System.Linq;
    using System.IO;
    using System.Text;
    using System.Threading;
    using System.Xml.Serialization;
    using System.Windows.Media;
    using System.Drawing;
    using System.Media;
    using System.Windows.Threading;
    using System.Windows.Media.Animation;


    public partial class MainContent : UserControl, IComponentConnector
    {
        /// <summary>
        /// Runs on whichever thread memberAPI raises the event from, and only the first three
        /// checks act there. The rest is queued so that UI objects are touched on the Dispatcher
        /// thread. MsgType selects the family of message, MsgCode the case within it, and MsgString
        /// carries plain text or JSON that some cases parse. One message can match an early check
        /// and still reach the queued block: type 2 with code 9 records the login time here and
        /// then runs case 9 below.
        /// </summary>
        private void memberAPI_OnCommandMsg(int MsgType, int MsgCode, string MsgString)
        {
            // Every message is logged before any branching, including types that no branch
            // handles, so unhandled messages still leave a trace.
            Func.SystemLogger(LogStatus.Info, this, string.Format("[memberAPI_OnCommandMsg] MsgType={0}, MsgCode={1}, MsgString={2}", MsgType, MsgCode, MsgString));
            // These three subscriptions are made at once on the raising thread. The same message
            // later reaches case 1 in the queued block, which sets memberAPIConnected.
            if (MsgType == 2 && MsgCode == 1)
            {
                memberAPI.TopicSub("CTP_SETTLEMENT");
                memberAPI.TopicSub("TRADE.FIRSTNEEDCHANGE");
                memberAPI.TopicSub("PASSWORD_UPDATE");
            }
            if (MsgType == 90) //由server发出error信号后, client端需中断submit
            {                
                Func.SystemLogger(LogStatus.Info, this, "CloseSystem from memberAPI_OnCommandMsg COMMAND_MSG_STOP_TCORE");
                // CloseSystem is queued with allClose true and alreadyClose false. The method then
                // returns, so a type 90 message never reaches the main queued block below.
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(delegate
                {
                    bool allClose = true, alreadyClose = false;
                    CloseSystem(allClose, alreadyClose, true);
                }));
                return;
            }
            if (MsgType == 2 && MsgCode == 9)
            {
                // The progress callback with 100 is sent before the timing and the pause, so
                // listeners see the login as finished before TCoreLoginTime is stored.
                Func.SendMessage(this, MessageType.Callback, 100, "UpdateLoginProgress");
                
                loginTimeEnd = DateTime.Now;
                // Elapsed time since loginTimeStart comes from the tick difference. For example,
                // 3.25 s between the two stamps gives 3250. The int cast drops any fraction of a
                // millisecond.
                int TCoreLoginTime_ms = (int)(new TimeSpan(loginTimeEnd.Ticks - loginTimeStart.Ticks).TotalMilliseconds);
                TCoreLoginTime = TCoreLoginTime_ms;

                try
                {
                    // Blocks the raising thread for 500 ms. The queued block, including its case 9
                    // work, is posted only after this pause and the property write that follows.
                    System.Threading.Thread.Sleep(500);
                }
                catch (Exception ex)
                {
                    Func.SystemLogger(LogStatus.Error, this, ex.Message + System.Environment.NewLine + ex.StackTrace);
                }
                Func.SetAppCommonProperty("TCoreLoginTime", TCoreLoginTime.ToString(), false);
            }
            // All remaining handling is posted as one Dispatcher operation and the method returns
            // without waiting. Messages are therefore handled in Dispatcher queue order. Any
            // exception inside is logged by the catch at the end and is not rethrown.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(delegate() //收到server傳的訊息後 開始做事
            {
                try
                {
                    if (MsgType == 20)
                    {
                        // MsgCode is formatted to at least three digits, and each digit is read as
                        // a flag string. For example, 101 gives "101", so RememberID is "1",
                        // RememberPassword "0" and AutoLogin "1", while 5 gives "005". Values over
                        // 999 keep all their digits and only the first three are read, so 1234
                        // yields "1", "2", "3". A negative code such as -5 becomes "-005", and
                        // RememberID takes "-".
                        string stype = string.Format("{0:000}", MsgCode);

                        RememberID = stype.Substring(0, 1);
                        RememberPassword = stype.Substring(1, 1);
                        AutoLogin = stype.Substring(2, 1);
                    }
                    else if (MsgType == 6)
                    {
                        if (MsgCode == 120421)//50002訊息執行回應
                        {
                            // MsgString is a ';'-separated list of colon-separated pairs. For
                            // example, "a:K1;b:K2;" splits into "a:K1", "b:K2" and a trailing
                            // empty part, which is skipped. For each pair, only the second
                            // ':'-separated field is used as a key for GetGeneralService, and its
                            // value is only logged. A non-empty part without ':' makes xsort[1]
                            // throw, which ends the branch through the outer catch before the
                            // three reads below.
                            string[] xsplit1 = MsgString.Split(';');
                            for (int i = 0; i < xsplit1.Length; i++)
                            {
                                if (xsplit1[i] != "")
                                {
                                    string[] xsort = xsplit1[i].Split(':');
                                    string str1 = memberAPI.GetGeneralService(xsort[1]);
                                    Func.SystemLogger(LogStatus.Info, this, xsort[1] +" = " + str1);
                                }
                            }

                            // These three values are expected in name=value form. Only the text
                            // between the first and second '=' is kept, so "AE_USER=u1" stores
                            // "u1" and "x=y=z" stores "y". A value with no '=' leaves the matching
                            // TCoreAPI.Member field unchanged.
                            string str2 = memberAPI.GetGeneralService("AE_USER");
                            string str3 = memberAPI.GetGeneralService("Request");
                            string str4 = memberAPI.GetGeneralService("Approval");

                            if (str2.Contains("="))
                            {
                                string[] splits = str2.Split('=');

                                TCoreAPI.Member.AE_USER = splits[1];
                            }

                            if (str3.Contains("="))
                            {
                                string[] splits = str3.Split('=');

                                TCoreAPI.Member.User_Request = splits[1];
                            }

                            if (str4.Contains("="))
                            {
                                string[] splits = str4.Split('=');

                                TCoreAPI.Member.User_Approval = splits[1];
                            }
                        }
                    }
                    else if (MsgType == 4)
                    {
                        // The key list is fetched with an empty argument, split on ',' and written
                        // one key per line to app_service_key_list.txt in the parent folder of
                        // Prop.AppUsersRootPath. The file is overwritten each time. An empty list
                        // still produces a file with one blank line, because splitting an empty
                        // string yields one empty element.
                        AppServiceKeyList = memberAPI.GetAppServiceKeyList("");
                        DirectoryInfo destination = new DirectoryInfo(Prop.AppUsersRootPath);
                        string app_service_key_list_file_path = destination.Parent.FullName + "\\app_service_key_list.txt";
                        string[] _keys = AppServiceKeyList.Split(',');

                        StreamWriter sw = new StreamWriter(app_service_key_list_file_path);
                        foreach (string _key in _keys)
                            sw.WriteLine(_key);
                        sw.Close();

                        // With AppServiceKeyFilter set to "1", the app-id list timer starts here
                        // once the key list is known, and only if that list is not empty. With the
                        // default "0", case 9 of type 2 starts the same timer after login instead,
                        // so the two paths never both start it for the same setting value.
                        if (Func.GetAppGlobalPermanentData("AppServiceKeyFilter", "0", false) == "1")
                        {
                            try
                            {
                                // The list is fetched again and replaces the value written to the
                                // file. If the fetch fails, the failure is only logged, and the
                                // earlier value stays in AppServiceKeyList for the emptiness check
                                // below.
                                AppServiceKeyList = memberAPI.GetAppServiceKeyList("");
                                Func.SystemLogger(LogStatus.Info, this, "AppServiceKeyList = " + AppServiceKeyList);
                            }
                            catch (Exception ex)
                            {
                                Func.SystemLogger(LogStatus.Error, this, ex.Message + System.Environment.NewLine + ex.StackTrace);
                            }

                            if (AppServiceKeyList != "")
                            {
                                SetGetAppIdListTimer(100, appIdListTimerStartTime);
                            }
                            else
                            {
                                Func.SystemLogger(LogStatus.Info, this, "service key list is empty!!!!");
                            }
                        }

                        // add for MultiCharts DLL Permission 20240816
                        object DLLPermissionObj = "";
                        // Runs only when MainWindowPostfix is "4". A DoSomething call with 2 is
                        // followed, after 100 ms, by a call with 3 that passes the string
                        // "DLLPermission" by reference and receives the result in the same object.
                        // A null result leaves the permission field as it was, but
                        // DLLPermissionPatch runs either way.
                        if (MainWindowPostfix == "4")
                        {
                            memberAPI.DoSomething(2, 0, "MultiChartsDLLPermission", ref DLLPermissionObj);
                            System.Threading.Thread.Sleep(100);


                            object Count = "DLLPermission";
                            memberAPI.DoSomething(3, 0, "MultiChartsDLLPermission", ref Count);
                            if (Count != null)
                            {
                                MultiChartsDLLPermission = Count.ToString();
                                
                            }
                            DLLPermissionPatch();
                        }

                        // add for MultiCharts 20200416
                        DLLPermissionObj = "";
                        // Each of the three keys is first issued with 2, each with a freshly
                        // emptied reference object. A single 100 ms pause follows before any of
                        // them is read back with 3 in the loops below.
                        memberAPI.DoSomething(2, 0, "MultiCharts_Quote_Length", ref DLLPermissionObj);
                        DLLPermissionObj = "";
                        memberAPI.DoSomething(2, 0, "TickDownload", ref DLLPermissionObj);
                        DLLPermissionObj = "";
                        memberAPI.DoSomething(2, 0, "EXCHANGES", ref DLLPermissionObj);
                        System.Threading.Thread.Sleep(100);

                        // Each loop reads the rows for one key. The row index is boxed into
                        // Count1, DoSomething with 3 replaces it with that row's text, and the
                        // index grows until the reply is null, an empty string or "False". For
                        // example, replies "A", "B", "" give l1 = {0:"A", 1:"B"}, and a first
                        // reply of "False" leaves it empty. The loop has no bound of its own and
                        // ends only on one of those three replies.
                        Dictionary<int, string> l1 = new Dictionary<int, string>();
                        int row_index1 = 0;
                        object Count1 = row_index1;
                        string symbol1 = "";

                        do
                        {
                            Count1 = row_index1;
                            memberAPI.DoSomething(3, 0, "MultiCharts_Quote_Length", ref Count1);

                            if (Count1 == null)
                                break;
                            symbol1 = Count1.ToString();
                            if (!(symbol1 != "" && symbol1 != "False"))
                                break;
                            l1[row_index1] = symbol1;
                            Trace.WriteLine(symbol1);
                            row_index1++;
                        }
                        while (symbol1 != "" && symbol1 != "False");

                        // Same row-reading loop as above, for the TickDownload key, collected into
                        // l2.
                        Dictionary<int, string> l2 = new Dictionary<int, string>();
                        row_index1 = 0;
                        Count1 = row_index1;
                        symbol1 = "";

                        do
                        {
                            Count1 = row_index1;
                            memberAPI.DoSomething(3, 0, "TickDownload", ref Count1);

                            if (Count1 == null)
                                break;
                            symbol1 = Count1.ToString();
                            if (!(symbol1 != "" && symbol1 != "False"))
                                break;
                            l2[row_index1] = symbol1;
                            Trace.WriteLine(symbol1);
                            row_index1++;
                        }
                        while (symbol1 != "" && symbol1 != "False");

                        // Same row-reading loop for the EXCHANGES key, collected into l3, whose
                        // rows are written after their own header in the file below.
                        Dictionary<int, string> l3 = new Dictionary<int, string>();
                        row_index1 = 0;
                        Count1 = row_index1;
                        symbol1 = "";

                        do
                        {
                            Count1 = row_index1;
                            memberAPI.DoSomething(3, 0, "EXCHANGES", ref Count1);

                            if (Count1 == null)
                                break;
                            symbol1 = Count1.ToString();
                            if (!(symbol1 != "" && symbol1 != "False"))
                                break;
                            l3[row_index1] = symbol1;
                            Trace.WriteLine(symbol1);
                            row_index1++;
                        }
                        while (symbol1 != "" && symbol1 != "False");

                        DirectoryInfo destination1 = new DirectoryInfo(Prop.AppUsersRootPath);
                        // tick_download_file_path is a field, so this path stays available to
                        // other members after the branch ends. The file is overwritten in UTF-8
                        // with the rows of l1, then l2, then a blank line and an "[EXCHANGES]"
                        // line, then l3. When all three lists are empty, it holds only the blank
                        // line and that header.
                        tick_download_file_path = destination1.Parent.FullName + "\\tick_download.txt";
                        using (StreamWriter file = new StreamWriter(tick_download_file_path, false, Encoding.UTF8))
                        {
                            foreach (var symbol in l1.Values.ToList())
                            {
                                symbol1 = symbol;
                                file.WriteLine(symbol1);
                            }
                            foreach (var symbol in l2.Values.ToList())
                            {
                                symbol1 = symbol;
                                file.WriteLine(symbol1);
                            }
                            file.WriteLine(System.Environment.NewLine + "[EXCHANGES]");
                            foreach (var symbol in l3.Values.ToList())
                            {
                                symbol1 = symbol;
                                file.WriteLine(symbol1);
                            }
                        }
                    }
                    else if (MsgType == 2)
                    {
                        switch (MsgCode)
                        {
                            case 9: //TCore處理完畢, 可以進主畫面, 連接帳務系統, 設定timer.
                                try
                                {
                                    // Leftovers from an earlier session are cleared first: the
                                    // message panel, the announcement window if one exists, and
                                    // alertAppid. A failure here is logged and does not stop the
                                    // rest of case 9.
                                    messageBoxContainer.msg_stackPanel.Children.Clear();
                                    if (announceWin != null)
                                        announceWin.ClearMessage();
                                    alertAppid.Clear();
                                }
                                catch (Exception ex)
                                {
                                    Func.SystemLogger(LogStatus.Error, this, ex.Message + System.Environment.NewLine + ex.StackTrace);
                                }
                                
                                // The loading dialog's progress is set to 100 here. Within case 9,
                                // the dialog is closed later only if the login window is still
                                // visible.
                                if (Common.loadingDialog != null)
                                    Common.loadingDialog.progress.Value = 100;

                                // SYSTEM_STATUS_LOGINOK is set before the service settings and the
                                // nested queued work, so later Dispatcher work sees the login as
                                // complete while those steps are still pending.
                                SYSTEM_STATUS_LOGINOK = true;

                                SendBrokerListUrlDomain();

                                // Culture, install path and region are pushed to memberAPI as
                                // general services, and each value is logged after it is set.
                                memberAPI.SetGeneralService("AppManager_Culture", Prop.AppCulture);
                                Func.SystemLogger(LogStatus.Info, this, "[SetGeneralService] AppManager_Culture = " + Prop.AppCulture);
                                memberAPI.SetGeneralService("AppManager_Path", Prop.AppRootPath);
                                Func.SystemLogger(LogStatus.Info, this, "[SetGeneralService] AppManager_Path = " + Prop.AppRootPath);

                                memberAPI.SetGeneralService("AppManager_Region", region);
                                Func.SystemLogger(LogStatus.Info, this, "[SetGeneralService] AppManager_Region = " + region);

                                // The quote settings default to "4" and "5" when no global value
                                // exists, and they are passed to memberAPI as strings.
                                string _quote_multiplier = Func.GetAppGlobalPermanentData("QuoteMultiplier", "4", false).ToString();
                                string _quote_denominator = Func.GetAppGlobalPermanentData("QuoteDenominator", "5", false).ToString();
                                memberAPI.SetGeneralService("QuoteMultiplier", _quote_multiplier);
                                memberAPI.SetGeneralService("QuoteDenominator", _quote_denominator);

                                // This block is posted as a further Dispatcher operation, so it
                                // runs only after the current one, including the calls above, has
                                // returned. An exception inside it is logged with a null source by
                                // the catch at its end, and the steps after the failing one are
                                // skipped.
                                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(delegate
                                {
                                    try
                                    {
                                        // page3 and page4 connect only when they exist. The two
                                        // SystemManager.Setting calls run whether or not they do.
                                        if(page3 != null)
                                            page3.TradeAccountAPIConnect();
                                        if (page4 != null)
                                        {
                                            page4.QuoteAccountAPIConnect();
                                            page4.QuoteAdvAPIConnect();
                                        }                                        
                                        SystemManager.Setting.TradeAdvAPIConnect();
                                        SystemManager.Setting.RestoreOrderStatusAlert();

                                        // Only when a login window exists are the entries of
                                        // Common.hash_cgi_data pushed to memberAPI. An empty key
                                        // is skipped, each value is converted with ToString, and
                                        // only the key is logged.
                                        if (loginWin != null)
                                        {
                                            foreach (string key in Common.hash_cgi_data.Keys)
                                            {
                                                if (key != "")
                                                {
                                                    memberAPI.SetGeneralService(key, Common.hash_cgi_data[key].ToString());
                                                    Func.SystemLogger(LogStatus.Info, this, "[SetGeneralService] " + key);
                                                }
                                            }
                                            // When the login window is still visible, it is
                                            // hidden, sysTrayTimer is disposed and cleared, and
                                            // the tray icon is reloaded from the Images folder
                                            // under Prop.AppDictionariesAPath. Failures in the
                                            // timer or icon step are ignored. The loading dialog
                                            // is closed and cleared here only on this path.
                                            if (loginWin.Visibility == Visibility.Visible)
                                            {
                                                loginWin.Hide();

                                                try
                                                {
                                                    if (sysTrayTimer != null)
                                                    {
                                                        sysTrayTimer.Dispose();
                                                        sysTrayTimer = null;
                                                    }
                                                    if (m_notifyIcon != null)
                                                        m_notifyIcon.Icon = new System.Drawing.Icon(Prop.AppDictionariesAPath + "Images\\AppLogo.ico");
                                                }
                                                catch (Exception)
                                                {
                                                }

                                                if (Common.loadingDialog != null)
                                                {
                                                    Common.loadingDialog.Close();
                                                    Common.loadingDialog = null;
                                                }
                                            }
                                        }

                                        try
                                        {
                                            // The risk disclosure appears only when
                                            // ShowRiskDisclosure is "1" (default "0") and the
                                            // login was not automatic. The main window is disabled
                                            // while the modal dialog is open, and because
                                            // ShowDialog blocks, every later step in this block
                                            // waits for it. Any result other than an accepted true
                                            // calls CloseSystem with allClose false. The main
                                            // window is re-enabled afterwards.
                                            string show_risk_disclosure = Func.GetAppCommonProperty("ShowRiskDisclosure", "0").ToString();
                                            Func.SystemLogger(LogStatus.Info, this, "ShowRiskDisclosure = " + show_risk_disclosure + " Common.autoLogin = " + Common.autoLogin);
                                            if (show_risk_disclosure == "1" && Common.autoLogin == false)
                                            {
                                                Application.Current.MainWindow.IsEnabled = false;

                                                RiskDisclosureWindow ad = new RiskDisclosureWindow();
                                                ad.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                                                ad.ShowInTaskbar = true;
                                                ad.ShowDialog();
                                                if (!(ad.DialogResult.HasValue && ad.DialogResult.Value == true))
                                                {
                                                    bool allClose = false, alreadyClose = false;
                                                    CloseSystem(allClose, alreadyClose, true);
                                                }

                                                Application.Current.MainWindow.IsEnabled = true;
                                            }                                            
                                        }
                                        catch (Exception ex)
                                        {
                                            Func.SystemLogger(LogStatus.Error, this, ex.Message + System.Environment.NewLine + ex.StackTrace);
                                        }

                                        // Main window display runs only when extern_login is
                                        // false. DefaultLayout is read from both the user's common
                                        // properties and the global data, each defaulting to an
                                        // empty string.
                                        if (extern_login == false)
                                        {
                                            string default_layout1 = Func.GetAppCommonProperty("DefaultLayout", "").ToString();
                                            string default_layout2 = Func.GetAppGlobalPermanentData("DefaultLayout", "", false).ToString();

                                            if (default_layout1 == "" && default_layout2 == "") //若使用者沒有設定個人設定或沒有設定GlobalSetting就開啟Main Page
                                            {
                                                ShowMainWindow();
                                            }
                                            ShowMainWindow();
                                        }

                                        // With AppServiceKeyFilter at its default "0", the app-id
                                        // list timer starts here with 100. The "1" setting is
                                        // handled in the type 4 branch instead. The update timer
                                        // then starts with 2000 whatever that setting is, and the
                                        // control is enabled and ungrayed.
                                        if (Func.GetAppGlobalPermanentData("AppServiceKeyFilter", "0", false) == "0")
                                        {
                                            SetGetAppIdListTimer(100, appIdListTimerStartTime);
                                        }
                                        SetUpdateTimer(2000, timerStartTime);

                                        this.IsEnabled = true; //元件啟用
                                        GrayWindow(false);

                                        // Each stored trading account is registered with
                                        // memberAPI. The log line records only the server and
                                        // account, not the password or encoding.
                                        foreach (TradingAccount account in list_trading_account)
                                        {
                                            memberAPI.AddTradeAccount(account.Server, account.Account, account.Password, account.Encode);
                                            Func.SystemLogger(LogStatus.Info, this, "AddTradeAccount " + account.Server + " " + account.Account);
                                        }
                                        // These topics are subscribed only once login has
                                        // completed, unlike the three subscribed on type 2 code 1
                                        // before anything is queued.
                                        memberAPI.TopicSub("App_SystemTrayMessage");
                                        memberAPI.TopicSub("App_UpdateApp");
                                        memberAPI.TopicSub("App_CheckAppUpdate");
                                        memberAPI.TopicSub("App_ShowSettlement");
                                        memberAPI.TopicSub("App_ShowMainWindow");
                                        memberAPI.TopicSub("App_ShowAppStore");
                                        memberAPI.TopicSub("App_ExecApp");
                                        memberAPI.TopicSub("App_AppManagerConsole");
                                        memberAPI.TopicSub("App_MCFunction");

                                        
                                        // Every app held in hash_ranas_app is started through
                                        // ExecRunAsApp, and the table is then cleared so that a
                                        // later case 9 does not start them again.
                                        foreach (string key in hash_ranas_app.Keys)
                                        {
                                            Func.SystemLogger(LogStatus.Info, this, "[ExecRunAsApp] 2");
                                            ExecRunAsApp(key, "",true);
                                        }
                                        hash_ranas_app.Clear();

                                        LoadDefalutAppLayout();

                                        // AutoRunMC runs only when StartAutoRunMC is "1" (default
                                        // "0"), and only after the default layout has been loaded.
                                        string auto_run_mc = Func.GetAppGlobalPermanentData("StartAutoRunMC", "0", false);

                                        if (auto_run_mc == "1")
                                        {
                                            AutoRunMC();
                                        }

                                        // The teach window shows only when NewAppManager is "2"
                                        // and ShowTeachWindow is "1", which is also its default.
                                        // An existing instance is reused and owned by
                                        // Prop.MainWindow, and it is centred on screen only when
                                        // MainWindowPostfix is "4". Otherwise teachWin is dropped,
                                        // a full garbage collection is forced, and the memory
                                        // usage is logged in KB with thousands separators.
                                        string show_teach_window = Func.GetAppCommonProperty("ShowTeachWindow", "1").ToString();
                                        if (NewAppManager == "2" && show_teach_window == "1")
                                        {
                                            if (teachWin == null)
                                                teachWin = new TeachWindow();
                                            teachWin.Owner = Prop.MainWindow;
                                            if (MainWindowPostfix == "4")
                                            {
                                                teachWin.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                                            }
                                            teachWin.Show();
                                        }
                                        else
                                        {
                                            teachWin = null;
                                            GC.Collect();
                                            Func.SystemLogger(LogStatus.Info, this, "memory usage = " + Common.GetMemoryUsage().ToString("#,0") + " KB");
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        Func.SystemLogger(LogStatus.Error, null, ex.Message + System.Environment.NewLine + ex.StackTrace);
                                    }

                                }));
                                break;
                            case 10: // 登入失敗
                                // A blank or whitespace-only message ends the queued operation
                                // with no feedback. When loginWin is null, nothing happens either.
                                if (MsgString.Trim() == "")
                                    return;
                                if (loginWin != null)
                                {
                                    string msg1 = "";
                                    try
                                    {
                                        // The JSON path expects an object carrying MsgType and
                                        // MsgCode. Text that is not JSON throws here and continues
                                        // in the catch below as plain text. A JSON array or a bare
                                        // number also lands there, because the as-cast gives null
                                        // and indexing that null throws. The text "null" skips the
                                        // object checks and shows MsgString unchanged.
                                        var result = JsonConvert.DeserializeObject(MsgString);

                                        if (result != null)
                                        {
                                            JObject jresult = result as JObject;
                                            if (jresult["MsgType"] != null && jresult["MsgCode"] != null)
                                            {
                                                // MsgCode must parse as an Int32, or the plain-text
                                                // catch path takes over. For -777, the server text
                                                // is shown as is. For any other code,
                                                // "TCoreEventLog.k" plus the code is looked up,
                                                // "(code)" is appended, and a non-blank MsgText goes
                                                // on a new line. For example, code 12 with no such
                                                // resource gives "(12)".
                                                Int32 MsgCodeI = Int32.Parse(jresult["MsgCode"].ToString());
                                                string MsgText = "";
                                                if (jresult["MsgText"] != null)
                                                    MsgText = jresult["MsgText"].ToString();

                                                if (MsgCodeI == -777) //自訂連線錯誤
                                                {
                                                    msg1 = MsgText;
                                                }
                                                else
                                                {
                                                    msg1 = Func.GetResource("TCoreEventLog.k" + MsgCodeI, "").ToString() + "(" + MsgCodeI + ")";
                                                    if (MsgText.Trim() != "")
                                                        msg1 += System.Environment.NewLine + MsgText;
                                                }

                                                // The other branch always appends the code, so msg1
                                                // can only be empty here for -777 with no MsgText.
                                                // In that case the Undefined text with the code is
                                                // used.
                                                if (msg1 == "")
                                                {
                                                    msg1 = Func.GetResource("TCoreEventLog.Undefined", "Undefined").ToString() + "(" + MsgCodeI + ")";
                                                }
                                            }
                                        }

                                        // Whatever the outcome, the error text is stored in
                                        // Common.loginData, login and registration are re-enabled,
                                        // the loading dialog is closed, and a tray message is
                                        // shown. Its title is the app name followed by the Postfix
                                        // value for the current culture.
                                        if (msg1 == "")
                                        {
                                            msg1 = MsgString;
                                        }
                                        Common.loginData.ErrMsg = msg1;
                                        Common.loginData.LoginEnable = true;
                                        Common.loginData.RegisterEnable = true;
                                        if (Common.loadingDialog != null)
                                        {
                                            Common.loadingDialog.Close();
                                            Common.loadingDialog = null;
                                        }
                                        ShowSystemTrayMessage(Func.GetResource("App.Name", "APP Manager").ToString() + Func.GetAppGlobalPermanentData("Postfix." + Prop.AppCulture, "", false), msg1);
                                        // A dialog owned by loginWin is shown only while
                                        // Common.loginData.ShowErrMsg is false.
                                        if (Common.loginData.ShowErrMsg == false)
                                        {
                                            // 修正帳號登入失敗, 相同錯誤訊息若對話框一樣, 就不出現新對話框. 假如就算是相同錯誤訊息, 都需要秀出對話框.
                                            MessageBox.Show(loginWin, Common.loginData.ErrMsg, "", MessageBoxButton.OK);
                                        }
                                    }
                                    catch (Exception ex) // 不包JSON格式訊息
                                    {
                                        // Plain-text errors are identified by the first run of
                                        // digits in MsgString, with an optional leading minus. For
                                        // example, "failed (-2000) after 30s" gives errid "-2000",
                                        // and the resource "ErrorMsg.-2000" is tried. With no
                                        // digits, or no such resource, the raw MsgString is shown.
                                        System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(@"(-?\d+)");
                                        System.Text.RegularExpressions.Match result = regex.Match(MsgString);
                                        string errid = "";
                                        if (result.Success)
                                        {
                                            errid = result.Value;
                                            msg1 = Func.GetResource("ErrorMsg." + errid, "").ToString();
                                        }

                                        if (msg1 == "")
                                        {
                                            msg1 = MsgString;
                                        }
                                        Common.loginData.ErrMsg = msg1;
                                        Common.loginData.LoginEnable = true;
                                        Common.loginData.RegisterEnable = true;
                                        if (Common.loadingDialog != null)
                                        {
                                            Common.loadingDialog.Close();
                                            Common.loadingDialog = null;
                                        }
                                        ShowSystemTrayMessage(Func.GetResource("App.Name", "APP Manager").ToString() + Func.GetAppGlobalPermanentData("Postfix." + Prop.AppCulture, "", false), msg1);
                                        
                                        // errid must equal "2000" exactly, so "-2000" does not
                                        // qualify. That case offers a Yes/No box titled with the
                                        // login window title, falling back to App.Name, and Yes
                                        // retries through the login window's DoLogin. Every other
                                        // code gets a plain OK box owned by loginWin.
                                        if (Common.loginData.ShowErrMsg == false)
                                        {
                                            // 修正帳號登入失敗, 相同錯誤訊息對話框若一樣, 就不出現新對話框. 假如就算是相同錯誤訊息, 都需要出現對話框. 
                                            if (errid == "2000")
                                            {
                                                MessageBoxResult result1 = MessageBox.Show(Common.loginData.ErrMsg, Func.GetResource("App.LoginWindowTitle", Func.GetResource("App.Name", "")).ToString(), MessageBoxButton.YesNo);
                                                if (result1 == MessageBoxResult.Yes)
                                                {
                                                    (loginWin as TCoreLoginWindow3).DoLogin(true, 1); //app_service_timeout_reconnect true, MainWindowPostfix = 1(manager) 2(sysmgr)
                                                }
                                            }
                                            else
                                            {
                                                MessageBox.Show(loginWin, Common.loginData.ErrMsg, "", MessageBoxButton.OK);
                                            }
                                        }
                                        else
                                        {
                                            // When ShowErrMsg is true, only errid "105" still gets
                                            // a dialog. It shows the ErrorMsgDetail text, with
                                            // each literal backslash-n pair turned into a real
                                            // line break.
                                            if (errid == "105") //APP完全不相容, 需要強制升級
                                            {                                                
                                                string msg2 = Func.GetResource("ErrorMsgDetail." + errid, "").ToString().Replace("\\n", System.Environment.NewLine);
                                                MessageBox.Show(loginWin, msg2, Func.GetResource("App.LoginWindowTitle", Func.GetResource("App.Name", "")).ToString(), MessageBoxButton.OK);
                                            }
                                        }
                                        
                                        // The activation page opens for any MsgString containing
                                        // "(14", so "(14)", "(140)" and "(1499)" all match,
                                        // whatever errid and ShowErrMsg are. This check exists
                                        // only on the plain-text path.
                                        if (MsgString.Contains("(14"))
                                        {
                                            ShowWebPage(loginWin, Func.GetAppGlobalPermanentData("MemberActivateUrl", "", false), true);
                                        }
                                    }
                                }

                                break;
                            case 7: // 鎖定畫面
                                // Cases 7 and 8 pair up on the same TCWebSocket_LOCK callback:
                                // locking sends "1" and unlocking sends "0". Case 8 also calls
                                // DoLock after UnlockScreen.
                                LockScreen();
                                Func.SendMessage(this, MessageType.Callback, "1", "TCWebSocket_LOCK");
                                break;
                            case 8: // 解除鎖定
                                UnlockScreen();
                                DoLock();
                                Func.SendMessage(this, MessageType.Callback, "0", "TCWebSocket_LOCK");
                                break;
                            case 1: //接收host connect成功的狀態
                                
                                // memberAPIConnected is the flag that case -1 checks before
                                // reconnecting. Case 0 clears it before AfterTCoreDisconnected
                                // runs, so that handler already sees the disconnected state.
                                memberAPIConnected = true;
                                break;
                            case 0: //接收host disconnect狀態
                                memberAPIConnected = false;
                                AfterTCoreDisconnected();
                                break;
                            // Reconnects only if no connect status has arrived by the time this
                            // queued call runs. The defaults are "." and "JALRELOR", and a SIM
                            // session adds "_SIM", so the default becomes "JALRELOR_SIM".
                            case -1: // 連接host
                                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(delegate
                                {
                                    try
                                    {
                                        if (memberAPIConnected == false)
                                        {
                                            string hostAddr = Func.GetAppGlobalPermanentData("TCHostAddress", ".", false).ToString();
                                            string tcSystemName = Func.GetAppGlobalPermanentData("TCSystemName", "JALRELOR", false).ToString();
                                            if (SessionType == "SIM")
                                            {
                                                tcSystemName += "_SIM";
                                            }
                                            Func.SystemLogger(LogStatus.Info, self, "[memberAPI_OnCommandMsg] memberAPI.Connect TCSystemName=" + tcSystemName);
                                            // The Connect result is only logged. If the connect
                                            // fails, memberAPIConnected stays false, so a later -1
                                            // message tries again until a code 1 arrives.
                                            int ConnectResult1 = memberAPI.Connect(hostAddr, tcSystemName);
                                            Func.SystemLogger(LogStatus.Info, self, "[memberAPI_OnCommandMsg] TCore Connect Return = " + ConnectResult1);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        Func.SystemLogger(LogStatus.Error, this, ex.Message + System.Environment.NewLine + ex.StackTrace);
                                    }
                                }));
                                break;
                            case 11: // 回報訊息
                                // cbTitle comes from global data with a default and titles every
                                // tray message in this case, including the raw fallbacks.
                                string cbTitle = Func.GetAppGlobalPermanentData("TCoreName", "TCore", false);
                                
                                try
                                {
                                    // The JSON path needs MsgType, and without it nothing is
                                    // shown. A null result shows MsgString raw. Any exception
                                    // while building the text, such as a non-numeric MsgType or
                                    // MsgCode or a non-object JSON value, is logged and also shows
                                    // MsgString raw.
                                    var result = JsonConvert.DeserializeObject(MsgString);
                                    if (result != null)
                                    {
                                        JObject jresult = result as JObject;

                                        if (jresult["MsgType"] != null)
                                        {
                                            Int32 MsgType1 = Int32.Parse(jresult["MsgType"].ToString());
                                            Int32 MsgCode1 = 0;
                                            string annDate = "";
                                            string annTime = "";
                                            bool showTray = true;

                                            // Type 5 needs no MsgCode. showTray becomes false
                                            // unless the raw annDate equals today's date as
                                            // yyyyMMdd, and that flag is passed on to
                                            // ShowSystemTrayMessage.
                                            if (MsgType1 == 5)
                                            {
                                                if (jresult["annDate"] != null)
                                                    annDate = jresult["annDate"].ToString();
                                                if (jresult["annTime"] != null)
                                                    annTime = jresult["annTime"].ToString();

                                                if (annDate != DateTime.Now.ToString("yyyyMMdd"))
                                                    showTray = false;

                                                // annTime is left-padded to six digits and split as
                                                // HH:mm:ss, so "93015" becomes "093015" and then
                                                // "09:30:15". An annDate of at least eight
                                                // characters, such as yyyyMMdd, keeps only the month
                                                // and day as MM/dd.
                                                annTime = annTime.PadLeft(6, '0');
                                                if (annDate.Length >= 8)
                                                {
                                                    annDate = annDate.Substring(4, 2) + "/" + annDate.Substring(6, 2);
                                                }
                                                if (annTime.Length >= 6)
                                                {
                                                    annTime = annTime.Substring(0, 2) + ":" + annTime.Substring(2, 2) + ":" + annTime.Substring(4, 2);
                                                }
                                            }
                                            else
                                            {
                                                // Every other type must carry MsgCode. Without it,
                                                // the whole queued operation returns and nothing is
                                                // shown.
                                                if (jresult["MsgCode"] != null)
                                                    MsgCode1 = Int32.Parse(jresult["MsgCode"].ToString());
                                                else
                                                    return;

                                            }

                                            string MsgText = "";
                                            if (jresult["MsgText"] != null)
                                                MsgText = jresult["MsgText"].ToString().Trim();

                                            string BrokerName = "";
                                            if (jresult["BrokerName"] != null)
                                                BrokerName = jresult["BrokerName"].ToString();

                                            string LoginID = "";
                                            if (jresult["LoginID"] != null)
                                                LoginID = jresult["LoginID"].ToString();

                                            string Account = "";
                                            if (jresult["Account"] != null)
                                                Account = jresult["Account"].ToString();

                                            string Side = "";
                                            if (jresult["Side"] != null)
                                                Side = jresult["Side"].ToString();

                                            string OrderQty = "";
                                            if (jresult["OrderQty"] != null)
                                                OrderQty = jresult["OrderQty"].ToString();

                                            string ErrorCode = "";
                                            if (jresult["ErrorCode"] != null)
                                                ErrorCode = jresult["ErrorCode"].ToString();

                                            int ErrorCodeI = 0;
                                            // ErrorCode is parsed with TryParse, so a missing or
                                            // non-numeric value gives 0 in ErrorCodeI.
                                            int.TryParse(ErrorCode, out ErrorCodeI);

                                            // The text starts with whichever of BrokerName,
                                            // LoginID and Account are present, each followed by a
                                            // space, as in "B1 L1 A1 ". Later branches append to
                                            // this prefix, except type 5, which replaces it.
                                            string MsgString1 = "";

                                            if (BrokerName != "")
                                                MsgString1 = MsgString1 + BrokerName + " ";
                                            if (LoginID != "")
                                                MsgString1 = MsgString1 + LoginID + " ";
                                            if (Account != "")
                                                MsgString1 = MsgString1 + Account + " ";

                                            bool showAlert1 = true;

                                            // For type 2 with the listed codes, the matching
                                            // account's stored password is reset and cleared. A
                                            // match needs LoginID to be equal and the broker name
                                            // to contain BrokerName, so an empty BrokerName
                                            // matches any broker with that LoginID. Each list
                                            // stops at its first match. With MainWindowPostfix
                                            // "4", both connection lists are searched now, the
                                            // reset is queued and the password is cleared at once.
                                            // Otherwise the whole search of both account panels is
                                            // queued.
                                            if (MsgType1 == 2)
                                            {
                                                if (MsgCode1 == -202 || MsgCode1 == -202 || MsgCode1 == -208)
                                                {
                                                    if (MainWindowPostfix == "4")
                                                    {
                                                        foreach (var connData in SystemManager.ConnectionWindow.connDatas)
                                                        {
                                                            if (connData.InventorID == LoginID && connData.BrokerName.Contains(BrokerName))
                                                            {
                                                                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(delegate
                                                                {
                                                                    TradeAccountAPI.ResetAccountPassword(connData.SelectBrokerID, connData.InventorID);
                                                                }));
                                                                connData.Password = "";
                                                                break;
                                                            }
                                                        }
                                                        foreach (var connData in SystemManager.ConnectionWindow.connDatas_login)
                                                        {
                                                            if (connData.InventorID == LoginID && connData.BrokerName.Contains(BrokerName))
                                                            {
                                                                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(delegate
                                                                {
                                                                    TradeAccountAPI.ResetAccountPassword(connData.SelectBrokerID, connData.InventorID);
                                                                }));
                                                                connData.Password = "";
                                                                break;
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(delegate
                                                        {
                                                            foreach (SystemManager.AccountListItem account in SystemManager.TradeAccount.self.stackPanel1.Children)
                                                            {
                                                                if (account.brokerName.Contains(BrokerName) && account.account == LoginID)
                                                                {
                                                                    TradeAccountAPI.ResetAccountPassword(account.brokerID, account.account);
                                                                    account.password = "";
                                                                    break;
                                                                }
                                                            }
                                                            foreach (SystemManager.AccountListItem account in SystemManager.TradeAccount.self.stackPanel2.Children)
                                                            {
                                                                if (account.brokerName.Contains(BrokerName) && account.account == LoginID)
                                                                {
                                                                    TradeAccountAPI.ResetAccountPassword(account.brokerID, account.account);
                                                                    account.password = "";
                                                                    break;
                                                                }
                                                            }
                                                        }));
                                                    }
                                                }
                                            }

                                            // Announcements replace the prefix entirely with
                                            // MsgText, turning literal backslash-r backslash-n
                                            // sequences into real line breaks.
                                            if (MsgType1 == 5) //特別處理Announce訊息
                                            {
                                                MsgString1 = MsgText.Replace("\\r\\n", System.Environment.NewLine);
                                            }
                                            else
                                            {
                                                if (MsgType1 == 6) //成交回報
                                                {
                                                    // AvgPrice and OrderType fall back to 0 when missing
                                                    // or not numeric. AvgPrice is a whole number that
                                                    // ConvertToDisplay2 converts into display form for
                                                    // the symbol.
                                                    string AvgPriceS = "";
                                                    if (jresult["AvgPrice"] != null)
                                                        AvgPriceS = jresult["AvgPrice"].ToString();
                                                    long AvgPrice = 0;
                                                    long.TryParse(AvgPriceS, out AvgPrice);

                                                    string CumQty = "";
                                                    if (jresult["CumQty"] != null)
                                                        CumQty = jresult["CumQty"].ToString();

                                                    string ExecType = "";
                                                    if (jresult["ExecType"] != null)
                                                        ExecType = jresult["ExecType"].ToString();

                                                    string ExecTypeText = "";
                                                    if (jresult["ExecTypeText"] != null)
                                                        ExecTypeText = jresult["ExecTypeText"].ToString();

                                                    string OrderID = "";
                                                    if (jresult["OrderID"] != null)
                                                        OrderID = jresult["OrderID"].ToString();

                                                    string OrderType1 = "";
                                                    if (jresult["OrderType"] != null)
                                                        OrderType1 = jresult["OrderType"].ToString();
                                                    int OrderType2 = 0;
                                                    int.TryParse(OrderType1, out OrderType2);

                                                    string Symbol = "";
                                                    if (jresult["Symbol"] != null)
                                                        Symbol = jresult["Symbol"].ToString();

                                                    string SymbolA = "";
                                                    if (jresult["SymbolA"] != null)
                                                        SymbolA = jresult["SymbolA"].ToString();

                                                    string SymbolB = "";
                                                    if (jresult["SymbolB"] != null)
                                                        SymbolB = jresult["SymbolB"].ToString();

                                                    string SpreadValue = "";
                                                    if (jresult["Spread"] != null)
                                                        SpreadValue = jresult["Spread"].ToString();

                                                    // Symbol_Show stays empty when Symbol is missing. A
                                                    // symbol containing '^' is shown as a spread. With
                                                    // at least three '.'-separated parts, the third part
                                                    // selects "TCoreAPI.SpreadType.k" plus Spread plus
                                                    // "." plus that part. Otherwise, or if that resource
                                                    // is empty, "TCoreAPI.SpreadType.k" plus Spread is
                                                    // used. For example, "a.b.c" with Spread "1" tries
                                                    // k1.c and then k1. The label is followed by both
                                                    // legs' names joined with " & ".
                                                    string Symbol_Show = "";
                                                    if (Symbol != "")
                                                    {
                                                        if (Symbol.Contains("^"))
                                                        {
                                                            string spreadType_show = "";
                                                            string[] splits = Symbol.Split('.');
                                                            if (splits.Length >= 3)
                                                            {
                                                                string spreadType = splits[2];
                                                                spreadType_show = Func.GetResource("TCoreAPI.SpreadType.k" + SpreadValue + "." + spreadType, "").ToString();
                                                            }
                                                            if (spreadType_show == "")
                                                                spreadType_show = Func.GetResource("TCoreAPI.SpreadType.k" + SpreadValue, "").ToString();
                                                            string symbolA_Show = TCoreAPI.Util.GetProductShowName(SymbolA);
                                                            string symbolB_Show = TCoreAPI.Util.GetProductShowName(SymbolB);

                                                            Symbol_Show = spreadType_show + " " + symbolA_Show + " & " + symbolB_Show;
                                                        }
                                                        else
                                                        {
                                                            Symbol_Show = TCoreAPI.Util.GetProductShowName(Symbol);
                                                        }
                                                    }

                                                    string orderTypeText = TCoreAPI.Util.GetOrderTypeText(OrderType2);

                                                    // ExecType "3" marks a complete fill, and any other
                                                    // value a partial one. With AlertAllCum at its
                                                    // default "0", only complete fills are kept out of
                                                    // the tray alert, so partial fills still alert. Side
                                                    // "1" and "2" map to the buy and sell texts, and any
                                                    // other value leaves that word empty. The sound
                                                    // plays only for a complete fill, when
                                                    // AlertAllCumSound is "1" and the wav file exists
                                                    // under Prop.AppCulturePath.
                                                    if (MsgCode1 == 1) // 全部成交
                                                    {
                                                        string alertAllCum = Func.GetAppCommonProperty("AlertAllCum", "0").ToString();
                                                        if (ExecType == "3" && alertAllCum == "0")
                                                            showAlert1 = false;

                                                        MsgString1 += System.Environment.NewLine + Func.GetResource("APPM.k3105", "Contract") + "：" + Symbol_Show + System.Environment.NewLine +
                                                                        Func.GetResource("APPM.k3106", "Order") + "：" + (Side == "1" ? Func.GetResource("APPM.k3107", "Buy") : (Side == "2" ? Func.GetResource("APPM.k3108", "Sell") : "")) + " " + orderTypeText + Func.GetResource("APPM.k3109", "") + " " + OrderQty + Func.GetResource("APPM.k3110", " Qty") + System.Environment.NewLine +
                                                                        Func.GetResource("APPM.k3111", "Status") + "：" + (ExecType == "3" ? Func.GetResource("APPM.k3112", "All filled") : Func.GetResource("APPM.k3113", "Partial filled")) + System.Environment.NewLine +
                                                                        Func.GetResource("APPM.k3114", "Filled") + "：" + CumQty + Func.GetResource("APPM.k3110", " Qty") + System.Environment.NewLine +
                                                                        Func.GetResource("APPM.k3115", "Avg Price") + "：" + TCoreAPI.Util.ConvertToDisplay2(Symbol, AvgPrice);

                                                        string alertAllCumSound = Func.GetAppCommonProperty("AlertAllCumSound", "0").ToString();
                                                        if (alertAllCumSound == "1" && ExecType == "3")
                                                        {
                                                            string soundFile = Prop.AppCulturePath + "alert_ordercum.wav";
                                                            if (File.Exists(soundFile))
                                                            {
                                                                mediaPlayer.Open(new Uri(soundFile));
                                                                mediaPlayer.Play();
                                                            }
                                                        }

                                                    }
                                                    else if (MsgCode1 == 2) // 失敗
                                                    {
                                                        // A failure raises an alert only when AlertOrderFail
                                                        // is set to something other than its default "0".
                                                        // The note line comes from
                                                        // ExecTypeTextToErrorMessage with ErrorCodeI, which
                                                        // is 0 when ErrorCode is missing or not a number.
                                                        string alertOrderFail = Func.GetAppCommonProperty("AlertOrderFail", "0").ToString();
                                                        if (alertOrderFail == "0")
                                                            showAlert1 = false;

                                                        MsgString1 += System.Environment.NewLine + Func.GetResource("APPM.k3105", "Contract") + "：" + Symbol_Show + System.Environment.NewLine +
                                                                        Func.GetResource("APPM.k3106", "Order") + "：" + (Side == "1" ? Func.GetResource("APPM.k3107", "Buy") : (Side == "2" ? Func.GetResource("APPM.k3108", "Sell") : "")) + " " + orderTypeText + Func.GetResource("APPM.k3109", "") + " " + OrderQty + Func.GetResource("APPM.k3110", " Qty") + System.Environment.NewLine +
                                                                        Func.GetResource("APPM.k3111", "Status") + "：" + Func.GetResource("APPM.k3116", "Order fail") + System.Environment.NewLine +
                                                                        Func.GetResource("APPM.k3117", "OrderID") + "：" + OrderID + System.Environment.NewLine +
                                                                        Func.GetResource("APPM.k3118", "Note") + "：" + TCoreAPI.Util.ExecTypeTextToErrorMessage(ExecTypeText, ErrorCodeI);

                                                        string alertOrderFailSound = Func.GetAppCommonProperty("AlertOrderFailSound", "0").ToString();
                                                        if (alertOrderFailSound == "1")
                                                        {
                                                            string soundFile = Prop.AppCulturePath + "alert_orderfail.wav";
                                                            if (File.Exists(soundFile))
                                                            {
                                                                mediaPlayer.Open(new Uri(soundFile));
                                                                mediaPlayer.Play();
                                                            }
                                                        }

                                                    }
                                                    else if (MsgCode1 == 3) // OrderTimeout
                                                    {
                                                        // Timeout reports have no setting of their own, so
                                                        // showAlert1 stays true. OrderType 1 selects the
                                                        // market wording, the k3121 text and
                                                        // TimeOutFilledSecond for [SECOND]. Any other
                                                        // OrderType selects the order wording with the order
                                                        // ID, the k3122 text and TimeOutSecond.
                                                        TCTradeAdvAPILib.OrderStatusItems orderStatusAlert = SystemManager.Setting.GetOrderStatusAlert();

                                                        MsgString1 += System.Environment.NewLine + Func.GetResource("APPM.k3105", "Contract") + "：" + Symbol_Show + System.Environment.NewLine +
                                                                        Func.GetResource("APPM.k3106", "Order") + "：" + (Side == "1" ? Func.GetResource("APPM.k3107", "Buy") : (Side == "2" ? Func.GetResource("APPM.k3108", "Sell") : "")) + " " + orderTypeText + Func.GetResource("APPM.k3109", "") + " " + OrderQty + Func.GetResource("APPM.k3110", " Qty") + System.Environment.NewLine +
                                                                        Func.GetResource("APPM.k3111", "Status") + "：" + (OrderType2 == 1 ? Func.GetResource("APPM.k3120", "Market") : Func.GetResource("APPM.k3119", "Order") + " ") +
                                                                        OrderID + " " + (OrderType2 == 1 ? Func.GetResource("APPM.k3121", "") : Func.GetResource("APPM.k3122", "")).ToString().Replace("[SECOND]", (OrderType2 != 1 ? orderStatusAlert.TimeOutSecond : orderStatusAlert.TimeOutFilledSecond).ToString());
                                                    }
                                                    else if (MsgCode1 == 4) // OrderStatus=4 成功
                                                    {
                                                        // Success reports follow the failure pattern:
                                                        // AlertOrderSuccess "0" suppresses the alert, and
                                                        // AlertOrderSuccessSound "1" plays alert_orderok.wav
                                                        // if it exists. The one mediaPlayer is shared by all
                                                        // three sounds, so each Open replaces whatever was
                                                        // loaded before.
                                                        string alertOrderSuccess = Func.GetAppCommonProperty("AlertOrderSuccess", "0").ToString();
                                                        if (alertOrderSuccess == "0")
                                                            showAlert1 = false;

                                                        MsgString1 += System.Environment.NewLine + Func.GetResource("APPM.k3105", "Contract") + "：" + Symbol_Show + System.Environment.NewLine +
                                                                        Func.GetResource("APPM.k3106", "Order") + "：" + (Side == "1" ? Func.GetResource("APPM.k3107", "Buy") : (Side == "2" ? Func.GetResource("APPM.k3108", "Sell") : "")) + " " + orderTypeText + Func.GetResource("APPM.k3109", "") + " " + OrderQty + Func.GetResource("APPM.k3110", " Qty") + System.Environment.NewLine +
                                                                        Func.GetResource("APPM.k3111", "Status") + "：" + Func.GetResource("APPM.k3123", "Order Success") + System.Environment.NewLine +
                                                                        Func.GetResource("APPM.k3117", "OrderID") + "：" + OrderID;
                                                        string alertOrderSuccessSound = Func.GetAppCommonProperty("AlertOrderSuccessSound", "0").ToString();
                                                        if (alertOrderSuccessSound == "1")
                                                        {
                                                            string soundFile = Prop.AppCulturePath + "alert_orderok.wav";
                                                            if (File.Exists(soundFile))
                                                            {
                                                                mediaPlayer.Open(new Uri(soundFile));
                                                                mediaPlayer.Play();
                                                            }
                                                        }


                                                    }
                                                }
                                                else if (MsgCode1 == -777)
                                                {
                                                    // -777 appends the server text to the prefix without
                                                    // any resource lookup.
                                                    MsgString1 += MsgText;
                                                }
                                                else if (MsgCode1 == -218)
                                                {
                                                    // -218 and -219 read ActionType. A value of "1" or
                                                    // "2" selects a resource with that suffix, as in
                                                    // "TCoreEventLog.k-218-1". Any other value, or an
                                                    // empty resource, falls back to the key without the
                                                    // suffix, and MsgText is appended in parentheses.
                                                    string soundFile = "";
                                                    if (jresult["ActionType"] != null)
                                                        soundFile = jresult["ActionType"].ToString();

                                                    string msg2 = "";
                                                    if (soundFile == "1" || soundFile == "2")
                                                        msg2 = Func.GetResource("TCoreEventLog.k-218-" + soundFile, "").ToString();

                                                    if (msg2 == "")
                                                        msg2 = Func.GetResource("TCoreEventLog.k-218", "").ToString();
                                                    MsgString1 += msg2 + " (" + MsgText + ")";
                                                }
                                                else if (MsgCode1 == -219)
                                                {
                                                    string soundFile = "";
                                                    if (jresult["ActionType"] != null)
                                                        soundFile = jresult["ActionType"].ToString();

                                                    string msg2 = "";
                                                    if (soundFile == "1" || soundFile == "2")
                                                        msg2 = Func.GetResource("TCoreEventLog.k-219-" + soundFile, "").ToString();

                                                    if (msg2 == "")
                                                        msg2 = Func.GetResource("TCoreEventLog.k-219", "").ToString();
                                                    MsgString1 += msg2 + " (" + MsgText + ")";
                                                }
                                                else
                                                {
                                                    // For type 1 code 2, the symbol's name from
                                                    // GetSymbolName is added to the prefix before the
                                                    // event text, or the raw symbol when that name is
                                                    // empty.
                                                    if (MsgType1 == 1 && MsgCode1 == 2) // 交易帳號登入
                                                    {
                                                        string Symbol = "";
                                                        if (jresult["Symbol"] != null)
                                                            Symbol = jresult["Symbol"].ToString();
                                                        string Symbol_Show = "";
                                                        if (Symbol != "")
                                                        {

                                                            Symbol_Show = TCoreAPI.Util.GetSymbolName(Symbol);
                                                            if (Symbol_Show != "")
                                                            {
                                                                MsgString1 = MsgString1 + Symbol_Show + " ";
                                                            }
                                                            else
                                                            {
                                                                MsgString1 = MsgString1 + Symbol + " ";
                                                            }

                                                        }
                                                    }

                                                    // Code 2000 is shown with the k-104 resource text,
                                                    // and MsgText is not added. Every other code looks
                                                    // up "TCoreEventLog.k" plus the code and adds a
                                                    // non-blank MsgText on a new line, so an unknown
                                                    // code with no text shows only the prefix.
                                                    if (MsgCode1 == 2000)
                                                    {
                                                        MsgString1 += Func.GetResource("TCoreEventLog.k-104", "").ToString();
                                                    }
                                                    else
                                                    {
                                                        MsgString1 += Func.GetResource("TCoreEventLog.k" + MsgCode1, "").ToString();
                                                        if (MsgText.Trim() != "")
                                                            MsgString1 += System.Environment.NewLine + MsgText;
                                                    }
                                                }
                                            }

                                            // Announcements go to ShowAnnouncement with the
                                            // reformatted date and time whether or not the tray
                                            // alert is shown. The tray call then passes type,
                                            // code, broker, login, date, time and showTray along
                                            // with the text.
                                            if (MsgType1 == 5)
                                            {
                                                ShowAnnouncement(annDate, annTime, MsgString1);
                                            }

                                            if (showAlert1)
                                            {
                                                ShowSystemTrayMessage(cbTitle, MsgString1, "", "", false, MsgType1, MsgCode1, BrokerName, LoginID, annDate, annTime, showTray);
                                            }

                                        }
                                    }
                                    else
                                    {
                                        // The JSON literal null reaches this else, and the raw
                                        // MsgString is shown under cbTitle.
                                        ShowSystemTrayMessage(cbTitle, MsgString, "", "", false);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Func.SystemLogger(LogStatus.Error, this, ex.Message + System.Environment.NewLine + ex.StackTrace);
                                    ShowSystemTrayMessage(cbTitle, MsgString, "", "", false);
                                }


                                break;
                        }
                    }

                }
                catch (Exception ex)
                {
                    // Exceptions from any branch of the queued operation are logged here and go no
                    // further, so one failing message does not stop later ones from being handled.
                    Func.SystemLogger(LogStatus.Error, this, ex.Message + System.Environment.NewLine + ex.StackTrace);
                }
            }
            ));
        }  
    }
}
