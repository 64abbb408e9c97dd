/*
 * Code-behind for a login window that builds its broker and connection pickers, a banner browser
 * and its event wiring, and hands the real login, close, proxy and server-list work to the shared
 * Common helper. The constructor reads app-wide settings to decide which controls are shown and
 * enabled, and it binds the window to Common.loginData. Loaded fills the broker group combo, and
 * setting its selection fills the connection combo, so the saved ConnectType values must be read
 * before any selection is made. Each time the window becomes visible, the checkboxes and the
 * password placeholder are refreshed from stored properties, and typing in the password box drops
 * the remembered password.
 */
using I4Framework;
using ReadINI;
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;

namespace APPManager
{
    /// <summary>
    /// TCoreLoginWindow3.xaml 的互動邏輯
    /// </summary>
    public partial class TCoreLoginWindow3 : Window
    {
        /// <summary>
        /// Static, so the notify-icon balloon is shown only on the first hide in the whole process,
        /// not once per window instance.
        /// </summary>
        private static bool isFirstTimeHideWindow = true;
        private BrokerList brokerList = new BrokerList();
        /// <summary>
        /// Static flag that lets the first banner navigation in the process load inside the window
        /// and sends every later one to an external handler.
        /// </summary>
        private static bool willNavigate;
        /// <summary>
        /// Saved broker group key. It is read in Loaded and matched against the dictionary keys
        /// that are stored as item Tags.
        /// </summary>
        private string ConnectType1 = "";
        /// <summary>
        /// Saved connection display name. It is matched against item Content, not Tag, when the
        /// connection combo is rebuilt.
        /// </summary>
        private string ConnectType2 = "";

        public TCoreLoginWindow3()
        {
            // Any failure while building the window is logged and ends the process with exit code
            // 0, so a half-built login window is never shown.
            try
            {
                InitializeComponent();

                // A stored value of "1" only hides the auto-login checkbox. Its checked state is
                // still set later in IsVisibleChanged.
                string disable_auto_login = Func.GetAppGlobalPermanentData("DisableAutoLogin", "0", false);
                if (disable_auto_login == "1")
                {
                    checkbox_autoLogin.Visibility = Visibility.Hidden;
                }

                Common.isCTP = true;

                this.DataContext = Common.loginData;
                Common.loginData.ShowErrMsg = false;

                // An empty BannerUrl hides the browser. A value starting with "http" (which also
                // covers "https") is loaded as given. Any other value is a path under
                // Prop.AppRootPath and is loaded only if the file exists, so a missing file leaves
                // the browser visible with no content.
                string banner = Func.GetAppGlobalPermanentData("BannerUrl", "", false);
                if (banner != "")
                {
                    if (banner.StartsWith("http"))
                    {
                        webBrowser.Source = new Uri(banner);
                    }
                    else
                    {
                        banner = Prop.AppRootPath + banner;
                        if (File.Exists(banner))
                        {
                            webBrowser.Source = new Uri(banner);
                        }
                    }
                }
                else
                {
                    webBrowser.Visibility = Visibility.Hidden;
                }

                image_forget.MouseLeftButtonDown += image_forget_MouseLeftButtonDown;
                btn_login.Click += btn_login_Click;
                btn_register.Click += btn_register_Click;
                checkbox_autoLogin.Click += checkbox_autoLogin_Click;
                checkbox_remberPwd.Click += checkbox_remberPwd_Click;
                btn_add.Click += btn_add_Click;
                btn_proxy.Click += btn_proxy_Click;
                text_id.KeyDown += text_id_KeyDown;
                text_pwd.KeyUp += text_pwd_KeyUp;
                text_id.GotFocus += text_id_GotFocus;
                text_pwd.GotFocus += text_pwd_GotFocus;

                text_forgetPwd.MouseLeftButtonUp += text_forgetPwd_MouseLeftButtonUp;

                Closing += TCoreLoginWindow_Closing;
                Loaded += TCoreLoginWindow_Loaded;
                IsVisibleChanged += TCoreLoginWindow_IsVisibleChanged;

                if (Func.GetAppGlobalPermanentData("LoginWindowKey", "", false) == "Algo")
                {
                    btn_register.Visibility = Visibility.Visible;
                    text_forgetPwd.Visibility = Visibility.Visible;
                }

                // Any non-empty LoginWindowKey, "Algo" included, ends with register,
                // forgot-password text and forgot image hidden, because this check runs after the
                // one above.
                if (Func.GetAppGlobalPermanentData("LoginWindowKey", "", false) != "")
                {
                    btn_register.Visibility = Visibility.Hidden;
                    text_forgetPwd.Visibility = Visibility.Hidden;
                    image_forget.Visibility = Visibility.Hidden;
                }

                //OEM指定的broker有定義自動登入的控制欄位, 如假設值為0則無自動登入功能
                if (Common.is_algo_oem == true && Common.algo_oem_enable_auto_login == "0")
                {
                    // With OEM auto-login switched off, both checkboxes are disabled and dimmed,
                    // and the stored flags and both saved password forms are cleared, so no later
                    // visibility refresh can restore a remembered password.
                    checkbox_autoLogin.IsEnabled = false;
                    checkbox_remberPwd.IsEnabled = false;
                    checkbox_autoLogin.Opacity = 0.5;
                    checkbox_remberPwd.Opacity = 0.5;
                    Func.SetAppCommonProperty("AutoLogin", "0", false, null);
                    Func.SetAppCommonProperty("RememberPwd", "0", false, null);
                    Func.SetAppCommonProperty("MemberPwd", "", false, null);//成功登入後不儲存密碼
                    Func.SetAppCommonProperty("MemberPwd2", "", false, null);//成功登入後不儲存密碼
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace);
                Environment.Exit(0);
            }
        }

