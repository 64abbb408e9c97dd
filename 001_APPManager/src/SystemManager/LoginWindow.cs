/*
 * A dialog that logs one account in or out, with the constructor's type choosing the path: 0 uses
 * MainContent.TradeAccountAPI and any other value uses MainContent.QuoteAccountAPI. The caller
 * fills the public fields before showing it, mainly login, account, accountName, brokerID and
 * quoteid. Window_Loaded lays out the controls from those fields, and DoLogInOut makes the API
 * call and sets DialogResult. The main window is grayed on load and ungrayed on every exit path.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using I4Framework;

namespace APPManager.SystemManager
{
	/// <summary>
	/// LoginWindow.xaml 的互動邏輯
	/// </summary>
	public partial class LoginWindow : Window
	{
		/// <summary>
		/// Set by the caller to mark the account as currently logged in. It picks logout over login
		/// in DoLogInOut and the locked layout in Window_Loaded.
		/// </summary>
		public bool     login;
		public string   brokerID;
		public string   account;
		public string   accountName;
		public string   password;
		public string   source;
		public string   quotename;
		public string   quoteid;
		public bool     needpassword;

		/// <summary>
		/// 0 selects the trade-account path; any other value selects the quote path.
		/// </summary>
		int             m_type;

		public LoginWindow(int type)
		{
			InitializeComponent();

			m_type               = type;
			
			this.border.MouseLeftButtonDown += new MouseButtonEventHandler(border_MouseLeftButtonDown);
			this.btn_login.Click            += new RoutedEventHandler(btn_login_Click);
			this.btn_cancel.Click           += new RoutedEventHandler(btn_cancel_Click);
			this.text_password.KeyDown      += new KeyEventHandler(text_password_KeyDown);
			this.Loaded                     += new RoutedEventHandler(LoginWindow_Loaded);
		}

		void LoginWindow_Loaded(object sender, RoutedEventArgs e)
		{
			MainContent.GrayWindow(true);
		}

		//KeyDown

		void text_password_KeyDown(object sender, KeyEventArgs e)
		{
			// Enter in the password box submits, the same as clicking the login button.
			if(e.Key == Key.Return)
			{
				DoLogInOut();
			}
		}

		//取消

		void btn_cancel_Click(object sender, RoutedEventArgs e)
		{
			// Cancel sets DialogResult to true, as a successful login does, and setting it closes
			// the dialog.
			this.DialogResult = true;			
			MainContent.GrayWindow(false);
		}  

		void btn_login_Click(object sender, RoutedEventArgs e)
		{   
            DoLogInOut();             
        }

		void DoLogInOut()
		{
            if(m_type == 0) //帳號設定
			{
				if(login)
				{
                    // Logout ends with DialogResult false, so the caller can tell a logout from a
                    // login.
                    MainContent.TradeAccountAPI.Logout(brokerID, account);
                    this.DialogResult = false;
				}
                else
				{
                    // The password is read from the box only now, at submit time.
                    this.password = this.text_password.Password;
                    MainContent.TradeAccountAPI.Login(this.brokerID, this.account, this.password, 0);
                    this.DialogResult = true;
				}
			}
			else //行情
			{
				if(login)
				{
                    I4Framework.Func.SystemLogger(Define.LogStatus.Fail, this, "QuoteAccountAPI.Logout quoteid=" + this.quoteid);
                    MainContent.QuoteAccountAPI.Logout(this.quoteid);
                    this.DialogResult = false;
				}
                else
				{
					// Only the quote path reads the account from the text box, because
					// Window_Loaded enables that box only when m_type is not 0.
					this.account    = this.text_account.Text;
                    this.password = this.text_password.Password;
                    I4Framework.Func.SystemLogger(Define.LogStatus.Fail, this, "QuoteAccountAPI.Login quoteid=" + this.quoteid + " account=" + this.account);
                    MainContent.QuoteAccountAPI.Login(this.quoteid, this.account, this.password);
                    // QuoteAccount refreshes the info page only when this loginid matches the
                    // source's login id, so it follows the account just entered. The newer
                    // quote page (QuoteInfoPageEX) reads account from this window instead.
                    if (QuoteInfoPage.self != null)
                        QuoteInfoPage.self.loginid = account;
                    this.DialogResult = true;
				}
			}

			// Reached by all four branches, so the gray overlay is cleared whether the user logged
			// in or out.
			MainContent.GrayWindow(false);
		}

		//MouseLeftDown

		void border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			this.DragMove();    
		}

		//Loaded

		void Window_Loaded(object sender, RoutedEventArgs e)
		{
            // The login state sets the text and button first, then the type block overrides the
            // account box's IsEnabled. For example, a quote window with login true ends with the
            // account box enabled.
            if(login)
			{
                // accountName is shown when it is non-empty; otherwise the raw account is shown.
                this.text_account.Text = accountName == "" ? account : accountName;
				// This filler only makes the disabled, masked box look filled. The logout path
				// never reads text_password.
				this.text_password.Password = "00000000000000000000";
				this.text_account.IsEnabled = false;
				this.text_password.IsEnabled = false;
                this.btn_login.Content = I4Framework.Func.GetResource("SM.k115", "Logout").ToString();
			    this.btn_login.Style = I4Framework.Func.GetResource("RedButton") as Style;
			}
			else
			{
                this.text_account.Text = accountName == "" ? account : accountName;
				this.text_password.Password = "";
                this.btn_login.Content = I4Framework.Func.GetResource("SM.k110", "Login").ToString();
			    this.btn_login.Style = I4Framework.Func.GetResource("GreenButton") as Style;
			}
			
			if(m_type == 0) //帳號設定
			{
				this.text_account.IsEnabled = false;
			    this.label_caption.Content = I4Framework.Func.GetResource("SM.k112", "Account Login").ToString();

                this.text_password.Focus();
			}
			else
			{
				this.text_account.IsEnabled = true;
                this.label_caption.Content = I4Framework.Func.GetResource("SM.k113", "Quote Account Setting").ToString();

				this.text_account.Focus();
			}
		}
	}
}
