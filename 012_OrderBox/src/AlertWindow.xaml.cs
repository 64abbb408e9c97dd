/*
 * Acknowledgement dialog: the OK button is enabled only while the agree checkbox is checked, and
 * pressing OK reports acceptance through DialogResult.
 */
using System.Windows;
using System.Windows.Controls;

namespace OrderBox
{
    public partial class AlertWindow : Window
    {
        public AlertWindow()
        {
            InitializeComponent();
            this.ResizeMode = System.Windows.ResizeMode.NoResize;
            this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            this.ShowInTaskbar = false;

            checkbox_agree.Click += new RoutedEventHandler(checkbox_agree_Click);
            btn_ok.Click += new RoutedEventHandler(btn_ok_Click);
            
        }

        void checkbox_agree_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so comparing with true treats an indeterminate (null)
            // state as unchecked and disables OK.
            if (checkbox_agree.IsChecked == true)
            {
                btn_ok.IsEnabled = true;
            }
            else
            {
                btn_ok.IsEnabled = false;
            }
        }
        void btn_ok_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window opened with ShowDialog, and ShowDialog then
            // returns true.
            this.DialogResult = true;
        }
        
    }
}
