/*
 * A WPF login window that binds to the shared Common.loginData and shows an optional banner page.
 * It wires its controls to handlers, most of which delegate to Common: login, register, forgot
 * password, and the proxy and server-list dialogs. Each time the window becomes visible, it
 * reloads the auto-login and remember-password state from stored properties. The first time it is
 * hidden, it shows a notify-icon balloon. Pressing Enter in either text field runs the same path
 * as the login button, and a close request is cancelled and passed to Common.LoginWindowClosing.
 */
using I4Framework;
using System;
using System.Windows;
using System.Windows.Input;
using Exception = System.Exception;

namespace APPManager
{
    /// <summary>
    /// TCoreLoginWindow2.xaml 的互動邏輯
    /// </summary>
    public partial class TCoreLoginWindow2 : System.Windows.Window
    {
        /// <summary>
        /// Static, so every instance shares it. It is set to false the first time the window is not
        /// visible inside the visibility handler, so the balloon is shown at most once per process.
        /// </summary>
        static Boolean isFirstTimeHideWindow = true;
        public TCoreLoginWindow2()
        {
            try
            {
                InitializeComponent();

                // The window's bindings read and write the shared Common.loginData object rather
                // than a per-window copy.
                this.DataContext = Common.loginData;

                Common.loginData.ShowErrMsg = false;
                // An empty BannerUrl collapses the browser. A value starting with "http" is used
                // as an absolute URI. Any other value is appended to Prop.AppRootPath and loaded
                // only if that file exists; otherwise the browser stays visible with no source.
                String url_maintool_banner = Func.GetAppGlobalPermanentData("BannerUrl", "", false);
                if (url_maintool_banner != "")
                {
                    if (url_maintool_banner.StartsWith("http"))
                    {
                        this.webBrowser.Source = new Uri(url_maintool_banner);
                    }
                    else
                    {
                        url_maintool_banner = Prop.AppRootPath + url_maintool_banner;
                        if (System.IO.File.Exists(url_maintool_banner))
                        {
                            this.webBrowser.Source = new Uri(url_maintool_banner);
                        }
                    }
                }
                else
                {
                    this.webBrowser.Visibility = Visibility.Collapsed;
                }


                this.image_forget.MouseLeftButtonDown += image_forget_MouseLeftButtonDown;
                this.btn_login.Click += btn_login_Click;
                this.btn_register.Click += btn_register_Click;
                this.checkbox_autoLogin.Click += checkbox_autoLogin_Click;
                this.checkbox_remberPwd.Click += checkbox_remberPwd_Click;

                this.btn_add.Click += btn_add_Click;
                this.btn_proxy.Click += btn_proxy_Click;
                this.text_id.KeyDown += text_id_KeyDown;
                this.text_pwd.KeyUp += text_pwd_KeyUp;

                this.text_forgetPwd.MouseLeftButtonUp += text_forgetPwd_MouseLeftButtonUp;
                this.Closing += TCoreLoginWindow_Closing;
                this.Loaded += TCoreLoginWindow_Loaded;
                this.IsVisibleChanged += TCoreLoginWindow_IsVisibleChanged;
                // The key "Algo" shows the register button and the forgot-password text. Any other
                // non-empty key hides both plus the forget image. An empty key leaves the
                // visibility set in the XAML.
                if (Func.GetAppGlobalPermanentData("LoginWindowKey", "", false) == "Algo")
                {
                    btn_register.Visibility = Visibility.Visible;
                    text_forgetPwd.Visibility = Visibility.Visible;

                }else if (Func.GetAppGlobalPermanentData("LoginWindowKey", "", false) != "")
                {
                    btn_register.Visibility = Visibility.Collapsed;
                    text_forgetPwd.Visibility = Visibility.Collapsed;
                    image_forget.Visibility = Visibility.Collapsed;
                }


            }
            catch (Exception ex)
            {
                // The window cannot work if setup fails, so after logging, the whole process exits
                // with code 0.
                Func.SystemLogger(Define.LogStatus.Error, this, ex.Message + System.Environment.NewLine + ex.StackTrace);
                System.Environment.Exit(0);
            }
        }

        /// <summary>
        /// Enter submits the login. Most other keys that can edit the text clear Common.pwd_save,
        /// so a remembered password shown as a mask is dropped once the user types. Modifiers, Tab,
        /// F1 to F12, CapsLock, NumLock, Insert, Escape, System, Home, Page Up/Down and the arrow
        /// keys are excluded, so they keep it. Backspace and Delete do clear it.
        /// </summary>
        private void text_pwd_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.Key == Key.Return)
                {
                    // Null sender and args are passed because btn_login_Click does not read them.
                    btn_login_Click(null, null);
                }
                else if (e.Key != System.Windows.Input.Key.LeftCtrl && e.Key != System.Windows.Input.Key.RightCtrl
                                                                    && e.Key != System.Windows.Input.Key.LeftShift && e.Key != System.Windows.Input.Key.RightShift
                                                                    && e.Key != System.Windows.Input.Key.LeftAlt && e.Key != System.Windows.Input.Key.RightAlt
                                                                    && e.Key != System.Windows.Input.Key.LWin && e.Key != System.Windows.Input.Key.RWin
                                                                    && e.Key != System.Windows.Input.Key.Tab)
                {
                    if (e.Key < System.Windows.Input.Key.F1 || e.Key > System.Windows.Input.Key.F12)
                    {
                        if (e.Key != System.Windows.Input.Key.Capital && e.Key != System.Windows.Input.Key.System && e.Key != System.Windows.Input.Key.Home && e.Key != System.Windows.Input.Key.Next && e.Key != System.Windows.Input.Key.Prior && e.Key != System.Windows.Input.Key.Insert && e.Key != System.Windows.Input.Key.NumLock && e.Key != System.Windows.Input.Key.Up && e.Key != System.Windows.Input.Key.Down && e.Key != System.Windows.Input.Key.Left && e.Key != System.Windows.Input.Key.Right && e.Key != System.Windows.Input.Key.Escape)
                        {
                            Common.pwd_save = "";
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.Error, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        private void image_forget_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Common.ForgetPwd();
        }

        private void text_forgetPwd_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Common.ForgetPwd();
        }

        private void btn_register_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Common.RegisterAccount();
        }

