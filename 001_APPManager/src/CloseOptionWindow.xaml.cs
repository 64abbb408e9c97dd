/*
 * A confirm/cancel dialog for the close option. OK or Enter sets DialogResult to true, and Cancel
 * or Escape sets it to false. When the window is opened with ShowDialog, setting DialogResult
 * closes it and returns that value to the caller.
 */
using System;

using System.Windows;

using System.Windows.Controls;

using System.Windows.Input;

using I4Framework;



namespace APPManager

{

    /// <summary>

    /// CloseOptionWindow.xaml 的互動邏輯

    /// </summary>

    public partial class CloseOptionWindow : Window

    {

        public CloseOptionWindow()

        {

            InitializeComponent();

            this.btn_ok.Click += new RoutedEventHandler(this.btn_ok_Click);

            this.btn_cancel.Click += new RoutedEventHandler(this.btn_cancel_Click);

            // The localized label contains a [SystemName] placeholder, which is replaced with the
            // App.Name resource, or with "APP Manager" when that resource is absent.
            this.radioBtn_close.Content = Func.GetResource("APPM.k4002", "").ToString().Replace("[SystemName]", Func.GetResource("App.Name", "APP Manager").ToString());

        }



        private void btn_cancel_Click(object sender, RoutedEventArgs e)

        {

            this.DialogResult = false;

        }



        private void btn_ok_Click(object sender, RoutedEventArgs e)

        {

            this.DialogResult = true;

        }



        private void Window_KeyDown(object sender, KeyEventArgs e)

        {

            if (e.Key == Key.Escape)

            {

                this.DialogResult = false;

            }

            else if (e.Key == Key.Enter)

            {

                this.DialogResult = true;

            }

        }

    }

}
