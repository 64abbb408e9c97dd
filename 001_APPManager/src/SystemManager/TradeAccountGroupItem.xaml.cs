/*
 * Displays one trade-account group in the TradeAccountGroup list and handles its two mouse
 * actions. Clicking the delete icon asks for confirmation, removes the group through
 * TradeAccountAPI, and then drops it either from TradeAccount.hash_trade_group or from the panel.
 * Clicking the row in browse mode loads the group into a single shared TradeAccountGroupModify
 * editor and places that editor in whichever container the current layout uses. groupName must be
 * set before the item loads, because the label is filled only at load time.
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
    /// TradeAccountGroupItem.xaml 的交互逻辑
    /// </summary>
    public partial class TradeAccountGroupItem : UserControl
    {
        public string groupName = "";
        /// <summary>
        /// 1 for groups created with the Add button. Only those show a delete icon in delete mode.
        /// </summary>
        public int userAdd = 0;
        public TradeAccountGroupItem()
        {
            InitializeComponent();
            image_delete.MouseLeftButtonUp += image_delete_MouseLeftButtonUp;
            grid.MouseLeftButtonUp += grid_MouseLeftButtonUp;
            this.Loaded += TradeAccountGroupItem_Loaded;
        }

        void image_delete_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // The confirmation dialog gets the same owner choice as TradeAccountGroup's Add
                // dialog: the group window for postfix "4", otherwise the main window.
                DialogWindow winPass = new DialogWindow(33, true, "", "", true);
                if (MainContent.MainWindowPostfix == "4")
                {
                    winPass.Owner = MainContent.tradeAccountGroupWin;
                }
                else
                {
                    winPass.Owner = System.Windows.Application.Current.MainWindow;
                }
                winPass.ShowDialog();
                if (winPass.DialogResult == true)
                {
                    MainContent.TradeAccountAPI.RemoveGroupAccount(this.groupName);
                    Func.SystemLogger(Define.LogStatus.NOTE, this, "TradeAccountAPI.RemoveGroupAccount GroupName=" + this.groupName);

                    // Groups found in hash_trade_group are removed only from that table, and this
                    // item stays in the panel. The panel item is removed only when the name is not
                    // found in the table.
                    if (TradeAccount.hash_trade_group.ContainsKey(this.groupName))
                    {
                        TradeAccount.hash_trade_group.Remove(this.groupName);
                    }
                    else
                    {
                        TradeAccountGroup.self.DeleteGroupItem(this);
                    }
                }

                MainContent.GrayWindow(false);
                // Marking the event handled stops the button-up from reaching ancestor handlers
                // that ignore handled events.
                e.Handled = true;
            }
            catch (Exception error)
            {
                Func.SystemLogger(Define.LogStatus.ERROR, this, error.Message + Environment.NewLine + error.StackTrace);
            }
        }

        private void TradeAccountGroupItem_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The label is taken from groupName only here, so a later change to groupName is
                // not shown until the item loads again.
                text1.Text = this.groupName;
            }
            catch (Exception error)
            {
                Func.SystemLogger(Define.LogStatus.ERROR, this, error.Message + Environment.NewLine + error.StackTrace);
            }
        }

        private void grid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // btn_done is visible only in delete mode, so clicking a row does nothing there.
                if (TradeAccountGroup.self.btn_done.Visibility == Visibility.Visible)
                    return;
                // One editor instance is created lazily and reused. Each click overwrites its
                // name, its userAdd and the item it edits.
                if (TradeAccountGroupModify.self == null)
                    TradeAccountGroupModify.self = new TradeAccountGroupModify();

                TradeAccountGroupModify.self.textBox_name.Text = this.groupName;
                TradeAccountGroupModify.userAdd = this.userAdd;
                TradeAccountGroupModify.self.groupItem = this;
                // The editor goes into the separate group window for postfix "4", into
                // SystemSettingPage's Context for NewAppManager "1" or "2", and into the main
                // content area otherwise.
                if (MainContent.MainWindowPostfix == "4")
                {
                    MainContent.tradeAccountGroupWin.border.Child = TradeAccountGroupModify.self;
                }
                else if(MainContent.NewAppManager == "1" || MainContent.NewAppManager == "2")
                {
                    SystemSettingPage.self.Context.Content = TradeAccountGroupModify.self;
                }
                else
                {

                    MainContent.self.Context.Content = TradeAccountGroupModify.self;
                }
            }
            catch (Exception error)
            {
                Func.SystemLogger(Define.LogStatus.ERROR, this, error.Message + Environment.NewLine + error.StackTrace);
            }
        }
    }
}
