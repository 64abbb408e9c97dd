/*
 * Displays one app as an entry in the app list and drives its install, update, launch and favorite
 * actions. The constructor reads the app's local AppInfo.xml under MainContent.AppFilesPath to get
 * the installed version, paths and TSR flag. It compares that version with the server version and
 * then shows the icon, either from a local file or downloaded on a worker thread. Download and
 * install callbacks arrive off the UI thread and are marshalled back through the Dispatcher before
 * any control is touched. Update state is shared with the rest of the program through static
 * MainContent collections and broadcast messages sent with Func.SendMessage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using TCoreAPI;
using System.Diagnostics;
using System.ComponentModel;
using System.Threading;
using System.IO;
using I4Framework;
using System.Windows.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using APPManager.Download;

namespace APPManager
{
    /// <summary>
    /// AppListItem.xaml 的互動邏輯
    /// </summary>
    public partial class AppListItem : UserControl
    {
        // default drag drop property
        [DefaultValue(DragDropEffects.None)]
        public DragDropEffects dragDropEffect { get; set; }

        /// <summary>
        /// Key for every per-app path under MainContent.AppFilesPath and for the shared collections
        /// (FavoriteApps, hash_update_app, alertAppid, hash_layout_appid).
        /// </summary>
        public string appId = "";
        public string appName = "";
        /// <summary>
        /// Installed version, read from APPVER in the local AppInfo.xml; it is set to an empty
        /// string when that file is missing or unreadable.
        /// </summary>
        public string appVersion = "";
        /// <summary>
        /// Server-side version passed in by the caller; CheckVersion compares it against
        /// appVersion.
        /// </summary>
        public string appNewVersion = "";
        public string cate = "";
        /// <summary>
        /// Taken from the optional TIMESTAMP key (empty if absent) and handed to the DownloadingApp
        /// window on update.
        /// </summary>
        public string appTimeStamp = "";

        /// <summary>
        /// Built as AppFilesPath + appId\APPDIR\APPEXE only when AppInfo.xml loads; otherwise it
        /// stays empty. It is passed to ProcessRunning and to AppInfoPage.
        /// </summary>
        public string ExeFileName = "";
        public string appWorkingPath = "";
        public string IconFileName = "";
        /// <summary>
        /// Status code "06" or "08" makes CheckVersion show the beta badge when an update is
        /// available.
        /// </summary>
        public string statusCode = null;
        /// <summary>
        /// When this is "1", CheckVersion publishes command 2 instead of the ordinary update
        /// command 1.
        /// </summary>
        public string forceUpdate = "";

        //更新頻道
        public bool isReview = false;

        public bool needUpdate = false;
        /// <summary>
        /// Set only from a downloaded icon stream; it stays null when the icon comes from the local
        /// AppImg.png.
        /// </summary>
        public System.Drawing.Image IconImage;
        /// <summary>
        /// True only when AppInfo.xml has TSR equal to "1"; any other value or a missing key gives
        /// false. It is refreshed after each install.
        /// </summary>
        public bool TSR = false;
        /// <summary>
        /// Set after the update window is shown and cleared again by the failure or
        /// install-completed handler.
        /// </summary>
        public bool isUpdateing = false;
        /// <summary>
        /// Set by CheckVersion when an update exists and cleared once an install completes.
        /// </summary>
        public bool hasNewVersion = false;

        /// <summary>
        /// Fields are assigned first because CheckVersion, the icon download and the broadcast
        /// messages all read appId, appName, statusCode and forceUpdate.
        /// </summary>
        public AppListItem(string appid, string appname, string appnewversion, string status_code, string cate, string force_update)
        {
            InitializeComponent();

            this.appId = appid;
            this.appName = appname;
            this.appNewVersion = appnewversion;
            this.statusCode = status_code;
            this.cate = cate;
            this.forceUpdate = force_update;

            // Example: UpdateBeta "1" with OnlyRelease unset falls back to the default "1", so
            // isReview is false; only "2", or "1" together with OnlyRelease "0", gives true.
            if (MainContent.UpdateBeta == "2")
            {   // 印章機 只能吃到審核通過的
                isReview = true;
            }
            else if (MainContent.UpdateBeta == "1" && Func.GetAppCommonProperty("OnlyRelease", "1").ToString() == "0")
            {   //只有在Process中 此版本才會吃到審核通過版本
                isReview = true;
            }
            else
            {
                isReview = false;
            }

            this.text.Text = this.appName;

            // For appid "abc" this is AppFilesPath + "abc\AppInfo.xml", the marker that the app is
            // installed locally.
            string appnewfile = MainContent.AppFilesPath + appid + @"\AppInfo.xml";

            if (File.Exists(appnewfile))
            {
                try
                {
                    Func.SystemLogger(Define.LogStatus.LOG_INFO, this, "[AppListItem] GetAppInfoMap 1 " + appId);
                    // A null result takes the re-download branch below, and any exception takes
                    // the catch, which deletes the app folder.
                    I4Framework.Serializable.Property<string, string> appInfo = Download.AppInfo.GetAppInfoMap(appnewfile, this);
                    if (appInfo != null)
                    {
                        appVersion = appInfo["APPVER"];
                        if (appInfo.ContainsKey("TIMESTAMP"))
                        {
                            appTimeStamp = appInfo["TIMESTAMP"];
                        }
                        else {
                            appTimeStamp = "";
                        }
                        if (appInfo.ContainsKey("TSR"))
                        {
                            if(appInfo["TSR"] == "1")
                            {
                                TSR = true;
                            }
                            else
                            {
                                TSR = false;
                            }
                        }
                        else
                        {
                            TSR = false;
                        }

                        // Example: AppFilesPath "C:\Apps\", appid "abc", APPDIR "bin", APPEXE
                        // "run.exe" gives "C:\Apps\abc\bin\run.exe"; the working path is the same
                        // without the file name.
                        this.ExeFileName = MainContent.AppFilesPath + appid + @"\" + appInfo["APPDIR"] + @"\" + appInfo["APPEXE"];
                        this.appWorkingPath = MainContent.AppFilesPath + appid + @"\" + appInfo["APPDIR"] + @"\";
                        this.IconFileName = MainContent.AppFilesPath + appid + @"\AppImg.ico";

                        // Dragging is enabled only for installed apps; otherwise the property
                        // keeps its default of None.
                        this.dragDropEffect = DragDropEffects.Copy;

                        // Runs after appVersion is read so the comparison uses the installed
                        // version.
                        CheckVersion(appnewversion);

                        LoadExistImage();

                        this.favorite.Visibility = Visibility.Visible;

                        // isFavorite is synced with the shared list here, so that the first star
                        // click toggles from the right state.
                        if (MainContent.FavoriteApps.Contains(appid))
                        {
                            isFavorite = true;
                            this.favorite.Source = Func.GetImageFromFile(this, Prop.AppDictionariesRPath + "Images/favorite_checked.png", System.Drawing.Imaging.ImageFormat.Png, true);
                        }
                        else
                        {
                            this.favorite.Source = Func.GetImageFromFile(this, Prop.AppDictionariesRPath + "Images/favorite.png", System.Drawing.Imaging.ImageFormat.Png, true);
                        }

                    }
                    else
                    {
                        Func.SystemLogger(Define.LogStatus.LOG_INFO, this, "[AppListItem] info is null -> ReDownloadErrorApp " + appId);
                        // A null info map is treated as a broken install: MainContent re-downloads
                        // the app, and the icon is fetched from the server with the loading
                        // spinner shown.
                        MainContent.self.ReDownloadErrorApp(appId);//info is null should be error.
                        StartLoadImage(true);
                    }
                }
                catch (Exception ex)
                {
                    // Any failure while reading the info deletes the whole app folder, and the
                    // item then behaves as not installed.
                    Func.SystemLogger(Define.LogStatus.LOG_ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace);

                    //info error delete app dir
                    MainContent.DeleteDirectory(MainContent.AppFilesPath + appid, this);

                    appVersion = "";
                    appTimeStamp = "";
                    StartLoadImage(true);
                }
            }
            else
            {
                // Not installed: the version stays blank, so no paths are built and the icon comes
                // from the server.
                appVersion = "";
                appTimeStamp = "";
                StartLoadImage(true);
            }
        }

        /// <summary>
        /// CompareVersion returning true means an update exists. That branch notifies the tray,
        /// publishes a command topic, records the pending version, swaps the arrow image and
        /// reloads the icon quietly. The other branch clears any alert and pending record and
        /// broadcasts "update" "0".
        /// </summary>
        public void CheckVersion(string appnewversion)
        {
            this.appNewVersion = appnewversion;

            if (MainContent.CompareVersion(this.appVersion, appnewversion))
            {
                MainContent.self.ShowSystemTrayMessage(this.appName, Func.GetResource("APPM.k917", "Update available, please update") + "", this.appId, this.appNewVersion);
                MainContent.self.ChangeSystemTrayIcon(true);

                // Example payloads in compact JSON: a forced update sends {"ver":"1.2.0"} with
                // command 2, and a normal update sends {"ver":"1.2.0","type":1} with command 1.
                JObject exData = new JObject();
                exData["ver"] = this.appNewVersion;

                if (forceUpdate == "1")
                {
                    MainContent.memberAPI.TopicPublish("AppManager_Command", 2, exData.ToString(Formatting.None), "");
                }
                else
                {
                    exData["type"] = 1;  //1 is Update
                    MainContent.memberAPI.TopicPublish("AppManager_Command", 1, exData.ToString(Formatting.None), "");
                }
                // hash_update_app maps appId to its pending version; its Count is broadcast as
                // RefreshUpdateCount after an install.
                MainContent.self.hash_update_app[appId] = appNewVersion;

                this.hasNewVersion = true;
                this.image_arrow.Source = Func.GetImageFromFile(this, Prop.AppDictionariesRPath + "Images/arrow2.png", System.Drawing.Imaging.ImageFormat.Png, true);
                //只顯示beta版已存在(非region版)
                if (this.statusCode == "06" || this.statusCode == "08")
                {
                    this.image_beta.Visibility = Visibility.Visible;
                }
                else
                {
                    this.image_beta.Visibility = Visibility.Collapsed;
                }
                string[] val = { "update", "1" };
                Func.SendMessage(this, Define.MessageType.MESSAGE_ALL, val, appId);

                // Refreshes the icon from the server without showing the loading spinner.
                StartLoadImage(false);

            }
            else
            {
                if (MainContent.alertAppid.ContainsKey(appId))
                {
                    MainContent.alertAppid.Remove(appId);
                }
                // Resets the tray icon to its no-update state each time an item finds no update.
                MainContent.self.ChangeSystemTrayIcon(false);

                if (MainContent.self.hash_update_app.ContainsKey(appId))
                {
                    MainContent.self.hash_update_app.Remove(appId);
                }

                string[] val = { "update", "0" };
                Func.SendMessage(this, Define.MessageType.MESSAGE_ALL, val, appId);
            }
        }

        /// <summary>
        /// 檢查App圖示是否存在
        /// </summary>
        public void LoadExistImage()
        {
            // set image
            string tmpPath = MainContent.AppFilesPath + appId + "\\";

            // The icon is preferred from the local AppImg.png. The grid only becomes clickable
            // once an icon exists, either here or in appImg_OnCompletedEvent.
            if (File.Exists(tmpPath + "AppImg.png"))
            {
                image.Source = Func.GetImageFromFile(this, tmpPath + "AppImg.png", System.Drawing.Imaging.ImageFormat.Png, true);
                this.grid.Cursor = Cursors.Hand;
                this.grid.MouseLeftButtonUp += grid_MouseLeftButtonUp;
            }
            else
            {
                StartLoadImage(true);
            }
        }

        /// <summary>
        /// showLoading false skips the spinner, as CheckVersion does; the download itself runs on a
        /// new thread, and its result arrives through the two handlers.
        /// </summary>
        public void StartLoadImage(bool showLoading = true)
        {
            if (showLoading)
            {
                DownloadInfoIndicator.GifSource = Prop.AppDictionariesAPath + @"Images\loading.gif";
                DownloadInfoIndicator.Visibility = System.Windows.Visibility.Visible;
            }
            var thread = new Thread(() =>
            {
                try
                {
                    Download.AppImage appImg = new Download.AppImage();
                    appImg.OnCompletedEvent += new Download.AppImage.DownloadCompletedDelegate(appImg_OnCompletedEvent);
                    appImg.OnFailedEvent += new Download.AppImage.DownloadFailedDelegate(appImg_OnFailedEvent);
                    // Handlers are attached before Download starts so completion or failure is
                    // never missed; both events are raised off the UI thread.
                    appImg.Download(appId, MainContent.isReviewVersion);

                }
                catch (Exception ex)
                {
                    Func.SystemLogger(Define.LogStatus.LOG_ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace);
                }
            });

            // The worker is an MTA thread; it touches no WPF controls, since the completion
            // handler dispatches back to the UI thread.
            thread.SetApartmentState(ApartmentState.MTA);
            thread.Start();

        }

        /// <summary>
        /// A failure whose EventArgs is not I4EventArgs is ignored with no retry. Otherwise a new
        /// thread waits 10 seconds and retries with the same handlers, so each failure schedules
        /// another attempt.
        /// </summary>
        private void appImg_OnFailedEvent(object sender, EventArgs e)
        {
            try
            {
                I4EventArgs I4e = e as I4EventArgs;

                if (I4e == null)
                {
                    return;
                }
                Func.SystemLogger(Define.LogStatus.LOG_ERROR, this, I4e.Data.ToString());

                ThreadStart threadStart = new ThreadStart(() =>
                    {
                        // Fixed 10000 ms delay before each retry.
                        Thread.Sleep(10000);
                        Download.AppImage appImg = new Download.AppImage();
                        appImg.OnCompletedEvent += new Download.AppImage.DownloadCompletedDelegate(appImg_OnCompletedEvent);
                        appImg.OnFailedEvent += new Download.AppImage.DownloadFailedDelegate(appImg_OnFailedEvent);

                        appImg.Download(appId, MainContent.isReviewVersion);
                    });

                var thread = new Thread(threadStart);

                thread.SetApartmentState(ApartmentState.MTA);
                thread.Start();

            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.LOG_ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }



        }
        /// <summary>
        /// A sender that is not an AppImage is ignored; otherwise the stream is applied to the
        /// controls on the UI thread.
        /// </summary>
        void appImg_OnCompletedEvent(object sender, EventArgs e)
        {
            try
            {
                Download.AppImage appImg = sender as Download.AppImage;

                if (appImg == null)
                {
                    return;
                }

                // BeginInvoke is needed because this event fires on the download thread, and WPF
                // controls may only be changed on their dispatcher thread.
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                    new ThreadStart(() =>
                    {
                        try
                        {
                            // The same memory stream feeds both the System.Drawing image kept in
                            // IconImage and the WPF image source.
                            IconImage = System.Drawing.Image.FromStream(appImg.ImageMemStream);
                            image.Source = Func.ImageFromBuffer(appImg.ImageMemStream.GetBuffer());

                            // Hides the spinner and makes the grid clickable now that an icon
                            // exists.
                            DownloadInfoIndicator.Visibility = System.Windows.Visibility.Hidden;
                            this.grid.Cursor = Cursors.Hand;
                            this.grid.MouseLeftButtonUp += grid_MouseLeftButtonUp;
                        }
                        catch (Exception ex)
                        {
                            Func.SystemLogger(Define.LogStatus.LOG_ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace);
                        }
                    })
                );

            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.LOG_ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }



        }
        private void grid_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {

            GoInfoPage();

        }

        /// <summary>
        /// A single shared AppInfoPage is created lazily and reused for every item. Its fields are
        /// overwritten from this item, the page becomes the main content, and LoadAppInfo is called
        /// last, after all fields are set.
        /// </summary>
        public void GoInfoPage()
        {
            if (AppInfoPage.self == null)
            {
                AppInfoPage.self = new AppInfoPage();
            }

            AppInfoPage.self.appId = this.appId;
            AppInfoPage.self.appName = this.appName;
            AppInfoPage.self.image.Source = this.image.Source;

            AppInfoPage.self.appVersion = this.appVersion;
            AppInfoPage.self.appNewVersion = this.appNewVersion;
            AppInfoPage.self.exeFileName = this.ExeFileName;
            AppInfoPage.self.statusCode = statusCode;
            AppInfoPage.self.TSR = TSR;

            MainContent.self.Context.Content = AppInfoPage.self;

            AppInfoPage.self.LoadAppInfo();

        }

        /// <summary>
        /// 開始更新流程
        /// </summary>
        public void DoUpdate(bool showCancelButton = false, bool force_to_close = false)
        {
            try
            {
                // If ProcessRunning returns true, no update starts; force_to_close is passed
                // through to it.
                if (MainContent.ProcessRunning(this.ExeFileName, appId, appName, true, force_to_close))
                {
                    return;
                }

                // Passes the installed version, timestamp, status code and category; the final
                // true argument is fixed for updates started here.
                DownloadingApp downloadingWindow = new DownloadingApp(this.appId, this.appName, appVersion, appTimeStamp, statusCode, cate, showCancelButton, true);

                try
                {
                    // Owner is set to the main window; if that throws, the window is centred on
                    // the screen instead.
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

                // The flag is set only after the window is shown; an exception before this point
                // leaves it false.
                isUpdateing = true;
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.LOG_ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Marshals to the UI thread, un-grays the main window and clears isUpdateing.
        /// PleaseDoNextAppUpdate is still broadcast even if the reset throws, so the update queue
        /// keeps moving.
        /// </summary>
        private void downloadingWindow_OnFailedEvent(object sender, EventArgs e)
        {
            try
            {
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                new ThreadStart(() => {
                    try
                    {
                        MainContent.GrayWindow(false);
                        isUpdateing = false;
                    }
                    catch (Exception ex)
                    {
                        Func.SystemLogger(Define.LogStatus.LOG_ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace);
                    }
                    Func.SendMessage(this, Define.MessageType.MESSAGE_ALL, null, "PleaseDoNextAppUpdate");
                }));
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.LOG_ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }

        }

        /// <summary>
        /// 下載完成
        /// </summary>
        private void downloadingWindow_OnDownloadCompletedEvent(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// isUpdateing is cleared on the calling thread. Everything else runs through the
        /// dispatcher, because the install finishes on a worker thread.
        /// </summary>
        private void downloadingWindow_OnInstalledCompletedEvent(object sender, EventArgs e)
        {

            try
            {
                Func.SystemLogger(Define.LogStatus.LOG_INFO, this, "[downloadingWindow_OnInstalledCompletedEvent] start");
                isUpdateing = false;

                //因為 download 會是在 thread 裡面執行所以需要在此再 invoke 回原本的 thread 以啟用原本所屬的 operate

                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal,new ThreadStart(() =>
                    {
                        try
                        {
                            // Restores the no-update arrow and hides the beta badge before the
                            // fresh info is read.
                            hasNewVersion = false;
                            this.image_arrow.Source = Func.GetImageFromFile(this, Prop.AppDictionariesRPath + "Images/arrow.png", System.Drawing.Imaging.ImageFormat.Png, true);
                            this.image_beta.Visibility = Visibility.Collapsed;

                            Func.SystemLogger(Define.LogStatus.LOG_INFO, this, "[AppListItem] GetAppInfoMap 2 " + appId);
                            // Re-reads AppInfo.xml after the install; a null result asks
                            // MainContent to re-download the app.
                            I4Framework.Serializable.Property<string, string> appInfo = Download.AppInfo.GetAppInfoMap(MainContent.AppFilesPath + appId + @"\AppInfo.xml", this);
                            if (appInfo != null)
                            {
                                // An app queued in hash_waitToExec_app is launched through a
                                // LoadApp message; otherwise the main window is simply un-grayed.
                                if (MainContent.self.hash_waitToExec_app.ContainsKey(appId))
                                {
                                    Func.SendMessage(this, Define.MessageType.MESSAGE_ALL, appId, "LoadApp");
                                }
                                else
                                {
                                    MainContent.GrayWindow(false);
                                }
                                // Lets the next queued update start and refreshes the
                                // pending-update count from hash_update_app.
                                Func.SendMessage(this, Define.MessageType.MESSAGE_ALL, null, "PleaseDoNextAppUpdate");
                                Func.SendMessage(this, Define.MessageType.MESSAGE_ALL, MainContent.self.hash_update_app.Count, "RefreshUpdateCount");

                                if (MainContent.hash_layout_appid.ContainsKey(appId))
                                {
                                    MainContent.hash_layout_appid.Remove(appId);
                                }

                                // TSR is refreshed from the new AppInfo.xml, using the same rule
                                // as the constructor: only "1" gives true.
                                if (appInfo.ContainsKey("TSR"))
                                {
                                    if (appInfo["TSR"] == "1")
                                    {
                                        TSR = true;
                                    }
                                    else
                                    {
                                        TSR = false;
                                    }
                                }
                                else
                                {
                                    TSR = false;
                                }

                                this.favorite.Visibility = Visibility.Visible;
                            }
                            else
                            {
                                Func.SystemLogger(Define.LogStatus.LOG_INFO, this, "[downloadingWindow_OnInstalledCompletedEvent] info is null -> ReDownloadErrorApp " + appId);
                                MainContent.self.ReDownloadErrorApp(appId);//info is null should be error.
                            }

                        }
                        catch (Exception ex)
                        {
                            Func.SystemLogger(Define.LogStatus.LOG_ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace);
                        }
                    })
                );
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.LOG_ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }


        }

        /// <summary>
        /// Launches the app. It looks for AppInfo.xml under MainContent.appPath first and then
        /// under MainContent.ExternalPath, and returns silently if neither has one.
        /// </summary>
        private void image_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // check if there is appdir
            string path = MainContent.appPath + appId + @"\";

            if (!File.Exists(path + "AppInfo.xml"))
            {
                //appplayer 檢查另一個location
                path = MainContent.ExternalPath + appId + @"\";

                if (!File.Exists(path + "AppInfo.xml"))
                {
                    return;
                }
            }

            I4Framework.Serializable.Property<string, string> appInfo = Download.AppInfo.GetAppInfoMap(path + "AppInfo.xml", this);

            if (appInfo == null)
            {
                return;
            }

            string exeFile = path + appInfo["APPDIR"] + @"\" + appInfo["APPEXE"];
            string appname = appInfo["APPNAME"];
            // CATE defaults to an empty string and FORCE defaults to "0" when the keys are absent.
            string cate = appInfo.ContainsKey("CATE") ? appInfo["CATE"] : "";
            string isForceUpdate = appInfo.ContainsKey("FORCE") ? appInfo["FORCE"] : "0";
            
            MainContent.self.ExecuteApp(exeFile, appId, cate, "", appname, false, isForceUpdate);

            // Marks the click handled so that it stops routing to handlers further up the element
            // tree.
            e.Handled = true;
        }

        /// <summary>
        /// Mirrors whether appId is in MainContent.FavoriteApps; it is toggled on each star click.
        /// </summary>
        private bool isFavorite = false;
        private void favorite_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                // Toggles the state and swaps the star image. AddToFavorite runs afterwards even
                // if loading the image failed, so the list and file still follow the new state.
                isFavorite = !isFavorite;

                if (isFavorite)
                {
                    this.favorite.Source = Func.GetImageFromFile(this, Prop.AppDictionariesRPath + "Images/favorite_checked.png", System.Drawing.Imaging.ImageFormat.Png, true);
                }
                else
                {
                    this.favorite.Source = Func.GetImageFromFile(this, Prop.AppDictionariesRPath + "Images/favorite.png", System.Drawing.Imaging.ImageFormat.Png, true);
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.LOG_ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }

            AddToFavorite();
            e.Handled = true;
        }

        /// <summary>
        /// Adds or removes appId without creating duplicates, then rewrites favorite_apps.txt from
        /// the whole list.
        /// </summary>
        private void AddToFavorite()
        {
            try
            {
                if (isFavorite)
                {
                    if (!MainContent.FavoriteApps.Contains(appId))
                    {
                        MainContent.FavoriteApps.Add(appId);
                    }
                }
                else
                {
                    if (MainContent.FavoriteApps.Contains(appId))
                    {
                        MainContent.FavoriteApps.Remove(appId);
                    }
                }

                string favoriteData = Prop.AppGlobalRootPath + "favorite_apps.txt";
                StreamWriter SaveFile = new StreamWriter(favoriteData);
                string favorite = "";
                // The output follows FavoriteApps order, with names taken from the items in
                // AppList.self.stackPanel1. An id with no matching item is left out of the file.
                // Example: [a,b] with names Mail and Chat gives "a;Mail,b;Chat".
                foreach (string id in MainContent.FavoriteApps)
                {
                    foreach (object img in AppList.self.stackPanel1.Children)
                    {
                        AppListItem appImage = img as AppListItem;
                        if (appImage != null && id == appImage.appId)
                        {
                            if (favorite.Length > 0)
                            {
                                favorite += ",";
                            }
                            favorite += id + ";" + appImage.appName;
                            break;
                        }
                    }
                }
                // All favorites are written on a single line, replacing any earlier content of the
                // file.
                SaveFile.WriteLine(favorite);

                SaveFile.Close();
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.LOG_ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }







    }
}
