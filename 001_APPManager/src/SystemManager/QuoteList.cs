// The quote-service rows of the quote pages and their detail pages: QuoteListItem/QuoteInfoPage for
// QuoteAccount, QuoteListItemEX, QuoteListGroupItemEX, QuoteListHeader and QuoteInfoPageEX for
// QuoteAccountEX, and the category rows of both. A click on a row opens its detail page, which logs
// the service in or out. Written for the build from their callers.
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using I4Framework;

namespace APPManager.SystemManager
{
    /// <summary>
    /// The category header row for QuoteAccount. The caller sets cate as the category key and fills
    /// text with the shown label.
    /// </summary>
    public class QuoteListCategoryItem : UserControl
    {
        public string cate = "";
        public TextBlock text = new TextBlock { FontWeight = FontWeights.Bold, Margin = new Thickness(4, 8, 4, 4) };
        public QuoteListCategoryItem() { Content = text; }
    }

    /// <summary>
    /// The same header row for QuoteAccountEX, kept as a separate type so the two pages' categories
    /// can be told apart.
    /// </summary>
    public class QuoteListCategoryItemEX : UserControl
    {
        public string cate = "";
        public TextBlock text = new TextBlock { FontWeight = FontWeights.Bold, Margin = new Thickness(4, 8, 4, 4) };
        public QuoteListCategoryItemEX() { Content = text; }
    }

    static class QuoteText
    {
        /// <summary>
        /// Only status 1 reads as logged in. Every other value, including 0 and any unexpected
        /// number, reads as not logged in.
        /// </summary>
        public static string Status(int status) => status == 1
            ? Func.GetResource("SM.k143", "Logged in").ToString()
            : Func.GetResource("SM.k144", "Not Logged in").ToString();

        public static void ShowPage(UserControl page, string title)
        {
            // A WPF element can have only one logical parent. The reused singleton pages may still
            // be the Content of an earlier window, so they are detached before being placed in a
            // new one.
            if (page.Parent is Window old)
                old.Content = null;
            Window w = new Window { Title = title, Content = page, Width = 420, SizeToContent = SizeToContent.Height, WindowStartupLocation = WindowStartupLocation.CenterScreen };
            // ShowDialog blocks until the user closes the window. Clearing Content afterwards
            // frees the page for the next call.
            w.ShowDialog();
            w.Content = null;
        }
    }

    /// <summary>
    /// A quote-service row of the classic page. The caller fills its fields, and a click copies
    /// them into the shared QuoteInfoPage.
    /// </summary>
    public class QuoteListItem : UserControl
    {
        public string quoteid = "";
        public string quotename = "";
        public string loginid = "";
        public string group = "";
        public int status = 0;
        public int needpassword = 0;
        public Image image_arrow = new Image { Width = 16, Height = 16, Margin = new Thickness(8), HorizontalAlignment = HorizontalAlignment.Right };
        readonly TextBlock text = new TextBlock { Margin = new Thickness(8, 4, 8, 4) };

        public QuoteListItem()
        {
            Grid grid = new Grid { Cursor = Cursors.Hand, Background = System.Windows.Media.Brushes.Transparent };
            grid.Children.Add(text);
            grid.Children.Add(image_arrow);
            Content = grid;
            // For example, quotename "QA" with status 1 reads "QA  Logged in". Like the other
            // fields, status is read only when the row loads.
            Loaded += (s, e) => text.Text = quotename + "  " + QuoteText.Status(status);
            grid.MouseLeftButtonUp += (s, e) =>
            {
                // A single QuoteInfoPage is created on the first click and reused afterwards. Each
                // click overwrites all of its fields with this row's values.
                if (QuoteInfoPage.self == null)
                    QuoteInfoPage.self = new QuoteInfoPage();
                QuoteInfoPage page = QuoteInfoPage.self;
                page.quoteid = quoteid;
                page.quotename = quotename;
                page.loginid = loginid;
                page.status = status;
                page.needpassword = needpassword;
                // The update is queued through BeginInvoke. ShowDialog runs a nested message loop,
                // so the queued update still runs while the dialog is open.
                page.UpdateAccountInfo();
                QuoteText.ShowPage(page, quotename);
            };
        }
    }

