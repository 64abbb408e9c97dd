/*
 * Launches one installed app from the host control and handles every exit path around that launch.
 * It first refuses to start the app when its ServiceKey is missing from AppServiceKeyList, when it
 * is already updating, or when the TCore alert applies. It then reads the app's AppInfo.xml map
 * and the executable's .config file to check the RUNKEY and find the web-app settings. It may
 * offer an update or run a PREEXE. Next it starts either a native process, whose main window a
 * worker thread waits for and restores, or a URL by one of several routes. Each path that gives up
 * or finishes clears the same UI state when the caller did not supply loadingWin:
 * GrayWindow(false), the loading timer, the loading dialog and an "EnableAppListItem" message.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Xml.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Data;
using System.Data.Sql;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Linq;
using System.Linq.Expressions;
using Expr = System.Linq.Expressions.Expression;
using System.Xml.Serialization;
using I4Framework;
using I4Framework.Serializable;
using I4Framework.View;
using Microsoft.Win32;
using Ini;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Windows.Forms.Integration;
using System.Security.Cryptography;
using System.Net;
using CefSharp;
using CefSharp.Wpf;
using APPManager.Download;
using static I4Framework.Define;
using System.ComponentModel;
using SevenZip;
using APPManager.Logic;
using System.Timers;
using System.Windows.Threading;
using System.Windows.Media.Effects;

using Timer = System.Timers.Timer;

namespace APPManager
{
    /// <summary>
    /// MainContent.xaml 的互動邏輯
    /// </summary>
    public partial class MainContent : UserControl
    {
        /// <summary>
        /// The method returns nothing; its results are dialogs, started processes and entries in
        /// hash_waitToExec_app and hash_pid_uid. When restoreOpenApp is true, the service-key
        /// checks, the update prompt and PREEXE are skipped, and the loading dialog is created but
        /// not shown. A non-null app marks a layout restore: the start flag becomes 0 and the saved
        /// window placement is reapplied. When loadingWin is supplied, the caller owns that dialog
        /// and no cleanup below touches it. An empty uid is replaced by a fresh GUID.
        /// </summary>
        public void ExecuteApp(string exeFileName, string appId, string appCate, string timeStamp,
            string appName = "App", bool restoreOpenApp = false, string force_update = "0", bool askUpdate = true,
            layout_appid app = null, DialogWindow loadingWin = null, string uid = "", string exec_param = "", bool setOwner = true,
            bool registerTCore = true, string layout_name = "", bool doNotShowLoading = false)
        {
            // Logged before any check, so a launch that returns early at one of the gates below
            // still leaves a start entry in the log.
            Func.SystemLogger(LogStatus.INFO, this, "[ExecuteApp] start " + appId + " layout_name = " + layout_name);
            // Only this outer try surrounds the whole method. Exceptions that the inner handlers
            // do not catch reach the two catches at the end, which log and do nothing else, so no
            // loading dialog or gray state is cleaned up on that path.
            try
            {
                //檢查是否被停用了
                if (AppServiceKeyList != "")
                {
                    // This first gate runs only when AppServiceKeyList is not the empty string.
                    // Example: for appId "A01" the map is read from AppFilesPath +
                    // "A01\AppInfo.xml".
                    string app_info_map_path = AppFilesPath + appId + "\\" + "AppInfo.xml";
                    // The map is read again further down for the main checks. If it is null here,
                    // this gate passes and the app goes on to the later checks.
                    var ai_map = AppInfo.GetAppInfoMap(app_info_map_path, this, true);
                    if (ai_map != null)
                    {
                        // An app whose AppInfo map has no ServiceKey entry is not blocked by this
                        // gate.
                        if (ai_map.ContainsKey("ServiceKey"))
                        {
                            var service_key = ai_map["ServiceKey"].ToString();
                            if (!AppServiceKeyList.Contains(service_key))
                            {
                                // doNotShowLoading also suppresses this refusal dialog, so a
                                // silent launch simply returns.
                                if (!doNotShowLoading)
                                {
                                    DialogWindow r = new DialogWindow(53, true, appName);
                                    try
                                    {
                                        // Setting Owner can throw in WPF, for example when the
                                        // main window has not been shown yet. The catch then makes
                                        // the dialog stand alone: it is centred on screen, given a
                                        // taskbar button and given a localized title so it can
                                        // still be found.
                                        r.Owner = System.Windows.Application.Current.MainWindow;
                                        // With MainWindowPostfix "4" the dialog is centred on
                                        // screen even when the owner was set successfully. The
                                        // same pattern is repeated for every dialog in this
                                        // method.
                                        if (MainWindowPostfix == "4")
                                        {
                                            r.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        r.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                                        r.ShowInTaskbar = true;
                                        r.Title = Func.GetResource("App.LoginWindowTitle", Func.GetResource("App.Name", "").ToString()).ToString() + Func.GetAppGlobalPermanentData("Postfix." + Prop.AppCulture, "", false);
                                    }
                                    // ShowDialog blocks here until the user closes the dialog, so
                                    // Activate and GrayWindow(false) run only after it is
                                    // dismissed.
                                    r.ShowDialog();
                                    r.Activate();
                                    // This path calls GrayWindow(false) before returning, as the
                                    // later cleanup paths do. The TCore and RUNKEY refusals below
                                    // return without it.
                                    GrayWindow(false);
                                }
                                return;
                            }
                        }
                    }
                }

                //更新App中與啟動App衝突，則直接返回
                if (NewAppManager == "1" || NewAppManager == "2")
                {
                    // The foreach casts every child of the stack panel to AppListItemSmall. A
                    // child of another type throws InvalidCastException, which only the outer
                    // catch logs.
                    foreach (AppListItemSmall alis in AppManagement.self.stackPanel.Children)
                    {
                        if (alis != null && alis.appId == appId)
                        {
                            // An item counts as busy if any of three things is true: it is
                            // updating, its cancel button is visible, or its id is in
                            // update_queue. Starting the app during an update is refused.
                            if (alis.isUpdateing || alis.btn_cancel.Visibility == Visibility.Visible || update_queue.Contains(appId))
                            {
                                // GrayWindow(false) is queued on the dispatcher instead of being
                                // called directly, and the return does not wait for it to run.
                                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(delegate
                                {
                                    GrayWindow(false);
                                }));
                                return;
                            }
                            // Only the first item with a matching appId is examined; later
                            // duplicates are ignored.
                            break;
                        }
                    }
                }
                #region 先判斷TCore是否已經開啟，如果不行則什麼都不用做
                // Beta selection: UpdateBeta "2" forces beta. With "1", beta is used only when the
                // common property OnlyRelease is "0"; its default "1" means release. Any other
                // UpdateBeta value leaves beta off. Example: UpdateBeta "1" with OnlyRelease "0"
                // gives useBeta = true.
                bool useBeta = false;
                if (UpdateBeta == "2")//強制使用BETA
                {
                    useBeta = true;
                }
                else if (UpdateBeta == "1")
                {
                    if (Func.GetAppCommonProperty("OnlyRelease", "1").ToString() == "0")
                    {
                        useBeta = true;
                    }
                    else
                    {
                        useBeta = false;
                    }
                }
                // A TCore entry in alertAppid blocks the launch only for release users; when
                // useBeta is true this gate is skipped.
                if ((alertAppid.ContainsKey("TCore") && !useBeta))//檢查TCore是否被停用
                {
                    if (MainWindowPostfix != "4")
                    {
                        //讓「關閉系統」訊息顯示在最上層
                        Prop.MainWindow.Topmost = true;
                        // Topmost is turned on and then off around Show and Activate. This raises
                        // the main window above other windows once without pinning it on top.
                        Prop.MainWindow.Show();
                        Prop.MainWindow.Activate();
                        Prop.MainWindow.Topmost = false;
                    }
                    //運作部分S06元件已經停用
                    DialogWindow r = new DialogWindow(9, true);
                    // Dialog code 9 reports the blocked state, then the method returns without
                    // calling GrayWindow(false).
                    try
                    {
                        r.Owner = System.Windows.Application.Current.MainWindow;
                        if (MainWindowPostfix == "4")
                        {
                            r.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                        }
                    }
                    catch (Exception ex)
                    {
                        r.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                        r.ShowInTaskbar = true;
                        r.Title = Func.GetResource("App.LoginWindowTitle", Func.GetResource("App.Name", "").ToString()).ToString() + Func.GetAppGlobalPermanentData("Postfix." + Prop.AppCulture, "", false);
                    }
                    r.ShowDialog();
                    r.Activate();
                    return;
                }
                #endregion
                // These delegates are later assigned inline inside BeginInvoke calls.
                // Dispatcher.BeginInvoke(priority, Delegate) needs a concrete delegate type, and
                // assigning the anonymous method to a ThreadStart variable gives it one.
                ThreadStart thdBeginInvokeClose = null;
                ThreadStart thdBeginInvoke2 = null;
                {
                    //取得必須的資訊，包括相對路徑與實際路徑
                    string serviceKeyExe = "";
                    // These defaults hold when the checks below do not run, for example during a
                    // restore or when the executable is missing. In that case isWebApp stays "0"
                    // and layoutUrl stays empty, so only a ".url" extension can select the web
                    // branch.
                    string serviceKeyInfo = "";
                    string layoutUrl = "";
                    string appChromeUrl = "";
                    string isWebApp = "0";
                    // The whole validation block runs only for a fresh launch of an existing file.
                    // A missing exeFileName skips it, and the failure then surfaces when the
                    // process is started further down.
                    if (!restoreOpenApp && File.Exists(exeFileName))
                    {
                        #region 與ServiceKey相關判斷
                        //檢查是否被停用了
                        //先拿AppInfo.xml與URL檔中的ServiceKey與RUNKEY做比對
                        //如果AppInfo.xml中沒有，則視為被停用，經實測目前已停用的App，AppInfo.xml中確實不會有東西
                        //如果AppList.xml中的COMINGSOON為1，也視為被停用
                        string app_info_map_path = AppFilesPath + appId + "\\" + "AppInfo.xml";
                        // This is the same AppInfo.xml read as the first gate, but here a null map
                        // is treated as an incomplete download instead of being let through.
                        var ai_map = AppInfo.GetAppInfoMap(app_info_map_path, this, true);
                        // The settings file sits beside the executable. Example: "C:\Apps\Foo.exe"
                        // gives "C:\Apps\Foo.exe.config".
                        string urlPath = exeFileName + ".config";
                        if (File.Exists(urlPath))
                        {
                            //從url檔中將ServiceKey取出
                            XDocument xDoc = XDocument.Load(urlPath);
                            // Takes the first <setting> element whose name attribute is
                            // "ServiceKey". Its <value> child becomes serviceKeyExe, which feeds
                            // the RUNKEY hash below.
                            XElement element = (from e in xDoc.Descendants("setting")
                                                where (string)e.Attribute("name") == "ServiceKey"
                                                select e).FirstOrDefault();
                            if (element != null)
                            {
                                serviceKeyExe = element.Element("value").Value;
                            }
                            //如果AppInfo.xml中沒有，則視為被停用
                            if (ai_map == null)
                            {
                                //app尚未下載完成,請等待後再執行
                                DialogWindow r = new DialogWindow(11, true, appName);
                                // With a .config present but no AppInfo map, dialog 11 is shown
                                // and ReDownloadErrorApp(appId) is called so the app is fetched
                                // again. The branch without a .config returns silently in the same
                                // situation.
                                try
                                {
                                    r.Owner = Prop.MainWindow;
                                    if (MainWindowPostfix == "4")
                                    {
                                        r.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                                    }
                                }
                                catch (Exception ex)
                                {
                                    r.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                                    r.ShowInTaskbar = true;
                                    r.Title = Func.GetResource("App.LoginWindowTitle", Func.GetResource("App.Name", "").ToString()).ToString() + Func.GetAppGlobalPermanentData("Postfix." + Prop.AppCulture, "", false);
                                }
                                r.ShowDialog();
                                r.Activate();
                                ReDownloadErrorApp(appId);
                                return;
                            }
                            //如果AppList.xml中的COMINGSOON為1，也視為被停用
                            if (ai_map.ContainsKey("COMINGSOON"))
                            {
                                string comingsoon = ai_map["COMINGSOON"];
                                // COMINGSOON "1" ends the launch silently: no dialog and no
                                // GrayWindow(false) call.
                                if (comingsoon == "1")
                                {
                                    return;
                                }
                            }
                            //URL檔、Exe檔、實際路徑與相對路徑(APPDIR、APPURL)的整理
                            if (ai_map.ContainsKey("APPDIR"))
                            {
                                // APPDIR becomes appChromeUrl and APPURL becomes layoutUrl. Both
                                // are joined into the path of the URL file for web mode "2"; a
                                // non-empty APPURL also routes the launch into the web branch.
                                appChromeUrl = ai_map["APPDIR"].ToString();
                            }
                            if (ai_map.ContainsKey("APPURL"))
                            {
                                layoutUrl = ai_map["APPURL"].ToString();
                            }
                            if (ai_map.ContainsKey("URL"))
                            {
                                // The URL entry selects the web mode used later: "1" asks the
                                // server for a key, "2" reads a URL file, and any other value
                                // starts psinfo directly.
                                isWebApp = ai_map["URL"].ToString();
                            }
                            if (ai_map.ContainsKey("ServiceKey"))
                            {
                                serviceKeyInfo = ai_map["ServiceKey"].ToString();
                            }
                            // When the .config exists, a RUNKEY entry is required. If it is
                            // missing, dialog 10 is shown and the launch stops, whatever UseRunKey
                            // says.
                            if (ai_map.ContainsKey("RUNKEY"))
                            {
                                // With UseRunKey other than "1", any RUNKEY value is accepted
                                // without checking.
                                if (UseRunKey == "1")
                                {
                                    string strRunKey = ai_map["RUNKEY"].ToString();
                                    // The hash input is appId followed directly by the ServiceKey
                                    // from the .config. Example: appId "A01" and key "K9" hash the
                                    // UTF-8 bytes of "A01K9".
                                    byte[] srcBytes = System.Text.Encoding.UTF8.GetBytes(appId + serviceKeyExe);
                                    MD5 md5 = MD5.Create();
                                    // The 16-byte MD5 digest is Base64-encoded, giving a
                                    // 24-character string ending in "==". RUNKEY must match it
                                    // exactly, including case.
                                    string strMD5 = Convert.ToBase64String(md5.ComputeHash(srcBytes));
                                    if (strRunKey != strMD5)
                                    {
                                        //此App無法執行(在處理server service key中止權限)
                                        DialogWindow r = new DialogWindow(10, true, appName);
                                        // A RUNKEY mismatch shows dialog 10 and returns. No
                                        // redownload is scheduled, unlike the missing-map case.
                                        try
                                        {
                                            r.Owner = Prop.MainWindow;
                                            if (MainWindowPostfix == "4")
                                            {
                                                r.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            r.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                                            r.ShowInTaskbar = true;
                                            r.Title = Func.GetResource("App.LoginWindowTitle", Func.GetResource("App.Name", "").ToString()).ToString() + Func.GetAppGlobalPermanentData("Postfix." + Prop.AppCulture, "", false);
                                        }
                                        r.ShowDialog();
                                        r.Activate();
                                        return;
                                    }
                                }
                            }
                            else
                            {
                                // This is the missing-RUNKEY case: the same dialog 10 and return.
                                DialogWindow r = new DialogWindow(10, true, appName);
                                try
                                {
                                    r.Owner = Prop.MainWindow;
                                    if (MainWindowPostfix == "4")
                                    {
                                        r.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                                    }
                                }
                                catch (Exception ex)
                                {
                                    r.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                                    r.ShowInTaskbar = true;
                                    r.Title = Func.GetResource("App.LoginWindowTitle", Func.GetResource("App.Name", "").ToString()).ToString() + Func.GetAppGlobalPermanentData("Postfix." + Prop.AppCulture, "", false);
                                }
                                r.ShowDialog();
                                r.Activate();
                                return;
                            }
                        }
                        else
                        {
                            //沒URL的做法
                            if (ai_map == null)
                            {
                                // Without a .config there is no RUNKEY check and serviceKeyExe
                                // stays "". A missing AppInfo map here ends the launch silently.
                                return;
                            }
                            //如果AppList.xml中的COMINGSOON為1，也視為被停用
                            if (ai_map.ContainsKey("COMINGSOON"))
                            {
                                string comingsoon = ai_map["COMINGSOON"];
                                if (comingsoon == "1")
                                {
                                    return;
                                }
                            }
                            //URL檔、Exe檔、實際路徑與相對路徑(APPDIR、APPURL)的整理
                            if (ai_map.ContainsKey("APPDIR"))
                            {
                                appChromeUrl = ai_map["APPDIR"].ToString();
                            }
                            if (ai_map.ContainsKey("APPURL"))
                            {
                                layoutUrl = ai_map["APPURL"].ToString();
                            }
                            if (ai_map.ContainsKey("URL"))
                            {
                                isWebApp = ai_map["URL"].ToString();
                            }
                            if (ai_map.ContainsKey("ServiceKey"))
                            {
                                serviceKeyInfo = ai_map["ServiceKey"].ToString();
                            }
                        }
                        #endregion

                        //目標App尚未更新,啟動前先詢問是否更新至最新版本
                        if (askUpdate && hash_update_app.Contains(appId))
                        {
                            // The update prompt appears only when askUpdate is true and
                            // hash_update_app lists the app. Before the prompt, the main window is
                            // raised the same way as in the TCore gate.
                            if (MainWindowPostfix != "4")
                            {
                                //讓「關閉系統」訊息顯示在最上層
                                Prop.MainWindow.Topmost = true;
                                Prop.MainWindow.Show();
                                Prop.MainWindow.Activate();
                                Prop.MainWindow.Topmost = false;
                            }
                            // Dialog 2 receives force_update along with the app details it needs
                            // to start the update itself.
                            DialogWindow r = new DialogWindow(2, true, appName, force_update);//App尚未更新,啟動前先詢問是否更新至最新版本
                            r.appId = appId;
                            r.appName = appName;
                            r.ExeFileName = exeFileName;
                            r.appCate = appCate;
                            r.timeStamp = timeStamp;
                            try
                            {
                                r.Owner = System.Windows.Application.Current.MainWindow;
                                if (MainWindowPostfix == "4")
                                {
                                    r.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                                }
                            }
                            catch (Exception ex)
                            {
                                r.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                                r.ShowInTaskbar = true;
                                r.Title = Func.GetResource("App.LoginWindowTitle", Func.GetResource("App.Name", "").ToString()).ToString() + Func.GetAppGlobalPermanentData("Postfix." + Prop.AppCulture, "", false);
                            }
                            r.ShowDialog();
                            r.Activate();
                            // Only an explicit true result defers the launch. A false or null
                            // result (for example, the dialog closed) falls through and starts the
                            // current version.
                            if (r.DialogResult != null && r.DialogResult == true)
                            {
                                //記錄「目前正準備要下載後執行」的appId號碼
                                hash_waitToExec_app[appId] = appId;
                                // The indexer write above keeps one entry per app even after
                                // repeated requests. That entry is removed at the hash_pid_uid
                                // step only after a process has actually started.
                                if (NewAppManager == "1" || NewAppManager == "2")
                                {
                                    GrayWindow(false);
                                    // For the newer app manager the matching list item starts its
                                    // own update. Under other manager modes the method only
                                    // records the wait entry and returns.
                                    foreach (AppListItemSmall alis in list_appListItemSmall)
                                    {
                                        if (alis.appId == appId)
                                        {
                                            alis.DoUpdate(true, false, false, true);
                                            break;
                                        }
                                    }
                                }
                                return;
                            }
                        }

                        #region 執行PRE-EXE
                        //先執行前置路徑
                        if (ai_map.ContainsKey("PREEXE"))
                        {
                            // The pre-executable path is built from the app folder, APPDIR and
                            // PREEXE. Example: appId "A01", APPDIR "bin" and PREEXE "init.exe"
                            // give AppFilesPath + "A01\bin\init.exe".
                            string preexe = AppFilesPath + appId + "\\" + ai_map["APPDIR"] + "\\" + ai_map["PREEXE"];
                            // If the PREEXE file does not exist, the step is skipped without a
                            // message and the launch continues.
                            if (File.Exists(preexe))
                            {
                                Func.SystemLogger(LogStatus.INFO, Application.Current, "[ExecuteApp] start pre-execute " + preexe);
                                ProcessStartInfo psinfo = new ProcessStartInfo();
                                psinfo.FileName = preexe;
                                FileInfo fi = new FileInfo(preexe);
                                // The pre-executable runs from its own folder, so relative paths
                                // inside it resolve there rather than in the host's folder.
                                psinfo.WorkingDirectory = fi.DirectoryName;
                                psinfo.UseShellExecute = false;
                                psinfo.WindowStyle = ProcessWindowStyle.Hidden;
                                psinfo.CreateNoWindow = true;
                                // The "runas" verb is set only when IsInRole_Administrator is true
                                // and the OS major version is 6 or higher. The same condition is
                                // used for the main process below.
                                if (IsInRole_Administrator && System.Environment.OSVersion.Version.Major >= 6)
                                {
                                    psinfo.Verb = "runas";
                                }
                                Process pre_exe_p = Process.Start(psinfo);
                                // WaitForExit blocks this thread until the pre-executable ends, so
                                // the app itself is never started before PREEXE has finished.
                                pre_exe_p.WaitForExit();
                                pre_exe_p.Close();
                                Func.SystemLogger(LogStatus.INFO, Application.Current, "[ExecuteApp] end pre-execute " + preexe);
                            }
                        }
                        #endregion
                    }
                    // With the "Dark" resource set, UpdateXPL runs for every launch, including
                    // restores and launches whose validation was skipped.
                    if (AppExtendedResources == "Dark")
                    {
                        UpdateXPL(appId);
                    }

                    // Both variables are captured by the cleanup delegates below. Each cleanup
                    // sets them to null after disposing, so a second cleanup posted for the same
                    // launch finds nothing left to close.
                    DialogWindow loadingDialog = null;
                    System.Threading.Timer appLoadingTimer = null;
                    try
                    {
                        ThreadStart thdStartProcess = null;

                        {
                            try
                            {
                                // With doNotShowLoading, loadingDialog stays null and every
                                // cleanup step that touches it is skipped.
                                if (!doNotShowLoading)
                                {
                                    if (loadingWin == null)
                                    {

                                        //顯示戰情畫面
                                        loadingDialog = new DialogWindow(4, false, appName, "", setOwner);

                                        // The dialog carries appId and the executable path in Tag,
                                        // so handlers of the dialog can tell which launch it
                                        // belongs to.
                                        loadingDialog.appId = appId;
                                        loadingDialog.Tag = exeFileName;
                                        if (MainWindowPostfix == "4")
                                        {
                                            loadingDialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                                        }
                                        if (setOwner)
                                        {
                                            try
                                            {
                                                loadingDialog.Owner = Prop.MainWindow;
                                            }
                                            catch (Exception ex)
                                            {
                                                loadingDialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                                            }
                                        }
                                        // During a restore the loading dialog is created but never
                                        // shown, and no stop-button timer is started.
                                        if (!restoreOpenApp && loadingWin == null)
                                        {
                                            loadingDialog.Show();
                                            loadingDialog.Activate();
                                            var delaySecond = 5000;
                                            // This is a one-shot timer: after a 5000 ms due time,
                                            // and with period 0, ShowStopAppLoadingButton is
                                            // called once with the dialog as its state. Disposing
                                            // it before then cancels the call.
                                            appLoadingTimer = new System.Threading.Timer(ShowStopAppLoadingButton, loadingDialog, delaySecond, 0);
                                        }
                                    }
                                    else
                                    {
                                        // A caller-supplied dialog is reused as is. Because
                                        // loadingWin is non-null, none of the cleanup paths below
                                        // close it.
                                        loadingDialog = loadingWin;
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // A failure while preparing the loading dialog is logged and the
                                // launch continues without it.
                                Func.SystemLogger(LogStatus.FATAL, this, "[ExecuteApp] 1 " + ex.Message + Environment.NewLine + ex.StackTrace);
                            }
                            if (uid == "")
                            {
                                Guid guid = System.Guid.NewGuid();
                                // The "N" format gives 32 hex digits with no hyphens. The same uid
                                // is passed to the app and stored against its PID.
                                uid = guid.ToString("N");
                            }
                            ProcessStartInfo psinfo = new ProcessStartInfo();
                            FileInfo fi = new FileInfo(exeFileName);
                            psinfo.WorkingDirectory = fi.DirectoryName;
                            psinfo.FileName = exeFileName;
                            // TickDownloader receives a file argument instead of the usual launch
                            // line. Example: path "C:\t.dat" with loading shown gives
                            // "file|display C:\t.dat&1".
                            if (psinfo.FileName.Contains("TickDownloader.exe"))
                            {
                                int showLoding = 1;
                                if (doNotShowLoading)
                                {
                                    showLoding = 0;
                                }
                                psinfo.Arguments = "file|display " + tick_download_file_path + "&" + showLoding;
                                Func.SystemLogger(LogStatus.INFO, this, "TickDownloader.exe Arguments=" + psinfo.Arguments);
                            }
                            else
                            {

                                // The flag is 1 for an ordinary launch and 0 when a layout entry
                                // is restoring the app.
                                int startFromLauncher = 1;
                                if (app != null)
                                {
                                    startFromLauncher = 0;
                                }
                                var tcoresystemname = Func.GetAppGlobalPermanentData("TCSystemName", "", false);
                                // Argument shape: "<system>
                                // <appId>,<serviceKeyInfo>,<culture>,<login_id>,<flag> <uid>
                                // <layout>". System is Prop.AppID when DebugMode.txt exists in the
                                // root, else TCSystemName. An empty layout becomes "_". Example:
                                // "SYS A01,K9,zh-TW,u1,1 abc _".
                                psinfo.Arguments = (File.Exists(Prop.AppRootPath + "DebugMode.txt") ? Prop.AppID : tcoresystemname) + " " + appId + "," + serviceKeyInfo + "," + Prop.AppCulture + "," + login_id + "," + startFromLauncher + " " + uid + " " + (layout_name == "" ? "_" : layout_name);//加login_id為了要產生TCore系統log
                                if (exec_param != "")
                                {
                                    // Extra parameters follow after a single space, so their own
                                    // spaces split into further arguments for the app.
                                    psinfo.Arguments = psinfo.Arguments + " " + exec_param;
                                }
                            }
                            Process eprocess = null;
                            if (registerTCore)
                            {
                                // ExecTCoreBatch runs before the app starts; with registerTCore
                                // false it is skipped entirely.
                                ExecTCoreBatch();
                            }
                            FileInfo fipsinfo = new FileInfo(exeFileName);
                            // The extension check is case-insensitive through ToUpper. A non-empty
                            // APPURL routes even an .exe into the web branch.
                            if (fipsinfo.Extension.ToUpper() == ".URL" || layoutUrl != "")
                            {
                                if (Func.GetAppGlobalPermanentData("EnableWebSocket", "0") == "1")
                                {
                                    // url=1 表示使用外部瀏覽器開啟網頁(不用chrome開啟)
                                    if (isWebApp == "1")
                                    {
                                        try
                                        {
                                            var url = "";
                                            System.IO.StreamReader sr = new System.IO.StreamReader(exeFileName);
                                            string line = null;
                                            while ((line = sr.ReadLine()) != null)
                                            {
                                                if (line.ToUpper().StartsWith("URL="))
                                                {
                                                    url = (line.Substring(4));
                                                    break;
                                                }
                                            }
                                            sr.Close();
                                            if (!url.EndsWith("/")){
                                                url = url + "/";
                                            }
                                            // The key request is a form POST of USER and PSWD;
                                            // PSWD is the value held in Common.pwd_md5, not a
                                            // plain password.
                                            var goodUrl = url + "ts-web/ts-web/algo-key.jsp";
                                            HttpWebRequest wr = (HttpWebRequest)WebRequest.Create(goodUrl);
                                            wr.Method = "POST";
                                            wr.KeepAlive = false;
                                            wr.ServicePoint.Expect100Continue = false;
                                            wr.ContentType = "text/plain";
                                            string responseFromServer = null;
                                            //建構將用來請求輸出的字串
                                            var parameters = System.Uri.EscapeUriString("USER") + "=" + System.Uri.EscapeUriString(login_id) + "&" + System.Uri.EscapeUriString("PSWD") + "=" + System.Uri.EscapeUriString(Common.pwd_md5);
                                            //字串轉陣列
                                            var bs = Encoding.UTF8.GetBytes(parameters);
                                            // This second ContentType assignment replaces the
                                            // "text/plain" set above, so the body is sent as
                                            // form-urlencoded.
                                            wr.ContentType = "application/x-www-form-urlencoded";
                                            // ContentLength must be set to the byte count before
                                            // GetRequestStream; here it is the UTF-8 length of the
                                            // encoded parameter string.
                                            wr.ContentLength = bs.Length;
                                            using (Stream reqStream = wr.GetRequestStream())
                                            {
                                                reqStream.Write(bs, 0, bs.Length);
                                            }
                                            using (WebResponse response = wr.GetResponse())
                                            {                                                     
                                                StreamReader reader = new StreamReader(response.GetResponseStream());                                                     
                                                responseFromServer = reader.ReadToEnd();                                                     
                                                sr.Close();                                                     
                                                Func.SystemLogger(LogStatus.INFO, this, "[ExecuteApp] algo-key response received");                                                     
                                                // The reply is parsed as JSON and read as an object.
                                                // Only its "ALGO-X3-KEY" property is used; a reply
                                                // without it is logged and nothing is opened.
                                                object objStr = JsonConvert.DeserializeObject(responseFromServer);                                                     
                                                if (objStr != null)                                                     
                                                {                                                         
                                                    var okoStr = objStr as JObject;                                                         
                                                    if (okoStr["ALGO-X3-KEY"] != null)                                                         
                                                    {                                                             
                                                        var key = okoStr["ALGO-X3-KEY"].ToString();                                                             
                                                        url = url + "ts-web/#c=" + login_id + "&e=" + key;                                                             
                                                        try                                                             
                                                        {                                                                 
                                                            // The URL is opened through the shell's default
                                                            // handler; if that throws, it is retried by starting
                                                            // the "iexplore" executable.
                                                            Process.Start(new ProcessStartInfo(url));                                                                 
                                                        }                                                             
                                                        catch (Exception ex) 
                                                        {                                                                 
                                                            //if we can start with a specific browser 
                                                            Process.Start("iexplore", url); 
                                                        }                                                         
                                                    }                                                         
                                                    else                                                         
                                                    {                                                             
                                                        Func.SystemLogger(LogStatus.INFO, this, "ALGO-X3-KEY not exist!!");                                                         
                                                    }                                                     
                                                }                                                 
                                            }
                                        }
                                        catch (System.ComponentModel.Win32Exception ex)
                                        {
                                            // Win32 start failures in mode "1" are logged with
                                            // their native code and cleaned up. No redownload is
                                            // scheduled, because the app's files are not at fault
                                            // here.
                                            Func.SystemLogger(LogStatus.FATAL, Application.Current, "(" + ex.NativeErrorCode + ") " + ex.Message + Environment.NewLine + ex.StackTrace);
                                            if (loadingWin == null)
                                            {
                                                GrayWindow(false);
                                                if (appLoadingTimer != null)
                                                {
                                                    appLoadingTimer.Dispose();
                                                    appLoadingTimer = null;
                                                }
                                                if (loadingDialog != null)
                                                {
                                                    loadingDialog.Close();
                                                    loadingDialog = null;
                                                }
                                                if (appId != "")
                                                {
                                                    Func.SendMessage(this, Define.MessageType.UESR, null, "EnableAppListItem" + appId);
                                                }
                                            }
                                            return;
                                        }
                                        catch (Exception ex)
                                        {
                                            // Any other failure in the key request, such as a
                                            // network or parse error, gets the same cleanup and
                                            // return.
                                            Func.SystemLogger(LogStatus.FATAL, this, "[ExecuteApp] url=1 " + ex.Message + Environment.NewLine + ex.StackTrace);
                                            if (loadingWin == null)
                                            {
                                                GrayWindow(false);
                                                if (appLoadingTimer != null)
                                                {
                                                    appLoadingTimer.Dispose();
                                                    appLoadingTimer = null;
                                                }
                                                if (loadingDialog != null)
                                                {
                                                    loadingDialog.Close();
                                                    loadingDialog = null;
                                                }
                                                if (appId != "")
                                                {
                                                    Func.SendMessage(this, Define.MessageType.UESR, null, "EnableAppListItem" + appId);
                                                }
                                            }
                                            return;
                                        }
                                    } // url=2 表示使用外部瀏覽器開啟網頁(用chrome開啟)
                                    else if (isWebApp == "2")
                                    {
                                        try
                                        {
                                            var url = "";
                                            // Mode "2" reads its URL file from the app folder.
                                            // Example: appId "A01", APPDIR "web" and APPURL
                                            // "s.url" give AppRootPath + "AppFiles\A01\web\s.url".
                                            string cep = I4Framework.Prop.AppRootPath + "AppFiles\\" + appId + "\\" + appChromeUrl + "\\" + layoutUrl;
                                            if (File.Exists(cep))
                                            {
                                                StreamReader sr = new StreamReader(cep);
                                                string line = null;
                                                while ((line = sr.ReadLine()) != null)
                                                {
                                                    if (line.ToUpper().StartsWith("URL="))
                                                    {
                                                        url = (line.Substring(4));
                                                        break;
                                                    }
                                                }
                                                sr.Close();
                                                //8.2 搭配外部瀏覽器，傳遞C與E參數讓網頁身分驗證通過
                                                if (url.Contains("?"))
                                                {
                                                    url = url + "&";
                                                }
                                                // When CEFInitResult is true, exeFileName itself is
                                                // started hidden with the URL and credentials as
                                                // arguments. This replaces the launch line built
                                                // earlier, and because eprocess is set, the
                                                // window-wait thread runs for it.
                                                if (CEFInitResult)
                                                {
                                                    var tcoresystemname = Func.GetAppGlobalPermanentData("TCSystemName", "", false);
                                                    // Argument shape: "<system> <url> <login_id>
                                                    // <encrypted password>". The system value follows
                                                    // the same DebugMode.txt rule as the native launch
                                                    // line.
                                                    psinfo.Arguments = (File.Exists(Prop.AppRootPath + "DebugMode.txt") ? Prop.AppID : tcoresystemname) + " " + url + " " + login_id + " " + Common.pwd_md5_encrypt;
                                                    psinfo.UseShellExecute = false;
                                                    psinfo.WindowStyle = ProcessWindowStyle.Hidden;
                                                    psinfo.CreateNoWindow = true;
                                                    if (IsInRole_Administrator && System.Environment.OSVersion.Version.Major >= 6)
                                                    {
                                                        psinfo.Verb = "runas";
                                                    }
                                                    eprocess = Process.Start(psinfo);
                                                }
                                                else
                                                {
                                                    try
                                                    {
                                                        Process.Start(new ProcessStartInfo(url));
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        //if we can start with a specific browser
                                                        Process.Start("iexplore", url);
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // A missing URL file ends the launch quietly, with
                                                // cleanup but no message or redownload.
                                                if (loadingWin == null)
                                                {
                                                    GrayWindow(false);
                                                    if (appLoadingTimer != null)
                                                    {
                                                        appLoadingTimer.Dispose();
                                                        appLoadingTimer = null;
                                                    }
                                                    if (loadingDialog != null)
                                                    {
                                                        loadingDialog.Close();
                                                        loadingDialog = null;
                                                    }
                                                    if (appId != "")
                                                    {
                                                        Func.SendMessage(this, Define.MessageType.UESR, null, "EnableAppListItem" + appId);
                                                    }
                                                }
                                                return;
                                            }
                                        }
                                        catch (System.ComponentModel.Win32Exception ex)
                                        {
                                            // Start failures in mode "2" get the same logging and
                                            // cleanup as in mode "1", again without a redownload.
                                            Func.SystemLogger(LogStatus.FATAL, Application.Current, "(" + ex.NativeErrorCode + ") " + ex.Message + Environment.NewLine + ex.StackTrace);
                                            if (loadingWin == null)
                                            {
                                                GrayWindow(false);
                                                if (appLoadingTimer != null)
                                                {
                                                    appLoadingTimer.Dispose();
                                                    appLoadingTimer = null;
                                                }
                                                if (loadingDialog != null)
                                                {
                                                    loadingDialog.Close();
                                                    loadingDialog = null;
                                                }
                                                if (appId != "")
                                                {
                                                    Func.SendMessage(this, Define.MessageType.UESR, null, "EnableAppListItem" + appId);
                                                }
                                            }
                                            return;
                                        }
                                        catch (Exception ex)
                                        {
                                            Func.SystemLogger(LogStatus.FATAL, this, "[ExecuteApp] url=1 " + ex.Message + Environment.NewLine + ex.StackTrace);
                                            if (loadingWin == null)
                                            {
                                                GrayWindow(false);
                                                if (appLoadingTimer != null)
                                                {
                                                    appLoadingTimer.Dispose();
                                                    appLoadingTimer = null;
                                                }
                                                if (loadingDialog != null)
                                                {
                                                    loadingDialog.Close();
                                                    loadingDialog = null;
                                                }
                                                if (appId != "")
                                                {
                                                    Func.SendMessage(this, Define.MessageType.UESR, null, "EnableAppListItem" + appId);
                                                }
                                            }
                                            return;
                                        }
                                    }
                                    else
                                    {
                                        // Any other mode value starts psinfo with the launch line
                                        // built above and does not track the process. Cleanup
                                        // follows immediately instead of waiting for a window.
                                        Process.Start(psinfo);
                                        if (loadingWin == null)
                                        {
                                            GrayWindow(false);
                                            if (appLoadingTimer != null)
                                            {
                                                appLoadingTimer.Dispose();
                                                appLoadingTimer = null;
                                            }
                                            if (loadingDialog != null)
                                            {
                                                loadingDialog.Close();
                                                loadingDialog = null;
                                            }
                                            if (appId != "")
                                            {
                                                Func.SendMessage(this, Define.MessageType.UESR, null, "EnableAppListItem" + appId);
                                            }
                                        }
                                        return;
                                    }
                                }
                                else
                                {
                                    // With EnableWebSocket not "1", the file is started as built
                                    // and tracking ends here, the same as the previous branch.
                                    Process.Start(psinfo);
                                    if (loadingWin == null)
                                    {
                                        GrayWindow(false);
                                        if (appLoadingTimer != null)
                                        {
                                            appLoadingTimer.Dispose();
                                            appLoadingTimer = null;
                                        }
                                        if (loadingDialog != null)
                                        {
                                            loadingDialog.Close();
                                            loadingDialog = null;
                                        }
                                        if (appId != "")
                                        {
                                            Func.SendMessage(this, Define.MessageType.UESR, null, "EnableAppListItem" + appId);
                                        }
                                    }
                                    return;
                                }
                            }
                            else
                            {
                                // A native app gets hidden-window start settings. An app that
                                // creates its own main window still shows it; the window-wait
                                // below looks for that window.
                                psinfo.UseShellExecute = false;
                                psinfo.WindowStyle = ProcessWindowStyle.Hidden;
                                psinfo.CreateNoWindow = true;
                                if (IsInRole_Administrator && System.Environment.OSVersion.Version.Major >= 6)
                                {
                                    psinfo.Verb = "runas";
                                }
                                eprocess = Process.Start(psinfo);
                                // EnableRaisingEvents must be true before the Exited event fires,
                                // so eprocess_Exited is notified when the app ends.
                                eprocess.EnableRaisingEvents = true;
                                eprocess.Exited += eprocess_Exited;
                            }
                            // eprocess is null after the web routes that started nothing
                            // trackable. The shared cleanup runs and the method returns.
                            if (eprocess == null)
                            {
                                if (loadingWin == null)
                                {
                                    GrayWindow(false);
                                    if (appLoadingTimer != null)
                                    {
                                        appLoadingTimer.Dispose();
                                        appLoadingTimer = null;
                                    }
                                    if (loadingDialog != null)
                                    {
                                        loadingDialog.Close();
                                        loadingDialog = null;
                                    }
                                    if (appId != "")
                                    {
                                        Func.SendMessage(this, Define.MessageType.UESR, null, "EnableAppListItem" + appId);
                                    }
                                }
                                return;
                            }
                            hash_waitToExec_app.Remove(appId);
                            //紀錄程序的PID跟UID
                            hash_pid_uid[eprocess.Id] = uid;
                            // The worker thread below writes hwnd and reassigns eprocess, because
                            // the anonymous method captures both as shared variables.
                            IntPtr hwnd = IntPtr.Zero;
                            //目前的thread會卡在等待eprocess結束後才會往下走，但是這就會變成卡主畫面，所以UI的更動需要增加thread
                            try
                            {
                                if (thdStartProcess == null)
                                {
                                    // The delegate runs on a separate thread. Every UI change it
                                    // makes is posted back through this.Dispatcher, so the window
                                    // search and its sleeps never block the host UI.
                                    thdStartProcess = delegate
                                    {
                                        try
                                        {
                                            //把split.exe這隻app剔除，excel2pdf
                                            if (!psinfo.FileName.Contains("TickDownloader.exe"))
                                            {
                                                //restore Window Size Position
                                                MyProcess2 p = new MyProcess2();
                                                // FindWindowsHandle is asked for a window owned by
                                                // the new PID; IntPtr.Zero means none was found yet.
                                                hwnd = p.FindWindowsHandle(eprocess.Id);
                                                // A program that shows no window in this time, such
                                                // as a tray or background tool, is left running
                                                // and the wait ends.
                                                DateTime waitUntil = DateTime.Now.AddSeconds(30);
                                                // Polling sleeps 100 ms per round until a handle
                                                // appears or 30 s pass, which is at most about 300
                                                // rounds.
                                                while (hwnd == IntPtr.Zero && DateTime.Now < waitUntil)
                                                {
                                                    try
                                                    {//EX:csv檔案無法百分之百保證會有主視窗被EXCEL程式開啟
                                                        Thread.Sleep(100);
                                                        eprocess.Refresh();
                                                        // GetProcessById throws once the process has exited.
                                                        // The catch then breaks out and the code goes on
                                                        // with whatever handle it has.
                                                        eprocess = Process.GetProcessById(eprocess.Id);
                                                        hwnd = p.FindWindowsHandle(eprocess.Id);
                                                    }
                                                    catch (System.Exception ex)
                                                    {
                                                        break;
                                                    }
                                                }

                                                // As soon as the wait ends, the gray state is
                                                // cleared at Send priority, before the window is
                                                // raised and before the loading dialog closes.
                                                this.Dispatcher.BeginInvoke(DispatcherPriority.Send, thdBeginInvokeClose = delegate
                                                {
                                                    try
                                                    {
                                                        if (loadingWin == null)
                                                        {
                                                            GrayWindow(false);
                                                        }
                                                    }
                                                    catch (System.Exception ex)
                                                    {
                                                        Func.SystemLogger(LogStatus.FATAL, this, "[ExecuteApp] 3-1 " + ex.Message + Environment.NewLine + ex.StackTrace);
                                                    }
                                                });
                                                try
                                                {
                                                    //還沒解決尚未開啟就送到背景執行的問題
                                                    if (hwnd != IntPtr.Zero)
                                                    {
                                                        // A synthetic key event is sent before the window is
                                                        // raised. Show command 5 is the Win32 SW_SHOW value,
                                                        // and SetForegroundWindow then brings the window to
                                                        // the front.
                                                        keybd_event(0, 0, 0, 0);
                                                        Win32.ShowWindow(hwnd, 5);
                                                        Win32.SetForegroundWindow(hwnd);
                                                        // Placement is restored only for layout launches.
                                                        // showCmd comes from the saved status, and the
                                                        // normal rectangle comes from the saved x, y, width
                                                        // and height.
                                                        if (app != null)
                                                        {
                                                            Func.SystemLogger(LogStatus.INFO, this, "............restore layout size & position");
                                                            Func.SystemLogger(LogStatus.INFO, this, "............X = " + app.x);
                                                            Func.SystemLogger(LogStatus.INFO, this, "............Y = " + app.y);
                                                            Func.SystemLogger(LogStatus.INFO, this, "............Width = " + app.width);
                                                            Func.SystemLogger(LogStatus.INFO, this, "............Height = " + app.height);
                                                            WINDOWPLACEMENT wp = new WINDOWPLACEMENT();
                                                            // The length field is set to the size of the struct
                                                            // before the call, as the Win32 WINDOWPLACEMENT
                                                            // structure requires.
                                                            wp.length = Marshal.SizeOf(typeof(WINDOWPLACEMENT));
                                                            wp.showCmd = app.status;
                                                            wp.rcNormalPosition.X = app.x;
                                                            wp.rcNormalPosition.Y = app.y;
                                                            wp.rcNormalPosition.Width = app.width;
                                                            wp.rcNormalPosition.Height = app.height;
                                                            SetWindowPlacement(hwnd, ref wp);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        //Splash中、 Fimeware與部份Office畫面無法使用FindWindowsHandle，先使用第二種方法
                                                        Process[] processLists = Process.GetProcesses();
                                                        // This is the fallback when no handle was found:
                                                        // every process is scanned and the first one whose
                                                        // main module path equals exeFileName exactly is
                                                        // shown and raised.
                                                        foreach (Process process in processLists)
                                                        {
                                                            try
                                                            {
                                                                // Reading MainModule throws for processes this one
                                                                // cannot inspect. The empty catch skips those
                                                                // processes and the scan continues.
                                                                if (process.MainModule.FileName == exeFileName)
                                                                {
                                                                    keybd_event(0, 0, 0, 0);
                                                                    Win32.ShowWindow(p.FindWindowsHandle(process.Id), 5);
                                                                    Win32.SetForegroundWindow(p.FindWindowsHandle(process.Id));
                                                                    break;
                                                                }
                                                            }
                                                            catch (Exception ex)
                                                            {
                                                            }
                                                        }
                                                    }
                                                }
                                                catch (System.Exception ex)
                                                {
                                                    // Errors while raising or placing the window are
                                                    // logged; the finally below still schedules the
                                                    // loading cleanup.
                                                    Func.SystemLogger(LogStatus.FATAL, this, "[ExecuteApp] 3-2 " + ex.Message + Environment.NewLine + ex.StackTrace);
                                                }
                                                finally
                                                {
                                                    //再透過這個開啟關閉網頁無法關閉Dialog
                                                    if (!restoreOpenApp)
                                                    {
                                                        // For fresh launches the loading cleanup is posted
                                                        // here. The outer finally posts it again, and by
                                                        // then the nulled timer and dialog make the second
                                                        // pass skip them.
                                                        this.Dispatcher.BeginInvoke(DispatcherPriority.Send, thdBeginInvoke2 = delegate
                                                        {
                                                            try
                                                            {
                                                                if (loadingWin == null)
                                                                {
                                                                    //關戰情畫面
                                                                    if (appLoadingTimer != null)
                                                                    {
                                                                        appLoadingTimer.Dispose();
                                                                        appLoadingTimer = null;
                                                                    }
                                                                    if (loadingDialog != null)
                                                                    {
                                                                        loadingDialog.Close();
                                                                        loadingDialog = null;
                                                                    }
                                                                    if (appId != "")
                                                                    {
                                                                        Func.SendMessage(this, Define.MessageType.UESR, null, "EnableAppListItem" + appId);
                                                                    }
                                                                }
                                                            }
                                                            catch (System.Exception ex)
                                                            {
                                                                Func.SystemLogger(LogStatus.FATAL, this, "[ExecuteApp] 3-3 " + ex.Message + Environment.NewLine + ex.StackTrace);
                                                            }
                                                        });
                                                    }
                                                }
                                            }
                                        }
                                        catch (System.Exception ex)
                                        {
                                            // Any failure in the worker, including one in the
                                            // TickDownloader case, is only logged.
                                            Func.SystemLogger(LogStatus.FATAL, this, "[ExecuteApp] 4 " + ex.Message + Environment.NewLine + ex.StackTrace);
                                        }
                                        finally
                                        {
                                            // This outer finally runs for every worker outcome,
                                            // including TickDownloader and restores, whenever the
                                            // caller did not supply loadingWin.
                                            if (loadingWin == null)
                                            {
                                                this.Dispatcher.BeginInvoke(DispatcherPriority.Send, thdBeginInvoke2 = delegate
                                                {
                                                    GrayWindow(false);
                                                    //關戰情畫面
                                                    if (appLoadingTimer != null)
                                                    {
                                                        appLoadingTimer.Dispose();
                                                        appLoadingTimer = null;
                                                    }
                                                    if (loadingDialog != null)
                                                    {
                                                        loadingDialog.Close();
                                                        loadingDialog = null;
                                                    }
                                                    if (appId != "")
                                                    {
                                                        Func.SendMessage(this, Define.MessageType.UESR, null, "EnableAppListItem" + appId);
                                                    }
                                                });
                                            }
                                        }
                                    };
                                }
                                // A new MTA thread is started for each launch; this method returns
                                // without waiting for it.
                                Thread thd_startProcess = new Thread(thdStartProcess);
                                thd_startProcess.SetApartmentState(ApartmentState.MTA);
                                thd_startProcess.Start();
                            }
                            catch (Exception ex)
                            {
                                // If the worker cannot be started, the loading UI is cleared on
                                // the dispatcher and the app is queued for redownload.
                                Func.SystemLogger(LogStatus.FATAL, this, "[ExecuteApp] 5 " + ex.Message + Environment.NewLine + ex.StackTrace);
                                ThreadStart thdBeginInvoke = null;
                                this.Dispatcher.BeginInvoke(DispatcherPriority.Send, thdBeginInvoke = delegate
                                {
                                    if (loadingWin == null)
                                    {
                                        GrayWindow(false);
                                        //關戰情畫面
                                        if (appLoadingTimer != null)
                                        {
                                            appLoadingTimer.Dispose();
                                            appLoadingTimer = null;
                                        }
                                        if (loadingDialog != null)
                                        {
                                            loadingDialog.Close();
                                            loadingDialog = null;
                                        }
                                        if (appId != "")
                                        {
                                            Func.SendMessage(this, Define.MessageType.UESR, null, "EnableAppListItem" + appId);//abe架構會啟動app後，app啟動失敗，會導致整個paas不正常#spec20170630
                                        }
                                    }
                                }
                                );
                                ReDownloadErrorApp(appId);
                            }
                        }
                    }
                    catch (System.ComponentModel.Win32Exception ex)
                    {
                        // Win32 start failures from the native or direct launches are logged with
                        // their native code. The cleanup is posted to the dispatcher.
                        Func.SystemLogger(LogStatus.FATAL, Application.Current, "(" + ex.NativeErrorCode + ") " + ex.Message + Environment.NewLine + ex.StackTrace);
                        this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(delegate
                        {
                            if (loadingWin == null)
                            {
                                GrayWindow(false);
                                //關戰情畫面
                                if (appLoadingTimer != null)
                                {
                                    appLoadingTimer.Dispose();
                                    appLoadingTimer = null;
                                }
                                if (loadingDialog != null)
                                {
                                    loadingDialog.Close();
                                    loadingDialog = null;
                                }
                                if (appId != "")
                                {
                                    Func.SendMessage(this, Define.MessageType.UESR, null, "EnableAppListItem" + appId);
                                }
                            }
                            // Native error 740 is the Windows code for an operation that requires
                            // elevation. Its message is shown to the user instead of the app being
                            // redownloaded.
                            if (ex.NativeErrorCode == 740)
                            {
                                System.Windows.MessageBox.Show(ex.Message, appName, MessageBoxButton.OK);
                            }
                        }));
                        // Every other Win32 error code is treated as a broken install and triggers
                        // ReDownloadErrorApp.
                        if (ex.NativeErrorCode != 740)
                        {
                            ReDownloadErrorApp(appId);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any other exception during launch gets the same cleanup and a
                        // redownload, matching the thread-start failure path.
                        Func.SystemLogger(LogStatus.FATAL, this, "[ExecuteApp] 6 " + ex.Message + Environment.NewLine + ex.StackTrace);
                        ThreadStart thdBeginInvoke = null;
                        this.Dispatcher.BeginInvoke(DispatcherPriority.Send, thdBeginInvoke = delegate
                        {
                            if (loadingWin == null)
                            {
                                GrayWindow(false);
                                //關戰情畫面
                                if (appLoadingTimer != null)
                                {
                                    appLoadingTimer.Dispose();
                                    appLoadingTimer = null;
                                }
                                if (loadingDialog != null)
                                {
                                    loadingDialog.Close();
                                    loadingDialog = null;
                                }
                                if (appId != "")
                                {
                                    Func.SendMessage(this, Define.MessageType.UESR, null, "EnableAppListItem" + appId);//abe架構會啟動app後，app啟動失敗，會導致整個paas不正常#spec20170630
                                }
                            }
                        }
                        );
                        ReDownloadErrorApp(appId);
                    }
                }
            }
            catch (System.ComponentModel.Win32Exception ex)
            {
                // Errors reaching these outermost catches are only logged; no loading dialog,
                // timer or gray state is cleared here.
                Func.SystemLogger(LogStatus.FATAL, Application.Current, "(" + ex.NativeErrorCode + ") " + ex.Message + Environment.NewLine + ex.StackTrace);
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.FATAL, this, "[ExecuteApp] 7 " + ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }
    }
}
