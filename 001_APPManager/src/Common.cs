// The member login and session helpers that the login windows, MainContent and the download code
// share (APPManager.Common). Written for the build from those callers: the login goes to the member
// service (MainContent.memberAPI), whose answers arrive in memberAPI_OnMemberStatus and
// memberAPI_OnCommandMsg; the remembered id, password and options live in the shell's common
// properties under the keys the rest of the code reads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using I4Framework;
using static I4Framework.Define;

namespace APPManager
{
    public static class Common
    {
        /// <summary>What the login windows bind to: id, password, error text, button states.</summary>
        public static LoginData loginData = new LoginData();
        /// <summary>0 member id login, 1 mobile number login.</summary>
        public static int loginType = 0;
        public static string id = "";
        public static string pwd = "";
        public static string pwd_md5 = "";
        /// <summary>pwd_md5 hashed once more with the pass code, as handed to apps on their command line.</summary>
        public static string pwd_md5_encrypt = "";
        public static string pwd_rsa = "";
        /// <summary>The remembered password hash (MemberPwd) and its second form (MemberPwd2); cleared
        /// when the user types a new password.</summary>
        public static string pwd_save = "";
        public static string pwd_save_rsa = "";
        /// <summary>True for a login the program started by itself (remembered auto login).</summary>
        public static bool autoLogin = false;
        public static string tac_server = "";
        public static string tac_server_name = "";
        public static bool is_algo_oem = false;
        public static string algo_oem_enable_auto_login = "0";
        public static bool isCTP = false;
        public static int LoginMCPRO = 0;
        public static int LoginFENROLIO = 0;
        public static List<string> list_mobile_section = new List<string>();
        public static List<string> list_mobile_section_title = new List<string>();
        /// <summary>The "logging in" dialog while a login runs.</summary>
        public static DialogWindow loadingDialog = null;
        /// <summary>Values handed on to the member service after the login (SetGeneralService).</summary>
        public static Hashtable hash_cgi_data = new Hashtable();
        public static string pass_code = "";
        /// <summary>The service key that the member's key list must hold for the MC apps.</summary>
        public static string mc_service_key = "MC";
        public static List<string> all_mc_system_name = new List<string>();
        public static bool install_teamviewer_enable_mcgo = false;
        public static string TradeBrokerID = "";

        static Common()
        {
            pass_code = Func.GetAppGlobalPermanentData("PassCode", "", false);
            mc_service_key = Func.GetAppGlobalPermanentData("MCServiceKey", "MC", false);
            algo_oem_enable_auto_login = Func.GetAppGlobalPermanentData("AlgoOemEnableAutoLogin", "0", false);
            all_mc_system_name = Func.GetAppGlobalPermanentData("AllMCSystemName", "", false).Split(',').Where(s => s != "").ToList();
            TradeBrokerID = Func.GetAppGlobalPermanentData("TradeBrokerID", "", false);
        }

