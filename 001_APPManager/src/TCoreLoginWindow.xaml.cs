/*
 * Login window whose form is bound to the shared Common.loginData. Its buttons, checkboxes and
 * keys forward to Common helpers that do the login, registration, proxy and server-list work. The
 * constructor wires every handler and applies layout options read from
 * Func.GetAppGlobalPermanentData. Each time the window becomes visible, the auto-login and
 * remember-password checkboxes and the stored password fields in Common are reloaded from
 * Func.GetAppCommonProperty. Closing is always cancelled and handed to Common.LoginWindowClosing,
 * so the same instance stays alive to be shown again, and the first hide in the process triggers
 * MainContent.ShowNotifyIconBalloon.
 */
using I4Framework;
using static I4Framework.Define;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace APPManager
{
    /// <summary>
    /// TCoreLoginWindow.xaml 的互動邏輯
    /// </summary>
    public partial class TCoreLoginWindow : Window
    {
        /// <summary>
        /// Static, so the balloon appears only the first time any login window in the process
        /// becomes hidden, not once per instance.
        /// </summary>
        private static bool isFirstTimeHideWindow = true;

        public TCoreLoginWindow()
        {
            try
            {
                InitializeComponent();
                // The bindings read and write this shared object; later code sets
                // Common.loginData.Pwd directly instead of touching text_pwd.
                DataContext = Common.loginData;

                image_close.MouseUp += image_close_MouseUp;
                btn_login.Click += btn_login_Click;
                btn_register.Click += btn_register_Click;

                checkbox_autoLogin.Click += checkbox_autoLogin_Click;
                checkbox_remberPwd.Click += checkbox_remberPwd_Click;

                btn_add.Click += btn_add_Click;
                btn_proxy.Click += btn_proxy_Click;

                text_id.KeyDown += text_id_KeyDown;
                text_pwd.KeyUp += text_pwd_KeyUp;

                text_forgetPwd.MouseLeftButtonUp += text_forgetPwd_MouseLeftButtonUp;

                image_title.MouseLeftButtonDown += image_title_MouseLeftButtonDown;

                image_login1.MouseLeftButtonDown += image_login_MouseLeftButtonDown;
                image_login2.MouseLeftButtonDown += image_login_MouseLeftButtonDown;
                image_login3.MouseLeftButtonDown += image_login_MouseLeftButtonDown;

                Closing += TCoreLoginWindow_Closing;
                Loaded += TCoreLoginWindow_Loaded;
                IsVisibleChanged += TCoreLoginWindow_IsVisibleChanged;

                // The setting names a resource key, with "GreenButton" as the default; if that
                // resource is not a Style, the as cast assigns null.
                string style = Func.GetAppGlobalPermanentData("LoginButtonStyle" , "GreenButton");
                btn_login.Style = Func.GetResource(style) as Style;

                string showRegisterButton = Func.GetAppGlobalPermanentData("ShowRegisterButton" , "0");

                // With the register button shown, the login button is narrowed to 80 and given a
                // right margin of 5 beside the 80-wide register button.
                if (showRegisterButton == "1")
                {
                    btn_login.Margin = new Thickness(0 , 10 , 5 , 0);
                    btn_login.Width = 80;
                    btn_register.Visibility = Visibility.Visible;
                    btn_register.Width = 80;
                }

                // 登入畫面是否顯示伺服器選項
                // 1 為顯示 , 0 為不顯示 (預設為 1 顯示)
                string showLoginServerOption = Func.GetAppGlobalPermanentData("ShowLoginServerOption" , "1");

                if (showLoginServerOption == "0")
                {
                    stackPanel_loginServer.Visibility = Visibility.Collapsed;
                    // The window height is set to 395 along with collapsing the server panel.
                    this.Height = 395;
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.Error , this , ex.Message + Environment.NewLine + ex.StackTrace);
                // A failure while building the window is logged and then ends the whole process
                // with exit code 0.
                Environment.Exit(0);
            }
        }

        private void text_pwd_KeyUp(object sender , KeyEventArgs e)
        {
            try
            {
                // Enter submits in the same way as the login button; btn_login_Click does not use
                // its null sender and args.
                if (e.Key == Key.Return)
                {
                    btn_login_Click(null , null);
                }
                else if (e.Key != System.Windows.Input.Key.LeftCtrl && e.Key != System.Windows.Input.Key.RightCtrl && e.Key != System.Windows.Input.Key.LeftShift && e.Key != System.Windows.Input.Key.RightShift && e.Key != System.Windows.Input.Key.LeftAlt && e.Key != System.Windows.Input.Key.RightAlt && e.Key != System.Windows.Input.Key.LWin && e.Key != System.Windows.Input.Key.RWin && e.Key != System.Windows.Input.Key.Tab)
                {
                    // Keys whose enum values fall in 90–101, plus Caps Lock, paging, arrows, Home,
                    // Insert, Num Lock, Escape and the System key, also leave it. Any other key,
                    // including Back and Delete, clears Common.pwd_save, the value loaded from
                    // MemberPwd when the password is remembered.
                    if (((int)e.Key < 90 || (int)e.Key > 101) && e.Key != System.Windows.Input.Key.Capital && e.Key != System.Windows.Input.Key.System && e.Key != System.Windows.Input.Key.Home && e.Key != System.Windows.Input.Key.Next && e.Key != System.Windows.Input.Key.Prior && e.Key != System.Windows.Input.Key.Insert && e.Key != System.Windows.Input.Key.NumLock && e.Key != System.Windows.Input.Key.Up && e.Key != System.Windows.Input.Key.Down && e.Key != System.Windows.Input.Key.Left && e.Key != System.Windows.Input.Key.Right && e.Key != System.Windows.Input.Key.Escape)
                    {
                        Common.pwd_save = "";
                    }
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.Error , this , ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        private void image_login_MouseLeftButtonDown(object sender , MouseButtonEventArgs e)
        {
            Image img = sender as Image;

            // All three tab images are dimmed to 0.6 and the clicked one is restored to 1, so
            // exactly one appears selected.
            image_login1.Opacity = 0.6;
            image_login2.Opacity = 0.6;
            image_login3.Opacity = 0.6;

            img.Opacity = 1;

            // Tag "1" shows grid1, "2" shows grid2 and "3" hides both; any other tag changes only
            // the opacities.
            switch (img.Tag.ToString())
            {
                case "1":
                    grid1.Visibility = Visibility.Visible;
                    grid2.Visibility = Visibility.Collapsed;
                    break;
                case "2":
                    grid1.Visibility = Visibility.Collapsed;
                    grid2.Visibility = Visibility.Visible;
                    break;
                case "3":
                    grid1.Visibility = Visibility.Collapsed;
                    grid2.Visibility = Visibility.Collapsed;
                    break;
            }
        }

        private void image_title_MouseLeftButtonDown(object sender , MouseButtonEventArgs e)
        {
            // Lets the user move the window by dragging the title image; DragMove needs the left
            // button held, which this event provides.
            DragMove();
        }

        private void text_forgetPwd_MouseLeftButtonUp(object sender , MouseButtonEventArgs e)
        {
            Common.ForgetPwd();
        }

        private void btn_register_Click(object sender , RoutedEventArgs e)
        {
            Common.RegisterAccount();
        }

        private void btn_proxy_Click(object sender , RoutedEventArgs e)
        {
            Common.ShowProxySettingWindow();
        }

        private void TCoreLoginWindow_IsVisibleChanged(object sender , DependencyPropertyChangedEventArgs e)
        {
            try
            {
                // Visibility is read from the window itself after the change has taken effect, not
                // from e.
                if (isFirstTimeHideWindow && Visibility != Visibility.Visible)
                {
                    isFirstTimeHideWindow = false;
                    MainContent.ShowNotifyIconBalloon();
                }

                if (Visibility == Visibility.Visible)
                {
                    // 登入畫面是否自動登入
                    string autoLogin = Func.GetAppCommonProperty("AutoLogin" , "").ToString();
                    // 登入畫面是否記得密碼
                    string remeberPwd = Func.GetAppCommonProperty("RememberPwd" , "0").ToString();

                    // Only an exact "1" checks auto-login; an empty or missing property unchecks
                    // it.
                    if (autoLogin == "1")
                    {
                        checkbox_autoLogin.IsChecked = true;
                    }
                    else
                    {
                        checkbox_autoLogin.IsChecked = false;
                    }

                    // When the password is not remembered, it is wiped from the bound form and
                    // from Common.pwd and Common.pwd_md5, so each showing starts with an empty
                    // password.
                    if (remeberPwd == "0")
                    {
                        checkbox_remberPwd.IsChecked = false;
                        Common.loginData.Pwd = "";
                        Common.pwd = "";
                        Common.pwd_md5 = "";
                    }
                    else
                    {
                        checkbox_remberPwd.IsChecked = true;
                        Common.pwd_save = Func.GetAppCommonProperty("MemberPwd" , "").ToString();
                        Common.pwd_save_rsa = Func.GetAppCommonProperty("MemberPwd2" , "").ToString();

                        // The password box gets a fixed string of ten x characters only when both
                        // saved values are non-empty; otherwise Pwd keeps whatever it already
                        // held.
                        if (Common.pwd_save.Length > 0 && Common.pwd_save_rsa.Length > 0) Common.loginData.Pwd = "xxxxxxxxxx";
                    }
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.Error , this , ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        private void TCoreLoginWindow_Loaded(object sender , RoutedEventArgs e)
        {
            // Hands the controls to Common's shared login code. This runs on each Loaded event,
            // while the checkbox state is refreshed in IsVisibleChanged every time the window is
            // shown.
            Common.LoginWindowLoaded(checkbox_remberPwd , checkbox_autoLogin , text_id , text_pwd , btn_proxy , combobox_server);
        }

        private void TCoreLoginWindow_Closing(object sender , System.ComponentModel.CancelEventArgs e)
        {
            // Cancelling keeps this window alive; the close is left to Common.LoginWindowClosing,
            // the same call the close image makes.
            e.Cancel = true;
            Common.LoginWindowClosing();
        }

        private void text_id_KeyDown(object sender , KeyEventArgs e)
        {
            try
            {
                // The ID box uses KeyDown, and Enter there submits without touching
                // Common.pwd_save.
                if (e.Key == Key.Return)
                {
                    btn_login_Click(null , null);
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.Error , this , ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        private void btn_add_Click(object sender , RoutedEventArgs e)
        {
            Common.ShowServerListWindow(combobox_server);
        }

        private void checkbox_autoLogin_Click(object sender , RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so an indeterminate state counts as unchecked; the
            // remember-password checkbox is passed along to Common.SetAutoLogin.
            if (checkbox_autoLogin.IsChecked == true)
            {
                Common.SetAutoLogin(true , checkbox_remberPwd);
            }
            else
            {
                Common.SetAutoLogin(false , checkbox_remberPwd);
            }
        }

        private void checkbox_remberPwd_Click(object sender , RoutedEventArgs e)
        {
            // As above, only an explicit true counts as checked, and the auto-login checkbox is
            // handed to Common.SetRememberPwd.
            if (checkbox_remberPwd.IsChecked == true)
            {
                Common.SetRememberPwd(true , checkbox_autoLogin);
            }
            else
            {
                Common.SetRememberPwd(false , checkbox_autoLogin);
            }
        }

        private void btn_login_Click(object sender , RoutedEventArgs e)
        {
            // Common.autoLogin is reset to false before every attempt started here, whether from
            // the button or from Enter in either text box.
            Common.autoLogin = false;
            Common.DoLogin(combobox_server , null , null , text_id , text_pwd , 0);
        }

        private void image_close_MouseUp(object sender , MouseButtonEventArgs e)
        {
            // The close image goes through the same Common.LoginWindowClosing path as the
            // cancelled window close.
            Common.LoginWindowClosing();
        }
    }
}
