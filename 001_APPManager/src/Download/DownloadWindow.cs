/*
 * Shows a progress window while one package download runs on a worker thread, and closes itself
 * with the outcome. The caller fills one id/version pair of the public fields before the window
 * loads. On Loaded the worker creates an AppManagerBinary, hooks its completed and failed events,
 * and starts the download. Progress arrives as a framework message that moves the bar. The event
 * handlers hop back to the dispatcher and set DialogResult: true on completion, false on failure.
 */
using I4Framework;
using static I4Framework.Define;
using System;
using System.Net.Cache;
using System.Threading;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Shell;
using System.Windows.Threading;

namespace APPManager.Download
{
    /// <summary>
    /// 從官網網站下載程式。
    /// </summary>
    public partial class DownloadWindow : Window
    {
        /// <summary>
        /// Assigned on the worker thread in DownloadWindow_Loaded and stays null until then, so a
        /// cancel click before that point does nothing.
        /// </summary>
        AppManagerBinary appManagerBinary;
        /// <summary>
        /// 如果是要下載官網程式，此欄位儲存 tcore 程式 id。
        /// </summary>
        public string tcore_id = "";
        /// <summary>
        /// 如果是要下載官網程式，此欄位儲存 tcore 程式 version。
        /// </summary>
        public string tcore_server_ver = "";

        /// <summary>
        /// 如果是要下載 AppManager 程式，此欄位儲存 AppManager 程式 id。
        /// </summary>
        public string appm_id = "";
        /// <summary>
        /// 如果是要下載 AppManager 程式，此欄位儲存 AppManager 程式 version。
        /// </summary>
        public string appm_server_ver = "";

        /// <summary>
        /// 如果是要下載 Data 程式，此欄位儲存 Data 程式 id。
        /// </summary>
        public string pdata_id = "";
        /// <summary>
        /// 如果是要下載 Data 程式，此欄位儲存 Data 程式 version。
        /// </summary>
        public string pdata_server_ver = "";
        /// <summary>
        /// 如果是要下載 File 程式，此欄位儲存 File 程式 id。
        /// </summary>
        public string files_id = "";
        /// <summary>
        /// 如果是要下載 File 程式，此欄位儲存 File 程式 version。
        /// </summary>
        public string files_server_ver = "";

        /// <summary>
        /// 建構函式。
        /// </summary>
        /// <param name="name">欲下載的程式名稱。</param>
        /// <param name="ver">欲下載的程式版號。</param>
        /// <param name="info">欲下載的程式功用資訊。</param>
        /// <param name="showButtons">是否顯示取消按鍵？預設是顯示按鍵。</param>
        public DownloadWindow(string name, string ver, string info,bool showButtons = true)
        {
            InitializeComponent();

            // Relative folder used to build the siteoforigin pack URIs below, so the GIF and icon
            // are read from files beside the application rather than from embedded resources.
            string basepath = Prop.AppDictionariesRPath;

            DownloadBainaryIndicator.GifSource = "pack://siteoforigin:,,,/" + basepath + "Images/loading2.gif";
            txt_name.Text = name;
            txt_ver.Text = ver;
            txt_info.Text = info;


            if (showButtons)
            {
                stackPanel_buttons.Visibility = Visibility.Visible;
            }
            else
            {
                stackPanel_buttons.Visibility = Visibility.Collapsed;
            }

            this.Loaded += DownloadWindow_Loaded;
            btn_cancel.Click += btn_cancel_Click;

            // Subscribes to the plain group name. OnFrameworkMessageEx ignores every other group,
            // so the bar only moves for messages sent under exactly this name.
            Func.RegisterMessage(this,"UpdateDownloadProgressBarValue");

            // 取得，設定系統圖示。
            Uri iconUri = new Uri("pack://siteoforigin:,,,/" + basepath + "Images/AppLogo.ico");
            this.Icon = BitmapFrame.Create(iconUri);


            // The title is the LoginWindowTitle resource, falling back to the App.Name resource
            // and then to an empty string. It is followed by the permanent-data value stored under
            // "Postfix." plus the current culture.
            this.Title= ((string)Func.GetResource("App.LoginWindowTitle", ((string)Func.GetResource("App.Name", ""))))
                                                    +
                                                    Func.GetAppGlobalPermanentData("Postfix." + Prop.AppCulture, "", false);
            // The worker thread started on Loaded clears this again.
            this.Topmost = true;

            if (MainContent.AppExtendedResources == "Dark")
            {
                border.CornerRadius = new CornerRadius(0);
            }

        }


