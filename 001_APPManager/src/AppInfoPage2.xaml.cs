/*
 * Shows the detail page for one app. When loaded, it clears its own fields and the three shared
 * detail panels. It then fetches JSON about the app from a URL template on a background thread and
 * fills the text boxes and panels through the dispatcher. The release or review block of that JSON
 * supplies the version, date, description, up to five screenshots and the update notes. Each
 * screenshot downloads on its own STA thread and arrives in appScreen_OnCompletedEvent, which
 * slots it into AppDetail1's strip by index, while SetUpdateInfo turns the notes into version
 * entries for AppDetail3.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Threading;
using System.Windows.Threading;
using System.Net;
using System.IO;
using System.Text;
using APPManager.Download;
using System.Windows.Media;
using System.Diagnostics;
using I4Framework;
using System.Windows.Controls.Primitives;
using Microsoft.Win32;
using Newtonsoft.Json;
using static APPManager.Common;

using Newtonsoft.Json.Linq;
namespace APPManager
{
    /// <summary>
    /// AppInfoPage2.xaml 的互動邏輯
    /// </summary>
    public partial class AppInfoPage2 : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Static handle to a page instance; nothing in this class assigns it, so whatever sets it
        /// lives elsewhere.
        /// </summary>
        public static AppInfoPage2 self;
        /// <summary>
        /// Key for the whole page: it fills the [APPID] placeholder in the info URL, selects the
        /// matching list item for install and execute, and filters late screenshot results.
        /// </summary>
        public string appId;
        public string appName;
        public string appVersion;
        public string appNewVersion;
        public string statusCode;
        public bool isReview;
        public UserControl BackContent ;
        /// <summary>
        /// Reassigned in appScreen_OnCompletedEvent from each screenshot that finishes, so after
        /// several downloads it holds whichever was decoded last.
        /// </summary>
        public System.Drawing.Image IconImage;
        public bool isInstalled;
        public string appInstallPath;
        public string exeFileName;
        public string appRemoveExe;
        public string appDIR;
        public string zipEncodeName;
        public Encoding appBinaryEncoding;
        public Frame BackFrame;
        public string timeStamp = "";
        public string cate = "";
        public bool isExternalApp = false;
        public string sid;
        private DownloadingApp downloadingWindow;

        /// <summary>
        /// Version label mapped to its formatted note lines, rebuilt on every SetUpdateInfo call;
        /// the first key becomes the headline entry and any others go into the expanded list.
        /// </summary>
        Dictionary<string,string> dict_updateInfo = new Dictionary<string, string>();
        /// <summary>
        /// Wires the tab labels, buttons and back image to their handlers, then creates the three
        /// detail panels once so that every page instance shares the same AppDetail1, AppDetail2
        /// and AppDetail3 objects.
        /// </summary>
        public AppInfoPage2()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(AppInfoPage2_Loaded);
            text_Tab1.MouseLeftButtonUp += new MouseButtonEventHandler(text_Tab_MouseLeftButtonUp);
            text_Tab2.MouseLeftButtonUp += new MouseButtonEventHandler(text_Tab_MouseLeftButtonUp);
            text_Tab3.MouseLeftButtonUp += new MouseButtonEventHandler(text_Tab_MouseLeftButtonUp);
            btn_install.Click += new RoutedEventHandler(btn_install_Click);
            btn_execute.Click += new RoutedEventHandler(btn_execute_Click);

            image_back.MouseLeftButtonUp += new MouseButtonEventHandler(image_back_MouseLeftButtonUp);

            // Each panel is created only when its static self is still null, so building a second
            // page reuses the panels and the content they already hold.
            if (AppDetail1.self == null)
            {
                AppDetail1.self = new AppDetail1();
            }
            if (AppDetail2.self == null)
            {
                AppDetail2.self = new AppDetail2();
            }
            if (AppDetail3.self == null)
            {
                AppDetail3.self = new AppDetail3();
            }
        }

        void image_back_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            MainContent.self.ShowPage(1, 1, "", "");
        }

        /// <summary>
        /// Install work is delegated to the first AppListItemSmall in MainContent whose appId
        /// matches; with no match the click does nothing, and exceptions are only logged.
        /// </summary>
        void btn_install_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                foreach (AppListItemSmall item in MainContent.list_appListItemSmall)
                {
                    if (item.appId == this.appId)
                    {
                        item.DoUpdate(false, false, false, true);
                        // Stops after the first match, so a duplicate appId further down the list
                        // is never updated.
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.INFO, this, new String[] { ex.Message + Environment.NewLine + ex.StackTrace });
            }
        }

        /// <summary>
        /// Launches the app by forwarding to the first matching AppListItemBig2 in
        /// MainContent.list_appListItemBig2; if none matches, nothing happens.
        /// </summary>
        void btn_execute_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                foreach (AppListItemBig2 item in MainContent.list_appListItemBig2)
                {
                    if (item.appId == this.appId)
                    {
                        item.ExecuteApp("", true, false, true);
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.INFO, this, new String[] { ex.Message + Environment.NewLine + ex.StackTrace });
            }
        }

        /// <summary>
        /// All three tab labels share this handler; their Tag carries "1", "2" or "3", and a label
        /// with no Tag is ignored.
        /// </summary>
        void text_Tab_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                TextBlock tb = sender as TextBlock;
                if (tb != null && tb.Tag != null)
                {
                    ChangeTab(tb.Tag.ToString());
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.INFO, this, new String[] { ex.Message + Environment.NewLine + ex.StackTrace });
            }
        }

        /// <summary>
        /// Exactly one indicator is made visible and the Context host is given the matching shared
        /// detail panel; any value other than "1" to "3" leaves both the indicators and the content
        /// unchanged.
        /// </summary>
        void ChangeTab(String tab)
        {
            switch (tab)
            {
                case "1":
                    {
                        image_indicator1.Visibility = Visibility.Visible;
                        image_indicator2.Visibility = Visibility.Hidden;
                        image_indicator3.Visibility = Visibility.Hidden;
                        this.Context.Content = AppDetail1.self;
                        break;
                    }
                case "2":
                    {
                        image_indicator1.Visibility = Visibility.Hidden;
                        image_indicator2.Visibility = Visibility.Visible;
                        image_indicator3.Visibility = Visibility.Hidden;
                        this.Context.Content = AppDetail2.self;
                        break;
                    }
                case "3":
                    {
                        image_indicator1.Visibility = Visibility.Hidden;
                        image_indicator2.Visibility = Visibility.Hidden;
                        image_indicator3.Visibility = Visibility.Visible;
                        this.Context.Content = AppDetail3.self;
                        break;
                    }
                default:
                    break;
            }
        }

        /// <summary>
        /// Blanks the header text boxes so that data from a previously shown app is not visible
        /// while the new request is pending.
        /// </summary>
        void ClearData()
        {
            text_company.Text = "";
            text_appName.Text = "";
            text_version.Text = "";
            text_date.Text = "";
            text_appid.Text = "";
        }

        /// <summary>
        /// Runs on every Loaded event, so showing the page again repeats the full reset and the
        /// fetch for the current appId.
        /// </summary>
        void AppInfoPage2_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                ClearData();
                AppDetail1.self.ClearData();
                AppDetail2.self.ClearData();
                AppDetail3.self.ClearData();

                text_appid.Text = appId;
                
                // Tab 1 is selected before any network call, so the description and screenshot
                // panel is the first one shown.
                ChangeTab("1");

                // When no AppInfoUrl value is stored, the page stays cleared and shows only the
                // appId.
                String AppInfoUrl = Func.GetAppGlobalPermanentData("AppInfoUrl", "", false);

                if (AppInfoUrl != "")
                {
                    // The culture is matched case-insensitively after ToLower: "zh-cht" maps to
                    // zh_tw, "zh-chs" maps to zh_cn, and any other culture falls back to en_us.
                    String lang = "en_us";

                    if (Prop.AppCulture.ToLower() == "zh-cht")
                    {
                        lang = "zh_tw";
                    }
                    else if (Prop.AppCulture.ToLower() == "zh-chs")
                    {
                        lang = "zh_cn";
                    }
                    // Both placeholders are replaced literally. For example, appId "A1" under
                    // culture "zh-CHT" puts A1 where [APPID] was and zh_tw where [LANG] was.
                    AppInfoUrl = AppInfoUrl.Replace("[APPID]", this.appId).Replace("[LANG]", lang);
                 

                    // The blocking GetResponse and ReadToEnd calls run on a separate thread so the
                    // UI stays responsive; failures there are caught and logged inside the thread,
                    // not by the outer try.
                    new Thread(delegate()
                    {
                        try
                        {
                            HttpWebRequest request = WebRequest.Create(AppInfoUrl) as HttpWebRequest;
                            request.Method = "GET";
                            request.KeepAlive = false;
                            request.ServicePoint.Expect100Continue = false;
                            request.ContentType = "text/plain";
                            HttpWebResponse response = request.GetResponse() as HttpWebResponse;
                            using (Stream receiveStream = response.GetResponseStream())
                            {
                                if (receiveStream == null)
                                {
                                    receiveStream.Close();
                                }
                                else
                                {
                                    // The body is decoded as UTF-8 no matter what charset the
                                    // response reports.
                                    Encoding encoding = Encoding.GetEncoding("utf-8");
                                    StreamReader streamReader = new StreamReader(receiveStream, encoding);
                                    String strResult = streamReader.ReadToEnd();
                                    streamReader.Close();
                                    receiveStream.Close();
                                    
                                    // This is a local captured by the dispatcher delegate and
                                    // passed to the screenshot downloads; it is distinct from the
                                    // isReview field.
                                    bool isReview = false;

                                    if (strResult != null)
                                    {
                                        // The payload must be a JSON object; if it is an array or
                                        // a scalar, the cast to JObject throws and the whole
                                        // update is logged and skipped.
                                        dynamic data = JsonConvert.DeserializeObject(strResult);
                                        JObject jobj = data;
                                        // Controls may be touched only on the dispatcher thread,
                                        // so every UI write from the parsed JSON is queued through
                                        // BeginInvoke at Background priority.
                                        this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new ThreadStart(delegate()
                                        {
                                            if (jobj["company"] != null)
                                            {
                                                text_company.Text = jobj["company"].ToString();
                                            }
                                            if (jobj["appname"] != null)
                                            {
                                                text_appName.Text = jobj["appname"].ToString();
                                            }
                                            
                                            if (jobj["highlights"] != null)
                                            {
                                                AppDetail2.self.text_highlight.Text = jobj["highlights"].ToString();
                                            }


                                            //取得Release Review
                                            JObject jobj_Release = null;
                                            // When MainContent.isReviewVersion is set, the
                                            // "review" block is preferred; if that block is
                                            // missing or not an object, the check below falls back
                                            // to "release" and clears the flag.
                                            if (MainContent.isReviewVersion)
                                            {
                                                jobj_Release = jobj["review"] as JObject;
                                                isReview = true;
                                            }
                                            else
                                            {
                                                jobj_Release = jobj["release"] as JObject;
                                                isReview = false;
                                            }
                                            if (jobj_Release == null)
                                            {
                                                jobj_Release = jobj["release"] as JObject;
                                                isReview = false;
                                            }

                                            // If neither block exists, only the company, name and
                                            // highlights are shown, and the version, date,
                                            // description, screenshots and notes stay blank.
                                            if (jobj_Release != null)
                                            {
                                                if (jobj_Release["version"] != null)
                                                {
                                                    text_version.Text = jobj_Release["version"].ToString();
                                                }
                                                if (jobj_Release["updatedAt"] != null)
                                                {
                                                    // Keeps only the text before the first space and
                                                    // turns hyphens into slashes, so a value shaped like
                                                    // "yyyy-MM-dd hh:mm" is displayed as "yyyy/MM/dd".
                                                    text_date.Text = jobj_Release["updatedAt"].ToString().Split(new char[] { ' ' })[0].Replace("-", "/");
                                                }
                                                if (jobj_Release["description"] != null)
                                                {
                                                    AppDetail1.self.text_description.Text = jobj_Release["description"].ToString();
                                                    AppDetail1.self.text_description_all.Text = jobj_Release["description"].ToString();
                                                }
                                                // Each of the five screenshot keys starts its own
                                                // download, tagged with index 0 to 4. The completion
                                                // handler uses that index to keep the images in key
                                                // order, whatever order the downloads finish in.
                                                if (jobj_Release["screenshot1"] != null)
                                                {
                                                    StartDownloadScreen(jobj_Release["screenshot1"].ToString(), isReview, 0);
                                                }
                                                if (jobj_Release["screenshot2"] != null)
                                                {
                                                    StartDownloadScreen(jobj_Release["screenshot2"].ToString(), isReview, 1);
                                                }
                                                if (jobj_Release["screenshot3"] != null)
                                                {
                                                    StartDownloadScreen(jobj_Release["screenshot3"].ToString(), isReview, 2);
                                                }
                                                if (jobj_Release["screenshot4"] != null)
                                                {
                                                    StartDownloadScreen(jobj_Release["screenshot4"].ToString(), isReview, 3);
                                                }
                                                if (jobj_Release["screenshot5"] != null)
                                                {
                                                    StartDownloadScreen(jobj_Release["screenshot5"].ToString(), isReview, 4);
                                                }
                                                // The update notes go through SetUpdateInfo on this
                                                // same dispatcher call, so they are built after the
                                                // header fields have been set.
                                                if (jobj_Release["update_info"] != null)
                                                {
                                                    SetUpdateInfo(jobj_Release["update_info"].ToString());
                                                }
                                            }
                                        }));
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Func.SystemLogger(Define.LogStatus.INFO, this, new String[] { ex.Message + System.Environment.NewLine + ex.StackTrace });
                        }
                    }).Start();
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.INFO, this, new String[] { ex.Message + System.Environment.NewLine + ex.StackTrace });
            }
        }

        /// <summary>
        /// Parses notes split on "\r\n" into blocks. A line starting with "version:" or "version："
        /// (ignoring case and padding) opens a new key, and each following non-empty line is
        /// appended to that key's text with a "&gt; " prefix.
        /// </summary>
        private void SetUpdateInfo(String msg)
        {
            try
            {
                // The dictionary is emptied first so notes from a previously shown app never mix
                // with the new ones.
                dict_updateInfo.Clear();

                if (msg != "")
                {
                    String[] str = { "\r\n" };
                    // Only "\r\n" acts as a separator; text using bare "\n" stays as one long
                    // line.
                    String[] lines = msg.Split(str, StringSplitOptions.None);

                    String Keykey = "";
                    String Values = "";
                    foreach (String line in lines)
                    {
                        try
                        {
                            if (line.Length == 0)
                            {
                                continue;
                            }

                            // Trimming before the prefix test lets an indented header still count
                            // as a version line.
                            if (line.Trim().ToLower().StartsWith("version:") || line.Trim().ToLower().StartsWith("version："))
                            {
                                // A new header first stores the block collected so far under the
                                // previous key, then resets both accumulators.
                                if (Keykey != "")
                                {
                                    dict_updateInfo[Keykey] = Values;
                                    Keykey = "";
                                    Values = "";
                                }
                                // Both header forms are exactly 8 characters long, so Substring(8)
                                // removes either one. For example, "Version: 1.2" gives key "1.2",
                                // and any "Update:" or "Update：" left in the key is replaced by a
                                // localized resource string.
                                Keykey = line.Trim().Substring(8).Trim().Replace("Update:", Func.GetResource("APPM.k2213", "Update: ").ToString().Trim()).Trim().Replace("Update：", Func.GetResource("APPM.k2213", "Update: ").ToString().Trim());
                            }
                            else
                            {
                                if (Values != "")
                                {
                                    Values += System.Environment.NewLine;
                                }
                                // Lines that already begin with ">" are kept as they are, so the
                                // prefix is never doubled.
                                Values += line.Trim().StartsWith(">") ? line.Trim() :  "> " + line.Trim();

                                // The comparison is by string value, so the current block is also
                                // stored whenever a line equals the final line. The store after
                                // the loop writes the same key again with the finished text.
                                if (lines.Last() == line)
                                {
                                    dict_updateInfo[Keykey] = Values;
                                }
                            }

                        }
                        catch (Exception ex)
                        {
                            // A line that fails to parse is logged together with the exception,
                            // and parsing continues with the next line.
                            Func.SystemLogger(Define.LogStatus.INFO, this, new String[]  {line});
                            Func.SystemLogger(Define.LogStatus.INFO, this, new String[] { ex.Message + Environment.NewLine + ex.StackTrace });
                        }

                    }

                    // Stores the last open block. For example, the input "Version: 1.2", "fixed",
                    // "Version: 1.1", "> old" produces the entries 1.2 → "> fixed" and 1.1 → ">
                    // old".
                    if (Keykey != "" || Values != "")
                    {
                        dict_updateInfo[Keykey] = Values;
                    }

                }

                // The show-all link appears only when there is more than one version, because a
                // single version is already fully shown in the headline entry.
                if (dict_updateInfo.Count > 1)
                {
                    AppDetail3.self.text_showAll.Visibility = Visibility.Visible;

                }

                if (dict_updateInfo.Count > 0)
                {
                    // Keys and Values of a Dictionary enumerate in matching order, so entry i of
                    // the two lists belongs to the same version.
                    List<string> lst_update_version = dict_updateInfo.Keys.Cast<string>().ToList<string>();
                    List<string> lst_update_versioninfo = dict_updateInfo.Values.Cast<string>().ToList<string>();

                    AppDetail3.self.versionUpdateInfo.text_version.Text = Func.GetResource("APPM.k2210", "Version: ").ToString() + lst_update_version[0];
                    AppDetail3.self.versionUpdateInfo.text_info.Text = lst_update_versioninfo[0];

                    // Starts at 1 because entry 0 fills the headline control. Each later version
                    // becomes a new VersionUpdateInfo with a 30-unit top gap in the expanded
                    // panel.
                    for (int i = 1; i < lst_update_version.Count; i++)
                    {
                        String s1 = lst_update_version[i];
                        String s2 = lst_update_versioninfo[i];

                        VersionUpdateInfo item = new VersionUpdateInfo();
                        item.text_version.Text = Func.GetResource("APPM.k2210", "Version: ").ToString() + s1;
                        item.text_info.Text = s2;
                        item.Margin = new Thickness(0, 30, 0, 0);
                        AppDetail3.self.stackPanel_all.Children.Add(item);
                    }
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.INFO, this, new String[] { ex.Message + System.Environment.NewLine + ex.StackTrace });
            }
        }

        //下載小圖。
        void StartDownloadScreen(String fileName, bool isReview, int index, bool showLoading = true)
        {
            if (fileName != "")
            {
                // The AppScreen is created, subscribed and run entirely on this thread, so both
                // completion events are raised from it and not from the UI thread.
                Thread t = new Thread(delegate()
                {
                    try
                    {
                        AppScreen appScreen = new AppScreen();
                        appScreen.index = index;
                        appScreen.OnCompletedEvent += new AppScreen.DownloadCompletedDelegate(appScreen_OnCompletedEvent);
                        appScreen.OnFailedEvent += new AppScreen.DownloadFailedDelegate(appScreen_OnFailedEvent);
                        appScreen.Download(this.appId, isReview, fileName);
                    }
                    catch (Exception ex)
                    {
                        Func.SystemLogger(Define.LogStatus.INFO, this, new String[] { ex.Message + System.Environment.NewLine + ex.StackTrace });
                    }
                });
                // SetApartmentState must be called before Start, otherwise it throws; here the
                // download thread runs as STA.
                t.SetApartmentState(ApartmentState.STA);
                t.Start();
            }
        }
        /// <summary>
        /// A failed download is only logged, and only when its EventArgs is an I4EventArgs; the
        /// screenshot panel is left as it is.
        /// </summary>
        void appScreen_OnFailedEvent(object sender, EventArgs e)
        {
            I4EventArgs evt = e as I4EventArgs;
            if (evt == null)
            {
                return;
            }
            Func.SystemLogger(Define.LogStatus.INFO, this, new String[] {evt.Data.ToString()});
        }
        /// <summary>
        /// The handler is invoked from the download thread, so the image work is queued to the
        /// dispatcher at ContextIdle priority, which runs after higher-priority UI work.
        /// </summary>
        void appScreen_OnCompletedEvent(object sender, EventArgs e)
        {
            this.Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new ThreadStart(delegate()
            {
                try
                {
                    AppScreen appScreen = sender as AppScreen;
                    if (appScreen == null)
                    {
                        return;
                    }

                    // A screenshot whose AppId differs from the current appId is dropped, so
                    // results for an app that is no longer shown do not land in the shared panel.
                    if (appScreen.AppId != this.appId)
                    {
                        return;
                    }
                    int index = appScreen.index;

                    this.IconImage = System.Drawing.Image.FromStream(appScreen.ImageMemStream);

                    Image img = new Image();
                    img.Source = Func.ImageFromBuffer(appScreen.ImageMemStream.GetBuffer());
                    // The Tag stores the screenshot index and is what the insertion loop below
                    // compares, so every child of the panel is expected to be an Image with a
                    // numeric Tag.
                    img.Tag = index;

                    Boolean isInserted = false;

                    // Inserts before the first existing image with a larger index. The loop does
                    // not break, so later matches hit the Contains check instead. For example,
                    // with 0 and 2 shown, a new 1 goes in at position 1, giving 0,1,2.
                    foreach (Image v in AppDetail1.self.stackPanel_screenShot.Children.Cast<Image>().ToList<Image>())
                    {
                        int c = int.Parse(v.Tag.ToString());
                        if (index < c)
                        {
                            int target_index = AppDetail1.self.stackPanel_screenShot.Children.IndexOf(v);
                            if (!AppDetail1.self.stackPanel_screenShot.Children.Contains(img))
                            {
                                AppDetail1.self.stackPanel_screenShot.Children.Insert(target_index, img);
                            }
                            isInserted = true;

                        }
                    }
                    // No larger index was found, so the image belongs at the end.
                    if (!isInserted)
                    {
                        AppDetail1.self.stackPanel_screenShot.Children.Add(img);
                    }

                    // Margins are reapplied to every image after each insert: all images get a
                    // right gap of 20 except the last, which gets none, and every image gets a
                    // bottom gap of 8.
                    for (int i = 0; i < AppDetail1.self.stackPanel_screenShot.Children.Count; i++)
                    {
                        Image o = AppDetail1.self.stackPanel_screenShot.Children[i] as Image;
                        if (i == AppDetail1.self.stackPanel_screenShot.Children.Count - 1)
                        {
                            o.Margin = new Thickness(0, 0, 0, 8);
                        }
                        else
                        {
                            o.Margin = new Thickness(0, 0, 20, 8);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Func.SystemLogger(Define.LogStatus.INFO, this, new String[] { ex.Message + System.Environment.NewLine + ex.StackTrace });
                }
            }));
        }

    }
}
