// MainContent's constructor, state and the helper methods its other partial files call but no file
// declared. Written for the build from those callers: each value comes from where the code sets or
// reads it (settings and permanent data through the shell's Func), each body from what its callers
// expect.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using APPManager.Download;
using APPManager.SystemManager;
using I4Framework;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using TCMemberLoginAPILib;
using TCQuoteAccountAPILib;
using TCQuoteAdvAPILib;
using TCTradeAccountAPILib;
using TCTradeAdvAPILib;
using static I4Framework.Define;
using Button = System.Windows.Controls.Button;
using Timer = System.Threading.Timer;

namespace APPManager
{
    public partial class MainContent : UserControl
    {
        /// <summary>The one MainContent the shell creates; the static code reaches the view through it.</summary>
        public static MainContent self;

        #region services of the platform core
        /// <summary>
        /// The member service object is created and its three events are wired in the constructor.
        /// The other four service fields are not assigned in this file.
        /// </summary>
        public static MemberLoginAPI memberAPI;
        public static TradeAccountAPI TradeAccountAPI;
        public static QuoteAccountAPI QuoteAccountAPI;
        public static TradeAdvAPI TradeAdvAPI;
        public static QuoteAdvAPI QuoteAdvAPI;
        public static bool memberAPIConnected = false;
        public static bool SYSTEM_STATUS_LOGINOK = false;
        public static int TCoreLoginTime = 0;
        public static int TCore_ReConnect_count = 0;
        public static DateTime loginTimeStart = DateTime.Now;
        public static DateTime loginTimeEnd = DateTime.Now;
        /// <summary>The last ConnectTCore result; -3 means the core was unavailable.</summary>
        public static int windowSate = 0;
        public static bool showManager = true;
        public static Process tcore_process;
        /// <summary>Service keys of the member's paid services, comma separated (empty: none).</summary>
        public static string AppServiceKeyList = "";
        public static string MultiChartsDLLPermission = "";
        /// <summary>
        /// "0"/"1" strings, not booleans, matching how the shell's settings store them.
        /// </summary>
        public static string RememberID = "0";
        public static string RememberPassword = "0";
        public static string AutoLogin = "0";
        public static string login_id = "";
        public static bool islogined = false;
        /// <summary>
        /// Either "Production" or "SIM", set by CheckSessionType. LoadProperties appends "_SIM" to
        /// the registry key when SIM, so CheckSessionType must run first for the MC folders to
        /// match the session.
        /// </summary>
        public static string SessionType = "Production";
        public static List<TradingAccount> list_trading_account = new List<TradingAccount>();
        #endregion

        #region settings (LoadProperties)
        /// <summary>
        /// Selects the page set CreatePages builds: "1" and "2" are the newer layouts; any other
        /// value gives the classic AppList page.
        /// </summary>
        public static string NewAppManager = "0";
        public static string MainWindowPostfix = "";
        public static string AppExtendedResources = "";
        public static string ShowApps = "1";
        public static string AppCategoryOrder = "";
        public static string UpdateBeta = "0";
        public static string UseRunKey = "0";
        public static bool isReviewVersion = false;
        /// <summary>
        /// Tiles per page. A non-number or a value of 0 or less falls back to 8 in LoadProperties.
        /// </summary>
        public static int AppsPerPage = 8;
        public static string ServerURL = "";
        public static string AppStore_URL = "";
        public static string url_locale = "en_us";
        public static string region = "0";
        public static string AppRegions = "0";
        /// <summary>
        /// Always ends with a backslash, so callers append "&lt;appId&gt;\\AppInfo.xml" directly.
        /// </summary>
        public static string AppFilesPath = "";
        public static string appPath = "";
        public static string ExternalPath = "";
        public static string AppTagsPath = "";
        public static string controllerPath = "";
        public static string AppManagerExeName = "";
        public static string CEFVersion = "";
        public static bool CEFInitResult = false;
        public static bool IsInRole_Administrator = false;
        public static string mc_root32 = "";
        public static string mc_root64 = "";
        public static string mc_exe32 = "MultiCharts.exe";
        public static string mc_exe64 = "MultiCharts64.exe";
        public static string mc_zip_pwd = "";
        /// <summary>
        /// Milliseconds. A non-numeric setting parses to 0 and is kept as 0.
        /// </summary>
        public static int SystemTrayMessageTimeout = 10000;
        /// <summary>
        /// Parsed with the invariant culture, so "1024.5" reads the same on any locale. A failed
        /// parse leaves 0.
        /// </summary>
        public static double WebBrowserWindowWidth = 1024;
        public static double WebBrowserWindowHeight = 768;
        public static string tick_download_file_path = "";
        #endregion

