/*
 * Asks the user to confirm a stop loss / stop profit order and returns the answer through
 * DialogResult. It can also save an app-wide setting when the "don't show again" box is ticked.
 */
using I4Framework;
using System.Windows;
using System.Windows.Controls;

namespace NewOrderBox {
    public partial class DialogWindow : Window {
        public DialogWindow() {
            InitializeComponent();
            // Literal backslash-n pairs in the resource text are turned into CRLF line breaks.
            txtBlock1.Text = Func.GetResource("NewOrderBox.k30", "Confirm to use stop loss / stop profit order?").ToString().Replace("\\n", "\r\n");
            checkBox.Content = Func.GetResource("NewOrderBox.k31", "Don't show this message next time").ToString();

            btn_ok.Click += btn_ok_Click;
            btn_no.Click += btn_no_Click;
        }
        /// <summary>
        /// The same dialog with the "don't show again" box shown (true) or collapsed (false).
        /// </summary>
        public DialogWindow(bool showCheckBox) : this() {
            checkBox.Visibility = showCheckBox ? Visibility.Visible : Visibility.Collapsed;
        }
        private void btn_no_Click(object sender, RoutedEventArgs e) {
            this.DialogResult = false;
        }
        private void btn_ok_Click(object sender, RoutedEventArgs e) {
            // The setting is saved only when the box is shown and ticked; choosing No never saves
            // it.
            if (checkBox.Visibility == Visibility.Visible && checkBox.IsChecked == true) 
                Func.SetAppCommonProperty("DontShowStopLossProfitOrderAlert", "1");

            this.DialogResult = true;
        }
    }
}
