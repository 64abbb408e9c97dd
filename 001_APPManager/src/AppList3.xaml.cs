/*
 * Displays application tiles in a wrap panel, and lets the user drag a tile out of the window so
 * that it drops a Windows shortcut file. Depending on configuration, it also shows a web banner
 * and a list of course links fetched from a URL. A left-button press records the start point, the
 * tile under the pointer and a custom cursor visual in fields. Mouse moves then use those fields
 * to decide when to start the drag, and the drag feedback handler renders the cursor visual.
 * Loaded adds the banner once and refreshes the course list on a background thread that hands its
 * result to the dispatcher. All link clicks go through OpenLink, which accepts only absolute http
 * and https URLs.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ReadINI;
using System.Windows.Media;
using System.Collections.Specialized;
using System.Windows.Input;
using System.Linq;
using System.Diagnostics;
using System.Windows.Media.Effects;
using System.Windows.Forms.Integration;
using System.Drawing.Imaging;
using APPManager.Login;
using I4Framework;
using I4Framework.Extension;
using System.Text;


namespace APPManager
{
    /// <summary>
    /// AppList3.xaml 的交互逻辑
    /// </summary>
    public partial class AppList3 : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Every constructor call overwrites this, so code that reaches the control through
        /// AppList3.self gets the most recently constructed instance.
        /// </summary>
        public static AppList3 self;
        /// <summary>
        /// Pointer position relative to the root element, taken at the last left-button press;
        /// mouse moves compare against it to detect the drag threshold.
        /// </summary>
        private Point startPoint;
        /// <summary>
        /// Loaded can fire more than once, for example each time the control re-enters the visual
        /// tree, so this flag limits the banner to the first load; the course list still refreshes
        /// on every load.
        /// </summary>
        private bool isFirstLoad = true;
        /// <summary>
        /// Tile hit at the last press, or null when the press missed a tile or the button has since
        /// been released; mouse move and drag feedback both read it.
        /// </summary>
        private AppListItemBig2 obj;
        /// <summary>
        /// Visual built at press time and turned into a cursor bitmap on each drag feedback event.
        /// </summary>
        private Border my_cursor;
        /// <summary>
        /// True only while DoDragDrop is running, so mouse moves that arrive during the drag cannot
        /// start a second one.
        /// </summary>
        private bool isDragging;
        public AppList3()
        {
            InitializeComponent();
            self = this;

            // With postfix "4", the right column is set to zero width, the banner row to zero
            // height and the tiles are centred with no outer margin.
            if (MainContent.MainWindowPostfix == "4")
            {
                main_grid.ColumnDefinitions[1].Width = new GridLength(0);
                grid_right.Visibility = Visibility.Collapsed;

                grid.RowDefinitions[0].Height = new GridLength(0);
                scrollViewer_applist.Margin = new Thickness(0, 0, 0, 0);
                wrapPanel.Margin = new Thickness(0, 20, 0, 20);
                wrapPanel.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            }

            // The dark theme paints the tile panel and the outer grid with the same background
            // color.
            if (MainContent.AppExtendedResources == "Dark")
            {
                wrapPanel.Background = new BrushConverter().ConvertFromString("#2D2D30") as Brush;
                main_grid.Background = new BrushConverter().ConvertFromString("#2D2D30") as Brush;
            }

            // All four footer links share one handler, which chooses the configured URL from each
            // TextBlock's Tag.
            this.Loaded += AppList3_Loaded;
            text_link1.MouseLeftButtonUp += text_link_MouseLeftButtonUp;
            text_link2.MouseLeftButtonUp += text_link_MouseLeftButtonUp;
            text_link3.MouseLeftButtonUp += text_link_MouseLeftButtonUp;
            text_link4.MouseLeftButtonUp += text_link_MouseLeftButtonUp;
            // Preview (tunnelling) events let the panel see presses and moves before the tiles
            // inside it handle them.
            wrapPanel.PreviewMouseMove += wrapPanel_PreviewMouseMove;
            wrapPanel.PreviewMouseLeftButtonDown += wrapPanel_PreviewMouseLeftButtonDown;

            btn_applyAccount.Click += btn_applyAccount_Click;
            btn_manageAccount.Click += btn_manageAccount_Click;
        }

        /// <summary>
        /// Adds a fixed 680x135 WebBrowser to the grid showing the configured banner page. It is
        /// skipped with postfix "4", where the banner row has zero height, and does nothing when
        /// the configured URL is empty. Each call adds another browser, which is why Loaded calls
        /// it only once.
        /// </summary>
        public void SetBanner()
        {
            try
            {
                if (MainContent.MainWindowPostfix == "4")
                {
                    return;
                }

                // Every "[LOCALE]" placeholder is replaced, so a configured ".../[LOCALE]/banner"
                // with url_locale "en" becomes ".../en/banner".
                string url = Func.GetAppGlobalPermanentData("MainPageBannerUrl", "", false).Replace("[LOCALE]", MainContent.url_locale);
                if (url != "")
                {
                    Func.SystemLogger(Define.LogStatus.DEBUG, this, "[SetBanner] use WebBrowser to show banner");
                    System.Windows.Controls.WebBrowser wb = new System.Windows.Controls.WebBrowser();
                    // A malformed URL makes the Uri constructor throw before the browser is added
                    // to the grid, so the catch below logs the error and no banner appears.
                    wb.Source = new Uri(url);
                    wb.Height = 135;
                    wb.Width = 680;
                    wb.Margin = new Thickness(0, 18, 0, 25);
                    wb.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                    grid.Children.Add(wb);
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Starts a possible drag: it stores the press point and the tile under it, then builds the
        /// cursor visual from that tile's icon and caption. A press that misses every tile, or
        /// lands on a tile whose install button is showing, returns before any cursor visual is
        /// built.
        /// </summary>
        void wrapPanel_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {

                this.startPoint = e.GetPosition(null);

                // Get the dragged item
                this.obj = I4Framework.Utilities.TreeHelper.TryFindFromPoint<AppListItemBig2>((UIElement)sender, e.GetPosition(this.wrapPanel));

                if (this.obj == null)
                return;
                if (this.obj.btn_install.Visibility == Visibility.Visible)
                    return;

                // The cursor shows a 48x48 icon above a caption box 100 wide and 30 high.
                // LineHeight 15 with BlockLineHeight stacking gives exactly two lines of 15 in
                // those 30.
                Image image = new Image();
                image.Source = this.obj.image.Source;
                image.Width = 48;
                image.Height = 48;

                TextBlock textblock = new TextBlock();
                textblock.Text = this.obj.text.Text;
                textblock.FontSize = 15;
                textblock.TextWrapping = TextWrapping.Wrap;
                textblock.LineStackingStrategy = LineStackingStrategy.BlockLineHeight;
                textblock.LineHeight = 15;
                textblock.Height = 30;
                textblock.Width = 100;
                textblock.TextAlignment = System.Windows.TextAlignment.Center;
                textblock.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                textblock.Margin = new Thickness(0, 5, 0, 0);

                StackPanel panel = new StackPanel();
                panel.Orientation = Orientation.Vertical;
                panel.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                panel.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                panel.Children.Add(image);
                panel.Children.Add(textblock);

                this.my_cursor = new Border();
                this.my_cursor.Height = 99;
                this.my_cursor.Width = 102;
                
                // 再背景色设为白色然后设置4个角都是圆角的书签
                this.my_cursor.Background = Brushes.White;
                this.my_cursor.CornerRadius = new CornerRadius(5);
                this.my_cursor.Padding = new Thickness(0);

                // 设置正方形的书签，带灰色的细边框
                this.my_cursor.BorderBrush = Brushes.Gray;
                this.my_cursor.BorderThickness = new Thickness(1);
                // TextOptions are inherited attached properties, so these rendering settings set
                // on the border also apply to the caption inside it.
                this.my_cursor.SetValue(TextOptions.TextFormattingModeProperty, TextFormattingMode.Display);
                this.my_cursor.SetValue(TextOptions.TextRenderingModeProperty, TextRenderingMode.ClearType);
                this.my_cursor.Opacity = 0.9;

                this.my_cursor.Child = panel;
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Starts the drag once the pointer has moved past the system drag distance with the left
        /// button still held. The shortcut is created only for Copy tiles, and the temporary file
        /// is removed after the drag ends.
        /// </summary>
        void wrapPanel_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                if (e.LeftButton != MouseButtonState.Pressed)
                {
                    if (obj != null)
                    {
                        // Forgetting the tile on release means that a later move with the button
                        // down but no new press cannot start a drag.
                        this.obj = null;
                    }
                    return;
                }

                Point position = e.GetPosition(null);
                // For a press at (100,100) and a pointer now at (103,98), diff is (-3,2); with a
                // minimum distance of 4 neither axis exceeds it, while at (105,100) |−5| > 4
                // starts the drag.
                Vector diff = startPoint - position;

                // A tile whose dragDropEffect is None cannot be dragged at all.
                if (obj != null && obj.dragDropEffect != DragDropEffects.None && !isDragging)
                {
                    if (e.LeftButton == MouseButtonState.Pressed)
                    {
                        if (Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance ||
                            Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance)
                        {
                            // The shortcut is written to the temp folder and named from the app
                            // name plus a culture-specific postfix; this file name is what the
                            // drop target receives.
                            string iconImage = System.IO.Path.GetTempPath() + obj.appName + Func.GetAppGlobalPermanentData("Postfix." + Prop.AppCulture, "", false) + ".lnk";
                            try
                            {
                                // 创建快捷启动
                                DataObject dataObj = new DataObject();
                                // Only Copy tiles get a shortcut and a file-drop list; any other
                                // effect drags an empty DataObject, and no file is written.
                                if (obj.dragDropEffect == DragDropEffects.Copy)
                                {
                                    // The shortcut starts the manager executable with the
                                    // arguments "run <appId>" from the app root folder, using the
                                    // tile's icon file with forward slashes.
                                    var shortcut = new ShellLink()
                                    {
                                        Target = Prop.AppRootPath + MainContent.AppManagerExeName,
                                        Arguments = @"run " + this.obj.appId,
                                        WorkingDirectory = Prop.AppRootPath,
                                        Description = this.obj.appName,
                                        DisplayMode = ShellLink.LinkDisplayMode.edmNormal,
                                        IconPath = this.obj.IconFileName.Replace('\\', '/')
                                    };
                                    shortcut.Save(iconImage);

                                    StringCollection fList = new StringCollection();
                                    fList.Add(iconImage);
                                    dataObj.SetFileDropList(fList);
                                }
                                // DoDragDrop blocks until the drop or cancel. The feedback handler
                                // is attached only for that span so the custom cursor applies to
                                // this drag alone, and isDragging guards the whole span.
                                this.isDragging = true;
                                GiveFeedbackEventHandler gh = new GiveFeedbackEventHandler(DragSource_GiveFeedback);
                                this.GiveFeedback += gh;
                                DragDrop.DoDragDrop(this, dataObj, obj.dragDropEffect);
                                this.GiveFeedback -= gh;
                                this.isDragging = false;
                            }
                            finally
                            {
                                // Runs even when saving the shortcut or the drag throws;
                                // File.Delete does not throw for a missing file, so non-Copy drags
                                // that wrote nothing are fine here.
                                File.Delete(iconImage);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// On each feedback event, replaces the system drag cursor with a bitmap cursor rendered
        /// from my_cursor. Setting UseDefaultCursors to false stops WPF from putting its own drag
        /// cursor back.
        /// </summary>
        void DragSource_GiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            try
            {
                Mouse.GetPosition(null);

                Mouse.SetCursor(I4Framework.Utilities.CursorHelper.CreateCursor(my_cursor, 0, 0, 96, 96));
                if (obj.dragDropEffect == DragDropEffects.Copy)
                {
                    my_cursor.Visibility = Visibility.Visible;
                }
                e.UseDefaultCursors = false;
                e.Handled = true;
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Switches the main content to another page through its page-index arguments.
        /// </summary>
        void btn_manageAccount_Click(object sender, RoutedEventArgs e)
        {
            MainContent.self.ShowPage(3, 1, "", "");
        }

        void btn_applyAccount_Click(object sender, RoutedEventArgs e)
        {
            MainContent.OpenTradeAccount();
        }

        /// <summary>
        /// Tag values "1" to "4" each select one configured URL key, and any other Tag does
        /// nothing. A TextBlock without a Tag throws a NullReferenceException here, which the catch
        /// logs; an empty configured URL is ignored by OpenLink.
        /// </summary>
        void text_link_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                TextBlock textblock = sender as TextBlock;
                switch (textblock.Tag.ToString())
                {
                    case "1":
                        OpenLink(Func.GetAppGlobalPermanentData("BrokerUrl", "", false).ToString());
                        break;
                    case "2":
                        OpenLink(Func.GetAppGlobalPermanentData("CustomerServiceUrl", "", false).ToString());
                        break;
                    case "3":
                        OpenLink(Func.GetAppGlobalPermanentData("WeiboUrl", "", false).ToString());
                        break;
                    case "4":
                        OpenLink(Func.GetAppGlobalPermanentData("FBUrl", "", false).ToString());
                        break;
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Adds the banner only on the first load, then refreshes the course list on every load
        /// except with postfix "4", where the right column holding it is collapsed.
        /// </summary>
        void AppList3_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (isFirstLoad)
                {
                    isFirstLoad = false;
                    SetBanner();
                }

                if (MainContent.MainWindowPostfix != "4")
                {
                    SetClass();
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        private void btn_logout_Click(object sender, RoutedEventArgs e)
        {
            Func.SystemLogger(Define.LogStatus.DEBUG, this, "CloseSystem from btn_logout_Click");
            // Logs the request first, then asks the main content to close the system with the
            // given flags.
            MainContent.self.CloseSystem(false, true, true);
        }

        /// <summary>
        /// Adds the tile only if the panel does not already contain it, so repeated calls for the
        /// same tile leave a single copy.
        /// </summary>
        public void AddAppListItem(AppListItemBig2 item)
        {
            try
            {
                if (!this.wrapPanel.Children.Contains(item))
                {
                    this.wrapPanel.Children.Add(item);
                }
                UpdateItemBorder();
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        private void UpdateItemBorder()
        {
        }

        /// <summary>
        /// Removes the first tile with the given app id from both the shared tile list and the
        /// panel. The loop iterates a ToList snapshot, so removing from the shared list inside the
        /// loop does not break enumeration.
        /// </summary>
        public void RemoveAppListItem(string appid)
        {
            try
            {
                foreach (var item in MainContent.list_appListItemBig2.Cast<AppListItemBig2>().ToList())
                {
                    if (item.appId == appid)
                    {
                        if (MainContent.list_appListItemBig2.Contains(item))
                        {
                            MainContent.list_appListItemBig2.Remove(item);
                        }

                        // A tile missing from the panel is still removed from the shared list; the
                        // loop just stops there.
                        if (!this.wrapPanel.Children.Contains(item)) break;

                        this.wrapPanel.Children.Remove(item);
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Fetches the course list JSON on a new STA thread so the network call does not block the
        /// UI, then queues the UI update on the dispatcher at Background priority. Every call
        /// starts a fresh thread, and an empty configured URL skips the request entirely.
        /// </summary>
        private void SetClass()
        {
            try
            {
                ThreadStart ts = new ThreadStart(() =>
                {
                    try
                    {
                        string classChoiceUrl = Func.GetAppGlobalPermanentData("ClassChoiceUrl", "", false).Replace("[LOCALE]", MainContent.url_locale);
                        if (classChoiceUrl != "")
                        {
                            // The appended 14-digit local timestamp ("yyyyMMddHHmmss") makes each
                            // request URL different from the previous one.
                            var url = classChoiceUrl + "&" + DateTime.Now.ToString("yyyyMMddHHmmss");
                            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                            request.Method = "GET";
                            request.KeepAlive = false;
                            request.ServicePoint.Expect100Continue = false; //加快载入速度
                            request.ContentType = "text/plain";
                            // GetResponse throws a WebException on an error status or network
                            // failure; the thread's catch logs it and leaves the UI untouched.
                            HttpWebResponse hwr = (HttpWebResponse)request.GetResponse();
                            string data;
                            using (System.IO.Stream stream = hwr.GetResponseStream())
                            {
                                if (stream == null)
                                {
                                    stream.Close();
                                    return;
                                }
                                // The body is always decoded as UTF-8, whatever charset the
                                // response declares.
                                Encoding encoding = Encoding.GetEncoding("utf-8");
                                StreamReader sr = new StreamReader(stream, encoding);
                                data = sr.ReadToEnd();
                                sr.Close();
                                stream.Close();
                            }

                            // UI elements may only be touched on the dispatcher thread.
                            // BeginInvoke queues the update without waiting and carries the
                            // downloaded text through the captured variable.
                            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, (System.Threading.ThreadStart)delegate()
                            {
                                try
                                {
                                    /*init stackPanel_class*/
                                    if (stackPanel_class.Children.Count == 0)
                                    {
                                        // Eight collapsed placeholder items are created only on
                                        // the first update; later refreshes reuse and overwrite
                                        // them.
                                        for (int i = 0; i < 8; i++)
                                        {
                                            ClassItem item = new ClassItem();
                                            item.text_className.Text = "";
                                            item.Tag = "";
                                            item.Margin = new Thickness(0, 10, 0, 0);
                                            item.Visibility = Visibility.Collapsed;
                                            stackPanel_class.Children.Add(item);
                                        }
                                    }

                                    /*update class*/
                                    if (data != null)
                                    {
                                        object json = JsonConvert.DeserializeObject(data);
                                        var items = json as JArray;
                                        if (items != null)
                                        {
                                            int i = 0;
                                            // Each element must be a JSON object, or the cast
                                            // throws and the catch logs it. Entries missing any of
                                            // the four keys are skipped without advancing i, so
                                            // later entries fill the slots in order.
                                            foreach (JObject item in items)
                                            {
                                                // The counter covers the first-class panel (i == 0)
                                                // plus list slots 1 to 6; returning here leaves the
                                                // delegate, so the collapse loop below does not run
                                                // in that case.
                                                if (i >= 7)
                                                {
                                                    return;
                                                }

                                                if (item["id"] != null && item["name"] != null && item["index"] != null && item["urlCourse"] != null)
                                                {
                                                    // A non-integer "index" makes int.Parse throw a
                                                    // FormatException, which ends this update through
                                                    // the catch.
                                                    int sortKey = int.Parse(item["index"].ToString());
                                                    String Id = item["id"].ToString().Trim();
                                                    String Name = item["name"].ToString().Trim();
                                                    String urlCourse = item["urlCourse"].ToString().Trim();
                                                    // Names containing an image tag keep only the text
                                                    // after the last '>', so "<img src='a'> Intro"
                                                    // becomes "Intro".
                                                    if (Name.Contains("<img"))
                                                    {
                                                        string[] splitClassNames = Name.Split(new char[] { '>' });

                                                        Name = splitClassNames[splitClassNames.Length - 1].Trim();
                                                    }

                                                    // The first valid entry fills the larger first-class
                                                    // panel. Each handler is removed before it is added
                                                    // again, so repeated refreshes never attach it
                                                    // twice; removing a handler that is not attached has
                                                    // no effect.
                                                    if (i == 0)
                                                    {
                                                        this.stackPanel_firstClass.Visibility = Visibility.Visible;
                                                        image_firstClass.Tag = urlCourse;
                                                        image_firstClass.PreviewMouseLeftButtonUp -= image_firstClass_PreviewMouseLeftButtonUp;
                                                        image_firstClass.PreviewMouseLeftButtonUp += image_firstClass_PreviewMouseLeftButtonUp;
               
                                                        text_firstClass.Text = Name;
                                                        text_firstClass.Tag = urlCourse;
                                                        text_firstClass.MouseLeftButtonUp -= text_MouseLeftButtonUp;
                                                        text_firstClass.MouseLeftButtonUp += text_MouseLeftButtonUp;
                                                    }
                                                    else
                                                    {
                                                        // A list entry at position i writes into
                                                        // stackPanel_class child i, starting from child 1.
                                                        var c = stackPanel_class.Children[i] as ClassItem;
                                                        c.text_className.Text = Name;
                                                        c.Tag = urlCourse;
                                                        c.Margin = new Thickness(0, 10, 0, 0);
                                                        c.Visibility = Visibility.Visible;
                                                    }
                                                    i++;
                                                }
                                            }

                                            // With 8 children and a 3-element array, children 7
                                            // down to 3 are collapsed and children 0 to 2 keep
                                            // their state; the bound comes from the raw array
                                            // length, skipped entries included.
                                            for (i = stackPanel_class.Children.Count - 1; i > items.Count - 1; i--)
                                            {
                                                this.stackPanel_class.Children[i].Visibility = Visibility.Collapsed;
                                            }
                                        }
                                    }

                                }
                                catch (Exception ex)
                                {
                                    Func.SystemLogger(Define.LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace);
                                }
                            });

                        }
                    }
                    catch (Exception ex)
                    {
                        Func.SystemLogger(Define.LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace);
                    }
                });

                Thread _thread1 = new Thread(ts);
                _thread1.SetApartmentState(ApartmentState.STA);
                _thread1.Start();
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Opens the course URL stored in the image's Tag, with "&amp;locale=" and the current
        /// locale appended.
        /// </summary>
        private void image_firstClass_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Image img = sender as Image;
                if (img != null && img.Tag != null)
                {
                    OpenLink(img.Tag.ToString() + "&locale=" + MainContent.url_locale);
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Opens the course URL stored in the text's Tag, with the locale appended the same way as
        /// for the image.
        /// </summary>
        private void text_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                TextBlock tb = sender as TextBlock;
                if (tb != null && tb.Tag != null)
                {
                    OpenLink(tb.Tag.ToString() + "&locale=" + MainContent.url_locale);
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Opens absolute http or https URLs with the shell's default handler; empty and non-web
        /// URLs are ignored silently. If the shell launch throws, the error is logged and the URL
        /// is tried again with iexplore.
        /// </summary>
        public void OpenLink(string url)
        {
            try
            {
                if (url != "" && IsWebUrl(url))
                {
                    Process.Start(new ProcessStartInfo(url));
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace);

                if (url != "" && IsWebUrl(url))
                {
                    System.Diagnostics.Process.Start("iexplore", url);
                }
            }
        }

        /// <summary>
        /// A URL is accepted only when it parses as absolute with an http or https scheme; relative
        /// paths and schemes such as file or mailto are rejected.
        /// </summary>
        private static bool IsWebUrl(string url)
        {
            Uri uri;
            return Uri.TryCreate(url, UriKind.Absolute, out uri)
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }

        /// <summary>
        /// The tile list's scrollbar is shown only while the pointer is over the scroll viewer, and
        /// hidden again when it leaves.
        /// </summary>
        private void ScrollViewer_MouseLeave(object sender, MouseEventArgs e)
        {
            scrollViewer_applist.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
        }

        private void ScrollViewer_MouseEnter(object sender, MouseEventArgs e)
        {
            scrollViewer_applist.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
        }
    }
}