    /// <summary>One quote service of the classic quote page; LoginWindow(1) logs it in or out.</summary>
    public class QuoteInfoPage : UserControl
    {
        public static QuoteInfoPage self;
        public string quoteid = "";
        public string quotename = "";
        public string loginid = "";
        public int status = 0;
        public int needpassword = 0;
        readonly TextBlock text_info = new TextBlock { Margin = new Thickness(8), TextWrapping = TextWrapping.Wrap };
        readonly Button btn_login = new Button { Margin = new Thickness(8), Width = 100, HorizontalAlignment = HorizontalAlignment.Left };

        public QuoteInfoPage()
        {
            StackPanel root = new StackPanel();
            root.Children.Add(text_info);
            root.Children.Add(btn_login);
            Content = root;
            btn_login.Click += (s, e) =>
            {
                // login is true when the service is logged in, so the LoginWindow receives whether
                // this press should log out. needpassword 1 becomes true, and any other value
                // becomes false.
                LoginWindow win = new LoginWindow(1) { login = status == 1, quoteid = quoteid, quotename = quotename, account = loginid, needpassword = needpassword == 1 };
                win.ShowDialog();
            };
        }

        public void UpdateAccountInfo()
        {
            // Queuing the update on the page's dispatcher lets callers on other threads refresh
            // the text and button without touching the controls directly.
            Dispatcher.BeginInvoke(new System.Action(() =>
            {
                text_info.Text = quotename + "\n" + loginid + "\n" + QuoteText.Status(status);
                btn_login.Content = status == 1 ? Func.GetResource("SM.k115", "Logout").ToString() : Func.GetResource("SM.k110", "Login").ToString();
            }));
        }
    }

    /// <summary>
    /// A quote-service row of QuoteAccountEX. The caller sets the fields, and QuoteInfoPageEX reads
    /// them directly from the row, so later changes show up on the next refresh.
    /// </summary>
    public class QuoteListItemEX : UserControl
    {
        public string quoteid = "";
        public string quotename = "";
        public string loginid = "";
        public string group = "";
        public string brokerGroupName = "";
        public string greeksID = "";
        public string memoCode = "";
        public int isBackup = 0;
        public int isDefault = 0;
        public int needpassword = 0;
        public int status = 0;
        readonly TextBlock text = new TextBlock { Margin = new Thickness(16, 2, 8, 2), Cursor = Cursors.Hand };

        public QuoteListItemEX()
        {
            Content = text;
            Loaded += (s, e) => text.Text = quotename + "  " + QuoteText.Status(status);
            text.MouseLeftButtonUp += (s, e) =>
            {
                if (QuoteInfoPageEX.self == null)
                    QuoteInfoPageEX.self = new QuoteInfoPageEX();
                // Show opens a modal window, so this handler does not return until the user closes
                // the detail page.
                QuoteInfoPageEX.self.Show(this);
            };
        }
    }

    /// <summary>The services of one broker group under a quote header.</summary>
    public class QuoteListGroupItemEX : UserControl
    {
        public string group;
        public string brokerGroupName;
        /// <summary>
        /// The caller fills this map. Its items become visible only when the Loaded handler moves
        /// them into the panel.
        /// </summary>
        public Dictionary<string, QuoteListItemEX> dict_quoteListItem = new Dictionary<string, QuoteListItemEX>();
        readonly StackPanel panel = new StackPanel();

        public QuoteListGroupItemEX(string group, string brokerGroupName)
        {
            this.group = group;
            this.brokerGroupName = brokerGroupName;
            panel.Children.Add(new TextBlock { Text = brokerGroupName, Margin = new Thickness(8, 4, 8, 2) });
            Content = panel;
            Loaded += (s, e) =>
            {
                // On each load, every item not yet in the panel is detached from its old panel,
                // because a child can have only one parent, and then appended. Items already
                // present are skipped, so nothing is duplicated. Items added to the map after
                // loading appear only on the next Loaded.
                foreach (QuoteListItemEX item in dict_quoteListItem.Values)
                    if (!panel.Children.Contains(item))
                    {
                        (item.Parent as Panel)?.Children.Remove(item);
                        panel.Children.Add(item);
                    }
            };
        }
    }

    /// <summary>The broker groups of one quote group.</summary>
    public class QuoteListHeader : UserControl
    {
        public string group;
        readonly StackPanel panel = new StackPanel();

        public QuoteListHeader(string group)
        {
            this.group = group;
            Content = panel;
        }

        /// <summary>
        /// Adding the same group twice does nothing. A group held by another header's panel is
        /// moved here.
        /// </summary>
        public void AddItem(QuoteListGroupItemEX item)
        {
            if (panel.Children.Contains(item))
                return;
            (item.Parent as Panel)?.Children.Remove(item);
            panel.Children.Add(item);
        }
    }

