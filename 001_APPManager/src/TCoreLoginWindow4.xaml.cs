/*
 * Drives a WPF login window that switches one form among several views: member-ID or mobile-number
 * login, mobile registration, password reset, a QR panel and a broker group/connection picker.
 * Most state is shared rather than held here: the Common.loginData object is the window's
 * DataContext, and static fields of Common such as loginType, LoginFENROLIO and the pwd_save pair
 * carry the mode and saved credentials. Handlers mostly toggle control visibility and hand the
 * real login, reset and closing work to Common. Registration and security-code requests are
 * synchronous form posts whose JSON "code" reply becomes a localized dialog. ChangeLoginFENROLIO
 * chooses the mode and panels and then calls ChangeLoginType, which chooses member or mobile entry
 * and reloads saved credentials for that mode.
 */
using System;
using APPManager;
using I4Framework;
using ReadINI;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;
using System.Net;
using System.IO;
using System.Threading;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using APPService;

using Gma.QrCodeNet.Encoding;
using Gma.QrCodeNet.Encoding.Windows.Render;
using System.Drawing.Imaging;

using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

using System.Windows.Documents;
using System.Windows.Input;


namespace APPManager
{
    /// <summary>
    /// TCoreLoginWindow4.xaml 的交互逻辑
    /// </summary>
    public partial class TCoreLoginWindow4 : Window
    {
        private string DisableRegister;

        /// <summary>
        /// Broker group key read from the ConnectType1 property in the Loaded handler and used
        /// there to preselect the matching entry of combobox_group.
        /// </summary>
        private string ConnectType1 = "";
        /// <summary>
        /// Connection title that combobox_group_SelectionChanged preselects in combobox_connect. It
        /// is compared with session names, not session keys. It is read in the Loaded handler and
        /// stays set, so each later group change again prefers a session with this title.
        /// </summary>
        private string ConnectType2 = "";
        private BrokerList brokerList = new BrokerList();

        /// <summary>
        /// GDI's DeleteObject, used by loadBitmap to free the HBITMAP that Bitmap.GetHbitmap hands
        /// over. GDI handles are not reclaimed by the garbage collector.
        /// </summary>
        [DllImport("gdi32")]
        private static extern int DeleteObject(IntPtr o);

        /// <summary>
        /// Read once in the constructor. When it is set, the forget-password link opens it in
        /// LoginFENROLIO mode 0. When it is empty, the LoginBO3 and ObvaRo mode-0 layouts hide the
        /// link row.
        /// </summary>
        private string ThirdForgetPwdUrl = "";
        /// <summary>
        /// Read once in the constructor. A value that starts with "ObvaRo" and is not listed in
        /// Common.all_mc_system_name turns on the alternate layout. The same test is repeated in
        /// ChangeLoginType, ChangeLoginFENROLIO and text_backToLogin_MouseLeftButtonUp.
        /// </summary>
        private string TCSystemName = "";

        /// <summary>
        /// Builds the window once: it fills the dialling-code list, wires the handlers, registers
        /// for two framework messages, lays out panels by the LoginBO3 flag and the system name,
        /// and applies the dark palette. Any exception is logged and then ends the process with
        /// exit code 0, so a failed construction leaves no half-built login window on screen.
        /// </summary>
        public TCoreLoginWindow4()
        {
            try
            {
                InitializeComponent();

                string dict = Prop.AppDictionariesRPath;
                // siteoforigin resolves against the folder the application was launched from, so
                // AppLogo.ico is read from disk under Prop.AppDictionariesRPath relative to that
                // folder.
                Uri myIconUri = new Uri("pack://siteoforigin:,,,/" + dict + "Images/AppLogo.ico");
                this.Icon = BitmapFrame.Create(myIconUri);

                // Display titles and bare dialling codes are appended in the same order to two
                // parallel shared lists, so index i in one pairs with index i in the other. Each
                // text is a resource lookup with the English name or the code as the default
                // argument.
                Common.list_mobile_section_title.Add( Func.GetResource("TCoreLoginSection.k001", "China").ToString() + " " + Func.GetResource("TCoreLoginSection.k0011", "+86").ToString() );
                Common.list_mobile_section_title.Add( Func.GetResource("TCoreLoginSection.k002", "Hong Kong").ToString() + " " + Func.GetResource("TCoreLoginSection.k0021", "+852").ToString() );
                Common.list_mobile_section_title.Add( Func.GetResource("TCoreLoginSection.k003", "Singapore").ToString() + " " + Func.GetResource("TCoreLoginSection.k0031", "+65").ToString() );
                Common.list_mobile_section_title.Add( Func.GetResource("TCoreLoginSection.k004", "Taiwan").ToString() + " " + Func.GetResource("TCoreLoginSection.k0041", "+886").ToString() );

                Common.list_mobile_section.Add( Func.GetResource("TCoreLoginSection.k0011", "+86").ToString() );
                Common.list_mobile_section.Add( Func.GetResource("TCoreLoginSection.k0021", "+852").ToString() );
                Common.list_mobile_section.Add( Func.GetResource("TCoreLoginSection.k0031", "+65").ToString() );
                Common.list_mobile_section.Add( Func.GetResource("TCoreLoginSection.k0041", "+886").ToString() );

                // Each combo item shows the title and carries the bare code in Tag. With the
                // default resources, the second item shows "Hong Kong +852" and has Tag "+852".
                for (int i=0; i<Common.list_mobile_section.Count; i++)
                {
                    ComboBoxItem item = new ComboBoxItem();
                    item.Content = Common.list_mobile_section_title[i];
                    item.Tag     = Common.list_mobile_section[i];
                    combobox_section.Items.Add(item);
                }

                // Index 0 selects the first section. With an empty list, MobileSection is left as
                // it was.
                if (combobox_section.Items.Count > 0)
                {
                    Common.loginData.MobileSection = 0;
                }

                // Bindings in the window resolve against the shared Common.loginData object. The
                // handlers below also write Id, Pwd, SecurityCode, NewPwd and ErrMsg into that
                // object.
                this.DataContext = Common.loginData;

                // Handlers are wired in code rather than in XAML. Enter in either text box ends in
                // btn_login_Click with null arguments, so that handler must not rely on its
                // sender.
                image_minimize.MouseUp          += image_minimize_MouseUp;
                image_close.MouseUp             += image_close_MouseUp;

                btn_login.Click                 += btn_login_Click;
                checkbox_autoLogin.Click        += checkbox_autoLogin_Click;
                checkbox_remberPwd.Click        += checkbox_remberPwd_Click;
                btn_add.Click                   += btn_add_Click;
                btn_proxy.Click                 += btn_proxy_Click;
                text_id.KeyDown                 += text_id_KeyDown;
                text_id.GotKeyboardFocus        += text_id_GotKeyboardFocus;
                text_id.LostKeyboardFocus       += text_id_LostKeyboardFocus;
                text_pwd.KeyUp                  += text_pwd_KeyUp;
                text_pwd.GotKeyboardFocus       += text_pwd_GotKeyboardFocus;
                text_pwd.LostKeyboardFocus      += text_pwd_LostKeyboardFocus;
                // PasswordBox.Password is not a dependency property and cannot be bound, so each
                // change is copied into loginData.NewPwd by hand. The register and reset handlers
                // read the new password only from there.
                text_newPwd.PasswordChanged     += (s, ev) => Common.loginData.NewPwd = text_newPwd.Password;
                text_forgetPwd.MouseLeftButtonUp+= text_forgetPwd_MouseLeftButtonUp;
                text_register.MouseLeftButtonUp += text_register_MouseLeftButtonUp;
                border_title.MouseLeftButtonDown+= border_title_MouseLeftButtonDown;
                border_mobile.MouseLeftButtonDown+= border_mobile_MouseLeftButtonDown;
                border_member.MouseLeftButtonDown+= border_member_MouseLeftButtonDown;


                // The three sign-in images share one handler, which branches on each image's Tag.
                image_wechat.MouseLeftButtonDown += image_login_MouseLeftButtonDown;
                image_qq.MouseLeftButtonDown     += image_login_MouseLeftButtonDown;
                image_fenrolio.MouseLeftButtonDown  += image_login_MouseLeftButtonDown;
                btn_back.Click                   += btn_back_Click;
                btn_back2.Click                  += btn_back2_Click;

                text_terms.MouseLeftButtonUp     += text_terms_MouseLeftButtonUp;
                text_backToLogin.MouseLeftButtonUp += text_backToLogin_MouseLeftButtonUp;
                btn_getSecurityCode.Click        += btn_getSecurityCode_Click;
                btn_getResetSecurityCode.Click   += btn_getResetSecurityCode_Click;
                btn_register.Click               += btn_register_Click;
                btn_resetPassword.Click          += btn_resetPassword_Click;

                Closing                          += TCoreLoginWindow_Closing;

                this.Loaded                      += TCoreLoginWindow_Loaded;
                this.IsVisibleChanged            += TCoreLoginWindow_IsVisibleChanged;


                // Subscribes this window to the "ChangeLoginType" and "ChangeLoginFENROLIO"
                // groups. Deliveries arrive in OnFrameworkMessageEx with the group name in its
                // Group argument.
                Func.RegisterMessage(this, "ChangeLoginType", false);
                Func.RegisterMessage(this, "ChangeLoginFENROLIO", false);



                // Both values are read once here and kept in fields, so a later change to these
                // settings is not seen until a new window is built.
                ThirdForgetPwdUrl = Func.GetAppGlobalPermanentData("ThirdForgetPwdUrl", "");
                TCSystemName = Func.GetAppGlobalPermanentData("TCSystemName", "");


                // LoginBO3 "1" gives the plainest layout: no member/mobile choice, no
                // group/connect pickers, no other-account icons, and the ID box labelled as a
                // trade account. ChangeLoginFENROLIO builds the same layout for this flag, so both
                // places must change together.
                string loginBO3 = Func.GetAppGlobalPermanentData("LoginBO3", "0");
                if (loginBO3 == "1")
                {
                    
                    grid_loginType.Visibility          = Visibility.Collapsed;
                    stackPanel_group_connect.Visibility= Visibility.Collapsed;
                    stackPanel_otherAccount.Visibility = Visibility.Collapsed;

                    // The link row and its divider line are hidden only when no ThirdForgetPwdUrl
                    // is configured.
                    if (ThirdForgetPwdUrl == "")
                    {
                        line_links.Visibility = Visibility.Collapsed;
                        grid_links.Visibility = Visibility.Collapsed;
                    }

                    watermark_id.Text = Func.GetResource("TCoreLogin.k041", "Trade Account").ToString();

                }
                else
                {
                // ObvaRo systems outside Common.all_mc_system_name start in the trade-account
                // layout with the group/connect pickers and other-account icons visible. Any other
                // system keeps the XAML defaults here.
                if (TCSystemName.StartsWith("ObvaRo") && Common.all_mc_system_name.Contains(TCSystemName) == false)
                {
                    grid_loginType.Visibility = Visibility.Collapsed;
                    stackPanel_group_connect.Visibility = Visibility.Visible;
                    stackPanel_otherAccount.Visibility = Visibility.Visible;

                    if (ThirdForgetPwdUrl == "")
                    {
                        line_links.Visibility = Visibility.Collapsed;
                        grid_links.Visibility = Visibility.Collapsed;
                    }

                    watermark_id.Text = Func.GetResource("TCoreLogin.k041", "Trade Account").ToString();
                }
                    // Runs for every system without LoginBO3 "1". The "[BROKER]" token in the
                    // back-button text is replaced with the App.Name resource.
                    btn_back2.Content = Func.GetResource("TCoreLogin.k040", "Broker").ToString().Replace("[BROKER]", Func.GetResource("App.Name", "Broker").ToString());
                }

                // The register link is shown only for the exact value "1".
                // text_backToLogin_MouseLeftButtonUp repeats this check when it restores the login
                // form.
                string showRegisterButton = Func.GetAppGlobalPermanentData("ShowRegisterButton", "0");
                if (showRegisterButton == "1")
                {
                    text_register.Visibility = Visibility.Visible;
                }
                else
                {
                    text_register.Visibility = Visibility.Collapsed;
                }


                // The dark theme overrides XAML colours in code and uses the white logo. Only this
                // branch attaches the Activated and Deactivated border handlers, so in other
                // themes the border brush is left to XAML.
                if (MainContent.AppExtendedResources == "Dark")
                {
                    image_title.Source = Func.GetImageFromFile(this, Prop.AppDictionariesRPath + "Images/login_window_logo_white.png", ImageFormat.Png, true);

                    // BrushConverter parses each hex colour string into a brush, and "as Brush"
                    // turns the parsed object into the property type.
                    border.Background = new BrushConverter().ConvertFromString("#2D2D30") as Brush;
                    line_links.Stroke = new BrushConverter().ConvertFromString("#3F3F46") as Brush;

                    border.BorderBrush = new BrushConverter().ConvertFromString("#575757") as Brush;
                    border.BorderThickness = new Thickness(1);
                    border_title.Background = new BrushConverter().ConvertFromString("#333337") as Brush;
                    checkbox_autoLogin.Foreground = Brushes.LightGray;
                    checkbox_remberPwd.Foreground = Brushes.LightGray;
                    border_mobile.BorderBrush = new BrushConverter().ConvertFromString("#3F3F46") as Brush;
                    border_member.BorderBrush = new BrushConverter().ConvertFromString("#3F3F46") as Brush;

                    watermark_id.Foreground = new BrushConverter().ConvertFromString("#999999") as Brush;
                    watermark_newPwd.Foreground = new BrushConverter().ConvertFromString("#999999") as Brush;
                    watermark_pwd.Foreground = new BrushConverter().ConvertFromString("#999999") as Brush;
                    watermark_securityCode.Foreground = new BrushConverter().ConvertFromString("#999999") as Brush;

                    Activated += TCoreLoginWindow4_Activated;
                    Deactivated += TCoreLoginWindow4_Deactivated;

                }



            }
            catch (Exception e)
            {
                Func.SystemLogger(Define.LogStatus.LOG_ERROR, this, new string[] { e.Message + Environment.NewLine + e.StackTrace });
                Environment.Exit(0);
            }
        }

