/*
 * Runs one app update inside a modal progress window, chaining three downloads: the app info, then
 * the icon image, then the binary. The binary download runs on its own worker thread. Before the
 * binary step, the existing install folder is zipped once into a sibling ".bak.zip" file. If the
 * binary step throws or reports failure, that backup is extracted back over a cleared folder. The
 * info step fills sid, zipEncodeName and newAppVersion for the later steps to use. The static
 * cancelDownload and the instance cancelled flag are checked before each costly step. Progress
 * arrives as framework messages scoped by appId, and CloseWindow unregisters them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using I4Framework;
using I4Framework.Serializable;
using Newtonsoft.Json.Linq;
using SevenZip;


namespace APPManager.Download
{
    public partial class DownloadingApp : Window
    {
        /// <summary>
        /// Identifies the app in every download request. It also names the install folder under
        /// MainContent.AppFilesPath and is the suffix of the two progress message groups.
        /// </summary>
        public string appId;
        public string appName;
        public string appVersion;
        /// <summary>
        /// Filled from the AppInfo result. It is passed to the binary download, written into list
        /// items after install, and used in place of appVersion when appVersion is empty during a
        /// restore.
        /// </summary>
        public string newAppVersion;
        /// <summary>
        /// Passed through unchanged to AppBinary and to AppBinary.UpdateAppInfo; this class never
        /// reads or changes its value.
        /// </summary>
        public string statusCode;
        public string timeStamp;
        public UserControl BackContent;
        /// <summary>
        /// Decoded from the image step's stream, then handed to the binary download and to
        /// UpdateAppInfo when a restore rewrites AppInfo.xml.
        /// </summary>
        public System.Drawing.Image IconImage;

        public bool isInstalled;
        /// <summary>
        /// The backup zip is derived from this path by trimming a trailing backslash and appending
        /// ".bak.zip". For example, "C:\Apps\abc\" and "C:\Apps\abc" both give
        /// "C:\Apps\abc.bak.zip".
        /// </summary>
        public string appInstallPath;
        /// <summary>
        /// Set from the AppBinary sender in a queued dispatcher call after install completes.
        /// </summary>
        public string exeFileName;
        public string appRemoveExe;
        public string appDIR;
        public string zipEncodeName;
        public string cate;
        public bool isExternalApp;
        /// <summary>
        /// Service id copied from the AppInfo result and forwarded to the binary download and to
        /// UpdateAppInfo.
        /// </summary>
        public string sid;

        /// <summary>
        /// Set only when StartDownload could read a local AppInfo.xml. While it stays null,
        /// appImg_OnCompletedEvent skips creating the backup zip.
        /// </summary>
        public Encoding appBinaryEncoding;
        public Frame BackFrame;
        /// <summary>
        /// Static, so it is shared by every open dialog. Each constructor resets it to false, which
        /// is why the instance cancelled flag is checked alongside it.
        /// </summary>
        public static bool cancelDownload;
        /// <summary>
        /// This dialog's own cancel, which a later dialog's reset of cancelDownload leaves set.
        /// </summary>
        private bool cancelled;

        /// <summary>
        /// Forwarded unchanged to AppBinary.Download as its last argument.
        /// </summary>
        private bool needUnzipFile = true;
        /// <summary>
        /// Chosen once in the constructor and passed to all three downloads to pick the channel.
        /// </summary>
        private bool isReview;
        /// <summary>
        /// Kept in fields so CancelDownloadApp can abort the web request of whichever stage has
        /// been created.
        /// </summary>
        private AppInfo appInfo;
        private AppImage appImg;
        private AppBinary appBinary;

        public delegate void DownloadFailedDelegate(object sender, EventArgs e);
        /// <summary>
        /// Raised with this window as sender and null args when any stage fails, including after a
        /// restore.
        /// </summary>
        public event DownloadFailedDelegate OnFailedEvent;

        public delegate void DownloadCompletedDelegate(object sender, EventArgs e);
        /// <summary>
        /// Raised when the binary download finishes, before installation completes.
        /// </summary>
        public event DownloadCompletedDelegate OnDownloadCompletedEvent;

        public delegate void InstalledCompletedDelegate(object sender, EventArgs e);
        /// <summary>
        /// Raised after the installed app's version has been broadcast and its pending-update
        /// entries cleared.
        /// </summary>
        public event InstalledCompletedDelegate OnInstalledCompletedEvent;

        /// <summary>
        /// Resets the shared cancel flag, chooses the channel, and builds the install path. It then
        /// registers for three message groups so OnFrameworkMessageEx receives them. The downloads
        /// themselves wait for Window_Loaded.
        /// </summary>
        public DownloadingApp(string appid, string appname, string oldVersion, string timestamp, string status_code, string appcate="", bool showCancelButton = false, bool needUnzipFile = true)
        {
            InitializeComponent();

            cancelDownload = false;
            appId = appid;
            appName = appname;
            appVersion = oldVersion;
            cate = appcate;
            timeStamp = timestamp;
            statusCode = status_code;

            this.needUnzipFile = needUnzipFile;

            // isReview becomes true when UpdateBeta is "2", or when it is "1" and OnlyRelease
            // (default "1") is "0". For example, UpdateBeta "1" with OnlyRelease unset reads the
            // default "1", so it falls to the final branch and isReview is false.
            if (MainContent.UpdateBeta == "2") //強制只載正式通道
            {
                isReview = true;
            }
            else if (MainContent.UpdateBeta == "1" && Func.GetAppCommonProperty("OnlyRelease", "1").ToString() == "0") //測試通道+依設定
            {
                isReview = true;
            }
            else //正式通道
            {
                isReview = false;

            }
            // AppFilesPath is joined directly to appId with no separator added; the AppInfo.xml
            // path in StartDownload is built the same way.
            appInstallPath = MainContent.AppFilesPath + appId;

            txt_name.Text = appname;
            txt_info.Text = Func.GetResource("APPM.k908", "App Downloading...").ToString();

            string rappdicRPath = Prop.AppDictionariesRPath;

            // The loading animation is resolved against the application's site of origin through
            // the resource-dictionary relative path.
            DownloadBainaryIndicator.GifSource = "pack://siteoforigin:,,,/" + rappdicRPath + "Images/loading2.gif";

            //cancel button event
            btn_cancel.Click += new RoutedEventHandler(btn_cancel_Click);

            // The progress groups include appId, so several dialogs for different apps each
            // receive only their own progress. The WebException group has no appId and reaches
            // every open dialog.
            Func.RegisterMessage(this, "UpdateDownloadProgressBarValue" + appId, false);
            Func.RegisterMessage(this, "UpdateUnzipProgressBarValue" + appId, false);
            Func.RegisterMessage(this, "WebException", false);
        }

        /// <summary>
        /// Reads the local AppInfo.xml to override the category and choose the backup encoding,
        /// then starts the info download on a new STA thread. Any exception here is only logged. In
        /// that case no failure event fires and the window is not closed.
        /// </summary>
        public void StartDownload()
        {
            try
            {
                Property<string, string> props = AppInfo.GetAppInfoMap(MainContent.AppFilesPath + appId + @"\AppInfo.xml", this, true);
                if (props != null)
                {
                    // An empty CATE keeps the category passed to the constructor.
                    if (props["CATE"] != "")
                    {
                        cate = props["CATE"];
                    }

                    // A missing ZIPENCODE key falls back to the AppBinaryEncoding app property,
                    // which defaults to "UTF8". An unknown encoding name makes GetEncoding throw,
                    // which lands in the catch before the thread starts.
                    string zipName = props.ContainsKey("ZIPENCODE") ? props["ZIPENCODE"] : Func.GetAppProperty("AppBinaryEncoding", "UTF8").ToString();
                    appBinaryEncoding = Encoding.GetEncoding(zipName);
                }

                ThreadStart myThreadDelegate = new ThreadStart(_TaskDownloadInfo);
                Thread myThread = new Thread(myThreadDelegate);

                myThread.SetApartmentState(ApartmentState.STA);
                myThread.Start();
            }
            catch (Exception e)
            {
                Func.SystemLogger(Define.LogStatus.ERROR, this, e.Message + Environment.NewLine + e.StackTrace);
            }
        }

        /// <summary>
        /// Runs on the worker thread. The handlers are attached before Download is called, so a
        /// completion or failure raised from inside Download still reaches them.
        /// </summary>
        void _TaskDownloadInfo()
        {
            appInfo = new AppInfo();

            appInfo.OnCompletedEvent += new AppInfo.DownloadCompletedDelegate(appInfo_OnCompletedEvent);
            appInfo.OnFailedEvent += new AppInfo.DownloadFailedDelegate(appInfo_OnFailedEvent);

            appInfo.Download(appId, isReview);
        }

        /// <summary>
        /// Grays the main window and starts the chain only once this window has loaded. Every exit
        /// path that ungrays calls GrayWindow(false) before closing.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            MainContent.GrayWindow(true);
            StartDownload();
        }
        private void btn_cancel_Click(object sender, RoutedEventArgs e)
        {
            CancelDownloadApp();
        }
        /// <summary>
        /// Sets both cancel flags and broadcasts "CancelUpdateAll". It then aborts the web request
        /// of each stage that exists, ungrays the main window and queues the close. Later handlers
        /// check the flags, so no backup, binary download or restore starts after this. It returns
        /// false only if one of these steps throws.
        /// </summary>
        public bool CancelDownloadApp()
        {
            Func.SystemLogger(Define.LogStatus.DEBUG, this, "[CancelDownloadApp] " + appId);
            try
            {
                cancelDownload = true;
                cancelled = true;

                Func.SendMessage(this, Define.MessageType.SYSTEM, null, "CancelUpdateAll");

                // Any of the three stages may not have been created yet when cancel is pressed,
                // hence each null check.
                if (appInfo != null && appInfo.webReq != null)
                {
                    appInfo.webReq.AbortDownloading();
                }

                if (appImg != null && appImg.webReq != null)
                {
                    appImg.webReq.AbortDownloading();
                }

                if (appBinary != null && appBinary.webReq != null)
                {
                    appBinary.webReq.AbortDownloading();
                }

                MainContent.GrayWindow(false);

                CloseWindow();

                return true;
            }
            catch (Exception er)
            {
                Func.SystemLogger(Define.LogStatus.ERROR, this, er.Message + Environment.NewLine + er.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// A failure fetching the app info is forwarded to subscribers and the window is closed; no
        /// backup exists yet at this stage.
        /// </summary>
        private void appInfo_OnFailedEvent(object sender, EventArgs e)
        {
            try
            {
                OnFailedEvent(this, null);
                CloseWindow();
            }
            catch (Exception er)
            {
                Func.SystemLogger(Define.LogStatus.ERROR, this, er.Message + Environment.NewLine + er.StackTrace);
            }

        }

        /// <summary>
        /// Copies the service id, zip encoding name and new version from the sender before chaining
        /// the image download. The local variable shadows the appInfo field, which
        /// _TaskDownloadInfo already set. If the sender is not an AppInfo, nothing further happens.
        /// </summary>
        private void appInfo_OnCompletedEvent(object sender, EventArgs e)
        {
            try
            {
                AppInfo appInfo = sender as AppInfo;
                if (appInfo != null)
                {
                    sid = appInfo.serviceid;
                    zipEncodeName = appInfo.zipEncodeName;
                    newAppVersion = appInfo.appVersion;
                    appImg = new AppImage();
                    appImg.OnCompletedEvent += new AppImage.DownloadCompletedDelegate(appImg_OnCompletedEvent);
                    appImg.OnFailedEvent += new AppImage.DownloadFailedDelegate(appImg_OnFailedEvent);
                    appImg.Download(appId, isReview);
                }
            }
            catch (Exception er)
            {
                Func.SystemLogger(Define.LogStatus.ERROR, this, er.Message + Environment.NewLine + er.StackTrace);
            }

        }

        /// <summary>
        /// An image failure is forwarded and the window closed before any backup or binary work
        /// starts.
        /// </summary>
        private void appImg_OnFailedEvent(object sender, EventArgs e)
        {
            try
            {
                OnFailedEvent(this, null);
                CloseWindow();
            }
            catch (Exception er)
            {
                Func.SystemLogger(Define.LogStatus.ERROR, this, er.Message + Environment.NewLine + er.StackTrace);
            }
        }

        /// <summary>
        /// Decodes the icon and creates the backup zip if needed, then starts the binary download
        /// on its own thread. A failure in the backup or in starting that thread goes to the inner
        /// catch, which restores from any existing backup. A failure decoding the icon only reaches
        /// the outer catch and is logged.
        /// </summary>
        private void appImg_OnCompletedEvent(object sender, EventArgs e)
        {
            try
            {
                AppImage appImg = sender as AppImage;
                if (appImg == null) return;
                // A stream that does not hold an image makes FromStream throw, which reaches the
                // outer catch: it is logged, no binary download starts, and the window stays open.
                IconImage = System.Drawing.Image.FromStream(appImg.ImageMemStream);

                try
                {
                    // The backup is made only when a local AppInfo.xml supplied an encoding and
                    // neither cancel flag is set.
                    if (appBinaryEncoding != null && cancelDownload == false && !cancelled)
                    {
                        // An existing backup zip is never overwritten here, so one left from an
                        // earlier attempt is reused as the restore source.
                        if (!System.IO.File.Exists(appInstallPath.TrimEnd('\\') + ".bak.zip"))
                        {
                            Trace.WriteLine("-------開始備份App " + appInstallPath.TrimEnd('\\') + ".bak.zip " + DateTime.Now.ToString("HH:mm:ss"));
                            // The native 7z.dll path is set before the compressor is created.
                            // Compression runs synchronously on the thread that raised the image
                            // completion.
                            SevenZipCompressor.SetLibraryPath(Prop.AppRootPath + "7z.dll");
                            SevenZipCompressor tmp_7zip = new SevenZipCompressor();
                            tmp_7zip.CompressionLevel = CompressionLevel.Fast;
                            tmp_7zip.CompressDirectory(appInstallPath, appInstallPath.TrimEnd('\\') + ".bak.zip");
                            Trace.WriteLine("-------備份App成功 " + appInstallPath.TrimEnd('\\') + ".bak.zip " + DateTime.Now.ToString("HH:mm:ss"));
                        }
                    }

                    // This second check catches a cancel that arrived while the backup was being
                    // compressed.
                    if (cancelDownload == false && !cancelled)
                    {
                        ThreadStart myThreadDelegate = new ThreadStart(() =>
                        {
                           

                            try
                            {
                                // Handlers are attached before Download so events raised during
                                // the call are not missed.
                                appBinary = new AppBinary();
                                appBinary.appCate = cate;
                                appBinary.statusCode = statusCode;
                                appBinary.OnDownloadCompletedEvent += new AppBinary.DownloadCompletedDelegate(appBinary_OnCompletedEvent);
                                appBinary.OnInstalledCompletedEvent += new AppBinary.InstalledCompletedDelegate(appBinary_OnInstalledCompletedEvent);
                                appBinary.OnFailedEvent += new AppBinary.DownloadFailedDelegate(appBinary_OnFailedEvent);

                                // With an empty encoding name, Download is never called, so none
                                // of the binary handlers run for this dialog.
                                if (zipEncodeName != "")
                                {
                                    // The archive encoding comes from the server's zipEncodeName,
                                    // not from the local appBinaryEncoding used to gate the
                                    // backup.
                                    appBinary.Download(appId, appName, newAppVersion, timeStamp, IconImage, "UPD", "", sid, isReview, Encoding.GetEncoding(zipEncodeName), needUnzipFile);
                                }
                            }
                            catch (Exception binaryException)
                            {
                                // Restore path for an exception thrown while creating or starting
                                // AppBinary on the worker thread.
                                try
                                {
                                    Func.SystemLogger(Define.LogStatus.ERROR, this, binaryException.Message + Environment.NewLine + binaryException.StackTrace);
                                    if (cancelDownload == false && !cancelled)
                                    {
                                        //20191023 有下到data和app檔案就代表已被改動，所以要用bak還原
                                        System.IO.FileInfo f2 = new System.IO.FileInfo(appInstallPath.TrimEnd('\\') + ".bak.zip");
                                        // Restoring needs an existing backup zip of non-zero
                                        // length; an empty file is ignored.
                                        if (System.IO.File.Exists(appInstallPath.TrimEnd('\\') + ".bak.zip") && f2.Length > 0)
                                        {
                                            // UI work is queued on the dispatcher because this
                                            // code runs on the worker thread. BeginInvoke does not
                                            // wait, so the delete and extract below proceed at
                                            // once.
                                            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() =>
                                            {
                                                txt_info.Text = Func.GetResource("APPM.k913").ToString();

                                                // In manager modes "1" and "2", the matching small
                                                // list item's cancel button text is changed to the
                                                // restoring label.
                                                if (MainContent.NewAppManager == "1" || MainContent.NewAppManager == "2")
                                                {
                                                    foreach (AppListItemSmall item in AppManagement.self.stackPanel.Children)
                                                    {
                                                        if (item != null && item.appId == appId)
                                                        {
                                                            item.btn_cancel.Content = Func.GetResource("APPM.k961", "Restoring").ToString();
                                                        }
                                                    }
                                                }
                                            }));

                                            Func.SystemLogger(Define.LogStatus.DEBUG, this, "[appImg_OnCompletedEvent] 1 App更新失敗回復備份，先移除App " + appId);
                                            // The install folder is removed first, so files
                                            // written by the failed update do not stay mixed with
                                            // the restored ones.
                                            if (Directory.Exists(appInstallPath))
                                            {
                                                MainContent.DeleteDirectory(appInstallPath, this);
                                            }

                                            //移除後再回復
                                            Func.SystemLogger(Define.LogStatus.DEBUG, this, "[appImg_OnCompletedEvent] 回復備份目錄 " + appInstallPath.TrimEnd('\\') + ".bak.zip");
                                            string appInstallPath1 = appInstallPath;
                                            string appInstallPath2 = appInstallPath.TrimEnd('\\') + ".bak.zip";
                                            string zippath = Prop.AppRootPath + @"7z\7z.exe";
                                            // The restore uses the standalone 7z.exe under
                                            // AppRootPath. When that file is absent, both the
                                            // extract and the AppInfo.xml rewrite are skipped.
                                            if (System.IO.File.Exists(zippath))
                                            {
                                                Process process = new System.Diagnostics.Process();
                                                process.StartInfo.FileName = zippath;
                                                // "x" extracts with the archive's folder structure
                                                // into the original install path.
                                                process.StartInfo.Arguments = "x \"" + appInstallPath2 + "\" -o\"" + appInstallPath1 + "\" -y -bsp1"; //-y即選yes,-o為指定輸出位置
                                                process.StartInfo.UseShellExecute = false;
                                                process.StartInfo.RedirectStandardOutput = true;
                                                process.StartInfo.RedirectStandardError = true;
                                                process.StartInfo.CreateNoWindow = true;
                                                process.Start();
                                                // Blocks this worker until extraction ends, so
                                                // AppInfo.xml is rewritten only after the restored
                                                // files are in place.
                                                process.WaitForExit();

                                                string appInfofile = MainContent.AppFilesPath + appId + @"\AppInfo.xml";
                                                // An empty old version is replaced by the new one.
                                                // For example, appVersion "" and newAppVersion "2.1"
                                                // write "2.1" into the restored AppInfo.xml.
                                                if (appVersion == "")
                                                {
                                                    appVersion = newAppVersion;
                                                }
                                                // Rewrites AppInfo.xml with the pre-update version
                                                // and the metadata gathered during this run.
                                                AppBinary.UpdateAppInfo(appInfofile, appId, appName, appVersion, cate, timeStamp, "", statusCode, sid, IconImage);
                                            }
                                                
                                        }
                                    }
                                }
                                catch (Exception r)
                                {
                                    Func.SystemLogger(Define.LogStatus.ERROR, this, r.Message + Environment.NewLine + r.StackTrace);
                                }
                                finally
                                {
                                    // Runs whether or not a restore happened, and also when
                                    // cancelled. It shows dialog 29 modally, then ungrays the main
                                    // window and queues the close once the dialog is dismissed.
                                    this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() =>
                                    {
                                        DialogWindow dialog = new DialogWindow(29, true, appName);
                                        try
                                        {
                                            // If setting the owner throws, the dialog is centred
                                            // on screen with its own taskbar entry and a title
                                            // built from the app name resources plus the culture
                                            // postfix.
                                            dialog.Owner = System.Windows.Application.Current.MainWindow as Window;
                                        }
                                        catch (Exception)
                                        {
                                            dialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                                            dialog.ShowInTaskbar = true;
                                            dialog.Title = Func.GetResource("App.LoginWindowTitle", Func.GetResource("App.Name", "").ToString()).ToString() + Func.GetAppGlobalPermanentData("Postfix." + Prop.AppCulture, "", false);
                                        }
                                        dialog.ShowDialog();
                                        dialog.Activate();
                                        MainContent.GrayWindow(false);
                                        CloseWindow();
                                    }));
                                }
                            }

                        });
                        // A new STA thread per update, so the dispatcher thread is not held during
                        // the binary download.
                        Thread myThread = new Thread(myThreadDelegate);
                        myThread.SetApartmentState(ApartmentState.STA);
                        myThread.Start();
                    }
                }
                catch (Exception er)
                {
                    // Reached when the backup compression or the thread start throws. It restores
                    // only when a non-empty backup zip exists and no cancel is set.
                    Func.SystemLogger(Define.LogStatus.ERROR, this, er.Message + Environment.NewLine + er.StackTrace);

                    try
                    {
                        //20191023 有下到data和app檔案就代表已被改動，所以要用bak還原
                        System.IO.FileInfo f2 = new System.IO.FileInfo(appInstallPath.TrimEnd('\\') + ".bak.zip");
                        // Same guard as the worker-thread restore, combined into one condition.
                        if (cancelDownload == false && !cancelled && System.IO.File.Exists(appInstallPath.TrimEnd('\\') + ".bak.zip") && f2.Length > 0)
                        {
                            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() =>
                            {
                                txt_info.Text = Func.GetResource("APPM.k913").ToString();

                                if (MainContent.NewAppManager == "1" || MainContent.NewAppManager == "2")
                                {
                                    foreach (AppListItemSmall item in AppManagement.self.stackPanel.Children)
                                    {
                                        if (item != null && item.appId == appId)
                                        {
                                            item.btn_cancel.Content = Func.GetResource("APPM.k961", "Restoring").ToString();
                                        }
                                    }
                                }
                            }));

                            // Delete-then-extract, in the same order as the worker-thread restore
                            // and for the same reason.
                            Func.SystemLogger(Define.LogStatus.DEBUG, this, "[appImg_OnCompletedEvent] 2 App更新失敗回復備份，先移除App " + appId);
                            if (Directory.Exists(appInstallPath))
                            {
                                MainContent.DeleteDirectory(appInstallPath, this);
                            }

                            //移除後再回復
                            Func.SystemLogger(Define.LogStatus.DEBUG, this, "[appImg_OnCompletedEvent] 回復備份目錄 " + appInstallPath.TrimEnd('\\') + ".bak.zip");
                            string appInstallPath1 = appInstallPath;
                            string appInstallPath2 = appInstallPath.TrimEnd('\\') + ".bak.zip";
                            string zippath = Prop.AppRootPath + @"7z\7z.exe";
                            if (System.IO.File.Exists(zippath))
                            {
                                Process process = new System.Diagnostics.Process();
                                process.StartInfo.FileName = zippath;
                                process.StartInfo.Arguments = "x \"" + appInstallPath2 + "\" -o\"" + appInstallPath1 + "\" -y -bsp1"; //-y即選yes,-o為指定輸出位置
                                process.StartInfo.UseShellExecute = false;
                                process.StartInfo.RedirectStandardOutput = true;
                                process.StartInfo.RedirectStandardError = true;
                                process.StartInfo.CreateNoWindow = true;
                                process.Start();
                                process.WaitForExit();

                                string appInfofile = MainContent.AppFilesPath + appId + @"\AppInfo.xml";
                                if (appVersion == "")
                                {
                                    appVersion = newAppVersion;
                                }
                                AppBinary.UpdateAppInfo(appInfofile, appId, appName, appVersion, cate, timeStamp, "", statusCode, sid, IconImage);
                            }

                        }
                    }
                    catch (Exception r)
                    {
                        Func.SystemLogger(Define.LogStatus.ERROR, this, r.Message + Environment.NewLine + r.StackTrace);
                    }
                    finally
                    {
                        // As in the worker path, dialog 29 is shown and the window closed whether
                        // or not the restore ran.
                        this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() =>
                        {
                            DialogWindow dialog = new DialogWindow(29, true, appName);
                            try
                            {
                                dialog.Owner = System.Windows.Application.Current.MainWindow as Window;
                            }
                            catch (Exception)
                            {
                                dialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                                dialog.ShowInTaskbar = true;
                                dialog.Title = Func.GetResource("App.LoginWindowTitle", Func.GetResource("App.Name", "").ToString()).ToString() + Func.GetAppGlobalPermanentData("Postfix." + Prop.AppCulture, "", false);
                            }
                            dialog.ShowDialog();
                            dialog.Activate();
                            MainContent.GrayWindow(false);
                            CloseWindow();
                        }));
                    }
                }
            }
            catch (Exception er)
            {
                // An icon decode failure ends here: it is logged only, with no failure event and
                // no close.
                Func.SystemLogger(Define.LogStatus.ERROR, this, er.Message + Environment.NewLine + er.StackTrace);
            }
        }

        /// <summary>
        /// Handles a failure reported by AppBinary. If not cancelled and a non-empty backup exists,
        /// it deletes the install folder and extracts the backup. If deletion fails, it instead
        /// marks the app as not installed in the lists. In every case it then shows dialog 29,
        /// raises OnFailedEvent and closes.
        /// </summary>
        private void appBinary_OnFailedEvent(object sender, EventArgs e)
        {
            try
            {
                if (cancelDownload == false && !cancelled)
                {
                    //20191023 有下到data和app檔案就代表已被改動，所以要用bak還原
                    System.IO.FileInfo f2 = new System.IO.FileInfo(appInstallPath.TrimEnd('\\') + ".bak.zip");
                    if (System.IO.File.Exists(appInstallPath.TrimEnd('\\') + ".bak.zip") && f2.Length > 0)
                    {
                        this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() =>
                        {
                            txt_info.Text = Func.GetResource("APPM.k913").ToString();

                            if (MainContent.NewAppManager == "1" || MainContent.NewAppManager == "2")
                            {
                                foreach (AppListItemSmall item in AppManagement.self.stackPanel.Children)
                                {
                                    if (item != null && item.appId == appId)
                                    {
                                        item.btn_cancel.Content = Func.GetResource("APPM.k961", "Restoring").ToString();
                                    }
                                }
                            }
                        }));

                        Func.SystemLogger(Define.LogStatus.DEBUG, this, "[appBinary_OnFailedEvent] 3 App更新失敗回復備份，先移除App " + appId);
                        {
                            // r is true when the folder is already gone or DeleteDirectory
                            // returned true. Only then is the backup extracted over the empty
                            // location.
                            bool r = !Directory.Exists(appInstallPath) || MainContent.DeleteDirectory(appInstallPath, this);
                            if (r == false)
                            {
                                Func.SystemLogger(Define.LogStatus.DEBUG, this, "[appBinary_OnFailedEvent] 移除App失敗，將App顯示為未安裝 " + appId);
                                // With the folder still present, no restore is attempted and the
                                // lists are changed to show the app as not installed.
                                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() =>
                                {
                                    // In mode "1", the small item shows only its install button
                                    // and the big item is removed from AppList2's wrap panel.
                                    if (MainContent.NewAppManager == "1")
                                    {
                                        // The ToList copies let the loop remove an element without
                                        // changing the collection it is enumerating.
                                        foreach (AppListItemSmall itemsm in AppManagement.self.stackPanel.Children.Cast<AppListItemSmall>().ToList())
                                        {
                                            if (itemsm != null && itemsm.appId == appId)
                                            {
                                                itemsm.btn_install.Visibility = Visibility.Visible;
                                                itemsm.btn_update.Visibility = Visibility.Hidden;
                                                itemsm.btn_delete.Visibility = Visibility.Hidden;
                                                itemsm.btn_cancel.Visibility = Visibility.Hidden;

                                                break;
                                            }
                                        }

                                        foreach (AppListItemBig itembig in AppList2.self.wrapPanel.Children.Cast<AppListItemBig>().ToList())
                                        {
                                            if (itembig != null && itembig.appId == appId)
                                            {
                                                AppList2.self.wrapPanel.Children.Remove(itembig);

                                                break;
                                            }
                                        }
                                    }
                                    else if (MainContent.NewAppManager == "2")
                                    {
                                        foreach (AppListItemSmall itemsm in AppManagement.self.stackPanel.Children.Cast<AppListItemSmall>().ToList())
                                        {
                                            if (itemsm != null && itemsm.appId == appId)
                                            {
                                                AppManagement.self.stackPanel.Children.Remove(itemsm);
                                                break;
                                            }
                                        }

                                        foreach (AppListItemBig2 itembig in MainContent.list_appListItemBig2)
                                        {
                                            if (itembig != null && itembig.appId == appId)
                                            {
                                                itembig.btn_install.Visibility = Visibility.Visible;
                                                itembig.btn_execute.Visibility = Visibility.Hidden;
                                                itembig.btn_comingSoon.Visibility = Visibility.Hidden;

                                                break;
                                            }
                                        }
                                    }
                                }));
                            }
                            else
                            {
                                //移除後再回復
                                Func.SystemLogger(Define.LogStatus.DEBUG, this, "[appBinary_OnFailedEvent] 回復備份目錄 " + appInstallPath.TrimEnd('\\') + ".bak.zip");
                                string appInstallPath1 = appInstallPath;
                                string appInstallPath2 = appInstallPath.TrimEnd('\\') + ".bak.zip";
                                string zippath = Prop.AppRootPath + @"7z\7z.exe";
                                if (System.IO.File.Exists(zippath))
                                {
                                    Process process = new System.Diagnostics.Process();
                                    process.StartInfo.FileName = zippath;
                                    process.StartInfo.Arguments = "x \"" + appInstallPath2 + "\" -o\"" + appInstallPath1 + "\" -y -bsp1"; //-y即選yes,-o為指定輸出位置
                                    process.StartInfo.UseShellExecute = false;
                                    process.StartInfo.RedirectStandardOutput = true;
                                    process.StartInfo.RedirectStandardError = true;
                                    process.StartInfo.CreateNoWindow = true;
                                    process.Start();
                                    process.WaitForExit();

                                    string appInfofile = MainContent.AppFilesPath + appId + @"\AppInfo.xml";
                                    if (appVersion == "")
                                    {
                                        appVersion = newAppVersion;
                                    }
                                    AppBinary.UpdateAppInfo(appInfofile, appId, appName, appVersion, cate, timeStamp, "", statusCode, sid, IconImage);
                                }
                            }

                        }
                    }
                }
            }
            catch (Exception er)
            {
                Func.SystemLogger(Define.LogStatus.ERROR, this, er.Message + Environment.NewLine + er.StackTrace);
            }
            finally
            {
                // Runs on every path, cancelled or not. The dialog is queued to the UI thread,
                // while OnFailedEvent is raised directly on the thread that reported the failure.
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() =>
                {
                    DialogWindow dialog = new DialogWindow(29, true, appName);
                    try
                    {
                        dialog.Owner = System.Windows.Application.Current.MainWindow as Window;
                    }
                    catch (Exception)
                    {
                        dialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                        dialog.ShowInTaskbar = true;
                        dialog.Title = Func.GetResource("App.LoginWindowTitle", Func.GetResource("App.Name", "").ToString()).ToString() + Func.GetAppGlobalPermanentData("Postfix." + Prop.AppCulture, "", false);
                    }
                    dialog.ShowDialog();
                    dialog.Activate();
                }));

                OnFailedEvent(this, null);
            }
            CloseWindow();
        }

        /// <summary>
        /// Marks the end of the download phase. The cancel button is disabled and the label changed
        /// on the UI thread. Subscribers are notified at once, without waiting for that UI update.
        /// </summary>
        private void appBinary_OnCompletedEvent(object sender, EventArgs e)
        {
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() =>
            {
                try
                {
                    btn_cancel.IsEnabled = false;
                    txt_name.Text = appName;
                    txt_info.Text = Func.GetResource("APPM.k909").ToString();
                }
                catch (Exception er)
                {
                    Func.SystemLogger(Define.LogStatus.ERROR, this, er.Message + Environment.NewLine + er.StackTrace);
                }
            }));
            OnDownloadCompletedEvent(this, null);
        }

        /// <summary>
        /// Broadcasts "update"=0 and the new version for this appId. It drops the app from the
        /// pending-update and alert tables and updates the tray icon. It then raises
        /// OnInstalledCompletedEvent, updates the version fields of the matching list items for the
        /// current manager mode, and closes.
        /// </summary>
        private void appBinary_OnInstalledCompletedEvent(object sender, EventArgs e)
        {
            try
            {
                string[] strList_UnUpdate = new string[] { "update", "0" };
                Func.SendMessage(this, Define.MessageType.UPDATE, strList_UnUpdate, appId);
                string[] strList_Version = new string[] { "version", newAppVersion };
                Func.SendMessage(this, Define.MessageType.UPDATE, strList_Version, appId);

                // Each Remove is preceded by ContainsKey, so an app absent from either table is
                // simply skipped.
                if (MainContent.self.hash_update_app.ContainsKey(appId))
                {
                    MainContent.self.hash_update_app.Remove(appId);
                }

                if (MainContent.alertAppid.ContainsKey(appId))
                {
                    MainContent.alertAppid.Remove(appId);
                }

                MainContent.self.ChangeSystemTrayIcon(false);

                // exeFileName is assigned in a queued dispatcher call. OnInstalledCompletedEvent
                // subscribers that run before the dispatcher processes it still see the earlier
                // value.
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() =>
                {
                    AppBinary _appBinary = sender as AppBinary;
                    if (_appBinary != null)
                    {
                        exeFileName = _appBinary.exeFileName;
                    }

                }));

                OnInstalledCompletedEvent(this, null);

                // Both the current and new version fields are set to newAppVersion, so the item no
                // longer reports a pending update. Only the first matching item in each list is
                // changed.
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() =>
                {
                    if (MainContent.NewAppManager == "1")
                    {
                        foreach (var item1 in MainContent.list_appListItemBig)
                        {
                            if (item1.appId == appId)
                            {
                                item1.appVersion = newAppVersion;
                                item1.appNewVersion = newAppVersion;
                                break;
                            }
                        }

                        foreach (AppListItemSmall app in AppManagement.self.stackPanel.Children)
                        {
                            if (app.appId == appId)
                            {
                                app.appVersion = newAppVersion;
                                app.appNewVersion = newAppVersion;
                                break;
                            }
                        }
                    }
                    else if (MainContent.NewAppManager == "2")
                    {
                        foreach (var item1 in MainContent.list_appListItemBig2)
                        {
                            if (item1.appId == appId)
                            {
                                item1.appVersion = newAppVersion;
                                item1.appNewVersion = newAppVersion;
                                break;
                            }
                        }

                        foreach (AppListItemSmall app in AppManagement.self.stackPanel.Children)
                        {
                            if (app.appId == appId)
                            {
                                app.appVersion = newAppVersion;
                                app.appNewVersion = newAppVersion;
                                break;
                            }
                        }
                    }
                    else
                    {
                        foreach (var item1 in AppList.self.stackPanel1.Children)
                        {
                            AppListItem app = item1 as AppListItem;

                            if (app != null)
                            {
                                if (app.appId == appId)
                                {
                                    app.appVersion = newAppVersion;
                                    app.appNewVersion = newAppVersion;
                                    break;
                                }
                            }
                        }
                    }
                }));
                // CloseWindow only queues work, so this catch runs only if queuing itself throws.
                // Its rollback extracts the backup over the existing folder without deleting it
                // first and without rewriting AppInfo.xml.
                try
                {
                    CloseWindow();
                }
                catch (Exception er)
                {
                    //安裝失敗-回滾appid資料夾
                    Func.SystemLogger(Define.LogStatus.ERROR, this, er.Message + Environment.NewLine + er.StackTrace);

                    try
                    {
                        string appInstallPath1 = appInstallPath;
                        string appInstallPath2 = appInstallPath.TrimEnd('\\') + ".bak.zip";
                        string zippath = Prop.AppRootPath + @"7z\7z.exe";
                        if (System.IO.File.Exists(zippath))
                        {
                            Process process = new System.Diagnostics.Process();
                            process.StartInfo.FileName = zippath;
                            process.StartInfo.Arguments = "x \"" + appInstallPath2 + "\" -o\"" + appInstallPath1 + "\" -y -bsp1"; //-y即選yes,-o為指定輸出位置
                            process.StartInfo.UseShellExecute = false;
                            process.StartInfo.RedirectStandardOutput = true;
                            process.StartInfo.RedirectStandardError = true;
                            process.StartInfo.CreateNoWindow = true;
                            process.Start();
                            process.WaitForExit();
                        }
                    }
                    catch (Exception r)
                    {
                        Func.SystemLogger(Define.LogStatus.ERROR, this, r.Message + Environment.NewLine + r.StackTrace);

                    }

                    OnFailedEvent(this, null);
                    CloseWindow();
                }
            }
            catch (Exception er)
            {
                Func.SystemLogger(Define.LogStatus.ERROR, this, er.Message + Environment.NewLine + er.StackTrace);
            }

        }

        /// <summary>
        /// Maps download progress onto the first half of the bar and unzip progress onto the
        /// second. For example, download 60 shows as 30 and unzip 60 shows as 80. A WebException
        /// message from any download closes this dialog.
        /// </summary>
        public void OnFrameworkMessageEx(object sender, Define.MessageType MsgType, object MsgData, object Group)
        {
            if (Group.ToString() == "UpdateDownloadProgressBarValue" + appId)
            {
                // MsgData is parsed as a double with the current culture; text that does not parse
                // throws out of this handler.
                double progressValue = double.Parse(MsgData.ToString()) / 2;
                progress.Value = progressValue;
            }

            if (Group.ToString() == "UpdateUnzipProgressBarValue" + appId)
            {
                double progressValue = double.Parse(MsgData.ToString()) / 2 + 50;
                progress.Value = progressValue;
            }

            if (Group.ToString()=="WebException")
            {
                // The tray balloon appears only when SystemAlertMessage is "1". It uses the
                // APPM.k944 resource, falling back to the exception's own message when that
                // resource is empty.
                if (Func.GetAppCommonProperty("SystemAlertMessage", "1").ToString() == "1")
                {
                    WebException ex = MsgData as WebException;
                    string errorMsg = Func.GetResource("APPM.k944", "").ToString();
                    if (errorMsg == "")
                    {
                        errorMsg = ex.Message;
                    }
                    MainContent.self.ShowSystemTrayMessage(Func.GetResource("App.Name", "APP Manager").ToString() + Func.GetAppGlobalPermanentData("Postfix." + Prop.AppCulture, "", false), errorMsg);
                }

                // The main window is ungrayed and the dialog closed whether or not the tray
                // message was shown.
                MainContent.GrayWindow(false);
                CloseWindow();
            }
        }

        /// <summary>
        /// Loads the picture and builds a 96-pixel icon through MakeIcon with the aspect ratio
        /// kept, then saves it to iconfile. Any failure is logged only.
        /// </summary>
        public void PictureToIcon(string picturefile, string iconfile, int iconsize)
        {
            try
            {
                Icon ico;
                System.Drawing.Image image = System.Drawing.Image.FromFile(picturefile, true);
                Bitmap destBitmap = new Bitmap(iconsize, iconsize, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                ico = MakeIcon(image, 96, true);
                FileStream fs = File.Create(iconfile);
                ico.Save(fs);
                fs.Close();
                ico.Dispose();
                destBitmap.Dispose();
            }
            catch (Exception er)
            {
                Func.SystemLogger(Define.LogStatus.ERROR, this, er.Message + Environment.NewLine + er.StackTrace);
            }

        }

        /// <summary>
        /// Draws the image into a square bitmap, letterboxing it when keepAspectRatio is set and
        /// the sides differ. For size 96, a 200x100 image gives ratio 2, w 96, h 48, x 0, y 24. A
        /// 100x200 image gives ratio 0.5, w 48, h 96, x 24, y 0. Square images, or keepAspectRatio
        /// false, fill the whole square.
        /// </summary>
        private Icon MakeIcon(System.Drawing.Image img, int size, bool keepAspectRatio)
        {
            Bitmap bmp = new Bitmap(size, size);
            Graphics gr = Graphics.FromImage(bmp);

            int x, y, w, h;
            if (!keepAspectRatio || img.Height == img.Width)
            {
                x = y = 0;
                w = h = size;
            }
            else
            {
                float ratio = (float)img.Width / (float)img.Height;
                if (ratio > 1)
                {
                    w = size;
                    h = (int)(size / ratio);
                    x = 0;
                    y = (size - h) / 2;
                }
                else
                {
                    w = (int)(size * ratio);
                    h = size;
                    y = 0;
                    x = (size - w) / 2;
                }
            }

            gr.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            gr.DrawImage(img, x, y, w, h);
            gr.Flush();
            // The icon is created from the bitmap's native icon handle.
            return System.Drawing.Icon.FromHandle(bmp.GetHicon());
        }

        /// <summary>
        /// Can be called from worker threads because it queues the work on the window's dispatcher.
        /// Unregistering the three message groups before Close stops further progress or
        /// WebException messages reaching this instance.
        /// </summary>
        void CloseWindow()
        {
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() =>
            {
                Func.UnRegisterMessage(this, "UpdateDownloadProgressBarValue" + appId);
                Func.UnRegisterMessage(this, "UpdateUnzipProgressBarValue" + appId);
                Func.UnRegisterMessage(this, "WebException");
                this.Close();
            }));
        }
    }
}