        #region BTN_CANCEL_CLICK
        /// <summary>
        /// Only asks the request to abort; this handler never closes the window itself.
        /// </summary>
        private void btn_cancel_Click(object sender, RoutedEventArgs e)
        {
            if (appManagerBinary != null && appManagerBinary.webReq != null)
            {
                appManagerBinary.webReq.AbortDownloading();
            }
        }
        #endregion




        #region DOWNLOAD_WINDOW_LOADED
        /// <summary>
        /// Setup runs off the UI thread so the window can paint while the download starts. The
        /// Topmost reset is queued with BeginInvoke, not awaited.
        /// </summary>
        private void DownloadWindow_Loaded(object sender, RoutedEventArgs e)
        {
            Thread t1 = new Thread(() =>
            {
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (ThreadStart)(delegate
                {
                    this.Topmost = false;
                }
                ));

                appManagerBinary= new AppManagerBinary();
                appManagerBinary.OnDownloadCompletedEvent += TCBinary_OnCompletedEvent;
                appManagerBinary.OnFailedEvent += TCBinary_OnFailedEvent;

                // Pairs are checked in the order tcore, AppManager, data, files, and only the
                // first pair with both values non-empty is downloaded. For example, with tcore_id
                // empty and both appm fields set, the AppManager branch runs even if the data
                // fields are set too. If no pair is complete, nothing starts here.
                if ((tcore_id != "") && (tcore_server_ver != ""))
                {
                    appManagerBinary.Download(tcore_id, tcore_server_ver, "TCoreNewVer");
                }
                else if ((appm_id != "") && (appm_server_ver != ""))
                {
                    appManagerBinary.Download(appm_id, appm_server_ver, "AppManagerNewVer");
                }
                else if ((pdata_id != "") && (pdata_server_ver != ""))
                {
                    appManagerBinary.Download(pdata_id, pdata_server_ver, "PermanentDataNewVer");
                }
                else if ((files_id != "") && (files_server_ver != ""))
                {
                    appManagerBinary.Download(files_id, files_server_ver, "FilesNewVer");
                }
            } );

            t1.SetApartmentState(ApartmentState.MTA);
            t1.Start();
        }
        #endregion




        #region ON_FRAMEWORK_MESSAGE

        /// <summary>
        /// 本方法實作了 Global.cs 所定義的 OnFrameworkMessage。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="MsgType"></param>
        /// <param name="MsgData"></param>
        /// <param name="Group"></param>
        public void OnFrameworkMessageEx(object sender, MessageType MsgType, object MsgData, object Group)
        {
            // A null Group, or MsgData that is null or not a number, is logged and the bar keeps
            // its previous value.
            try
            {
                if ((Group.ToString() == "UpdateDownloadProgressBarValue"))
                {
                    // Parsed from its string form with the current culture, so a boxed double or a
                    // numeric string both work.
                    double _value = double.Parse(MsgData.ToString());
                    progress.Value = _value;
                }
            }
            catch (Exception e)
            {
                Func.SystemLogger(LogStatus.ERROR, this, new string[] { e.Message + Environment.NewLine + e.StackTrace });
            }
        }
        #endregion





        #region TC_BINARY_ON_COMPLETED_EVENT

        private void TCBinary_OnCompletedEvent(object sender, EventArgs e)
        {
            // Raised off the UI thread, so the close is posted to the dispatcher. Setting
            // DialogResult closes the window and ends ShowDialog with true. If the window was not
            // opened with ShowDialog, WPF throws InvalidOperationException, which is logged here.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (ThreadStart)(delegate
            {
                try
                {
                    this.DialogResult = true;
                }
                catch (Exception ex)
                {
                    Func.SystemLogger(LogStatus.ERROR, this, new string[] { ex.Message + Environment.NewLine + ex.StackTrace });
                }
            }
            ));
        }
        #endregion TC_BINARY_ON_COMPLETED_EVENT



        #region TC_BINARY_ON_FAILED_EVENT

        private void TCBinary_OnFailedEvent(object sender, EventArgs e)
        {
            // Same dispatcher hop as the completed handler. The failure is written to the log at
            // DEBUG level only, with no details from the event arguments.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (ThreadStart)(delegate
            {
                try
                {
                    Func.SystemLogger(LogStatus.DEBUG, this, new string[] { "TCBinary_OnFailedEvent" } );
                    MainContent.GrayWindow(false);
                    this.DialogResult = false;
                }
                catch (Exception ex)
                {
                    Func.SystemLogger(LogStatus.ERROR, this, new string[] { ex.Message + Environment.NewLine + ex.StackTrace} );
                }
            }
            ));

        }
        #endregion TC_BINARY_ON_FAILED_EVENT



    }
}