        /// <summary>
        /// The back button returns to mode 0 through ChangeLoginFENROLIO(0). Errors are only
        /// logged.
        /// </summary>
        private void btn_back2_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ChangeLoginFENROLIO(0);
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.LOG_ERROR, this, new string[] { ex.Message + Environment.NewLine + ex.StackTrace });
            }
        }

        /// <summary>
        /// The border colour follows window focus, using the two theme resources. If a resource is
        /// not a SolidColorBrush, the cast yields null and the border has no brush.
        /// </summary>
        private void TCoreLoginWindow4_Deactivated(object sender, EventArgs e)
        {
            this.border.BorderBrush = Func.GetResource("WindowDeactivatedBorderBrush", null) as System.Windows.Media.SolidColorBrush;
        }

        private void TCoreLoginWindow4_Activated(object sender, EventArgs e)
        {
            this.border.BorderBrush = Func.GetResource("WindowActivatedBorderBrush", null) as System.Windows.Media.SolidColorBrush;
        }

        /// <summary>
        /// Validates the reset form and passes it to Common.ResetPwd. The checks run in the order
        /// mobile, security code, new password; the first empty field shows its message and stops
        /// the method. The new password is hashed with Common.CreateMD5Hash before the checks, and
        /// only the hash is passed on. The mobile number goes out as typed, without the
        /// leading-zero and separator clean-up that the security-code handlers apply.
        /// </summary>
        private void btn_resetPassword_Click(object sender, RoutedEventArgs e)
        {
            string mobile_section_key = "";
            // Maps the selected dialling code to a two-letter region key. A code outside the four
            // cases leaves the key empty. The same switch appears in each handler that contacts
            // the server, so a new section needs a case in all of them.
            switch (Common.list_mobile_section[Common.loginData.MobileSection])
            {
                case "+86": mobile_section_key = "CN"; break;
                case "+852": mobile_section_key = "HK"; break;
                case "+65": mobile_section_key = "SG"; break;
                case "+886": mobile_section_key = "TW"; break;
            }

            string mobile        = Common.loginData.Id;
            string securityCode  = Common.loginData.SecurityCode;
            string newPwd        = Common.loginData.NewPwd;
            string newPwd_md5    = Common.CreateMD5Hash(newPwd);
            if (mobile.Length == 0)
            {
                new DialogWindow(PopUpDialog.DialogOk, true) { text3 = { Text = Func.GetResource("TCoreLogin.k036", "TCoreLogin.k036").ToString() }, WindowStartupLocation = WindowStartupLocation.CenterOwner, Owner = this }.ShowDialog();
            }
            else if (securityCode.Length == 0)
            {
                new DialogWindow(PopUpDialog.DialogOk, true) { text3 = { Text = Func.GetResource("TCoreLogin.k037", "Please enter security code").ToString() }, WindowStartupLocation = WindowStartupLocation.CenterOwner, Owner = this }.ShowDialog();
            }
            else if (newPwd.Length == 0)
            {
                new DialogWindow(PopUpDialog.DialogOk, true) { text3 = { Text = Func.GetResource("TCoreLogin.k038", "Please enter password").ToString() }, WindowStartupLocation = WindowStartupLocation.CenterOwner, Owner = this }.ShowDialog();
            }
            else
            {
                Common.ResetPwd(mobile_section_key, mobile, securityCode, newPwd_md5);
            }
        }

        /// <summary>
        /// Registers a mobile account. It checks the code and password, posts a signed form to
        /// MobileRegisterUrl and shows the localized result. On success with a non-empty "login"
        /// field in the reply, it logs in at once with the new credentials. The button is disabled
        /// for the whole exchange and re-enabled after the try/catch, on success and failure alike.
        /// </summary>
        private void btn_register_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Common.loginData.SecurityCode == "")
                {
                    new DialogWindow(PopUpDialog.DialogOk, true) { text3 = { Text = Func.GetResource("TCoreLogin.k037", "Please enter security code").ToString() }, WindowStartupLocation = WindowStartupLocation.CenterOwner, Owner = this }.ShowDialog();
                }
                else if (Common.loginData.NewPwd == "")
                {
                    new DialogWindow(PopUpDialog.DialogOk, true) { text3 = { Text = Func.GetResource("TCoreLogin.k038", "Please enter password").ToString() }, WindowStartupLocation = WindowStartupLocation.CenterOwner, Owner = this }.ShowDialog();
                }
                else
                {
                    btn_register.IsEnabled = false;

                    string mobile_section_key = "";
                    switch (Common.list_mobile_section[Common.loginData.MobileSection])
                    {
                        case "+86": mobile_section_key = "CN"; break;
                        case "+852": mobile_section_key = "HK"; break;
                        case "+65": mobile_section_key = "SG"; break;
                        case "+886": mobile_section_key = "TW"; break;
                    }
                    // mobile keeps the number as typed for the follow-up login. mobile2 is the
                    // cleaned form sent to the server: one leading zero is dropped, then dashes
                    // and spaces are removed, so "0912-345 678" becomes "912345678".
                    string mobile = Common.loginData.Id;
                    string mobile2 = Common.loginData.Id;
                    if (mobile2.StartsWith("0")) mobile2 = mobile2.Substring(1);
                    mobile2 = mobile2.Replace("-", "").Replace(" ", "");
                    string securityCode      = Common.loginData.SecurityCode;
                    string pwd = Common.loginData.NewPwd;
                    string pwd_md5 = Common.CreateMD5Hash(pwd);
                    // The check string joins, in fixed order: the local date as yyyyMMdd, the
                    // region key, the cleaned mobile, the security code, the password hash and
                    // Common.pass_code. Its MD5 goes out as "cs". Changing the order, or the
                    // clean-up of mobile2, changes the hash, and the date part ties the value to
                    // the client's current day.
                    string check_str = DateTime.Now.ToString("yyyyMMdd") + mobile_section_key + mobile2 + Common.loginData.SecurityCode + pwd_md5 + Common.pass_code;
                    string check_str_md5 = Common.CreateMD5Hash(check_str);


                    string registerUrl       = Func.GetAppGlobalPermanentData("MobileRegisterUrl", "");
                    // Form fields are cc region key, m cleaned mobile, a security code, p password
                    // MD5 and cs check hash. The values are joined without URL encoding.
                    string postData          = "cc="+mobile_section_key+"&m="+mobile2+"&a="+Common.loginData.SecurityCode+"&p="+pwd_md5+"&cs="+check_str_md5;
                    byte[] byteArray         = Encoding.UTF8.GetBytes(postData);
                    // Turning off KeepAlive and Expect100Continue makes this a single request
                    // whose body is sent without waiting for a 100-Continue reply.
                    // GetRequestStream and GetResponse run synchronously on the UI thread, so the
                    // window does not respond until the server answers or the request fails. A
                    // non-success HTTP status throws WebException, which lands in the catch.
                    HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(registerUrl);
                    webRequest.Method = "POST";
                    webRequest.KeepAlive = false;
                    webRequest.ServicePoint.Expect100Continue = false;
                    webRequest.ContentType = "application/x-www-form-urlencoded";
                    webRequest.ContentLength = byteArray.Length;
                    using (Stream newStream = webRequest.GetRequestStream())
                    {
                        newStream.Write(byteArray, 0, byteArray.Length);
                    }

                    using (HttpWebResponse response = (HttpWebResponse)webRequest.GetResponse())
                    using (Stream responseStream = response.GetResponseStream())
                    {
                        var str = responseStream ?? new MemoryStream(0);
                        var code = System.Text.Encoding.GetEncoding("utf-8");
                        // The whole body is read as UTF-8 text and logged at debug level, together
                        // with the region and cleaned mobile, before it is parsed.
                        StreamReader streamReader = new StreamReader(responseStream, code);
                        string responseResult = streamReader.ReadToEnd();
                        streamReader.Close();
                        str.Close();
                        if (responseResult != null)
                        {
                            Func.SystemLogger(Define.LogStatus.LOG_DEBUG, this, new string[] { "section=" + mobile_section_key + " mobile=" + mobile2 + " return=" + responseResult });
                            // Only a JSON object with a "code" member is acted on, and any other
                            // JSON value is ignored. Text that is not JSON, or a non-integer code,
                            // throws into the catch, which shows the exception message.
                            object o = JsonConvert.DeserializeObject(responseResult);
                            JObject jo = o as JObject;
                            if (jo != null && jo["code"] != null)
                            {
                                int code2 = (int)jo["code"];
                                string result = "";
                                // Code 0 shows the success text. Any other code looks up
                                // "TCoreLoginRegisterResult.k" plus the number with an empty
                                // default: code 3 uses key "TCoreLoginRegisterResult.k3". An empty
                                // text shows no dialog.
                                if (code2 == 0)
                                {
                                    result = Func.GetResource("TCoreLogin.Msg.k001", "Register success").ToString();
                                }
                                else
                                {
                                    result = Func.GetResource("TCoreLoginRegisterResult.k" + code2, "").ToString();
                                }
                                if (result != "")
                                {
                                    new DialogWindow(PopUpDialog.DialogOk, true) { text3 = { Text = result }, WindowStartupLocation = WindowStartupLocation.CenterOwner, Owner = this }.ShowDialog();
                                }

                                string login = "";
                                if (jo["login"] != null)
                                {
                                    login = jo["login"].ToString();
                                }

                                // Automatic login follows only a success that also carries a
                                // non-empty "login" value. loginType is set to 1 first, so the
                                // form restored by text_backToLogin_MouseLeftButtonUp comes back
                                // in mobile mode.
                                if(code2 == 0 && login != "")
                                {
                                    Common.loginType = 1;
                                    text_backToLogin_MouseLeftButtonUp(null, null);

                                    // Id and Pwd are written only after
                                    // text_backToLogin_MouseLeftButtonUp has run, because that
                                    // call clears them and may reload stored values. pwd_save is
                                    // emptied so no saved password loaded there is left beside the
                                    // new one.
                                    Common.loginData.Id = mobile;
                                    Common.loginData.Pwd = Common.loginData.NewPwd;
                                    // The login reads the password box: it takes the password just registered.
                                    text_pwd.Password = Common.loginData.NewPwd;
                                    Common.pwd_save = "";

                                    // This call passes a sixth argument, 0, which btn_login_Click
                                    // does not pass.
                                    Common.DoLogin(combobox_server, combobox_group, combobox_connect, text_id, text_pwd, 0);

                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.LOG_ERROR, this, new string[] { ex.Message + Environment.NewLine + ex.StackTrace });
                new DialogWindow(PopUpDialog.DialogOk, true) { text3 = { Text = ex.Message }, WindowStartupLocation = WindowStartupLocation.CenterOwner, Owner = this }.ShowDialog();
            }
            btn_register.IsEnabled = true;

        }

        /// <summary>
        /// Asks the server to send a reset security code to the entered mobile. The number is
        /// cleaned as in registration and must parse as a Decimal; otherwise a dialog is shown and
        /// no request is made. Unlike btn_getSecurityCode_Click, the form carries only cc and m,
        /// with no date-based check hash. Errors are only logged, and the button is re-enabled
        /// after the try/catch.
        /// </summary>
        private void btn_getResetSecurityCode_Click(object sender, RoutedEventArgs e)
        {
            btn_getResetSecurityCode.IsEnabled = false;
            try
            {
                if (Common.loginData.Id != "")
                {
                    string mobile = Common.loginData.Id;
                    // Only one leading zero is removed: "00912" becomes "0912" before separators
                    // are stripped.
                    if (mobile.StartsWith("0")) mobile = mobile.Substring(1);
                    mobile = mobile.Replace("-", "").Replace(" ", "");

                    // Decimal.TryParse serves as the number check: "912345678" passes and "91a2"
                    // fails. The parsed value itself is not used.
                    decimal d = new Decimal();
                    if (Decimal.TryParse(mobile, out d))
                    {
                        string mobile_section_key = "";
                        switch (Common.list_mobile_section[Common.loginData.MobileSection])
                        {
                            case "+86": mobile_section_key = "CN"; break;
                            case "+852": mobile_section_key = "HK"; break;
                            case "+65": mobile_section_key = "SG"; break;
                            case "+886": mobile_section_key = "TW"; break;
                        }
                        // text_forgetPwd_MouseLeftButtonUp shows this view only when this URL and
                        // ResetPasswordUrl are both set.
                        string securityCodeUrl = Func.GetAppGlobalPermanentData("SecurityCodeForResetPasswordUrl", "");
                        string postData = "cc=" + mobile_section_key + "&m=" + mobile;
                        byte[] byteArray = Encoding.UTF8.GetBytes(postData);
                        HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(securityCodeUrl);
                        webRequest.Method = "POST";
                        webRequest.KeepAlive = false;
                        webRequest.ServicePoint.Expect100Continue = false;
                        webRequest.ContentType = "application/x-www-form-urlencoded";
                        webRequest.ContentLength = byteArray.Length;
                        using (Stream newStream = webRequest.GetRequestStream())
                        {
                            newStream.Write(byteArray, 0, byteArray.Length);
                        }

                        using (HttpWebResponse response = (HttpWebResponse)webRequest.GetResponse())
                        using (Stream responseStream = response.GetResponseStream())
                        {
                            var str = responseStream ?? new MemoryStream(0);
                            var code = System.Text.Encoding.GetEncoding("utf-8");
                            StreamReader streamReader = new StreamReader(responseStream, code);
                            string responseResult = streamReader.ReadToEnd();
                            streamReader.Close();
                            str.Close();
                            if (responseResult != null)
                            {
                                Func.SystemLogger(Define.LogStatus.LOG_DEBUG, this, new string[] { "section=" + mobile_section_key + " mobile=" + mobile + " return=" + responseResult });
                                object o = JsonConvert.DeserializeObject(responseResult);
                                JObject jo = o as JObject;
                                if (jo != null && jo["code"] != null)
                                {
                                    int code2 = (int)jo["code"];
                                    // Every reply code, including 0, goes through the
                                    // TCoreLoginRegisterResult resource family. A code with no
                                    // resource text shows nothing.
                                    string result = Func.GetResource("TCoreLoginRegisterResult.k" + code2, "").ToString();
                                    if (result != "")
                                    {
                                        new DialogWindow(PopUpDialog.DialogOk, true) { text3 = { Text = result }, WindowStartupLocation = WindowStartupLocation.CenterOwner, Owner = this }.ShowDialog();
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        new DialogWindow(PopUpDialog.DialogOk, true) { WindowStartupLocation = WindowStartupLocation.CenterOwner, Owner = this }.ShowDialog();
                    }
                }
                else
                {
                    // An empty Id stops the method here before any clean-up or request.
                    new DialogWindow(PopUpDialog.DialogOk, true) { text3 = { Text = Func.GetResource("TCoreLogin.k036", "Please enter mobile number").ToString() }, WindowStartupLocation = WindowStartupLocation.CenterOwner, Owner = this }.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.LOG_ERROR, this, new string[] { ex.Message + Environment.NewLine + ex.StackTrace });
            }
            btn_getResetSecurityCode.IsEnabled = true;

        }

        /// <summary>
        /// Requests a registration security code. The clean-up, number check, request and reply
        /// handling match the reset variant, but the request goes to SecurityCodeUrl and adds a
        /// "cs" hash. The button is disabled during the call and re-enabled after the try/catch.
        /// </summary>
        private void btn_getSecurityCode_Click(object sender, RoutedEventArgs e)
        {
            btn_getSecurityCode.IsEnabled = false;
            try
            {
                if (Common.loginData.Id != "")
                {
                    string mobile = Common.loginData.Id;
                    if (mobile.StartsWith("0")) mobile = mobile.Substring(1);
                    mobile = mobile.Replace("-", "").Replace(" ", "");

                    decimal d = new Decimal();
                    if (Decimal.TryParse(mobile, out d))
                    {
                        string mobile_section_key = "";
                        switch (Common.list_mobile_section[Common.loginData.MobileSection])
                        {
                            case "+86": mobile_section_key = "CN"; break;
                            case "+852": mobile_section_key = "HK"; break;
                            case "+65": mobile_section_key = "SG"; break;
                            case "+886": mobile_section_key = "TW"; break;
                        }
                        // With region "HK" and mobile "912345678", the hashed text is the
                        // eight-digit date, then "HK912345678", then pass_code, with no
                        // separators. The security code and password are not part of this hash.
                        string check_str = DateTime.Now.ToString("yyyyMMdd") + mobile_section_key + mobile + Common.pass_code;

                        string check_str_md5 = Common.CreateMD5Hash(check_str);
                        // text_register_MouseLeftButtonUp opens the register view only when
                        // SecurityCodeUrl is set, so that path never reaches the empty default.
                        string securityCodeUrl = Func.GetAppGlobalPermanentData("SecurityCodeUrl", "");
                        string postData = "cc=" + mobile_section_key + "&m=" + mobile + "&cs=" + check_str_md5;
                        byte[] byteArray = Encoding.UTF8.GetBytes(postData);
                        HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(securityCodeUrl);
                        webRequest.Method = "POST";
                        webRequest.KeepAlive = false;
                        webRequest.ServicePoint.Expect100Continue = false;
                        webRequest.ContentType = "application/x-www-form-urlencoded";
                        webRequest.ContentLength = byteArray.Length;
                        using (Stream newStream = webRequest.GetRequestStream())
                        {
                            newStream.Write(byteArray, 0, byteArray.Length);
                        }

                        using (HttpWebResponse response = (HttpWebResponse)webRequest.GetResponse())
                        using (Stream responseStream = response.GetResponseStream())
                        {
                            var str = responseStream ?? new MemoryStream(0);
                            var code = System.Text.Encoding.GetEncoding("utf-8");
                            StreamReader streamReader = new StreamReader(responseStream, code);
                            string responseResult = streamReader.ReadToEnd();
                            streamReader.Close();
                            str.Close();
                            if (responseResult != null)
                            {
                                Func.SystemLogger(Define.LogStatus.LOG_DEBUG, this, new string[] { "section=" + mobile_section_key + " mobile=" + mobile + " return=" + responseResult });
                                object o = JsonConvert.DeserializeObject(responseResult);
                                JObject jo = o as JObject;
                                if (jo != null && jo["code"] != null)
                                {
                                    int code2 = (int)jo["code"];
                                    string result = Func.GetResource("TCoreLoginRegisterResult.k" + code2, "").ToString();
                                    if (result != "")
                                    {
                                        new DialogWindow(PopUpDialog.DialogOk, true) { text3 = { Text = result }, WindowStartupLocation = WindowStartupLocation.CenterOwner, Owner = this }.ShowDialog();
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        new DialogWindow(PopUpDialog.DialogOk, true) { WindowStartupLocation = WindowStartupLocation.CenterOwner, Owner = this }.ShowDialog();
                    }
                }
                else
                {
                    new DialogWindow(PopUpDialog.DialogOk, true) { text3 = { Text = Func.GetResource("TCoreLogin.k036", "Please enter mobile number").ToString() }, WindowStartupLocation = WindowStartupLocation.CenterOwner, Owner = this }.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.LOG_ERROR, this, new string[] { ex.Message + Environment.NewLine + ex.StackTrace });
            }
            btn_getSecurityCode.IsEnabled = true;

        }

        /// <summary>
        /// Restores the normal login form from the register or reset view, and clears Id, Pwd and
        /// ErrMsg. The last step, ChangeLoginType(Common.loginType), re-applies the member/mobile
        /// selection, may refill Id and the saved-password placeholder from stored settings, and
        /// moves focus. The registration success path and the close icon also call it, with null
        /// arguments.
        /// </summary>
        private void text_backToLogin_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {

            grid_loginType.Visibility = Visibility.Visible;

            text_title_registerMember.Visibility = Visibility.Collapsed;
            text_title_resetPassword.Visibility = Visibility.Collapsed;

            // The section picker is collapsed here, but the final ChangeLoginType call shows it
            // again when loginType is 1.
            combobox_section.Visibility = Visibility.Collapsed;

            Common.loginData.Id = "";
            watermark_id.Text = Func.GetResource("TCoreLogin.k026", "Mobile Number").ToString();

            text_pwd.Visibility = Visibility.Visible;
            Common.loginData.Pwd = "";
            grid_pwd.Visibility = Visibility.Visible;

            btn_getSecurityCode.Visibility = Visibility.Collapsed;
            btn_getResetSecurityCode.Visibility = Visibility.Collapsed;
            text_securityCode.Visibility = Visibility.Collapsed;
            // The watermark visibilities for the code and new-password boxes are set on loginData,
            // not on controls.
            Common.loginData.SecurityCodeWatermarkVisibility   = System.Windows.Visibility.Collapsed;
            text_newPwd.Visibility = Visibility.Collapsed;
            Common.loginData.NewPwdWatermarkVisibility   = System.Windows.Visibility.Collapsed;

            stackPanel_terms.Visibility = Visibility.Collapsed;
            btn_register.Visibility = Visibility.Collapsed;
            btn_resetPassword.Visibility = Visibility.Collapsed;

            line_links.Visibility = Visibility.Visible;
            string showRegisterButton = Func.GetAppGlobalPermanentData("ShowRegisterButton", "0");
            if (showRegisterButton == "1")
            {
                text_register.Visibility  = Visibility.Visible;
            }
            else
            {
                text_register.Visibility = Visibility.Collapsed;
            }
            text_forgetPwd.Visibility = Visibility.Visible;
            text_backToLogin.Visibility  = Visibility.Collapsed;

            btn_login.Visibility = Visibility.Visible;
            checkbox_autoLogin.Visibility = Visibility.Visible;
            checkbox_remberPwd.Visibility = Visibility.Visible;
            // btn_back2 is made visible only for ObvaRo systems outside all_mc_system_name.
            // Elsewhere it keeps whatever visibility the previous view gave it.
            if (TCSystemName.StartsWith("ObvaRo") && Common.all_mc_system_name.Contains(TCSystemName) == false)
            {
                btn_back2.Visibility = Visibility.Visible;
            }
            Common.loginData.ErrMsg = "";




            // Must stay last: it can overwrite the Id and Pwd cleared above with stored values,
            // and it sets keyboard focus.
            ChangeLoginType(Common.loginType);

        }

        private void text_terms_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Opens the terms as a modal child owned by this window, so the login form waits until
            // it closes.
            new MemberTermsWindow() { Owner = this }.ShowDialog();
        }

        /// <summary>
        /// Undoes the panel switch made for Tag "1" in image_login_MouseLeftButtonDown, showing the
        /// login settings, type selector and links again.
        /// </summary>
        private void btn_back_Click(object sender, RoutedEventArgs e)
        {
            grid_wechat.Visibility = Visibility.Collapsed;
            grid_links_wechat.Visibility = Visibility.Collapsed;

            grid_loginSetting.Visibility = Visibility.Visible;
            grid_loginType.Visibility   = Visibility.Visible;
            line_links.Visibility = Visibility.Visible;
            grid_links.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// In LoginFENROLIO mode 0 the link only opens ThirdForgetPwdUrl through Process.Start, and
        /// does nothing when that address is empty. In any other mode it needs both
        /// SecurityCodeForResetPasswordUrl and ResetPasswordUrl. If either is missing,
        /// Common.ForgetPwd takes over; otherwise the form switches to the in-window reset view.
        /// </summary>
        private void text_forgetPwd_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (Common.LoginFENROLIO == 0)
            {
                if (ThirdForgetPwdUrl != "")
                {
                    Process.Start(new ProcessStartInfo(ThirdForgetPwdUrl));
                    return;
                }
            }
            else
            {
                string securityCodeUrl = Func.GetAppGlobalPermanentData("SecurityCodeForResetPasswordUrl", "");
                string resetPasswordUrl = Func.GetAppGlobalPermanentData("ResetPasswordUrl", "");

                if (securityCodeUrl == "" || resetPasswordUrl == "")
                {
                    Common.ForgetPwd();
                    return;
                }

                // The reset view shows the section picker, the security-code and new-password
                // inputs, the reset button and a back link. It hides the password box, login
                // button, check boxes, the other links, the back button and the other-account
                // icons.
                grid_loginType.Visibility = Visibility.Collapsed;

                text_title_registerMember.Visibility = Visibility.Collapsed;
                text_title_resetPassword.Visibility = Visibility.Visible;

                combobox_section.Visibility = Visibility.Visible;
                // The ID box is reused for the mobile number, so it is emptied and given the
                // mobile watermark.
                Common.loginData.Id = "";
                watermark_id.Text = Func.GetResource("TCoreLogin.k026", "Mobile Number").ToString();

                text_pwd.Visibility = Visibility.Collapsed;
                Common.loginData.Pwd = "";
                grid_pwd.Visibility = Visibility.Collapsed;

                btn_getSecurityCode.Visibility = Visibility.Collapsed;
                btn_getResetSecurityCode.Visibility = Visibility.Visible;
                text_securityCode.Visibility = Visibility.Visible;
                Common.loginData.SecurityCodeWatermarkVisibility   = System.Windows.Visibility.Visible;
                text_newPwd.Visibility = Visibility.Visible;
                Common.loginData.NewPwdWatermarkVisibility   = System.Windows.Visibility.Visible;

                stackPanel_terms.Visibility = Visibility.Collapsed;
                btn_register.Visibility = Visibility.Collapsed;
                btn_resetPassword.Visibility = Visibility.Visible;

                line_links.Visibility = Visibility.Collapsed;
                text_register.Visibility  = Visibility.Collapsed;
                text_forgetPwd.Visibility = Visibility.Collapsed;
                text_backToLogin.Visibility  = Visibility.Visible;

                btn_login.Visibility = Visibility.Collapsed;
                checkbox_autoLogin.Visibility = Visibility.Collapsed;
                checkbox_remberPwd.Visibility = Visibility.Collapsed;

                btn_back2.Visibility = Visibility.Collapsed;
                stackPanel_otherAccount.Visibility = Visibility.Collapsed;

                // Clearing both loginData.NewPwd and the PasswordBox keeps them equal, since the
                // box feeds NewPwd only through its PasswordChanged handler.
                Common.loginData.NewPwd = "";
                text_newPwd.Clear();
                Common.loginData.SecurityCode = "";
                Common.loginData.ErrMsg = "";
            }
        }

        /// <summary>
        /// Without SecurityCodeUrl the link defers to Common.RegisterAccount. With it, the form
        /// switches to the in-window register view. That view differs from the reset view in
        /// showing the terms panel, the register button and the registration code button instead of
        /// the reset ones.
        /// </summary>
        private void text_register_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            string securityCodeUrl = Func.GetAppGlobalPermanentData("SecurityCodeUrl", "");

            if (securityCodeUrl == "")
            {
                Common.RegisterAccount();
                return;
            }

            grid_loginType.Visibility = Visibility.Collapsed;

            text_title_registerMember.Visibility = Visibility.Visible;
            text_title_resetPassword.Visibility = Visibility.Collapsed;

            combobox_section.Visibility = Visibility.Visible;
            Common.loginData.Id = "";
            watermark_id.Text = Func.GetResource("TCoreLogin.k026", "Mobile Number").ToString();

            text_pwd.Visibility = Visibility.Collapsed;
            Common.loginData.Pwd = "";
            grid_pwd.Visibility = Visibility.Collapsed;

            btn_getSecurityCode.Visibility = Visibility.Visible;
            btn_getResetSecurityCode.Visibility = Visibility.Collapsed;
            text_securityCode.Visibility = Visibility.Visible;
            Common.loginData.SecurityCodeWatermarkVisibility   = System.Windows.Visibility.Visible;
            text_newPwd.Visibility = Visibility.Visible;
            Common.loginData.NewPwdWatermarkVisibility   = System.Windows.Visibility.Visible;

            stackPanel_terms.Visibility = Visibility.Visible;
            btn_register.Visibility = Visibility.Visible;
            btn_resetPassword.Visibility = Visibility.Collapsed;

            line_links.Visibility = Visibility.Collapsed;
            text_register.Visibility  = Visibility.Collapsed;
            text_forgetPwd.Visibility = Visibility.Collapsed;
            text_backToLogin.Visibility  = Visibility.Visible;

            btn_login.Visibility = Visibility.Collapsed;
            checkbox_autoLogin.Visibility = Visibility.Collapsed;
            checkbox_remberPwd.Visibility = Visibility.Collapsed;

            Common.loginData.NewPwd = "";
            text_newPwd.Clear();
            Common.loginData.SecurityCode = "";
            Common.loginData.ErrMsg = "";
        }

        /// <summary>
        /// Tab clicks: the member tab selects type 0 and the mobile tab selects type 1.
        /// </summary>
        private void border_member_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ChangeLoginType(0);
        }

        private void border_mobile_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ChangeLoginType(1);
        }

        /// <summary>
        /// Switches between member-ID entry (0) and mobile-number entry (any other value, stored as
        /// 1), restyles the two tabs, then refills the ID and saved password from stored settings
        /// and focuses the first empty box. int.Parse throws on a non-numeric stored LoginType, and
        /// this method does not catch it, so callers without a try/catch pass the exception on.
        /// </summary>
        private void ChangeLoginType(int type)
        {
            if(type == 0)
            {
                combobox_section.Visibility = Visibility.Collapsed;
                watermark_id.Text = Func.GetResource("TCoreLogin.k020", "Member ID").ToString();
                // In mode 0 of an ObvaRo system outside all_mc_system_name, the member box is
                // labelled as a trade account instead.
                if (Common.LoginFENROLIO == 0 && TCSystemName.StartsWith("ObvaRo") && Common.all_mc_system_name.Contains(TCSystemName) == false)
                {
                    watermark_id.Text = Func.GetResource("TCoreLogin.k041", "Trade Account").ToString();
                }
                text_mobile.Style        = Func.GetResource("LoginTypeTextStyle_normal", null) as Style;
                text_member.Style        = Func.GetResource("LoginTypeTextStyle_selected", null) as Style;
                border_mobile.Style      = Func.GetResource("BorderStyle_normal", null) as Style;
                border_member.Style      = Func.GetResource("BorderStyle_selected", null) as Style;
                Common.loginType = 0;
            }
            else
            {
                combobox_section.Visibility = Visibility.Visible;
                watermark_id.Text = Func.GetResource("TCoreLogin.k019", "Mobile Number").ToString();
                text_mobile.Style        = Func.GetResource("LoginTypeTextStyle_selected", null) as Style;
                text_member.Style        = Func.GetResource("LoginTypeTextStyle_normal", null) as Style;
                border_mobile.Style      = Func.GetResource("BorderStyle_selected", null) as Style;
                border_member.Style      = Func.GetResource("BorderStyle_normal", null) as Style;
                Common.loginType = 1;
            }

            // Stored credentials are reused only when the stored LoginType equals the new
            // loginType. For ObvaRo systems outside all_mc_system_name, the stored LoginFENROLIO
            // must also equal Common.LoginFENROLIO. In every other case, Id, Pwd and both
            // saved-password fields are cleared.
            if (TCSystemName.StartsWith("ObvaRo") && Common.all_mc_system_name.Contains(TCSystemName) == false)
            {
                string LoginFENROLIO = Func.GetAppCommonProperty("LoginFENROLIO", "0").ToString();
                // Example: with stored LoginFENROLIO "1" and LoginType "0", mode 1 plus member
                // type brings Id back from MemberID, while switching to mobile type clears
                // everything.
                if (LoginFENROLIO == Common.LoginFENROLIO.ToString())
                {
                    if (int.Parse(Func.GetAppCommonProperty("LoginType", "0").ToString()) == Common.loginType)
                    {
                        Common.loginData.Id = Func.GetAppCommonProperty("MemberID", "").ToString();
                        Common.pwd_save = Func.GetAppCommonProperty("MemberPwd", "").ToString();
                        Common.pwd_save_rsa = Func.GetAppCommonProperty("MemberPwd2", "").ToString();
                        // Pwd gets a fixed placeholder only when both the saved password and its
                        // second form are non-empty. The real values stay in Common.pwd_save and
                        // pwd_save_rsa. If either part is missing, pwd_save is emptied so a
                        // half-stored password is not kept.
                        if (Common.pwd_save.Length > 0 && Common.pwd_save_rsa.Length > 0)
                        {
                            Common.loginData.Pwd = "xxxxxxxxxx";
                        }
                        else
                        {
                            Common.pwd_save = "";
                        }
                    }
                    else
                    {
                        Common.loginData.Id = "";
                        Common.pwd_save = "";
                        Common.pwd_save_rsa = "";
                        Common.loginData.Pwd = "";
                    }
                }
                else
                {
                    Common.loginData.Id = "";
                    Common.pwd_save = "";
                    Common.pwd_save_rsa = "";
                    Common.loginData.Pwd = "";
                }
            }
            else
            {
                if (int.Parse(Func.GetAppCommonProperty("LoginType", "0").ToString()) == Common.loginType)
                {
                    Common.loginData.Id = Func.GetAppCommonProperty("MemberID", "").ToString();
                    Common.pwd_save = Func.GetAppCommonProperty("MemberPwd", "").ToString();
                    Common.pwd_save_rsa = Func.GetAppCommonProperty("MemberPwd2", "").ToString();
                    if (Common.pwd_save.Length > 0 && Common.pwd_save_rsa.Length > 0)
                    {
                        Common.loginData.Pwd = "xxxxxxxxxx";
                    }
                    else
                    {
                        Common.pwd_save = "";
                    }
                }
                else
                {
                    Common.loginData.Id = "";
                    Common.pwd_save = "";
                    Common.pwd_save_rsa = "";
                    Common.loginData.Pwd = "";
                }
            }

            // Focus goes to the ID box when it is empty, and to the password box otherwise.
            if (Common.loginData.Id == "")
            {
                text_id.Focus();
            }
            else
            {
                text_pwd.Focus();
            }
        }

        private void text_pwd_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
        }

        private void text_id_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
        }

        /// <summary>
        /// Selecting the whole text on focus lets new typing replace the old value.
        /// </summary>
        private void text_id_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            text_id.SelectAll();
        }

        private void text_pwd_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            text_pwd.SelectAll();
        }

        /// <summary>
        /// The title border acts as the drag handle. DragMove throws InvalidOperationException
        /// unless the left button is down, and the catch absorbs that.
        /// </summary>
        private void border_title_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                DragMove();
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.LOG_ERROR, this, new string[] { ex.Message + Environment.NewLine + ex.StackTrace });
            }
        }


        /// <summary>
        /// Switches between LoginFENROLIO mode 0 and mode 1 and lays out the panels and logo for
        /// it. With LoginBO3 "1" the argument is ignored, and mode 0 is forced with the plainest
        /// layout. Otherwise an ObvaRo system outside all_mc_system_name enters mode 0 only when
        /// type is 0. Every other case, including any other system whatever the type, enters mode
        /// 1. Errors are logged.
        /// </summary>
        private void ChangeLoginFENROLIO(int type)
        {
            try
            {
                Common.loginData.ErrMsg = "";

                string loginBO3 = Func.GetAppGlobalPermanentData("LoginBO3", "0");
                if (loginBO3 == "1")
                {
                    Common.loginData.ErrMsg = "";
                    // The LoginBO3 layout always uses member type 0.
                    ChangeLoginType(0);
                    grid_loginType.Visibility = Visibility.Collapsed;
                    stackPanel_group_connect.Visibility = Visibility.Collapsed;
                    btn_back2.Visibility = Visibility.Collapsed;

                    if (ThirdForgetPwdUrl == "")
                    {
                        line_links.Visibility = Visibility.Collapsed;
                        grid_links.Visibility = Visibility.Collapsed;
                    }

                    stackPanel_otherAccount.Visibility = Visibility.Collapsed;

                    Common.LoginFENROLIO = 0;

                    // The logo is reset here because mode 1 may have replaced it with an ObvaRo
                    // logo.
                    if (MainContent.AppExtendedResources == "Dark")
                    {
                        image_title.Source = Func.GetImageFromFile(this, Prop.AppDictionariesRPath + "Images/login_window_logo_white.png", ImageFormat.Png, true);
                    }
                    else
                    {
                        image_title.Source = Func.GetImageFromFile(this, Prop.AppDictionariesRPath + "Images/login_window_logo.png", ImageFormat.Png, true);
                    }
                }
                else
                {
                    if (TCSystemName.StartsWith("ObvaRo") && Common.all_mc_system_name.Contains(TCSystemName) == false && type == 0)
                    {
                        Common.loginData.ErrMsg = "";
                        // This first ChangeLoginType call runs while Common.LoginFENROLIO still
                        // holds the old mode. The later call, made after the mode is set to 0, is
                        // the one whose saved-credential check compares against mode 0.
                        ChangeLoginType(0);
                        grid_loginType.Visibility = Visibility.Collapsed;
                        stackPanel_group_connect.Visibility = Visibility.Visible;
                        btn_back2.Visibility = Visibility.Collapsed;

                        if (ThirdForgetPwdUrl == "")
                        {
                            line_links.Visibility = Visibility.Collapsed;
                            grid_links.Visibility = Visibility.Collapsed;
                        }

                        stackPanel_otherAccount.Visibility = Visibility.Visible;

                        Common.LoginFENROLIO = 0;
                        // The stored LoginFENROLIO decides whether the remembered login type
                        // applies. A stored "0" keeps Common.loginType, and anything else falls
                        // back to member type 0. The mode-1 branch below mirrors this with "1".
                        string LoginFENROLIO = Func.GetAppCommonProperty("LoginFENROLIO", "0").ToString();
                        if (LoginFENROLIO == "0")
                        {
                            ChangeLoginType(Common.loginType);
                        }
                        else
                        {
                            ChangeLoginType(0);
                        }

                        if (MainContent.AppExtendedResources == "Dark")
                        {
                            image_title.Source = Func.GetImageFromFile(this, Prop.AppDictionariesRPath + "Images/login_window_logo_white.png", ImageFormat.Png, true);
                        }
                        else
                        {
                            image_title.Source = Func.GetImageFromFile(this, Prop.AppDictionariesRPath + "Images/login_window_logo.png", ImageFormat.Png, true);
                        }


                    }
                    else
                    {
                        // Mode 1 shows the member/mobile selector and both link rows and hides the
                        // group/connect pickers. The back button appears only for ObvaRo systems
                        // outside all_mc_system_name.
                        grid_loginType.Visibility = Visibility.Visible;
                        stackPanel_group_connect.Visibility = Visibility.Collapsed;
                        if (TCSystemName.StartsWith("ObvaRo") && Common.all_mc_system_name.Contains(TCSystemName) == false)
                        {
                            btn_back2.Visibility = Visibility.Visible;
                        }

                        line_links.Visibility = Visibility.Visible;
                        grid_links.Visibility = Visibility.Visible;

                        // Set before ChangeLoginType runs, so the credential check inside it sees
                        // mode 1.
                        Common.LoginFENROLIO = 1;

                        string LoginFENROLIO = Func.GetAppCommonProperty("LoginFENROLIO", "0").ToString();
                        if (LoginFENROLIO == "1")
                        {
                            ChangeLoginType(Common.loginType);
                        }
                        else
                        {
                            ChangeLoginType(0);
                        }

                        // Only ObvaRo systems change the logo in mode 1. If AppRegions contains
                        // "FENROLIO", the fenrolio_ files are used; otherwise the mc_ files. Each
                        // has a white variant for the dark theme.
                        if(TCSystemName.StartsWith("ObvaRo"))
                        {
                            if (MainContent.AppExtendedResources == "Dark")
                            {
                                if(MainContent.AppRegions.Contains("FENROLIO")){
                                    image_title.Source = Func.GetImageFromFile(this, Prop.AppDictionariesRPath + "Images/fenrolio_login_window_logo_white.png", ImageFormat.Png, true);
                                }else{
                                    image_title.Source = Func.GetImageFromFile(this, Prop.AppDictionariesRPath + "Images/mc_login_window_logo_white.png", ImageFormat.Png, true);
                                }
                            }
                            else
                            {
                                if(MainContent.AppRegions.Contains("FENROLIO")){
                                    image_title.Source = Func.GetImageFromFile(this, Prop.AppDictionariesRPath + "Images/fenrolio_login_window_logo.png", ImageFormat.Png, true);
                                }else{
                                image_title.Source = Func.GetImageFromFile(this, Prop.AppDictionariesRPath + "Images/mc_login_window_logo.png", ImageFormat.Png, true);
                            }
                        }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Func.SystemLogger(Define.LogStatus.LOG_ERROR, this, new string[] { e.Message + Environment.NewLine + e.StackTrace });
            }
        }

        /// <summary>
        /// Tag "1" replaces the login panels with the grid_wechat panel, Tag "FENROLIO" switches to
        /// mode 1, and Tag "2" or any other tag does nothing. obj.Tag is read without a null check,
        /// so every image wired to this handler needs a Tag.
        /// </summary>
        private void image_login_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Image obj = sender as Image;
            switch (obj.Tag.ToString())
            {
                case "1":
                    {
                        grid_loginType.Visibility = Visibility.Collapsed;
                        grid_loginSetting.Visibility = Visibility.Collapsed;
                        line_links.Visibility = Visibility.Collapsed;
                        grid_links.Visibility = Visibility.Collapsed;

                        grid_wechat.Visibility = Visibility.Visible;
                        grid_links_wechat.Visibility = Visibility.Visible;


                        return;
                    }
                case "2":
                    {
                        return;
                    }
                case "FENROLIO":
                    {
                        break;
                    }
                default: return;
            }

            // Reached only for Tag "FENROLIO"; every other case returns inside the switch.
            ChangeLoginFENROLIO(1);
        }

        private void btn_proxy_Click(object sender, RoutedEventArgs e)
        {
            Common.ShowProxySettingWindow();
        }

        /// <summary>
        /// Static, so the tray balloon appears on the first hide of any instance in the process,
        /// not once per window.
        /// </summary>
        private static Boolean isFirstTimeHideWindow = true;
        /// <summary>
        /// The first time the window becomes hidden, the tray balloon is shown. Each time it
        /// becomes visible, both check boxes are re-synced from stored settings and the password
        /// state follows RememberPwd. Errors are logged.
        /// </summary>
        private void TCoreLoginWindow_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                if (isFirstTimeHideWindow && this.Visibility != System.Windows.Visibility.Visible)
                {
                    isFirstTimeHideWindow = false;
                    MainContent.ShowNotifyIconBalloon();
                }

                if (this.Visibility == System.Windows.Visibility.Visible)
                {
                    // AutoLogin is checked only for the exact value "1"; the empty default leaves
                    // it unchecked.
                    string autoLogin = Func.GetAppCommonProperty("AutoLogin", "").ToString();
                    if (autoLogin == "1")
                    {
                        checkbox_autoLogin.IsChecked = true;
                    }
                    else
                    {
                        checkbox_autoLogin.IsChecked = false;
                    }

                    // RememberPwd "0" wipes the displayed and cached passwords. Any other value
                    // reloads the saved pair, and Pwd shows the placeholder only when both parts
                    // exist.
                    string rememberPwd = Func.GetAppCommonProperty("RememberPwd", "0").ToString();
                    if (rememberPwd == "0")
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
                        if (Common.pwd_save.Length > 0 && Common.pwd_save_rsa.Length > 0)
                        {
                            Common.loginData.Pwd = "xxxxxxxxxx";
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.LOG_ERROR, this, new string[] { ex.Message + Environment.NewLine + ex.StackTrace });

            }
        }

        /// <summary>
        /// Rebuilds combobox_connect for the selected broker group. The session key list and
        /// session name list for the group's Tag are parallel, so entry i supplies item i's Tag and
        /// text. A Tag missing from either dictionary throws, which is only logged, and the connect
        /// list stays empty.
        /// </summary>
        private void combobox_group_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                combobox_connect.Items.Clear();

                ComboBoxItem item = combobox_group.SelectedItem as ComboBoxItem;
                if (item != null)
                {
                    string tag = item.Tag.ToString();
                    int currentIndex = -1;
                    List<string> sessionList = BrokerList.dict_BrokerSessionKey[tag];
                    List<string> sessionNameList = BrokerList.dict_BrokerSessionName[tag];
                    for (int i = 0; i < sessionList.Count; i++)
                    {
                        string sessionTag = sessionList[i];
                        string sessionTitle = sessionNameList[i];
                        ComboBoxItem twoItem = new ComboBoxItem();
                        twoItem.Tag = sessionTag;
                        twoItem.Content = sessionTitle;
                        combobox_connect.Items.Add(twoItem);

                        // If several sessions share the ConnectType2 title, the last one wins.
                        // Without a match, the first item is selected.
                        if (ConnectType2 == sessionTitle)
                        {
                            currentIndex = combobox_connect.Items.Count - 1;
                        }
                    }

                    if (currentIndex < 0)
                    {
                        if (combobox_connect.Items.Count > 0)
                        {
                            combobox_connect.SelectedIndex = 0;
                        }
                    }
                    else
                    {
                        combobox_connect.SelectedIndex = currentIndex;
                    }
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.LOG_ERROR, this, new string[] { ex.Message + Environment.NewLine + ex.StackTrace });
            }
        }

        /// <summary>
        /// Fills combobox_group from BrokerList.dict_BrokerList and selects the group whose key
        /// equals ConnectType1, or else the first group. Setting SelectedIndex raises
        /// SelectionChanged, which fills combobox_connect, so the handler is attached before the
        /// items are added. Common.LoginWindowLoaded then receives the controls, and a ContextIdle
        /// callback brings the window forward.
        /// </summary>
        private void TCoreLoginWindow_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                combobox_group.Items.Clear();
                // Removing the handler before adding it keeps a single subscription even if Loaded
                // fires more than once.
                combobox_group.SelectionChanged -= combobox_group_SelectionChanged;
                combobox_group.SelectionChanged += combobox_group_SelectionChanged;
                ConnectType1 = Func.GetAppCommonProperty("ConnectType1", "").ToString();
                ConnectType2 = Func.GetAppCommonProperty("ConnectType2", "").ToString();


                int index = -1;
                foreach (string key in BrokerList.dict_BrokerList.Keys)
                {
                    ComboBoxItem item = new ComboBoxItem();
                    item.Tag = key;
                    item.Content = BrokerList.dict_BrokerList[key];
                    combobox_group.Items.Add(item);

                    if (key == ConnectType1)
                    {
                        index = combobox_group.Items.Count - 1;
                        ConnectType1 = ""; //因為建立了，就把ConnectType1 拿掉
                    }
                }

                if (index == -1)
                {
                    if (combobox_group.Items.Count > 0)
                    {
                        combobox_group.SelectedIndex = 0;
                    }
                }
                else
                {
                    combobox_group.SelectedIndex = index;
                }

                Common.LoginWindowLoaded(checkbox_remberPwd, checkbox_autoLogin, text_id, text_pwd, btn_proxy, combobox_server, combobox_group, combobox_connect);

                // ContextIdle runs the callback after pending layout and input work, so activation
                // and focus apply to a fully laid-out window.
                this.Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new ThreadStart(() =>
                    {
                        try
                        {
                            if (WindowState == System.Windows.WindowState.Minimized)
                                WindowState = System.Windows.WindowState.Normal;
                            Activate();
                            // Toggling Topmost on and then off raises the window above the others
                            // without leaving it pinned on top.
                            Topmost = true;
                            Topmost = false;
                            this.Focus();
                            // The same focus rule as ChangeLoginType: the empty ID box gets focus
                            // first, otherwise the password box.
                            if (Common.loginData.Id == "")
                            {
                                text_id.Focus();
                            }
                            else
                            {
                                text_pwd.Focus();
                            }
                        }
                        catch (Exception ex)
                        {
                            Func.SystemLogger(Define.LogStatus.LOG_ERROR, this, new string[] { ex.Message + Environment.NewLine + ex.StackTrace });
                        }
                    }));

            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.LOG_ERROR, this, new string[] { ex.Message + Environment.NewLine + ex.StackTrace });
            }
        }

        /// <summary>
        /// Closing is always cancelled, and Common.LoginWindowClosing decides what happens instead,
        /// so the normal close path never closes this window.
        /// </summary>
        private void TCoreLoginWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            e.Cancel = true;
            Common.LoginWindowClosing();
        }

        /// <summary>
        /// Enter logs in. Modifier keys, Tab, function keys, lock keys, navigation keys and Escape
        /// are ignored. Any other key empties Common.pwd_save, so once the user edits the box, a
        /// password loaded from settings is no longer kept beside the typed one.
        /// </summary>
        private void text_pwd_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.Key == Key.Return)
                {
                    btn_login_Click(null, null);
                }
                else if (e.Key == Key.LeftCtrl || e.Key == Key.RightCtrl || e.Key == Key.LeftShift || e.Key == Key.RightShift
                || e.Key == Key.LeftAlt || e.Key == Key.RightAlt || e.Key == Key.LWin || e.Key == Key.RWin || e.Key == Key.Tab)
                {
                }
                else if (e.Key >= Key.F1 && e.Key <= Key.F12)
                {
                }
                else if(e.Key == Key.CapsLock || e.Key==Key.System || e.Key==Key.Home || e.Key==Key.Next || e.Key==Key.Prior 
                        || e.Key==Key.Insert || e.Key==Key.NumLock
                        || e.Key==Key.Up || e.Key==Key.Down || e.Key==Key.Left || e.Key==Key.Right || e.Key==Key.Escape)
                {
                    
                }
                else
                {
                    Common.pwd_save = "";
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.LOG_ERROR, this, new string[] { ex.Message + Environment.NewLine + ex.StackTrace });
            }
        }

        /// <summary>
        /// Enter in the ID box also logs in. This is KeyDown, whereas the password box uses KeyUp.
        /// </summary>
        private void text_id_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.Key == Key.Return)
                {
                    btn_login_Click(null, null);
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.LOG_ERROR, this, new string[] { ex.Message + Environment.NewLine + ex.StackTrace });
            }
        }

        private void btn_add_Click(object sender, RoutedEventArgs e)
        {
            // Opens the server list editor with combobox_server, so changes there can reach the
            // server picker.
            Common.ShowServerListWindow(combobox_server);
        }

        private void checkbox_autoLogin_Click(object sender, RoutedEventArgs e)
        {
            // Passes the new check state to Common.SetAutoLogin along with the remember-password
            // box.
            if (checkbox_autoLogin.IsChecked == true)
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
            if (checkbox_remberPwd.IsChecked == true)
            {
                // Passes the new check state to Common.SetRememberPwd along with the auto-login
                // box.
                Common.SetRememberPwd(true, checkbox_autoLogin);
            }
            else
            {
                Common.SetRememberPwd(false, checkbox_autoLogin);
            }
        }

        /// <summary>
        /// Clears the Common.autoLogin flag, then starts a login from the current form controls.
        /// The Enter handlers call this with null arguments.
        /// </summary>
        private void btn_login_Click(object sender, RoutedEventArgs e)
        {
            Common.autoLogin = false;
            Common.DoLogin(combobox_server, combobox_group, combobox_connect, text_id, text_pwd);
        }

        /// <summary>
        /// The minimize icon hides the window instead of minimizing it. When the tray icon exists,
        /// the tray timer is disposed and cleared, and the icon is set to AppLogo_g.ico from the
        /// absolute dictionaries path. Failures are logged.
        /// </summary>
        private void image_minimize_MouseUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                this.Hide();
                if (MainContent.m_notifyIcon != null)
                {
                    if(MainContent.self.sysTrayTimer != null)
                    {
                        MainContent.self.sysTrayTimer.Dispose();
                        MainContent.self.sysTrayTimer = null;
                    }
                    MainContent.m_notifyIcon.Icon = new System.Drawing.Icon(Prop.AppDictionariesAPath + "Images\\AppLogo_g.ico");
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.LOG_ERROR, this, new string[] { ex.Message + Environment.NewLine + ex.StackTrace });
            }
        }

        /// <summary>
        /// While the register button is visible, the close icon only returns to the login form.
        /// Otherwise it asks MainContent to close the system with Confirm true. If that throws, the
        /// same call is made again with the third argument true.
        /// </summary>
        private void image_close_MouseUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if(btn_register.Visibility == System.Windows.Visibility.Visible)
                {
                    text_backToLogin_MouseLeftButtonUp(null, null);
                }
                else
                {
                    Func.SystemLogger(Define.LogStatus.LOG_DEBUG, this, new string[] { "CloseSystem from image_close_MouseUp" });
                    bool Confirm = true;
                    MainContent.self.CloseSystem(Confirm, true, false);
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.LOG_ERROR, this, new string[] { ex.Message + Environment.NewLine + ex.StackTrace });
                Func.SystemLogger(Define.LogStatus.LOG_DEBUG, this, new string[] { "CloseSystem from image_close_MouseUp" });
                bool Confirm = true;
                MainContent.self.CloseSystem(Confirm, true, true);
            }
        }

        /// <summary>
        /// Receives the framework messages registered in the constructor. MsgData must parse as an
        /// int, which goes to ChangeLoginType for "ChangeLoginType" and to ChangeLoginFENROLIO for
        /// "ChangeLoginFENROLIO". Other groups are ignored, and parse errors are logged.
        /// </summary>
        public void OnFrameworkMessageEx(
           object sender,
           Define.MessageType MsgType, object MsgData, object Group)
        {
            try
            {

                if (Group.ToString() == "ChangeLoginType")
                {
                    int type = int.Parse(MsgData.ToString());
                    ChangeLoginType(type);
                }
                else if (Group.ToString() == "ChangeLoginFENROLIO")
                {
                    int rls = int.Parse(MsgData.ToString());
                    ChangeLoginFENROLIO(rls);
                }
            }
            catch (Exception e)
            {
                Func.SystemLogger(Define.LogStatus.LOG_ERROR, this, new string[] { e.Message + Environment.NewLine + e.StackTrace });
            }

        }

        /// <summary>
        /// Renders url as a QR code into image_qrcode. It uses the low error-correction level,
        /// 12-pixel modules and a two-module quiet zone, plus 10 px of padding left and right and
        /// 16 px top and bottom.
        /// </summary>
        private void GetQRCode(string url)
        {


            QrEncoder encoder = new QrEncoder(Gma.QrCodeNet.Encoding.ErrorCorrectionLevel.L);
            QrCode qrCode = encoder.Encode(url);

            int moduleSize = 12;

            GraphicsRenderer renderer = new GraphicsRenderer(new FixedModuleSize(moduleSize, QuietZoneModules.Two),
                                                             System.Drawing.Brushes.Black,
                                                             System.Drawing.Brushes.White);

            System.Drawing.Point padding = new System.Drawing.Point(10, 16);

            DrawingSize dSize = renderer.SizeCalculator.GetSize(qrCode.Matrix.Width);

            // The code is square, so CodeWidth sets both sides: a reported CodeWidth of 300 gives
            // a 320 x 332 bitmap.
            int total_width = dSize.CodeWidth + (2 * padding.X);
            int total_height = dSize.CodeWidth + (2 * padding.Y);

            System.Drawing.Image img = new System.Drawing.Bitmap(total_width, total_height);
            System.Drawing.Graphics graphic = System.Drawing.Graphics.FromImage(img);

            // The code is drawn offset by the padding point, which leaves that margin around it in
            // the bitmap.
            renderer.Draw(graphic, qrCode.Matrix, padding);



            image_qrcode.Source = loadBitmap((System.Drawing.Bitmap)img);
        }

        /// <summary>
        /// Converts a GDI+ Bitmap into a WPF BitmapSource through an HBITMAP. GetHbitmap makes the
        /// caller own a GDI object, so DeleteObject runs in finally whether the conversion succeeds
        /// or throws.
        /// </summary>
        public static System.Windows.Media.Imaging.BitmapSource loadBitmap(System.Drawing.Bitmap source)
        {
            IntPtr ip = source.GetHbitmap();
            System.Windows.Media.Imaging.BitmapSource bitmapSource = null;

            try
            {
                bitmapSource = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(ip, IntPtr.Zero, System.Windows.Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
            }
            finally
            {
                DeleteObject(ip);
            }

            return bitmapSource;
        }
    }
}
