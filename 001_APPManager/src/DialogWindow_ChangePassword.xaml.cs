/*
 * Collects passwords in a dialog whose behavior depends on the mode passed to the constructor. It
 * publishes a TRADE.CHANGE_PASSWORD topic through MainContent.memberAPI, then waits for the
 * ChangePwdResult framework message to report the outcome and close. Mode 0 changes a password,
 * mode 1 also sends an account type, and mode 2 publishes nothing and closes with true on OK. The
 * caller sets broker_account before the window loads; the Loaded handler splits it into brokerid
 * and account, which the OK handler puts into the payload. Modes 0 and 1 subscribe in the
 * constructor, and the cancel and result handlers unsubscribe.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using Gma.QrCodeNet.Encoding;
using Gma.QrCodeNet.Encoding.Windows.Render;

using I4Framework;
using static I4Framework.Define;

namespace APPManager
{
    /// <summary>
    /// Dialog_ChangePassword.xaml 的互動邏輯
    /// </summary>
    public partial class DialogWindow_ChangePassword : Window
    {
        /// <summary>
        /// Mode selector, 0, 1 or 2. With any other value the grid keeps its XAML visibility, and
        /// OK only runs the field checks.
        /// </summary>
        private int m_type;

        /// <summary>
        /// Set by the caller before the window loads. Mode 0 expects "name:brokerid-account", mode
        /// 1 expects "brokerid:account", and mode 2 shows it unchanged. In mode 0 the Loaded
        /// handler overwrites it with the part after the colon.
        /// </summary>
        public string broker_account = "";
        /// <summary>
        /// Filled by the Loaded handler in modes 0 and 1; stays empty in mode 2.
        /// </summary>
        string brokerid = "";
        string account = "";

        public DialogWindow_ChangePassword(int type = 0)
        {
            InitializeComponent();
            // The grid is visible only in mode 1, whose OK branch reads the account_type radio
            // buttons.
            m_type = type;
            //換密碼 => 三项输入
            if (m_type == 0)
            {
                grid.Visibility = System.Windows.Visibility.Collapsed;
            }
            //忘记密码 => 兩项输入
            else if (m_type == 1)
            {
                grid.Visibility = System.Windows.Visibility.Visible;
            }
            //按下按鈕測試連線
            else if (m_type == 2)
            {
                grid.Visibility = System.Windows.Visibility.Collapsed;
            }


            Icon = Application.Current.MainWindow.Icon;
            // The owner is the connection window when MainWindowPostfix is "4" and the main window
            // otherwise. If either assignment throws, the login window becomes the owner instead.
            try
            {
                if (MainContent.MainWindowPostfix == "4")
                    Owner = MainContent.connWin;
                else
                    Owner = Application.Current.MainWindow;
            }
            catch (Exception e0)
            {
                Owner = MainContent.loginWin;
            }
            this.Loaded += new RoutedEventHandler(DialogWindow_ChangePassword_Loaded);

            btn_no.Click += new RoutedEventHandler(btn_no_Click);
            btn_ok.Click += new RoutedEventHandler(btn_ok_Click);

            pwdbox_oldpwd.GotFocus += new RoutedEventHandler(pwdbox_oldpwd_GotFocus);
            pwdbox_pwd1.GotFocus += new RoutedEventHandler(pwdbox_pwd1_GotFocus);
            pwdbox_pwd2.GotFocus += new RoutedEventHandler(pwdbox_pwd2_GotFocus);

            // Only modes 0 and 1 wait for a server reply, so only they subscribe. The reply
            // arrives in OnFrameworkMessageEx.
            if (m_type == 0 || m_type == 1)
                Func.RegisterMessage(this, "ChangePwdResult");
            // These colors are applied in code after InitializeComponent, so for the Dark resource
            // set they override the values from XAML.
            if (MainContent.AppExtendedResources == "Dark") //夜間模式
            {
                line.Stroke = (new BrushConverter()).ConvertFromString("#3F3F46") as Brush;

                border.BorderBrush = (new BrushConverter()).ConvertFromString("#575757") as Brush;
                border.BorderThickness = new Thickness(1);//新增1PX 的邊框
                border.Background = Func.GetResource("MainPageBG") as SolidColorBrush;
                PART_Title.Background = Func.GetResource("MainPageBG") as SolidColorBrush;
            }
        }

        /// <summary>
        /// Selecting all on focus lets typing replace what was entered before.
        /// </summary>
        void pwdbox_pwd2_GotFocus(object sender, RoutedEventArgs e)
        {
            pwdbox_pwd2.SelectAll();
        }

        void pwdbox_pwd1_GotFocus(object sender, RoutedEventArgs e)
        {
            pwdbox_pwd1.SelectAll();
        }

        void pwdbox_oldpwd_GotFocus(object sender, RoutedEventArgs e)
        {
            pwdbox_oldpwd.SelectAll();
        }
        /// <summary>
        /// Runs only when the garbage collector finalizes the window, at no fixed time. The
        /// handlers therefore unregister explicitly before closing.
        /// </summary>
        ~DialogWindow_ChangePassword()
        {
            Func.UnRegisterMessage(this, "ChangePwdResult");
        }

        private void btn_ok_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string oldpwd = pwdbox_oldpwd.Password;
                string pwd1 = pwdbox_pwd1.Password;
                string pwd2 = pwdbox_pwd2.Password;
                // All three boxes are required in every mode, mode 2 included, and this check runs
                // before any mode branch.
                if (oldpwd == "" || pwd1 == "" || pwd2 == "")
                {
                    text_msg.Text = Func.GetResource("APPM.k1907", "Password could not be empty").ToString();
                    return;
                }
                // Reached only when no field is empty; the new password and its confirmation must
                // match exactly.
                if (pwd1 != pwd2)
                {
                    text_msg.Text = Func.GetResource("APPM.k1906", "Password not match").ToString();
                    return;
                }

                //改密碼
                if (m_type == 0)
                {
                    // The window stays disabled until OnFrameworkMessageEx handles the reply and
                    // closes it.
                    IsEnabled = false;
                    string pwd_type = "0";
                    // Fields are joined by "[,]": brokerid-account, old password, new password,
                    // and the type "0". For example, brokerid B1, account 123, old "a" and new "b"
                    // give "B1-123[,]a[,]b[,]0".
                    MainContent.memberAPI.TopicPublish("TRADE.CHANGE_PASSWORD", 0, brokerid + "-"+account+"[,]" + oldpwd + "[,]" + pwd1 + "[,]" + pwd_type, "");
                    Func.SystemLogger(LogStatus.Message, this, "send topic TRADE.CHANGE_PASSWORD " + brokerid + "-" + account);

                }
                //忘記密碼
                else if (m_type == 1)
                {
                    IsEnabled = false;
                    string accountType = "";
                    // The fourth field is "0" or "1" from the two radio buttons; with neither
                    // checked it is empty.
                    if (account_type1.IsChecked == true)
                    {
                        accountType = "0";
                    }
                    else if (account_type2.IsChecked == true)
                    {
                        accountType = "1";
                    }
                    MainContent.memberAPI.TopicPublish("TRADE.CHANGE_PASSWORD", 0,  brokerid + "-"+account+"[,]" + oldpwd + "[,]" + pwd1 + "[,]" + accountType, "");
                    Func.SystemLogger(LogStatus.Message, this, "send topic TRADE.CHANGE_PASSWORD " + brokerid + "-" + account);
                }
                else if (m_type == 2)
                {
                    // Mode 2 sends nothing: OK just closes the dialog with true.
                    DialogResult = true;
                    MainContent.GrayWindow(false);
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.Error, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        //取消按钮：发送 broker_account[,][,][,]
        private void btn_no_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only mode 0 publishes on cancel. By now broker_account holds just the
                // brokerid-account part left by the Loaded handler.
                if (m_type == 0)
                {
                    MainContent.memberAPI.TopicPublish("TRADE.CHANGE_PASSWORD", 0, broker_account + "[,][,][,]", "");
                    Func.SystemLogger(LogStatus.Message, this, "send topic TRADE.CHANGE_PASSWORD " + broker_account);

                }
                // Cancel unsubscribes in every mode before closing with false.
                Func.UnRegisterMessage(this, "ChangePwdResult");
                DialogResult = false;
                MainContent.GrayWindow(false);
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.Error, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }


        void DialogWindow_ChangePassword_Loaded(object sender, RoutedEventArgs e)
        {
            //換密碼
            try
            {
                if (m_type == 0)
                {
                    // Mode 0 example: "Name:B1-123" splits into brokername "Name" and "B1-123",
                    // and the first '-' splits that into brokerid "B1" and account "123". A
                    // missing ':' or '-' throws, and the catch logs it and closes the window.
                    string[] arr = broker_account.Split(new char[] { ':' });
                    string brokername = arr[0];
                    broker_account = arr[1];
                    int i = broker_account.IndexOf("-");
                    brokerid = broker_account.Substring(0, i);
                    account = broker_account.Substring(i + 1);
                    text_account.Text = account + "（" + brokername + "）";
                }
                //忘記密碼
                else if (m_type == 1)
                {
                    // Mode 1 example: "B1:123" gives brokerid "B1" and account "123". A missing
                    // ':' throws, which closes the window.
                    string[] arr = broker_account.Split(new char[] { ':' });
                    brokerid =arr[0];
                    account = arr[1];
                    text_account.Text = account;
                }
                //按下按鈕測試連線
                else if (m_type == 2)
                {
                    text_account.Text = broker_account;
                }
                // Focus goes to the old-password box in every mode.
                pwdbox_oldpwd.Focus();
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.Error, this, ex.Message + Environment.NewLine + ex.StackTrace);
                // Any parsing failure closes the dialog after logging.
                Close();
            }
        }


        #region   親類中定義vitual函數
        /// <summary>
        /// Handles only the ChangePwdResult group. The reply is comma-separated with at least five
        /// fields: field 0 is the login, field 3 the return code, and field 4 the server's message
        /// text.
        /// </summary>
        public void OnFrameworkMessageEx(object sender, MessageType MsgType, object MsgData, object Group)
        {
            try
            {
                if (Group.ToString() == "ChangePwdResult")
                {
                    string[] data = MsgData.ToString().Split(',');
                    if (data.Length >=5)
                    {
                        //卡号
                      string login = data[0].Trim();
                      string returncode = data[3].Trim();
                      string returninfo = data[4].Trim();
                        // A non-empty resource keyed ChangePwdErrorMsg.<code> replaces the
                        // server's text; code 12, for example, looks up ChangePwdErrorMsg.12.
                        string returninfo_Error = Func.GetResource("ChangePwdErrorMsg." + returncode, "").ToString();
                        if (returninfo_Error != "")
                        {
                            returninfo = returninfo_Error;
                        }
                        // Any code other than "0" shows the message with the code in brackets,
                        // such as "text (12)", then closes with false.
                        if (returncode == "0") //成功
                        {
                            // ShowDialog blocks until the message box is dismissed, and only then
                            // does this dialog unsubscribe and close.
                            new DialogWindow(PopUpDialog.DialogOk, true, "", "", true)
                            {
                                Owner = this,
                                text3 = { Text = Func.GetResource("APPM.k1916", "Change password success").ToString() }
                            }.ShowDialog();
                            Func.UnRegisterMessage(this, "ChangePwdResult");
                            DialogResult = true;
                            MainContent.GrayWindow(false);
                        }
                        else  //失败
                        {
                            new DialogWindow(PopUpDialog.DialogOk, true, "", "", true)
                            {
                                Owner = this,
                                text3 = {  Text = returninfo + " (" + returncode + ")" }
                            }.ShowDialog();
                            Func.UnRegisterMessage(this, "ChangePwdResult");
                            DialogResult = false;
                            MainContent.GrayWindow(false);
                        }
                    }
                    else
                    {
                        // A reply with fewer than five fields closes the dialog without a message.
                        // DialogResult is only set while the window is visible, because setting it
                        // on a window not shown as a dialog throws.
                        Func.UnRegisterMessage(this, "ChangePwdResult");
                        if (this.IsVisible)
                            DialogResult = false;
                        MainContent.GrayWindow(false);
                    }

                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.Error, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }
        #endregion
    }
}