    /// <summary>One quote service of QuoteAccountEX; for the Greeks group it also starts and stops
    /// the Greeks engine and holds its settings (GreeksSettingPage1).</summary>
    public class QuoteInfoPageEX : UserControl
    {
        public static QuoteInfoPageEX self;
        public string group = "";
        /// <summary>1 while the Greeks engine runs.</summary>
        public int GreekEngineStatus = 0;
        /// <summary>
        /// This is the row currently shown. It stays null until Show is first called, which is why
        /// the click handler and UpdateAccountInfo return early when it is null.
        /// </summary>
        QuoteListItemEX item;
        readonly TextBlock text_info = new TextBlock { Margin = new Thickness(8), TextWrapping = TextWrapping.Wrap };
        readonly Button btn_login = new Button { Margin = new Thickness(8), Width = 120, HorizontalAlignment = HorizontalAlignment.Left };
        readonly ContentControl greeks = new ContentControl();

        public QuoteInfoPageEX()
        {
            StackPanel root = new StackPanel();
            root.Children.Add(text_info);
            root.Children.Add(btn_login);
            root.Children.Add(greeks);
            Content = root;
            btn_login.Click += (s, e) =>
            {
                if (item == null)
                    return;
                // For the Greeks group the button starts or stops the engine instead of logging
                // in. The flag flips on every press: 0 starts the engine and becomes 1, and 1
                // stops it and becomes 0. The label then reads Stop engine or Start engine to
                // match.
                if (group == "Greeks")
                {
                    if (GreekEngineStatus == 1) MainContent.page4?.StopGreeksEngine(); else MainContent.page4?.StartGreeksEngine();
                    GreekEngineStatus = GreekEngineStatus == 1 ? 0 : 1;
                }
                else if (item.status == 1)
                    MainContent.QuoteAccountAPI?.Logout(item.quoteid);
                else
                {
                    LoginWindow win = new LoginWindow(1) { login = false, quoteid = item.quoteid, quotename = item.quotename, account = item.loginid, needpassword = item.needpassword == 1 };
                    win.ShowDialog();
                    // The id typed in the login dialog is copied back onto the row, so the
                    // refreshed text and the next login use it.
                    item.loginid = win.account;
                }
                UpdateAccountInfo();
            };
        }

        public void Show(QuoteListItemEX listItem)
        {
            item = listItem;
            group = listItem.group;
            // The Greeks tabs are rebuilt on every Show: one GreeksSettingPage1 for each of the
            // localized Future, Stock and Index names. Any other group clears them.
            if (group == "Greeks")
            {
                // One settings page per product type; each page is keyed by the type's shown name.
                TabControl tabs = new TabControl();
                foreach (string type in new[] { Func.GetResource("SM.k149", "Future").ToString(), Func.GetResource("SM.k150", "Stock").ToString(), Func.GetResource("SM.k151", "Index").ToString() })
                    tabs.Items.Add(new TabItem { Header = type, Content = new GreeksSettingPage1(type) });
                greeks.Content = tabs;
            }
            else
                greeks.Content = null;
            UpdateAccountInfo();
            // This call blocks until the window closes. The loop that follows then runs
            // SetGreeksSetting on each tab, which saves the edits made while the page was open.
            QuoteText.ShowPage(this, listItem.quotename);
            // Closing the page confirms the Greeks tabs' changes.
            if (greeks.Content is TabControl done)
                foreach (TabItem tab in done.Items)
                    ((GreeksSettingPage1)tab.Content).SetGreeksSetting();
        }

        public void UpdateAccountInfo()
        {
            // item and group are read when the queued action runs, not when it is queued, so a
            // Show that runs in between changes what is displayed.
            Dispatcher.BeginInvoke(new System.Action(() =>
            {
                if (item == null)
                    return;
                if (group == "Greeks")
                {
                    text_info.Text = item.quotename + "\n" + item.brokerGroupName;
                    btn_login.Content = GreekEngineStatus == 1 ? Func.GetResource("SM.StopGreeksEngine", "Stop engine").ToString() : Func.GetResource("SM.StartGreeksEngine", "Start engine").ToString();
                }
                else
                {
                    text_info.Text = item.quotename + "\n" + item.loginid + "\n" + QuoteText.Status(item.status);
                    btn_login.Content = item.status == 1 ? Func.GetResource("SM.k115", "Logout").ToString() : Func.GetResource("SM.k110", "Login").ToString();
                }
            }));
        }
    }
}
