// One trade-account login in the TradeAccount page's lists (logged in / logged out): broker, account,
// status, and the arrow that opens its AccountInfoPage. Written for the build from its callers.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace APPManager.SystemManager
{
    /// <summary>
    /// The row is built entirely from public fields that the caller fills in. The Loaded handler
    /// reads them once, so set account, accountName and brokerName before the row joins a visual
    /// tree. Later changes to these fields are not shown until the row loads again.
    /// </summary>
    public class AccountListItem : UserControl
    {
        public string brokerID = "";
        public string brokerName = "";
        public string account = "";
        public string accountName = "";
        public string password = "";
        public int BrokerType;
        /// <summary>0 logged out, 1 logging in, 2 logged in.</summary>
        public int status = 0;
        public bool canDelete = true;

        /// <summary>
        /// All four children share the grid's single cell. The transparent background makes the
        /// whole row hit-testable, so a click on empty space still reaches the grid's
        /// MouseLeftButtonUp handler.
        /// </summary>
        public Grid grid = new Grid { Cursor = Cursors.Hand, Background = Brushes.Transparent };
        /// <summary>
        /// Only the bottom edge has thickness, which draws a separator line under each row.
        /// </summary>
        public Border border_highlight = new Border { BorderThickness = new Thickness(0, 0, 0, 1), BorderBrush = Brushes.LightGray };
        public TextBlock text1 = new TextBlock { Margin = new Thickness(8, 4, 8, 0), FontWeight = FontWeights.Bold };
        public TextBlock text2 = new TextBlock { Margin = new Thickness(8, 0, 8, 4) };
        public Image image_arrow = new Image { Width = 16, Height = 16, Margin = new Thickness(8), HorizontalAlignment = HorizontalAlignment.Right };
        /// <summary>
        /// The delete icon starts collapsed and nothing in this class makes it visible, so a caller
        /// must show it.
        /// </summary>
        public Image image_delete = new Image { Width = 16, Height = 16, Margin = new Thickness(8), HorizontalAlignment = HorizontalAlignment.Right, Visibility = Visibility.Collapsed, Cursor = Cursors.Hand };

        public AccountListItem()
        {
            StackPanel texts = new StackPanel();
            texts.Children.Add(text1);
            texts.Children.Add(text2);
            grid.Children.Add(border_highlight);
            grid.Children.Add(texts);
            grid.Children.Add(image_arrow);
            grid.Children.Add(image_delete);
            Content = grid;
            Loaded += (s, e) =>
            {
                // For example, account "123" with accountName "Ann" shows "123 (Ann)", and an
                // empty accountName shows just "123".
                text1.Text = account + (accountName != "" ? " (" + accountName + ")" : "");
                // brokerName fills text2 only when it is still empty, so text a caller put in
                // text2 before loading is kept.
                if (text2.Text == "")
                    text2.Text = brokerName;
            };
            grid.MouseLeftButtonUp += (s, e) =>
            {
                // Hiding image_arrow turns the row click into a no-op, so the arrow's visibility
                // decides whether the row can be opened.
                if (image_arrow.Visibility == Visibility.Visible)
                    JumpIntoAccountInfoPage();
            };
            image_delete.MouseLeftButtonUp += (s, e) =>
            {
                // The icon sits inside the grid, so without marking the event handled it would
                // bubble up and the grid's handler could open the info page for a row that is
                // being removed.
                e.Handled = true;
                // The null-conditional calls skip the reset of the saved password and the turning
                // off of auto-login (flag 0) when no service exists. The row is still removed from
                // its panel in either case.
                MainContent.TradeAccountAPI?.ResetAccountPassword(brokerID, account);
                MainContent.TradeAccountAPI?.SetAutoLogin(brokerID, account, 0);
                (Parent as Panel)?.Children.Remove(this);
            };
        }

        /// <summary>Shows this account's AccountInfoPage where the trade page is shown.</summary>
        public void JumpIntoAccountInfoPage()
        {
            if (AccountInfoPage.self == null)
                new AccountInfoPage();
            AccountInfoPage page = AccountInfoPage.self;
            page.accountListItem = this;
            page.brokerID = brokerID;
            // For a multi-broker ID such as "A,B" this gives "A". An ID without a comma comes back
            // whole.
            page.select_brokerID = brokerID.Split(',')[0];
            page.brokerName = brokerName;
            page.account = account;
            page.accountName = accountName;
            page.password = password;
            page.status = status;
            page.BrokerType = BrokerType;
            // With NewAppManager set to "1" or "2" and a settings page present, the info page
            // replaces that page's content. Otherwise it replaces the main window's content.
            if ((MainContent.NewAppManager == "1" || MainContent.NewAppManager == "2") && SystemSettingPage.self != null)
                SystemSettingPage.self.Context.Content = page;
            else
                MainContent.self.Context.Content = page;
        }
    }
}
