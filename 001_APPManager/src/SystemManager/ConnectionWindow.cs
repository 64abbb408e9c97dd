// The connections window (postfix "4" layout): the logged-in and logged-out trade-account logins with
// a log in/out button and their settings (ConnectSettingWindow). Written for the build from its
// callers; the lists are the ones the TradeAccount page fills.
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using I4Framework;

namespace APPManager.SystemManager
{
    /// <summary>
    /// The two lists are bound live to shared static collections. Double-clicking an entry opens
    /// its settings dialog, and DoLogInOut toggles the login state of one entry.
    /// </summary>
    public class ConnectionWindow : Window
    {
        /// <summary>
        /// These collections are static, so every ConnectionWindow instance shows the same data,
        /// and items added or removed elsewhere appear in each window at once.
        /// </summary>
        public static ObservableCollection<ConnectionData> connDatas = new ObservableCollection<ConnectionData>();
        public static ObservableCollection<ConnectionData> connDatas_login = new ObservableCollection<ConnectionData>();

        public ConnectionWindow()
        {
            // GetResource returns the localized text, with the second argument used as the
            // fallback.
            Title = Func.GetResource("APPM.Connections", "Connections").ToString();
            Width = 520;
            Height = 420;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            StackPanel root = new StackPanel { Margin = new Thickness(8) };
            root.Children.Add(new TextBlock { Text = Func.GetResource("SM.k143", "Logged in").ToString(), FontWeight = FontWeights.Bold });
            root.Children.Add(MakeList(connDatas_login));
            root.Children.Add(new TextBlock { Text = Func.GetResource("SM.k144", "Not Logged in").ToString(), FontWeight = FontWeights.Bold, Margin = new Thickness(0, 8, 0, 0) });
            root.Children.Add(MakeList(connDatas));
            Content = new ScrollViewer { Content = root, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
            // Cancelling the close and hiding the window instead keeps the same instance alive, so
            // it can be shown again with its lists still bound.
            Closing += (s, e) => { e.Cancel = true; Hide(); };
        }

        ListBox MakeList(ObservableCollection<ConnectionData> items)
        {
            // Binding to an ObservableCollection makes adds and removes appear immediately.
            // DisplayMemberPath shows only the InventorID of each ConnectionData.
            ListBox list = new ListBox { ItemsSource = items, MinHeight = 60 };
            list.DisplayMemberPath = "InventorID";
            list.MouseDoubleClick += (s, e) =>
            {
                ConnectionData data = list.SelectedItem as ConnectionData;
                // A double-click made while no entry is selected has nothing to edit and is
                // ignored.
                if (data == null)
                    return;
                // The dialog is owned by this window and is modal, so this window is blocked until
                // it closes.
                ConnectSettingWindow win = new ConnectSettingWindow(data) { Owner = this };
                win.ShowDialog();
            };
            return list;
        }

        /// <summary>Logs a logged-in account out; logs any other in with its password (typed in the
        /// settings window or remembered by the trade-account server).</summary>
        public void DoLogInOut(ConnectionData data)
        {
            try
            {
                if (MainContent.TradeAccountAPI == null)
                    return;
                // Status 2 means logged in, so the call becomes a logout through the first broker
                // (SelectBrokerID).
                if (data.Status == 2)
                {
                    MainContent.TradeAccountAPI.Logout(data.SelectBrokerID, data.InventorID);
                    return;
                }
                // A password typed in the settings window wins. Only when it is empty is the
                // server's remembered password used. If both are empty, the settings dialog opens
                // so the user can enter one, and no login is attempted.
                string password = data.Password != "" ? data.Password : MainContent.TradeAccountAPI.GetAccountPassword(data.SelectBrokerID, data.InventorID);
                if (password == "")
                {
                    new ConnectSettingWindow(data) { Owner = this }.ShowDialog();
                    return;
                }
                // The status becomes 1 (logging in) before Login is called, so the bound list
                // shows the pending state right away.
                data.Status = 1;
                MainContent.TradeAccountAPI.Login(data.SelectBrokerID, data.InventorID, password, 0);
            }
            catch (Exception ex)
            {
                // Failures are logged with their stack trace and are not rethrown to the caller.
                Func.SystemLogger(Define.LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }
    }
}
