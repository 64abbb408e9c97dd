/*
 * One row of the system message log. The constructor recolours the row when the app theme is
 * "Dark", and once loaded the row shows its message code in parentheses unless that code is empty
 * or "0".
 */
using System.Windows.Controls;
using System.Windows.Media;

namespace APPManager
{
    /// <summary>
    /// SystemMessageLogItem.xaml 的交互逻辑
    /// </summary>
    public partial class SystemMessageLogItem : UserControl
    {
        /// <summary>
        /// Category number that the viewer compares with its selected filter; a row with 0 here is
        /// shown only under the show-all filter.
        /// </summary>
        public int type = 0;
        /// <summary>
        /// Must be set before the control is loaded, because it is read only once, in the Loaded
        /// handler.
        /// </summary>
        public string msgCode = "";

        public SystemMessageLogItem()
        {
            InitializeComponent();
            this.Loaded += SystemMessageLogItem_Loaded;
            if (MainContent.AppExtendedResources == "Dark")
            {
                this.main_border.Background = new BrushConverter().ConvertFromString("#333337") as Brush;
                this.txt_appname.Foreground = System.Windows.Media.Brushes.White;
                this.txt_msgcode.Foreground = System.Windows.Media.Brushes.LightGray;
                this.txt_date.Foreground = System.Windows.Media.Brushes.LightGray;
                this.txt_time.Foreground = System.Windows.Media.Brushes.LightGray;
                this.txt_info.Foreground = System.Windows.Media.Brushes.LightGray;
            }

        }

        void SystemMessageLogItem_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            if (msgCode != "" && msgCode != "0")
            {
                this.txt_msgcode.Text = "("+msgCode+")";
            }
        }
    }
}
