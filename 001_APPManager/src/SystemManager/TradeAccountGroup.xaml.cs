/*
 * Lists trade-account groups as TradeAccountGroupItem controls and switches the list between a
 * browse mode and a delete mode. In browse mode Add and Delete are shown and items look clickable.
 * Delete mode shows only Done and reveals delete icons on user-added groups. Add shows a dialog,
 * picks the first free name of the form base text plus number, appends an item and registers the
 * group with TradeAccountAPI. The static self field lets each item call DeleteGroupItem and read
 * the current mode from btn_done.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using I4Framework;

namespace APPManager.SystemManager
{
    /// <summary>
    /// TradeAccountGroup.xaml 的交互逻辑
    /// </summary>
    public partial class TradeAccountGroup : UserControl
    {
        /// <summary>
        /// Latest instance created. TradeAccountGroupItem uses it to remove itself and to check
        /// whether delete mode is on.
        /// </summary>
        public static TradeAccountGroup self;
        public TradeAccountGroup()
        {
            InitializeComponent();
            self = this;

            // In the NewAppManager "1" or "2" layouts the group box frame is hidden and the scroll
            // area loses its margin.
            if(MainContent.NewAppManager == "1" || MainContent.NewAppManager == "2")
            {
                groupBox.Visibility = Visibility.Collapsed;
                scrollViewer.Margin = new Thickness(0);
            }

            btn_add.Click += btn_add_Click;
            btn_delete.Click += btn_delete_Click;
            btn_done.Click += btn_done_Click;
            this.Loaded += TradeAccountGroup_Loaded;
        }

        private void TradeAccountGroup_Loaded(object sender, RoutedEventArgs e)
        {
            // Every load starts in browse mode.
            btn_done_Click(null, null);
        }

        /// <summary>
        /// Browse mode: btn_done is collapsed, and TradeAccountGroupItem reads that to allow
        /// opening a group.
        /// </summary>
        private void btn_done_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                btn_add.Visibility = System.Windows.Visibility.Visible;
                btn_delete.Visibility = System.Windows.Visibility.Visible;
                btn_done.Visibility = System.Windows.Visibility.Collapsed;
                foreach (TradeAccountGroupItem item in stackPanel.Children)
                {
                    item.grid.Cursor = System.Windows.Input.Cursors.Hand;
                    item.border_highlight.Visibility = System.Windows.Visibility.Visible;
                    item.image_delete.Visibility = System.Windows.Visibility.Collapsed;
                    item.image_arrow.Visibility = Visibility.Visible;
                }
            }
            catch (Exception error)
            {
                Func.SystemLogger(Define.LogStatus.ERROR, this, error.Message + Environment.NewLine + error.StackTrace);
            }
        }

        /// <summary>
        /// Delete mode: the delete icon appears only on items whose userAdd is 1, so groups with
        /// userAdd 0 cannot be removed from here.
        /// </summary>
        private void btn_delete_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                btn_add.Visibility = System.Windows.Visibility.Collapsed;
                btn_delete.Visibility = System.Windows.Visibility.Collapsed;
                btn_done.Visibility = System.Windows.Visibility.Visible;
                foreach (TradeAccountGroupItem item in stackPanel.Children)
                {
                    item.grid.Cursor = System.Windows.Input.Cursors.Arrow;
                    item.border_highlight.Visibility = System.Windows.Visibility.Collapsed;
                    if (item.userAdd == 1)
                        item.image_delete.Visibility = System.Windows.Visibility.Visible;
                    item.image_arrow.Visibility = Visibility.Collapsed;
                }
            }
            catch (Exception error)
            {
                Func.SystemLogger(Define.LogStatus.ERROR, this, error.Message + Environment.NewLine + error.StackTrace);
            }
        }

        private void btn_add_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The dialog result is not read, so the steps after ShowDialog run however the
                // dialog is closed.
                DialogWindow winPass = new DialogWindow(39, true, "", "", true);
                try {
                    winPass.Owner = System.Windows.Application.Current.MainWindow;

                    // For MainWindowPostfix "4" the dialog is owned by the separate group window
                    // and centred on screen instead of on the main window.
                    if(MainContent.MainWindowPostfix == "4")
                    {
                        winPass.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                        winPass.Owner = MainContent.tradeAccountGroupWin;
                    }
                }
                catch(Exception)
                {
                    // If assigning the owner throws, the dialog stands alone: centred, shown in
                    // the taskbar and given the application title.
                    winPass.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    winPass.ShowInTaskbar = true;
                    winPass.Title = Func.GetResource("App.LoginWindowTitle", ((string)Func.GetResource("App.Name", "")).ToString()) + Func.GetAppGlobalPermanentData("Postfix." + Prop.AppCulture, "", false).ToString();
                }

                winPass.ShowDialog();
                winPass.Activate();
                MainContent.GrayWindow(false);

                // 產生NewGroup名稱 
                int newNameNO = 1;
                string newNameStandard = ((string)Func.GetResource("SM.k132", "Group")).ToString();
                bool existGroup = false;
                // Any match bumps the number and rescans from the start, because the items are in
                // no particular order. With base text "Group" and items Group2 and Group1, the
                // scan tries 1, then 2, and settles on Group3. Names are compared with each item's
                // text1, which an item fills from groupName when it loads.
                do
                {
                    existGroup = false;
                    foreach (TradeAccountGroupItem item in stackPanel.Children)
                    {
                        if (item.text1.Text == newNameStandard + newNameNO.ToString())
                        {
                            newNameNO++;
                            existGroup = true;
                            break;
                        }
                    }
                } while (existGroup);


                // 增加Group Item
                TradeAccountGroupItem newGroupItem = new TradeAccountGroupItem();
                newGroupItem.groupName = newNameStandard + newNameNO.ToString();
                newGroupItem.userAdd = 1;
                // userAdd was just set to 1, so this always appends. The insert-at-top branch
                // applies only to userAdd 0.
                if (newGroupItem.userAdd == 0)
                {
                    stackPanel.Children.Insert(0, newGroupItem);
                }
                else
                {
                    stackPanel.Children.Add(newGroupItem);
                }

                // The API registration comes after the panel update, with an empty string as the
                // second argument.
                MainContent.TradeAccountAPI.AddGroupAccount(newGroupItem.groupName, "");
            }
            catch (Exception error)
            {
                Func.SystemLogger(Define.LogStatus.ERROR, this, error.Message + Environment.NewLine + error.StackTrace);
            }
        }

        /// <summary>
        /// Only logs a note; the message arguments are not used.
        /// </summary>
        void TradeAccountAPI_OnCommandMsg(int MsgType, int MsgCode, string Msg)
        {
            Func.SystemLogger(Define.LogStatus.NOTE, this, "[TradeAccountAPI_OnCommandMsg]");
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Called by an item after a confirmed delete. When the list becomes empty the control
        /// returns to browse mode, so Add and Delete are visible again.
        /// </summary>
        public void DeleteGroupItem(TradeAccountGroupItem item)
        {
            try
            {
                stackPanel.Children.Remove(item);
                if (stackPanel.Children.Count == 0)
                {
                    btn_done_Click(null, null);
                }
            }
            catch (Exception error)
            {
                Func.SystemLogger(Define.LogStatus.ERROR, this, error.Message + Environment.NewLine + error.StackTrace);
            }
        }
    }

}