        private void text_pwd_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // Selecting all text on focus lets a new password overwrite the placeholder shown
                // when a password is remembered.
                text_pwd.SelectAll();
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        private void text_id_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                text_id.SelectAll();
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        private void text_pwd_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.Key == Key.Enter)
                {
                    // Enter submits directly. The login handler ignores its arguments, so null is
                    // passed.
                    btn_login_Click(null, null);
                }
                else if (e.Key == Key.LeftCtrl ||
                        e.Key == Key.RightCtrl ||
                        e.Key == Key.LeftShift ||
                        e.Key == Key.RightShift ||
                        e.Key == Key.LeftAlt ||
                        e.Key == Key.RightAlt ||
                        e.Key == Key.LWin ||
                        e.Key == Key.RWin ||
                        e.Key == Key.Tab ||
                        (e.Key >= Key.F1 && e.Key <= Key.F12) ||
                        e.Key == Key.Capital ||
                        e.Key == Key.System ||
                        e.Key == Key.Home ||
                        e.Key == Key.PageDown ||
                        e.Key == Key.PageUp ||
                        e.Key == Key.Insert ||
                        e.Key == Key.NumLock ||
                        e.Key == Key.Up ||
                        e.Key == Key.Down ||
                        e.Key == Key.Left ||
                        e.Key == Key.Right ||
                        e.Key == Key.Escape
                    )
                {
                    //不做任何處理
                }
                else
                {
                    // Any key not in the list above counts as an edit, Backspace and Delete
                    // included, and clears the remembered password loaded in IsVisibleChanged.
                    // Navigation and modifier keys leave it alone.
                    Common.pwd_save = "";
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        private void combobox_group_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // The connection list is rebuilt from scratch on every group change, and it stays
                // empty when no group is selected (as when Loaded clears the group items).
                combobox_connect.Items.Clear();

                var item = combobox_group.SelectedItem as ComboBoxItem;
                if (item != null)
                {
                    string id = item.Tag.ToString();
                    int find = -1;
                    // Session keys and names are parallel lists for the same broker id and are
                    // paired by index, so the name list must be at least as long as the key list.
                    // An id missing from either dictionary throws, which is logged.
                    var list = BrokerList.dict_BrokerSessionKey[id];
                    var list2 = BrokerList.dict_BrokerSessionName[id];
                    for (int i = 0; i < list.Count; i++)
                    {
                        string value = list[i];
                        string content = list2[i];

                        ComboBoxItem comboboxListItem2 = new ComboBoxItem();
                        comboboxListItem2.Tag = value;
                        comboboxListItem2.Content = content;
                        combobox_connect.Items.Add(comboboxListItem2);

                        // Matches on display name. With names ["A","B","A"] and ConnectType2 "A",
                        // find ends as 2 because the last match wins; with no match the first item
                        // is selected.
                        if (ConnectType2 == content)
                        {
                            find = combobox_connect.Items.Count - 1;
                        }
                    }

                    if (find < 0)
                    {
                        if (combobox_connect.Items.Count > 0)
                        {
                            combobox_connect.SelectedIndex = 0;
                        }
                    }
                    else
                    {
                        combobox_connect.SelectedIndex = find;
                    }
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace);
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

        private void btn_register_Click(object sender, RoutedEventArgs e)
        {
            Common.RegisterAccount();
        }

        private void btn_proxy_Click(object sender, RoutedEventArgs e)
        {
            Common.ShowProxySettingWindow();
        }

        private void TCoreLoginWindow_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                // Fires on both show and hide. Only the first transition away from Visible
                // triggers the tray balloon.
                if (isFirstTimeHideWindow && this.Visibility != Visibility.Visible)
                {
                    isFirstTimeHideWindow = false;
                    MainContent.ShowNotifyIconBalloon();
                }

                //OEM指定的broker有定義自動登入的控制欄位, 如值不為1則無自動登入功能
                if (Common.is_algo_oem == false || Common.algo_oem_enable_auto_login == "1")
                {
                    if (this.Visibility == Visibility.Visible)
                    {
                        string auto = Func.GetAppCommonProperty("AutoLogin", "").ToString();
                        if (auto == "1")
                        {
                            checkbox_autoLogin.IsChecked = true;
                        }
                        else
                        {
                            checkbox_autoLogin.IsChecked = false;
                        }

                        string remberPwd = Func.GetAppCommonProperty("RememberPwd", "0").ToString();
                        // With remember-password off, every in-memory password form is wiped so a
                        // previous session's value is not reused.
                        if (remberPwd == "0")
                        {
                            checkbox_remberPwd.IsChecked = false;
                            Common.loginData.Pwd = "";
                            Common.pwd = "";
                            Common.pwd_md5 = "";
                        }
                        else
                        {
                            checkbox_remberPwd.IsChecked = true;
                            Common.pwd_save = Func.GetAppCommonProperty("MemberPwd", "").ToString();
                            Common.pwd_save_rsa = Func.GetAppCommonProperty("MemberPwd2", "").ToString();
                            // The placeholder is shown only when both stored forms are present.
                            // With either one empty, the password field keeps whatever it held.
                            if (Common.pwd_save.Length > 0 && Common.pwd_save_rsa.Length > 0)
                            {
                                Common.loginData.Pwd = "xxxxxxxxxx"; //只顯示指定長度的密碼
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

        private void TCoreLoginWindow_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                combobox_group.Items.Clear();
                // Removing before adding keeps a single subscription if Loaded fires more than
                // once. The Clear above runs first, while any earlier subscription may still be
                // attached.
                combobox_group.SelectionChanged -= combobox_group_SelectionChanged;
                combobox_group.SelectionChanged += combobox_group_SelectionChanged;

                ConnectType1 = Func.GetAppCommonProperty("ConnectType1", "").ToString();
                // Both saved values must be read before SelectedIndex is set below, because that
                // assignment raises SelectionChanged, which reads ConnectType2 to pick the
                // connection.
                ConnectType2 = Func.GetAppCommonProperty("ConnectType2", "").ToString();

                int find = -1;

                // Keys are unique, so at most one item matches ConnectType1. Its index becomes the
                // selection, and with no match the first group is used when any exist.
                foreach (string key in BrokerList.dict_BrokerList.Keys)
                {
                    ComboBoxItem comboboxItem1 = new ComboBoxItem();
                    comboboxItem1.Tag = key;
                    comboboxItem1.Content = BrokerList.dict_BrokerList[key];
                    combobox_group.Items.Add(comboboxItem1);

                    if (key == ConnectType1)
                    {
                        find = combobox_group.Items.Count - 1;
                        ConnectType1 = "";
                    }
                }

                if (find == -1)
                {
                    if (combobox_group.Items.Count > 0)
                    {
                        combobox_group.SelectedIndex = 0;
                    }
                }
                else
                {
                    combobox_group.SelectedIndex = find;
                }

                // Called after both combos are filled and selected, so the shared
                // Common.LoginWindowLoaded step sees the final broker and connection choices.
                Common.LoginWindowLoaded(checkbox_remberPwd, checkbox_autoLogin, text_id, text_pwd, btn_proxy, combobox_server, combobox_group, combobox_connect, true);
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        private void TCoreLoginWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Closing is always cancelled, so the window is never closed through this path. What
            // happens instead is left to Common.LoginWindowClosing.
            e.Cancel = true;
            Common.LoginWindowClosing();
        }

        private void text_id_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.Key == Key.Enter)
                {
                    btn_login_Click(null, null);
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        private void btn_add_Click(object sender, RoutedEventArgs e)
        {
            Common.ShowServerListWindow(combobox_server);
        }

        private void checkbox_autoLogin_Click(object sender, RoutedEventArgs e)
        {
            // The null check adds nothing after the equality test: only a checked state counts as
            // true, and unchecked or indeterminate go to the false branch.
            if (checkbox_autoLogin.IsChecked == true && checkbox_autoLogin.IsChecked.HasValue)
            {
                Common.SetAutoLogin(true, checkbox_remberPwd);
            }
            else
            {
                Common.SetAutoLogin(false, checkbox_remberPwd);
            }
        }

        private void checkbox_remberPwd_Click(object sender, RoutedEventArgs e)
        {
            // Same pattern as auto-login. The other checkbox is passed in so the shared helper can
            // update it as well.
            if (checkbox_remberPwd.IsChecked == true && checkbox_remberPwd.IsChecked.HasValue)
            {
                Common.SetRememberPwd(true, checkbox_autoLogin);
            }
            else
            {
                Common.SetRememberPwd(false, checkbox_autoLogin);
            }
        }

        private void btn_login_Click(object sender, RoutedEventArgs e)
        {
            // Clearing the flag marks this as a manual login, whether it comes from the button or
            // from Enter in either text box, before the shared login runs with type 0.
            Common.autoLogin = false;
            Common.DoLogin(combobox_server, combobox_group, combobox_connect, text_id, text_pwd, 0);
        }

        /// <summary>
        /// Public entry point that runs the same shared login with a caller-chosen type. It does
        /// not touch Common.autoLogin.
        /// </summary>
        public void DoLogin(bool isCTP, int type)
        {
            Common.DoLogin(combobox_server, combobox_group, combobox_connect, text_id, text_pwd, type);
        }

        private void webBrowser_Navigating(object sender, System.Windows.Navigation.NavigatingCancelEventArgs e)
        {
            try
            {
                // The first navigation is the banner itself loading, so it is let through and the
                // flag is flipped.
                if (willNavigate == false)
                {
                    willNavigate = true;
                    return;
                }

                // Every later navigation is cancelled in the embedded browser. Only absolute http
                // or https links are passed to Process.Start, and all other schemes or relative
                // links are simply dropped.
                e.Cancel = true;
                Uri uri = e.Uri;
                if (!uri.IsAbsoluteUri ||
                    (!string.Equals(uri.Scheme, Uri.UriSchemeHttp, StringComparison.OrdinalIgnoreCase) &&
                     !string.Equals(uri.Scheme, Uri.UriSchemeHttps, StringComparison.OrdinalIgnoreCase)))
                {
                    return;
                }

                ProcessStartInfo info = new ProcessStartInfo
                {
                    FileName = uri.AbsoluteUri,
                };
                Process.Start(info);
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }
    }
}
