/*
 * Shows AppListItemBig tiles in wrapPanel one page at a time, with a row of 9x9 dots in stackPanel
 * that selects the page; the dark dot marks the current page. Pages are slices of
 * MainContent.list_appListItemBig, AppsPerPage long. AddAppListItem puts an item on the visible
 * page only while it has room, and UpdateAppCount adds a dot for each new page. Clicking a dot
 * refills wrapPanel from the list. Tiles can also be dragged out as a temporary .lnk shortcut,
 * with a large tile as the drag cursor.
 */
using I4Framework;
using static I4Framework.Define;
using I4Framework.Utilities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace APPManager
{
    /// <summary>
    /// Interaction logic for AppList2.xaml
    /// </summary>
    public partial class AppList2 : UserControl
    {
        /// <summary>
        /// Assigned in the constructor, so it refers to the most recently built instance.
        /// </summary>
        public static AppList2 self;

        /// <summary>
        /// One dot per page, with dot index equal to page index. The constructor adds the dot for
        /// page 0, and UpdateAppCount only appends, so dots are never removed.
        /// </summary>
        List<Border> list_point = new List<Border>();
        /// <summary>
        /// Index of the highlighted dot and the page shown; it starts at 0 to match the dark first
        /// dot.
        /// </summary>
        int currentPage = 0;

        public AppList2()
        {
            InitializeComponent();

            self = this;
            // Dot for page 0, painted dark because that page is shown first.
            Border border = new Border(); border.CornerRadius = new CornerRadius(2);
            border.Background = new BrushConverter().ConvertFromString("#3d3d3d") as Brush;
            border.BorderThickness = new Thickness(0);
            border.Width = 9; border.Height = 9;
            border.Margin = new Thickness(4, 0, 4, 0);
            border.Cursor = System.Windows.Input.Cursors.Hand;
            border.SnapsToDevicePixels = true;
            border.MouseLeftButtonDown += point_MouseLeftButtonDown;
            list_point.Add(border);

            wrapPanel.PreviewMouseMove += wrapPanel_PreviewMouseMove;
            wrapPanel.PreviewMouseLeftButtonDown += wrapPanel_PreviewMouseLeftButtonDown;
            stackPanel.Children.Add(border);
        }
        #region 拖拉app至桌面

        private Point startPoint;
        AppListItemBig obj;
        Border my_cursor;
        bool isDragging = false;
        // 滑鼠左鍵點下就先取第一時間座標
        private void wrapPanel_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                startPoint = e.GetPosition(null);
                // Hit-tests wrapPanel at the press point; a press between tiles gives null, and no
                // cursor is built.
                obj = TreeHelper.TryFindFromPoint<AppListItemBig>((UIElement)sender, e.GetPosition(wrapPanel));
                if (obj == null) { return; }

                // Builds a 102x99 drag tile: a 48x48 icon above the name, which wraps into at most
                // two 15-pixel lines in a 100-wide, 30-high block.
                Image image = new Image();
                image.Source = obj.image.Source;
                image.Width = 48;
                image.Height = 48;

                TextBlock tb = new TextBlock();
                tb.Text = obj.text.Text;
                tb.FontSize = 15;
                tb.TextWrapping = TextWrapping.Wrap;
                tb.LineStackingStrategy = LineStackingStrategy.BlockLineHeight;
                tb.LineHeight = 15;
                tb.Height = 30;
                tb.Width = 100;
                tb.TextAlignment = TextAlignment.Center;
                tb.VerticalAlignment = VerticalAlignment.Center;
                tb.Margin = new Thickness(0, 5, 0, 0);

                StackPanel sp = new StackPanel();
                sp.Orientation = Orientation.Vertical;
                sp.VerticalAlignment = VerticalAlignment.Center;
                sp.HorizontalAlignment = HorizontalAlignment.Center;
                sp.Children.Add(image);
                sp.Children.Add(tb);

                my_cursor = new Border();
                my_cursor.Height = 99;
                my_cursor.Width = 102;
                my_cursor.Background = Brushes.White;
                my_cursor.CornerRadius = new CornerRadius(5);
                my_cursor.Padding = new Thickness(0);
                my_cursor.BorderBrush = Brushes.Gray;
                my_cursor.BorderThickness = new Thickness(1);
                my_cursor.SetValue(TextOptions.TextFormattingModeProperty, TextFormattingMode.Display);
                my_cursor.SetValue(TextOptions.TextRenderingModeProperty, TextRenderingMode.ClearType);
                my_cursor.Opacity = 0.9;
                my_cursor.Child = sp;
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.Error, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }
        // 滑鼠拖拉開始
        private void wrapPanel_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                // Releasing the button forgets the pressed tile, so a drag always needs a fresh
                // press.
                if (e.LeftButton != MouseButtonState.Pressed)
                {
                    if (obj != null) { obj = null; }
                    return;
                }

                Point mousePos = e.GetPosition(null);
                Vector diff = startPoint - mousePos;

                if (obj != null && obj.dragDropEffect != DragDropEffects.None)
                {
                    if (!isDragging && e.LeftButton == MouseButtonState.Pressed)
                    {
                        // The drag starts only after the pointer moves past the system drag
                        // distance on either axis, measured from startPoint.
                        if (Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance || Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance)
                        {
                            string shortCutFullName = Path.GetTempPath() + obj.appName + Func.GetAppGlobalPermanentData("Postfix." + Prop.AppCulture) + ".lnk";
                            try
                            {
                                DataObject dragData = new DataObject();
                                // A shortcut file and file-drop list are produced only for Copy
                                // tiles, and the shortcut starts the manager with "run <appId>".
                                if (obj.dragDropEffect == DragDropEffects.Copy)
                                {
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

                                // Attached only while DoDragDrop blocks, so the custom cursor
                                // applies to this drag alone.
                                GiveFeedbackEventHandler myFeedbackDelegate = new GiveFeedbackEventHandler(DragSource_GiveFeedback);
                                this.GiveFeedback += myFeedbackDelegate;
                                DragDrop.DoDragDrop(this, dragData, obj.dragDropEffect);
                                this.GiveFeedback -= myFeedbackDelegate;
                                isDragging = false;
                            }
                            finally
                            {
                                // Removes the temp shortcut after the drop returns; this also runs
                                // when no file was written.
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
                // Redraws my_cursor as the cursor on each feedback event, with its hotspot at the
                // tile's top-left corner.
                Mouse.SetCursor(CursorHelper.CreateCursor(my_cursor, 0, 0, 96, 96));
                if (obj.dragDropEffect == DragDropEffects.Copy)
                {
                    my_cursor.Visibility = System.Windows.Visibility.Visible;
                }
                e.UseDefaultCursors = false;
                e.Handled = true;
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.Error, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }
        #endregion
        #region 分頁處理
        
        /// <summary>
        /// 新增AppListItemBig物件
        /// </summary>
        public void AddAppListItem(AppListItemBig item)
        {
            try
            {
                // A tile already shown is ignored. A new one is appended to whatever page is
                // visible only while that page holds fewer than AppsPerPage tiles. The dot count
                // is refreshed either way, so overflow tiles can be reached by clicking their
                // page's dot.
                if (!wrapPanel.Children.Contains(item))
                {
                    if (wrapPanel.Children.Count < MainContent.AppsPerPage)
                    {
                        wrapPanel.Children.Add(item);
                    }
                    UpdateAppCount();
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.Error, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }
        /// <summary>
        /// 移除AppListItemBig物件
        /// </summary>
        public void RemoveAppListItem(string appid)
        {
            try
            {
                // Counted before the matching item leaves the list; because dots are only ever
                // added, this never shrinks the dot row.
                UpdateAppCount();

                // Iterates over a copy, so removing from the list inside the loop doesn't change
                // the sequence being enumerated. Only the first tile with the id is removed, and
                // the new order is saved.
                foreach (AppListItemBig item in MainContent.list_appListItemBig.Cast<AppListItemBig>().ToList())
                {
                    if (item.appId == appid)
                    {
                        if (MainContent.list_appListItemBig.Contains(item))
                        {
                            MainContent.list_appListItemBig.Remove(item);
                            MainContent.SaveAppItemOrder();
                        }
                        if (wrapPanel.Children.Contains(item))
                        {
                            wrapPanel.Children.Remove(item);
                        }
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.Error, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }
        /// <summary>
        /// 更新AppListItemBig物件數量
        /// </summary>
        public void UpdateAppCount()
        {
            try
            {
                // Ceiling division. For example, 25 tiles at 12 per page give 25/12 = 2 with
                // remainder 1, so 3 pages. An AppsPerPage of 0 throws, and the error is logged.
                int count = MainContent.list_appListItemBig.Count / MainContent.AppsPerPage;
                if (MainContent.list_appListItemBig.Count % MainContent.AppsPerPage > 0) { count++; }
                // New dots are light gray and get the same click handler; they are appended until
                // there is one per page.
                while (list_point.Count < count)
                {
                    Border border = new Border(); border.CornerRadius = new CornerRadius(2);
                    border.Background = new BrushConverter().ConvertFromString("#dddddd") as Brush;
                    border.BorderThickness = new Thickness(0);
                    border.Width = 9; border.Height = 9;
                    border.Margin = new Thickness(4, 0, 4, 0);
                    border.Cursor = System.Windows.Input.Cursors.Hand;
                    border.SnapsToDevicePixels = true;
                    border.MouseLeftButtonDown += point_MouseLeftButtonDown;
                    list_point.Add(border);
                    stackPanel.Children.Add(border);
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.Error, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }
        // 點選點
        private void point_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Border border = sender as Border;
                // The dot's index is the page number; clicking the page already shown does
                // nothing.
                int index = list_point.IndexOf(border);
                if (index == currentPage) { return; }
                // Every dot is repainted light, then the clicked one dark, so exactly one dot is
                // highlighted.
                foreach (Border b in list_point)
                {
                    b.Background = new BrushConverter().ConvertFromString("#dddddd") as Brush;
                }
                border.Background = new BrushConverter().ConvertFromString("#3d3d3d") as Brush;
                currentPage = index;
                wrapPanel.Children.Clear();
                // Shows items index*AppsPerPage up to (index+1)*AppsPerPage - 1 and stops at the
                // list's end. For example, 12 per page, page 2 and 30 items show items 24 to 29.
                for (int i = index * MainContent.AppsPerPage; i < (index + 1) * MainContent.AppsPerPage; i++)
                {
                    if (i > MainContent.list_appListItemBig.Count - 1) { break; }
                    wrapPanel.Children.Add(MainContent.list_appListItemBig[i]);
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.Error, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }
        #endregion
    }
}