        #region command-line login (I4EventInitialize)
        public static bool extern_login = false;
        public static string extern_id = "";
        public static string extern_pwd = "";
        public static string extern_broker = "";
        public static string extern_account = "";
        public static string extern_args = "";
        /// <summary>
        /// Set by LoadProperties when the manager is started as "run &lt;appId&gt;". appid_shortcut
        /// then holds that id.
        /// </summary>
        public static bool runAppFromShortcut = false;
        public static string appid_shortcut = "";
        #endregion

        #region apps
        /// <summary>
        /// App ids without duplicates, read from favorite_apps.txt. CheckFavoriteApps prunes ids
        /// that no tile shows.
        /// </summary>
        public static List<string> FavoriteApps = new List<string>();
        /// <summary>
        /// The tiles' order as app ids, saved and read as one comma-separated permanent value.
        /// </summary>
        public static List<string> AppItemOrder = new List<string>();
        public static List<string> update_queue = new List<string>();
        public static Hashtable alertAppid = new Hashtable();
        public static Hashtable hash_cate_des = new Hashtable();
        public static Hashtable hash_controllerVersion = new Hashtable();
        public static Hashtable hash_pid_uid = new Hashtable();
        public static Hashtable hash_ranas_app = new Hashtable();
        /// <summary>
        /// appId to its layout_appid entry of the layout last loaded. Layouts.Load clears it and
        /// refills it before starting the apps.
        /// </summary>
        public static Hashtable hash_layout_appid = new Hashtable();
        public Hashtable hash_update_app = new Hashtable();
        public Hashtable hash_waitToExec_app = new Hashtable();
        /// <summary>
        /// The four tile lists. SaveAppItemOrder reads the big ones and CheckFavoriteApps reads all
        /// four.
        /// </summary>
        public static List<AppListItemBig> list_appListItemBig = new List<AppListItemBig>();
        public static List<AppListItemBig2> list_appListItemBig2 = new List<AppListItemBig2>();
        public static List<AppListItemSmall> list_appListItemSmall = new List<AppListItemSmall>();
        public static List<AppListItemSmall2> list_appListItemSmall2 = new List<AppListItemSmall2>();
        public static List<string> list_controller = new List<string>();
        public static List<string> list_keepAliveAppID = new List<string>();
        public static Dictionary<string, string> manager_update_info = new Dictionary<string, string>();
        public static Dictionary<string, string> manager_update_ver = new Dictionary<string, string>();
        public static string json_appIdList = "";
        public static Dictionary<string, JArray> rootdict = new Dictionary<string, JArray>();
        public static bool isCategoryLoaded = false;
        public static bool isFirstLoad = true;
        public static bool m_hasLoadedAppId = false;
        public static bool isFirstTimeLoadDefalutAppLayout = true;
        public static bool needLoadDefaultLayout = false;
        public static bool alreadyCheckUpdate = false;
        /// <summary>Signalled when the app list update has finished.</summary>
        public static ManualResetEvent Done = new ManualResetEvent(true);
        public int UpdateConfirmDialogCount = 0;
        public static int error_flag = 0;
        #endregion

        #region trade accounts
        public static List<string> list_autoCheckSettlement_account = new List<string>();
        public static List<string> list_broker_acc_remember_pwd = new List<string>();
        public static List<string> list_do_not_show_margin_center_url = new List<string>();
        #endregion

        #region timers
        public Timer updateTimer;
        public Timer appIdListTimer;
        /// <summary>
        /// Update check period: 60 * 60 * 1000 = 3,600,000 ms, one hour.
        /// </summary>
        public int timerStartTime = 60 * 60 * 1000;
        /// <summary>
        /// App id list refresh period: 30 * 60 * 1000 = 1,800,000 ms, thirty minutes.
        /// </summary>
        public int appIdListTimerStartTime = 30 * 60 * 1000;
        public static Timer autoUpdateTimer;
        public Timer sysTrayTimer;
        /// <summary>
        /// Its parity picks which icon the blinking tray shows on each tick.
        /// </summary>
        static int sysTrayBlinkCount = 0;
        #endregion

        #region pages and windows
        public static AppList page1;
        public static AppList2 page1_2;
        public static AppList3 page1_3;
        public static AppManagement2 page2_2;
        public static TradeAccount page3;
        public static SystemSettingPage page3_2;
        public static QuoteAccountEX page4;
        public static Setting page5;
        public static Help page6;
        /// <summary>The language page; no such page is in the project, so it stays empty.</summary>
        public static UserControl page7;
        /// <summary>The plug-in settings page: AddSystemSetting adds a tab per controller.</summary>
        public static Setting page8;
        public static AppManagement page9;
        public static TradeAccountGroup page10;
        public static WorkSpace page11;

