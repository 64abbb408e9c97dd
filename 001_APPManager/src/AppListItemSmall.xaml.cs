/*
 * Controls one row of the small app list, showing an app's name, versions, update notes and icon
 * and offering install, update, cancel, delete and launch. On construction it reads the app's
 * AppInfo.xml below MainContent.AppFilesPath to tell installed, outdated and missing apps apart. A
 * null or unreadable AppInfo.xml leads to the app folder being deleted and the app fetched again.
 * DoUpdate allows one download at a time across list_appListItemSmall, parking others in
 * update_queue, and the row tracks its DownloadingApp through failed, downloaded and installed
 * events applied on the UI thread via the Dispatcher. It keeps the matching big items and shared
 * MainContent collections in step, while AppImage fetches icons on background threads with a
 * 10-second retry.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using TCMemberLoginAPILib;
using System.Diagnostics.Eventing.Reader;
using System.Net.Sockets;
using System.IO;


using CefSharp.Wpf;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xceed.Wpf.Toolkit;
using APPManager.Properties;
using I4Framework;
using I4Framework.Serializable;
using APPManager.Download;

namespace APPManager
{
	/// <summary>
	/// AppListItemSmall.xaml 的交互逻辑
	/// </summary>
	public partial class AppListItemSmall : UserControl
	{
		/// <summary>
		/// Only a readable AppInfo.xml in the constructor sets this to Copy; other rows keep None,
		/// the enum's zero value, which the attribute only declares.
		/// </summary>
		[DefaultValue(DragDropEffects.None)]
		public DragDropEffects dragDropEffect { get; set; }

		/// <summary>
		/// Used as the folder name below AppFilesPath, as the suffix of both progress message
		/// groups, and to find big items and entries in the shared collections.
		/// </summary>
		public string appId = "";
		public string appName = "";
		/// <summary>
		/// APPVER of the installed copy, empty when no readable AppInfo.xml exists; CheckVersion
		/// compares it with appNewVersion and a finished install overwrites it with appNewVersion.
		/// </summary>
		public string appVersion = "";
		/// <summary>
		/// Most recent offered version, set by the constructor and by CheckVersion and shown in
		/// text_newVersion.
		/// </summary>
		public string appNewVersion = "";
        public string statusCode = "";
		public string cate = "";
		/// <summary>
		/// AppInfo.xml TIMESTAMP, or empty when the key is missing; passed to DownloadingApp by
		/// DoUpdate.
		/// </summary>
		public string appTimeStamp = "";
		/// <summary>
		/// Built as &lt;AppFilesPath&gt;&lt;appId&gt;\&lt;APPDIR&gt;\&lt;APPEXE&gt; and checked
		/// with MainContent.ProcessRunning by DoUpdate before downloading.
		/// </summary>
		public string ExeFileName = "";
		public string appWorkingPath = "";
		public string IconFileName = "";
		/// <summary>
		/// With "1", CheckVersion publishes its notice with second argument 2 and no type field;
		/// otherwise with 1 and type set to 1.
		/// </summary>
		public string forceUpdate = "";
        /// <summary>
        /// Computed in the constructor from MainContent.UpdateBeta and the OnlyRelease property.
        /// </summary>
        public bool isReview = false;
        public string description = "";
        public bool needUpdate = false;
		/// <summary>
		/// Filled from the downloaded stream in appImg_OnCompletedEvent; null while the icon came
		/// from AppImg.png.
		/// </summary>
		public System.Drawing.Image IconImage;
		/// <summary>
		/// Reflects TSR "1" in AppInfo.xml; the cancel, failure and install resets leave btn_delete
		/// disabled while it is true.
		/// </summary>
		public bool TSR = false;
        /// <summary>
        /// Bound to progress_bar; with both phases reporting 0 to 100, download fills Ratio 0–50
        /// and unzip 50–100 through OnFrameworkMessageEx.
        /// </summary>
        public AppListItemData data = new AppListItemData();
        /// <summary>
        /// Raised when a download starts and lowered on install, cancel or failure; DoUpdate checks
        /// it on every row of list_appListItemSmall to allow one download at a time.
        /// </summary>
        public bool isUpdateing = false;
        /// <summary>
        /// Remains null until DoUpdate gets past its checks; while null, btn_cancel_Click has no
        /// effect.
        /// </summary>
        private DownloadingApp downloadingWindow = null;

        /// <summary>
        /// SetUpdateInfo sets it when the kept note lines number more than one; it and a width over
        /// 550 govern btn_showMore.
        /// </summary>
        public bool multiLine = false;
        /// <summary>
        /// Only the row the user expanded last has this set; btn_showMore_Click resets it
        /// everywhere else.
        /// </summary>
        private bool isExpanded = false;

        /// <summary>
        /// Fills the row from catalogue data, then examines the local install. updatedAt must not
        /// be null, as it is split outside every try; the AppInfo.xml section is guarded so a
        /// corrupt install is logged and reinstalled instead of breaking construction.
        /// </summary>
        public AppListItemSmall(string appid, string appname, string appnewversion, string status_code, string cate, string force_update, string descrip, string updatedAt, string updateInfo)
        {
			
			InitializeComponent();

            // "1" selects the description text, "2" the version, date and notes grid; other values
            // keep the XAML defaults.
            if (MainContent.NewAppManager == "1")
            {
                text_description.Visibility = Visibility.Visible;
                grid_update_info.Visibility = Visibility.Collapsed;
            }
            else if (MainContent.NewAppManager == "2")
            {
                text_description.Visibility = Visibility.Collapsed;
                grid_update_info.Visibility = Visibility.Visible;
            }

			// Since the bar reads Ratio from data, resets anywhere in the class just write
			// data.Ratio.
			progress_bar.DataContext = data;
			btn_install.Click += new RoutedEventHandler(btn_install_Click);
			btn_update.Click += new RoutedEventHandler(btn_update_Click);
			btn_delete.Click += new RoutedEventHandler(btn_delete_Click);
			btn_cancel.Click += new RoutedEventHandler(btn_cancel_Click);
            btn_showMore.Click += new RoutedEventHandler(btn_showMore_Click);
			// Values are saved first because the message registrations and paths below depend on
			// appId.
			appId = appid;
			appName = appname;
            appNewVersion = appnewversion;
            statusCode = status_code;
			this.cate = cate;
			forceUpdate = force_update;
            description = descrip;

			// Every secondary label is 2 units smaller than the name, e.g. 14 becomes 12.
			text_version.FontSize = text.FontSize - 2;
            text_newVersion_title.FontSize = text.FontSize - 2;
            text_updatedAt_title.FontSize = text.FontSize - 2;
			text_newVersion.FontSize = text.FontSize - 2;
            text_updatedAt.FontSize = text.FontSize - 2;
            text_updateInfo.FontSize = text.FontSize - 2;
			text_newVersion.Text = appNewVersion;

            // Takes the text before the first space and replaces dashes with slashes, so
            // "yyyy-MM-dd HH:mm" shows "yyyy/MM/dd"; without a space the whole text remains.
            text_updatedAt.Text = updatedAt.Split(' ')[0].Replace("-", "/");

            // Called before layout, when text_updateInfo.ActualWidth is still 0, so only multiLine
            // can reveal btn_showMore now.
            SetUpdateInfo(updateInfo, description);

            // "2" turns isReview on; "1" turns it on only if OnlyRelease, defaulting to "1", is
            // "0"; any other value turns it off.
            if (MainContent.UpdateBeta == "2")
            {
                isReview = true;
            }
            else if (MainContent.UpdateBeta == "1")
            {
                if (Func.GetAppCommonProperty("OnlyRelease", "1").ToString() == "0")
                {
                    isReview = true;
                }
                else
                {
                    isReview = false;
                }
            }
            else
            {
                isReview = false;
            }
            
			text.Text = appName;

            text_description.Text = description;

            // Registers for this app's two progress groups, the only names OnFrameworkMessageEx
            // acts on.
            Func.RegisterMessage(this, "UpdateDownloadProgressBarValue"+appId);
            Func.RegisterMessage(this, "UpdateUnzipProgressBarValue"+appId);
            // If image.Source is still empty when the row is loaded, the icon is requested again.
            this.Loaded += new RoutedEventHandler(AppListItemSmall_Loaded);
			
			// The presence of AppInfo.xml in the app folder marks the app installed; otherwise the
			// row just offers Install.
			if (System.IO.File.Exists(MainContent.AppFilesPath + appid + "\\" + "AppInfo.xml"))
			{
				try
				{
                    Func.SystemLogger(Define.LogStatus.LOG_INFO, this, "[AppListItemSmall] GetAppInfoMap 1 " + appId);
                    Property<string, string> appInfoMap = AppInfo.GetAppInfoMap(MainContent.AppFilesPath + appid + "\\" + "AppInfo.xml", this, true);
					if (appInfoMap != null)
					{
						// A missing APPVER, APPDIR or APPEXE makes the indexer throw, and the
						// catch then handles the install as unreadable and reinstalls it.
						appVersion = ((Dictionary<string, string>)appInfoMap)["APPVER"];
						text_version.Text = "V" + appVersion;

						if (((Dictionary<string, string>)appInfoMap).ContainsKey("TIMESTAMP"))
						{
							appTimeStamp = ((Dictionary<string, string>)appInfoMap)["TIMESTAMP"];
						}
						else
						{
							appTimeStamp = "";
						}
						// With APPDIR "bin" and APPEXE "run.exe" this is
						// <AppFilesPath><appId>\bin\run.exe, and appWorkingPath ends in bin\.
						ExeFileName = MainContent.AppFilesPath + appid + "\\" + ((Dictionary<string, string>)appInfoMap)["APPDIR"] + "\\" + ((Dictionary<string, string>)appInfoMap)["APPEXE"];
                        appWorkingPath =  MainContent.AppFilesPath + appid + "\\" + ((Dictionary<string, string>)appInfoMap)["APPDIR"] + "\\";
                        IconFileName = MainContent.AppFilesPath + appid + "\\" + "AppImg.ico";
						dragDropEffect = DragDropEffects.Copy;


                        // Must follow the appVersion assignment, because CheckVersion compares
                        // that value with the offered one.
                        CheckVersion(appnewversion);
                        // Loads AppImg.png if it exists, otherwise downloads the icon showing the
                        // loading gif.
                        LoadExistImage();
                        image.Cursor = System.Windows.Input.Cursors.Hand;
                        // Making the icon hit-testable lets image_MouseLeftButtonUp start the
                        // installed app.
                        image.IsHitTestVisible = true;


                        // Only TSR "1" blocks deletion here; without the key TSR stays false.
                        if (((Dictionary<string, string>)appInfoMap).ContainsKey("TSR") && ((Dictionary<string, string>)appInfoMap)["TSR"] == "1")
                        {
                            TSR = true;
                            btn_delete.IsEnabled = false;
                        }




                        // Adds the app to the shared keep-alive list a single time; Contains
                        // prevents repeats from other rows or later installs.
                        if (((Dictionary<string, string>)appInfoMap).ContainsKey("KEEP") && ((Dictionary<string, string>)appInfoMap)["KEEP"] == "1" && !MainContent.list_keepAliveAppID.Contains(appId))
                        {
                            MainContent.list_keepAliveAppID.Add(appId);
                        }

					}
                    else
                    {
                        // With a null map and no visible cancel button, the row returns to install
                        // state and the broken folder is deleted.
                        if (btn_cancel.Visibility != System.Windows.Visibility.Visible)
                        {
                            btn_install.Visibility = System.Windows.Visibility.Visible;
                            btn_update.Visibility = System.Windows.Visibility.Collapsed;
                            btn_delete.Visibility = System.Windows.Visibility.Collapsed;
                            border_new.Visibility = System.Windows.Visibility.Collapsed;
                            Func.SystemLogger(Define.LogStatus.LOG_INFO, this, "AppInfo.xml讀取為null，移除App " + appId);
                            bool b = MainContent.DeleteDirectory(MainContent.AppFilesPath + appId, this);
                            StartDownloadImage(true);
                            // A reinstall follows only a successful DeleteDirectory; ShowApps "0"
                            // hands it to MainContent.ReDownloadErrorApp, else this row calls
                            // DoUpdate, which may still stop at the dialog, the running-process
                            // check or the one-download gate.
                            if (b)
                            {
                                Func.SystemLogger(Define.LogStatus.LOG_INFO, this, "App移除完畢，自動下載App " + appid);
                                if (MainContent.ShowApps == "0")
                                {
                                    Func.SystemLogger(Define.LogStatus.LOG_INFO, this, "[AppListItemSmall] info is null -> ReDownloadErrorApp " + appId);
                                    MainContent.self.ReDownloadErrorApp(appId);
                                }
                                else
                                {
                                    this.DoUpdate(false, false, false, true);
                                }
                            }
                        }
                    }
				}
				catch (Exception e)
				{
                    // Every exception in the block above ends here, missing keys included: install
                    // state, folder removal, and cleared versions so DoUpdate passes an empty
                    // installed version and timestamp.
                    btn_install.Visibility = System.Windows.Visibility.Visible;
                    btn_update.Visibility = System.Windows.Visibility.Collapsed;
                    btn_delete.Visibility = System.Windows.Visibility.Collapsed;
                    border_new.Visibility = System.Windows.Visibility.Collapsed;

                    Func.SystemLogger(Define.LogStatus.LOG_ERROR, this, e.Message + Environment.NewLine + e.StackTrace);
                    Func.SystemLogger(Define.LogStatus.LOG_INFO, this, "讀取AppInfo.xml發生錯誤，移除App " + appId);
                    bool b = MainContent.DeleteDirectory(MainContent.AppFilesPath + appId, this);
					// Clearing both leaves the row looking uninstalled to CheckVersion and
					// DoUpdate.
					appVersion = "";
					appTimeStamp = "";
                    StartDownloadImage(true);
                    if (b)
                    {
                        Func.SystemLogger(Define.LogStatus.LOG_INFO, this, "App移除完畢，自動下載App " + appid);
                        if (MainContent.ShowApps == "0")
                        {
                            MainContent.self.ReDownloadErrorApp(appId);
                        }
                        else
                        {
                            this.DoUpdate(false, false, false, true);
                        }
                    }
				}
			}
			else
			{
				// For an app not installed, the label shows the offered version while appVersion
				// remains empty.
				text_version.Text = "V" + appNewVersion;
                btn_install.Visibility = System.Windows.Visibility.Visible;
                btn_update.Visibility = System.Windows.Visibility.Collapsed;
                btn_delete.Visibility = System.Windows.Visibility.Collapsed;
                border_new.Visibility = System.Windows.Visibility.Collapsed;
				appVersion = "";
				appTimeStamp = "";
				StartDownloadImage(true);
                
			}

            // In the Dark theme the name and version become white, other labels a fixed hex
            // colour, and btn_showMore takes the ButtonSquare style.
            if (MainContent.AppExtendedResources == "Dark")
            {
                this.text.Foreground = Brushes.White;
                this.text_version.Foreground = Brushes.White;
                this.text_newVersion_title.Foreground = new BrushConverter().ConvertFromString("#d1d1d1") as Brush;
                this.text_newVersion.Foreground = new BrushConverter().ConvertFromString("#d1d1d1") as Brush;
                this.text_updatedAt_title.Foreground = new BrushConverter().ConvertFromString("#d1d1d1") as Brush;
                this.text_updatedAt.Foreground = new BrushConverter().ConvertFromString("#d1d1d1") as Brush;
                this.text_updateInfo.Foreground = new BrushConverter().ConvertFromString("#d1d1d1") as Brush;
                this.text_description.Foreground = new BrushConverter().ConvertFromString("#d1d1d1") as Brush;
                this.btn_showMore.Style = Func.GetResource("ButtonSquare") as Style;
            }
		}

        /// <summary>
        /// Until LoadExistImage or appImg_OnCompletedEvent sets image.Source, every Loaded event
        /// launches one more icon fetch.
        /// </summary>
        private void AppListItemSmall_Loaded(object sender, RoutedEventArgs e)
        {
            if (image.Source == null)
            {
                StartDownloadImage(true);
            }   
        }

        /// <summary>
        /// Fills text_updateInfo from the notes. Splitting is on CRLF only; empty lines are
        /// dropped, the first line beginning "version:" with either colon and any case is consumed,
        /// a second such line stops the loop, and other lines are trimmed and kept. For "Version:
        /// 2.0\r\nFix A\r\nFix B" the text is Fix A and Fix B on separate lines and multiLine is
        /// true. An empty msg displays msg2 and leaves btn_showMore untouched.
        /// </summary>
        public void SetUpdateInfo(string msg, string msg2)
        {
            try
            {
                if (msg == "")
                {
                    this.text_updateInfo.Text = msg2;
                }
                else
                {
                    string[] split = { "\r\n" };
                    string[] lines = msg.Split(split, StringSplitOptions.None);

                    string versionLine = "";
                    string infoLines = "";
                    // Cleared every call so shorter notes replacing longer ones can hide
                    // btn_showMore.
                    multiLine = false;

                    foreach (string line in lines)
                    {
                        if (line.Length > 0)
                        {
                            if (line.Trim().ToLower().StartsWith("version:") || line.Trim().ToLower().StartsWith("version："))
                            {

                                // Meeting a second version line stops the loop, and notes after it
                                // are not shown.
                                if (versionLine != "")
                                {
                                    break;
                                }
                                else
                                {
                                    versionLine = line.ToLower().Trim().Replace("version:", "").Replace("version：", "").Replace("update:", Func.GetResource("APPM.k2213", "Update: ").ToString().Trim()).Replace("update：", Func.GetResource("APPM.k2213", "Update: ").ToString().Trim());
                                }

                            }
                            else
                            {
                                // Joining with Environment.NewLine from the second kept line
                                // onward is what sets multiLine.
                                if (infoLines != "")
                                {
                                    infoLines += Environment.NewLine;
                                    multiLine = true;
                                }
                                infoLines += line.Trim();
                                // The comparison is by value, so any line equal to the last line
                                // also ends the loop where it first appears.
                                if (lines.Last() == line)
                                {
                                    break;
                                }
                            }
                        }
                    }
                    this.text_updateInfo.Text = infoLines;
                    // While expanded the button stays hidden; otherwise notes wider than 550 or
                    // spanning lines show it.
                    if (!isExpanded)
                    {
                        if (this.text_updateInfo.ActualWidth > 550 || multiLine)
                        {
                            btn_showMore.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            btn_showMore.Visibility = Visibility.Collapsed;
                        }
                    }
                }
            }
            catch (Exception outerEx)
            {
                Func.SystemLogger(Define.LogStatus.LOG_ERROR, this, "[SetUpdateInfo] " + outerEx.Message + Environment.NewLine + outerEx.StackTrace);
            }
        }

        /// <summary>
        /// Shrinks every other row in AppManagement's stack panel to a first row 60 high and
        /// recomputes its button, then lets this row's first row size to content. All children of
        /// stackPanel must be AppListItemSmall; another type makes the foreach cast throw, which is
        /// logged and leaves this row as it was.
        /// </summary>
        private void btn_showMore_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                //收縮全部AppItem
                foreach (AppListItemSmall eachAppItem in AppManagement.self.stackPanel.Children)
                {
                    if (eachAppItem != this)
                    {
                        eachAppItem.isExpanded = false;
                        eachAppItem.grid_main.RowDefinitions[0].Height = new GridLength(60);
                        if (eachAppItem.text_updateInfo.ActualWidth > 550 || eachAppItem.multiLine)
                        {
                            eachAppItem.btn_showMore.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            eachAppItem.btn_showMore.Visibility = Visibility.Collapsed;
                        }
                    }
                }

                //展開自己
                grid_main.RowDefinitions[0].Height = new GridLength(1, GridUnitType.Auto);
                // Stays hidden while expanded and only reappears after another row is expanded and
                // this one collapses.
                btn_showMore.Visibility = Visibility.Collapsed;
                isExpanded = true;
            }
            catch (Exception outerEx)
            {
                Func.SystemLogger(Define.LogStatus.LOG_ERROR, this, outerEx.Message + Environment.NewLine + outerEx.StackTrace);
            }
        }
		

		/// <summary>
		/// Cancels the running download and empties the queue. isUpdateing drops before
		/// CancelDownloadApp is called, so DoUpdate's gate opens even if that call throws. DoUpdate
		/// also invokes this with null arguments for a running app, and then it acts only if an
		/// earlier download window exists.
		/// </summary>
		public void btn_cancel_Click(object sender, RoutedEventArgs e)
		{
            try
            {
                if (this.downloadingWindow != null)
                {
                    this.isUpdateing = false;

                    try
                    {
                        // Buttons are restored only when the cancel is confirmed; on false the row
                        // keeps its downloading look, yet update_queue is still cleared below.
                        bool result = this.downloadingWindow.CancelDownloadApp();
                        if (result == true)
                        {
                            btn_install.Visibility = System.Windows.Visibility.Collapsed;
                            // The update button returns only if CompareVersion, the same check
                            // CheckVersion uses to flag an update, still gives true.
                            if (MainContent.CompareVersion(this.appVersion, this.appNewVersion) == true)
                            {
                                btn_update.Visibility = System.Windows.Visibility.Visible;
                            }

                            btn_delete.Visibility = System.Windows.Visibility.Visible;

                            this.btn_install.IsEnabled = true;
                            this.btn_update.IsEnabled = true;

                            if (this.TSR == true)
                            {
                                this.btn_delete.IsEnabled = false;
                            }
                            else
                            {
                                this.btn_delete.IsEnabled = true;
                            }

                            this.btn_cancel.Visibility = System.Windows.Visibility.Collapsed;
                            this.data.Ratio = 0;

                            this.btn_install.Content = Func.GetResource("APPM.k1803", "Install").ToString();
                            this.btn_update.Content = Func.GetResource("APPM.k1804", "Update").ToString();
                            this.DownloadInfoIndicator2.Visibility = System.Windows.Visibility.Hidden;

                            // Queued rows, found by their localized Waiting label, are re-enabled
                            // because update_queue is emptied below.
                            foreach (AppListItemSmall eachA in AppManagement.self.stackPanel.Children)
                            {
                                if (eachA.btn_update.Visibility == System.Windows.Visibility.Visible && eachA.btn_update.Content.ToString() == Func.GetResource("APPM.k949", "Waiting").ToString())
                                {

                                    eachA.btn_update.IsEnabled = true;

                                    if (eachA.TSR == true)
                                    {
                                        eachA.btn_delete.IsEnabled = false;
                                    }
                                    else
                                    {
                                        eachA.btn_delete.IsEnabled = true;
                                    }
                                    eachA.btn_update.Content = Func.GetResource("APPM.k1804", "Update").ToString();
                                }
                            }
                        }
                    }
                    catch (Exception innerEx)
                    {
                        Func.SystemLogger(Define.LogStatus.LOG_ERROR, this, innerEx.Message + Environment.NewLine + innerEx.StackTrace);
                    }

                    try
                    {
                        // Empties the queue and re-enables every visible update button across all
                        // rows, including rows outside the stack panel.
                        MainContent.update_queue.Clear();

                        foreach (AppListItemSmall eachA in MainContent.list_appListItemSmall)
                        {
                            if (eachA.btn_update.Visibility == System.Windows.Visibility.Visible)
                            {
                                eachA.btn_update.IsEnabled = true;
                                eachA.btn_update.Content = Func.GetResource("APPM.k1804", "Update").ToString();
                                if (eachA.TSR == true)
                                {
                                    eachA.btn_delete.IsEnabled = false;
                                }
                                else
                                {
                                    eachA.btn_delete.IsEnabled = true;
                                }
                            }
                        }
                    }
                    catch (Exception innerEx)
                    {
                        Func.SystemLogger(Define.LogStatus.LOG_ERROR, this, innerEx.Message + Environment.NewLine + innerEx.StackTrace);
                    }
                }
            }
            catch (Exception outerEx)
            {
                Func.SystemLogger(Define.LogStatus.LOG_ERROR, this, outerEx.Message + Environment.NewLine + outerEx.StackTrace);
            }
		}

		/// <summary>
		/// Removes the app. It stops if the FULLEXENAME executable is running, then deletes the app
		/// folder, the per-app folder next to the parent of AppUsersRootPath and the .bak.zip
		/// backup, logs DEL, removes matching desktop shortcuts, resets the row and rewrites the
		/// favourites file. An exception stops the sequence where it occurs and is only logged.
		/// </summary>
		private void btn_delete_Click(object sender, RoutedEventArgs e)
		{
			try
			{
                Func.SystemLogger(Define.LogStatus.LOG_INFO, this, "解除安裝App " + appId);

				// Without a trailing backslash, the backup path below becomes
				// <AppFilesPath><appId>.bak.zip, a sibling of the folder.
				string appPath = MainContent.AppFilesPath + appId;
				string appSetupPath = "";
				string AppExeName = "";
				string uninstallFile = "";
                if(System.IO.File.Exists(MainContent.AppFilesPath + appId + "\\" + "AppInfo.xml"))
                {
                    Property<string, string> appInfoMap = AppInfo.GetAppInfoMap(MainContent.AppFilesPath + appId + "\\" + "AppInfo.xml", this, true);

                    if (appInfoMap != null)
                    {
                        // An AppInfo.xml lacking FULLEXENAME leaves an empty name for
                        // ProcessRunning.
                        if (appInfoMap.ContainsKey("FULLEXENAME"))
                        {
                            AppExeName = ((Dictionary<string, string>)appInfoMap)["FULLEXENAME"];
                        }
                    }
                }


                // Leaves everything in place when ProcessRunning says the app is running.
                if (MainContent.ProcessRunning(AppExeName, appId, appName, true)) return;

                if (!string.IsNullOrEmpty(uninstallFile))
				{
                    string setupExe = MainContent.AppFilesPath + appId + appSetupPath + "\\" + uninstallFile;
					if (System.IO.File.Exists(setupExe))
					{
						Process p = null;
						try
						{
							p = Process.Start(setupExe);
							p.WaitForExit();
						}
						catch (Exception e1)
						{
                            Func.SystemLogger(Define.LogStatus.LOG_ERROR, this, e1.Message + Environment.NewLine + e1.StackTrace);
						}
						finally
						{
							if (p != null)
							{
								p.Close();
							}
						}
					}
				}


				if (System.IO.Directory.Exists(appPath))
				{
					MainContent.DeleteDirectory(appPath, this);
				}
				
				// If AppUsersRootPath is <root>\Users, the folder checked here is <root>\<appId>.
				System.IO.DirectoryInfo parentRootCreator = new System.IO.DirectoryInfo((new System.IO.DirectoryInfo(Prop.AppUsersRootPath)).Parent.FullName + "\\" + this.appId); 
				if (parentRootCreator.Exists == true)
			    {
					MainContent.DeleteDirectory(parentRootCreator.FullName, this);
				}

				if (System.IO.File.Exists(appPath.TrimEnd(new char[] { '\\' }) + ".bak.zip"))
				{
					System.IO.File.Delete(appPath.TrimEnd(new char[] { '\\' }) + ".bak.zip");
				}

				

				//write log
				LogMemberAction logMemberAction = new LogMemberAction();
				// The logged version is the pre-delete one, since appVersion is not reset by the
				// uninstall.
				logMemberAction.LogAction(MainContent.login_id, appId, appVersion, MainContent.AppRegions, "DEL");

                // Errors while cleaning shortcuts are logged and do not halt the uninstall.
                try
                {
                    string deskTopPath = System.Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                    DirectoryInfo desktopDir = new DirectoryInfo(deskTopPath);
                    FileInfo[] fileInfoList = desktopDir.GetFiles("*.lnk");
                    List<string> needDeleteList = new List<string>();
                    foreach (FileInfo info in fileInfoList)
                    {
                        try
                        {
                            ShellLink shortcut = new ShellLink(info.FullName);
                            // A shortcut qualifies when its arguments include both "run" and the
                            // appId text.
                            if (shortcut.Arguments.Contains("run") && shortcut.Arguments.Contains(appId))
                            {
                                needDeleteList.Add(info.FullName);
                            }
                        }
                        catch (Exception)
                        {
                            // A shortcut that cannot be read is logged and skipped, and the scan
                            // continues.
                            Func.SystemLogger(Define.LogStatus.LOG_ERROR, "Detect Desktop Shortcut Error: " + info.FullName);
                        }
                    }
                    // Deletion waits until every shortcut was examined; a failed delete stops the
                    // cleanup at that file.
                    foreach (string deleteFile in needDeleteList)
                    {
                        File.Delete(deleteFile);
                    }
                }
                catch (Exception innerEx)
                {
                    Func.SystemLogger(Define.LogStatus.LOG_ERROR, this, innerEx.Message + Environment.NewLine + innerEx.StackTrace);
                }           


				btn_install.Visibility = System.Windows.Visibility.Visible;
				btn_update.Visibility = System.Windows.Visibility.Collapsed;
				btn_delete.Visibility = System.Windows.Visibility.Collapsed;
				border_new.Visibility = System.Windows.Visibility.Collapsed;

                // Removes the pending-update entry and announces the new count as
                // RefreshUpdateCount before the list refresh.
                MainContent.self.hash_update_app.Remove(appId);
                Func.SendMessage(this, Define.MessageType.SystemMessage, MainContent.self.hash_update_app.Count, "RefreshUpdateCount");
                MainContent.self.UpdateAppList();

                // The app leaves FavoriteApps and favorite_apps.txt is rewritten from the
                // remainder.
                if (MainContent.FavoriteApps.Contains(appId))
                {
                    MainContent.FavoriteApps.Remove(appId);
                }

                string list_path = Prop.AppGlobalRootPath + "favorite_apps.txt";
                // Opening a StreamWriter on just a path overwrites the existing file.
                StreamWriter list_file = new StreamWriter(list_path);

                string new_line = "";
                // Writes one line of id;name pairs separated by commas, e.g. a;NameA,b;NameB,
                // taking names from the active layout's big items; favourites without a big item
                // are omitted.
                foreach (string eachAppId in MainContent.FavoriteApps)
                {

                    if (MainContent.NewAppManager == "2")
                    {
                        foreach (AppListItemBig2 eachA in MainContent.list_appListItemBig2)
                        {
                            if (eachAppId == eachA.appId)
                            {
                                if (new_line.Length > 0)
                                {
                                    new_line = new_line + ",";
                                }
                                new_line = new_line + eachAppId + ";" + eachA.appName;
                                break;
                            }
                        }
                    }
                    else
                    {
                        foreach (AppListItemBig eachA in MainContent.list_appListItemBig)
                        {
                            if (eachAppId == eachA.appId)
                            {
                                if (new_line.Length > 0)
                                {
                                    new_line = new_line + ",";
                                }
                                new_line = new_line + eachAppId + ";" + eachA.appName;
                                break;
                            }
                        }
                    }
                }

                list_file.WriteLine(new_line);
                list_file.Close();

                // With hit testing off, image_MouseLeftButtonUp no longer fires for the removed
                // app.
                image.Cursor = System.Windows.Input.Cursors.Arrow;
                image.IsHitTestVisible = false;



                
			}
			catch (Exception e1)
			{
                Func.SystemLogger(Define.LogStatus.LOG_ERROR, this, e1.Message + Environment.NewLine + e1.StackTrace);
			}
		}

		/// <summary>
		/// Defaults: no cancel button in the window, no forced close, no dialog, system-update
		/// check on.
		/// </summary>
		private void btn_update_Click(object sender, RoutedEventArgs e)
		{
			
            DoUpdate(false, false, false, true);
		}

		

		/// <summary>
		/// Installing uses the identical DoUpdate call as updating.
		/// </summary>
		private void btn_install_Click(object sender, RoutedEventArgs e)
		{
			
            DoUpdate(false, false, false, true);
		}


		/// <summary>
		/// Saves the offered version and updates the row's flags. While the cancel button shows, it
		/// returns right after saving so a download in progress keeps its progress and labels.
		/// Otherwise it resets them, refreshes the matching big item under layout "2", and then
		/// either flags the update (tray message, published command, hash_update_app entry,
		/// "update","1" message) or clears those flags.
		/// </summary>
		public void CheckVersion(string appnewversion)
		{
            try
            {
                appNewVersion = appnewversion;
                if (this.btn_cancel.Visibility == Visibility.Visible) return;

                this.data.Ratio = 0;

                this.btn_install.Content = Func.GetResource("APPM.k1803", "Install").ToString();
                // When the update button is disabled its label, for example Waiting from DoUpdate,
                // is kept.
                if (this.btn_update.IsEnabled == true)
                {
                    this.btn_update.Content = Func.GetResource("APPM.k1804", "Update").ToString();
                }

                try
                {
                    // Only under layout "2" is the big item's execute button refreshed, reading Go
                    // for a .url target and Execute otherwise.
                    if (MainContent.NewAppManager == "2")
                    {
                        foreach (AppListItemBig2 A in MainContent.list_appListItemBig2)
                        {
                            if (A.appId == appId)
                            {
                                A.data.Ratio = 0;
                                if (System.IO.File.Exists(MainContent.AppFilesPath + appId + "\\" + "AppInfo.xml"))
                                {
                                    Property<string, string> appInfoMap = AppInfo.GetAppInfoMap(MainContent.AppFilesPath + appId + "\\" + "AppInfo.xml", this, true);
                                    if (appInfoMap != null)
                                    {
                                        if (((Dictionary<string, string>)appInfoMap).ContainsKey("APPEXE"))
                                        {
                                            string value = ((Dictionary<string, string>)appInfoMap)["APPEXE"];
                                            if (value.ToLower().EndsWith(".url"))
                                            {
                                                A.btn_execute.Content = Func.GetResource("APPM.k2005", "Go").ToString();
                                            }
                                            else
                                            {
                                                A.btn_execute.Content = Func.GetResource("APPM.k2001", "Execute").ToString();
                                            }
                                        }
                                        A.btn_execute.IsEnabled = true;
                                        // These repeat the constructor's TSR and KEEP checks on
                                        // the current file; TSR can be set here but is never
                                        // cleared.
                                        if (((Dictionary<string, string>)appInfoMap).ContainsKey("TSR") && ((Dictionary<string, string>)appInfoMap)["TSR"] == "1")
                                        {
                                            TSR = true;
                                            btn_delete.IsEnabled = false;
                                        }
                                        if (((Dictionary<string, string>)appInfoMap).ContainsKey("KEEP") && ((Dictionary<string, string>)appInfoMap)["KEEP"] == "1" && !MainContent.list_keepAliveAppID.Contains(appId))
                                        {
                                            MainContent.list_keepAliveAppID.Add(appId);
                                        }
                                    }
                                }

                                break;

                            }
                        }
                    }
                }
                catch (Exception innerEx)
                {
                    Func.SystemLogger(Define.LogStatus.LOG_ERROR, this, innerEx.Message + Environment.NewLine + innerEx.StackTrace);
                }

                // A true result chooses the update branch, and an uninstalled app's empty
                // appVersion is compared the same way.
                if (MainContent.CompareVersion(appVersion, appnewversion))
                {
                    this.btn_update.Visibility = System.Windows.Visibility.Visible;
                    this.border_new.Visibility = System.Windows.Visibility.Visible;
                    this.border_new.ToolTip = appnewversion;
                    this.text_newVersion.Text = appnewversion;

                    MainContent.self.ShowSystemTrayMessage(appName, Func.GetResource("APPM.k917", "Update available, please update").ToString(), appId, appNewVersion, false, 0, 0, "", "", "", "", true);
                    MainContent.self.ChangeSystemTrayIcon(true);

                    // The published text is compact JSON such as {"appid":"x","ver":"2.0"} when
                    // forced, with "type":1 added otherwise.
                    JObject parameter = new JObject();
                    parameter["appid"] = appId;
                    parameter["ver"] = appNewVersion;
                    if (this.forceUpdate == "1")
                    {
                        MainContent.memberAPI.TopicPublish("AppManager_Command", 2, parameter.ToString(Formatting.None), "");
                    }
                    else
                    {
                        parameter["type"] = 1;
                        MainContent.memberAPI.TopicPublish("AppManager_Command", 1, parameter.ToString(Formatting.None), "");
                    }
                    // Assigning through the indexer adds or replaces, so the dictionary keeps one
                    // entry per app and the count stays per app.
                    MainContent.self.hash_update_app[appId] = appNewVersion;
                    Func.SendMessage(this, Define.MessageType.SystemMessage, MainContent.self.hash_update_app.Count, "RefreshUpdateCount");

                    // Notifies listeners on the appId group that an update exists.
                    string[] paras = { "update", "1" };
                    Func.SendMessage(this, Define.MessageType.SystemMessage, paras, appId);
                    // Reloads the icon without the loading gif.
                    StartDownloadImage(false);

                }
                else
                {
                    // Without an update the button and badge hide, alert and pending entries for
                    // this app are removed, and "update","0" is sent.
                    this.btn_update.Visibility = System.Windows.Visibility.Collapsed;
                    this.border_new.Visibility = System.Windows.Visibility.Collapsed;
                    if (MainContent.alertAppid.ContainsKey(appId))
                    {
                        MainContent.alertAppid.Remove(appId);
                    }
                    MainContent.self.ChangeSystemTrayIcon(false);
                    if (MainContent.self.hash_update_app.ContainsKey(appId))
                    {
                        MainContent.self.hash_update_app.Remove(appId);
                    }
                    string[] paras = { "update", "0" };
                    Func.SendMessage(this, Define.MessageType.SystemMessage, paras, appId);
                }
            }
            catch (Exception outerEx)
            {
                Func.SystemLogger(Define.LogStatus.LOG_ERROR, this, outerEx.Message + Environment.NewLine + outerEx.StackTrace);
            }
		}


		/// <summary>
		/// Uses the saved AppImg.png when found, which also reveals btn_delete; otherwise starts a
		/// download with the loading gif.
		/// </summary>
		public void LoadExistImage()
		{
			try
			{
				string appPath = MainContent.AppFilesPath + appId + "\\";
				if (System.IO.File.Exists(appPath + "AppImg.png"))
				{
					this.image.Source = Func.GetImageFromFile(this, appPath + "AppImg.png", System.Drawing.Imaging.ImageFormat.Png, true);
					btn_delete.Visibility = System.Windows.Visibility.Visible;
				}
				else
				{
					StartDownloadImage();
				}
			}
			catch (Exception e)
			{
                Func.SystemLogger(Define.LogStatus.LOG_ERROR, this, e.Message + Environment.NewLine + e.StackTrace);
			}
		}



		/// <summary>
		/// Gets the icon with a new AppImage on its own thread, keeping the UI thread free; results
		/// arrive at appImg_OnCompletedEvent or appImg_OnFailedEvent. Passing false, as
		/// CheckVersion does, skips the loading gif. Every call creates a separate thread, so
		/// overlapping calls run concurrently.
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
								
				Thread thread = new Thread(delegate()
				{
					try
					{
						AppImage appImg = new AppImage();
						appImg.OnCompletedEvent += new AppImage.DownloadCompletedDelegate(appImg_OnCompletedEvent);
						appImg.OnFailedEvent += new AppImage.DownloadFailedDelegate(appImg_OnFailedEvent);
						appImg.Download(appId, MainContent.isReviewVersion);
					}
					catch (Exception e)
					{
						Func.SystemLogger(Define.LogStatus.LOG_ERROR, this, e.Message + Environment.NewLine + e.StackTrace);
					}
				
				});
				// MTA is requested for the worker; UI changes from it happen in this class only
				// via the Dispatcher in appImg_OnCompletedEvent.
				thread.SetApartmentState(ApartmentState.MTA);
				thread.Start();
			}
			catch (Exception e)
			{
                Func.SystemLogger(Define.LogStatus.LOG_ERROR, this, e.Message + Environment.NewLine + e.StackTrace);
			}
		}

		/// <summary>
		/// Logs the error and tries again after 10000 ms on a new thread, with a new AppImage bound
		/// to the same handlers. Retries have no cap, as each failure schedules another, and the
		/// loading gif is left as it was. Event arguments that are not I4EventArgs end it without a
		/// retry.
		/// </summary>
		void appImg_OnFailedEvent(object sender, EventArgs e)
		{
			try
			{
                I4EventArgs args = e as I4EventArgs;
                if (args == null)
                {
                    return;
                }

                Func.SystemLogger(Define.LogStatus.LOG_ERROR, this, args.Data.ToString());

				Thread thread = new Thread(delegate()
				{
					Thread.Sleep(10000);
					AppImage appImg = new AppImage();
					appImg.OnCompletedEvent += new AppImage.DownloadCompletedDelegate(appImg_OnCompletedEvent);
					appImg.OnFailedEvent += new AppImage.DownloadFailedDelegate(appImg_OnFailedEvent);
					appImg.Download(appId, MainContent.isReviewVersion);
				});
				thread.SetApartmentState(ApartmentState.MTA);
				thread.Start();
			}
			catch (Exception e1)
			{
                Func.SystemLogger(Define.LogStatus.LOG_ERROR, this, e1.Message + Environment.NewLine + e1.StackTrace);
			}
		}

		/// <summary>
		/// Called on the download thread, so it applies the icon through the Dispatcher; the one
		/// stream serves both the System.Drawing IconImage and the WPF source. Senders that are not
		/// AppImage are ignored.
		/// </summary>
		void appImg_OnCompletedEvent(object sender, EventArgs e)
		{
			try
			{
                AppImage appImg = sender as AppImage;

                if (appImg == null)
                {
                    return;
                }

				this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new ThreadStart(delegate()
				{
					try
					{
                        IconImage = System.Drawing.Image.FromStream(appImg.ImageMemStream);
						this.image.Source = Func.ImageFromBuffer(appImg.ImageMemStream.GetBuffer());

						// Only success hides the indicator; during failed retries it stays up.
						DownloadInfoIndicator.Visibility = Visibility.Hidden;

					}
					catch (Exception e1)
					{
                        Func.SystemLogger(Define.LogStatus.LOG_ERROR, this, e1.Message + Environment.NewLine + e1.StackTrace);
					}
				}));
			}
			catch (Exception e1)
			{
                Func.SystemLogger(Define.LogStatus.LOG_ERROR, this, e1.Message + Environment.NewLine + e1.StackTrace);
			}
		}
		


        /// <summary>
        /// Begins the download of this app or postpones it. First, with checkSystemUpdate, a
        /// visible btn3 or MenuBar.btn4 shows a modal dialog and stops; a running app
        /// (ProcessRunning, optionally forcing it closed) stops through btn_cancel_Click; a row
        /// already downloading queues this one as Waiting. Afterwards a DownloadingApp is built,
        /// subscribed and started, and this row and its big items switch to downloading. showDialog
        /// shows the window instead of calling StartDownload.
        /// </summary>
        public void DoUpdate(bool showCancelButton = false, bool force_to_close = false, bool showDialog = false, bool checkSystemUpdate = true)
        {
            try
            {
                if (checkSystemUpdate)
                {
                    if (MainContent.self.btn3.Visibility == System.Windows.Visibility.Visible || ((MenuBar.btn4 != null) && MenuBar.btn4.Visibility == System.Windows.Visibility.Visible))
                    {
                        // ShowDialog blocks until closed and then the method returns; the update
                        // is not queued and must be requested again.
                        DialogWindow d1 = new DialogWindow(8, true, "", "", true);
                        // Owner assignment can throw, e.g. when MainWindow has never been shown;
                        // then the dialog is centred, shown on the taskbar and titled with the
                        // application name.
                        try
                        {
                            d1.Owner = System.Windows.Application.Current.MainWindow;
                            if (MainContent.MainWindowPostfix == "4")
                            {
                                d1.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
                            }

                        }
                        catch (Exception)
                        {
                            d1.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
                            d1.ShowInTaskbar = true;
                            d1.Title = Func.GetResource("App.LoginWindowTitle", Func.GetResource("App.Name", "").ToString()).ToString() + Func.GetAppGlobalPermanentData("Postfix." + Prop.AppCulture, "", false).ToString();
                        }

                        d1.ShowDialog();
                        d1.Activate();
                        return;
                    }
                }

                // force_to_close is handed to ProcessRunning; a true result abandons the download
                // and btn_cancel_Click resets the row.
                if (MainContent.ProcessRunning(this.ExeFileName, appId, appName, true, force_to_close)) { this.btn_cancel_Click(null, null); return; }

                //本機最多只能同時下載一個app
                foreach (AppListItemSmall A in MainContent.list_appListItemSmall)
                {
                    // This row is part of the scan, so a second DoUpdate while it downloads queues
                    // its own appId; update_queue never holds an appId twice.
                    if (A.isUpdateing == true)
                    {
                        if (!MainContent.update_queue.Contains(appId))
                        {
                            MainContent.update_queue.Add(appId);
                        }

                        // The Waiting label set here is how btn_cancel_Click later finds queued
                        // rows.
                        this.btn_update.IsEnabled = false;
                        this.btn_delete.IsEnabled = false;
                        this.btn_update.Content = Func.GetResource("APPM.k949", "Waiting").ToString();
                        if (MainContent.NewAppManager == "2")
                        {
                            foreach (AppListItemBig2 A2 in MainContent.list_appListItemBig2)
                            {
                                if (A2.appId == appId)
                                {
                                    A2.btn_install.IsEnabled = false;
                                    A2.btn_install.Content = Func.GetResource("APPM.k949", "Waiting").ToString();
                                    break;
                                }
                            }
                        }
                        return;
                    }
                }

                // Each attempt gets a new window; the row drops its reference to any earlier one.
                this.downloadingWindow = new DownloadingApp(appId, appName, appVersion, appTimeStamp, statusCode, cate, showCancelButton, true);

                // The static cancelDownload is common to all DownloadingApp instances and is reset
                // before starting so a past cancel cannot halt this download.
                DownloadingApp.cancelDownload = false;


                try
                {
                    this.downloadingWindow.Owner = System.Windows.Application.Current.MainWindow;
                }
                catch (Exception)
                {
                    this.downloadingWindow.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
                }
                // Subscribing before StartDownload or Show means no event raised during start-up
                // is lost.
                this.downloadingWindow.OnFailedEvent += new DownloadingApp.DownloadFailedDelegate(downloadingWindow_OnFailedEvent);
                this.downloadingWindow.OnDownloadCompletedEvent += new DownloadingApp.DownloadCompletedDelegate(downloadingWindow_OnDownloadCompletedEvent);
                this.downloadingWindow.OnInstalledCompletedEvent += new DownloadingApp.InstalledCompletedDelegate(downloadingWindow_OnInstalledCompletedEvent);

                if (showDialog)
                {
                    this.downloadingWindow.Show();
                    this.downloadingWindow.Activate();
                }
                else
                {
                    this.downloadingWindow.StartDownload();
                }
                // From this point other rows' DoUpdate calls are queued until cancel, failure or
                // install lowers the flag.
                this.isUpdateing = true;

                // The matching big item is disabled and faded to 0.3 opacity during the download;
                // failure, and install under layout "1", undo it.
                foreach (AppListItemBig A in MainContent.list_appListItemBig)
                {
                    if (A.appId == appId)
                    {
                        A.image.IsEnabled = false;
                        A.image.Opacity = 0.3;
                        if (this.image.Source != null)
                        {
                            A.image.Source = this.image.Source;
                        }
                        break;
                    }
                }

                // Label texts are APPM resources with English fallbacks; cancel, failure and
                // install restore Install and Update.
                this.btn_install.Content = Func.GetResource("APPM.k947", "Downlading").ToString();
                this.btn_update.Content = Func.GetResource("APPM.k947", "Downlading").ToString();
                this.btn_cancel.Content = Func.GetResource("APPM.k1806", "Cancel").ToString();

                this.btn_install.IsEnabled = false;
                this.btn_update.IsEnabled = false;
                this.btn_delete.IsEnabled = false;
                this.btn_update.Visibility = System.Windows.Visibility.Collapsed;
                this.btn_delete.Visibility = System.Windows.Visibility.Collapsed;
                this.btn_cancel.Visibility = System.Windows.Visibility.Visible;
                this.btn_cancel.IsEnabled = true;

                // The big2 item, and AppInfoPage2 if it currently shows this app, are disabled and
                // labelled Downloading too.
                foreach (AppListItemBig2 A2 in MainContent.list_appListItemBig2)
                {
                    if (A2.appId == appId)
                    {
                        A2.btn_install.Content = Func.GetResource("APPM.k2004", "Downlading").ToString();
                        A2.btn_install.IsEnabled = false;

                        A2.btn_execute.Content = Func.GetResource("APPM.k2004", "Downlading").ToString();
                        A2.btn_execute.IsEnabled = false;

                        // AppInfoPage2 is changed only when it exists, is
                        // MainContent.self.Context's current content and displays this appId.
                        if (AppInfoPage2.self != null && MainContent.self.Context.Content == AppInfoPage2.self && appId == AppInfoPage2.self.appId)
                        {
                            AppInfoPage2.self.btn_install.Content = Func.GetResource("APPM.k2004", "Downlading").ToString();
                            AppInfoPage2.self.btn_install.IsEnabled = false;

                            AppInfoPage2.self.btn_execute.Content = Func.GetResource("APPM.k2004", "Downlading").ToString();
                            AppInfoPage2.self.btn_execute.IsEnabled = false;
                        }

                        break;
                    }
                }

                this.DownloadInfoIndicator2.GifSource = Prop.AppDictionariesAPath + "Images\\loading.gif";
                this.DownloadInfoIndicator2.Visibility = System.Windows.Visibility.Visible;

            }
            catch (Exception outerEx)
            {
                Func.SystemLogger(Define.LogStatus.LOG_ERROR, this, outerEx.Message + Environment.NewLine + outerEx.StackTrace);
            }
            
            

		}

		/// <summary>
		/// Download failure. Resets this entry and its big entries to idle on the UI thread, then
		/// asks for the next queued update from there, after the reset.
		/// </summary>
		void downloadingWindow_OnFailedEvent(object sender, EventArgs e)
		{
            try
            {
                Func.SystemLogger(Define.LogStatus.LOG_INFO, this, "[downloadingWindow_OnFailedEvent] appid=" + appId);
                // Because the event can come from the download thread, the UI reset is dispatched.
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new ThreadStart(delegate()
                {
                    try
                    {
                        // GrayWindow(false) is called before the rest of the reset, as on an
                        // install with no app waiting to run.
                        MainContent.GrayWindow(false);
                        this.DownloadInfoIndicator2.Visibility = Visibility.Hidden;
                        // Lowering isUpdateing on the UI thread opens DoUpdate's gate before the
                        // next queued update is requested.
                        this.isUpdateing = false;

                        foreach (AppListItemBig A in MainContent.list_appListItemBig)
                        {
                            if (A.appId == appId)
                            {
                                A.image.IsEnabled = true;
                                A.image.Opacity = 1;
                                break;
                            }
                        }

                        this.data.Ratio = 0;
                        this.btn_install.Content = Func.GetResource("APPM.k1803", "Install").ToString();
                        this.btn_update.Content = Func.GetResource("APPM.k1804", "Update").ToString();
                        this.btn_install.IsEnabled = true;
                        this.btn_update.IsEnabled = true;

                        if (this.TSR == true)
                        {
                            this.btn_delete.IsEnabled = false;
                        }
                        else
                        {
                            this.btn_delete.IsEnabled = true;
                        }
                        // A failure shows update and delete regardless of versions, unlike a
                        // cancel.
                        this.btn_update.Visibility = System.Windows.Visibility.Visible;
                        this.btn_delete.Visibility = System.Windows.Visibility.Visible;
                        this.btn_cancel.Visibility = System.Windows.Visibility.Collapsed;

                        foreach (AppListItemBig2 A2 in MainContent.list_appListItemBig2)
                        {
                            if (A2.appId == appId)
                            {
                                A2.data.Ratio = 0;
                                // The big2 item follows what is on disk: a readable AppInfo.xml
                                // shows Execute and hides Install; otherwise both are enabled with
                                // default labels and visibility is unchanged.
                                if (System.IO.File.Exists(MainContent.AppFilesPath + appId + "\\" + "AppInfo.xml"))
                                {
                                    Property<string, string> appInfoMap = AppInfo.GetAppInfoMap(MainContent.AppFilesPath + appId + "\\" + "AppInfo.xml", this, true);
                                    if (appInfoMap != null)
                                    {
                                        A2.btn_install.Content = Func.GetResource("APPM.k2002", "Install").ToString();
                                        A2.btn_install.IsEnabled = true;
                                        A2.btn_execute.Content = Func.GetResource("APPM.k2001", "Execute").ToString();
                                        A2.btn_execute.IsEnabled = true;
                                        A2.btn_install.Visibility = System.Windows.Visibility.Collapsed;
                                        A2.btn_execute.Visibility = System.Windows.Visibility.Visible;

                                        if (AppInfoPage2.self != null && MainContent.self.Context.Content == AppInfoPage2.self && appId == AppInfoPage2.self.appId)
                                        {
                                            AppInfoPage2.self.btn_install.Content = Func.GetResource("APPM.k2002", "Install").ToString();
                                            AppInfoPage2.self.btn_install.IsEnabled = true;

                                            AppInfoPage2.self.btn_execute.Content = Func.GetResource("APPM.k2001", "Execute").ToString();
                                            AppInfoPage2.self.btn_execute.IsEnabled = true;

                                            AppInfoPage2.self.btn_install.Visibility = System.Windows.Visibility.Collapsed;
                                            AppInfoPage2.self.btn_execute.Visibility = System.Windows.Visibility.Visible;
                                        }

                                    }
                                    else
                                    {
                                        A2.btn_install.Content = Func.GetResource("APPM.k2002", "Install").ToString();
                                        A2.btn_install.IsEnabled = true;
                                        A2.btn_execute.Content = Func.GetResource("APPM.k2001", "Execute").ToString();
                                        A2.btn_execute.IsEnabled = true;

                                        if (AppInfoPage2.self != null && MainContent.self.Context.Content == AppInfoPage2.self && appId == AppInfoPage2.self.appId)
                                        {
                                            AppInfoPage2.self.btn_install.Content = Func.GetResource("APPM.k2002", "Install").ToString();
                                            AppInfoPage2.self.btn_install.IsEnabled = true;

                                            AppInfoPage2.self.btn_execute.Content = Func.GetResource("APPM.k2001", "Execute").ToString();
                                            AppInfoPage2.self.btn_execute.IsEnabled = true;
                                        }
                                    }
                                }
                                else
                                {
                                    A2.btn_install.Content = Func.GetResource("APPM.k2002", "Install").ToString();
                                    A2.btn_install.IsEnabled = true;
                                    A2.btn_execute.Content = Func.GetResource("APPM.k2001", "Execute").ToString();
                                    A2.btn_execute.IsEnabled = true;

                                    if (AppInfoPage2.self != null && MainContent.self.Context.Content == AppInfoPage2.self && appId == AppInfoPage2.self.appId)
                                    {
                                        AppInfoPage2.self.btn_install.Content = Func.GetResource("APPM.k2002", "Install").ToString();
                                        AppInfoPage2.self.btn_install.IsEnabled = true;

                                        AppInfoPage2.self.btn_execute.Content = Func.GetResource("APPM.k2001", "Execute").ToString();
                                        AppInfoPage2.self.btn_execute.IsEnabled = true;
                                    }
                                }
                                break;
                            }
                        }

                        // Also hides the icon indicator in case an icon fetch left it showing.
                        this.DownloadInfoIndicator.Visibility = Visibility.Hidden;
                    }
                    catch (Exception innerEx)
                    {
                        Func.SystemLogger(Define.LogStatus.LOG_ERROR, this, innerEx.Message + Environment.NewLine + innerEx.StackTrace);
                    }
                    // Being outside the inner try, this request goes out even when the reset
                    // throws.
                    Func.SendMessage(this, Define.MessageType.SystemMessage, null, "PleaseDoNextAppUpdate");
                }));
            }
            catch (Exception outerEx)
            {
                Func.SystemLogger(Define.LogStatus.LOG_ERROR, this, outerEx.Message + Environment.NewLine + outerEx.StackTrace);
            }
		}

		/// <summary>
		/// Download done and install beginning: all labels switch to Installing and the cancel
		/// button is disabled, so the row offers no way to cancel the install. Runs on the UI
		/// thread through the Dispatcher like the other DownloadingApp handlers.
		/// </summary>
		void downloadingWindow_OnDownloadCompletedEvent(object sender, EventArgs e)
		{
			this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new ThreadStart(delegate()
			{
                try
                {
                    // The cancel button stays visible as a disabled Installing label.
                    this.btn_install.Content = Func.GetResource("APPM.k948", "Installing").ToString();
                    this.btn_update.Content = Func.GetResource("APPM.k948", "Installing").ToString();
                    this.btn_cancel.Content = Func.GetResource("APPM.k948", "Installing").ToString();
                    this.btn_cancel.IsEnabled = false;



                    foreach (AppListItemBig2 A2 in MainContent.list_appListItemBig2)
                    {
                        if (A2.appId == appId)
                        {
                            A2.btn_install.Content = Func.GetResource("APPM.k2003", "Installing").ToString();
                            A2.btn_execute.Content = Func.GetResource("APPM.k2003", "Installing").ToString();
                            if (AppInfoPage2.self != null && MainContent.self.Context.Content == AppInfoPage2.self && appId == AppInfoPage2.self.appId)
                            {
                                AppInfoPage2.self.btn_install.Content = Func.GetResource("APPM.k2003", "Installing").ToString();
                                AppInfoPage2.self.btn_execute.Content = Func.GetResource("APPM.k2003", "Installing").ToString();
                            }
                            break;
                        }
                    }
                }
                catch (Exception innerEx)
                {
                    Func.SystemLogger(Define.LogStatus.LOG_ERROR, this, innerEx.Message + Environment.NewLine + innerEx.StackTrace);
                }
			}));	
		}


		/// <summary>
		/// Install complete. isUpdateing is lowered immediately on the calling thread, before the
		/// UI work is dispatched. On the UI thread AppInfo.xml is read again: with a map, flags
		/// refresh, the next queued update is requested, the row is added to AppManagement if
		/// missing, the active layout's big items sync, the row resets to installed, and the app
		/// runs if hash_waitToExec_app holds it; with null, ReDownloadErrorApp is called unless the
		/// cancel button shows.
		/// </summary>
		void downloadingWindow_OnInstalledCompletedEvent(object sender, EventArgs e)
		{
            try
            {
                Func.SystemLogger(Define.LogStatus.LOG_INFO, this, "[downloadingWindow_OnInstalledCompletedEvent] start");
                this.isUpdateing = false;

                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new ThreadStart(delegate()
                {
                    try
                    {
                        Func.SystemLogger(Define.LogStatus.LOG_INFO, this, "[AppListItemSmall] GetAppInfoMap 2 " + appId);
                        // This path omits the separate "\\" piece but points to the same
                        // AppInfo.xml as the constructor.
                        Property<string, string> appInfoMap = AppInfo.GetAppInfoMap(MainContent.AppFilesPath + appId + "\\AppInfo.xml", this, true);
                        if (appInfoMap != null)
                        {
                            // TSR is assigned in both directions, so an update removing TSR makes
                            // deletion possible again.
                            if (((Dictionary<string, string>)appInfoMap).ContainsKey("TSR"))
                            {
                                if (((Dictionary<string, string>)appInfoMap)["TSR"] == "1")
                                {
                                    TSR = true;
                                    btn_delete.IsEnabled = false;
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

                            if (((Dictionary<string, string>)appInfoMap).ContainsKey("KEEP") && ((Dictionary<string, string>)appInfoMap)["KEEP"] == "1" && !MainContent.list_keepAliveAppID.Contains(appId))
                            {
                                MainContent.list_keepAliveAppID.Add(appId);
                            }

                            // The next queued update is requested before this row's own reset
                            // further down.
                            Func.SendMessage(this, Define.MessageType.SystemMessage, null, "PleaseDoNextAppUpdate");
                            Func.SendMessage(this, Define.MessageType.SystemMessage, MainContent.self.hash_update_app.Count, "RefreshUpdateCount");

                            if (MainContent.hash_layout_appid.ContainsKey(appId))
                            {
                                MainContent.hash_layout_appid.Remove(appId);
                            }

                            // Installed rows are added to AppManagement; Contains prevents adding
                            // the control twice, which WPF refuses for an element that already has
                            // a parent.
                            if (!AppManagement.self.stackPanel.Children.Contains(this))
                            {
                                AppManagement.self.AddItem(this);
                            }

                            // With MainWindowPostfix "4" the matching small2 row is shown in
                            // AppManagement2 and a menu item is added.
                            if (MainContent.MainWindowPostfix == "4")
                            {
                                foreach (AppListItemSmall2 A2 in MainContent.list_appListItemSmall2)
                                {
                                    if (A2.appId == appId)
                                    {
                                        if (!AppManagement2.self.stackPanel.Children.Contains(A2))
                                        {
                                            AppManagement2.self.AddItem(A2);
                                        }
                                        MainContent.self.AddAppMenuItem(appId, appName);

                                        break;
                                    }
                                }
                            }

                            // The offered version becomes the installed one, and later
                            // CheckVersion calls compare against it.
                            appVersion = appNewVersion;

                            if (MainContent.NewAppManager == "1")
                            {
                                AppListItemBig ali = null;
                                foreach (AppListItemBig A in MainContent.list_appListItemBig)
                                {
                                    if (A.appId == appId)
                                    {
                                        ali = A;
                                        ali.appName = appName;
                                        ali.appNewVersion = appNewVersion;
                                        ali.appVersion = appNewVersion;
                                        ali.statusCode = statusCode;
                                        ali.cate = cate;
                                        ali.forceUpdate = forceUpdate;
                                        ali.image.Source = image.Source;
                                        break;
                                    }
                                }
                                // If no big item exists, one is created from this row's data,
                                // added to the list and to AppList2, and the item order saved.
                                if (ali == null)
                                {
                                    ali = new AppListItemBig(appId, appName, appNewVersion, statusCode, cate, forceUpdate);
                                    MainContent.list_appListItemBig.Add(ali);
                                    AppList2.self.AddAppListItem(ali);
                                    MainContent.SaveAppItemOrder();
                                }
                                else
                                {
                                    ali.image.IsEnabled = true;
                                    ali.image.Opacity = 1;
                                }

                                MainContent.self.UpdateAppList();
                            }
                            else if (MainContent.NewAppManager == "2")
                            {
                                foreach (AppListItemBig2 A2 in MainContent.list_appListItemBig2)
                                {
                                    if (A2.appId == appId)
                                    {
                                        A2.btn_install.Visibility = System.Windows.Visibility.Collapsed;
                                        A2.image_star.IsEnabled = true;

                                        A2.appName = appName;
                                        A2.appNewVersion = appNewVersion;
                                        A2.appVersion = appNewVersion;
                                        A2.statusCode = statusCode;
                                        A2.cate = cate;
                                        A2.forceUpdate = forceUpdate;
                                        if (this.image.Source != null)
                                        {
                                            A2.image.Source = this.image.Source;
                                        }

                                        if (AppInfoPage2.self != null && MainContent.self.Context.Content == AppInfoPage2.self && appId == AppInfoPage2.self.appId)
                                        {
                                            AppInfoPage2.self.btn_install.Visibility = System.Windows.Visibility.Collapsed;
                                        }

                                        // Progress is zeroed and both buttons re-enabled with
                                        // default labels before coming-soon picks which one shows.
                                        A2.data.Ratio = 0;
                                        A2.btn_install.Content = Func.GetResource("APPM.k2002", "Install").ToString();
                                        A2.btn_install.IsEnabled = true;
                                        A2.btn_execute.Content = Func.GetResource("APPM.k2001", "Execute").ToString();
                                        A2.btn_execute.IsEnabled = true;

                                        if (AppInfoPage2.self != null && MainContent.self.Context.Content == AppInfoPage2.self && appId == AppInfoPage2.self.appId)
                                        {
                                            AppInfoPage2.self.btn_install.Content = Func.GetResource("APPM.k2002", "Install").ToString();
                                            AppInfoPage2.self.btn_install.IsEnabled = true;

                                            AppInfoPage2.self.btn_execute.Content = Func.GetResource("APPM.k2001", "Execute").ToString();
                                            AppInfoPage2.self.btn_execute.IsEnabled = true;
                                        }

                                        // COMINGSOON "1" replaces the execute button with the
                                        // coming-soon button; a .url APPEXE reads Go. Any error
                                        // here is swallowed so the row reset below still runs.
                                        try
                                        {
                                            string comingsoon = "";
                                            if (((Dictionary<string, string>)appInfoMap).ContainsKey("COMINGSOON"))
                                            {
                                                comingsoon = ((Dictionary<string, string>)appInfoMap)["COMINGSOON"];
                                            }
                                            if (comingsoon == "1")
                                            {
                                                A2.btn_execute.Visibility = System.Windows.Visibility.Collapsed;
                                                A2.btn_comingSoon.Visibility = System.Windows.Visibility.Visible;
                                            }
                                            else
                                            {
                                                A2.btn_execute.Visibility = System.Windows.Visibility.Visible;
                                                A2.btn_comingSoon.Visibility = System.Windows.Visibility.Collapsed;
                                                if (((Dictionary<string, string>)appInfoMap).ContainsKey("APPEXE"))
                                                {
                                                    string value = ((Dictionary<string, string>)appInfoMap)["APPEXE"];
                                                    if (value.ToLower().EndsWith(".url"))
                                                    {
                                                        A2.btn_execute.Content = Func.GetResource("APPM.k2005", "Go").ToString();
                                                    }
                                                }
                                            }
                                        }
                                        catch (Exception)
                                        {
                                        }

                                        break;
                                    }
                                }
                            }

                            // Installed state: delete alone is visible (disabled for TSR), badge
                            // and progress cleared, version label updated, icon clickable.
                            this.btn_install.Visibility = System.Windows.Visibility.Collapsed;
                            this.btn_update.Visibility = System.Windows.Visibility.Collapsed;
                            this.btn_delete.Visibility = System.Windows.Visibility.Visible;
                            this.btn_install.IsEnabled = true;
                            this.btn_update.IsEnabled = true;
                            if (this.TSR == true)
                            {
                                this.btn_delete.IsEnabled = false;
                            }
                            else
                            {
                                this.btn_delete.IsEnabled = true;
                            }

                            this.btn_cancel.Visibility = System.Windows.Visibility.Collapsed;
                            this.border_new.Visibility = System.Windows.Visibility.Collapsed;

                            this.text_version.Text = "V" + appNewVersion;
                            // A zero Ratio leaves the bar empty now that the install is finished.
                            this.data.Ratio = 0;

                            this.btn_install.Content = Func.GetResource("APPM.k1803", "Install").ToString();
                            this.btn_update.Content = Func.GetResource("APPM.k1804", "Update").ToString();

                            this.DownloadInfoIndicator2.Visibility = System.Windows.Visibility.Hidden;

                            this.image.Cursor = System.Windows.Input.Cursors.Hand;
                            this.image.IsHitTestVisible = true;

                            // An app waiting to run is started through its big item, or with a
                            // LoadApp message when neither big layout is active; otherwise
                            // GrayWindow(false) is called.
                            if (MainContent.self.hash_waitToExec_app.ContainsKey(appId))
                            {
                                if (MainContent.NewAppManager == "1")
                                {
                                    foreach (AppListItemBig A in MainContent.list_appListItemBig)
                                    {
                                        if (A.appId == appId)
                                        {
                                            A.ExecuteApp("", true, false, true);
                                            break;
                                        }
                                    }
                                }
                                else if (MainContent.NewAppManager == "2")
                                {
                                    foreach (AppListItemBig2 A in MainContent.list_appListItemBig2)
                                    {
                                        if (A.appId == appId)
                                        {

                                            A.ExecuteApp("", true, false, true);

                                            break;
                                        }
                                    }
                                }
                                else
                                {
                                    Func.SendMessage(this, Define.MessageType.SystemMessage, appId, "LoadApp");
                                }
                            }
                            else
                            {
                                MainContent.GrayWindow(false);
                            }
                        }
                        else
                        {
                            // After install, a null map leads to ReDownloadErrorApp only if the
                            // cancel button is hidden; otherwise nothing happens.
                            if (this.btn_cancel.Visibility != Visibility.Visible)
                            {
                                Func.SystemLogger(Define.LogStatus.LOG_INFO, this, "[downloadingWindow_OnInstalledCompletedEvent] info is null -> ReDownloadErrorApp " + appId);
                                MainContent.self.ReDownloadErrorApp(appId);
                            }
                        }
                    }
                    catch (Exception innerEx)
                    {
                        Func.SystemLogger(Define.LogStatus.LOG_ERROR, this, innerEx.Message + Environment.NewLine + innerEx.StackTrace);
                    }
                }));
            }
            catch (Exception outerEx)
            {
                Func.SystemLogger(Define.LogStatus.LOG_ERROR, this, outerEx.Message + Environment.NewLine + outerEx.StackTrace);
            }
		}



		/// <summary>
		/// Processes the two progress groups registered in the constructor, scaling each value into
		/// half the bar: download 40 yields 20, unzip 40 yields 70. MsgData has to parse as a
		/// double in the current culture, else the catch logs it; other groups are ignored. Ratio
		/// is written directly rather than through the Dispatcher.
		/// </summary>
		public void OnFrameworkMessageEx(object sender, Define.MessageType MsgType, object MsgData, object Group)
		{
            try
            {
                if (Group.ToString() == "UpdateDownloadProgressBarValue" + this.appId)
                {
                    // Dividing by 2 keeps a 0–100 download report inside 0–50.
                    double process = double.Parse(MsgData.ToString()) / 2;
                    this.data.Ratio = process;

                }
                else if (Group.ToString() == "UpdateUnzipProgressBarValue" + this.appId)
                {
                    double process = double.Parse(MsgData.ToString()) / 2 + 50;
                    this.data.Ratio = process;
                }
            }
            catch (Exception outerEx)
            {
                Func.SystemLogger(Define.LogStatus.LOG_ERROR, this, outerEx.Message + Environment.NewLine + outerEx.StackTrace);
            }
			
		}

        /// <summary>
        /// A click on the icon runs the app through its big item, but not while the cancel button
        /// shows or the update button is disabled, as when queued or downloading. Layout "1" uses
        /// AppListItemBig and any other value AppListItemBig2. Without a break, every big item
        /// sharing this appId is asked to run.
        /// </summary>
        private void image_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (this.btn_cancel.Visibility == Visibility.Visible) return;
                if (this.btn_update.IsEnabled == false) return;

                if (MainContent.NewAppManager == "1")
                {
                    foreach (AppListItemBig A in MainContent.list_appListItemBig)
                    {
                        if (A.appId == appId)
                        {
                            A.ExecuteApp("", true, false, true);
                        }
                    }
                }
                else
                {
                    foreach (AppListItemBig2 A in MainContent.list_appListItemBig2)
                    {
                        if (A.appId == appId)
                        {

                            A.ExecuteApp("", true, false, true);
                        }
                    }
                }
            }
            catch (Exception outerEx)
            {
                Func.SystemLogger(Define.LogStatus.LOG_ERROR, this, outerEx.Message + Environment.NewLine + outerEx.StackTrace);
            }
        }

	}
}
