/*
 * A WPF list item for one app in the manager's list, which builds its own state from the app's
 * local AppInfo.xml and a server-supplied version. The constructor reads AppInfo.xml when it
 * exists to fill the installed version, timestamp, paths and TSR flag, then picks which of the
 * install, update and delete buttons to show. If the file cannot be read, the app folder is
 * deleted and a fresh download starts. Installs and updates go through DoUpdate, which creates a
 * DownloadingApp. That object's failed, download-completed and installed events then update this
 * item, the matching AppListItemBig/AppListItemBig2 entries and AppInfoPage2. Only one item
 * downloads at a time; the rest wait in MainContent.update_queue. Progress arrives as per-appId
 * framework messages, icons load on background threads, and dragging reorders the list and saves
 * the order.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using CefSharp;
using CefSharp.Wpf;
using I4Framework;
using static I4Framework.Define;
using I4Framework.Serializable;
using I4Framework.Utilities;
using APPManager.Download;
using System.Runtime.InteropServices;
using System.CodeDom.Compiler;
using System.ComponentModel;

namespace APPManager
{
    // App Item 正常
    public partial class AppListItemSmall2 : UserControl
    {
        /// <summary>
        /// Identity and version strings for the row. appVersion holds the installed version read
        /// from AppInfo.xml and stays empty when the app is not installed. appNewVersion holds the
        /// server's version, and CheckVersion compares the two to decide whether an update is
        /// offered.
        /// </summary>
        public string appId = "";
        public string appName = "";
        public string appVersion = "";
        public string appNewVersion = "";
        /// <summary>
        /// Passed unchanged to DownloadingApp in DoUpdate and copied to the big list items after an
        /// install.
        /// </summary>
        public string statusCode = "";

        /// <summary>
        /// Category string, handed to DownloadingApp and copied onto the big list items once an
        /// install completes.
        /// </summary>
        public string cate = "";

        // 服務端給的App的APPTIMESTAMP
        public string appTimeStamp = "";

        /// <summary>
        /// Built in the constructor from the AppInfo.xml APPDIR and APPEXE keys. DoUpdate passes it
        /// to MainContent.ProcessRunning so a running copy can be detected before files are
        /// replaced.
        /// </summary>
        public string ExeFileName = "";     // 執行檔路徑,含副檔名exe
        public string appWorkingPath = "";  // 執行檔直屬的資料夾路徑,結尾有 "\"
        public string IconFileName = "";    // icon檔路徑

        /// <summary>
        /// Set once in the constructor from MainContent.UpdateBeta and the OnlyRelease common
        /// property.
        /// </summary>
        public bool isReview = false;   // App是否有 In Review 的 tag

        /// <summary>
        /// CheckVersion compares this with "1" to choose which command code it publishes on the
        /// AppManager_Command topic.
        /// </summary>
        public string forceUpdate = "";
        public string description = "";

        // 跳出menu當Update Available時的更改內容
        public bool needUpdate = false;

        /// <summary>
        /// Filled on the UI thread from the downloaded icon stream in appImg_OnCompletedEvent.
        /// </summary>
        public System.Drawing.Image IconImage = null;

        /// <summary>
        /// Set to Copy in the constructor once a readable AppInfo.xml shows the app is installed.
        /// </summary>
        [System.ComponentModel.DefaultValue(DragDropEffects.None)]
        public DragDropEffects dragDropEffect { get; set; }

        /// <summary>
        /// Bound as the progress bar's DataContext. Ratio runs 0–100: OnFrameworkMessageEx maps
        /// download progress into 0–50 and unzip progress into 50–100, and every reset path sets it
        /// back to 0.
        /// </summary>
        public AppListItemData data = new AppListItemData();

        /// <summary>
        /// When true, every path that re-enables buttons keeps btn_delete disabled. It is set from
        /// the AppInfo.xml TSR key.
        /// </summary>
        public bool TSR = false;    // Can not uninstall
        /// <summary>
        /// DoUpdate scans this flag on every item in MainContent.list_appListItemSmall2, so only
        /// one item downloads at once. Cancel, failure and install completion clear it.
        /// </summary>
        public bool isUpdateing = false;

        /// <summary>
        /// Set by SetUpdateInfo when the shown history spans more than one line. Together with text
        /// width, it decides whether btn_showMore is offered.
        /// </summary>
        public bool multiLine = false;
        /// <summary>
        /// Set when this row's show-more button is clicked. It is cleared on every other row at the
        /// same moment, so one row at a time is expanded.
        /// </summary>
        private bool isExpanded = false;
        
        /// <summary>
        /// Created by DoUpdate. btn_cancel_Click does nothing while it is still null.
        /// </summary>
        private DownloadingApp downloadingWindow = null;

        /// <summary>
        /// Drag cursor built when a drag starts and applied in DragSource_GiveFeedback for the rest
        /// of that drag.
        /// </summary>
        private Cursor Cursor_self;

        public AppListItemSmall2(string appid, 
            string appname, 
            string appnewversion, 
            string status_code,
            string cate,
            string force_update,
            string descrip,
            string updatedAt,
            string updateInfo
            )
        {
            // Must run first so the XAML-named controls exist before any of them are touched
            // below.
            InitializeComponent();

            // The progress bar binds to data, so updating data.Ratio alone moves the bar.
            progress_bar.DataContext = data;

            appId = appid;
            appName = appname;
            appNewVersion = appnewversion;
            statusCode = status_code;
            this.cate = cate;
          
            forceUpdate = force_update;
            description = descrip;
            
            // Secondary texts are sized two points smaller than the app name text.
            text_version.FontSize = this.text.FontSize-2;

            text_newVersion_title.FontSize = this.text.FontSize-2;
            text_updatedAt_title.FontSize = this.text.FontSize-2;

            text_newVersion.FontSize = this.text.FontSize-2;
            text_updatedAt.FontSize = this.text.FontSize-2;
            text_updateInfo.FontSize = this.text.FontSize-2;

            text_newVersion.Text = appNewVersion;
            // Keeps only the text before the first space and turns hyphens into slashes. If there
            // is no space, the whole string is kept.
            text_updatedAt.Text = updatedAt.Split(' ')[0].Replace("-","/");

            // The update notes are shown when present; otherwise the description is used (see
            // SetUpdateInfo).
            SetUpdateInfo(updateInfo,description);

            // 有 In Review 的 tag, 須特別處理
            if ( MainContent.UpdateBeta == "2" )
            {
                // UpdateBeta "2" always marks this item as in review. UpdateBeta "1" does so only
                // when the OnlyRelease common property is "0". Any other combination leaves it
                // false.
                this.isReview = true;
            }
            else if ( MainContent.UpdateBeta == "1"
                && Func.GetAppCommonProperty("OnlyRelease", "1").ToString() == "0" )
            {
                // 此時release版與review版必須分開管理
                this.isReview = true;
            }
            else
                this.isReview = false;
            
            // 執行檔名稱顯示在 image 下方 text
            this.text.Text = appName;
            // Fills the description text independently of the update-info text set above.
            this.text_description.Text = description;

            this.image.ToolTip = appName;

            // 掛上更新下載Windows Message
            // 當下載的檔案更新時, 會通知此View更新進度
            Func.RegisterMessage(this, "UpdateDownloadProgressBarValue" + appId, false);

            // 掛上APP下載解壓縮完畢Windows Message
            Func.RegisterMessage(this, "UpdateUnzipProgressBarValue" + appId, false);

            // 掛上DisableAppListItem Windows Message, 用來禁用該AppListItem
            Func.RegisterMessage(this, "DisableAppListItem" + appId, false);

            // 掛上EnableAppListItem Windows Message, 用來啟用該AppListItem
            Func.RegisterMessage(this, "EnableAppListItem" + appId, false);

            // Loaded can fire after the icon request from the constructor has failed or not yet
            // finished, so the handler asks again whenever no image is shown.
            this.Loaded += AppListItemSmall2_Loaded;

            // 若App已經安裝了則檢查是否有更新, 否則顯示 install 與 delete 按鈕
            if ( File.Exists(MainContent.AppFilesPath+appid+"\\AppInfo.xml") )
            {
                // Any exception while reading or using AppInfo.xml lands in the catch below, which
                // treats the install as broken, deletes it and starts a new download.
                try
                {
                    Func.SystemLogger(LogStatus.MESSAGE, this, "[AppListItemSmall2] GetAppInfoMap 1 "+appId);
                    // A null map means the file exists but could not be read. That case is handled
                    // in the else branch like a corrupt install.
                    I4Framework.Serializable.Property<String, String> map = AppInfo.GetAppInfoMap(MainContent.AppFilesPath+appid+"\\AppInfo.xml", this, true);
                    if ( map != null )
                    {
                        appVersion = map["APPVER"];
                        this.text_version.Text = "V"+appVersion;
                        // TIMESTAMP is optional and becomes an empty string when absent. DoUpdate
                        // later passes this value to DownloadingApp.
                        if ( map.ContainsKey("TIMESTAMP") )
                        {
                            appTimeStamp = map["TIMESTAMP"];
                        }
                        else
                        {
                            appTimeStamp = "";
                        }

                        // For appid "A1", APPDIR "bin" and APPEXE "run.exe", ExeFileName becomes
                        // AppFilesPath + "A1\bin\run.exe" and appWorkingPath becomes AppFilesPath
                        // + "A1\bin\".
                        ExeFileName = MainContent.AppFilesPath+ appid+"\\"+
                            map["APPDIR"]+"\\"+map["APPEXE"];
                        appWorkingPath = MainContent.AppFilesPath+appid +"\\"+
                            map["APPDIR"] + "\\";
                        // This .ico path is recorded for other users of the field. LoadExistImage
                        // itself loads AppImg.png.
                        IconFileName = MainContent.AppFilesPath + appid + "\\AppImg.ico";

                        this.dragDropEffect = DragDropEffects.Copy;
                        
                        // Must run after appVersion is set above, because CheckVersion compares
                        // that installed version with the server version.
                        CheckVersion(appnewversion);

                        // Shows the local AppImg.png and the delete button, or falls back to
                        // downloading the icon.
                        LoadExistImage();

                        // The icon is made clickable only for installed apps;
                        // image_MouseLeftButtonUp launches the app from it. Uninstalling turns
                        // this off again.
                        this.image.Cursor = Cursors.Hand;
                        this.image.IsHitTestVisible = true;

                        // TSR or not?
                        if ( map.ContainsKey("TSR") )
                        {
                            // Only the exact value "1" marks the app as TSR. In that case delete
                            // is disabled right away.
                            if ( map["TSR"] == "1" )    // Check TSR
                            {
                                this.TSR = true;
                                this.btn_delete.IsEnabled = false;
                            }
                        }
                    }
                    else
                    {
                        // Skipped while a download is running (cancel visible), so an install in
                        // progress is not wiped out.
                        if ( btn_cancel.Visibility != Visibility.Visible ) 
                        {
                            btn_install.Visibility = Visibility.Visible;
                            btn_update.Visibility = Visibility.Collapsed;
                            btn_delete.Visibility = Visibility.Collapsed;
                            border_new.Visibility = Visibility.Collapsed;
                            // AppInfo.xml 讀取如果出現錯誤, 移除整個App後重新下載
                            Func.SystemLogger(LogStatus.MESSAGE, this,"AppInfo.xml讀取為null，移除App "+appId);
                            // Removes the whole local app folder. The re-download below starts
                            // only if this deletion reports success.
                            bool success = MainContent.DeleteDirectory(MainContent.AppFilesPath+appId, this);
                            // Requests the icon again because the local AppImg.png was removed
                            // with the folder.
                            StartDownloadImage(true);

                            if ( success ) 
                            {
                                Func.SystemLogger(LogStatus.MESSAGE,this,"App移除完畢，自動下載App "+appid);
                                // When ShowApps is "0", recovery is handed to
                                // MainContent.ReDownloadErrorApp. Otherwise this item starts
                                // DoUpdate itself with checkSystemUpdate set, so it still waits if
                                // a system update is running.
                                if ( MainContent.ShowApps == "0"){
                                    Func.SystemLogger(LogStatus.MESSAGE, this,"[AppListItemSmall2] info is null -> ReDownloadErrorApp " + appId);
                                    MainContent.self.ReDownloadErrorApp(appId);
                                }
                                else {
                                    this.DoUpdate(false,false,false,true);
                                }
                            }
                        }
                    }
                }
                catch ( Exception ex )
                {
                    // Same recovery as the null-map case, but it runs without the cancel-button
                    // check and also clears both version fields.
                    btn_install.Visibility = Visibility.Visible;
                    btn_update.Visibility = Visibility.Collapsed;
                    btn_delete.Visibility = Visibility.Collapsed;
                    border_new.Visibility = Visibility.Collapsed;

                    Func.SystemLogger(LogStatus.FAULT,this,ex.Message+Environment.NewLine+ex.StackTrace);
                    
                    // AppInfo.xml 讀取如果出現錯誤, 移除整個App後重新下載
                    Func.SystemLogger(LogStatus.MESSAGE,this,"讀取AppInfo.xml發生錯誤，移除App "+appId);
                    bool success = MainContent.DeleteDirectory(MainContent.AppFilesPath+appId, this);

                    // Cleared so the download started below is treated as a fresh install with no
                    // installed version or timestamp.
                    appVersion = "";
                    appTimeStamp = "";

                    StartDownloadImage(true);

                    if ( success ) 
                    {
                        Func.SystemLogger(LogStatus.MESSAGE,this,"App移除完畢，自動下載App "+appid);
                        if ( MainContent.ShowApps == "0" )
                        {
                            MainContent.self.ReDownloadErrorApp(appId);
                        }
                        else
                        {
                            this.DoUpdate(false,false,false,true);
                        }
                    }
                }
            }
            else // not install yet
            {
                // Not installed, so the server version is the one displayed.
                text_version.Text = "V"+appNewVersion;
                btn_install.Visibility = Visibility.Visible;
                btn_update.Visibility = Visibility.Collapsed;
                btn_delete.Visibility = Visibility.Collapsed;

                border_new.Visibility = Visibility.Collapsed;

                appVersion = "";
                appTimeStamp = "";

                // Start init 
                StartDownloadImage(true);
            }

            // Buttons are wired after the install-state logic above, so a recovery DoUpdate
            // started in the constructor runs before these handlers exist.
            this.btn_install.Click += btn_install_Click; // install
            this.btn_update.Click += btn_update_Click; // update

            this.btn_delete.Click += btn_delete_Click;
            this.btn_cancel.Click += btn_cancel_Click;
            this.btn_showMore.Click += btn_showMore_Click;

            // Reordering by drag: the left press records a start point, and a move beyond the
            // system drag distance starts DoDragDrop. The target's DragEnter writes its appId back
            // into the shared data.
            this.MouseMove += AppListItemSmall2_MouseMove;
            this.MouseLeftButtonDown += AppListItemSmall2_MouseLeftButtonDown;
            this.DragEnter += AppListItemSmall2_DragEnter;
            this.DragOver += AppListItemSmall2_DragOver;
        }
        
        /// <summary>
        /// Accepts only drags carrying the "AppListItem" format set by AppListItemSmall2_MouseMove.
        /// All other data keeps the default effect.
        /// </summary>
        void AppListItemSmall2_DragOver(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent("AppListItem"))
            {
                e.Effects = DragDropEffects.Move;
                e.Handled = true;
            }
        }
        /// <summary>
        /// Besides accepting the drag, it records this target's appId as "b_appId" on the dragged
        /// data. The source reads that value back after DoDragDrop returns to learn where the item
        /// was dropped.
        /// </summary>
        void AppListItemSmall2_DragEnter(object sender, DragEventArgs e)
        {
            try
            {
                if (e.Data.GetDataPresent("AppListItem"))
                {
                    e.Effects = DragDropEffects.Move;
                    e.Handled = true;
                    if (sender != e.OriginalSource)
                        e.Data.SetData("b_appId", appId);
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.FAULT, this, "[SetUpdateInfo] " + ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }
        /// <summary>
        /// Records the press position in root coordinates and arms dragging. The drag itself starts
        /// only in MouseMove once the pointer moves far enough.
        /// </summary>
        void AppListItemSmall2_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                startPoint = e.GetPosition(null);
                isDragging = true;
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.FAULT, this, "[SetUpdateInfo] " + ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }
        public Point startPoint;
        public bool isDragging = false;
        /// <summary>
        /// Starts a reorder drag when the left button stays pressed and the pointer has moved past
        /// the system minimum drag distance on either axis. After the drop, it moves this item in
        /// AppManagement2's stackPanel and saves the new order.
        /// </summary>
        void AppListItemSmall2_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                // Releasing the button disarms dragging, so a later move without a new press
                // cannot start a drag.
                if (e.LeftButton != MouseButtonState.Pressed)
                {
                    isDragging = false;
                    return;
                }
                Point mousePos = e.GetPosition(null);
                // Both points use the same root coordinates, so the difference is the raw pointer
                // movement since the press.
                Vector diff = startPoint - mousePos;
                if (isDragging)
                {
                    if (Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance ||
                        Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance)
                    {
                        // Initialize the drag & drop operation
                        try
                        {
                            DataObject dragData = new DataObject();
                            // "AppListItem" marks the data as a row drag for the
                            // DragEnter/DragOver handlers. "a_appId" carries the source id.
                            dragData.SetData("AppListItem", this.GetHashCode());
                            dragData.SetData("a_appId", appId);
                            // Builds a 96×96 cursor from this control, which
                            // DragSource_GiveFeedback shows in place of the default drag cursors.
                            this.Cursor_self = CursorHelper.CreateCursor(this, 0, 0, 96, 96);
                            GiveFeedbackEventHandler eventDelegate = new GiveFeedbackEventHandler(DragSource_GiveFeedback);

                            // The feedback handler is attached only for the duration of
                            // DoDragDrop, which blocks until the drop or cancel. It is detached
                            // right after.
                            this.GiveFeedback += eventDelegate;
                            DragDropEffects effect = DragDrop.DoDragDrop(this, dragData, DragDropEffects.Move);
                            this.GiveFeedback -= eventDelegate;
                            isDragging = false;
                            // A reorder happens only for a completed Move onto a different row
                            // that wrote its id as "b_appId". Dropping on itself or outside
                            // changes nothing.
                            if (effect == DragDropEffects.Move &&
                                dragData.GetDataPresent("b_appId") &&
                                dragData.GetData("b_appId").ToString() != appId)
                            {
                                string fromId = appId;
                                string toId = dragData.GetData("b_appId").ToString();
                                int from = -1;
                                int to = -1;
                                // Indices are taken before this item is removed. Comparing from
                                // and to tells whether the drag moved down or up.
                                foreach (var child in AppManagement2.self.stackPanel.Children.Cast<object>().ToList())
                                {
                                    AppListItemSmall2 item = child as AppListItemSmall2;
                                    if (item != null)
                                    {
                                        if (item.appId == fromId)
                                            from = AppManagement2.self.stackPanel.Children.IndexOf(item);
                                        else if (item.appId == toId)
                                            to = AppManagement2.self.stackPanel.Children.IndexOf(item);
                                    }
                                }
                                // After removal, the target is looked up again in the shorter
                                // list. Moving down inserts after the target; moving up inserts
                                // before it. Example: A,B,C,D with A dropped on C becomes B,C,A,D.
                                // With D dropped on B, it becomes A,D,B,C.
                                if (AppManagement2.self.stackPanel.Children.Contains(this))
                                {
                                    AppManagement2.self.stackPanel.Children.Remove(this);
                                    int to2 = -1;
                                    foreach( var child2 in AppManagement2.self.stackPanel.Children.Cast<object>().ToList() )
                                    {
                                        AppListItemSmall2 item = child2 as AppListItemSmall2;
                                        if ( item != null )
                                        {
                                            if ( item.appId == toId )
                                            {
                                                if( from < to )
                                                {
                                                    to2 = AppManagement2.self.stackPanel.Children.IndexOf(item) + 1;
                                                }
                                                else
                                                {
                                                    to2 = AppManagement2.self.stackPanel.Children.IndexOf(item);
                                                }
                                                break;
                                            }
                                        }
                                    }
                                    // If the target row is no longer found, the item is placed at
                                    // the top instead of being lost.
                                    if ( to2 < 0 )
                                    {
                                        to2 = 0;
                                    }
                                    AppManagement2.self.stackPanel.Children.Insert(to2, this);
                                    // The order is saved as a comma-joined list of appIds in
                                    // current panel order, skipping children that are not
                                    // AppListItemSmall2. For example: "A1,B2,C3".
                                    string ids = "";
                                    foreach (var child in AppManagement2.self.stackPanel.Children.Cast<object>().ToList())
                                    {
                                        AppListItemSmall2 item = child as AppListItemSmall2;
                                        if (item != null)
                                        {
                                            if (ids.Length > 0)
                                                ids = ids + ",";
                                            ids = ids + item.appId;
                                        }
                                    }
                                    // Saved as global permanent data under "AppItemOrder".
                                    Func.SetAppGlobalPermanentData("AppItemOrder", ids);
                                    Func.SystemLogger(LogStatus.MESSAGE, this, "set AppItemOrder = " + ids);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Func.SystemLogger(LogStatus.FAULT, this, "[SetUpdateInfo] " + ex.Message + Environment.NewLine + ex.StackTrace);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.FAULT, this, "[SetUpdateInfo] " + ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Shows the custom drag cursor and turns off the default cursors for every feedback event
        /// of the drag.
        /// </summary>
        void DragSource_GiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            try
            {
                Mouse.SetCursor(Cursor_self);
                e.UseDefaultCursors = false;
                e.Handled = true;
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.FAULT, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Covers an icon that has not arrived by the time the control is loaded.
        /// </summary>
        void AppListItemSmall2_Loaded(object sender, RoutedEventArgs e)
        {
            if ( this.image.Source == null )
            {
                this.StartDownloadImage(true);
            }
        }

        /// <summary>
        /// 更新公告文字內容
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="msg2"></param>
        public void SetUpdateInfo(string msg, string msg2)
        {
            // Fills text_updateInfo from release notes. With no notes, the fallback text is shown.
            // Otherwise only the newest version block is kept: lines before the second "version:"
            // header are shown joined by newlines. Example: "version: 1.2\r\nFixed A\r\nFixed
            // B\r\nversion: 1.1\r\nOld" shows "Fixed A" and "Fixed B" on two lines and sets
            // multiLine.
            try
            {
                if ( msg == "" )
                {
                    this.text_updateInfo.Text = msg2;
                }
                else
                {
                    string[] delimiter = { "\r\n" };
                    // Lines are split only on "\r\n". Text with bare "\n" line breaks stays a
                    // single entry.
                    string[] arr = msg.Split(delimiter, StringSplitOptions.None);
                    string moreInfo = "";
                    string history = "";
                    // Reset on each call, so a later call with single-line notes clears the flag
                    // again.
                    multiLine = false;
                    foreach (var str in arr)
                    {
                        if (str.Length == 0)
                            continue;
                        // Header lines are matched after trimming and lower-casing, with either an
                        // ASCII colon or a full-width colon.
                        if (str.Trim().ToLower().StartsWith("version:") || str.Trim().ToLower().StartsWith("version："))
                        {
                            // A second header ends parsing, so older version blocks are never
                            // shown.
                            if (moreInfo != "")
                                break;
                            // The header text is lower-cased, its "version:" prefix is removed,
                            // and any "update:" is replaced by the localized label. This text is
                            // kept in moreInfo and not written to text_updateInfo.
                            moreInfo = str.ToLower().Trim().
                                Replace("version:", "").
                                Replace("version：", "").
                                Replace("update:",Func.GetResource("APPM.k2213","Update: ").ToString().Trim()).
                                Replace("update：",Func.GetResource("APPM.k2213","Update: ").ToString().Trim());
                        }
                        else
                        {
                            // multiLine turns true as soon as a second history line is appended.
                            if (history != "")
                            {
                                history += Environment.NewLine;
                                multiLine = true;
                            }
                            history += str.Trim();
                            // Compares text, not position, so an earlier line equal to the final
                            // line also ends the loop at that point.
                            if (arr.Last() == str)
                                break;
                        }
                    }
                    this.text_updateInfo.Text = history;
                    // An expanded row keeps its current button state. ActualWidth comes from the
                    // last layout pass and is 0 before the control is first laid out, so early
                    // calls depend only on multiLine.
                    if (!isExpanded)
                    {
                        if (this.text_updateInfo.ActualWidth > 550 || multiLine)
                            this.btn_showMore.Visibility = Visibility.Visible;
                        else
                            this.btn_showMore.Visibility = Visibility.Collapsed;
                    }
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.FAULT, this, "[SetUpdateInfo] " + ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Makes this row the only expanded one. Each other row in AppManagement.self.stackPanel is
        /// collapsed, and its show-more button visibility is recomputed with the same
        /// width/multiLine rule as SetUpdateInfo. Then this row's button is hidden.
        /// </summary>
        void btn_showMore_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                foreach (var item in AppManagement.self.stackPanel.Children)
                {
                    AppListItemSmall2 lis = item as AppListItemSmall2;
                    if (lis != this)
                    {
                        lis.isExpanded = false;
                        if (lis.text_updateInfo.ActualWidth > 550 || lis.multiLine)
                            lis.btn_showMore.Visibility = Visibility.Visible;
                        else
                            lis.btn_showMore.Visibility = Visibility.Collapsed;
                    }
                }

                btn_showMore.Visibility = Visibility.Collapsed; // 隱藏按鈕
                isExpanded = true;
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.FAULT, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// 取消下載
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void btn_cancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Nothing happens unless DoUpdate has created a DownloadingApp for this item.
                if (downloadingWindow != null)
                {
                    this.isUpdateing = false;
                    try
                    {
                        // The button layout is restored only when the download object reports that
                        // cancellation succeeded.
                        bool success = downloadingWindow.CancelDownloadApp();

                        if (success)
                        {
                            this.btn_install.Visibility = Visibility.Collapsed;
                            // Update is offered again only if the installed version is still older
                            // than the server version, using the same test as CheckVersion.
                            if (MainContent.CompareVersion(appVersion, appNewVersion))
                                this.btn_update.Visibility = Visibility.Visible;
                            this.btn_delete.Visibility = Visibility.Visible;

                            this.btn_install.IsEnabled = true;
                            this.btn_update.IsEnabled = true;

                            // TSR apps keep delete disabled even after a cancel.
                            if (TSR)
                                this.btn_delete.IsEnabled = false;
                            else
                                this.btn_delete.IsEnabled = true;

                            this.btn_cancel.Visibility = Visibility.Collapsed;

                            data.Ratio = 0;

                            this.btn_install.Content = Func.GetResource("APPM.k1803", "Install").ToString();
                            this.btn_update.Content = Func.GetResource("APPM.k1804", "Update").ToString();

                            // Hides the download loading animation that DoUpdate showed.
                            DownloadInfoIndicator2.Visibility = System.Windows.Visibility.Hidden;

                            // if I am not the 1st item, I need to re-update
                            foreach (AppListItemSmall2 item in AppManagement.self.stackPanel.Children)
                            {
                                // Rows showing the localized "Waiting" caption were queued behind
                                // this download. They are recognised by the caption text and made
                                // clickable again.
                                if (item.btn_update.Visibility == Visibility.Visible && item.btn_update.Content.ToString() == Func.GetResource("APPM.k949","Waiting").ToString() )
                                {
                                    item.btn_update.IsEnabled = true;
                                    if (item.TSR)
                                        item.btn_delete.IsEnabled = false;
                                    else
                                        item.btn_delete.IsEnabled = true;

                                    item.btn_update.Content = Func.GetResource("APPM.k1804","Update").ToString();
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Func.SystemLogger(LogStatus.FAULT,this,ex.Message+Environment.NewLine+ex.StackTrace);
                    }
                    try
                    {
                        // Runs whether or not the cancel succeeded. Every queued update is
                        // dropped, and every row with a visible update button is reset to a
                        // clickable "Update".
                        MainContent.update_queue.Clear();
                        foreach (AppListItemSmall2 lis in MainContent.list_appListItemSmall2)
                        {
                            if (lis.btn_update.Visibility == Visibility.Visible)
                            {
                                lis.btn_update.IsEnabled = true;
                                lis.btn_update.Content = Func.GetResource("APPM.k1804", "Update").ToString();

                                if (lis.TSR)
                                    lis.btn_delete.IsEnabled = false;
                                else
                                    lis.btn_delete.IsEnabled = true;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Func.SystemLogger(LogStatus.FAULT, this, ex.Message + Environment.NewLine + ex.StackTrace);
                    }
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.FAULT, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Uninstalls the app. It first checks that the app is not running, then removes the app
        /// folder, its per-user folder, the backup zip and desktop shortcuts. It logs the action,
        /// resets the row to not-installed and rewrites the favorites file.
        /// </summary>
        private void btn_delete_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // 安全性調整，修改為把使用者的App資料夾整個移除
                Func.SystemLogger(LogStatus.MESSAGE, this, "解除安裝App "+appId);
                string dirFullName = MainContent.AppFilesPath+appId;    // App路徑

                // 檢查有無執行CleanUp工具
                String AppWorkingPath = "";
                String CleanUpWorkingPath = "";
                String CleanUpFileName = "";
                I4Framework.Serializable.Property<string, string> info;
                // FULLEXENAME, when present, is the local program path used for the
                // running-process check. Without it, an empty path is passed.
                if ( File.Exists(MainContent.AppFilesPath+appId+"\\AppInfo.xml") )
                {
                    info = APPManager.Download.AppInfo.GetAppInfoMap(MainContent.AppFilesPath+appId+"\\AppInfo.xml", this, true);
                    if ( info != null && info.ContainsKey("FULLEXENAME") )
                    {
                        AppWorkingPath = info["FULLEXENAME"];   // 添加本地程式名稱以供占用偵測
                    }
                }

                // App移除時提示先關閉App
                if (MainContent.ProcessRunning(AppWorkingPath, appId, appName, true, false))
                {
                    // Nothing is removed while ProcessRunning reports the app as running.
                    return;
                }

                if (!String.IsNullOrEmpty(CleanUpFileName))
                {
                    String exeFullName = dirFullName + CleanUpWorkingPath + "\\" + CleanUpFileName;
                    if (File.Exists(exeFullName))
                    {
                        Process p = null;
                        try
                        {
                            // Waits for the tool to exit so it finishes before its folder is
                            // deleted below.
                            p = Process.Start(exeFullName);
                            p.WaitForExit();
                        }
                        catch (Exception ex)
                        {
                            Func.SystemLogger(LogStatus.FAULT,this,ex.Message+Environment.NewLine+ex.StackTrace);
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

                // The result is stored but does not stop the rest of the uninstall.
                if (Directory.Exists(dirFullName))
                {
                    bool result = MainContent.DeleteDirectory(dirFullName, this);
                }
                // The per-user data folder is a folder named after the appId inside the parent of
                // AppUsersRootPath.
                DirectoryInfo dirInfo = new DirectoryInfo(new DirectoryInfo(I4Framework.Prop.AppUsersRootPath).Parent.FullName + "\\" + appId );
                if (dirInfo.Exists)
                {
                    bool result = MainContent.DeleteDirectory(dirInfo.FullName, this);
                }
                // 移除備份檔
                if ( File.Exists(dirFullName.TrimEnd('\\')+".bak.zip") )
                {
                    File.Delete(dirFullName.TrimEnd('\\')+".bak.zip");
                }

                LogMemberAction log = new LogMemberAction();
                // Records a "DEL" action for the logged-in member with the version that was
                // installed.
                log.LogAction(MainContent.login_id, appId, appVersion, MainContent.AppRegions, "DEL");
                // Delete links
                try
                {
                    // Desktop shortcuts whose arguments contain both "run" and this appId are
                    // treated as launchers for this app. Matching is by substring, so an appId
                    // contained in another app's id matches that shortcut too.
                    string desktopPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                    DirectoryInfo directory = new DirectoryInfo(desktopPath);
                    FileInfo[] links = directory.GetFiles("*.lnk");
                    List<string> deletes = new List<string>();
                    foreach (FileInfo file in links)
                    {
                        try
                        {
                            ShellLink shellLink = new ShellLink(file.FullName);
                            // A shortcut that cannot be read is logged and skipped. Deletions are
                            // collected first and done after the scan finishes.
                            if (shellLink.Arguments.Contains("run") && shellLink.Arguments.Contains(appId) )
                                deletes.Add(file.FullName);
                        }
                        catch (Exception)
                        {
                            Func.SystemLogger(LogStatus.FAULT, "Detect Desktop Shortcut Error: " + file.FullName);
                        }
                    }
                    foreach (string file in deletes)
                    {
                        File.Delete(file);
                    }
                }
                catch (Exception ex)
                {
                    Func.SystemLogger(LogStatus.FAULT, this, ex.Message + Environment.NewLine + ex.StackTrace);
                }

                // The row returns to the not-installed layout, with only install visible.
                btn_install.Visibility = Visibility.Visible;
                btn_update.Visibility = Visibility.Collapsed;
                btn_delete.Visibility = Visibility.Collapsed;
                border_new.Visibility = Visibility.Collapsed;

                // refresh app count
                MainContent.self.hash_update_app.Remove(appId);
                // The app is dropped from the pending-update set first, so the count sent to
                // RefreshUpdateCount already excludes it.
                Func.SendMessage(this, MessageType.ASYNC, MainContent.self.hash_update_app.Count, "RefreshUpdateCount");

                // 刷新主畫面的App列表
                MainContent.self.UpdateAppList();

                // 存最愛清單
                if (MainContent.FavoriteApps.Contains(appId))
                    MainContent.FavoriteApps.Remove(appId);

                // The file is rewritten with all remaining favorites as comma-joined "appId;name"
                // pairs, e.g. "A1;Alpha,B2;Beta". Names come from list_appListItemBig2 when
                // NewAppManager is "2", otherwise from list_appListItemBig. Favorites with no
                // matching item are left out.
                string tmpPath = I4Framework.Prop.AppGlobalRootPath + "favorite_apps.txt";
                // StreamWriter with a path replaces any existing file contents.
                StreamWriter sw = new StreamWriter(tmpPath);
                string AppFavoriteList = "";
                foreach ( string fapp in MainContent.FavoriteApps )
                {
                    if (MainContent.NewAppManager == "2")
                    {
                        foreach (AppListItemBig2 item in MainContent.list_appListItemBig2)
                        {
                            if ( fapp == item.appId )
                            {
                                if (AppFavoriteList.Length>0)
                                    AppFavoriteList += ",";
                                AppFavoriteList += fapp+";"+item.appName;
                                break;
                            }
                        }
                    }
                    else
                    {
                        foreach (AppListItemBig item in MainContent.list_appListItemBig)
                        {
                            if ( fapp == item.appId)
                            {
                                if (AppFavoriteList.Length > 0)
                                    AppFavoriteList += ",";
                                AppFavoriteList += fapp + ";" + item.appName;
                                break;
                            }
                        }
                    }
                }

                sw.WriteLine(AppFavoriteList);
                sw.Close();

                // Clicking the icon no longer launches anything once the app is removed.
                this.image.Cursor = Cursors.Arrow;
                this.image.IsHitTestVisible = false;
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.FAULT, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Update and install both use DoUpdate's defaults: no cancel button in the window, no
        /// forced close, no dialog, and the system-update check enabled.
        /// </summary>
        private void btn_update_Click(object sender, RoutedEventArgs e)
        {
            this.DoUpdate();
        }

        private void btn_install_Click(object sender, RoutedEventArgs e)
        {
            this.DoUpdate();
        }

        /// <summary>
        /// 檢查 App 是否有更新
        /// </summary>
        /// <param name="appnewversion">最新版本 app version</param>
        public void CheckVersion(string appnewversion)
        {
            // Re-evaluates whether an update is available against a new server version and
            // refreshes this row, the matching big item, the tray and the pending-update set.
            try
            {
                // Stored before the early return below, so a check that arrives during a download
                // still records the latest version.
                this.appNewVersion = appnewversion;

                // While a download is running (cancel visible), the buttons are left as the
                // download set them.
                if ( this.btn_cancel.Visibility == Visibility.Visible )
                    return;

                // reset button with default string
                data.Ratio = 0;
                btn_install.Content = Func.GetResource("APPM.k1803", "Install").ToString();
                // A disabled update button keeps its caption, so a queued row still shows
                // "Waiting".
                if ( this.btn_update.IsEnabled )
                    btn_update.Content = Func.GetResource("APPM.k1804", "Update").ToString();

                // 更新 btn_execute 字樣
                try
                {
                    // In NewAppManager "2" mode, the matching big item's execute caption is
                    // refreshed from AppInfo.xml: APPEXE ending in ".url" gets the "Go" caption,
                    // anything else gets "Execute". Its progress is reset, and the TSR flag is
                    // re-read from the same file.
                    if ( MainContent.NewAppManager == "2" )
                    {
                        foreach (AppListItemBig2 item in MainContent.list_appListItemBig2)
                        {
                            if (item.appId == this.appId)
                            {
                                item.data.Ratio = 0;
                                if (!File.Exists(MainContent.AppFilesPath + this.appId + "\\AppInfo.xml"))
                                    break;
                                Property<string, string> info = AppInfo.GetAppInfoMap(MainContent.AppFilesPath + this.appId + "\\AppInfo.xml", this, true);
                                if (info == null)
                                    break;
                                if ( info.ContainsKey("APPEXE") )
                                {
                                    String execuSelf = info["APPEXE"];
                                    if (execuSelf.ToLower().EndsWith(".url"))
                                        item.btn_execute.Content = Func.GetResource("APPM.k2005","Go").ToString();
                                    else
                                        item.btn_execute.Content = Func.GetResource("APPM.k2001","Execute").ToString();
                                }
                                item.btn_execute.IsEnabled = true;

                                // TSR APP
                                if (info.ContainsKey("TSR")) // Check TSR
                                {
                                    if (info["TSR"] == "1" )
                                    {
                                        this.TSR = true;
                                        this.btn_delete.IsEnabled = false;
                                    }

                                }
                                break;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Func.SystemLogger(LogStatus.FAULT, this, ex.Message + Environment.NewLine + ex.StackTrace);
                }

                // 判斷是否需要更新
                if ( MainContent.CompareVersion(appVersion, appnewversion) )
                {
                    // An update is available. The row shows the update button and NEW badge,
                    // notifies the tray, and publishes a command. It also records the app in
                    // hash_update_app and fetches the icon without the loading animation.
                    this.btn_update.Visibility = Visibility.Visible;
                    
                    // 同時顯示NEW字樣
                    this.border_new.Visibility = Visibility.Visible;
                    this.border_new.ToolTip = appnewversion;
                    this.text_newVersion.Text = appnewversion;

                    MainContent.self.ShowSystemTrayMessage(appName,Func.GetResource("APPM.k917","Update available, please update").ToString(),appId,appNewVersion,false,0,0,"","","","",true);
                    MainContent.self.ChangeSystemTrayIcon(true);

                    // The payload is compact JSON, e.g. {"appid":"A1","ver":"2.0"}. The non-forced
                    // branch adds "type":1 and publishes with code 1; forceUpdate "1" publishes
                    // with code 2.
                    JObject jObject = new JObject();
                    jObject["appid"] = this.appId;
                    jObject["ver"] = this.appNewVersion;
                    if (this.forceUpdate == "1")
                    {
                        object reply = "";
                        MainContent.memberAPI.TopicPublish("AppManager_Command",
                            2, jObject.ToString(Newtonsoft.Json.Formatting.None), ref reply);
                    }
                    else
                    {
                        jObject["type"] = 1;
                        object reply = "";
                        MainContent.memberAPI.TopicPublish("AppManager_Command",
                            1, jObject.ToString(Newtonsoft.Json.Formatting.None), ref reply);
                    }
                    // start app version patrol
                    MainContent.self.hash_update_app[appId] = appNewVersion;
                    // Sends the new size of the pending-update set to RefreshUpdateCount.
                    Func.SendMessage(this, MessageType.ASYNC, MainContent.self.hash_update_app.Count, "RefreshUpdateCount");
                    string[] update = { "update", "1" };
                    // A message whose group is the appId itself, with data ["update","1"]. The
                    // no-update branch sends ["update","0"] the same way.
                    Func.SendMessage(this, MessageType.ASYNC, update, appId);
                    
                    // 下載前先擷取App圖檔
                    StartDownloadImage(false);

                }
                else    // 否則顯示 - 啟動按鈕 與 - 移除按鈕
                {
                    // No update is available, so the badge and update button are hidden and the
                    // app is dropped from the alert and pending-update sets.
                    this.btn_update.Visibility = Visibility.Collapsed;

                    this.border_new.Visibility = Visibility.Collapsed;

                    // remove alert item
                    if ( MainContent.alertAppid.ContainsKey(appId) )
                        MainContent.alertAppid.Remove(appId);
                    // Called for every row with no update, regardless of the state of other rows.
                    MainContent.self.ChangeSystemTrayIcon(false);

                    // 移除更新紀錄
                    if (MainContent.self.hash_update_app.ContainsKey(appId))
                        MainContent.self.hash_update_app.Remove(appId);

                    string[] update = { "update", "0" };
                    Func.SendMessage(this, MessageType.ASYNC, update, appId);
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.FAULT, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// 讀取 App 圖檔
        /// </summary>
        public void LoadExistImage()
        {
            // Uses the local AppImg.png when present and shows the delete button. A missing file
            // falls back to downloading the icon with the loading animation.
            try
            {
                String appFolder = MainContent.AppFilesPath + appId + "\\";
                if ( File.Exists(appFolder+"AppImg.png") )
                {
                    this.image.Source = Func.GetImageFromFile(this, appFolder+"AppImg.png", System.Drawing.Imaging.ImageFormat.Png, true);
                    this.btn_delete.Visibility = Visibility.Visible;
                }
                else
                {
                    this.StartDownloadImage(true);
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.FAULT,this,ex.Message+Environment.NewLine+ex.StackTrace);
            }
        }

        /// <summary>
        /// 開始下載App圖示
        /// </summary>
        public void StartDownloadImage(bool showLoading = true)
        {
            // Downloads the icon on a new MTA thread using AppImage. Completion is marshalled to
            // the UI thread in appImg_OnCompletedEvent, and failure retries in
            // appImg_OnFailedEvent. showLoading controls only the spinner.
            try
            {
                if( showLoading )
                {
                    this.DownloadInfoIndicator.GifSource = I4Framework.Prop.AppDictionariesAPath + @"Images\loading.gif";
                    this.DownloadInfoIndicator.Visibility = Visibility.Visible;
                }

                ThreadStart threadStart = () =>
                {
                    try
                    {
                        AppImage appImg = new AppImage();
                        appImg.OnCompletedEvent += appImg_OnCompletedEvent;
                        appImg.OnFailedEvent += appImg_OnFailedEvent;
                        // Passes MainContent.isReviewVersion to the icon download.
                        appImg.Download(appId,MainContent.isReviewVersion);
                    }
                    catch (Exception ex)
                    {
                        Func.SystemLogger(LogStatus.FAULT, this, ex.Message+Environment.NewLine+ex.StackTrace);
                    }
                };
                Thread thread = new Thread(threadStart);
                thread.SetApartmentState(ApartmentState.MTA);
                thread.Start();
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.FAULT, this, ex.Message+Environment.NewLine+ex.StackTrace);
            }
        }

        /// <summary>
        /// Logs the failure, then starts a new thread that waits 10 seconds and tries again with
        /// the same handlers. Each failure schedules another attempt in this way. Events whose args
        /// are not I4EventArgs are ignored and start no retry.
        /// </summary>
        void appImg_OnFailedEvent(object sender, EventArgs e)
        {
            try
            {
                I4EventArgs ex = e as I4EventArgs;
                if ( ex == null )
                    return;

                Func.SystemLogger(LogStatus.FAULT, this, ex.Data.ToString());

                ThreadStart threadStart = () =>
                {
                    Thread.Sleep(10000);
                    AppImage appImg = new AppImage();
                    appImg.OnCompletedEvent += appImg_OnCompletedEvent;
                    appImg.OnFailedEvent += appImg_OnFailedEvent;
                    appImg.Download(appId,MainContent.isReviewVersion);
                };
                Thread thread = new Thread(threadStart);
                thread.SetApartmentState(ApartmentState.MTA);
                thread.Start();
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.FAULT, this, ex.Message+Environment.NewLine+ex.StackTrace);
            }
        }

        void appImg_OnCompletedEvent(object sender, EventArgs e)
        {
            try
            {
                // Only AppImage senders are handled, because the icon bytes are read from the
                // sender's ImageMemStream.
                AppImage appImg = sender as AppImage;
                if ( appImg == null )
                    return;

                // The event may arrive on the download thread. The WPF image and the indicator are
                // only touched through the dispatcher.
                this.Dispatcher.BeginInvoke( System.Windows.Threading.DispatcherPriority.Normal, new System.Threading.ThreadStart( delegate {

                    try
                    {
                        this.IconImage = System.Drawing.Image.FromStream(appImg.ImageMemStream);
                        // GetBuffer returns the stream's whole underlying array, which can be
                        // longer than the data written to it.
                        this.image.Source = Func.ImageFromBuffer( appImg.ImageMemStream.GetBuffer() );
                        this.DownloadInfoIndicator.Visibility = Visibility.Hidden;
                    }
                    catch (Exception ex)
                    {
                        Func.SystemLogger(LogStatus.FAULT,this,ex.Message+Environment.NewLine+ex.StackTrace);
                    }
                }));
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.FAULT, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// 開始下載最新安裝檔
        /// </summary>
        public void DoUpdate(bool showCancelButton = false, bool force_to_close = false, bool showDialog = false, bool checkSystemUpdate = true)
        {
            // Starts an install or update. It refuses while a system update is shown and offers to
            // close a running copy. If another row is already downloading, this app is queued.
            // Otherwise it creates the DownloadingApp, hooks its events and switches this row and
            // the matching big item to the downloading state.
            try
            {
                // 安裝時若在安裝/解壓檔案直接返回
                if ( checkSystemUpdate && (MainContent.self.btn3.Visibility == Visibility.Visible ||
                   (MenuBar.btn4 != null && MenuBar.btn4.Visibility == Visibility.Visible)) )
                {
                    // A modal notice shown while btn3 or MenuBar.btn4 is visible. The download is
                    // not started and not queued.
                    DialogWindow updating = new DialogWindow(8,true,"","",true);
                    try
                    {
                        // If the main window cannot be set as owner, the dialog is centred, shown
                        // in the taskbar and given the application title instead.
                        updating.Owner = Application.Current.MainWindow;
                        if ( MainContent.MainWindowPostfix == "4" )
                            updating.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    }
                    catch (Exception)
                    {
                        updating.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                        updating.ShowInTaskbar = true;
                        updating.Title = Func.GetResource("App.LoginWindowTitle",Func.GetResource("App.Name","").ToString()).ToString()+Func.GetAppGlobalPermanentData("Postfix."+I4Framework.Prop.AppCulture,"",false);
                    }
                    updating.ShowDialog();
                    updating.Activate();
                    return;
                }

                // 安裝時判斷執行檔是否開啟，提供關閉可能性
                if (MainContent.ProcessRunning(ExeFileName, appId, appName, true, force_to_close))
                {
                    // Calls the cancel handler, which resets this row only if a DownloadingApp
                    // from an earlier call exists.
                    btn_cancel_Click(null,null);
                    return;
                }

                // Check if other app item is updating, show waiting message
                foreach (AppListItemSmall2 lis in MainContent.list_appListItemSmall2)
                {
                    // If any row is already downloading, this appId is added once to update_queue
                    // and the row shows "Waiting" with update and delete disabled. The queue
                    // continues through the "PleaseDoNextAppUpdate" message that the failure and
                    // installed handlers send.
                    if (lis.isUpdateing )
                    {
                        if ( !MainContent.update_queue.Contains(appId) )
                            MainContent.update_queue.Add(appId);
                        this.btn_update.IsEnabled = false;
                        this.btn_delete.IsEnabled = false;
                        this.btn_update.Content = Func.GetResource("APPM.k949", "Waiting").ToString();
                        if ( MainContent.NewAppManager == "2" )
                        {
                            foreach ( AppListItemBig2 item in MainContent.list_appListItemBig2)
                            {
                                if ( item.appId == appId )
                                {
                                    item.btn_install.IsEnabled = false;
                                    item.btn_install.Content = Func.GetResource("APPM.k949","Waiting").ToString();
                                    break;
                                }
                            }
                        }
                        return;
                    }
                }

                // Takes appVersion and appTimeStamp as they are now; they are empty for a fresh
                // install.
                downloadingWindow = new DownloadingApp(appId, appName, appVersion, appTimeStamp, statusCode, cate, showCancelButton, true);
                // The static cancel flag is reset before each new download.
                DownloadingApp.cancelDownload = false;

                try
                {
                    downloadingWindow.Owner = Application.Current.MainWindow;
                }
                catch (Exception)
                {
                    downloadingWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                }

                // Events are attached before the download starts, so no early notification is
                // missed.
                downloadingWindow.OnFailedEvent += downloadingWindow_OnFailedEvent;
                downloadingWindow.OnDownloadCompletedEvent += downloadingWindow_OnDownloadCompletedEvent;
                downloadingWindow.OnInstalledCompletedEvent += downloadingWindow_OnInstalledCompletedEvent;
                // With showDialog, the window is shown and activated. Otherwise StartDownload is
                // called directly without showing it.
                if (showDialog)
                {
                    downloadingWindow.Show();

                    downloadingWindow.Activate();
                }
                else
                    downloadingWindow.StartDownload();

                // Set only after the download has been started. From here on, DoUpdate on any
                // other row queues instead.
                this.isUpdateing = true;

                // align effect to app big
                foreach (AppListItemBig item in MainContent.list_appListItemBig)
                {
                    // The matching classic big item is dimmed and disabled and given this row's
                    // icon if one is loaded. The failure and installed handlers undo this.
                    if (item.appId == appId)
                    {
                        item.image.IsEnabled = false;
                        item.image.Opacity = 0.3;
                        if (image.Source == null)
                            break;
                        item.image.Source = image.Source;
                        break;
                    }
                }

                // Install and update show the downloading caption; cancel is the only enabled
                // button.
                this.btn_install.Content = Func.GetResource("APPM.k947","Downlading").ToString();
                this.btn_update.Content = Func.GetResource("APPM.k947","Downlading").ToString();
                this.btn_cancel.Content = Func.GetResource("APPM.k1806","Cancel").ToString();

                this.btn_install.IsEnabled = false;
                this.btn_update.IsEnabled = false;
                this.btn_delete.IsEnabled = false;

                this.btn_update.Visibility = Visibility.Collapsed;
                this.btn_delete.Visibility = Visibility.Collapsed;
                this.btn_cancel.Visibility = Visibility.Visible;
                this.btn_cancel.IsEnabled = true;

                // execute block
                foreach (AppListItemBig2 item in MainContent.list_appListItemBig2)
                {
                    // The matching AppListItemBig2 shows the downloading state. AppInfoPage2 is
                    // updated too, but only when it is the current page and shows this appId.
                    if (item.appId == appId)
                    {
                        item.btn_install.Content = Func.GetResource("APPM.k2004","Downlading").ToString();
                        item.btn_install.IsEnabled = false;
                    
                        item.btn_execute.Content = Func.GetResource("APPM.k2004","Downlading").ToString();
                        item.btn_execute.IsEnabled = false;

                        // AppInfoPage2的按鈕也更新
                        if ( AppInfoPage2.self != null && (MainContent.self.Context.Content as AppInfoPage2) == AppInfoPage2.self &&
                             appId == AppInfoPage2.self.appId )
                        {
                            AppInfoPage2.self.btn_install.Content = Func.GetResource("APPM.k2004","Downlading").ToString();
                            AppInfoPage2.self.btn_install.IsEnabled = false;

                            AppInfoPage2.self.btn_execute.Content = Func.GetResource("APPM.k2004","Downlading").ToString();
                            AppInfoPage2.self.btn_execute.IsEnabled = false;
                        }
                        break;
                    }
                }

                // DownloadInfoIndicator2 is the download animation. The cancel, failure and
                // installed handlers hide it.
                this.DownloadInfoIndicator2.GifSource = I4Framework.Prop.AppDictionariesAPath + @"Images\loading.gif";
                this.DownloadInfoIndicator2.Visibility = Visibility.Visible;
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.FAULT, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Handles a failed download. On the UI thread it ungreys the main window and clears
        /// isUpdateing. It restores the classic big item and resets this row's buttons and
        /// progress. It then re-enables the big item and AppInfoPage2, and finally asks for the
        /// next queued update.
        /// </summary>
        private void downloadingWindow_OnFailedEvent(object sender, EventArgs e)
        {
            try
            {
                Func.SystemLogger(LogStatus.MESSAGE, this, "[downloadingWindow_OnFailedEvent] appid="+this.appId);
                this.Dispatcher.BeginInvoke( System.Windows.Threading.DispatcherPriority.Normal, new System.Threading.ThreadStart( delegate {

                    try
                    {
                        MainContent.GrayWindow(false);
                        DownloadInfoIndicator2.Visibility = System.Windows.Visibility.Hidden;
                        // Cleared so queued and later updates are no longer blocked by this row.
                        this.isUpdateing = false;
                        // remove effect
                        foreach (AppListItemBig item in MainContent.list_appListItemBig)
                        {
                            if (item.appId == appId)
                            {
                                item.image.IsEnabled = true;
                                item.image.Opacity = 1;
                                break;
                            }
                        }

                        data.Ratio = 0;

                        this.btn_install.Content = Func.GetResource("APPM.k1803","Install").ToString();
                        this.btn_update.Content = Func.GetResource("APPM.k1804","Update").ToString();

                        this.btn_install.IsEnabled = true;
                        this.btn_update.IsEnabled = true;

                        if (TSR)
                            this.btn_delete.IsEnabled = false;
                        else
                            this.btn_delete.IsEnabled = true;

                        // Update and delete are shown again after any failure, with TSR still
                        // keeping delete disabled.
                        this.btn_update.Visibility = Visibility.Visible;
                        this.btn_delete.Visibility = Visibility.Visible;
                        this.btn_cancel.Visibility = Visibility.Collapsed;

                        foreach (AppListItemBig2 item in MainContent.list_appListItemBig2)
                        {
                            if (item.appId == appId)
                            {
                                item.data.Ratio = 0;
                                // With a readable AppInfo.xml, the big item switches to its
                                // installed layout: install hidden, execute visible. Otherwise
                                // only the captions and enabled states are reset.
                                if (File.Exists(MainContent.AppFilesPath + appId + "\\AppInfo.xml"))
                                {
                                    I4Framework.Serializable.Property<String, String> map = AppInfo.GetAppInfoMap(MainContent.AppFilesPath+appId+"\\AppInfo.xml", this, true);
                                    if ( map != null )
                                    {
                                        item.btn_install.Content = Func.GetResource("APPM.k2002","Install").ToString();
                                        item.btn_install.IsEnabled = true;
                                        item.btn_execute.Content = Func.GetResource("APPM.k2001","Execute").ToString();
                                        item.btn_execute.IsEnabled = true;
                                        item.btn_install.Visibility = Visibility.Collapsed;
                                        item.btn_execute.Visibility = Visibility.Visible;
                                        if ( AppInfoPage2.self != null && (MainContent.self.Context.Content as AppInfoPage2) == AppInfoPage2.self &&
                                             appId == AppInfoPage2.self.appId )
                                        {
                                            AppInfoPage2.self.btn_install.Content = Func.GetResource("APPM.k2002", "Install").ToString();
                                            AppInfoPage2.self.btn_install.IsEnabled = true;
                                            AppInfoPage2.self.btn_execute.Content = Func.GetResource("APPM.k2001", "Execute").ToString();
                                            AppInfoPage2.self.btn_execute.IsEnabled = true;
                                            AppInfoPage2.self.btn_install.Visibility = Visibility.Collapsed;
                                            AppInfoPage2.self.btn_execute.Visibility = Visibility.Visible;
                                        }
                                        break;
                                    }
                                }
                                item.btn_install.Content = Func.GetResource("APPM.k2002", "Install").ToString();
                                item.btn_install.IsEnabled = true;
                                item.btn_execute.Content = Func.GetResource("APPM.k2001", "Execute").ToString();
                                item.btn_execute.IsEnabled = true;

                                // AppInfoPage2的按鈕也更新
                                if ( AppInfoPage2.self != null && (MainContent.self.Context.Content as AppInfoPage2) == AppInfoPage2.self &&
                                        appId == AppInfoPage2.self.appId )
                                {
                                    AppInfoPage2.self.btn_install.Content = Func.GetResource("APPM.k2002", "Install").ToString();
                                    AppInfoPage2.self.btn_install.IsEnabled = true;
                                    AppInfoPage2.self.btn_execute.Content = Func.GetResource("APPM.k2001", "Execute").ToString();
                                    AppInfoPage2.self.btn_execute.IsEnabled = true;
                                }
                                break;
                            }
                        }

                        // Also hides the icon loading animation started by StartDownloadImage.
                        this.DownloadInfoIndicator.Visibility = System.Windows.Visibility.Hidden;
                    }
                    catch (Exception ex)
                    {
                        Func.SystemLogger(LogStatus.FAULT,this,ex.Message+Environment.NewLine+ex.StackTrace);
                    }
                    // check queued
                    Func.SendMessage(this,MessageType.ASYNC,null,"PleaseDoNextAppUpdate");
                }));
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.FAULT,this,ex.Message+Environment.NewLine+ex.StackTrace);
            }
        }

        /// <summary>
        /// Called when the download finishes and installation begins. All captions switch to
        /// "Installing" and cancel is disabled, so the install cannot be cancelled. The matching
        /// big item and AppInfoPage2 follow.
        /// </summary>
        void downloadingWindow_OnDownloadCompletedEvent(object sender, EventArgs e)
        {
            this.Dispatcher.BeginInvoke( System.Windows.Threading.DispatcherPriority.Normal, new System.Threading.ThreadStart( delegate {

                    try
                    {
                        this.btn_install.Content = Func.GetResource("APPM.k948","Installing").ToString();
                        this.btn_update.Content = Func.GetResource("APPM.k948","Installing").ToString();
                        this.btn_cancel.Content = Func.GetResource("APPM.k948","Installing").ToString();
                        this.btn_cancel.IsEnabled = false;

                        // execute installing
                        foreach (AppListItemBig2 item in MainContent.list_appListItemBig2)
                        {
                            if (item.appId == appId)
                            {
                                item.btn_install.Content = Func.GetResource("APPM.k2003", "Installing").ToString();
                                item.btn_execute.Content = Func.GetResource("APPM.k2003", "Installing").ToString();

                                // AppInfoPage2的按鈕也更新
                                if ( AppInfoPage2.self != null && (MainContent.self.Context.Content as AppInfoPage2) == AppInfoPage2.self &&
                                        appId == AppInfoPage2.self.appId )
                                {
                                    AppInfoPage2.self.btn_install.Content = Func.GetResource("APPM.k2003", "Installing").ToString();
                                    AppInfoPage2.self.btn_execute.Content = Func.GetResource("APPM.k2003", "Installing").ToString();
                                }
                                break;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Func.SystemLogger(LogStatus.FAULT,this,ex.Message+Environment.NewLine+ex.StackTrace);
                    }
            }));
        }

        /// <summary>
        /// Runs when installation finishes. isUpdateing is cleared right away on the raising
        /// thread. The rest runs on the UI thread: AppInfo.xml is re-read to confirm the install,
        /// then this row, the big items and the menus are updated, and the app is launched if it
        /// was waiting. An unreadable file triggers a re-download instead.
        /// </summary>
        void downloadingWindow_OnInstalledCompletedEvent(object sender, EventArgs e)
        {
            try
            {
                Func.SystemLogger(LogStatus.MESSAGE,this,"[downloadingWindow_OnInstalledCompletedEvent] start");

                this.isUpdateing = false;
                this.Dispatcher.BeginInvoke( System.Windows.Threading.DispatcherPriority.Normal, new System.Threading.ThreadStart( delegate {

                    try
                    {
                        Func.SystemLogger(LogStatus.MESSAGE, this, "[AppListItemSmall2] GetAppInfoMap 2 "+appId);
                        // A null map after install means the install is unusable. The else branch
                        // at the end then requests a re-download unless a new download is already
                        // running.
                        I4Framework.Serializable.Property<String, String> map = AppInfo.GetAppInfoMap(MainContent.AppFilesPath+appId+"\\AppInfo.xml", this, true);
                        if ( map != null )
                        {
                            // TSR APP
                            if (map.ContainsKey("TSR")) // Check TSR
                            {
                                // TSR is recomputed on every install, so an update can also clear
                                // the flag.
                                if ( map["TSR"] == "1" )
                                {
                                    this.TSR = true;
                                    this.btn_delete.IsEnabled = false;
                                }
                                else
                                    this.TSR = false;
                            }
                            else
                                this.TSR = false;

                            // Starts the next queued update, if any.
                            Func.SendMessage(this,MessageType.ASYNC,null,"PleaseDoNextAppUpdate");

                            Func.SendMessage(this, MessageType.ASYNC, MainContent.self.hash_update_app.Count, "RefreshUpdateCount");

                            if ( MainContent.hash_layout_appid.ContainsKey(appId) )
                                MainContent.hash_layout_appid.Remove(appId);
                            // A fresh install may not be in AppManagement2's panel yet, so it is
                            // added there.
                            if ( !AppManagement2.self.stackPanel.Children.Contains(this) )
                            {
                                AppManagement2.self.AddItem(this);
                            }

                            MainContent.self.AddAppMenuItem(appId, appName);

                            // The installed version is now the server version. Later CheckVersion
                            // calls with the same version report no update.
                            appVersion = appNewVersion;

                            // In NewAppManager "1" mode, the classic big item is updated and
                            // undimmed. If none exists, a new one is created, added to AppList2
                            // and the saved order.
                            if (MainContent.NewAppManager == "1")
                            {
                                AppListItemBig fav = null;
                                foreach (AppListItemBig item in MainContent.list_appListItemBig)
                                {
                                    if (item.appId == appId)
                                    {
                                        fav = item;
                                        fav.appName = appName;
                                        fav.image.ToolTip = appName;
                                        fav.appNewVersion = appNewVersion;
                                        fav.appVersion = appNewVersion;
                                        fav.statusCode = statusCode;
                                        fav.cate = cate;
                                        fav.forceUpdate = forceUpdate;
                                        fav.image.Source = image.Source;
                                        break;
                                    }
                                }
                                if (fav == null)
                                {
                                    fav = new AppListItemBig(appId, appName, appNewVersion, statusCode, cate, forceUpdate);
                                    MainContent.list_appListItemBig.Add(fav);
                                    AppList2.self.AddAppListItem(fav);
                                    MainContent.SaveAppItemOrder();
                                }
                                else
                                {
                                    fav.image.IsEnabled = true;
                                    fav.image.Opacity = 1;
                                }
                                MainContent.self.UpdateAppList();
                            }
                            else if (MainContent.NewAppManager == "2")
                            {
                                // In NewAppManager "2" mode, the matching AppListItemBig2 receives
                                // this row's metadata and icon and resets its buttons. It then
                                // chooses between execute and coming-soon.
                                foreach (AppListItemBig2 item in MainContent.list_appListItemBig2)
                                {
                                    if (item.appId == appId)
                                    {
                                        item.btn_install.Visibility = Visibility.Collapsed; // 新app安裝成功無法執行
                                        item.image_star.IsEnabled = true;
                                        item.appName = appName;
                                        item.image.ToolTip = appName;
                                        item.appNewVersion = appNewVersion;
                                        item.appVersion = appNewVersion;
                                        item.statusCode = statusCode;
                                        item.cate = cate;
                                        item.forceUpdate = forceUpdate;
                                        if (image.Source != null)
                                            item.image.Source = image.Source;
                                        if ( AppInfoPage2.self != null && (MainContent.self.Context.Content as AppInfoPage2) == AppInfoPage2.self &&
                                             appId == AppInfoPage2.self.appId )
                                        {
                                            AppInfoPage2.self.btn_install.Visibility = Visibility.Collapsed;
                                        }
                                        item.data.Ratio = 0;
                                        item.btn_install.Content = Func.GetResource("APPM.k2002", "Install").ToString();
                                        item.btn_install.IsEnabled = true;
                                        item.btn_execute.Content = Func.GetResource("APPM.k2001", "Execute").ToString();
                                        item.btn_execute.IsEnabled = true;
                                        if ( AppInfoPage2.self != null && (MainContent.self.Context.Content as AppInfoPage2) == AppInfoPage2.self &&
                                             appId == AppInfoPage2.self.appId )
                                        {
                                            AppInfoPage2.self.btn_install.Content = Func.GetResource("APPM.k2002","Install").ToString();
                                            AppInfoPage2.self.btn_install.IsEnabled = true;
                                            AppInfoPage2.self.btn_execute.Content = Func.GetResource("APPM.k2001","Execute").ToString();
                                            AppInfoPage2.self.btn_execute.IsEnabled = true;
                                        }

                                        // 顯示Coming Soon
                                        try
                                        {
                                            string comingSoon = "";
                                            if ( map.ContainsKey("COMINGSOON") )
                                            {
                                                comingSoon = map["COMINGSOON"];
                                            }

                                            // COMINGSOON "1" replaces execute with the coming-soon
                                            // button. Any other value or a missing key shows
                                            // execute, captioned "Go" for ".url" targets.
                                            if ( comingSoon == "1" )
                                            {
                                                item.btn_execute.Visibility = Visibility.Collapsed;
                                                item.btn_comingSoon.Visibility = Visibility.Visible;
                                            }
                                            else
                                            {
                                                item.btn_execute.Visibility = Visibility.Visible;
                                                item.btn_comingSoon.Visibility = Visibility.Collapsed;
                                                if (map.ContainsKey("APPEXE"))
                                                {
                                                    String execuSelf = map["APPEXE"];
                                                    if (execuSelf.ToLower().EndsWith(".url"))
                                                        item.btn_execute.Content = Func.GetResource("APPM.k2005","Go").ToString();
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

                            // The row ends in the installed layout: only delete visible (disabled
                            // for TSR), progress and captions reset, icon clickable.
                            this.btn_install.Visibility = Visibility.Collapsed;

                            this.btn_update.Visibility = Visibility.Collapsed;
                            this.btn_delete.Visibility = Visibility.Visible;

                            this.btn_install.IsEnabled = true;
                            this.btn_update.IsEnabled = true;

                            if (TSR)
                                this.btn_delete.IsEnabled = false;
                            else
                                this.btn_delete.IsEnabled = true;

                            this.btn_cancel.Visibility = Visibility.Collapsed;

                            this.border_new.Visibility = Visibility.Collapsed;

                            this.text_version.Text = "V"+appNewVersion;
                            data.Ratio = 0;

                            btn_install.Content = Func.GetResource("APPM.k1803", "Install").ToString();
                            btn_update.Content = Func.GetResource("APPM.k1804", "Update").ToString();

                            DownloadInfoIndicator2.Visibility = System.Windows.Visibility.Hidden;

                            this.image.Cursor = Cursors.Hand;
                            this.image.IsHitTestVisible = true;

                            // execute if waiting to execute
                            if ( MainContent.self.hash_waitToExec_app.ContainsKey(appId) )
                            {
                                // A launch requested before the install finished is performed now,
                                // through the big item of the active manager mode or a "LoadApp"
                                // message. Otherwise the main window is ungreyed.
                                if ( MainContent.NewAppManager == "1")
                                {
                                    foreach (AppListItemBig item in MainContent.list_appListItemBig)
                                    {
                                        if (item.appId == appId)
                                        {
                                            item.ExecuteApp("", true, false, true);
                                            break;
                                        }
                                    }
                                }
                                else if (MainContent.NewAppManager == "2")
                                {
                                    foreach (AppListItemBig2 item in MainContent.list_appListItemBig2)
                                    {
                                        if (item.appId == appId)
                                        {
                                            item.ExecuteApp("", true, false, true);
                                            break;
                                        }
                                    }
                                }
                                else
                                    Func.SendMessage(this,MessageType.ASYNC,appId,"LoadApp");
                            }
                            else
                            {
                                MainContent.GrayWindow(false);
                            }
                        }
                        else if ( btn_cancel.Visibility != Visibility.Visible )
                        {
                            Func.SystemLogger(LogStatus.MESSAGE,this,"[downloadingWindow_OnInstalledCompletedEvent] info is null -> ReDownloadErrorApp "+appId);
                            MainContent.self.ReDownloadErrorApp(appId);
                        }
                    }
                    catch ( Exception ex )
                    {
                        Func.SystemLogger(LogStatus.FAULT,this,ex.Message+Environment.NewLine+ex.StackTrace);
                    }

                }));
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.FAULT,this,ex.Message+Environment.NewLine+ex.StackTrace);
            }
        }

        /// <summary>
        /// Handles the messages registered in the constructor. Each group name ends with this
        /// appId, so a row reacts only to its own app. Download percent is halved into 0–50 and
        /// unzip percent is halved plus 50 into 50–100. For example, download 40 gives 20 and unzip
        /// 40 gives 70.
        /// </summary>
        public void OnFrameworkMessageEx( Object sender, MessageType MsgType, Object MsgData, Object Group )
        {
            try
            {
                if ( Group.ToString() == "UpdateDownloadProgressBarValue"+appId )
                {
                    // MsgData must parse as a double. Anything else throws and is only logged, so
                    // the bar stays put.
                    double db_value = double.Parse(MsgData.ToString())/2;
                    data.Ratio = db_value;
                }
                else if ( Group.ToString() == "UpdateUnzipProgressBarValue"+appId )
                {
                    double db_value = double.Parse(MsgData.ToString())/2 + 50;
                    data.Ratio = db_value;
                }
                else if ( Group.ToString() == "DisableAppListItem"+appId )
                {
                    // Disables the whole control, including every button and drag start, until an
                    // Enable message for this appId arrives.
                    this.IsEnabled = false;
                }
                else if ( Group.ToString() == "EnableAppListItem"+appId )
                {
                    this.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.FAULT,this,ex.Message+Environment.NewLine+ex.StackTrace);
            }
        }

        /// <summary>
        /// Launches the app when its icon is clicked. The click is ignored during a download
        /// (cancel visible) or while update is disabled (queued or downloading). Otherwise
        /// ExecuteApp runs on every matching big item: list_appListItemBig when NewAppManager is
        /// "1", list_appListItemBig2 for any other value.
        /// </summary>
        public void image_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                // 更新中或Cancel(更新中)狀態點選不啟動APP
                if (this.btn_cancel.Visibility == Visibility.Visible)
                    return;

                if (!btn_update.IsEnabled)
                    return;

                if (MainContent.NewAppManager == "1")
                {
                    foreach (AppListItemBig item in MainContent.list_appListItemBig)
                    {
                        if (item.appId == appId)
                        {
                            item.ExecuteApp("", true, false, true);
                        }
                    }
                }
                else
                {
                    foreach (AppListItemBig2 item in MainContent.list_appListItemBig2)
                    {
                        if (item.appId == appId)
                        {
                            item.ExecuteApp("", true, false, true);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.FAULT, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

    }
}
