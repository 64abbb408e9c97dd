/*
 * Shows one sub-account as a read-only WPF row. The caller sets the public fields before the
 * control loads. Loaded then writes account and the bracketed accountName into two text blocks.
 * accountType and status are stored but not displayed. Errors are logged, not thrown.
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
    /// TradeAccountSubAccountItem.xaml 的互動邏輯
    /// </summary>
    public partial class TradeAccountSubAccountItem : UserControl
    {
        public String account = "";
        public String accountName = "";
        public String accountType = "";
        public String status = "";

        public TradeAccountSubAccountItem()
        {
            InitializeComponent();

            this.Loaded += TradeAccountSubAccountItem_Loaded;
        }

        private void TradeAccountSubAccountItem_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Loaded can fire again when the control is re-added to the visual tree, so the
                // text always reflects the field values at that moment.
                text_account.Text = account;
                text_accountName.Text = "(" + accountName + ")";
            }
            catch (Exception err)
            {
                Func.SystemLogger( Define.LogStatus.ERROR , this, err.Message + Environment.NewLine + err.StackTrace);
            }
        }
    }
}