        public static AppStoreWindow appStoreWin;
        public static ConnectionWindow connWin;
        public static QuoteAccountWindow quoteWin;
        public static SettingWindow settingWin;
        public static RiskSettingWindow riskWin;
        public static MCgoSettingWindow mcgoWin;
        public static HelpWindow helpWin;
        public static PriceDisplayWindow priceWin;
        public static TeachWindow teachWin;
        public static AnnouncementWindow announceWin;
        public static TradeAccountGroupWindow tradeAccountGroupWin;
        public static SystemManager.MainWindow systemManager;
        public static DialogWindow startWin;
        public static Window loginWin;
        public static Window WebWin;
        public static DialogWindow_ChangePassword firstNeedChange_win;
        public static Window systemMessageLogWindow;
        public static SystemMessageLogViewer systemMessageLogViewer;
        public static Popup notifyWin;
        public static SystemTrayMessageBoxContainer messageBoxContainer;
        public static System.Windows.Forms.NotifyIcon m_notifyIcon;
        public static System.Windows.Forms.ToolStripMenuItem loginMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        public static MediaPlayer mediaPlayer = new MediaPlayer();
        /// <summary>Elements of the shell's main window that UserControl_Loaded looks up.</summary>
        Button btn_back;
        Button btn_unlock;
        PasswordBox passwordBox_unlock;
        bool isLoaded = false;
        public static bool isFirstTimeHideWindow = true;
        /// <summary>
        /// The constructor and LoadProperties can run in either order. Each one calls CreatePages
        /// once the other has happened, and pagesCreated makes the second call a no-op.
        /// </summary>
        static bool pagesCreated = false;
        static bool propertiesLoaded = false;
        #endregion

        #region screen
        public static double workingArea_left = 0;
        public static double workingArea_top = 0;
        /// <summary>
        /// Defaults to the primary screen. GetAllWorkingArea widens the four values to the whole
        /// virtual screen.
        /// </summary>
        public static double workingArea_right = SystemParameters.PrimaryScreenWidth;
        public static double workingArea_bottom = SystemParameters.PrimaryScreenHeight;
        #endregion

        /// <summary>
        /// Win32 call that synthesizes a key press or release for the given virtual-key code.
        /// </summary>
        [DllImport("user32.dll")]
        static extern void keybd_event(byte bVk, byte bScan, uint dwFlags, int dwExtraInfo);

        /// <summary>
        /// Win32 call that sets a window's show state and its restored position and size.
        /// </summary>
        [DllImport("user32.dll")]
        static extern bool SetWindowPlacement(IntPtr hWnd, [In] ref WINDOWPLACEMENT lpwndpl);

        public MainContent()
        {
            InitializeComponent();
            // self is set right after the XAML parts exist, so static code and LoadProperties can
            // reach this instance.
            self = this;

            // The skin styles the part casts straight to Style (Styles.xaml), where the shell's skin lacks them.
            ResourceDictionary styles = new ResourceDictionary { Source = new Uri("pack://application:,,,/APPManager;component/Styles.xaml") };
            // Only keys the application cannot already resolve are copied in, so the shell's own
            // skin wins wherever both define a style.
            foreach (object key in styles.Keys)
                if (Application.Current != null && Application.Current.TryFindResource(key) == null)
                    Application.Current.Resources[key] = styles[key];

            // The member service: login, topics and the commands of the platform core.
            memberAPI = new MemberLoginAPI();
            memberAPI.OnCommandMsg += memberAPI_OnCommandMsg;
            memberAPI.OnMemberStatus += memberAPI_OnMemberStatus;
            memberAPI.OnTopicData += memberAPI_OnTopicData;

            try
            {
                // A failed identity lookup counts as not administrator.
                IsInRole_Administrator = new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator);
            }
            catch (Exception)
            {
                IsInRole_Administrator = false;
            }

            // Tray pop-up messages.
            messageBoxContainer = new SystemTrayMessageBoxContainer();
            // Pinned 320 px left of and 400 px above the bottom-right corner of the primary work
            // area. With a 1920×1040 work area the top-left lands at (1600, 640).
            notifyWin = new Popup
            {
                Child = messageBoxContainer,
                Placement = PlacementMode.AbsolutePoint,
                HorizontalOffset = SystemParameters.WorkArea.Right - 320,
                VerticalOffset = SystemParameters.WorkArea.Bottom - 400,
                AllowsTransparency = true,
            };

            startWin = new DialogWindow(6, false, "", "", false);
            image_systemMessage.Source = Func.GetImageFromFile(this, Prop.AppDictionariesRPath + "Images/systemtray_log.png", System.Drawing.Imaging.ImageFormat.Png, true);