        /// <summary>Logs the member in with the id and password typed in the login window (or the
        /// remembered password when the box still shows its placeholder). type 1 is the mobile login.</summary>
        public static void DoLogin(ComboBox combobox_server, ComboBox combobox_group, ComboBox combobox_connect, TextBox text_id, PasswordBox text_pwd, int type = 0)
        {
            try
            {
                string memberId = text_id.Text.Trim();
                string password = text_pwd.Password;
                loginData.Id = memberId;
                if (memberId == "")
                {
                    loginData.ErrMsg = Func.GetResource("TCoreLogin.EnterID", "Please enter ID").ToString();
                    return;
                }
                if (password == "" && pwd_save == "")
                {
                    loginData.ErrMsg = Func.GetResource("TCoreLogin.k038", "Please enter password").ToString();
                    return;
                }

                ComboBoxItem server = combobox_server?.SelectedItem as ComboBoxItem;
                if (server != null)
                {
                    tac_server_name = server.Content?.ToString() ?? "";
                    tac_server = server.Tag?.ToString() ?? "";
                }
                string session = (combobox_connect?.SelectedItem as ComboBoxItem)?.Tag?.ToString() ?? "";
                if (session != "")
                    hash_cgi_data["AppManager_Session"] = session;
                // The broker (by key) and connection (by name) that the login windows select again next time.
                if (combobox_group?.SelectedItem is ComboBoxItem broker)
                    Func.SetAppCommonProperty("ConnectType1", broker.Tag?.ToString() ?? "", false, null);
                if (combobox_connect?.SelectedItem is ComboBoxItem connect)
                    Func.SetAppCommonProperty("ConnectType2", connect.Content?.ToString() ?? "", false, null);

                // The saved hash stands for the password while the user has not typed a new one.
                pwd = password;
                pwd_md5 = pwd_save != "" ? pwd_save : CreateMD5Hash(password);
                pwd_rsa = pwd_save_rsa != "" ? pwd_save_rsa : pwd_md5;
                pwd_md5_encrypt = CreateMD5Hash(pwd_md5 + pass_code);
                id = memberId;
                if (type == 1)
                    isCTP = true;

                Login(memberId, pwd_md5);
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.ERROR, null, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>The login from the command line: member id, password, and the trade account to add.</summary>
        public static void DoLoginEx(string memberId, string password, string broker, string account)
        {
            id = memberId;
            loginData.Id = memberId;
            pwd = password;
            pwd_md5 = CreateMD5Hash(password);
            pwd_rsa = pwd_md5;
            pwd_md5_encrypt = CreateMD5Hash(pwd_md5 + pass_code);
            autoLogin = true;
            if (broker != "" && account != "")
                MainContent.list_trading_account.Add(new TradingAccount { Server = broker, Account = account, Password = pwd_md5, Encode = "MD5" });
            Login(memberId, pwd_md5);
        }

        static void Login(string memberId, string passwordHash)
        {
            loginData.ErrMsg = "";
            loginData.LoginEnable = false;
            loginData.RegisterEnable = false;
            MainContent.loginTimeStart = DateTime.Now;

            if (loadingDialog == null && !autoLogin)
            {
                loadingDialog = new DialogWindow(25, false, "", "", false);
                loadingDialog.Show();
            }

            int ret = MainContent.memberAPI.Login(memberId, passwordHash, tac_server, loginType);
            if (ret <= 0)
            {
                loginData.ErrMsg = Func.GetResource("APPM.k960", "Can not connect to TCore").ToString();
                loginData.LoginEnable = true;
                loginData.RegisterEnable = true;
                if (loadingDialog != null)
                {
                    loadingDialog.Close();
                    loadingDialog = null;
                }
            }
        }

        public static void ForgetPwd()
        {
            OpenUrl(Func.GetAppGlobalPermanentData("ThirdForgetPwdUrl", "", false) != ""
                ? Func.GetAppGlobalPermanentData("ThirdForgetPwdUrl", "", false)
                : Func.GetAppGlobalPermanentData("ResetPasswordUrl", "", false));
        }

        /// <summary>Sets a new password for a mobile login with the SMS security code (ResetPasswordUrl
        /// with the values as query parameters), and reports the answer in the login window.</summary>
        public static void ResetPwd(string mobileSection, string mobile, string securityCode, string newPwdMd5)
        {
            string url = Func.GetAppGlobalPermanentData("ResetPasswordUrl", "", false);
            if (url == "")
                return;
            string query = "section=" + Uri.EscapeDataString(mobileSection) + "&mobile=" + Uri.EscapeDataString(mobile)
                + "&code=" + Uri.EscapeDataString(securityCode) + "&pwd=" + Uri.EscapeDataString(newPwdMd5)
                + "&check=" + CreateMD5Hash(DateTime.Now.ToString("yyyyMMdd") + mobileSection + mobile + securityCode + newPwdMd5 + pass_code);
            try
            {
                using (System.Net.WebClient client = new System.Net.WebClient())
                    loginData.ErrMsg = client.DownloadString(url + (url.Contains("?") ? "&" : "?") + query);
            }
            catch (Exception ex)
            {
                loginData.ErrMsg = ex.Message;
            }
        }

        public static void RegisterAccount()
        {
            OpenUrl(loginType == 1 ? Func.GetAppGlobalPermanentData("MobileRegisterUrl", "", false) : Func.GetAppGlobalPermanentData("MemberActivateUrl", "", false));
        }

        static void OpenUrl(string url)
        {
            if (url != "" && MainContent.self != null)
                MainContent.self.ShowWebPage(MainContent.loginWin, url.Replace("[LOCALE]", MainContent.url_locale), false);
        }

        /// <summary>Fills the login window from the remembered settings and starts the remembered auto login.</summary>
        public static void LoginWindowLoaded(CheckBox checkbox_remberPwd, CheckBox checkbox_autoLogin, TextBox text_id, PasswordBox text_pwd, Button btn_proxy,
            ComboBox combobox_server, ComboBox combobox_group = null, ComboBox combobox_connect = null, bool allowAutoLogin = true)
        {
            try
            {
                string memberId = Func.GetAppCommonProperty("MemberID", "").ToString();
                text_id.Text = memberId;
                loginData.Id = memberId;

                bool remember = Func.GetAppCommonProperty("RememberPwd", "0").ToString() == "1";
                bool auto = Func.GetAppCommonProperty("AutoLogin", "0").ToString() == "1"
                    && Func.GetAppGlobalPermanentData("DisableAutoLogin", "0", false) != "1";
                checkbox_remberPwd.IsChecked = remember;
                checkbox_autoLogin.IsChecked = auto;
                if (remember)
                {
                    pwd_save = Func.GetAppCommonProperty("MemberPwd", "").ToString();
                    pwd_save_rsa = Func.GetAppCommonProperty("MemberPwd2", "").ToString();
                }

                // Servers: "name|address;name|address" (ShowServerListWindow adds to it); the last
                // one used is selected.
                if (combobox_server != null && combobox_server.Items.Count == 0)
                {
                    string last = Func.GetAppCommonProperty("TACServerName", "").ToString();
                    foreach (string entry in Func.GetAppCommonProperty("TACServerList", "").ToString().Split(';').Where(s => s.Contains("|")))
                    {
                        string[] parts = entry.Split('|');
                        ComboBoxItem item = new ComboBoxItem { Content = parts[0], Tag = parts[1] };
                        combobox_server.Items.Add(item);
                        if (parts[0] == last)
                            combobox_server.SelectedItem = item;
                    }
                    if (combobox_server.SelectedIndex < 0 && combobox_server.Items.Count > 0)
                        combobox_server.SelectedIndex = 0;
                }

                if (btn_proxy != null)
                    btn_proxy.Visibility = Func.GetAppGlobalPermanentData("ShowLoginServerOption", "0", false) == "1" ? Visibility.Visible : Visibility.Collapsed;

                if (allowAutoLogin && auto && remember && memberId != "" && pwd_save != "" && !MainContent.extern_login)
                {
                    autoLogin = true;
                    DoLogin(combobox_server, combobox_group, combobox_connect, text_id, text_pwd, 0);
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.ERROR, null, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>Closing the login window hides it to the tray; the program keeps running.</summary>
        public static void LoginWindowClosing()
        {
            if (MainContent.loginWin != null)
                MainContent.loginWin.Hide();
            MainContent.ShowNotifyIconBalloon();
        }

        /// <summary>Auto login needs the remembered password, so turning it on also turns that on.</summary>
        public static void SetAutoLogin(bool enable, CheckBox checkbox_remberPwd)
        {
            Func.SetAppCommonProperty("AutoLogin", enable ? "1" : "0", false, null);
            if (enable)
            {
                checkbox_remberPwd.IsChecked = true;
                Func.SetAppCommonProperty("RememberPwd", "1", false, null);
            }
        }

        /// <summary>Forgetting the password also ends auto login, which needs it.</summary>
        public static void SetRememberPwd(bool enable, CheckBox checkbox_autoLogin)
        {
            Func.SetAppCommonProperty("RememberPwd", enable ? "1" : "0", false, null);
            if (!enable)
            {
                checkbox_autoLogin.IsChecked = false;
                Func.SetAppCommonProperty("AutoLogin", "0", false, null);
                Func.SetAppCommonProperty("MemberPwd", "", false, null);
                Func.SetAppCommonProperty("MemberPwd2", "", false, null);
                pwd_save = "";
                pwd_save_rsa = "";
            }
        }

        /// <summary>Asks for the proxy (host:port, empty for none) used by the web requests.</summary>
        public static void ShowProxySettingWindow()
        {
            string proxy = Func.GetAppCommonProperty("ProxyAddress", "").ToString();
            string answer = Prompt(Func.GetResource("TCoreLogin.Proxy", "Proxy (host:port)").ToString(), proxy);
            if (answer == null)
                return;
            Func.SetAppCommonProperty("ProxyAddress", answer.Trim(), false, null);
            System.Net.WebRequest.DefaultWebProxy = answer.Trim() == "" ? null : new System.Net.WebProxy(answer.Trim());
        }

        /// <summary>Adds a login server ("name|address") to the list and selects it.</summary>
        public static void ShowServerListWindow(ComboBox combobox_server)
        {
            string answer = Prompt(Func.GetResource("TCoreLogin.Server", "Server (name|address)").ToString(), "");
            if (answer == null || !answer.Contains("|"))
                return;
            string list = Func.GetAppCommonProperty("TACServerList", "").ToString();
            Func.SetAppCommonProperty("TACServerList", (list == "" ? "" : list + ";") + answer.Trim(), false, null);
            string[] parts = answer.Trim().Split('|');
            ComboBoxItem item = new ComboBoxItem { Content = parts[0], Tag = parts[1] };
            combobox_server.Items.Add(item);
            combobox_server.SelectedItem = item;
        }

        static string Prompt(string title, string value)
        {
            TextBox box = new TextBox { Text = value, Margin = new Thickness(10), MinWidth = 260 };
            Button ok = new Button { Content = "OK", IsDefault = true, Width = 75, Margin = new Thickness(10) };
            StackPanel panel = new StackPanel();
            panel.Children.Add(box);
            panel.Children.Add(ok);
            Window win = new Window { Title = title, Content = panel, SizeToContent = SizeToContent.WidthAndHeight, WindowStartupLocation = WindowStartupLocation.CenterScreen };
            ok.Click += (s, e) => win.DialogResult = true;
            return win.ShowDialog() == true ? box.Text : null;
        }

        /// <summary>The update button's tooltip lists the new versions' notes.</summary>
        public static void ShowUpdateButtonToolTip()
        {
            if (MenuBar2.self == null || MenuBar2.self.btn4 == null)
                return;
            string tip = string.Join(Environment.NewLine, MainContent.manager_update_info.Values.Where(v => v.Trim() != ""));
            MenuBar2.self.btn4.ToolTip = tip == "" ? null : tip;
        }

        /// <summary>Lower-case hex MD5 of the UTF-8 text.</summary>
        public static string CreateMD5Hash(string input)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(input ?? ""));
                StringBuilder sb = new StringBuilder();
                foreach (byte b in hash)
                    sb.Append(b.ToString("x2"));
                return sb.ToString();
            }
        }

        /// <summary>This process's private memory in KB.</summary>
        public static long GetMemoryUsage()
        {
            using (Process p = Process.GetCurrentProcess())
                return p.PrivateMemorySize64 / 1024;
        }

        /// <summary>Packs the folder sourceFolder into targetFolder\name.7z, the name its callers read
        /// (replacing an older one; the archive inside is a zip).</summary>
        public static void PackFiles(string sourceFolder, string targetFolder, string name)
        {
            try
            {
                if (!Directory.Exists(sourceFolder))
                    return;
                Directory.CreateDirectory(targetFolder);
                string zip = Path.Combine(targetFolder, name + ".7z");
                if (File.Exists(zip))
                    File.Delete(zip);
                ZipFile.CreateFromDirectory(sourceFolder, zip);
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.ERROR, null, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }
    }
}

namespace APPManager.API
{
    /// <summary>The packing helper under the name the download code uses.</summary>
    public static class Common
    {
        public static void PackFiles(string sourceFolder, string targetFolder, string name) => APPManager.Common.PackFiles(sourceFolder, targetFolder, name);
    }
}