        private void btn_proxy_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Common.ShowProxySettingWindow();
        }

        private void TCoreLoginWindow_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                // Only the first transition to a not-visible state is acted on; after that the
                // flag stays false.
                if (isFirstTimeHideWindow)
                {
                    if (this.Visibility != Visibility.Visible)
                    {
                        isFirstTimeHideWindow = false;
                        MainContent.ShowNotifyIconBalloon();
                    }
                }
                // For an algo OEM build, the checkbox and password refresh below is skipped unless
                // algo_oem_enable_auto_login is "1".
                if (!Common.is_algo_oem || Common.algo_oem_enable_auto_login == "1")
                {
                    if (this.Visibility == Visibility.Visible)
                    {
                        // Only "1" checks auto-login; the default "" and any other value leave it
                        // unchecked.
                        var autoLogin = Func.GetAppCommonProperty("AutoLogin", "").ToString();
                        if (autoLogin == "1")
                        {
                            this.checkbox_autoLogin.IsChecked = true;
                        }
                        else
                        {
                            this.checkbox_autoLogin.IsChecked = false;
                        }
                        // With the default "0", remember-password is off, and the bound field, the
                        // plain password and its MD5 form are all cleared.
                        var rememberPwd = Func.GetAppCommonProperty("RememberPwd", "0").ToString();
                        if (rememberPwd == "0")
                        {
                            this.checkbox_remberPwd.IsChecked = false;
                            Common.loginData.Pwd = "";
                            Common.pwd = "";
                            Common.pwd_md5 = "";
                        }
                        else
                        {
                            this.checkbox_remberPwd.IsChecked = true;
                            Common.pwd_save = Func.GetAppCommonProperty("MemberPwd", "").ToString();
                            Common.pwd_save_rsa = Func.GetAppCommonProperty("MemberPwd2", "").ToString();
                            // The ten-character mask stands in for the stored password and is set
                            // only when both stored forms are non-empty. If either is empty,
                            // loginData.Pwd keeps whatever value it already had.
                            if (Common.pwd_save.Length > 0 && Common.pwd_save_rsa.Length > 0)
                            {
                                Common.loginData.Pwd = "xxxxxxxxxx";
                            }

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.Error, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        private void TCoreLoginWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Initialization of the checkboxes, fields, proxy button and server combo box is
            // handed to Common.LoginWindowLoaded together with this window's controls.
            Common.LoginWindowLoaded(this.checkbox_remberPwd, this.checkbox_autoLogin, text_id, text_pwd, btn_proxy, combobox_server, null, null, true);
        }

        private void TCoreLoginWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Cancelling here means the window is never closed directly; Common.LoginWindowClosing
            // decides what happens instead.
            e.Cancel = true;
            Common.LoginWindowClosing();
        }

        private void text_id_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // Enter in the id field starts a login just as the button does.
                if (e.Key == System.Windows.Input.Key.Return)
                {
                    btn_login_Click(null, null);
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.Error, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        private void btn_add_Click(object sender, RoutedEventArgs e)
        {
            // The server combo box is passed so the server-list window can work on it.
            Common.ShowServerListWindow(combobox_server);
        }

        private void checkbox_autoLogin_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The new state is passed to Common.SetAutoLogin along with the remember-password
            // checkbox.
            if (this.checkbox_autoLogin.IsChecked == true)
            {
                Common.SetAutoLogin(true, this.checkbox_remberPwd);
            }
            else
            {
                Common.SetAutoLogin(false, this.checkbox_remberPwd);
            }
        }

        private void checkbox_remberPwd_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (this.checkbox_remberPwd.IsChecked == true)
            {
                // The new state is passed to Common.SetRememberPwd along with the auto-login
                // checkbox.
                Common.SetRememberPwd(true, this.checkbox_autoLogin);
            }
            else
            {
                Common.SetRememberPwd(false, this.checkbox_autoLogin);
            }
        }

        private void btn_login_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Clearing Common.autoLogin before Common.DoLogin marks this login as started from the
            // button or Enter key rather than automatically.
            Common.autoLogin = false;
            
            Common.DoLogin(combobox_server, null , null, text_id, text_pwd, 0);
        }
    }
}