            // The tray icon and its menu.
            m_notifyIcon = new System.Windows.Forms.NotifyIcon();
            try
            {
                // Without the file the tray icon keeps no icon. A broken file is logged, not
                // thrown.
                string icon = Prop.AppDictionariesAPath + "Images\\AppLogo_g.ico";
                if (File.Exists(icon))
                    m_notifyIcon.Icon = new System.Drawing.Icon(icon);
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
            m_notifyIcon.Text = Func.GetResource("App.Name", "APP Manager").ToString();
            m_notifyIcon.MouseClick += m_notifyIcon_MouseClick;
            m_notifyIcon.MouseDoubleClick += m_notifyIcon_MouseDoubleClick;

            SystemEvents.SessionEnding += SystemEvents_SessionEnding;

            // When settings were read before this instance existed, the pages are built now;
            // otherwise LoadProperties builds them later.
            if (propertiesLoaded)
                CreatePages();
        }

        /// <summary>Creates the tray menu (it reads ShowApps), the pages and the windows that host
        /// them once, after the settings are read.</summary>
        void CreatePages()
        {
            // Guard so the pages are built once, whichever of the constructor or LoadProperties
            // gets here second.
            if (pagesCreated)
                return;
            pagesCreated = true;
            // The tray menu has its own try, so a failure there still lets the pages below be
            // created.
            try
            {
                CreateSystemTrayMenu2();
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
            try
            {
                page3 = new TradeAccount();
                // The older four-tab system manager window (hidden until shown); made after page3
                // and before page6 so that TradeAccount.self and Help.self stay the pages shown here.
                systemManager = new SystemManager.MainWindow();
                page4 = new QuoteAccountEX();
                page5 = new Setting();
                page6 = new Help();
                page8 = new Setting();
                AddSystemSetting();
                page9 = new AppManagement();
                page10 = new TradeAccountGroup();
                page11 = new WorkSpace();
                // "1" builds AppList2; "2" builds AppList3 plus the app store window and shows its
                // menu item; any other value builds the classic AppList. Only one of page1,
                // page1_2 and page1_3 is set.
                if (NewAppManager == "1")
                {
                    page1_2 = new AppList2();
                    page2_2 = new AppManagement2();
                    page3_2 = new SystemSettingPage();
                }
                else if (NewAppManager == "2")
                {
                    page1_3 = new AppList3();
                    page2_2 = new AppManagement2();
                    page3_2 = new SystemSettingPage();
                    appStoreWin = new AppStoreWindow();
                    menuItem_appStore.Visibility = Visibility.Visible;
                }
                else
                {
                    page1 = new AppList();
                }
                connWin = new ConnectionWindow();

                // The page menu of the newer layouts replaces the classic page buttons.
                if (NewAppManager == "1" || NewAppManager == "2")
                    pageButtons.Visibility = Visibility.Collapsed;
                if (NewAppManager == "1")
                    menuBarHost.Content = new MenuBar();
                else if (NewAppManager == "2")
                    menuBarHost.Content = new MenuBar2();
                // Layout "2" has no LayoutSetting, so LayoutSetting.self stays null there.
                if (NewAppManager != "2")
                    LayoutSetting.self = new LayoutSetting();
                if (NewAppManager == "1" || NewAppManager == "2")
                    userInfoHost.Content = new UserInfo();
                // The status bar exists only for the MainWindowPostfix "4" layout.
                if (MainWindowPostfix == "4")
                    statusBarHost.Content = new StatusBar();
            }
            catch (Exception ex)
            {
                // An exception stops the remaining page creation. Pages made before it stay
                // assigned and the later ones stay null.
                Func.SystemLogger(LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>The region the member's app list is asked for (the first of REGIONS).</summary>
        static void GetRegion()
        {
            string regions = Func.GetAppGlobalPermanentData("REGIONS", "0", false).ToString();
            // Takes the first comma-separated entry: "3,5" gives "3". An empty string or ",5"
            // yields "" and falls back to "0".
            region = regions.Split(',')[0].Trim();
            if (region == "")
                region = "0";
        }

        /// <summary>Reads the app manager's settings from the shell's common properties and global
        /// permanent data, and its own lists from the files it writes.</summary>
        static void LoadProperties()
        {
            try
            {
                // Layout and display choices come from common properties, server and account data
                // from global permanent data.
                NewAppManager = Func.GetAppCommonProperty("NewAppManager", "0").ToString();
                MainWindowPostfix = Func.GetAppCommonProperty("MainWindowPostfix", "").ToString();
                AppExtendedResources = Func.GetAppCommonProperty("AppExtendedResources", "").ToString();
                ShowApps = Func.GetAppCommonProperty("ShowApps", "1").ToString();
                UpdateBeta = Func.GetAppCommonProperty("UpdateBeta", "0").ToString();
                AppCategoryOrder = Func.GetAppGlobalPermanentData("AppCategoryOrder", "", false);
                UseRunKey = Func.GetAppGlobalPermanentData("UseRunKey", "0", false);
                isReviewVersion = Func.GetAppGlobalPermanentData("UpdateReview", "0", false) == "1";
                // A failed TryParse writes 0 to the field. The next line then turns 0 into 8.
                int.TryParse(Func.GetAppCommonProperty("AppsPerPage", "8").ToString(), out AppsPerPage);
                if (AppsPerPage <= 0) AppsPerPage = 8;
                int.TryParse(Func.GetAppCommonProperty("SystemTrayMessageTimeout", "10000").ToString(), out SystemTrayMessageTimeout);
                double.TryParse(Func.GetAppCommonProperty("WebBrowserWindowWidth", "1024").ToString(), NumberStyles.Any, CultureInfo.InvariantCulture, out WebBrowserWindowWidth);
                double.TryParse(Func.GetAppCommonProperty("WebBrowserWindowHeight", "768").ToString(), NumberStyles.Any, CultureInfo.InvariantCulture, out WebBrowserWindowHeight);

                ServerURL = Func.GetAppGlobalPermanentData("AppManagerServer", "", false);
                // A trailing slash is added so that relative names such as "servlet" append
                // cleanly. An empty value stays empty.
                if (ServerURL != "" && !ServerURL.EndsWith("/"))
                    ServerURL += "/";
                AppStore_URL = ServerURL;
                string culture = (Prop.AppCulture ?? "").ToLower();
                // Maps "zh-CHT" to zh_tw and "zh-CHS" to zh_cn, comparing in lower case. Every
                // other culture, and a null one, gives en_us.
                url_locale = culture == "zh-cht" ? "zh_tw" : culture == "zh-chs" ? "zh_cn" : "en_us";
                AppRegions = Func.GetAppGlobalPermanentData("REGIONS", "0", false);

                AppFilesPath = Prop.AppRootPath + "AppFiles\\";
                // The app catalogue lists this folder's subfolders; on a fresh machine it is made here.
                Directory.CreateDirectory(AppFilesPath);
                appPath = AppFilesPath;
                ExternalPath = Prop.AppRootPath + "External\\";
                AppTagsPath = Prop.AppRootPath + "AppTags\\";
                controllerPath = Prop.AppRootPath + "Controller\\";
                // The file name of the running executable, taken from the first command-line
                // element.
                AppManagerExeName = Path.GetFileName(Environment.GetCommandLineArgs()[0]);
                // An app's desktop shortcut starts the manager with "run <appId>" (AppList's
                // ShellLink); that app runs once the member has logged in.
                string[] args = Prop.CommandLineArguments ?? new string[0];
                // Arguments "run" "APP01" set runAppFromShortcut and appid_shortcut = "APP01".
                // "run" alone, or an empty second word, sets nothing.
                if (args.Length >= 2 && args[0] == "run" && args[1] != "")
                {
                    runAppFromShortcut = true;
                    appid_shortcut = args[1];
                }
                mc_zip_pwd = Func.GetAppGlobalPermanentData("MCZipPassword", "", false);

                // The MC folders sit beside the registered platform-core executable, as in
                // RegisterMCComponents.
                string tcore_key = Func.GetAppGlobalPermanentData("TCSystemName", "", false);
                // Reads SessionType, so the simulation session looks up its own registry key.
                if (SessionType == "SIM")
                    tcore_key += "_SIM";
                object o = null;
                // Registry.GetValue gives null when the key is absent and the "" default when the
                // value is missing. Exceptions are swallowed, so any failure leaves the MC roots
                // empty.
                try { o = Registry.GetValue(@"HKEY_LOCAL_MACHINE\Software\JALRELOR\" + tcore_key, "TCore", ""); }
                catch (Exception) { }
                string tcore_path = o == null ? "" : o.ToString();
                if (tcore_path != "")
                {
                    // The MC roots are two subfolders of the core executable's directory, each
                    // ending with a backslash.
                    string dir = Path.GetDirectoryName(tcore_path);
                    mc_root32 = dir + "\\MultiCharts\\";
                    mc_root64 = dir + "\\MultiCharts64\\";
                }

                // Favourites: "appId;appName,appId;appName" as the tiles write it.
                FavoriteApps.Clear();
                string favoritePath = Prop.AppGlobalRootPath + "favorite_apps.txt";
                if (File.Exists(favoritePath))
                {
                    // "A1;Chart,B2;Quote,A1;Chart" yields A1 and B2. An entry without ';' is taken
                    // whole, and blanks and repeats are skipped.
                    foreach (string entry in File.ReadAllText(favoritePath).Trim().Split(','))
                    {
                        string id = entry.Split(';')[0].Trim();
                        if (id != "" && !FavoriteApps.Contains(id))
                            FavoriteApps.Add(id);
                    }
                }

                // "a,,b" becomes [a, b]; an empty value gives an empty list.
                AppItemOrder = Func.GetAppGlobalPermanentData("AppItemOrder", "", false).Split(',').Where(s => s != "").ToList();
                // The accounts whose statement is checked at login, as the account pages save them.
                string settlementPath = Prop.AppUsersRootPath + "DontShowSettlementMsg.txt";
                // Blank lines are dropped. A missing file gives an empty list.
                list_autoCheckSettlement_account = File.Exists(settlementPath)
                    ? File.ReadAllLines(settlementPath).Where(s => s.Trim() != "").ToList()
                    : new List<string>();
                ReadTradeAccountRememberPwd();

                // Marks the settings as read, then builds the pages if the constructor has already
                // run.
                propertiesLoaded = true;
                if (self != null)
                    self.CreatePages();
            }
            catch (Exception ex)
            {
                // An exception ends reading at that step: earlier fields keep their new values,
                // later ones their defaults. propertiesLoaded stays false, so neither path builds
                // the pages.
                Func.SystemLogger(LogStatus.ERROR, null, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>The session (production or simulation) this start is for: the "SIM" command-line
        /// word or the SessionType setting.</summary>
        static void CheckSessionType()
        {
            string type = Func.GetAppCommonProperty("SessionType", "Production").ToString();
            // A "SIM" word anywhere on the command line, in any case, overrides the setting.
            if (Environment.GetCommandLineArgs().Any(a => a.Equals("SIM", StringComparison.OrdinalIgnoreCase)))
                type = "SIM";
            // Only the exact setting "SIM" selects simulation; every other value becomes
            // "Production".
            SessionType = type == "SIM" ? "SIM" : "Production";
            Func.SystemLogger(LogStatus.LOGDEBUG, null, "[CheckSessionType] SessionType = " + SessionType);
        }

        /// <summary>The redirect address for url: ReDirUrl with the member id and the target URL-encoded.</summary>
        string GetUrl(string url)
        {
            string redirectUrl = Func.GetAppGlobalPermanentData("ReDirUrl", "", false);
            if (redirectUrl == "")
                return url;
            // With ReDirUrl "...?id=[ID]&to=[URL]", member "u1" and target "a b/c", the result
            // ends in "id=u1&to=a%20b%2Fc". EscapeDataString encodes '/' and ':' as well.
            return redirectUrl.Replace("[ID]", Uri.EscapeDataString(login_id)).Replace("[URL]", Uri.EscapeDataString(url));
        }

        /// <summary>Greys (true) or restores (false) the shell's main window while a modal dialog is up.</summary>
        public static void GrayWindow(bool gray)
        {
            try
            {
                // Prefers the shell's registered main window over the application's. With neither,
                // nothing happens.
                Window main = Prop.MainWindow ?? Application.Current?.MainWindow;
                if (main == null)
                    return;
                // Uses the shell's overlay border when it has one; otherwise the window is dimmed
                // to 60% opacity and restored to 100%.
                Border disable = main.FindName("DisableWindowBorder") as Border;
                if (disable != null)
                    disable.Visibility = gray ? Visibility.Visible : Visibility.Collapsed;
                else
                    main.Opacity = gray ? 0.6 : 1.0;
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.ERROR, null, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>Writes the MC DLL permission the member service granted where the MC
        /// plug-in reads it.</summary>
        static void DLLPermissionPatch()
        {
            try
            {
                // Overwrites the file in each MC root that exists. Empty roots, from a failed
                // registry lookup, write nothing.
                foreach (string root in new[] { mc_root32, mc_root64 })
                    if (root != "" && Directory.Exists(root))
                        File.WriteAllText(root + "DLLPermission.txt", MultiChartsDLLPermission);
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.ERROR, null, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>Starts an installed app (one that was waiting for the login) through ExecuteApp.</summary>
        void ExecRunAsApp(string appId, string exec_param, bool askUpdate)
        {
            string appInfoPath = AppFilesPath + appId + "\\AppInfo.xml";
            I4Framework.Serializable.Property<string, string> map = AppInfo.GetAppInfoMap(appInfoPath, this, true);
            if (map == null)
            {
                Func.SystemLogger(LogStatus.ERROR, this, "[ExecRunAsApp] no AppInfo.xml for " + appId);
                return;
            }
            // Optional AppInfo keys get defaults: the name falls back to the app id, CATE and
            // TIMESTAMP to "" and FORCE to "0".
            string name = map.ContainsKey("APPNAME") ? map["APPNAME"] : appId;
            ExecuteApp(map["FULLEXENAME"], appId, map.ContainsKey("CATE") ? map["CATE"] : "", map.ContainsKey("TIMESTAMP") ? map["TIMESTAMP"] : "",
                name, false, map.ContainsKey("FORCE") ? map["FORCE"] : "0", askUpdate, null, null, "", exec_param);
        }

        /// <summary>Records the running apps (for RestoreOpenApps at the next start) and kills them.</summary>
        static void KillAndSaveAllRunningApps()
        {
            try
            {
                List<string> running = new List<string>();
                // Processes whose MainModule cannot be read throw and are skipped. Only
                // executables under AppFilesPath, compared case-insensitively, are recorded.
                foreach (Process p in Process.GetProcesses())
                {
                    try
                    {
                        string exe = p.MainModule.FileName;
                        if (AppFilesPath != "" && exe.StartsWith(AppFilesPath, StringComparison.OrdinalIgnoreCase))
                            running.Add(exe);
                    }
                    catch (Exception) { }
                }
                // The list of full executable paths is written before the kill, one path per line,
                // overwriting the last list.
                File.WriteAllLines(Prop.AppUsersRootPath + "open_apps.txt", running);
                KillProcess("Apps", false, true);
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.ERROR, null, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>Saves the app tiles' order of the layout in use as comma-separated app ids.</summary>
        public static void SaveAppItemOrder()
        {
            // Layout "2" takes the order of its Big2 tiles, any other layout that of the Big
            // tiles.
            AppItemOrder = NewAppManager == "2"
                ? list_appListItemBig2.Select(i => i.appId).ToList()
                : list_appListItemBig.Select(i => i.appId).ToList();
            // Tiles A, B, C are stored as "A,B,C", the form LoadProperties splits back into
            // AppItemOrder.
            Func.SetAppGlobalPermanentData("AppItemOrder", string.Join(",", AppItemOrder));
        }

        /// <summary>Copies update.xml to update.xml.bak before it is read and rewritten.</summary>
        public static void BackUpdateXml(string path)
        {
            try
            {
                // Overwrites an older backup. A missing source or another failure is only logged.
                File.Copy(path, path + ".bak", true);
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.ERROR, null, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>Puts the last backup of update.xml back.</summary>
        public static void RestoreUpdateXml()
        {
            try
            {
                string path = Prop.AppRootPath + "update.xml";
                // Without a backup, update.xml is left as it is.
                if (File.Exists(path + ".bak"))
                    File.Copy(path + ".bak", path, true);
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.ERROR, null, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>Reports an install or launch of appId to the app server (XPL), which counts installs.</summary>
        public void UpdateXPL(string appId)
        {
            try
            {
                // No server configured means nothing is reported.
                if (ServerURL == "")
                    return;
                WebRequestHelper webReq = new WebRequestHelper(ServerURL, "servlet", "00servlet");
                // Sent as one compact JSON line, e.g.
                // {"ACTION":"XPL","APPID":"A1","USER":"u1","REGIONS":"0"}. The empty callback
                // discards the reply.
                JObject req = new JObject { ["ACTION"] = "XPL", ["APPID"] = appId, ["USER"] = login_id, ["REGIONS"] = AppRegions };
                webReq.Servlet(req.ToString(Newtonsoft.Json.Formatting.None), "XPL", (WebRequestHelper.ResponseDelegate)(r => { }), false);
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>Makes the tray icon blink (update available) every periodTime ms after dueTime.</summary>
        void SetSystemTrayTimer(int dueTime, int periodTime)
        {
            // Disposes the previous timer so only one blink runs at a time.
            if (sysTrayTimer != null)
                sysTrayTimer.Dispose();
            sysTrayBlinkCount = 0;
            sysTrayTimer = new Timer(state =>
            {
                // The threading timer fires on a pool thread, so the icon change is posted to the
                // UI dispatcher.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        if (m_notifyIcon == null)
                            return;
                        // Ticks 0, 1, 2 show the update icon, the normal icon, then the update
                        // icon again.
                        string icon = (sysTrayBlinkCount++ % 2 == 0) ? "AppLogoUpdate.ico" : "AppLogo.ico";
                        m_notifyIcon.Icon = new System.Drawing.Icon(Prop.AppDictionariesAPath + "Images\\" + icon);
                    }
                    catch (Exception) { }
                }));
            }, null, dueTime, periodTime);
        }

        /// <summary>The rectangle that spans all screens' working areas.</summary>
        static void GetAllWorkingArea()
        {
            // The bounds come from the virtual screen, taskbars included. Two 1920-wide screens
            // with the left one at -1920 give left -1920 and right 1920.
            workingArea_left = SystemParameters.VirtualScreenLeft;
            workingArea_top = SystemParameters.VirtualScreenTop;
            workingArea_right = SystemParameters.VirtualScreenLeft + SystemParameters.VirtualScreenWidth;
            workingArea_bottom = SystemParameters.VirtualScreenTop + SystemParameters.VirtualScreenHeight;
        }

        /// <summary>Drops favourites whose app is no longer in the list and marks the tiles.</summary>
        void CheckFavoriteApps()
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // The ids shown by any of the four tile lists.
                HashSet<string> ids = new HashSet<string>(list_appListItemBig.Select(i => i.appId)
                    .Concat(list_appListItemBig2.Select(i => i.appId))
                    .Concat(list_appListItemSmall.Select(i => i.appId))
                    .Concat(list_appListItemSmall2.Select(i => i.appId)));
                // With no tiles loaded yet the favourites are left untouched, so an empty list is
                // not read as "every app removed".
                if (ids.Count > 0)
                    FavoriteApps.RemoveAll(id => !ids.Contains(id));
            }));
        }

        /// <summary>Opens the broker's account-opening page (BrokerUrl) in the browser window.</summary>
        public static void OpenTradeAccount()
        {
            string url = Func.GetAppGlobalPermanentData("BrokerUrl", "", false);
            // Does nothing without a BrokerUrl or before MainContent exists.
            if (url != "" && self != null)
                self.ShowWebPage(Prop.MainWindow, url, true);
        }

        /// <summary>Stores the "broker-account" logins whose trade password is remembered, one a line
        /// (the passwords themselves stay with the trade-account service).</summary>
        public static void SaveTradeAccountRememberPwd()
        {
            try
            {
                // Rewrites the whole file from the list, one login per line.
                File.WriteAllLines(Prop.AppUsersRootPath + "RememberPwdAccount.txt", list_broker_acc_remember_pwd);
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.ERROR, null, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        public static void ReadTradeAccountRememberPwd()
        {
            string path = Prop.AppUsersRootPath + "RememberPwdAccount.txt";
            // Blank lines are dropped; a missing file gives an empty list.
            list_broker_acc_remember_pwd = File.Exists(path) ? File.ReadAllLines(path).Where(s => s.Trim() != "").ToList() : new List<string>();
        }

        /// <summary>Shows the settlement statement of a "broker-account" login and asks the platform
        /// core for it (topic CTP_SETTLEMENT, answered through memberAPI_OnTopicData).</summary>
        public void ShowSettlementWindow(string broker_acc)
        {
            // One window per broker-account login. A second request for the same login reuses it.
            ShowSettlementWindow win = settlementWindows.FirstOrDefault(w => w.broker_acc == broker_acc);
            if (win == null)
            {
                win = new ShowSettlementWindow("", 0) { broker_acc = broker_acc };
                // Closing removes the window from the list, so the next request makes a fresh one.
                win.Closed += (s, e) => settlementWindows.Remove((ShowSettlementWindow)s);
                settlementWindows.Add(win);
            }
            win.broker_acc = broker_acc;
            win.Show();
            win.Activate();
            // The request is published only after the window is shown. The answer arrives later
            // through memberAPI_OnTopicData.
            memberAPI.TopicPublish("CTP_SETTLEMENT", 0, broker_acc + ",Request", "");
            win.StartTimer();
        }

        /// <summary>Shows a statement the core sent (ShowSettlementWindow.ShowMessage form type) in the
        /// account's settlement window.</summary>
        void ShowSettlementResult(string msg, int type)
        {
            // For type 1 the whole message is the login; for other types it is the text before the
            // first ':'. Either way anything after '@' is cut, e.g. "B01@srv:text" gives "B01".
            string broker_acc = (type == 1 ? msg : msg.Split(':')[0]).Split('@')[0];
            ShowSettlementWindow win = settlementWindows.FirstOrDefault(w => w.broker_acc == broker_acc);
            if (win == null)
            {
                // A new window takes the message in its constructor; an existing one is updated
                // through ShowMessage.
                win = new ShowSettlementWindow(msg, type);
                win.Closed += (s, e) => settlementWindows.Remove((ShowSettlementWindow)s);
                settlementWindows.Add(win);
            }
            else
                win.ShowMessage(msg, type);
            win.Show();
            win.Activate();
        }

        /// <summary>
        /// Shared by both settlement methods to find the open window for a login.
        /// </summary>
        static readonly List<ShowSettlementWindow> settlementWindows = new List<ShowSettlementWindow>();

        /// <summary>Drags the shell's main window by its title bar (postfix "4" layout).</summary>
        private void borderGrid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // A double click toggles between maximized and normal. Any other press drags, and
                // exceptions such as DragMove without the button held are ignored.
                if (e.ClickCount == 2)
                    Prop.MainWindow.WindowState = Prop.MainWindow.WindowState == WindowState.Maximized ? WindowState.Normal : WindowState.Maximized;
                else
                    Prop.MainWindow.DragMove();
            }
            catch (Exception) { }
        }
    }

    /// <summary>A trade account the member service logs in with the member (memberAPI.AddTradeAccount).</summary>
    public class TradingAccount
    {
        public string Server = "";
        public string Account = "";
        public string Password = "";
        public string Encode = "";
    }
}
