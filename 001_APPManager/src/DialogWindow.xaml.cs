/*
 * Builds one modal or modeless WPF dialog whose text, buttons, size and behaviour all depend on
 * the integer type passed to the constructor, so a single window serves update prompts,
 * confirmations, loading screens and the login progress screen. The constructor fills labels from
 * localized resources and decides which controls are collapsed. The Loaded handler then dims the
 * main window, marks the shared showing flag and rearranges the button grid. The two click
 * handlers branch on the same type number to set DialogResult or to act directly: start a system
 * update, kill a process, or retry the TCore connection. For type 25 only, framework messages in
 * the "UpdateLoginProgress" group feed real progress into the bar and stop the simulated timer.
 */
using I4Framework;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace APPManager
{
    public partial class DialogWindow : Window
    {

        /// <summary>
        /// One static flag shared by every instance. Loaded sets it to true and Closing sets it to
        /// false, so it reflects whichever dialog most recently loaded or began closing, not a
        /// count of open dialogs.
        /// </summary>
        public static bool isShowingWindow = false;
        /// <summary>
        /// Every DialogWindow uses this same instance as its DataContext. Types 31, 32, 33 and 35
        /// write Text3 here instead of into text3 directly, so that value is shared across all
        /// instances rather than held per window.
        /// </summary>
        public static DialogData dialogData = new DialogData();

        /// <summary>
        /// Layout and click behaviour are selected from this value in the constructor, in both
        /// click handlers and in the Loaded handler. A value that matches no branch keeps the
        /// controls as InitializeComponent created them, apart from the common steps.
        /// </summary>
        private int m_type;
        public string ExeFileName = "";
        public string appId = "";
		public string appName = "";
		public string appCate = "";
		public string statusCode = "";
		public string timeStamp = "";
        /// <summary>
        /// Holds param1 for type 2. "1" means the update is forced, and the cancel button is then
        /// hidden.
        /// </summary>
        public string force_update = "0";

        /// <summary>
        /// Created only for type 25. It advances the progress bar on a schedule until real progress
        /// arrives through OnFrameworkMessageEx or the bar reaches 80.
        /// </summary>
        private DispatcherTimer loginTimer;
        /// <summary>
        /// Created only for type 25. After a configurable delay it reveals the "Cancel Login"
        /// button.
        /// </summary>
        private DispatcherTimer showCancelTimer;
        /// <summary>
        /// Created by the type 25 OK handler after the window has closed. It keeps polling until
        /// the TCore process is running again.
        /// </summary>
        private DispatcherTimer connectTCoreTimer;
        /// <summary>
        /// Set to true only when the close image is clicked. A caller can read it after the dialog
        /// closes to tell that exit apart from the buttons, which never touch it.
        /// </summary>
        public bool cancel_exec;

        /// <summary>
        /// showButton set to false collapses the whole button grid before the type branches run.
        /// param1 is read only by type 2. When setOwner is false the dialog is centred on screen
        /// and gets no owner.
        /// </summary>
        public DialogWindow(int type, bool showButton = true, string appName = "", string param1 = "", bool setOwner = true)
        {
            InitializeComponent();
            m_type = type;
            // This must run after InitializeComponent so that the shared dialogData drives any
            // bindings declared in the window's markup.
            this.DataContext = dialogData;

            //事件
            image_close.MouseLeftButtonUp += new MouseButtonEventHandler(image_close_MouseLeftButtonUp);

            btn_ok.Click += new RoutedEventHandler(btn_ok_Click);
            btn_cancel.Click += new RoutedEventHandler(btn_cancel_Click);
            // The Loaded handler, not the constructor, does the work that needs the window on
            // screen: dimming the parent, activating, starting timers and fixing the button
            // columns.
            this.Loaded += new RoutedEventHandler(DialogWindow_Loaded);
            this.Closing += new System.ComponentModel.CancelEventHandler(DialogWindow_Closing);

            //是否顯示button
            if (showButton == false)
            {
                // The type branches below may collapse the grid again. The type 25 cancel timer,
                // however, makes grid_buttons visible even if showButton was false.
                grid_buttons.Visibility = Visibility.Collapsed;
            }

            //圖示
            image_loading.Visibility = Visibility.Collapsed;

            //判斷是否是新版ui
            if ((MainContent.AppExtendedResources == "Dark"))
            {
                // These handlers are attached only in the Dark resource set. They swap the border
                // brush as focus changes, and the 1-pixel border makes that brush visible.
                this.Activated += new EventHandler(DialogWindow_Activated);
                this.Deactivated += new EventHandler(DialogWindow_Deactivated);
                border.BorderThickness = new Thickness(1, 1, 1, 1);
            }

            // Any exception while reading Application.Current.MainWindow, for example when it is
            // null, falls back to centring on screen with no owner.
            try
            {
                // A minimized or hidden main window cannot usefully own or position the dialog.
                // Only a visible, non-minimized main window becomes the Owner, and the dialog is
                // centred over it.
                if (setOwner)
                {
                    //parent window 是最小化時則判斷是置中
                    if (Application.Current.MainWindow.WindowState == System.Windows.WindowState.Minimized)
                    {
                        this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
                    }
                    else if (Application.Current.MainWindow.Visibility == System.Windows.Visibility.Hidden)
                    {
                        this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
                    }
                    else
                    {
                        this.Owner = Application.Current.MainWindow;
                        this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                    }
                }
                else
                {
                    this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
                }
            }
            catch (Exception)
            {
                this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
            }

            //判斷方式
            if (m_type == 1)
            {
                text3.Text = Func.GetResource("APPM.k403", "發現新的系統更新. 進行更新?").ToString();
                text4.Text = Func.GetResource("APPM.k404", "您需要以最新版本運行系統").ToString();
                text5.Text = Func.GetResource("APPM.k405", "(程序將自動關閉,更新結束後重新啟動系統)").ToString();
                btn_ok.Content = Func.GetResource("APPM.k401", "系統更新").ToString();
                btn_cancel.Content = Func.GetResource("APPM.k402", "取消").ToString();
                btn_ok.Style = Func.GetResource("RedButtonSquare") as Style;
                text1.Visibility = Visibility.Collapsed;
                text2.Visibility = Visibility.Collapsed;
                text1_2.Visibility = Visibility.Collapsed;
                stackPanel.Visibility = Visibility.Collapsed;
            }
            else if(m_type==2)
            {
                // Type 2 is the per-app update prompt. Its OK handler sets DialogResult to true
                // and then either shows a type 8 dialog or queues this.appId for update and
                // execution.
                text1.Text = appName;
                force_update = param1;
                // Any param1 other than "1", including the empty default, takes the
                // optional-update path and keeps the cancel button.
                if (param1 == "1")
                {
                    text2.Text = Func.GetResource("APPM.k504", "強制更新. 請更新后使用.").ToString();
                    btn_cancel.Visibility = Visibility.Collapsed;
                }
                else
                {
                    text2.Text = Func.GetResource("APPM.k503", "APP更新. 更新后可使用.").ToString();
                }
                btn_ok.Content = Func.GetResource("APPM.k501", "確定").ToString();
                btn_cancel.Content = Func.GetResource("APPM.k502", "取消").ToString();
                btn_ok.Style = Func.GetResource("RedButtonSquare") as Style;
                btn_cancel.Style = Func.GetResource("BlueButtonSquare") as Style;
                text3.Visibility = Visibility.Collapsed;
                text4.Visibility = Visibility.Collapsed;
                text5.Visibility = Visibility.Collapsed;
            }
            else if (m_type == 3)
            {
                // Types 3 and 16 enlarge the window. The text keeps the literal [count] token,
                // because the constructor does not substitute it.
                this.Width = 330;
                this.Height = 190;
                // The resource stores line breaks as the two characters backslash and n. The C#
                // literal "\\n" matches exactly those two characters, and each occurrence becomes
                // Environment.NewLine.
                text3.Text = Func.GetResource("APPM.k604", "有[count]個收盤后執行的程序\\n 繼續將關閉系統\\n確定關閉系統").ToString().Replace("\\n", Environment.NewLine);
                btn_ok.Content = Func.GetResource("APPM.k602", "確定").ToString();
                btn_cancel.Content = Func.GetResource("APPM.k603", "取消").ToString();
                btn_ok.Style = Func.GetResource("RedButtonSquare") as Style;
                text1.Visibility = Visibility.Collapsed;
                text2.Visibility = Visibility.Collapsed;
                text1_2.Visibility = Visibility.Collapsed;
                text3.Visibility = Visibility.Visible;
                text4.Visibility = Visibility.Collapsed;
                text5.Visibility = Visibility.Collapsed;
            }
            else if (m_type == 4)
            {
                // Type 4 is a launching screen with a spinner. Its single visible button is btn_ok
                // labelled Cancel. Its click kills the process whose path the caller placed in
                // Tag, then closes the window with Close rather than DialogResult.
                text1.Text = appName;
                text2.Text = Func.GetResource("APPM.k914", "Starting App. Please wait").ToString();
                image_loading.Visibility = Visibility.Visible;
                string apppath = I4Framework.Prop.AppDictionariesRPath;
                // siteoforigin resolves against the application's launch folder, so
                // AppDictionariesRPath must be a relative path ending in a slash. For example,
                // "Res/" yields Res/Images/loading2.gif under that folder.
                image_loading.GifSource = "pack://siteoforigin:,,,/" + apppath + "Images/loading2.gif";
                text3.Visibility = Visibility.Collapsed;
                text4.Visibility = Visibility.Collapsed;
                text5.Visibility = Visibility.Collapsed;

                btn_ok.Content = Func.GetResource("APPM.k975", "Cancel").ToString();
                btn_ok.Style = Func.GetResource("RedButtonSquare") as Style;
                btn_ok.Visibility = Visibility.Visible;
                btn_cancel.Visibility = Visibility.Collapsed;
            }
            else if (m_type == 5)
            {
                // Type 5 collapses only text5 and stackPanel. text1 and text2 keep whatever
                // InitializeComponent gave them.
                text3.Text = Func.GetResource("APPM.k904", "有 TField 设值异常 \\n 回退服务器设定 \\n 是否立刻重启系统？").ToString();
                text4.Text = Func.GetResource("APPM.k905", "").ToString();
                btn_ok.Content = Func.GetResource("APPM.k906", "确认").ToString();
                btn_cancel.Content = Func.GetResource("APPM.k907", "取消").ToString();
                btn_ok.Style = Func.GetResource("RedButtonSquare") as Style;
                text5.Visibility = Visibility.Collapsed;
                stackPanel.Visibility = Visibility.Collapsed;
            }
            else if (m_type == 6)
            {
                // Type 6 shows text only and no buttons, so only code can close it.
                text3.Text = Func.GetResource("APPM.k903", "正在开启系统...").ToString();
                text4.Visibility = Visibility.Collapsed;
                text5.Visibility = Visibility.Collapsed;
                stackPanel.Visibility = Visibility.Collapsed;
                grid_buttons.Visibility = Visibility.Collapsed;
            }
            else if (m_type == 8)
            {
                // Type 8 is the app-level update prompt that the type 2 OK handler opens. Like
                // types 1 and 9, its OK button runs DoSystemUpdate and does not set DialogResult.
                text3.Text = Func.GetResource("APPM.k406", "发现新的应用程式更新. 进行更新?").ToString();
                text4.Text = Func.GetResource("APPM.k407", "您需要以最新版本运行当前应用程式").ToString();
                text5.Text = Func.GetResource("APPM.k408", "(程序将自动关闭,更新结束后重新启动)").ToString();
                btn_ok.Content = Func.GetResource("APPM.k401", "系统更新").ToString();
                btn_cancel.Content = Func.GetResource("APPM.k952", "Cancel").ToString();
                btn_ok.Style = Func.GetResource("RedButtonSquare") as Style;
                stackPanel.Visibility = Visibility.Collapsed;
            }
            else if (m_type == 9)
            {
                // Type 9 reuses the type 8 lines for text4 and text5 and the update button label.
                // Only text3 and the cancel label differ.
                text3.Text = Func.GetResource("APPM.k409", "更新檔案驗證失敗. 是否重新下載檔案?").ToString();
                text4.Text = Func.GetResource("APPM.k407", "您需要以最新版本运行当前应用程式").ToString();
                text5.Text = Func.GetResource("APPM.k408", "(程序将自动关闭,更新结束后重新启动)").ToString();
                btn_ok.Content = Func.GetResource("APPM.k401", "系统更新").ToString();
                btn_cancel.Content = Func.GetResource("APPM.k402", "Exit").ToString();
                btn_ok.Style = Func.GetResource("RedButtonSquare") as Style;
                stackPanel.Visibility = Visibility.Collapsed;
            }
            else if (m_type == 10)
            {
                // Types 10 and 11 are single-button notices. OK sets DialogResult to true and
                // restores the main window through GrayWindow(false).
                text1.Text = appName;
                text2.Text = Func.GetResource("APPM.k921", "正在開啟程式，請稍候...").ToString();
                btn_ok.Content = Func.GetResource("APPM.k922", "關閉").ToString();
                btn_cancel.Visibility = Visibility.Collapsed;

                text3.Visibility = Visibility.Collapsed;
                text4.Visibility = Visibility.Collapsed;
                text5.Visibility = Visibility.Collapsed;
            }
            else if (m_type == 11)
            {
                text1.Text = appName;
                text2.Text = Func.GetResource("APPM.k911", "開啟程式失敗，請檢查謝謝").ToString();
                btn_ok.Content = Func.GetResource("APPM.k922", "關閉").ToString();
                btn_cancel.Visibility = Visibility.Collapsed;

                text3.Visibility = Visibility.Collapsed;
                text4.Visibility = Visibility.Collapsed;
                text5.Visibility = Visibility.Collapsed;
            }
            else if (m_type == 12)
            {
                // This overrides the placement chosen above. Owner may still have been set to the
                // main window in that earlier step, but the dialog now centres on screen.
                this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen; 
                text1.Text = appName;
                text2.Text = Func.GetResource("APPM.k924", "update released.").ToString();
                btn_ok.Content = Func.GetResource("APPM.k925", "Update").ToString();
                btn_cancel.Content = Func.GetResource("APPM.k926", "Cancel").ToString();
                btn_ok.Style = Func.GetResource("RedButtonSquare") as Style;

                text3.Visibility = Visibility.Collapsed;
                text4.Visibility = Visibility.Collapsed;
                text5.Visibility = Visibility.Collapsed;
            }
            else if (m_type == 13)
            {
                // The wider side margins narrow the text column. Type 13's OK button is labelled
                // as creating a trade account, and both buttons also call GrayWindow(false).
                text3.Margin = new Thickness(40, 0, 40, 0);
                text3.Text = Func.GetResource("APPM.k1003", "您未登錄 不能使用交易功能").ToString();
                btn_ok.Content = Func.GetResource("APPM.k1004", "創建交易賬號").ToString();
                btn_cancel.Content = Func.GetResource("APPM.k1005", "關閉").ToString();
                btn_ok.Style = Func.GetResource("RedButtonSquare") as Style;
                text4.Visibility = Visibility.Collapsed;
                text5.Visibility = Visibility.Collapsed;
                stackPanel.Visibility = Visibility.Collapsed;
            }
            else if (m_type == 14)
            {
                // Type 14 sets no text3 here, so the caller must supply the message after
                // construction. OK (Resend) returns DialogResult true.
                btn_ok.Content = Func.GetResource("APPM.k965", "Resend").ToString();
                btn_cancel.Content = Func.GetResource("APPM.k952", "Cancel").ToString();
                text1.Visibility = Visibility.Collapsed;
                text2.Visibility = Visibility.Collapsed;
                text4.Visibility = Visibility.Collapsed;
                text5.Visibility = Visibility.Collapsed;
                btn_ok.Style = Func.GetResource("RedButtonSquare") as Style;
            }
            else if (m_type == 15)  //跨境交易的loading畫面
            {
                // Type 15 is a loading screen with no buttons: spinner plus text3 only. Like type
                // 6, it is closed from code.
                text3.Text = Func.GetResource("APPM.k710", "Sending data. Please wait.").ToString();
                image_loading.Visibility = Visibility.Visible;
                string apppath = I4Framework.Prop.AppDictionariesRPath;
                image_loading.GifSource = "pack://siteoforigin:,,,/" + apppath + "Images/loading2.gif";
                text1.Visibility = Visibility.Collapsed;
                text2.Visibility = Visibility.Collapsed;
                text4.Visibility = Visibility.Collapsed;
                text5.Visibility = Visibility.Collapsed;
                grid_buttons.Visibility = Visibility.Collapsed;
            }
            else if (m_type == 16)
            {
                // This is the largest fixed size set in the constructor. The smaller side margin
                // gives the longer [count] message more room.
                this.Width = 400;
                this.Height = 220;
                text3.Text = Func.GetResource("APPM.k9311", "There are [count] activated orders. Confirm to cancel all orders and close system?").ToString().Replace("\\n", Environment.NewLine);
                text3.Margin = new Thickness(10, 0, 10, 0);
                // Content is set to the resource object itself, without ToString as in most other
                // branches. WPF displays whatever object GetResource returns.
                btn_ok.Content = Func.GetResource("APPM.k940", "OK");
                btn_cancel.Content = Func.GetResource("APPM.k930", "Cancel");
                btn_ok.Style = Func.GetResource("RedButtonSquare") as Style;
                text1.Visibility = Visibility.Collapsed;
                text2.Visibility = Visibility.Collapsed;
                text4.Visibility = Visibility.Collapsed;
                text5.Visibility = Visibility.Collapsed;
            }
            else if (m_type == 17)
            {
                // The replacement here is "\r\n" rather than Environment.NewLine, which is the
                // same sequence on Windows.
                text3.Text = Func.GetResource("APPM.k932", "You are closing system. All APPs will be closed!! Press \"OK\" to close system, or \"Cancel\" to abort.").ToString().Replace("\\n", "\r\n");
                btn_ok.Content = Func.GetResource("APPM.k933", "OK");
                btn_cancel.Content = Func.GetResource("APPM.k934", "Cancel");
                btn_ok.Style = Func.GetResource("RedButtonSquare") as Style;
                text1.Visibility = Visibility.Collapsed;
                text2.Visibility = Visibility.Collapsed;
                text1_2.Visibility = Visibility.Collapsed;
                text4.Visibility = Visibility.Collapsed;
                text5.Visibility = Visibility.Collapsed;
            }
            else if (m_type == 18)
            {
                // Types 18 and 19 differ only in the message resource. Both return DialogResult
                // true on Update and false on Cancel.
                text3.Text = Func.GetResource("APPM.k935", "App update available. Update now?").ToString();
                btn_ok.Content = Func.GetResource("APPM.k937", "Update").ToString();
                btn_cancel.Content = Func.GetResource("APPM.k938", "Cancel").ToString();
                btn_ok.Style = Func.GetResource("RedButtonSquare") as Style;
                text1.Visibility = Visibility.Collapsed;
                text2.Visibility = Visibility.Collapsed;
                text4.Visibility = Visibility.Collapsed;
                text5.Visibility = Visibility.Collapsed;
            }
            else if (m_type == 19)
            {
                text3.Text = Func.GetResource("APPM.k936", "Pleast update to execute. Update or cancel?").ToString();
                btn_ok.Content = Func.GetResource("APPM.k937", "Update").ToString();
                btn_cancel.Content = Func.GetResource("APPM.k938", "Cancel").ToString();
                btn_ok.Style = Func.GetResource("RedButtonSquare") as Style;
                text1.Visibility = Visibility.Collapsed;
                text2.Visibility = Visibility.Collapsed;
                text4.Visibility = Visibility.Collapsed;
                text5.Visibility = Visibility.Collapsed;
            }
            else if (m_type == 20)
            {
                text3.Text = Func.GetResource("APPM.k939", "Pleast update to execute. Update or cancel?").ToString();
                // Types 20, 22, 24 and 26 hide btn_ok and label btn_cancel as OK. Pressing it goes
                // through btn_cancel_Click and returns DialogResult false, even though the label
                // reads OK.
                btn_cancel.Content = Func.GetResource("APPM.k940", "OK");
                text1.Visibility = Visibility.Collapsed;
                text2.Visibility = Visibility.Collapsed;
                text4.Visibility = Visibility.Collapsed;
                text5.Visibility = Visibility.Collapsed;
                btn_ok.Visibility = Visibility.Collapsed;
            }
            else if (m_type == 21)
            {
                // Type 21 shows a spinner but keeps both buttons. Its clicks fall through to the
                // default branches, so OK returns true and cancel returns false.
                text3.Text = Func.GetResource("APPM.k941", "Launching App...").ToString();
                image_loading.Visibility = Visibility.Visible;
                string apppath = I4Framework.Prop.AppDictionariesRPath;
                image_loading.GifSource = "pack://siteoforigin:,,,/" + apppath + "Images/loading2.gif";
                text1.Visibility = Visibility.Collapsed;
                text2.Visibility = Visibility.Collapsed;
                text4.Visibility = Visibility.Collapsed;
                text5.Visibility = Visibility.Collapsed;
            }
            else if (m_type == 22)
            {
                text3.Text = Func.GetResource("APPM.k943", "Layout saved").ToString();
                btn_cancel.Content = Func.GetResource("APPM.k940", "OK");
                text1.Visibility = Visibility.Collapsed;
                text2.Visibility = Visibility.Collapsed;
                text4.Visibility = Visibility.Collapsed;
                text5.Visibility = Visibility.Collapsed;
                btn_ok.Visibility = Visibility.Collapsed;
            }
            else if (m_type == 24)
            {
                // Type 24 sets no message, so the caller fills text3 after construction.
                btn_cancel.Content = Func.GetResource("APPM.k940", "OK");
                text1.Visibility = Visibility.Collapsed;
                text2.Visibility = Visibility.Collapsed;
                text4.Visibility = Visibility.Collapsed;
                text5.Visibility = Visibility.Collapsed;
                btn_ok.Visibility = Visibility.Collapsed;
            }
            else if (m_type == 25)
            {
                // Only type 25 registers for framework messages, so only this dialog receives
                // OnFrameworkMessageEx calls in the "UpdateLoginProgress" group.
                I4Framework.Func.RegisterMessage(this, "UpdateLoginProgress", false);
                text2.Text = Func.GetResource("APPM.k945", "Loging in, please wait...").ToString();
                // The progress bar is shown only for type 25. loginTimer fills it in the Loaded
                // handler until real values arrive.
                progress.Visibility = Visibility.Visible;
                progress.Style = Func.GetResource("DialogWindow_LoginProgressBarStyle") as Style;
                image_loading.Visibility = Visibility.Visible;
                string apppath = I4Framework.Prop.AppDictionariesRPath;
                image_loading.GifSource = "pack://siteoforigin:,,,/" + apppath + "Images/loading2.gif";
                btn_ok.Content = Func.GetResource("APPM.k974", "Cancel Login").ToString();
                btn_ok.Style = Func.GetResource("RedButtonSquare") as Style;
                // Both buttons start hidden. showCancelTimer later reveals btn_ok, labelled
                // "Cancel Login", and widens its column to full width.
                btn_ok.Visibility = Visibility.Collapsed;
                btn_cancel.Visibility = Visibility.Collapsed;

                text1.Visibility = Visibility.Collapsed;
                text3.Visibility = Visibility.Collapsed;
                text4.Visibility = Visibility.Collapsed;
                text5.Visibility = Visibility.Collapsed;
            }
            else if (m_type == 26)
            {
                // The resource key comes from the SM table, not APPM, unlike most branches.
                text3.Text = Func.GetResource("SM.k231", "Beta version is for testing. Do not use to trade.").ToString();
                btn_cancel.Content = Func.GetResource("APPM.k940", "OK");
                text1.Visibility = Visibility.Collapsed;
                text2.Visibility = Visibility.Collapsed;
                text4.Visibility = Visibility.Collapsed;
                text5.Visibility = Visibility.Collapsed;
                btn_ok.Visibility = Visibility.Collapsed;
            }
            else if (m_type == 27)
            {
                // Types 27 and 28 keep text5 visible for a note under the question. OK (Clear)
                // returns true and calls GrayWindow(false).
                text3.Text = Func.GetResource("APPM.k950", "Clear user data will clear apps storage datas. Clear of cancel?").ToString();
                text5.Text = Func.GetResource("APPM.k953", "( New settings will activate after next login. )").ToString();
                btn_ok.Content = Func.GetResource("APPM.k951", "Clear").ToString();
                btn_cancel.Content = Func.GetResource("APPM.k952", "Cancel").ToString();
                btn_ok.Style = Func.GetResource("RedButtonSquare") as Style;
                text1.Visibility = Visibility.Collapsed;
                text2.Visibility = Visibility.Collapsed;
                text4.Visibility = Visibility.Collapsed;
            }
            else if (m_type == 28)
            {
                text3.Text = Func.GetResource("APPM.k954", "Confirm to clear temporary data?").ToString();
                text5.Text = Func.GetResource("APPM.k953", "( Please open chart to recover history data )").ToString();
                btn_ok.Content = Func.GetResource("APPM.k951", "Clear").ToString();
                btn_cancel.Content = Func.GetResource("APPM.k952", "Cancel").ToString();
                btn_ok.Style = Func.GetResource("RedButtonSquare") as Style;
                text1.Visibility = Visibility.Collapsed;
                text2.Visibility = Visibility.Collapsed;
                text4.Visibility = Visibility.Collapsed;
            }
            else if (m_type == 29)
            {
                // Type 29 uses all three lines: the app name, then the failure text, then the
                // retry hint. It has only an OK button.
                text1.Text = appName;
                text2.Text = Func.GetResource("APPM.k957", "Install failed.").ToString();
                text3.Text = Func.GetResource("APPM.k958", "Please try again.").ToString();
                btn_ok.Content = Func.GetResource("APPM.k933", "OK");
                btn_ok.Style = Func.GetResource("RedButtonSquare") as Style;
                btn_cancel.Visibility = Visibility.Collapsed;
                text4.Visibility = Visibility.Collapsed;
                text5.Visibility = Visibility.Collapsed;
            }
            else if (m_type == 30)
            {
                // Type 30 puts the app name in text1_2 and collapses text1. This is the only
                // branch that makes text1_2 visible.
                text2.Text = Func.GetResource("APPM.k962", "Please install").ToString();
                text1_2.Text = appName;
                text1_2.Visibility = Visibility.Visible;
                btn_ok.Content = Func.GetResource("APPM.k933", "OK");
                btn_ok.Style = Func.GetResource("RedButtonSquare") as Style;
                btn_cancel.Visibility = Visibility.Collapsed;
                text1.Visibility = Visibility.Collapsed;
                text3.Visibility = Visibility.Collapsed;
                text4.Visibility = Visibility.Collapsed;
                text5.Visibility = Visibility.Collapsed;
            }
            else if (m_type == 31)
            {
                // Types 31 and 32 are buttonless progress notices whose text goes through the
                // shared dialogData.
                dialogData.Text3 = Func.GetResource("APPM.k963", "Closing system...").ToString();
                text1.Visibility = Visibility.Collapsed;
                text2.Visibility = Visibility.Collapsed;
                text4.Visibility = Visibility.Collapsed;
                text5.Visibility = Visibility.Collapsed;
                grid_buttons.Visibility = Visibility.Collapsed;
            }
            else if (m_type == 32)
            {
                dialogData.Text3 = Func.GetResource("APPM.k964", "Logout system...").ToString();

                // An empty login id means no user session, so the notice switches from the logout
                // text to the closing text.
                if (MainContent.login_id == "")
                {
                    dialogData.Text3 = Func.GetResource("APPM.k963", "Closing system...").ToString();
                }

                text1.Visibility = Visibility.Collapsed;
                text2.Visibility = Visibility.Collapsed;
                text4.Visibility = Visibility.Collapsed;
                text5.Visibility = Visibility.Collapsed;
                grid_buttons.Visibility = Visibility.Collapsed;
            }
            else if (m_type == 33)
            {
                // ToString is called twice and the replace converts literal backslash-n pairs into
                // line breaks. Types 33 and 35 differ only in the message key.
                dialogData.Text3 = Func.GetResource("APPM.k966", "Confirm to delete the trade account group?").ToString().ToString().Replace("\\n", Environment.NewLine);
                btn_ok.Content = Func.GetResource("APPM.k967", "Delete").ToString();
                btn_cancel.Content = Func.GetResource("APPM.k968", "Cancel").ToString();
                btn_ok.Style = Func.GetResource("RedButtonSquare") as Style;
                text1.Visibility = Visibility.Collapsed;
                text2.Visibility = Visibility.Collapsed;
                text1_2.Visibility = Visibility.Collapsed;
                text3.Visibility = Visibility.Visible;
                text4.Visibility = Visibility.Collapsed;
                text5.Visibility = Visibility.Collapsed;
            }
            else if (m_type == 34)
            {
                // Types 34 and 36 are small buttonless notices. The close image is the only exit
                // shown, and it also sets cancel_exec.
                image_close.Visibility = Visibility.Visible;
                this.Height = 140;
                this.Width = 270;
                text3.Text = Func.GetResource("TCoreLogin.k035", "Mobile number format invalid").ToString();
                text1.Visibility = Visibility.Collapsed;
                text2.Visibility = Visibility.Collapsed;
                text4.Visibility = Visibility.Collapsed;
                text5.Visibility = Visibility.Collapsed;
                grid_buttons.Visibility = Visibility.Collapsed;
            }
            else if (m_type == 35)
            {
                dialogData.Text3 = Func.GetResource("APPM.k973", "Confirm to delete the trade account?").ToString().ToString().Replace("\\n", Environment.NewLine);
                btn_ok.Content = Func.GetResource("APPM.k967", "Delete").ToString();
                btn_cancel.Content = Func.GetResource("APPM.k968", "Cancel").ToString();
                btn_ok.Style = Func.GetResource("RedButtonSquare") as Style;
                text1.Visibility = Visibility.Collapsed;
                text2.Visibility = Visibility.Collapsed;
                text1_2.Visibility = Visibility.Collapsed;
                text3.Visibility = Visibility.Visible;
                text4.Visibility = Visibility.Collapsed;
                text5.Visibility = Visibility.Collapsed;
            }
            else if (m_type == 36)
            {
                // Type 36 sets no text, so the caller supplies the message.
                image_close.Visibility = Visibility.Visible;
                this.Height = 140;
                this.Width = 270;
                text1.Visibility = Visibility.Collapsed;
                text2.Visibility = Visibility.Collapsed;
                text4.Visibility = Visibility.Collapsed;
                text5.Visibility = Visibility.Collapsed;
                grid_buttons.Visibility = Visibility.Collapsed;
            }
            else if (m_type == 37)
            {
                // These single-OK notices (types 37, 39, 41, 44 to 48, 50 to 52) all return
                // DialogResult true through the final else of btn_ok_Click.
                text3.Text = Func.GetResource("APPM.k976", "").ToString();
                btn_ok.Content = Func.GetResource("APPM.k940", "OK").ToString();
                text1.Visibility = Visibility.Collapsed;
                text2.Visibility = Visibility.Collapsed;
                text4.Visibility = Visibility.Collapsed;
                text5.Visibility = Visibility.Collapsed;
                btn_cancel.Visibility = Visibility.Collapsed;
            }
            else if (m_type == 38)
            {
                // Type 38 asks for a build architecture.
                text1.Text = appName;
                text2.Text = Func.GetResource("APPM.k977", "Please select version").ToString();
                // OK means 32 bit and Cancel means 64 bit. OK reaches the final else and returns
                // true, while Cancel always returns false, so the caller reads true as 32 bit.
                btn_ok.Content = Func.GetResource("APPM.k978", "32 bit").ToString();
                btn_cancel.Content = Func.GetResource("APPM.k979", "64 bit").ToString();
                text3.Visibility = Visibility.Collapsed;
                text4.Visibility = Visibility.Collapsed;
                text5.Visibility = Visibility.Collapsed;
            }
            else if (m_type == 39)
            {
                text3.Text = Func.GetResource("SM.k154", "").ToString();
                btn_ok.Content = Func.GetResource("APPM.k940", "OK");
                text1.Visibility = Visibility.Collapsed;
                text2.Visibility = Visibility.Collapsed;
                text4.Visibility = Visibility.Collapsed;
                text5.Visibility = Visibility.Collapsed;
                btn_cancel.Visibility = Visibility.Collapsed;
            }
            else if (m_type == 40)
            {
                // The [count] token in this message is left for the caller to replace.
                text3.Text = Func.GetResource("APPM.k980", "[count] remote apps found\\n Execute now?").ToString().Replace("\\n",Environment.NewLine);
                btn_ok.Content = Func.GetResource("APPM.k981", "Execute");
                btn_cancel.Content = Func.GetResource("APPM.k968", "Cancel");
                text1.Visibility = Visibility.Collapsed;
                text2.Visibility = Visibility.Collapsed;
                text4.Visibility = Visibility.Collapsed;
                text5.Visibility = Visibility.Collapsed;
            }
            else if (m_type == 41)
            {
                text3.Text = Func.GetResource("APPM.k982", "Scan complete").ToString();
                btn_ok.Content = Func.GetResource("APPM.k940", "OK");
                text1.Visibility = Visibility.Collapsed;
                text2.Visibility = Visibility.Collapsed;
                text4.Visibility = Visibility.Collapsed;
                text5.Visibility = Visibility.Collapsed;
                btn_cancel.Visibility = Visibility.Collapsed;
            }
            else if (m_type == 42)
            {
                // Types 42, 43 and 49 are two-button confirmations whose messages come only from
                // resources, because the fallback is empty.
                text3.Text = Func.GetResource("APPM.k983", "").ToString().Replace("\\n", Environment.NewLine);
                btn_ok.Content = Func.GetResource("APPM.k984", "Kill Process");
                btn_cancel.Content = Func.GetResource("APPM.k985", "Cancel");
                text1.Visibility = Visibility.Collapsed;
                text2.Visibility = Visibility.Collapsed;
                text4.Visibility = Visibility.Collapsed;
                text5.Visibility = Visibility.Collapsed;
            }
            else if (m_type == 43)
            {
                text3.Text = Func.GetResource("APPM.k986", "").ToString().Replace("\\n", Environment.NewLine);
                btn_ok.Content = Func.GetResource("APPM.k987", "Close Now");
                btn_cancel.Content = Func.GetResource("APPM.k988", "Cancel");
                text1.Visibility = Visibility.Collapsed;
                text2.Visibility = Visibility.Collapsed;
                text4.Visibility = Visibility.Collapsed;
                text5.Visibility = Visibility.Collapsed;
            }
            else if (m_type == 44)
            {
                // Types 44 to 47 share the 350 by 200 size and differ only in the message key.
                this.Width = 350;
                this.Height = 200;
                text3.Text = Func.GetResource("APPM.k989", "").ToString();
                btn_ok.Content = Func.GetResource("APPM.k940", "OK");
                text1.Visibility = Visibility.Collapsed;
                text2.Visibility = Visibility.Collapsed;
                text4.Visibility = Visibility.Collapsed;
                text5.Visibility = Visibility.Collapsed;
                btn_cancel.Visibility = Visibility.Collapsed;
            }
            else if (m_type == 45)
            {
                this.Width = 350;
                this.Height = 200;
                text3.Text = Func.GetResource("APPM.k990", "").ToString();
                btn_ok.Content = Func.GetResource("APPM.k940", "OK");
                text1.Visibility = Visibility.Collapsed;
                text2.Visibility = Visibility.Collapsed;
                text4.Visibility = Visibility.Collapsed;
                text5.Visibility = Visibility.Collapsed;
                btn_cancel.Visibility = Visibility.Collapsed;
            }
            else if (m_type == 46)
            {
                this.Width = 350;
                this.Height = 200;
                text3.Text = Func.GetResource("APPM.k991", "").ToString();
                btn_ok.Content = Func.GetResource("APPM.k940", "OK");
                text1.Visibility = Visibility.Collapsed;
                text2.Visibility = Visibility.Collapsed;
                text4.Visibility = Visibility.Collapsed;
                text5.Visibility = Visibility.Collapsed;
                btn_cancel.Visibility = Visibility.Collapsed;
            }
            else if (m_type == 47)
            {
                this.Width = 350;
                this.Height = 200;
                text3.Text = Func.GetResource("APPM.k992", "").ToString();
                btn_ok.Content = Func.GetResource("APPM.k940", "OK");
                text1.Visibility = Visibility.Collapsed;
                text2.Visibility = Visibility.Collapsed;
                text4.Visibility = Visibility.Collapsed;
                text5.Visibility = Visibility.Collapsed;
                btn_cancel.Visibility = Visibility.Collapsed;
            }
            else if (m_type == 48)
            {
                text3.Text = Func.GetResource("APPM.k996", "").ToString();
                btn_ok.Content = Func.GetResource("APPM.k940", "OK");
                text1.Visibility = Visibility.Collapsed;
                text2.Visibility = Visibility.Collapsed;
                text4.Visibility = Visibility.Collapsed;
                text5.Visibility = Visibility.Collapsed;
                btn_cancel.Visibility = Visibility.Collapsed;
            }
            else if (m_type == 49)
            {
                text3.Text = Func.GetResource("APPM.k994", "").ToString().Replace("\\n", Environment.NewLine);
                btn_ok.Content = Func.GetResource("APPM.k995", "OK");
                btn_cancel.Content = Func.GetResource("APPM.k988", "Cancel");
                text1.Visibility = Visibility.Collapsed;
                text2.Visibility = Visibility.Collapsed;
                text4.Visibility = Visibility.Collapsed;
                text5.Visibility = Visibility.Collapsed;
            }
            else if (m_type == 50)
            {
                text3.Text = Func.GetResource("APPM.k993", "").ToString();
                btn_ok.Content = Func.GetResource("APPM.k940", "OK");
                text1.Visibility = Visibility.Collapsed;
                text2.Visibility = Visibility.Collapsed;
                text4.Visibility = Visibility.Collapsed;
                text5.Visibility = Visibility.Collapsed;
                btn_cancel.Visibility = Visibility.Collapsed;
            }
            else if (m_type == 51)
            {
                // The fallback here is a key-like string, so an untranslated culture displays that
                // text as is.
                text3.Text = Func.GetResource("APPM.k997", "dialog_update_cid_message").ToString().Replace("\\n", Environment.NewLine);
                btn_ok.Content = Func.GetResource("APPM.k940", "OK");
                text1.Visibility = Visibility.Collapsed;
                text2.Visibility = Visibility.Collapsed;
                text4.Visibility = Visibility.Collapsed;
                text5.Visibility = Visibility.Collapsed;
                btn_cancel.Visibility = Visibility.Collapsed;
            }
            else if (m_type == 52)
            {
                text3.Text = Func.GetResource("APPM.k998", "dialog_update_cid_message_fail").ToString().Replace("\\n", Environment.NewLine);
                btn_ok.Content = Func.GetResource("APPM.k940", "OK");
                text1.Visibility = Visibility.Collapsed;
                text2.Visibility = Visibility.Collapsed;
                text4.Visibility = Visibility.Collapsed;
                text5.Visibility = Visibility.Collapsed;
                btn_cancel.Visibility = Visibility.Collapsed;
            }
			else if (m_type == 53)
            {
                // Type 53 uses the APPM.k922 label with an empty fallback for its single button.
                text1.Text = appName;
                text2.Text = Func.GetResource("APPM.k999", "Update outdate, the App Manager will restart.").ToString();
                btn_ok.Content = Func.GetResource("APPM.k922", "");
                btn_cancel.Visibility = Visibility.Collapsed;

                text3.Visibility = Visibility.Collapsed;
                text4.Visibility = Visibility.Collapsed;
                text5.Visibility = Visibility.Collapsed;
            }
			else if (m_type == 54)
            {
                // Type 54 shows text3 only, with a single close button that returns DialogResult
                // true.
                text3.Text = Func.GetResource("APPM.k99002", "App-manager update failed, please try again").ToString();
                btn_ok.Content = Func.GetResource("APPM.k922", "");
                text1.Visibility = Visibility.Collapsed;
                text2.Visibility = Visibility.Collapsed;
                text4.Visibility = Visibility.Collapsed;
                text5.Visibility = Visibility.Collapsed;
                btn_cancel.Visibility = Visibility.Collapsed;
            }
            else if (m_type == 55)
            {
                // The message names the other session: running under "Production" asks to close
                // SIM, and under "SIM" asks to close Production. Any other SessionType leaves
                // text3 unset by this branch.
                if (MainContent.SessionType == "Production")
                {
                    text3.Text = Func.GetResource("APPM.k99003", "SIM is running. Confirm to close SIM?").ToString().Replace("\\n", Environment.NewLine);
                }
                else if (MainContent.SessionType == "SIM")
                {
                    text3.Text = Func.GetResource("APPM.k99004", "Production is running. Confirm to close Production?").ToString().Replace("\\n", Environment.NewLine);
                }
                btn_ok.Content = Func.GetResource("APPM.k99005", "Close");
                btn_cancel.Content = Func.GetResource("APPM.k99006", "Cancel");
                text1.Visibility = Visibility.Collapsed;
                text2.Visibility = Visibility.Collapsed;
                text4.Visibility = Visibility.Collapsed;
                text5.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// This handler and the Activated one below are attached only for the Dark resource set, so
        /// the border brush follows focus.
        /// </summary>
        void DialogWindow_Deactivated(object sender, EventArgs e)
        {
            this.border.BorderBrush = Func.GetResource("WindowDeactivatedBorderBrush") as SolidColorBrush;
        }

        void DialogWindow_Activated(object sender, EventArgs e)
        {
            this.border.BorderBrush = Func.GetResource("WindowActivatedBorderBrush") as SolidColorBrush;
        }

        /// <summary>
        /// Closes directly rather than through DialogResult, so it works whether the dialog was
        /// shown modally or not.
        /// </summary>
        void image_close_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            cancel_exec = true;
            this.Close();
        }


        /// <summary>
        /// Runs after Show or ShowDialog has put the window on screen. Callers must set appId
        /// before showing, because it is read here.
        /// </summary>
        void DialogWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Dims the main window. Most button paths undo this with GrayWindow(false), but the
            // close image and the type 1, 8 and 9 OK paths do not call it here.
            MainContent.GrayWindow(true);
            // For example, appId "123" sends the group message "DisableAppListItem123". Nothing is
            // sent when appId was left empty.
            if (this.appId != "")
            {
                Func.SendMessage(this, Define.MessageType.Group, null, "DisableAppListItem" + this.appId);
            }

            // WindowState and Activate bring the dialog forward even if it was created while its
            // owner was minimized.
            isShowingWindow = true;
            this.WindowState = System.Windows.WindowState.Normal;
            this.Activate();


            //若為登入
            if (m_type == 25)
            {
                // Simulated progress for the login screen. It runs until progress reaches 80 or a
                // real value arrives.
                loginTimer = new System.Windows.Threading.DispatcherTimer();
                // The expected login time is spread over 20 ticks. For example, TCoreLoginTime
                // 10000 gives 500 ms per tick, and a value of 0 or less uses 1000, giving 50 ms.
                loginTimer.Interval = TimeSpan.FromMilliseconds((MainContent.TCoreLoginTime <= 0 ? 1000 : MainContent.TCoreLoginTime) / 20);
                loginTimer.IsEnabled = true;
                int count = 1;
                // count starts at 1, so ticks write 5, 10, … up to 80 after 16 ticks. The next
                // tick sees 80, which is not below 80, and stops the timer. A real value of 80 or
                // more from OnFrameworkMessageEx also ends it this way.
                loginTimer.Tick += (timerSender, timerArgs) =>
                {
                    if (progress.Value < 80)
                    {
                        progress.Value = (double)(count * 5);
                        count++;
                    }
                    else
                    {
                        loginTimer.Stop();
                        loginTimer = null;
                    }
                };

                // The delay comes from the app property TimeToShowCancelLogin. Unparsable text or
                // 0 both fall back to 10000 ms.
                string temp = Func.GetAppCommonProperty("TimeToShowCancelLogin", "10000").ToString();
                int ii = 0;
                int.TryParse(temp, out ii);
                if (ii == 0)
                {
                    ii = 10 * 1000;
                }
                showCancelTimer = new System.Windows.Threading.DispatcherTimer();
                showCancelTimer.Interval = TimeSpan.FromMilliseconds(ii);
                showCancelTimer.IsEnabled = true;
                // Fires once and then stops. It gives column 0 the full width so the lone "Cancel
                // Login" button is centred without margins.
                showCancelTimer.Tick += (timerSender, timerArgs) =>
                {
                    grid_buttons.ColumnDefinitions[0].Width = new GridLength(1, GridUnitType.Star);
                    grid_buttons.ColumnDefinitions[1].Width = new GridLength(0);
                    btn_ok.Margin = new Thickness(0);
                    btn_cancel.Margin = new Thickness(0);
                    grid_buttons.Visibility = Visibility.Visible;
                    btn_ok.Visibility = Visibility.Visible;
                    showCancelTimer.Stop();
                    showCancelTimer = null;
                };
            }

            // When only one button is visible, its column takes all the width and the other column
            // collapses to zero, so the button spans the grid. With both or neither visible, the
            // column layout from InitializeComponent is kept.
            if (btn_ok.Visibility != Visibility.Visible&&btn_cancel.Visibility==Visibility.Visible)
            {
                this.grid_buttons.ColumnDefinitions[0].Width = new GridLength(0);
                this.grid_buttons.ColumnDefinitions[1].Width = new GridLength(1, GridUnitType.Star);
                this.btn_ok.Margin = new Thickness(0);
                this.btn_cancel.Margin = new Thickness(0);
            }
            else if (btn_ok.Visibility == Visibility.Visible && btn_cancel.Visibility != Visibility.Visible)
            {
                this.grid_buttons.ColumnDefinitions[0].Width = new GridLength(1, GridUnitType.Star);
                this.grid_buttons.ColumnDefinitions[1].Width = new GridLength(0);
                this.btn_ok.Margin = new Thickness(0);
                this.btn_cancel.Margin = new Thickness(0);
            }
        }

        /// <summary>
        /// Clears the shared flag on every close, including closes through DialogResult, Close or
        /// the close image.
        /// </summary>
        void DialogWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            isShowingWindow = false;
        }


        /// <summary>
        /// Every branch ends with DialogResult false. Setting DialogResult works only on a dialog
        /// shown with ShowDialog; otherwise WPF throws InvalidOperationException, which lands in
        /// the catch and skips GrayWindow(false).
        /// </summary>
        void btn_cancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (m_type == 1)
                {
                    // Type 1 dialogs are counted on MainContent. For example, with two open, the
                    // first cancel leaves 1 and the border stays. The second cancel reaches 0 and
                    // collapses DisableWindowBorder on the main window.
                    MainContent.self.UpdateConfirmDialogCount--;
                    if (MainContent.self.UpdateConfirmDialogCount == 0)
                    {
                        Border disableBorder = I4Framework.Prop.MainWindow.FindName("DisableWindowBorder") as Border;
                        if (disableBorder != null)
                        {
                            disableBorder.Visibility = Visibility.Collapsed;
                        }
                    }
                    this.DialogResult = false;
                }
                else if (m_type == 2)
                {
                    this.DialogResult = false;
                }
                else if (m_type == 3 || m_type == 5 || m_type == 8 || m_type == 9
                    || m_type == 13)
                {
                    // GrayWindow(false) here is followed by the same call after the if chain, so
                    // these types make it twice.
                    this.DialogResult = false;
                    MainContent.GrayWindow(false);
                }
                else if (m_type == 12 || m_type == 16
                    || m_type == 17 || m_type == 18 || m_type == 19 || m_type == 20
                    || m_type == 22 || m_type == 24 || m_type == 26 || m_type == 27 || m_type == 28)
                {
                    this.DialogResult = false;
                }
                else
                {
                    this.DialogResult = false;
                }
                // Reached after every branch unless setting DialogResult threw first.
                MainContent.GrayWindow(false);
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Branches on the dialog type: run a system update, act on an app update, kill a process,
        /// cancel login, or just return DialogResult true. Exceptions from every branch are logged
        /// and swallowed.
        /// </summary>
        void btn_ok_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // These types do not set DialogResult or close the window here, so the dialog
                // remains unless DoSystemUpdate ends it. An update failure is logged by the inner
                // catch.
                if (m_type == 1 || m_type == 8 || m_type == 9)
                {
                    try
                    {
                        MainContent.DoSystemUpdate();
                    }
                    catch (Exception ex)
                    {
                        Func.SystemLogger(Define.LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace);
                    }
                }
                else if (m_type == 2)
                {
                    // Setting DialogResult first closes this modal dialog before any follow-up
                    // dialog opens or the update starts.
                    DialogResult = true;
                    // If btn3 or MenuBar.btn4 is visible, the system itself needs updating first,
                    // so the type 8 prompt is shown instead of updating the app.
                    if (MainContent.self.btn3.Visibility == Visibility.Visible || (MenuBar.btn4 != null && MenuBar.btn4.Visibility == Visibility.Visible))
                    {
                        DialogWindow dialog = new DialogWindow(8);
                        try
                        {
                            // This overrides the owner and placement the type 8 constructor chose.
                            // MainWindowPostfix "4" keeps the owner but centres on screen.
                            dialog.Owner = Application.Current.MainWindow;
                            if (MainContent.MainWindowPostfix == "4")
                            {
                                dialog.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
                            }
                        }
                        catch (Exception)
                        {
                            // If the owner cannot be set, the dialog stands alone. It is then
                            // shown in the taskbar with a title built from the login window title
                            // resource plus the culture-specific Postfix value.
                            dialog.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
                            dialog.ShowInTaskbar = true;
                            dialog.Title = Func.GetResource("App.LoginWindowTitle", Func.GetResource("App.Name", "") + "").ToString() + Func.GetAppGlobalPermanentData("Postfix." + I4Framework.Prop.AppCulture, "", false);
                        }
                        dialog.ShowDialog();
                        dialog.Activate();

                    }
                    else
                    {
                        // Clears a download cancel flag before the app update starts.
                        APPManager.Download.DownloadingApp.cancelDownload = false;
                        // The list walk below runs only when NewAppManager is neither "1" nor "2".
                        // Under those values no update is started from this dialog.
                        if (!(MainContent.NewAppManager == "1" || MainContent.NewAppManager == "2"))
                        {
                            foreach (object item in AppList.self.stackPanel1.Children)
                            {
                                AppListItem tempItem = item as AppListItem;
                                if (tempItem != null)
                                {
                                    // The first item matching this.appId ends the loop whether or
                                    // not an update is pending. Later duplicates are never
                                    // examined.
                                    if (tempItem.appId == this.appId)
                                    {
                                        // The app is marked in hash_waitToExec_app before DoUpdate
                                        // starts, so the update path can find it waiting to run
                                        // afterwards.
                                        if (MainContent.self.hash_update_app.ContainsKey(tempItem.appId))
                                        {
                                            MainContent.self.hash_waitToExec_app[this.appId] = this.appId;
                                            tempItem.DoUpdate(false, true);
                                            break;
                                        }
                                        else
                                        {
                                            break;
                                        }
                                    }
                                }
                            }
                        }

                    }
                }
                else if (m_type == 3 || m_type == 5 || m_type == 10 || m_type == 11 || m_type == 13 || m_type==27 || m_type==28 || m_type==29 || m_type==30)
                {
                    // These types confirm and also restore the main window. Type 38 is not listed
                    // and reaches the final else, returning true without GrayWindow(false).
                    this.DialogResult = true;
                    MainContent.GrayWindow(false);
                }
                else if (m_type == 12 || m_type == 14
                    || m_type == 16 || m_type == 17 || m_type == 18 || m_type == 19)
                {
                    this.DialogResult = true;
                }
                else if (m_type == 25)
                {
                    // Disabling the button first stops a second click from starting another kill
                    // and another reconnect timer.
                    btn_ok.IsEnabled = false;
                    Func.SystemLogger(Define.LogStatus.SYSTEM, this, "取消登入 Kill TCore.exe... start");
                    MainContent.KillProcess("TCore", false, true);
                    Func.SystemLogger(Define.LogStatus.SYSTEM, this, "取消登入 Kill TCore.exe... ok");
                    // Closes with Close because the login screen may be shown modelessly. It also
                    // clears Common.loadingDialog so nothing else uses this closed window.
                    this.Close();
                    Common.loadingDialog = null;
                    Common.loginData.LoginEnable = false;
                    // Polls every 5000 ms. While TCore is not running, each tick calls
                    // ConnectTCore(true) again; once TCore is found the timer stops.
                    int time = 5000;
                    connectTCoreTimer = new System.Windows.Threading.DispatcherTimer();
                    connectTCoreTimer.Interval = TimeSpan.FromMilliseconds(time);
                    connectTCoreTimer.IsEnabled = true;
                    connectTCoreTimer.Tick += (timerSender, timerArgs) =>
                    {
                        bool check = MainContent.CheckProcess("TCore");
                        if (!check)
                        {
                            MainContent.ConnectTCore(true);
                        }
                        else
                        {
                            connectTCoreTimer.Stop();
                            connectTCoreTimer = null;
                        }
                    };
                }
                else if (m_type == 4)
                {
                    // Tag is expected to hold the full path of the launched executable. If Tag is
                    // null or the file does not exist, nothing is killed and the window still
                    // closes.
                    if (this.Tag != null)
                    {
                        string fullpath = this.Tag.ToString();
                        if (File.Exists(fullpath))
                        {
                            FileInfo fi = new FileInfo(fullpath);
                            // The process name is the file name without its extension. For
                            // example, C:\apps\Foo.exe gives Name "Foo.exe" and Extension ".exe",
                            // so "Foo" is killed.
                            MainContent.KillProcess(fi.Name.Replace(fi.Extension, ""), false, true);
                        }
                    }
                    this.Close();
                    MainContent.GrayWindow(false);
                }
                else
                {
                    // Default for types not listed above, such as 21, 38, 40 to 55 and the
                    // single-OK notices.
                    this.DialogResult = true;
                }
            }
            catch (Exception ex)
            {
                // Any failure, including setting DialogResult on a modeless window, is logged with
                // its stack trace and the dialog stays open.
                Func.SystemLogger(Define.LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// 透過Var_Message觸發執行
        /// </summary>
        /// <param name="MsgType"></param>
        /// <param name="MsgData"></param>
        public void OnFrameworkMessageEx(object sender, Define.MessageType MsgType, object MsgData, object Group)
        {
            // Only the type 25 constructor registers this window, so in practice these messages
            // reach only the login progress dialog.
            if (Group.ToString() == "UpdateLoginProgress")
            {
                // MsgData must be an integer in text form. int.Parse throws on anything else, and
                // this method does not catch it.
                int check = int.Parse(MsgData.ToString());
                progress.Value = check;
                // Once a real value arrives the simulated timer is stopped, so it cannot overwrite
                // the reported progress on its next tick.
                if(loginTimer!=null)
                {
                    loginTimer.Stop();
                    loginTimer = null;
                }
            }
        }
    }
}
