/*
 * Shows one trade account as a selectable WPF row with a check box. The caller sets the public
 * string fields before the control loads, and Loaded copies account, inventorName and the
 * bracketed brokerID into three text blocks. A click anywhere on the grid flips the check box. A
 * click on the check box itself leaves the toggling to WPF. Both paths then ask the shared
 * TradeAccountGroupModify.self to refresh its check-all state. Exceptions are logged through
 * Func.SystemLogger instead of being thrown.
 */
using APPManager.SystemManager;
using APPManager.SystemManager.HandleTool.CM;
using APPManager.SystemManager.HandleTool.SK;
using APPManager.SystemManager.HandleTool.Yuanta;
using I4Framework;
using System;
using System.Windows;
using System.Windows.Controls;

namespace APPManager.SystemManager
{
    /// <summary>
    /// TradeAccountSelectItem.xaml 的互動邏輯
    /// </summary>
    public partial class TradeAccountSelectItem : UserControl
    {
        /// <summary>
        /// Fields must be set before Loaded fires, or the text blocks keep their previous text;
        /// only inventorName, brokerID and account are shown here.
        /// </summary>
        public String inventorID = "";
        public String inventorName = "";
        public String brokerID = "";
        public String account = "";
        public String accountName = "";
        public String accountType = "";
        public String status = "";
        public String orderExchange = "";

        public TradeAccountSelectItem()
        {
            InitializeComponent();

            checkBox.Click += CheckBox_Click;
            grid.MouseLeftButtonUp += Grid_MouseLeftButtonUp;

            this.Loaded += TradeAccountSelectItem_Loaded;
        }

        private void Grid_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                // A null IsChecked fails this test, so it is treated like false and the click sets
                // the box to true.
                if (checkBox.IsChecked == true)
                {
                    checkBox.IsChecked = false;
                }
                else
                {
                    checkBox.IsChecked = true;
                }
                // Setting IsChecked from code does not raise Click, so the group refresh is called
                // explicitly here.
                TradeAccountGroupModify.self.UpdateCheckAllStatus();
            }
            catch (Exception err)
            {
                Func.SystemLogger( Define.LogStatus.ERROR , this, err.Message + Environment.NewLine + err.StackTrace);
            }
        }

        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Click is raised after the check box has toggled, so the group reads the new
                // state.
                TradeAccountGroupModify.self.UpdateCheckAllStatus();
            }
            catch (Exception err)
            {
                Func.SystemLogger( Define.LogStatus.ERROR , this, err.Message + Environment.NewLine + err.StackTrace);
            }
        }

        private void TradeAccountSelectItem_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                text1.Text = account;
                text2.Text = inventorName;
                // For example, a brokerID of "123" is shown as "(123)".
                text3.Text = "(" + brokerID + ")";
            }
            catch (Exception err)
            {
                Func.SystemLogger( Define.LogStatus.ERROR , this, err.Message + Environment.NewLine + err.StackTrace);
            }
        }
    }
}
