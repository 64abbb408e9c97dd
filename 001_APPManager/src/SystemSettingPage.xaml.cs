/*
 * Settings navigation with seven buttons that swap pages from MainContent into the Context area.
 * Every button's PreviewMouseDown parses its Tag as a page number and calls ShowPage. ShowPage
 * resets all button styles, then shows one page and marks its button as selected. The first Loaded
 * selects the trade page. The static self field lets other controls, such as
 * TradeAccountGroupItem, put their own content into Context.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using I4Framework;

namespace APPManager {
    
    
    /// <summary>
    /// SystemSettingPage
    /// </summary>
    public partial class SystemSettingPage : System.Windows.Controls.UserControl {
        
        /// <summary>
        /// Latest instance created, used by TradeAccountGroupItem to reach Context in the
        /// NewAppManager "1" and "2" layouts.
        /// </summary>
        public static SystemSettingPage self;
        /// <summary>
        /// SystemSettingPage Constructor
        /// </summary>
        public SystemSettingPage() {
            this.InitializeComponent();
            this.Loaded += new System.Windows.RoutedEventHandler(this.SystemSettingPage_Loaded);
            // PreviewMouseDown is a tunnelling event, so the page switches on press, before a
            // Button's Click, which fires on release.
            btn_trade.PreviewMouseDown += new System.Windows.Input.MouseButtonEventHandler(btn_PreviewMouseDown);
            btn_quote.PreviewMouseDown += new System.Windows.Input.MouseButtonEventHandler(btn_PreviewMouseDown);
            btn_system.PreviewMouseDown += new System.Windows.Input.MouseButtonEventHandler(btn_PreviewMouseDown);
            btn_language.PreviewMouseDown += new System.Windows.Input.MouseButtonEventHandler(btn_PreviewMouseDown);
            btn_help.PreviewMouseDown += new System.Windows.Input.MouseButtonEventHandler(btn_PreviewMouseDown);
            btn_tradeGroup.PreviewMouseDown += new System.Windows.Input.MouseButtonEventHandler(btn_PreviewMouseDown);
            btn_workSpace.PreviewMouseDown += new System.Windows.Input.MouseButtonEventHandler(btn_PreviewMouseDown);
        
            self = this;

            btn_tradeGroup.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// Lets the first Loaded pick the default page without resetting the user's page when the
        /// control is reloaded. ShowPage clears it as well, so a page chosen before the first load
        /// is kept.
        /// </summary>
        private bool firstLoad = true;
        private void SystemSettingPage_Loaded(object sender, RoutedEventArgs e)
        {
            if (firstLoad)
            {
                firstLoad = false;
                btn_trade.Style = Func.GetResource("APPM.SystemSettingItem_Selected", null) as Style;
                Context.Content = MainContent.page3;
            }

            if (MainContent.NewAppManager == "2")
            {
                // The first column is widened to 251 on every load when NewAppManager is "2".
                grid1.ColumnDefinitions[0].Width = new GridLength(251);
            }
        }

        private void btn_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            var btn = sender as Button;
            // Every Tag must be an integer string. A missing or non-numeric Tag throws here, and
            // nothing catches it.
            ShowPage(int.Parse(btn.Tag.ToString()));
        }
        /// <summary>
        /// page runs from 1 to 7, and any other value shows the trade page. The pages are not in
        /// order: 4 shows page7 and 5 shows page6.
        /// </summary>
        public void ShowPage(int page)
        {
            firstLoad = false;
            // All seven buttons are reset first, so exactly one button stays in the selected style
            // after the switch.
            btn_trade.Style = Func.GetResource("APPM.SystemSettingItem", null) as Style;
            btn_quote.Style = Func.GetResource("APPM.SystemSettingItem", null) as Style;
            btn_system.Style = Func.GetResource("APPM.SystemSettingItem", null) as Style;
            btn_language.Style = Func.GetResource("APPM.SystemSettingItem", null) as Style;
            btn_help.Style = Func.GetResource("APPM.SystemSettingItem", null) as Style;
            btn_tradeGroup.Style = Func.GetResource("APPM.SystemSettingItem", null) as Style;
            btn_workSpace.Style = Func.GetResource("APPM.SystemSettingItem", null) as Style;

            switch (page)
            {
                case 1:Context.Content = MainContent.page3;
                    btn_trade.Style = Func.GetResource("APPM.SystemSettingItem_Selected", null) as Style;
                    break;
                case 2:Context.Content = MainContent.page4;
                    btn_quote.Style = Func.GetResource("APPM.SystemSettingItem_Selected", null) as Style;
                    break;
                case 3:Context.Content = MainContent.page5;
                    btn_system.Style = Func.GetResource("APPM.SystemSettingItem_Selected", null) as Style;
                    break;
                case 4:Context.Content = MainContent.page7;
                    btn_language.Style = Func.GetResource("APPM.SystemSettingItem_Selected", null) as Style;
                    break;
                case 5:Context.Content = MainContent.page6;
                    btn_help.Style = Func.GetResource("APPM.SystemSettingItem_Selected", null) as Style;
                    break;
                case 6:Context.Content = MainContent.page10;
                    btn_tradeGroup.Style = Func.GetResource("APPM.SystemSettingItem_Selected", null) as Style;
                    break;
                case 7: Context.Content = MainContent.page11;
                    btn_workSpace.Style = Func.GetResource("APPM.SystemSettingItem_Selected", null) as Style;
                    break;
                default:Context.Content = MainContent.page3;
                    btn_trade.Style = Func.GetResource("APPM.SystemSettingItem_Selected", null) as Style;
                    break;
            }
        }
    }
}
