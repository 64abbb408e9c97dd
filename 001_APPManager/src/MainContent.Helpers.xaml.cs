/*
 * Reacts when launched app processes exit, keeps the app list views in line with which apps have
 * an AppInfo.xml under AppFilesPath, logs and pops up system tray messages, switches the tray
 * icon, and handles file chores: rotating the message log, unpacking archives with 7z.exe, pruning
 * workspace folders, copying directory trees and deleting matching files. These methods share the
 * app-id maps alertAppid, which holds the version last alerted for each app, and hash_update_app,
 * which holds pending update versions; UpdateAppList and ShowSystemTrayMessage write to them and
 * ChangeSystemTrayIcon reads them. UI work is queued through Dispatcher.BeginInvoke. NewAppManager
 * selects one of three list layouts ("1", "2", anything else), and MainWindowPostfix "4" changes
 * dialog placement and adds a second management panel. UnZip and its stderr handler talk only
 * through the static error_flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Diagnostics;
using System.Windows;
using System.Windows.Threading;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Text;
using System.Drawing;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Security.Cryptography;
using System.Windows.Interop;
using Microsoft.Win32;
using CefSharp.Wpf;
using APPManager.Console;
using APPManager.Console.Softles;
using APPManager.Console.AppPortal;
using APPManager.Download;
using APPManager.Utility;
using I4Framework;
using ALMsprWin32;
using static I4Framework.Define;
using System.Windows.Controls.Primitives;

namespace APPManager
{
    /// <summary>
    /// MainContent.xaml 的互動邏輯
    /// </summary>
    public partial class MainContent : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Handles Exited for a launched app process: it recovers the app id from the launch
        /// arguments, sorts the exit code into silent or error, and on error queues a crash alert
        /// followed by an error report dialog on the UI thread. It then restarts the auto-update
        /// timer, forgets the process id and detaches itself.
        /// </summary>
        private void eprocess_Exited(object sender, EventArgs e)
        {
            // Any sender that is not a Process is ignored.
            Process eprocess = sender as Process;

            if (eprocess != null)
            {
                try
                {
                    ProcessStartInfo procInfo = eprocess.StartInfo;

                    string appid = "";
                    // The app id is the second space-separated argument, cut at its first comma.
                    // For example, arguments "run 1234,extra" give appid "1234". With fewer than
                    // two tokens appid stays "", and then no error report is shown and the timer
                    // is not reset.
                    string[] arg_Arr = procInfo.Arguments.Split(' ');
                    if (arg_Arr.Length > 1)
                    {
                        string[] appid_Arr = arg_Arr[1].Split(',');
                        appid = appid_Arr[0];
                    }

                    Func.SystemLogger(LogStatus.DEBUG, this, new string[] { "[eprocess_Exited] ExitCode=" + eprocess.ExitCode + " appid=" + appid });

                    bool ishow_error = false;
                    String errorMsg = "";

                    // Only this one exit code gets a localized "APP launch failed" text with the
                    // code appended; every other error leaves errorMsg empty.
                    if (eprocess.ExitCode == -1073741515)
                    {
                        ishow_error = true;
                        errorMsg = (Func.GetResource("APPM.k955", "APP launch failed")).ToString() + " (" + eprocess.ExitCode + ")";
                    }
                    else if (eprocess.ExitCode == 0 || eprocess.ExitCode == -1 || eprocess.ExitCode < -100 || eprocess.ExitCode == 255)
                    {
                        // Exit codes 0, -1 and 255, and anything below -100 (for example -200),
                        // count as normal ends and show nothing.
                        ishow_error = false;
                    }
                    else
                    {
                        // All remaining codes show the dialogs, for example 1, 3 or -50, but with
                        // an empty errorMsg.
                        ishow_error = true;
                    }

                    if (ishow_error)
                    {
                        // Exited is normally raised on a thread-pool thread, so the dialogs are
                        // built through the Dispatcher at Background priority.
                        this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new ThreadStart(() =>
                        {
                            // ShowDialog blocks, so the error report below appears only after the
                            // crash alert is closed.
                            ShowCrashOrderAlertMessage();

                            try
                            {
                                try
                                {
                                    Func.SystemLogger(LogStatus.DEBUG, this, new string[] { "[eprocess_Exited] App error " + appid });
                                }
                                catch (Exception msgEx)
                                {
                                    Func.SystemLogger(LogStatus.ERROR, this, new string[] { msgEx.Message + Environment.NewLine + msgEx.StackTrace });
                                }
                            }
                            finally
                            {
                                // Because this sits in finally, the report dialog still opens if
                                // the logging above throws, as long as an app id was parsed.
                                if (appid != "")
                                {
                                    DialogWindow_ErrorReport inputBox = new DialogWindow_ErrorReport(1, appid, errorMsg);
                                    try
                                    {
                                        // If setting Owner fails, the catch centers the dialog on
                                        // screen instead. With MainWindowPostfix "4" it is
                                        // centered even when the owner is set.
                                        inputBox.Owner = System.Windows.Application.Current.MainWindow;
                                        if (MainWindowPostfix == "4")
                                        {
                                            inputBox.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
                                        }
                                    }
                                    catch (Exception)
                                    {
                                        inputBox.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
                                    }
                                    inputBox.ShowDialog();
                                }
                            }
                        }));
                    }
                    // This runs right away for any exit with a parsed app id, whether or not an
                    // error was shown, because the dialogs above are only queued.
                    if (appid != "")
                    {
                        SetAutoUpdateTimer();
                    }
                }
                catch (Exception) { }

                //Process exit
                if (hash_pid_uid.ContainsKey(eprocess.Id))
                {
                    // This cleanup sits outside the try, so the pid entry is removed even when
                    // reading the arguments or the exit code threw.
                    hash_pid_uid.Remove(eprocess.Id);
                }
                // Detaching the handler drops this control's reference from the finished process
                // object.
                eprocess.Exited -= new EventHandler(eprocess_Exited);
            }
        }

        /// <summary>
        /// Grays the main window, shows DialogWindow type 37 modally and on top, then removes the
        /// gray. Exceptions from building or showing the dialog are logged, and GrayWindow(false)
        /// still runs after them.
        /// </summary>
        private static void ShowCrashOrderAlertMessage()
        {
            GrayWindow(true);
            try
            {
                DialogWindow inputBox = new DialogWindow(37, true, "", "", true);
                try
                {
                    inputBox.Owner = System.Windows.Application.Current.MainWindow;
                    if (MainWindowPostfix == "4")
                    {
                        inputBox.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
                    }
                }
                catch (Exception)
                {
                    inputBox.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
                }
                // Topmost keeps the alert above other windows while it is shown modally.
                inputBox.Topmost = true;
                inputBox.ShowDialog();
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.ERROR, System.Windows.Application.Current, new string[] { ex.Message + Environment.NewLine + ex.StackTrace });
            }
            GrayWindow(false);
        }

        /// <summary>
        /// Queued on the UI thread, this brings the list views in line with the disk: an app counts
        /// as installed when AppFilesPath + appId + "\AppInfo.xml" exists. For example,
        /// AppFilesPath "C:\Apps\" and id "A1" give "C:\Apps\A1\AppInfo.xml", so AppFilesPath must
        /// end with a separator. Any exception ends the whole refresh and is logged.
        /// </summary>
        public void UpdateAppList()
        {
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() =>
            {
                try
                {
                    if (NewAppManager == "1")
                    {
                        // ToList takes a snapshot, so the loop is not affected if
                        // RemoveAppListItem changes list_appListItemBig.
                        foreach (AppListItemBig item in list_appListItemBig.Cast<AppListItemBig>().ToList())
                        {
                            if (!File.Exists(AppFilesPath + item.appId + "\\AppInfo.xml"))
                            {
                                AppList2.self.RemoveAppListItem(item.appId);
                            }
                        }

                    }
                    else if (NewAppManager == "2")
                    {
                        // In layout "2" the items stay in the list and are switched back to a
                        // not-installed look: install button shown, coming-soon hidden, star
                        // disabled with the plain favorite image.
                        foreach (AppListItemBig2 item in list_appListItemBig2.Cast<AppListItemBig2>().ToList())
                        {
                            if (!File.Exists(AppFilesPath + item.appId + "\\AppInfo.xml"))
                            {
                                item.btn_install.Visibility = Visibility.Visible;
                                item.btn_comingSoon.Visibility = Visibility.Collapsed;
                                item.image_star.IsEnabled = false;
                                item.image_star.Source = Func.GetImageFromFile(this, Prop.AppDictionariesRPath + "Images/favorite.png", System.Drawing.Imaging.ImageFormat.Png, true);

                                // The first small item with the same app id is removed from
                                // AppManagement, unless its cancel button is visible, in which
                                // case it is kept.
                                foreach (AppListItemSmall itemSmall in AppManagement.self.stackPanel.Children.Cast<AppListItemSmall>().ToList())
                                {
                                    if (itemSmall.appId == item.appId && itemSmall.btn_cancel.Visibility != Visibility.Visible)
                                    {
                                        AppManagement.self.RemoveItem(itemSmall);
                                        break;
                                    }
                                }
                                // With MainWindowPostfix "4", the matching item in AppManagement2
                                // is removed in the same way, and the app's menu entry is dropped
                                // along with it.
                                if (MainWindowPostfix == "4")
                                {
                                    foreach (AppListItemSmall2 itemSmall in AppManagement2.self.stackPanel.Children.Cast<AppListItemSmall2>().ToList())
                                    {
                                        if (itemSmall.appId == item.appId && itemSmall.btn_cancel.Visibility != Visibility.Visible)
                                        {
                                            AppManagement2.self.RemoveItem(itemSmall);
                                            self.RemoveAppMenuItem(item.appId);
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // In the default layout, stackPanel1 and stackPanel2 each hold category
                        // headers with app items after them. Items in stackPanel1 that lack a
                        // readable AppInfo move to stackPanel2, and items in stackPanel2 that have
                        // one move back. They are first collected into lists, because changing
                        // Children while enumerating it throws.
                        List<AppListItem> list = new List<AppListItem>();

                        foreach (Object obj in AppList.self.stackPanel1.Children)
                        {
                            AppListItem item = obj as AppListItem;
                            if (item != null)
                            {
                                // When the file is missing, the update arrow is reset, the beta
                                // badge is shown only for status codes "06" or "08", and the app's
                                // alert is cleared.
                                if (!File.Exists(AppFilesPath + item.appId + "\\AppInfo.xml"))
                                {
                                    //將AppLit1的物件刪除 丟到 List 裡面，以便等等移除
                                    list.Add(item);
                                    item.image_arrow.Source = Func.GetImageFromFile(this, Prop.AppDictionariesRPath.Replace("/", "\\") + "Images\\arrow.png", System.Drawing.Imaging.ImageFormat.Png, true);
                                    item.image_beta.Visibility = Visibility.Collapsed;
                                    if (item.statusCode == "06" || item.statusCode == "08")
                                    {
                                        item.image_beta.Visibility = Visibility.Visible;
                                    }
                                    alertAppid.Remove(item.appId);
                                    // ChangeSystemTrayIcon(false) restores the normal icon only
                                    // once alertAppid is empty, so other apps' alerts keep the
                                    // update icon.
                                    ChangeSystemTrayIcon(false);
                                }
                                else
                                {
                                    // A null map means AppInfo.xml could not be read. That case is
                                    // handled like a missing file in the else branch below.
                                    I4Framework.Serializable.Property<string, string> map2 = AppInfo.GetAppInfoMap(AppFilesPath + item.appId + "\\AppInfo.xml", this, true);
                                    if (map2 != null)
                                    {
                                        // With no pending update recorded for this app, any update
                                        // indicator and alert are cleared.
                                        if (!hash_update_app.Contains(item.appId))
                                        {
                                            item.image_arrow.Source = Func.GetImageFromFile(this, Prop.AppDictionariesRPath.Replace("/", "\\") + "Images\\arrow.png", System.Drawing.Imaging.ImageFormat.Png, true);
                                            item.image_beta.Visibility = Visibility.Collapsed;
                                            alertAppid.Remove(item.appId);
                                            ChangeSystemTrayIcon(false);
                                        }
                                        else
                                        {
                                            // This compares the installed APPVER against the
                                            // recorded update version. When CompareVersion returns
                                            // false, the pending update entry and its alert are
                                            // dropped. When it returns true, the item keeps its
                                            // update indicators.
                                            if (CompareVersion(((Dictionary<String, String>)map2)["APPVER"], hash_update_app[item.appId].ToString()) == false)
                                            {
                                                item.image_arrow.Source = Func.GetImageFromFile(this, Prop.AppDictionariesRPath.Replace("/", "\\") + "Images\\arrow.png", System.Drawing.Imaging.ImageFormat.Png, true);
                                                item.image_beta.Visibility = Visibility.Collapsed;
                                                if (item.statusCode == "06" || item.statusCode == "08")
                                                {
                                                    item.image_beta.Visibility = Visibility.Visible;
                                                }
                                                hash_update_app.Remove(item.appId);
                                                alertAppid.Remove(item.appId);
                                                ChangeSystemTrayIcon(false);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        //當 AppInfo 讀取失敗 將AppLit1的物件刪除 丟到 List 裡面，以便等等移除
                                        list.Add(item);
                                        item.image_arrow.Source = Func.GetImageFromFile(this, Prop.AppDictionariesRPath.Replace("/", "\\") + "Images\\arrow.png", System.Drawing.Imaging.ImageFormat.Png, true);
                                        item.image_beta.Visibility = Visibility.Collapsed;
                                        if (item.statusCode == "06" || item.statusCode == "08")
                                        {
                                            item.image_beta.Visibility = Visibility.Visible;
                                        }
                                        alertAppid.Remove(item.appId);
                                        ChangeSystemTrayIcon(false);
                                    }

                                }
                            }
                        }

                        // Each moved item gets the plain favorite image hidden and drag disabled,
                        // and is placed directly after the stackPanel2 header with the same cate.
                        // The break stops at the first matching header.
                        foreach (AppListItem item in list)
                        {
                            item.favorite.Source = Func.GetImageFromFile(this, Prop.AppDictionariesRPath + "Images/favorite.png", System.Drawing.Imaging.ImageFormat.Png, true);
                            item.favorite.Visibility = Visibility.Collapsed;
                            item.dragDropEffect = DragDropEffects.None;
                            AppList.self.stackPanel1.Children.Remove(item);

                            foreach (Object obj in AppList.self.stackPanel2.Children)
                            {
                                AppListCategoryItem item5 = obj as AppListCategoryItem;
                                if (item5 != null)
                                {
                                    if (item5.cate == item.cate)
                                    {
                                        // With a category order set, the receiving header is made
                                        // visible because it now has an item beneath it.
                                        if (AppCategoryOrder != "")
                                        {
                                            item5.Visibility = Visibility.Visible;
                                        }
                                        AppList.self.stackPanel2.Children.Insert(AppList.self.stackPanel2.Children.IndexOf(item5) + 1, item);
                                        break;
                                    }
                                }
                            }
                        }

                        //在 AppList 最底層寫入在指定分類資料夾資訊 (即是會在左邊最底層出現存在 AppFiles的App)
                        List<AppListItem> listAppLit2Item = new List<AppListItem>();
                        // This is the reverse pass: stackPanel2 items whose AppInfo.xml exists and
                        // parses go back to stackPanel1. Items moved down in the first pass fail
                        // this check and stay where they are.
                        foreach (Object obj in AppList.self.stackPanel2.Children)
                        {
                            AppListItem item = obj as AppListItem;
                            if (item != null)
                            {
                                if (System.IO.File.Exists(APPManager.MainContent.AppFilesPath + item.appId + "\\AppInfo.xml"))
                                {
                                    var map = AppInfo.GetAppInfoMap(APPManager.MainContent.AppFilesPath + item.appId + "\\AppInfo.xml", this, true);
                                    if (map != null)
                                    {
                                        listAppLit2Item.Add(item);
                                    }
                                }
                            }
                        }
                        // Returning items get a visible favorite, the AppImg.ico icon from the
                        // app's folder, and Copy drag, and they are inserted after their category
                        // header in stackPanel1.
                        foreach (AppListItem item in listAppLit2Item)
                        {
                            item.favorite.Source = Func.GetImageFromFile(this, Prop.AppDictionariesRPath + "Images/favorite.png", System.Drawing.Imaging.ImageFormat.Png, true);
                            item.favorite.Visibility = Visibility.Visible;
                            item.IconFileName = MainContent.AppFilesPath + item.appId + "\\AppImg.ico";
                            item.dragDropEffect = DragDropEffects.Copy;
                            AppList.self.stackPanel2.Children.Remove(item);

                            foreach (Object obj in AppList.self.stackPanel1.Children)
                            {
                                AppListCategoryItem item5 = obj as AppListCategoryItem;
                                if (item5 != null)
                                {
                                    if (item5.cate == item.cate)
                                    {
                                        if (AppCategoryOrder != "")
                                        {
                                            item5.Visibility = Visibility.Visible;
                                        }
                                        AppList.self.stackPanel1.Children.Insert(AppList.self.stackPanel1.Children.IndexOf(item5) + 1, item);
                                        break;
                                    }
                                }
                            }
                        }

                        // Header visibility is recomputed only when a category order is set. A
                        // header is hidden when it is the last child or is directly followed by
                        // another header, meaning it has no items under it. For example, [H1, H2,
                        // itemA] hides H1 and shows H2.
                        if (AppCategoryOrder != "")
                        {
                            List<AppListCategoryItem> listAppCateItem = new List<AppListCategoryItem>();
                            foreach (Object obj in AppList.self.stackPanel1.Children)
                            {
                                AppListCategoryItem item = obj as AppListCategoryItem;
                                if (item != null)
                                {
                                    if (AppList.self.stackPanel1.Children.IndexOf(item) == AppList.self.stackPanel1.Children.Count - 1)
                                    {
                                        item.Visibility = Visibility.Collapsed;
                                    }
                                    else
                                    {
                                        int index = AppList.self.stackPanel1.Children.IndexOf(item);
                                        var obj2 = AppList.self.stackPanel1.Children[index + 1];
                                        AppListCategoryItem item2 = obj2 as AppListCategoryItem;
                                        if (item2 != null)
                                        {
                                            item.Visibility = Visibility.Collapsed;
                                        }
                                        else
                                        {
                                            item.Visibility = Visibility.Visible;
                                        }
                                    }
                                }
                            }

                            // The same header rule is applied to stackPanel2.
                            foreach (Object obj in AppList.self.stackPanel2.Children)
                            {
                                AppListCategoryItem item = obj as AppListCategoryItem;
                                if (item != null)
                                {
                                    if (AppList.self.stackPanel2.Children.IndexOf(item) == AppList.self.stackPanel2.Children.Count - 1)
                                    {
                                        item.Visibility = Visibility.Collapsed;
                                    }
                                    else
                                    {
                                        int index = AppList.self.stackPanel2.Children.IndexOf(item);
                                        var obj2 = AppList.self.stackPanel2.Children[index + 1];
                                        AppListCategoryItem item2 = obj2 as AppListCategoryItem;
                                        if (item2 != null)
                                        {
                                            item.Visibility = Visibility.Collapsed;
                                        }
                                        else
                                        {
                                            item.Visibility = Visibility.Visible;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Func.SystemLogger(LogStatus.ERROR, this, new string[] { ex.Message + Environment.NewLine + ex.StackTrace });
                }
            }));
        }

        /// <summary>
        /// Keeps one earlier generation of the message log: the current file overwrites
        /// SystemMessageLog.BAK.txt and is then deleted. WriteSystemMessageLog opens in append
        /// mode, so its next write creates a fresh file.
        /// </summary>
        private void ClearSystemMessageLog()
        {
            try
            {
                String log = Prop.AppGlobalRootPath + "\\Logs\\SystemMessageLog.txt";
                String log_bak = Prop.AppGlobalRootPath + "\\Logs\\SystemMessageLog.BAK.txt";
                if (System.IO.File.Exists(log))
                {
                    System.IO.File.Copy(log, log_bak, true);
                    System.IO.File.Delete(log);
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.ERROR, this, new string[] { ex.Message + Environment.NewLine + ex.StackTrace });
            }
        }

        /// <summary>
        /// Turns a delivered MC.zip into mctraderlib.dat, the file UnzipMC reads. File.Delete does
        /// not throw when mctraderlib.dat is absent, so the first install also works.
        /// </summary>
        private void CheckFile()
        {
            try
            {
                String file_mc = Prop.AppRootPath + "MC.zip";
                // File.Move does not overwrite, so an existing mctraderlib.dat is removed first
                // and replaced by MC.zip.
                if (System.IO.File.Exists(file_mc))
                {
                    String file_new = Prop.AppRootPath + "mctraderlib.dat";
                    System.IO.File.Delete(file_new);
                    System.IO.File.Move(file_mc, file_new);
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.ERROR, this, new string[] { ex.Message + Environment.NewLine + ex.StackTrace });
            }
        }

        /// <summary>
        /// Copies mctraderlib.dat to mctraderlib.zip, extracts it into AppRootPath with 7z.exe
        /// using the mc_zip_pwd password and -y to overwrite existing files, and then deletes the
        /// copy. The .dat file itself is kept.
        /// </summary>
        private void UnzipMC()
        {
            try
            {
                String file_mc = Prop.AppRootPath + "mctraderlib.dat";
                String file_bak = Prop.AppRootPath + "mctraderlib.zip";
                if (System.IO.File.Exists(file_mc))
                {
                    System.IO.File.Copy(file_mc, file_bak);
                }
                // Extraction also runs when only a mctraderlib.zip exists, even without the .dat
                // file.
                if (System.IO.File.Exists(file_bak))
                {
                    Func.SystemLogger(LogStatus.DEBUG, this, new string[] { "[UnzipMC] upzip " + file_bak });
                    String _7z = Prop.AppRootPath + "7z\\7z.exe";

                    var process = new Process();
                    process.StartInfo.FileName = _7z;
                    // The archive name here is relative and no WorkingDirectory is set, so 7z
                    // resolves it against this process's current directory. That directory has to
                    // be AppRootPath for the file to be found.
                    process.StartInfo.Arguments = "x mctraderlib.zip -o\"" + Prop.AppRootPath + "\" -y -p" + mc_zip_pwd;
                    process.StartInfo.UseShellExecute = false;
                    process.StartInfo.CreateNoWindow = true;
                    process.Start();
                    // WaitForExit blocks the calling thread until extraction ends. The exit code
                    // is not checked, and the zip copy is deleted either way.
                    process.WaitForExit();

                    System.IO.File.Delete(file_bak);
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.ERROR, this, new string[] { ex.Message + Environment.NewLine + ex.StackTrace });
            }
        }

        /// <summary>
        /// Writes each line of 7z standard output to Trace. e.Data is null at the end of the
        /// stream.
        /// </summary>
        private void process7z_OutputDataReceived(object sender, System.Diagnostics.DataReceivedEventArgs e)
        {
            Trace.WriteLine("[process7z_OutputDataReceived] " + e.Data);
        }

        /// <summary>
        /// Prunes the WorkSpace folder that sits beside AppUsersRootPath. For example,
        /// AppUsersRootPath "D:\X\Users" gives "D:\X\WorkSpace".
        /// </summary>
        private void ClearWorkSpace()
        {
            try
            {
                DirectoryInfo di1 = new DirectoryInfo(Prop.AppUsersRootPath);
                DirectoryInfo di2 = di1.Parent;
                String mywork = di2.FullName + "\\WorkSpace";
                if (Directory.Exists(mywork))
                {
                    DirectoryInfo di3 = new DirectoryInfo(mywork);
                    DirectoryInfo[] di_list = di3.GetDirectories();
                    // A subfolder is kept only if AppRootPath holds a matching layout file. For
                    // example, "W1" survives only while "AppLayout_W1.txt" exists; otherwise it is
                    // deleted with all its contents. If one deletion throws, the remaining folders
                    // are not checked.
                    foreach (DirectoryInfo di4 in di_list)
                    {
                        String file_AppLayout = Prop.AppRootPath + "AppLayout_" + di4.Name + ".txt";
                        if (!System.IO.File.Exists(file_AppLayout))
                        {
                            Directory.Delete(di4.FullName, true);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.ERROR, this, new string[] { ex.Message + Environment.NewLine + ex.StackTrace });
            }
        }

        /// <summary>
        /// Appends one line per message. For example, date "05/12", time "10:30:00", type 0, code
        /// 0, empty appid and title "T" give "[05/12 10:30:00.000][0][0][AppManager][T]msg". The
        /// current time is used only when date or time is empty.
        /// </summary>
        private void WriteSystemMessageLog(string appid, string title, String msg, int type, int code, String date, String time)
        {
            try
            {
                String log = Prop.AppGlobalRootPath + "\\Logs\\SystemMessageLog.txt";
                StreamWriter writer = new StreamWriter(log, true);

                String datetime = DateTime.Now.ToString("MM/dd HH:mm:ss.fff");
                if (date != "" && time != "")
                {
                    datetime = date + " " + time + ".000";
                }
                // Each "\r\n" becomes "{,}" so that one message stays on one log line. A bare "\n"
                // is not replaced.
                String writeLine = String.Format("[{0}][{1}][{2}][{3}][{4}]{5}", datetime, type, code, appid == "" ? "AppManager" : appid, title, msg.Replace("\r\n", "{,}").Trim());
                writer.WriteLine(writeLine);

                writer.Close();
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.ERROR, this, new string[] { ex.Message + Environment.NewLine + ex.StackTrace });
            }
        }

        /// <summary>
        /// Reuses one lazily created AnnouncementWindow and adds each announcement to it. It
        /// touches the window directly, so it must be called on the UI thread.
        /// </summary>
        public void ShowAnnouncement(String date, String time, String msg)
        {
            try
            {
                if (announceWin == null)
                {
                    announceWin = new AnnouncementWindow();
                }

                announceWin.AddMessage(date, time, msg);
                // Setting Topmost true and then false brings the window to the front without
                // leaving it pinned above other windows.
                announceWin.Topmost = true;
                announceWin.Show();
                announceWin.Activate();
                announceWin.Topmost = false;
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.ERROR, this, new string[] { ex.Message + Environment.NewLine + ex.StackTrace });
            }
        }

        /// <summary>
        /// Records and shows one tray message. A repeat of the same app id and version is dropped.
        /// Otherwise the message is written to the log, passed through the user's alert settings,
        /// and queued on the UI thread, where it goes to an open log viewer and, unless it is a
        /// hidden type, appears as a popup with the app's icon.
        /// </summary>
        public void ShowSystemTrayMessage(String title, string info, string appid = "", string appver = "", bool newOnSale = false,
                                         int type = 0, int code = 0, String brokerName = "", String account = "", String msgDate = "", String msgTime = "", bool showPopMessage = true)
        {
            try
            {
                Trace.WriteLine("[ShowSystemTrayMessage] title=" + title + " info=" + info + " appid=" + appid + " appver=" + appver + " newOnSale=" + newOnSale + " type=" + type + " code=" + code
                                + " brokerName=" + brokerName + " account=" + account + " msgDate=" + msgDate + " msgTime=" + msgTime + " showPopMessage=" + showPopMessage);
                
                bool display_message = true;
                if (appid != "" && appver != "")
                {
                    // Duplicates are checked only when both appid and appver are set. For example,
                    // if alertAppid["A1"] is "2.0", another call for A1 "2.0" is skipped entirely
                    // (not even logged), while a call for "2.1" goes through.
                    if (alertAppid.ContainsKey(appid) && alertAppid[appid].ToString() == appver)
                    {
                        display_message = false;
                    }
                }
                
                if (display_message)
                {
                    if (!newOnSale && !String.IsNullOrEmpty(appid))
                    {
                        // Messages flagged newOnSale, or with no app id, leave alertAppid
                        // unchanged. An empty appver is stored as "".
                        MainContent.alertAppid[appid] = appver;//可能秀出四個切同一個 APPID 
                    }
                    // The version is appended after a space. For example, info "Update ready" with
                    // appver "1.2" becomes "Update ready 1.2".
                    String msg = info + " " + appver;
                    String time = DateTime.Now.ToString("HH:mm:ss");
                    String date = DateTime.Now.ToString("MM/dd");
                    if (msgDate != "")
                    {
                        date = msgDate;
                    }
                    if (msgTime != "")
                    {
                        time = msgTime;
                    }

                    // The log is written before the settings checks below, so messages whose popup
                    // is turned off are still logged.
                    WriteSystemMessageLog(appid, title, msg, type, code, date, time);

                    // Update messages are gated by SystemUpdateAlertMessage for "AppManager" and
                    // "TCore" and by AppUpdateAlertMessage for every other app. Any value other
                    // than "1" returns here, and then the log viewer is not updated either.
                    if (appver != "")//update
                    {
                        if (appid == "AppManager" || appid == "TCore")
                        {
                            if (Func.GetAppCommonProperty("SystemUpdateAlertMessage", "1").ToString() != "1")
                            {
                                return;
                            }
                        }
                        else
                        {
                            if (Func.GetAppCommonProperty("AppUpdateAlertMessage", "1").ToString() != "1")
                            {
                                return;
                            }
                        }
                    }
                    if (appid == "")//System Message
                    {
                        // System messages with no app id are gated by SystemAlertMessage only when
                        // type or code is non-zero. A 0/0 system message always continues.
                        if (type != 0 || code != 0) //Global Message 
                        {
                            if (Func.GetAppCommonProperty("SystemAlertMessage", "1").ToString() != "1")
                            {
                                return;
                            }
                        }
                    }

                    this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new ThreadStart(() =>
                    {
                        try
                        {
                            // The viewer is fed only while its window is visible. Type 5 and type
                            // 1 code 1 messages still reach it before the returns below.
                            if (systemMessageLogWindow != null)
                            {
                                if (systemMessageLogWindow.Visibility == Visibility.Visible)
                                {
                                    if (systemMessageLogViewer != null)
                                    {
                                        systemMessageLogViewer.AddLogItem(title, msg, time, date, appid == "" ? "AppManager" : appid, type, code);
                                    }
                                }
                            }

                            if (type == 5) //隱藏訊息
                            {
                                return;
                            }

                            //PartnerApp 進入登入和登出畫面提示訊息
                            if (type == 1 && code == 1)
                            {
                                return;
                            }

                            if (!showPopMessage)
                            {
                                return;
                            }

                            SystemTrayMessageBox messageBox = new SystemTrayMessageBox();
                            messageBox.appid = appid;
                            messageBox.ver = appver;
                            messageBox.txt_appname.Text = title;
                            messageBox.txt_info.Text = msg;
                            messageBox.txt_time.Text = time;
                            messageBox.msgType = type.ToString();
                            messageBox.msgCode = code.ToString();
                            messageBox.brokerName = brokerName;
                            messageBox.account = account;

                            // The icon is taken from the first list item of the active layout that
                            // has this app id and a loaded image.
                            bool assignAppIcon = false;
                            try
                            {
                                if (NewAppManager == "1")
                                {
                                    // The typed foreach casts every child, so a child of another
                                    // type throws. The catch below then falls back to the default
                                    // icon.
                                    foreach (AppListItemSmall item in AppManagement.self.stackPanel.Children)
                                    {
                                        if (item.appId == appid && item.image.Source != null)//找到對應的App Icon
                                        {
                                            messageBox.image.Source = item.image.Source;
                                            assignAppIcon = true;
                                            break;
                                        }
                                    }
                                }
                                else if (NewAppManager == "2")
                                {
                                    foreach (AppListItemBig2 item in AppList3.self.wrapPanel.Children)
                                    {
                                        if (item.appId == appid && item.image.Source != null)//找到對應的App Icon
                                        {
                                            messageBox.image.Source = item.image.Source;
                                            assignAppIcon = true;
                                            break;
                                        }
                                    }
                                }
                                else
                                {
                                    foreach (Object obj in AppList.self.stackPanel1.Children)
                                    {
                                        AppListItem item = obj as AppListItem;
                                        if (item != null)
                                        {

                                            if (item.appId == appid && item.image.Source != null)//找到對應的App Icon
                                            {
                                                messageBox.image.Source = item.image.Source;
                                                assignAppIcon = true;
                                                break;
                                            }
                                        }
                                    }

                                    // stackPanel2 is searched even after a match in stackPanel1,
                                    // and a match here replaces the earlier icon.
                                    foreach (Object obj in AppList.self.stackPanel2.Children)
                                    {
                                        AppListItem item = obj as AppListItem;
                                        if (item != null)
                                        {
                                            if (item.appId == appid && item.image.Source != null)//找到對應的App Icon
                                            {
                                                messageBox.image.Source = item.image.Source;
                                                assignAppIcon = true;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                assignAppIcon = false;
                                Func.SystemLogger(LogStatus.ERROR, this, new string[] { ex.Message + Environment.NewLine + ex.StackTrace });
                            }

                            if (!assignAppIcon)
                            {
                                // Messages with no matching app, system messages included, use the
                                // main window icon.
                                messageBox.image.Source = Prop.MainWindow.Icon;
                            }

                            // The popup stays open while messages are stacked in it. Each message
                            // box hides itself after SystemTrayMessageTimeout through its own
                            // timer.
                            notifyWin.StaysOpen = true;
                            notifyWin.IsOpen = true;

                            messageBoxContainer.msg_stackPanel.Children.Add(messageBox);

                            messageBox.StartHideTimer(SystemTrayMessageTimeout);
                        }
                        catch (Exception popEx)
                        {
                            Func.SystemLogger(LogStatus.ERROR, this, new string[] { "[ShowSystemTrayMessage] " + popEx.Message + Environment.NewLine + popEx.StackTrace });
                        }
                    }));
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.ERROR, this, new string[] { ex.Message + Environment.NewLine + ex.StackTrace });
            }
        }

        /// <summary>
        /// Sets the tray icon from the alert state. Passing true forces the update look; passing
        /// false restores the normal icon only when alertAppid is empty. Layout "2" uses
        /// SetSystemTrayTimer(0, 150) for the update look, and the other layouts swap in
        /// AppLogoUpdate.ico. Either way, the pending update count is sent afterwards.
        /// </summary>
        public void ChangeSystemTrayIcon(bool update)
        {
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() =>
            {
                try
                {
                    if (update)
                    {
                        if (NewAppManager == "2")
                        {
                            SetSystemTrayTimer(0, 150);
                        }
                        else
                        {
                            if (m_notifyIcon != null)
                            {
                                // A new Icon is loaded from AppDictionariesAPath on each call.
                                m_notifyIcon.Icon = new System.Drawing.Icon(Prop.AppDictionariesAPath + "Images\\" + "AppLogoUpdate.ico");
                            }
                        }
                       
                    }
                    else
                    {
                        // For example, after UpdateAppList removes A1 from alertAppid while A2 is
                        // still present, the update look stays. Once both are gone, the timer is
                        // disposed and AppLogo.ico returns.
                        if (alertAppid.Count == 0)
                        {
                            if (sysTrayTimer != null)
                            {
                                sysTrayTimer.Dispose();
                                sysTrayTimer = null;
                            }
                            if (m_notifyIcon != null)
                            {
                                m_notifyIcon.Icon = new System.Drawing.Icon(Prop.AppDictionariesAPath + "Images\\" + "AppLogo.ico");
                            }
                        }
                        else
                        {
                            if (NewAppManager == "2")
                            {
                                SetSystemTrayTimer(0, 150);
                            }
                            else
                            {
                                if (m_notifyIcon != null)
                                {
                                    m_notifyIcon.Icon = new System.Drawing.Icon(Prop.AppDictionariesAPath + "Images\\" + "AppLogoUpdate.ico");
                                }
                            }
                        }
                    }
                    // hash_update_app.Count is sent as "RefreshUpdateCount" in every branch, so
                    // listeners get the current number of pending updates.
                    Func.SendMessage(this, MessageType.TYPE_INT_MANAGER, hash_update_app.Count, "RefreshUpdateCount");
                }
                catch (Exception ex)
                {
                    Func.SystemLogger(LogStatus.ERROR, this, new string[] { ex.Message + Environment.NewLine + ex.StackTrace });
                }
            }));
        }

        /// <summary>
        /// Copies the files of source into destDirectory, creating the folder and overwriting
        /// existing files, and recurses into subfolders when asked. It returns 1 only if every copy
        /// succeeded, and 0 otherwise. Failures are logged and the copy carries on, so with three
        /// files of which one fails, the other two are copied and the result is 0.
        /// </summary>
        public static Int32 CopyTo(DirectoryInfo source, String destDirectory, Boolean recursive)
        {
            Int32 flag = 1;
            try
            {
                DirectoryInfo dest = new DirectoryInfo(destDirectory);

                if (!dest.Exists)
                {
                    dest.Create();
                }

                foreach (FileInfo file in source.GetFiles())
                {
                    try
                    {
                        file.CopyTo(dest.FullName + "\\" + file.Name, true);
                    }
                    catch (Exception ex)
                    {
                        flag = 0;
                        Func.SystemLogger(LogStatus.ERROR, null, new string[] { "檔案複製失敗 " + dest.FullName + "\\" + file.Name });
                        Func.SystemLogger(LogStatus.ERROR, null, new string[] { ex.Message + Environment.NewLine + ex.StackTrace });
                    }
                }

                if (recursive)
                {
                    foreach (DirectoryInfo directory in source.GetDirectories())
                    {
                        try
                        {
                            // A subfolder result of 0 lowers flag to 0. No later success can set
                            // it back to 1.
                            Int32 x = CopyTo(directory, dest.FullName + "\\" + directory.Name, recursive);
                            if (x == 0)
                            {
                                flag = x;
                            }
                        }
                        catch (Exception)
                        {
                            flag = 0;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                flag = 0;
                Func.SystemLogger(LogStatus.ERROR, null, new string[] { ex.Message + Environment.NewLine + ex.StackTrace });
            }


            return flag;
        }

        /// <summary>
        /// Extracts zipFilePath into destinationPath, creating the folder if needed, by running
        /// 7z.exe from AppRootPath with -y to overwrite and -bsp1 to send progress to standard
        /// output. It returns false for an empty path, a missing 7z.exe, an exception, or any
        /// non-blank line on 7z standard error. The exit code is not consulted.
        /// </summary>
        public static Boolean UnZip(string zipFilePath, string destinationPath, System.Text.Encoding encoding)
        {
            // error_flag is static and is set by process7z_ErrorDataReceived, so it is cleared
            // before every run.
            error_flag = 0;

            if (zipFilePath != String.Empty)
            {
                try
                {
                    var destination = destinationPath;
                    if (!Directory.Exists(destination))
                    {
                        Directory.CreateDirectory(destination);
                    }

                    var destination7z = destination;
                    var zip7z = zipFilePath;
                    string _7z = Prop.AppRootPath + "7z\\7z.exe";
                    if (System.IO.File.Exists(_7z) == false)
                    {
                        Func.SystemLogger(LogStatus.DEBUG, System.Windows.Application.Current, new string[] { "解壓縮失敗 7z.exe 不存在" });
                        return false;
                    }

                    var process = new Process();
                    process.StartInfo.FileName = _7z;
                    // Both paths are quoted, so paths containing spaces reach 7z as single
                    // arguments.
                    process.StartInfo.Arguments = "x \"" + zip7z + "\" -o\"" + destination7z + "\" -y -bsp1";
                    process.StartInfo.UseShellExecute = false;
                    process.StartInfo.RedirectStandardOutput = true;
                    process.StartInfo.RedirectStandardError = true;
                    process.StartInfo.CreateNoWindow = true;
                    process.ErrorDataReceived += new DataReceivedEventHandler(process7z_ErrorDataReceived);
                    process.Start();
                    // Standard error is read asynchronously, and each line goes to the handler
                    // that sets error_flag.
                    process.BeginErrorReadLine();
                    // The parameterless WaitForExit also waits for the asynchronous error-stream
                    // handlers to finish, so error_flag is final when it is read below.
                    process.WaitForExit();

                    if (error_flag == 1)
                    {
                        return false;
                    }

                    return true;
                }
                catch (Exception ex)
                {
                    Func.SystemLogger(LogStatus.ERROR, System.Windows.Application.Current, new string[] { ex.Message + Environment.NewLine + ex.StackTrace });
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Sets error_flag to 1 for any stderr line with visible text. Blank lines, and the null
        /// that marks the end of the stream, leave it unchanged.
        /// </summary>
        static void process7z_ErrorDataReceived(object sender, System.Diagnostics.DataReceivedEventArgs e)
        {
            try
            {
                Trace.WriteLine("[process7z_ErrorDataReceived] " + e.Data);
                if (e.Data != null && e.Data.Trim().Length > 0)
                {
                    error_flag = 1;
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.ERROR, System.Windows.Application.Current, new string[] { ex.Message + Environment.NewLine + ex.StackTrace });
            }
        }

        /// <summary>
        /// 刪除檔案
        /// </summary>
        /// <param name="path">檔案路徑</param>
        /// <param name="filename">檔案名稱</param>
        public void DeleteZipFile(string path, string filename)
        {
            // Only files directly in path are checked; subfolders are not. Exceptions are not
            // caught here, so a missing folder or a locked file stops the loop and reaches the
            // caller. An empty filename matches every file, since every string contains the empty
            // string.
            string[] fs = System.IO.Directory.GetFiles(path);
            foreach (string fName in fs)
            {
                // The case-insensitive substring match runs against the file name only, not the
                // folder path. For example, "app" matches both "MyApp.zip" and "AppData.txt".
                if (System.IO.Path.GetFileName(fName).ToUpper().Contains(filename.ToUpper()))
                {
                    System.IO.File.Delete(fName);
                }
            }
        }
    }
}
