/*
 * Displays one app as a larger tile with its name, localized category, target audience, icon,
 * favorite star, and install, execute or coming-soon buttons, plus a progress bar. The constructor
 * reads AppInfo.xml to choose which buttons show, and registers framework message groups keyed by
 * appId. OnFrameworkMessageEx maps those messages onto the bar: download fills 0–50 and unzip
 * fills 50–100. Clicking the border fills the shared AppInfoPage2 from this tile and shows it,
 * install defers to the matching AppListItemSmall, and execute launches through
 * MainContent.self.ExecuteApp. When no icon is present at Loaded, it downloads one on a worker
 * thread, retries after ten seconds on failure, and sets the result on the UI thread through the
 * Dispatcher.
 */
using APPManager.Download;
using I4Framework;
using static I4Framework.Define;
using I4Framework.Serializable;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace APPManager
{
    /// <summary>
    /// AppListItemBig2.xaml 的互動邏輯
    /// </summary>
    public partial class AppListItemBig2 : UserControl
    {
        //**====================
        //** Invoke from external
        //*********************
        //** Common variables
        //*********************
        [DefaultValue(DragDropEffects.None)]
        public DragDropEffects dragDropEffect { get; set; }
        public string statusCode;
        public bool isReview;
        public bool needUpdate;
        public System.Drawing.Image IconImage;
        public bool favorite;
        //*********************
        //** Specific variables
        //*********************
        public string appId = "", appName = "", appVersion = "", appNewVersion = "", cate = "", appTimeStamp = "", ExeFileName = "", appWorkingPath = "", IconFileName = "", forceUpdate = "";
        /// <summary>
        /// Becomes progress_bar's DataContext in the constructor; OnFrameworkMessageEx writes its
        /// Ratio.
        /// </summary>
        public AppListItemData data = new AppListItemData();

        //**--------------------
        //** Structure
        //*********************
        public AppListItemBig2(string appid, string appname, string appnewversion, string status_code, string cate, string force_update, string target_audience)
        {
            InitializeComponent();
            // Set right after InitializeComponent, so progress messages arriving at any later time
            // reach the bar.
            progress_bar.DataContext = data;
            appId           = appid;
            appName         = appname;
            appNewVersion   = appnewversion;
            this.statusCode = status_code;
            this.cate       = cate;
            this.forceUpdate = force_update;
            this.text_targetAudience.Text = target_audience;

            #region -- Update&Review Status ------
            // isReview is true when UpdateBeta is "2", or when it is "1" and OnlyRelease reads
            // "0"; otherwise false.
            if (MainContent.UpdateBeta == "2")
            {
                isReview = true; //** 1.0.1.10 added, extended admin mode
            }
            else if (MainContent.UpdateBeta == "1" && Func.GetAppCommonProperty("OnlyRelease", "1").ToString() == "0")
            {
                isReview = true;
            }
            else
            {
                isReview = false;
            }
            #endregion ------------------------------

            #region -- Basic Property -----------
            this.text.Text = appName;
            // The key joins category and culture, e.g. cate "Tool" with culture "en-US" looks up
            // "Toolen-US". When the key is missing, text_category keeps its current text.
            if(MainContent.hash_cate_des.ContainsKey(cate + Prop.AppCulture))
            {
                text_category.Text = MainContent.hash_cate_des[cate + Prop.AppCulture].ToString();
            }
           
            // Local presence of AppInfo.xml hides the install button and enables the star. The
            // execute and coming-soon buttons are chosen only in this branch; otherwise they keep
            // their initial state.
            if (File.Exists(MainContent.AppFilesPath + appid + "\\AppInfo.xml"))
            {
                //**--------------------
                //** Load App Icon Info
                //*********************
                LoadExistImage();
                //**--------------------
                //** Load App Jump Info
                //*********************
                this.IconFileName = MainContent.AppFilesPath + appid + "\\AppImg.ico"; // local image
                this.dragDropEffect = DragDropEffects.Copy;
                btn_install.Visibility = Visibility.Collapsed;
                image_star.IsEnabled = true;
                // Any exception while reading AppInfo.xml is swallowed, so the tile is still built
                // with the button state set above.
                try
                {
                    Property<String, String> appInfoMap = AppInfo.GetAppInfoMap(MainContent.AppFilesPath + appid + "\\AppInfo.xml", this);
                    if (appInfoMap != null)
                    {
                        string comingsoon = "";
                        if (appInfoMap.ContainsKey("COMINGSOON"))
                        {
                            comingsoon = appInfoMap["COMINGSOON"];
                        }

                        // Only the exact value "1" swaps execute for coming soon; any other value
                        // or a missing key shows execute.
                        if (comingsoon == "1")
                        {
                            btn_execute.Visibility = Visibility.Collapsed;
                            btn_comingSoon.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            btn_execute.Visibility = Visibility.Visible;
                            btn_comingSoon.Visibility = Visibility.Collapsed;

                            if (appInfoMap.ContainsKey("APPEXE"))
                            {
                                string appExe = appInfoMap["APPEXE"];
                                // The ".url" check ignores case through ToLower. Such entries get
                                // the execute button relabelled with resource APPM.k2005.
                                if (appExe.ToLower().EndsWith(".url"))
                                {
                                    btn_execute.Content = Func.GetResource("APPM.k2005", "Go").ToString();
                                }
                            }
                        }
                    }
                }
                catch (System.Exception)
                { }
            }
            #endregion --------------------------

            #region -- Handle Events -----------
            // Only a click on the border opens the info page; the star handler sets Handled to
            // keep its clicks from bubbling there.
            this.border.MouseLeftButtonUp += new MouseButtonEventHandler(border_MouseLeftButtonUp);
            this.image_star.MouseLeftButtonUp += new MouseButtonEventHandler(image_star_MouseLeftButtonUp);
            this.btn_execute.Click += new RoutedEventHandler(btn_execute_Click);
            this.btn_install.Click += new RoutedEventHandler(btn_install_Click);
            // The icon download waits until Loaded, when the constructor has already tried the
            // local image.
            this.Loaded += AppListItemBig2_Loaded;

            #endregion ----------------------------

            #region --- Star favorite setting -----
            // Starting star state comes from the shared FavoriteApps list.
            if (MainContent.FavoriteApps.Contains(appid))
            {
                image_star.Source = (ImageSource)Func.GetImageFromFile(this, Prop.AppDictionariesRPath + "Images/favorite_checked.png", ImageFormat.Png, true);
                favorite = true;
            }

            #endregion ----------------------------

            #region --- Register Message Events ---
            // Group names carry appId, so each tile matches only its own progress messages;
            // OnFrameworkMessageEx compares against these exact strings.
            Func.RegisterMessage(this, "UpdateDownloadProgressBarValue" + appId, false);
            Func.RegisterMessage(this, "UpdateUnzipProgressBarValue" + appId, false);
            #endregion ------------------------------

            #region === Control Skin Changes ========
            // The Dark skin restyles text and buttons and fixes the tile at 250×180 with a 10-unit
            // border margin.
            if(MainContent.AppExtendedResources == "Dark")
            {
                border.Cursor = Cursors.Arrow;
                text.Foreground = Brushes.White;
                text_category.Foreground = new System.Windows.Media.BrushConverter().ConvertFromString("#d1d1d1") as System.Windows.Media.Brush;
                text_targetAudience.Foreground = new System.Windows.Media.BrushConverter().ConvertFromString("#d1d1d1") as System.Windows.Media.Brush;
                btn_execute.Style = Func.GetResource("ButtonSquare") as System.Windows.Style;
                btn_install.Style = Func.GetResource("ButtonSquare") as System.Windows.Style;
                btn_comingSoon.Style = Func.GetResource("ButtonSquare") as System.Windows.Style;
                btn_execute.Foreground = Brushes.White;
                btn_install.Foreground = Brushes.White;
                btn_comingSoon.Foreground = new System.Windows.Media.BrushConverter().ConvertFromString("#d1d1d1") as System.Windows.Media.Brush;

                border.Margin = new Thickness(10);
                this.Width = 250;
                this.Height = 180;
            }
            #endregion =============================
        }

        private void AppListItemBig2_Loaded(object sender, RoutedEventArgs e)
        {
            // A null source means LoadExistImage found no AppImg.png, or the app is not present
            // locally.
            if(image.Source == null)
            {
                StartDownloadImage();
            }
        }

        //* Need to receive message from framework, the framework will pass message by calling this event handler
        public void OnFrameworkMessageEx(object sender, MessageType MsgType, object MsgData, object Group)
        {
            try
            {
                // The download percentage is halved into 0–50: MsgData "80" gives 40. Unzip maps
                // into 50–100: "80" gives 90. Non-numeric data throws, and the exception is
                // logged.
                if (Group.ToString().Equals("UpdateDownloadProgressBarValue" + appId))
                {
                    double value = double.Parse(MsgData.ToString()) / 2;
                    data.Ratio = value;
                }
                else if (Group.ToString().Equals("UpdateUnzipProgressBarValue" + appId))
                {
                    double value = (double.Parse(MsgData.ToString()) / 2) + 50;
                    data.Ratio = value;
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.Error, this, new String[] { ex.Message + Environment.NewLine + ex.StackTrace });
            }
        }
        #region -- Events & Func ----------
        private void btn_install_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Install is delegated to the first AppListItemSmall with the same appId; if none
                // exists, the click does nothing.
                foreach (AppListItemSmall item in MainContent.list_appListItemSmall)
                {
                    if (item.appId == appId)
                    {
                        item.DoUpdate(false, false, false, true);
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.Error, this, new String[] { ex.Message + Environment.NewLine + ex.StackTrace });
            }
        }
        private void btn_execute_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ExecuteApp();
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.Error, this, new String[] { ex.Message + Environment.NewLine + ex.StackTrace });
            }
            e.Handled = true;
        }
        /// <summary>
        /// favorite_checked marks a favorite and favorite a non-favorite. Any failure, including a
        /// failure while saving, is logged, and the click is still marked handled.
        /// </summary>
        private void image_star_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (favorite)
                {
                    favorite = false;
                    image_star.Source = (ImageSource)Func.GetImageFromFile(this, Prop.AppDictionariesRPath + "Images/favorite.png", ImageFormat.Png, true);
                }
                else
                {
                    favorite = true;
                    image_star.Source = (ImageSource)Func.GetImageFromFile(this, Prop.AppDictionariesRPath + "Images/favorite_checked.png", ImageFormat.Png, true);
                }
                this.AddToFavorite();
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.Error, this, new String[] { ex.Message + Environment.NewLine + ex.StackTrace });
            }

            e.Handled = true;
        }

        public void GoToInfoPage()
        {
            try
            {
                // One AppInfoPage2 instance is created lazily and shared. Each call overwrites its
                // fields from this tile, so the page shows the tile clicked last.
                if(AppInfoPage2.self == null)
                {
                    AppInfoPage2.self = new AppInfoPage2();
                }
                AppInfoPage2.self.appId = this.appId;
                AppInfoPage2.self.appName = this.appName;
                AppInfoPage2.self.image.Source = this.image.Source;
                AppInfoPage2.self.appVersion = this.appVersion;
                AppInfoPage2.self.appNewVersion = this.appNewVersion;
                AppInfoPage2.self.exeFileName = this.ExeFileName;
                AppInfoPage2.self.statusCode = this.statusCode;
                AppInfoPage2.self.text_category.Text = this.text_category.Text;
                AppInfoPage2.self.text_targetAudience.Text = this.text_targetAudience.Text;


                // Install and execute visibility, caption and enabled state are copied, so the
                // page offers the same actions as the tile.
                AppInfoPage2.self.btn_install.Visibility = this.btn_install.Visibility;
                AppInfoPage2.self.btn_install.Content = this.btn_install.Content;
                AppInfoPage2.self.btn_install.IsEnabled = this.btn_install.IsEnabled;

                AppInfoPage2.self.btn_execute.Visibility = this.btn_execute.Visibility;
                AppInfoPage2.self.btn_execute.Content = this.btn_execute.Content;
                AppInfoPage2.self.btn_execute.IsEnabled = this.btn_execute.IsEnabled;

                // Copies tags 0 through 9 from appTag's image0–image9 into the page's
                // image_tag/text_tag pairs, using the tooltip as the text. An index is skipped if
                // any of its three elements is missing, and a null source hides that tag on the
                // page. Example: image3 with tooltip "Offline" shows image_tag3 with text
                // "Offline".
                for (int i = 0; i <= 9; i++)
                {
                    Image image = appTag.FindName("image" + i) as Image;
                    Image image_tag = AppInfoPage2.self.FindName("image_tag" + i) as Image;
                    TextBlock text_tag = AppInfoPage2.self.FindName("text_tag" + i) as TextBlock;
                   
                    if (image != null && image_tag != null && text_tag != null)
                    {
                        image_tag.Source = image.Source;
                        if (image.ToolTip != null)
                        {
                            text_tag.Text = image.ToolTip.ToString();
                        }
                        else
                        {
                            text_tag.Text = "";
                        }

                        if (image_tag.Source == null)
                        {
                            image_tag.Visibility = Visibility.Collapsed;
                            text_tag.Visibility = Visibility.Collapsed;
                        }
                        else
                        {
                            image_tag.Visibility = Visibility.Visible;
                            text_tag.Visibility = Visibility.Visible;
                        }

                    }
                }

                // The page is shown only after every field is filled; the back button then enables
                // returning to the list.
                MainContent.self.Context.Content = AppInfoPage2.self;
                MainContent.self.EnableBackButton(true);
                
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.Error, this, new String[] { ex.Message + Environment.NewLine + ex.StackTrace });
            }
        }

        private void border_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            GoToInfoPage();    
        }

        private void image_star_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (favorite)
                {
                    favorite = false;
                    image_star.Source = (ImageSource)Func.GetImageFromFile(this, Prop.AppDictionariesRPath + "Images/favorite.png", ImageFormat.Png, true);
                }
                else
                {
                    favorite = true;
                    image_star.Source = (ImageSource)Func.GetImageFromFile(this, Prop.AppDictionariesRPath + "Images/favorite_checked.png", ImageFormat.Png, true);
                }
                this.AddToFavorite();
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.Error, this, new String[] { ex.Message + Environment.NewLine + ex.StackTrace });
            }

            e.Handled = true;
        }

        /// <summary>
        /// Works like AppListItemBig's version but reads tile names from list_appListItemBig2.
        /// Example: favorites A and B with tiles Calc and Notes write "A;Calc,B;Notes". Ids without
        /// a tile are left out of the file but stay in FavoriteApps. Errors are logged, not thrown.
        /// </summary>
        private void AddToFavorite()
        {
            try
            {
                if (favorite)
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
                string savePath = Prop.AppGlobalRootPath + "favorite_apps.txt";
                StreamWriter sw = new StreamWriter(savePath);
                String appIdFavorite = "";
                // Inside this loop appId is the loop variable, not the field.
                foreach (string appId in MainContent.FavoriteApps)
                {
                    foreach (AppListItemBig2 appItem in MainContent.list_appListItemBig2)
                    {
                        if (appId == appItem.appId)
                        {
                            if (appIdFavorite.Length > 0)
                            {
                                appIdFavorite += ",";
                            }
                            appIdFavorite = appIdFavorite + appId + ";" + appItem.appName;
                            break;
                        }
                    }
                }
                sw.WriteLine(appIdFavorite);
                sw.Close();
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.Error, this, new String[] { ex.Message + Environment.NewLine + ex.StackTrace });
            }
        }


        //* Execute app with local xml / exe FileName (update first)
        public void ExecuteApp(string ExeName = "", bool askUpdate = true, bool doNotShowLoading = false, bool regiregisterTCore = true)
        {
            // Resolves AppInfo.xml under appPath, then ExternalPath, and returns silently when
            // neither exists or the map is null. A non-empty ExeName replaces the path built from
            // APPDIR and APPEXE.
            try
            {
                //**搜尋內部APP
                string fileName = MainContent.appPath + appId + "\\";
                //**搜尋外部APP
                if (!System.IO.File.Exists(fileName + "AppInfo.xml"))
                {
                    fileName = MainContent.ExternalPath + appId + "\\";
                    if (!System.IO.File.Exists(fileName + "AppInfo.xml"))
                    {
                        return;
                    }
                }
                Property<String, String> appInfoMap = AppInfo.GetAppInfoMap(fileName + "AppInfo.xml", this);
                if (appInfoMap == null)
                {
                    return;
                }
                string ExeNamePath = fileName + appInfoMap["APPDIR"] + "\\" + appInfoMap["APPEXE"];
                if (ExeName != "")
                {
                    ExeNamePath = ExeName;
                }

                string appName = appInfoMap["APPNAME"];
                // CATE defaults to "" and FORCE to "0" when the keys are missing.
                string cate = appInfoMap.ContainsKey("CATE") ? appInfoMap["CATE"] : "";
                string force_update = appInfoMap.ContainsKey("FORCE") ? appInfoMap["FORCE"] : "0";


                // regTw is false only when MainWindowPostfix is exactly "4"; AppListItemBig always
                // passes true in this position.
                bool regTw = true;
                if (MainContent.MainWindowPostfix == "4")
                {
                    regTw = false;
                }
                MainContent.self.ExecuteApp(ExeNamePath, appId, cate, "", appName, false, force_update, askUpdate, null, null, "", "", regTw, regiregisterTCore, "", doNotShowLoading);
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.Error, this, new String[] { ex.Message + Environment.NewLine + ex.StackTrace });
            }

        }
        #endregion =============================
        /// <summary>
        /// Sets image only when AppImg.png exists under AppFilesPath; errors are logged.
        /// </summary>
        public void LoadExistImage()
        {
            try
            {
                string appPath = MainContent.AppFilesPath + appId + "\\";

                if (File.Exists(appPath + "AppImg.png"))
                {
                    image.Source = (ImageSource)Func.GetImageFromFile(this, appPath + "AppImg.png", ImageFormat.Png, true);
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.Error, this, new String[] { ex.Message + Environment.NewLine + ex.StackTrace });
            }

        }

        /// <summary>
        /// Optionally shows the loading gif, then downloads on a new thread. The worker only
        /// creates AppImage, subscribes both handlers and calls Download with appId and
        /// isReviewVersion, touching no WPF element directly.
        /// </summary>
        public void StartDownloadImage(bool showLoading = true)
        {
            try
            {
                if (showLoading)
                {
                    DownloadInfoIndicator.GifSource = Prop.AppDictionariesAPath + "Images\\loading.gif";
                    DownloadInfoIndicator.Visibility = Visibility.Visible;

                }
                ThreadStart threadStart = new ThreadStart(() =>
                {
                    try
                    {
                        AppImage appImg = new AppImage();
                        appImg.OnCompletedEvent += new AppImage.DownloadCompletedDelegate(appImg_OnCompletedEvent);
                        appImg.OnFailedEvent += new AppImage.DownloadFailedDelegate(appImg_OnFailedEvent);
                        appImg.Download(this.appId, MainContent.isReviewVersion);

                    }
                    catch (Exception ex)
                    {
                        Func.SystemLogger(LogStatus.Error, this, new String[] { ex.Message + Environment.NewLine + ex.StackTrace });
                    }
                });
                Thread myThread = new Thread(threadStart);
                // The thread runs as MTA; the completed handler moves UI work back through the
                // Dispatcher.
                myThread.SetApartmentState(ApartmentState.MTA);
                myThread.Start();

            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.Error, this, new String[] { ex.Message + Environment.NewLine + ex.StackTrace });
            }
        }

        /// <summary>
        /// A sender whose args are not I4EventArgs returns without a retry. Otherwise the error is
        /// logged and a new thread waits 10000 ms (10 s), then downloads again with a fresh
        /// AppImage wired to these same handlers. No attempt count is kept, so each failure
        /// schedules another try.
        /// </summary>
        private void appImg_OnFailedEvent(object sender, EventArgs e)
        {
            try
            {
                I4EventArgs eventArgs = e as I4EventArgs;
                if (eventArgs == null)
                {
                    return;
                }
                Func.SystemLogger(LogStatus.Error, this, new String[] { eventArgs.Data.ToString() });
                //** 失敗10秒後再做一次
                ThreadStart threadStart = new ThreadStart(() =>
                {
                    Thread.Sleep(10000);
                    AppImage appImg = new AppImage();
                    appImg.OnCompletedEvent += new AppImage.DownloadCompletedDelegate(appImg_OnCompletedEvent);
                    appImg.OnFailedEvent += new AppImage.DownloadFailedDelegate(appImg_OnFailedEvent);
                    appImg.Download(this.appId, MainContent.isReviewVersion);
                });
                Thread myThread = new Thread(threadStart);
                myThread.SetApartmentState(ApartmentState.MTA);
                myThread.Start();
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.Error, this, new String[] { ex.Message + Environment.NewLine + ex.StackTrace });
            }
        }

        private void appImg_OnCompletedEvent(object sender, EventArgs e)
        {
            try
            {
                // The event may arrive on the worker thread, so both image fields are set inside
                // Dispatcher.BeginInvoke. The loading indicator is hidden only on success, so it
                // stays visible across retries.
                AppImage appImg = sender as AppImage;
                if (appImg == null)
                {
                    return;
                }

                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() =>
                {
                    try
                    {
                        // IconImage is decoded from the stream, while image.Source is built from
                        // the stream's underlying buffer.
                        IconImage = System.Drawing.Image.FromStream(appImg.ImageMemStream);
                        image.Source = (ImageSource)Func.ImageFromBuffer(appImg.ImageMemStream.GetBuffer());
                        DownloadInfoIndicator.Visibility = Visibility.Hidden;
                    }
                    catch (Exception ex)
                    {
                        Func.SystemLogger(LogStatus.Error, this, new String[] { ex.Message + Environment.NewLine + ex.StackTrace });
                    }
                }));
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.Error, this, new String[] { ex.Message + Environment.NewLine + ex.StackTrace });
            }
        }
    }
}
