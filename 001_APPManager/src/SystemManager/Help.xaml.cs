/*
 * Runs the help page: the constructor reads app-global settings to show or collapse each help
 * entry, sets the text, wires the click handlers and recolors the text for the dark theme.
 * Clicking an entry opens a configured URL in the shell or through MainContent.ShowWebPage, opens
 * the password-change or error-report dialog, or starts the remote-desktop helper executable. When
 * that executable is missing, a WebClient download writes it to a temporary file in AppRootPath
 * and reports progress through data.Ratio. On completion the file is moved into the helper folder,
 * and the code then either starts it or offers a settings dialog. The isDownloading flag, set when
 * the download starts and cleared by its completion callback, makes further clicks return early
 * while a download runs.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using TCMemberLoginAPILib;

namespace APPManager.SystemManager
{
    /// <summary>
    /// Help.xaml 的互動邏輯
    /// </summary>
    public partial class Help
    {
        /// <summary>
        /// Set to the most recently constructed instance in the constructor; constructing a second
        /// page replaces the reference.
        /// </summary>
        static public Help self;

        /// <summary>
        /// Native window message sent when a window's non-client area is destroyed;
        /// browser_MessageHook reacts to it by closing WebWin.
        /// </summary>
        private const int WM_NCDESTROY = 0x0082;

        /// <summary>
        /// The progress bar's DataContext; Client_DownloadProgressChanged writes the percentage
        /// into Ratio and the completion handler resets it to 0.
        /// </summary>
        public MyData data = new MyData();
        /// <summary>
        /// Set right after a helper download starts and cleared when it completes or a handler
        /// catches an exception; while it is true, grid_remoteDesktop_MouseLeftButtonUp returns
        /// before starting another download.
        /// </summary>
        private bool isDownloading = false;
        /// <summary>
        /// Window whose title browser_LoadCompleted updates and which browser_MessageHook closes
        /// when the hosted browser window is destroyed.
        /// </summary>
        private Window WebWin;

        public Help()
        {
            #region init controled by setting

            // Must run first, because every named XAML element used below is created here.
            InitializeComponent();

            self = this;

            // Settings are compared as strings; only the exact value "1" hides the entry, so the
            // default "0" or any other value leaves it visible.
            var disable_website = I4Framework.Func.GetAppGlobalPermanentData("DisableWebSite", "0");
            if (disable_website == "1")
            {
                this.border_website.Visibility = System.Windows.Visibility.Collapsed;
                this.line_website.Visibility = System.Windows.Visibility.Collapsed;
            }
            var disable_manual = I4Framework.Func.GetAppGlobalPermanentData("DisableManual", "0");
            if (disable_manual == "1")
            {
                this.border_manual.Visibility = System.Windows.Visibility.Collapsed;
                this.line_manual.Visibility = System.Windows.Visibility.Collapsed;
            }

            // Bindings on the progress bar resolve against data, so Ratio changes made by the
            // download handlers appear there.
            this.progress_bar.DataContext = this.data;

            // For NewAppManager "1" or "2" the group box is collapsed and the scroll viewer's
            // margin is zeroed, so the list starts at the edge.
            if (APPManager.MainContent.NewAppManager == "1" || APPManager.MainContent.NewAppManager == "2")
            {
                this.groupBox.Visibility = System.Windows.Visibility.Collapsed;
                this.scrollViewer.Margin = new System.Windows.Thickness(0);
            }

            #endregion

            #region online service

            // An empty OnlineServiceUrl collapses the entry and its separator line, and any other
            // value shows both; the click handler reads the same setting again at click time.
            var online_url = I4Framework.Func.GetAppGlobalPermanentData("OnlineServiceUrl", "").ToString();
            if (online_url == "")
            {
                this.border_onlineService.Visibility = System.Windows.Visibility.Collapsed;
                this.line_online.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                this.border_onlineService.Visibility = System.Windows.Visibility.Visible;
                this.line_online.Visibility = System.Windows.Visibility.Visible;
            }

            #endregion

            #region history data  online download
            // The history-download entry appears only when MainWindowPostfix is "4" and
            // HistoryDataDownloadUrl is non-empty; any other postfix collapses it whatever the
            // URL.
            if(MainContent.MainWindowPostfix == "4")
            {
                var download_url = I4Framework.Func.GetAppGlobalPermanentData("HistoryDataDownloadUrl", "").ToString();
                if (download_url == "")
                {
                    this.border_historyDataDownload.Visibility = System.Windows.Visibility.Collapsed;
                    this.line_history.Visibility = System.Windows.Visibility.Collapsed;
                }
                else
                {
                    this.border_historyDataDownload.Visibility = System.Windows.Visibility.Visible;
                    this.line_history.Visibility = System.Windows.Visibility.Visible;
                }
            }
            else
            {
                this.border_historyDataDownload.Visibility = Visibility.Collapsed;
                this.line_history.Visibility = Visibility.Collapsed;
            }
            #endregion

            #region  school 
            // The school entry follows the same pattern: it needs NewAppManager "2" and a
            // non-empty SchoolUrl.
            if (MainContent.NewAppManager == "2")
            {
                var school_url = I4Framework.Func.GetAppGlobalPermanentData("SchoolUrl", "").ToString();
                if (school_url == "")
                {
                    this.border_school.Visibility = System.Windows.Visibility.Collapsed;
                    this.line_school.Visibility = System.Windows.Visibility.Collapsed;
                }
                else
                {
                    this.border_school.Visibility = System.Windows.Visibility.Visible;
                    this.line_school.Visibility = System.Windows.Visibility.Visible;
                } 
            }
            else
            {
                this.border_school.Visibility = Visibility.Collapsed;
                this.line_school.Visibility = Visibility.Collapsed;
            }
            #endregion

            #region setting mouse event

            // Resource strings store line breaks as a literal backslash followed by n; replacing
            // that pair with CR LF makes the TextBlock wrap where intended.
            this.text1.Text = I4Framework.Func.GetResource("SM.k301", "").ToString().Replace("\\n", "\r\n");

            this.text4.Text = I4Framework.Func.GetResource("SM.k303", "").ToString().Replace("\\n", "\r\n");
            this.text5.Text = I4Framework.Func.GetResource("SM.k304", "").ToString().Replace("\\n", "\r\n");

            // Every clickable row reacts on left-button release rather than on press.
            this.grid1.MouseLeftButtonUp += this.grid1_MouseLeftButtonUp;
            this.grid2.MouseLeftButtonUp += this.grid2_MouseLeftButtonUp;
            this.grid3.MouseLeftButtonUp += new MouseButtonEventHandler(grid3_MouseLeftButtonUp);
            this.grid4.MouseLeftButtonUp += new MouseButtonEventHandler(grid4_MouseLeftButtonUp);
            this.grid_remoteDesktop.MouseLeftButtonUp += new MouseButtonEventHandler(grid_remoteDesktop_MouseLeftButtonUp);
            this.grid_onlineService.MouseLeftButtonUp += new MouseButtonEventHandler(grid_onlineService_MouseLeftButtonUp);
            this.grid_historyDataDownload.MouseLeftButtonUp += new MouseButtonEventHandler(grid_historyDataDownload_MouseLeftButtonUp);
            this.grid_school.MouseLeftButtonUp += new MouseButtonEventHandler(grid_school_MouseLeftButtonUp);
            this.btn_showTCore.Click += new System.Windows.RoutedEventHandler(btn_showTCore_Click);
            this.btn_showDebugInfo.Click += new System.Windows.RoutedEventHandler(btn_showDebugInfo_Click);
            this.text2.MouseLeftButtonUp += new MouseButtonEventHandler(text2_MouseLeftButtonUp);
            this.text2_1.MouseLeftButtonUp += new MouseButtonEventHandler(text2_1_MouseLeftButtonUp);

            // First version of the tooltip, with store server and region; UserControl_Loaded
            // rebuilds it and may append update notes.
            this.text2.ToolTip = "Server: " + APPManager.MainContent.AppStore_URL + Environment.NewLine + "Region: " + APPManager.MainContent.region;

            // Sets the remote-desktop label to the start or install text, or collapses the entry,
            // depending on the executable and the configured download URL.
            ShowRemoteDesktopItem();

            var _loginWindowKey = I4Framework.Func.GetAppGlobalPermanentData("LoginWindowKey", "");
            // With no LoginWindowKey and NewAppManager "0", the error-report and remote-desktop
            // entries are collapsed; this runs after ShowRemoteDesktopItem, so it overrides the
            // visibility that method chose.
            if (_loginWindowKey == "" && MainContent.NewAppManager == "0")
            {
                this.border_errorReport.Visibility = System.Windows.Visibility.Collapsed;
                this.border_remoteDesktop.Visibility = System.Windows.Visibility.Collapsed;
            }

            // Dark theme only: description texts get a fixed hex color and item titles turn white;
            // other themes keep the colors from XAML.
            if (MainContent.AppExtendedResources == "Dark")
            {
                this.text1.Foreground = new System.Windows.Media.BrushConverter().ConvertFromString("#D1D1D1") as System.Windows.Media.Brush;
                this.text2.Foreground = new System.Windows.Media.BrushConverter().ConvertFromString("#D1D1D1") as System.Windows.Media.Brush;
                this.text2_1.Foreground = new System.Windows.Media.BrushConverter().ConvertFromString("#D1D1D1") as System.Windows.Media.Brush;
                this.text2_2.Foreground = new System.Windows.Media.BrushConverter().ConvertFromString("#D1D1D1") as System.Windows.Media.Brush;
                this.text3.Foreground = new System.Windows.Media.BrushConverter().ConvertFromString("#D1D1D1") as System.Windows.Media.Brush;
                this.text4.Foreground = new System.Windows.Media.BrushConverter().ConvertFromString("#D1D1D1") as System.Windows.Media.Brush;
                this.text5.Foreground = new System.Windows.Media.BrushConverter().ConvertFromString("#D1D1D1") as System.Windows.Media.Brush;

                this.text_item1.Foreground = System.Windows.Media.Brushes.White;
                this.text_item2.Foreground = System.Windows.Media.Brushes.White;
                this.text_item3.Foreground = System.Windows.Media.Brushes.White;
                this.text_item4.Foreground = System.Windows.Media.Brushes.White;
                this.text_remoteDesktop.Foreground = System.Windows.Media.Brushes.White;
                this.text_onlineService.Foreground = System.Windows.Media.Brushes.White;

                this.text_historyDataDownload.Foreground = System.Windows.Media.Brushes.White;
                this.text_school.Foreground = System.Windows.Media.Brushes.White;
            }
            #endregion
        }

        /// <summary>
        /// Looks for the culture-specific helper executable under AppRootPath, then for the
        /// culture-neutral one, and returns false if neither exists so the caller can download it.
        /// Otherwise it shows a loading dialog, starts the process and returns true at once. A
        /// background thread polls every 100 ms until the process has a main window handle or a
        /// poll throws. It then removes the gray overlay and closes the dialog on the UI thread, so
        /// true only means the start was attempted.
        /// </summary>
        private bool StartRemoteDesktop()
        {
            // The culture-specific file name is built from AppCulture; the culture-neutral name
            // below is the fallback.
            string file = I4Framework.Prop.AppRootPath + @"TeamViewer\TeamViewerQS_" + I4Framework.Prop.AppCulture + ".exe";

            if (!File.Exists(file))
            {
                file = I4Framework.Prop.AppRootPath + @"TeamViewer\TeamViewerQS.exe";
            }

            // A missing executable is reported only through the false return; the click handler
            // takes that as the cue to download.
            if (File.Exists(file))
            {
                System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo(file);
                FileInfo fi = new FileInfo(file);
                // The working directory is the executable's own folder, so relative paths used by
                // the helper resolve beside it.
                startInfo.WorkingDirectory = fi.DirectoryName;
                startInfo.UseShellExecute = false;
                startInfo.CreateNoWindow = true;

                // The runas verb is set only when the user is in the Administrator role and the OS
                // major version is 6 or higher.
                if (MainContent.IsInRole_Administrator && Environment.OSVersion.Version.Major >= 6)
                {
                    startInfo.Verb = "runas";
                }
                // The loading dialog stays open until the polling thread below posts its cleanup;
                // every close of it happens on the UI thread.
                DialogWindow loadingDialog = new DialogWindow(4, false, I4Framework.Func.GetResource("APPM.k012", "Remote Desktop").ToString(), "", true);
                try
                {
                    // Setting Owner throws if the main window cannot own the dialog; the catch
                    // then centers the dialog on the screen instead.
                    loadingDialog.Owner = Application.Current.MainWindow;
                    if (MainContent.MainWindowPostfix == "4")
                    {
                        loadingDialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    }
                }
                catch (Exception) { loadingDialog.WindowStartupLocation = WindowStartupLocation.CenterScreen; }
                loadingDialog.Show(); loadingDialog.Activate();
                System.Diagnostics.Process eprocess = System.Diagnostics.Process.Start(startInfo);
                eprocess.EnableRaisingEvents = true;

                // If no process object came back, the overlay and the dialog are removed at once,
                // without waiting for the thread.
                if (eprocess == null)
                {
                    MainContent.GrayWindow(false);
                    if (loadingDialog != null)
                    {
                        loadingDialog.Close();
                        loadingDialog = null;
                    }
                }

                // The worker thread writes this variable through the closure, and the loop below
                // checks it.
                IntPtr hwnd = IntPtr.Zero;

                // Polling runs off the UI thread so the interface keeps responding while the
                // helper starts.
                Thread thread = new Thread((new ThreadStart(delegate
                {
                    try
                    {
                        hwnd = eprocess.MainWindowHandle;
                        // The loop ends only when a window handle appears or
                        // Refresh/GetProcessById throws, for example after the process has exited;
                        // it has no time limit of its own.
                        while (hwnd == IntPtr.Zero)
                        {
                            try
                            {
                                Thread.Sleep(100);
                                eprocess.Refresh();//更新內容
                                // Fetching the process again by id gives an object whose
                                // MainWindowHandle reflects the windows it has now.
                                eprocess = System.Diagnostics.Process.GetProcessById(eprocess.Id);
                                hwnd = eprocess.MainWindowHandle;
                            }
                            catch (Exception)
                            {
                                break;
                            }
                        }

                        // GrayWindow and the dialog belong to the UI thread, so the cleanup is
                        // posted to the Dispatcher instead of running on the worker.
                        this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new ThreadStart(delegate
                        {
                            try
                            {
                                MainContent.GrayWindow(false);
                            }
                            catch (Exception)
                            {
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
                        // The finally posts the same cleanup again, so it also runs if the polling
                        // block throws; because the first cleanup sets loadingDialog to null, the
                        // second Close is skipped.
                        this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new ThreadStart(delegate
                        {
                            MainContent.GrayWindow(false);
                            if (loadingDialog != null)
                            {
                                loadingDialog.Close();
                                loadingDialog = null;
                            }
                        }));
                    }
                })));
                // The thread makes no UI or COM calls itself; it only polls the process and posts
                // work to the dispatcher.
                thread.SetApartmentState(ApartmentState.MTA);
                thread.Start();
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Opens SchoolUrl with the shell's default handler; an empty setting does nothing, and
        /// exceptions are logged and clear isDownloading.
        /// </summary>
        private void grid_school_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                var school_url = I4Framework.Func.GetAppGlobalPermanentData("SchoolUrl", "").ToString();
                if (school_url != "")
                {
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(school_url));
                }
            }
            catch (Exception e1)
            {
                I4Framework.Func.SystemLogger(I4Framework.Define.LogStatus.Error, this, new string[] { e1.Message + Environment.NewLine + e1.StackTrace });
                isDownloading = false;
            }
        }

        /// <summary>
        /// Opens HistoryDataDownloadUrl through the shell; an empty value does nothing, and
        /// failures are only logged.
        /// </summary>
        private void grid_historyDataDownload_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                var download_url = I4Framework.Func.GetAppGlobalPermanentData("HistoryDataDownloadUrl", "").ToString();
                if (download_url != "")
                {
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(download_url));
                }
            }
            catch (Exception e1)
            {
                I4Framework.Func.SystemLogger(I4Framework.Define.LogStatus.Error, this, new string[] { e1.Message + Environment.NewLine + e1.StackTrace });
                isDownloading = false;
            }
        }

        /// <summary>
        /// Opens OnlineServiceUrl through the shell when it is set; errors are logged instead of
        /// shown.
        /// </summary>
        private void grid_onlineService_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                var online_url = I4Framework.Func.GetAppGlobalPermanentData("OnlineServiceUrl", "").ToString();
                if (online_url != "")
                {
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(online_url));
                }
            }
            catch (Exception e1)
            {
                I4Framework.Func.SystemLogger(I4Framework.Define.LogStatus.Error, this, new string[] { e1.Message + Environment.NewLine + e1.StackTrace });
                isDownloading = false;
            }
        }

        /// <summary>
        /// Tries the installed helper first. If the helper folder is missing or StartRemoteDesktop
        /// finds no executable, it downloads the culture's configured installer URL into
        /// AppRootPath. Client_DownloadFileCompleted finishes the job: it moves the file into place
        /// and launches it.
        /// </summary>
        private void grid_remoteDesktop_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                bool download = false;
                if (System.IO.Directory.Exists(I4Framework.Prop.AppRootPath + "TeamViewer"))
                {
                    string file = I4Framework.Prop.AppRootPath + @"TeamViewer\TeamViewerQS_" + I4Framework.Prop.AppCulture + ".exe";

                    if (!File.Exists(file))
                    {
                        file = I4Framework.Prop.AppRootPath + @"TeamViewer\TeamViewerQS.exe";
                    }

                    // False here means the folder exists but holds neither executable, so the
                    // download path is taken.
                    bool ret = StartRemoteDesktop();
                    if (!ret)
                    {
                        download = true;
                    }
                }
                else
                {
                    download = true;
                }

                if (download)
                {
                    // A click while a download is running is ignored, so one download runs at a
                    // time.
                    if (isDownloading) { return; }
                    using (WebClient Client = new WebClient())
                    {
                        string url = I4Framework.Func.GetAppGlobalPermanentData("TeamViewerUrl_" + I4Framework.Prop.AppCulture, "");

                        // With no URL for the current culture there is nothing to fetch;
                        // ShowRemoteDesktopItem collapses the entry in the same case.
                        if (url == "") { return; }

                        // The download goes into AppRootPath, not the helper folder, and the
                        // completion handler copies it there; a leftover file from an earlier
                        // attempt is deleted first so the new download starts clean.
                        string tmp_file = I4Framework.Prop.AppRootPath + @"TeamViewerQS_" + I4Framework.Prop.AppCulture + ".exe";

                        if (System.IO.File.Exists(tmp_file))
                        {
                            System.IO.File.Delete(tmp_file);
                        }
                        Client.DownloadProgressChanged += new System.Net.DownloadProgressChangedEventHandler(Client_DownloadProgressChanged);
                        Client.DownloadFileCompleted += new System.ComponentModel.AsyncCompletedEventHandler(Client_DownloadFileCompleted);
                        // DownloadFileAsync returns immediately; progress and completion arrive
                        // through the two handlers subscribed above, and isDownloading is set only
                        // after the start call succeeds.
                        Client.DownloadFileAsync(new System.Uri(url), tmp_file);
                        isDownloading = true;
                    }
                }
            }
            catch (Exception e1)
            {
                I4Framework.Func.SystemLogger(I4Framework.Define.LogStatus.Error, this, new string[] { e1.Message + Environment.NewLine + e1.StackTrace });
                isDownloading = false;
            }
        }

        /// <summary>
        /// Clears the flag and the progress first, so every later path leaves the UI reset. After
        /// an error or a cancel it deletes the partial temp file and stops. Otherwise the temp file
        /// replaces any executable in the helper folder, which is created if needed, and the label
        /// is refreshed. The Common install flag and postfix "4" then decide between offering the
        /// settings dialog and starting the helper directly.
        /// </summary>
        private void Client_DownloadFileCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            try
            {
                this.isDownloading = false;
                this.data.Ratio = 0;
                string temp = I4Framework.Prop.AppRootPath + @"TeamViewerQS_" + I4Framework.Prop.AppCulture + ".exe";
                string file = I4Framework.Prop.AppRootPath + @"TeamViewer\TeamViewerQS_" + I4Framework.Prop.AppCulture + ".exe";
                if (e.Error != null || e.Cancelled)
                {
                    if (File.Exists(temp))
                    {
                        File.Delete(temp);
                    }
                    return;
                }
                if (File.Exists(temp))
                {
                    if (!System.IO.Directory.Exists(I4Framework.Prop.AppRootPath + "TeamViewer"))
                    {
                        System.IO.Directory.CreateDirectory(I4Framework.Prop.AppRootPath + "TeamViewer");
                    }
                    // Overwrite is true, so an older executable is replaced; the temp file is
                    // deleted only after the copy succeeds.
                    File.Copy(temp, file, true);
                    File.Delete(temp);
                }


                // The culture-specific executable now exists, so the label switches from the
                // install text to the start text.
                ShowRemoteDesktopItem();
                if (Common.install_teamviewer_enable_mcgo && APPManager.MainContent.MainWindowPostfix == "4")
                {
                    // The flag is cleared before the dialog is shown, so the next completed
                    // download starts the helper instead of repeating the offer.
                    Common.install_teamviewer_enable_mcgo = false;

                    DialogWindow dw = new DialogWindow(52, true, "", "", true);
                    try
                    {
                        // Owned by the help window when possible; if that throws, the dialog
                        // stands alone: centered, shown in the taskbar and titled with the app
                        // name plus the culture postfix.
                        dw.Owner = MainContent.helpWin;
                    }
                    catch (Exception)
                    {
                        dw.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
                        dw.ShowInTaskbar = true;
                        dw.Title = I4Framework.Func.GetResource("App.LoginWindowTitle", I4Framework.Func.GetResource("App.Name", "").ToString()).ToString() +
                                   I4Framework.Func.GetAppGlobalPermanentData("Postfix." + I4Framework.Prop.AppCulture, "");
                    }
                    dw.ShowDialog(); dw.Activate();
                    // Only an explicit true result hides the help window and shows the settings
                    // window, reusing and reloading an existing instance if there is one.
                    if (dw.DialogResult.HasValue)
                    {
                        if (dw.DialogResult == true)
                        {
                            MainContent.helpWin.Hide();
                            if (MainContent.mcgoWin == null)
                            {
                                MainContent.mcgoWin = new MCgoSettingWindow();
                            }
                            else
                            {
                                MainContent.mcgoWin.Reload();
                            }
                            MainContent.mcgoWin.Show();
                            MainContent.mcgoWin.Activate();
                        }
                    }
                }
                else
                {
                    // Without the offer, the newly installed helper is started directly.
                    StartRemoteDesktop();
                }
            }
            catch (Exception e1)
            {
                I4Framework.Func.SystemLogger(I4Framework.Define.LogStatus.Error, this, new string[] { e1.Message + Environment.NewLine + e1.StackTrace });
            }
        }

        /// <summary>
        /// Percentage to two decimals, rounded half away from zero: 1,234,567 of 5,000,000 bytes
        /// gives 24.69134, shown as 24.69. When the server sends no length, TotalBytesToReceive is
        /// -1 and the ratio comes out negative.
        /// </summary>
        private void Client_DownloadProgressChanged(object sender, System.Net.DownloadProgressChangedEventArgs e)
        {
            double bytesIn = e.BytesReceived;
            double totalBytes = e.TotalBytesToReceive;
            double ratio = Math.Round(bytesIn / totalBytes * 100, 2, MidpointRounding.AwayFromZero);
            this.data.Ratio = ratio;
        }

        /// <summary>
        /// Only the culture-specific executable counts here, not the culture-neutral fallback that
        /// StartRemoteDesktop also accepts. If it exists the start text is shown; if not, a
        /// configured URL gives the install text and an empty one collapses the entry.
        /// </summary>
        private void ShowRemoteDesktopItem()
        {
            try
            {
                if (File.Exists(I4Framework.Prop.AppRootPath + @"TeamViewer\TeamViewerQS_" + I4Framework.Prop.AppCulture + ".exe"))
                {
                    this.text_remoteDesktop.Text = I4Framework.Func.GetResource("APPM.k012", "Remote Desktop Help").ToString();
                }
                else
                {
                    var url = I4Framework.Func.GetAppGlobalPermanentData("TeamViewerUrl_" + I4Framework.Prop.AppCulture, "");

                    if (url == "")
                    {
                        this.border_remoteDesktop.Visibility = System.Windows.Visibility.Collapsed;
                    }
                    else
                    {
                        this.text_remoteDesktop.Text = I4Framework.Func.GetResource("APPM.k014", "Install Remote Desktop Help").ToString();
                    }
                }
            }
            catch (Exception e)
            {
                I4Framework.Func.SystemLogger(I4Framework.Define.LogStatus.Error, this, new string[] { e.Message + Environment.NewLine + e.StackTrace });
            }
        }

        private void text2_1_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
        }

        private void text2_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Writes each key of MainContent.alertAppid with its value to the debug log, one log line
        /// per entry; an empty dictionary logs nothing.
        /// </summary>
        private void btn_showDebugInfo_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                foreach (var item in APPManager.MainContent.alertAppid.Keys)
                {
                    I4Framework.Func.SystemLogger(I4Framework.Define.LogStatus.Debug, this,
                        new string[] { item + " " + APPManager.MainContent.alertAppid[item].ToString() });
                }
            }
            catch (Exception e1)
            {
                I4Framework.Func.SystemLogger(I4Framework.Define.LogStatus.Error, this, new string[] { e1.Message + Environment.NewLine + e1.StackTrace });
            }
        }

        /// <summary>
        /// Acts only when Control is the only modifier held at click time, so Ctrl+Shift does not
        /// match; it asks the member-login API to show its login information.
        /// </summary>
        private void btn_showTCore_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                if (System.Windows.Forms.Control.ModifierKeys == System.Windows.Forms.Keys.Control)
                {
                    object value = null;
                    APPManager.MainContent.memberAPI.DoSomething((int)TCMemberLoginAPILib.MEMBERLOGIN_API_FUNCTION.FUNC_SHOW_MEMBERLOGIN_INFO, 1, "", ref value);
                }
            }
            catch (Exception e1) { I4Framework.Func.SystemLogger(I4Framework.Define.LogStatus.Error, this, new string[] { e1.Message + Environment.NewLine + e1.StackTrace }); }
        }

        /// <summary>
        /// When LoginWindowKey is set and is not "Algo", the in-app change-password dialog opens;
        /// otherwise ChangePwdUrl opens through ShowWebPage. The account is the broker ID, a colon,
        /// then login_id for loginType 0 or Common.id otherwise; "B01" and "user1" give
        /// "B01:user1".
        /// </summary>
        private void grid4_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                var _loginWindowKey = I4Framework.Func.GetAppGlobalPermanentData("LoginWindowKey", "");
                if (_loginWindowKey != "Algo" && _loginWindowKey != "")
                {
                    // The main window is grayed for the modal dialog and restored when it returns
                    // with a DialogResult value.
                    APPManager.MainContent.GrayWindow(true);
                    DialogWindow_ChangePassword dw = new DialogWindow_ChangePassword(1);
                    if (Common.loginType == 0)
                    {
                        dw.broker_account = Common.TradeBrokerID + ":" + APPManager.MainContent.login_id;
                    }
                    else
                    {
                        dw.broker_account = Common.TradeBrokerID + ":" + Common.id;
                    }

                    dw.Title = I4Framework.Func.GetResource("APPM.k1910", "Change Password").ToString();
                    dw.text_title.Text = dw.Title;

                    dw.ShowDialog();
                    if (dw.DialogResult.HasValue)
                    {
                        APPManager.MainContent.GrayWindow(false);
                    }
                }
                else
                {
                    APPManager.MainContent.self.ShowWebPage(Application.Current.MainWindow, I4Framework.Func.GetAppGlobalPermanentData("ChangePwdUrl", ""), true);
                }
            }
            catch (Exception e1) { I4Framework.Func.SystemLogger(I4Framework.Define.LogStatus.Error, this, new string[] { e1.Message + Environment.NewLine + e1.StackTrace }); }
        }

        /// <summary>
        /// Copies the loaded page's title into WebWin; Document is read as dynamic because
        /// WebBrowser exposes it only as an untyped COM object.
        /// </summary>
        private void browser_LoadCompleted(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            try
            {
                System.Windows.Controls.WebBrowser browser = sender as System.Windows.Controls.WebBrowser;
                if (browser != null)
                {
                    dynamic doc = browser.Document;
                    this.WebWin.Title = doc.Title;
                }
            }
            catch (Exception e1) { I4Framework.Func.SystemLogger(I4Framework.Define.LogStatus.Error, this, new string[] { e1.Message + Environment.NewLine + e1.StackTrace }); }
        }

        /// <summary>
        /// Window-procedure hook: when the hosted browser window receives WM_NCDESTROY, the
        /// enclosing WebWin is closed as well. handled stays false and zero is returned, so other
        /// messages are processed normally.
        /// </summary>
        private IntPtr browser_MessageHook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {
                case WM_NCDESTROY:
                    this.WebWin.Close();
                    break;
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// Opens the error-report dialog modally, owned by the help window for postfix "4" and by
        /// the main window otherwise; if setting the owner throws, the dialog is centered on the
        /// screen.
        /// </summary>
        private void grid3_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                DialogWindow_ErrorReport dw = new DialogWindow_ErrorReport(0, "", "");
                try
                {
                    if (APPManager.MainContent.MainWindowPostfix == "4")
                    {
                        dw.Owner = MainContent.helpWin;
                        dw.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    }
                    else
                    {
                        dw.Owner = Application.Current.MainWindow;
                    }
                }
                catch (Exception) { dw.WindowStartupLocation = WindowStartupLocation.CenterScreen; }
                dw.ShowDialog();
            }
            catch (Exception e1) { I4Framework.Func.SystemLogger(I4Framework.Define.LogStatus.Error, this, new string[] { e1.Message + Environment.NewLine + e1.StackTrace }); }
        }

        /// <summary>
        /// HelpSite2 takes precedence, falling back to the app's HelpSite property. An "ex:" prefix
        /// is added unless the URL already starts with it in any case, so "EX:" values stay
        /// unchanged. If ShowWebPage throws, the URL, possibly already prefixed, is passed to an
        /// external browser started by process name.
        /// </summary>
        private void grid2_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Read outside the try so the catch can still hand the URL to the fallback browser.
            string url = I4Framework.Func.GetAppGlobalPermanentData("HelpSite2", I4Framework.Func.GetAppProperty("HelpSite", "").ToString(), false).ToString();

            try
            {
                if (!url.ToLower().StartsWith("ex:"))
                {
                    url = "ex:" + url;
                }
                APPManager.MainContent.self.ShowWebPage(Application.Current.MainWindow, url, false);
            }
            catch (Exception e1)
            {
                I4Framework.Func.SystemLogger(I4Framework.Define.LogStatus.Error, this, new string[] { e1.Message + Environment.NewLine + e1.StackTrace });
                System.Diagnostics.Process.Start("iexplore", url);
            }
        }

        /// <summary>
        /// Same flow as grid2, with HelpSite1 and the app's WebSite property as the fallback.
        /// </summary>
        private void grid1_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            string url = I4Framework.Func.GetAppGlobalPermanentData("HelpSite1", I4Framework.Func.GetAppProperty("WebSite", "").ToString(), false).ToString();

            try
            {
                if (!url.ToLower().StartsWith("ex:"))
                {
                    url = "ex:" + url;
                }
                APPManager.MainContent.self.ShowWebPage(Application.Current.MainWindow, url, false);
            }
            catch (Exception e1)
            {
                I4Framework.Func.SystemLogger(I4Framework.Define.LogStatus.Error, this, new string[] { e1.Message + Environment.NewLine + e1.StackTrace });
                System.Diagnostics.Process.Start("iexplore", url);
            }
        }

        /// <summary>
        /// Reads the manager and core keys and versions from update.xml; if the file is missing
        /// they stay empty and the labels show only their prefixes. Update notes in
        /// MainContent.manager_update_info stored under those keys are appended to the version
        /// tooltips. It then fills the account line, sets the star, and reschedules MainContent's
        /// update and app-id timers.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                string xml_updateInfo = I4Framework.Prop.AppRootPath + "update.xml";

                string AppManagerKey = "";
                string AppManagerCurrVer = "";
                string TCoreKey = "";
                string TCoreCurrVer = "";

                if (System.IO.File.Exists(xml_updateInfo))
                {
                    var pp = new I4Framework.Serializable.Property<string, string>();

                    using (System.Xml.XmlTextReader xtr = new System.Xml.XmlTextReader(xml_updateInfo))
                    {
                        pp.ReadXml(xtr);
                        xtr.Close();
                    }

                    // These keys connect this install to its entries in manager_update_info below.
                    AppManagerKey = pp["AppManagerKey"];
                    AppManagerCurrVer = pp["AppManagerCurrVer"];
                    TCoreKey = pp["TCoreKey"];
                    TCoreCurrVer = pp["TCoreCurrVer"];

                    try
                    {
                        // The tooltip is rebuilt on every load, so notes from earlier loads are
                        // not added twice.
                        this.text2.ToolTip = "Server: " + APPManager.MainContent.AppStore_URL + Environment.NewLine + "Region: " + APPManager.MainContent.region;
                        // Notes are appended only if the key exists and the text is not blank; the
                        // two newlines leave an empty line between region and notes.
                        if (APPManager.MainContent.manager_update_info.ContainsKey(AppManagerKey)
                            && APPManager.MainContent.manager_update_info[AppManagerKey].Trim() != "")
                        {
                            this.text2.ToolTip = this.text2.ToolTip + Environment.NewLine;

                            this.text2.ToolTip = this.text2.ToolTip + Environment.NewLine;

                            this.text2.ToolTip = this.text2.ToolTip + MainContent.manager_update_info[AppManagerKey];
                        }


                        // The core tooltip is also reset on each load before any note is added.
                        this.text2_1.ToolTip = "";
                        if (APPManager.MainContent.manager_update_info.ContainsKey(TCoreKey)
                            && APPManager.MainContent.manager_update_info[TCoreKey].Trim() != "")
                        {
                            if (this.text2_1.ToolTip.ToString().Trim() != "")
                            {
                                this.text2_1.ToolTip = this.text2_1.ToolTip + Environment.NewLine;
                            }
                            this.text2_1.ToolTip = this.text2_1.ToolTip + MainContent.manager_update_info[TCoreKey];
                        }
                    }
                    catch (Exception) { }
                }
                // Version line: the app name "APP Manager" with an empty postfix and version 1.2.3
                // gives "APP Manager: 1.2.3".
                this.text2.Text = I4Framework.Func.GetResource("App.Name", "APP Manager").ToString() + I4Framework.Func.GetAppGlobalPermanentData("Postfix." + I4Framework.Prop.AppCulture, "") + ": " + AppManagerCurrVer;
                this.text2_1.Text = "Core: " + TCoreCurrVer;
                // The CEF line is made visible only when a version is known; otherwise its XAML
                // visibility stays as it is.
                if (APPManager.MainContent.CEFVersion != "")
                {
                    this.text2_2.Text = "CEF: " + APPManager.MainContent.CEFVersion;
                    this.text2_2.Visibility = System.Windows.Visibility.Visible;
                } 
                // The account shown is login_id for loginType 0 and Common.id otherwise, the same
                // choice grid4 makes.
                if (Common.loginType == 0)
                {

                    this.text3.Text = I4Framework.Func.GetResource("SM.k302", "").ToString().Replace("\\n", "\r\n") + APPManager.MainContent.login_id;
                }
                else
                {
                    this.text3.Text = I4Framework.Func.GetResource("SM.k302", "").ToString().Replace("\\n", "\r\n") + Common.id;
                }

                // The star is visible when MainContent.UpdateBeta is "2", or when it is "1" and
                // the common OnlyRelease property is "0"; every other case hides the star, which
                // still keeps its layout space.
                string UpdateBeta = "1";
                if (APPManager.MainContent.UpdateBeta == "2") { UpdateBeta = "0"; }
                else if (APPManager.MainContent.UpdateBeta == "1" && I4Framework.Func.GetAppCommonProperty("OnlyRelease", "1").ToString() == "0") { UpdateBeta = "0"; }
                else { UpdateBeta = "1"; }

                if (UpdateBeta == "0")
                {
                    this.img_star.Visibility = System.Windows.Visibility.Visible;
                }
                else if (UpdateBeta == "1")
                {
                    this.img_star.Visibility = System.Windows.Visibility.Hidden;
                }



                //timer-----------------------------
                APPManager.MainContent.self.updateTimer.Change(1000, APPManager.MainContent.self.timerStartTime);
                // Like the update timer on the line above, the app-id timer fires after 1000 ms
                // and then repeats at its configured period.
                APPManager.MainContent.self.appIdListTimer.Change(1000, APPManager.MainContent.self.appIdListTimerStartTime);
                //-----------------------------timer
            }
            catch (Exception e1) { I4Framework.Func.SystemLogger(I4Framework.Define.LogStatus.Error, this, new string[] { e1.Message + Environment.NewLine + e1.StackTrace }); }
        }
    }
}
