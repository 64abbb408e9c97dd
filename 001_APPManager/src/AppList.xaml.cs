/*
 * Shows the installed apps as AppListItem rows in stackPanel1 and runs two features on them. The
 * first lets a row be dragged out as a temporary .lnk shortcut that starts the app manager with
 * "run <appId>"; the drag cursor is built on mouse down and drawn while the drag runs. The second
 * is "update all": the button queues every listed app found in MainContent.self.hash_update_app
 * into MainContent.update_queue, offers to kill that app's running processes, then starts one
 * update. Each later step runs when a PleaseDoNextAppUpdate message arrives. A layout variant
 * updates only apps in MainContent.hash_layout_appid and then launches that layout's apps.
 */
using APPManager.Download;
using APPManager.SystemManager;
using I4Framework;
using static I4Framework.Define;
using I4Framework.Utilities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace APPManager
{
    /// <summary>
    /// AppList.xaml 的互動邏輯
    /// </summary>
    public partial class AppList : UserControl
    {
        /// <summary>
        /// Set by the constructor, so it holds the most recently built instance and lets other
        /// classes reach this control.
        /// </summary>
        public static AppList self;

        /// <summary>
        /// Rebuilt on every left-button press over an item, then rendered into the mouse cursor by
        /// DragSource_GiveFeedback while a drag runs.
        /// </summary>
        private Border my_cursor = new Border();
        private Point startPoint;
        /// <summary>
        /// Item found under the pointer at the last press; it is cleared when the mouse moves with
        /// the button up, so a drag needs a fresh press on an item.
        /// </summary>
        AppListItem obj;
        /// <summary>
        /// True only while DoDragDrop runs, so a move event that arrives during a drag can't start
        /// a second one.
        /// </summary>
        private bool isDragging = false;
        /// <summary>
        /// Set when the update-all button starts a run and cleared by the CancelUpdateAll message.
        /// </summary>
        private bool updateAll = false;
        /// <summary>
        /// While true, PleaseDoNextAppUpdate continues the layout chain through
        /// CheckIfAppNeedUpdate2 instead of draining MainContent.update_queue.
        /// </summary>
        private bool updateAll_applayout = false;
        /// <summary>
        /// Layout name stored by CheckIfAppNeedUpdate2 and passed back to it on each
        /// PleaseDoNextAppUpdate, so the layout apps run once every update is done.
        /// </summary>
        private string updateAll_layout_name = "";

        public AppList()
        {
            InitializeComponent();

            AppList.self = this;
            stackPanel1.PreviewMouseMove += stackPanel1_PreviewMouseMove;
            stackPanel1.PreviewMouseLeftButtonDown += stackPanel1_PreviewMouseLeftButtonDown;
            btn_updateAll.Click += btn_updateAll_Click;

            // These three groups reach OnFrameworkMessageEx, which switches on the group name.
            Func.RegisterMessage(this, "RefreshUpdateCount");
            Func.RegisterMessage(this, "PleaseDoNextAppUpdate");
            Func.RegisterMessage(this, "CancelUpdateAll");
        }
        // 畫面載入
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Showing the list reschedules both MainContent timers so their first run comes
                // 100 ms and 1000 ms after load; a null timer is skipped.
                if (MainContent.self.updateTimer != null)
                {
                    MainContent.self.updateTimer.Change(100, MainContent.self.timerStartTime);
                }
                if (MainContent.self.appIdListTimer != null)
                {
                    MainContent.self.appIdListTimer.Change(1000, MainContent.self.appIdListTimerStartTime);
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.Error, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }
        // 滑鼠左鍵點下就先取第一時間座標
        private void stackPanel1_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Stored relative to the window and compared with later positions in the move
                // handler to decide when a drag begins.
                startPoint = e.GetPosition(null);
                // Hit-tests stackPanel1 at the press point; a press on empty space gives null, and
                // no cursor is built.
                obj = TreeHelper.TryFindFromPoint<AppListItem>((UIElement)sender, e.GetPosition(stackPanel1));

                if (obj == null) { return; }

                // Copies the item's icon at 25x25 and its name into a white, gray-bordered, 80%
                // opaque box that becomes the drag cursor.
                Image image = new Image();
                image.Source = obj.image.Source;
                image.Width = 25;
                image.Height = 25;

                TextBlock tb = new TextBlock();
                tb.Text = obj.text.Text;
                tb.Style = obj.text.Style;
                tb.VerticalAlignment = VerticalAlignment.Center;
                tb.Margin = new Thickness(5, 0, 0, 0);

                StackPanel sp = new StackPanel();
                sp.Orientation = Orientation.Horizontal;
                sp.Children.Add(image);
                sp.Children.Add(tb);

                my_cursor = new Border();
                my_cursor.Background = Brushes.White;
                my_cursor.CornerRadius = new CornerRadius(5);
                my_cursor.Padding = new Thickness(5);
                my_cursor.BorderBrush = Brushes.Gray;
                my_cursor.BorderThickness = new Thickness(1);
                my_cursor.SetValue(TextOptions.TextFormattingModeProperty, TextFormattingMode.Display);
                my_cursor.SetValue(TextOptions.TextRenderingModeProperty, TextRenderingMode.ClearType);
                my_cursor.Opacity = 0.8;
                my_cursor.Child = sp;
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.Error, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }
        // 滑鼠拖拉開始
        private void stackPanel1_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                // Releasing the button forgets the pressed item, so moving afterwards can't start
                // a drag.
                if (e.LeftButton != MouseButtonState.Pressed)
                {
                    if (obj != null)
                    {
                        obj = null;
                    }
                    return;
                }

                Point mousePos = e.GetPosition(null);
                Vector diff = startPoint - mousePos;

                // Items whose dragDropEffect is None can never be dragged.
                if (obj != null && obj.dragDropEffect != DragDropEffects.None)
                {
                    if (!isDragging && e.LeftButton == MouseButtonState.Pressed)
                    {
                        // The drag starts once movement on either axis exceeds the system
                        // threshold. With a threshold of 4, moving from (100,100) to (102,106)
                        // gives diff (-2,-6), and the vertical test starts it.
                        if (Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance || Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance)
                        {
                            // Temp-folder path built from the app name plus the culture postfix;
                            // this becomes the shortcut's file name where it is dropped.
                            string shortCutFullName = Path.GetTempPath() + obj.appName + Func.GetAppGlobalPermanentData("Postfix." + Prop.AppCulture) + ".lnk";

                            try
                            {
                                DataObject dragData = new DataObject();
                                // Only a Copy item gets a shortcut on disk and a file-drop list;
                                // any other effect drags an empty DataObject.
                                if (obj.dragDropEffect == DragDropEffects.Copy)
                                {
                                    // The shortcut starts the manager's executable from the root
                                    // folder with "run <appId>" and uses the item's icon file,
                                    // with its backslashes turned into forward slashes.
                                    ShellLink Shortcut = new ShellLink();
                                    Shortcut.Target = Prop.AppRootPath + MainContent.AppManagerExeName;
                                    Shortcut.Arguments = "run " + obj.appId;
                                    Shortcut.WorkingDirectory = Prop.AppRootPath;
                                    Shortcut.Description = obj.appName;
                                    Shortcut.DisplayMode = ShellLink.LinkDisplayMode.edmNormal;
                                    Shortcut.IconPath = obj.IconFileName.Replace('\\', '/');

                                    Shortcut.Save(shortCutFullName);

                                    System.Collections.Specialized.StringCollection strDragList = new System.Collections.Specialized.StringCollection();
                                    strDragList.Add(shortCutFullName);
                                    dragData.SetFileDropList(strDragList);
                                }
                                isDragging = true;

                                // The feedback handler is attached only around DoDragDrop, which
                                // blocks until the drop completes or is cancelled.
                                GiveFeedbackEventHandler myFeedbackDelegate = new GiveFeedbackEventHandler(DragSource_GiveFeedback);
                                this.GiveFeedback += myFeedbackDelegate;
                                DragDrop.DoDragDrop(this, dragData, obj.dragDropEffect);
                                this.GiveFeedback -= myFeedbackDelegate;
                                isDragging = false;
                            }
                            finally
                            {
                                // Runs after the drop finishes, so the target must have copied the
                                // shortcut by then. File.Delete doesn't throw when no file was
                                // written, which is the case for non-Copy drags.
                                File.Delete(shortCutFullName);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.Error, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }
        // 拖拽物件設定
        private void DragSource_GiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            try
            {
                Point pos = Mouse.GetPosition(null);
                // Renders my_cursor into a cursor with its hotspot at the top-left corner, at 96
                // dpi on both axes.
                Mouse.SetCursor(CursorHelper.CreateCursor(my_cursor, 0, 0, 96, 96));
                if (obj.dragDropEffect == DragDropEffects.Copy)
                {
                    my_cursor.Visibility = System.Windows.Visibility.Visible;
                }
                // Turning off the default cursors keeps WPF from replacing the custom one during
                // the drag.
                e.UseDefaultCursors = false;
                e.Handled = true;
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.Error, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }
        // 訊息處理
        public void OnFrameworkMessageEx(object sender, MessageType MsgType, object MsgData, object Group)
        {
            try
            {
                switch (Group.ToString())
                {
                    case "RefreshUpdateCount":
                        // MsgData must parse as an integer, or the exception is logged. The button
                        // shows only for two or more pending updates, so a count of 1 or 0 hides
                        // it.
                        int count = int.Parse(MsgData.ToString());
                        if (count >= 2)
                        {
                            btn_updateAll.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            btn_updateAll.Visibility = Visibility.Collapsed;
                        }
                        break;
                    case "PleaseDoNextAppUpdate":
                        // During a layout run the next layout app is updated; otherwise the next
                        // queued id is handed to MainContent, and nothing happens when the queue
                        // is empty.
                        if (updateAll_applayout)
                        {
                            CheckIfAppNeedUpdate2(updateAll_layout_name);
                        }
                        else
                        {
                            if (MainContent.update_queue.Count > 0)
                            {
                                MainContent.self.CheckUpdateQueue();
                            }
                        }
                        break;
                    case "CancelUpdateAll":
                        // Clears both flags, so a later PleaseDoNextAppUpdate takes the queue path
                        // instead of the layout path.
                        updateAll = false;
                        updateAll_applayout = false;
                        break;
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.Error, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }
        // 一次更新
        private void btn_updateAll_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // While btn3 or MenuBar.btn4 is visible, dialog 8 is shown modally and nothing is
                // queued.
                if (MainContent.self.btn3.Visibility == Visibility.Visible || (MenuBar.btn4 != null && MenuBar.btn4.Visibility == Visibility.Visible))
                {
                    DialogWindow SecQuestion1 = new DialogWindow(8, true, "", "", true);
                    // The dialog is owned by the main window, and centred on screen for postfix
                    // "4". If setting the owner throws, the dialog is instead centred, shown in
                    // the taskbar and given the app title.
                    try { SecQuestion1.Owner = Application.Current.MainWindow; if (MainContent.MainWindowPostfix == "4") { SecQuestion1.WindowStartupLocation = WindowStartupLocation.CenterScreen; } }
                    catch (Exception)
                    {
                        SecQuestion1.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                        SecQuestion1.ShowInTaskbar = true;
                        SecQuestion1.Title = Func.GetResource("App.LoginWindowTitle", (Func.GetResource("App.Name", "").ToString()).ToString()).ToString() + Func.GetAppGlobalPermanentData("Postfix." + Prop.AppCulture);
                    }
                    SecQuestion1.ShowDialog(); SecQuestion1.Activate();
                    return;
                }

                // Resets the download cancel flag, so a cancel from an earlier run doesn't stop
                // this one.
                DownloadingApp.cancelDownload = false;
                updateAll = true;

                // Queues listed apps that have a pending update in display order and skips ids
                // already queued, so no id is added twice.
                foreach (var child in stackPanel1.Children)
                {
                    AppListItem item = child as AppListItem;
                    if (item != null && MainContent.self.hash_update_app.ContainsKey(item.appId))
                    {
                        if (MainContent.update_queue.Contains(item.appId)) { continue; }
                        MainContent.update_queue.Add(item.appId);
                    }
                }
                // If KillRunningApps returns true (declined, closed or failed), the run stops with
                // the queue still filled; otherwise the first update starts.
                if (KillRunningApps(MainContent.update_queue)) { return; }
                CheckIfAppNeedUpdate();
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.Error, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }
        // 關閉執行中的App
        public static bool KillRunningApps(List<string> list_appid = null)
        {
            try
            {
                List<System.Diagnostics.Process> list_p = new List<System.Diagnostics.Process>();
                System.Diagnostics.Process[] ArrayProcess = System.Diagnostics.Process.GetProcesses();
                foreach (System.Diagnostics.Process p in ArrayProcess)
                {
                    try
                    {
                        if (list_appid == null)
                        {
                            // MainModule throws for some processes; the empty catch below skips
                            // them, so they are never killed.
                            if (p.MainModule.FileName.StartsWith(Prop.AppRootPath + "AppFiles"))
                            {
                                list_p.Add(p);
                            }
                        }
                        else
                        {
                            foreach (string id in list_appid)
                            {
                                if (p.MainModule.FileName.StartsWith(Prop.AppRootPath + "AppFiles\\" + id))
                                {
                                    list_p.Add(p);
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {//在某些執行中的框架行程，會有存取id不合法的例外情形
                    }
                }
                if (list_p.Count > 0)
                {
                    DialogWindow SecQuestion1 = new DialogWindow(5, true, "", "", true);

                    try { SecQuestion1.Owner = Prop.MainWindow; }
                    catch (Exception)
                    {
                        SecQuestion1.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                        SecQuestion1.ShowInTaskbar = true;
                        SecQuestion1.Title = Func.GetResource("App.LoginWindowTitle", (Func.GetResource("App.Name", "").ToString()).ToString()).ToString() + Func.GetAppGlobalPermanentData("Postfix." + Prop.AppCulture);
                    }
                    SecQuestion1.ShowDialog(); SecQuestion1.Activate();

                    // A null or false DialogResult (window closed or declined) falls through to
                    // return true, and nothing is killed.
                    if (SecQuestion1.DialogResult.HasValue)
                    {
                        if (SecQuestion1.DialogResult.Value)
                        {
                            // Non-modal dialog 6 stays open while every process is killed and
                            // awaited, and is closed in the finally block even if a kill throws.
                            DialogWindow SecQuestion2 = new DialogWindow(6, false, "", "", true);
                            try { SecQuestion2.Owner = Application.Current.MainWindow; } catch (Exception) { SecQuestion2.WindowStartupLocation = WindowStartupLocation.CenterScreen; }
                            SecQuestion2.Show(); SecQuestion2.Activate();
                            try
                            {
                                Parallel.ForEach(list_p, (p) =>
                                {
                                    p.Kill(); p.WaitForExit();
                                });
                            }
                            finally
                            {
                                SecQuestion2.Close();
                            }
                            return false;
                        }
                    }
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                // A failure, including a kill that throws, is logged and reported as true so the
                // caller stops.
                Func.SystemLogger(LogStatus.Error, Application.Current, ex.Message + Environment.NewLine + ex.StackTrace);
                return true;
            }
        }
        // 檢查是否有更新
        private void CheckIfAppNeedUpdate()
        {
            try
            {
                // Starts the update of the first item in display order that has a pending update,
                // then removes its id from the queue. With no match the empty id is removed
                // instead. The next step comes with the following PleaseDoNextAppUpdate message.
                string appid = "";
                foreach (var child in stackPanel1.Children)
                {
                    AppListItem item = child as AppListItem;
                    if (item != null && MainContent.self.hash_update_app.ContainsKey(item.appId))
                    {
                        appid = item.appId;
                        item.DoUpdate(true);
                        break;
                    }
                }
                MainContent.update_queue.Remove(appid);
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.Error, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }
        /// <summary>
        /// Same as CheckIfAppNeedUpdate, but only for apps that are also in hash_layout_appid. When
        /// none are left, it clears the layout flag and runs the layout apps. Calls that come from
        /// the PleaseDoNextAppUpdate message pass the layout_name of the call that started the chain.
        /// </summary>
        public void CheckIfAppNeedUpdate2(string layout_name = "")
        {
            try
            {
                // Tells whether a layout app still had an update to start, which picks between
                // continuing the chain and launching the layout.
                bool updating = false;
                string appid = "";
                foreach (var child in stackPanel1.Children)
                {
                    AppListItem item = child as AppListItem;
                    if (item != null && MainContent.self.hash_update_app.ContainsKey(item.appId) && MainContent.hash_layout_appid.ContainsKey(item.appId))
                    {
                        updating = true;
                        appid = item.appId;
                        item.DoUpdate(true);
                        break;
                    }
                }
                MainContent.update_queue.Remove(appid);

                // No layout app is left to update, so the flag is cleared and the layout's apps
                // run. LayoutSetting.self is used if it exists, otherwise WorkSpace.self.
                if (!updating)
                {
                    updateAll_applayout = false;
                    if (LayoutSetting.self == null)
                    {
                        WorkSpace.self.ExecuteLayoutApps(null, layout_name);
                    }
                    else
                    {
                        LayoutSetting.self.ExecuteLayoutApps(null, layout_name);
                    }
                }
                else
                {
                    // Records the chain state so the message handler resumes here with the same
                    // layout name after this update.
                    updateAll_applayout = true;
                    updateAll_layout_name = layout_name;
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.Error, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }
    }
}
