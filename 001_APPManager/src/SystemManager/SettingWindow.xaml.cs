/*
 * Hosts the shared MainContent.page5 settings page in a reusable window that hides instead of
 * closing. The Closing handler cancels the close and hides the window, so the same instance and
 * its hosted page survive for the next Show. The close button and Escape hide it directly, and
 * every path returns focus to the main window.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using I4Framework;

namespace APPManager.SystemManager
{
    public partial class SettingWindow : Window
    {
        public SettingWindow()
        {
            InitializeComponent();
            Icon = Prop.MainWindow.Icon;
            // page5 is also the page SystemSettingPage shows for its third button.
            border.Child = MainContent.page5;
            if (MainContent.AppExtendedResources == "Dark")
            {
                this.Style = Func.GetResource("BlackWindow", null) as Style;
            }
            OnApplyTemplate();
            Closing += HelpWindow_Closing;
        }

        private void HelpWindow_Closing(object sender, CancelEventArgs e)
        {
            Hide();
            System.Windows.Application.Current.MainWindow.Activate();
            // Cancelling the close keeps the window object alive. Closing it for real would make
            // it unusable for a later Show.
            e.Cancel = true;
        }

        public override void OnApplyTemplate()
        {
            Button closeButton = this.GetTemplateChild("PART_Close") as Button;
            if (closeButton != null)
            {
                closeButton.Click += btn_close_Click;
            }
            Border titleBar = this.GetTemplateChild("PART_TITLEBAR") as Border;
            if (titleBar != null)
            {
                titleBar.MouseLeftButtonDown += bdr_MouseLeftButtonDown;
            }
        }

        /// <summary>
        /// This path hides without raising Closing, so it has to repeat the main-window activation
        /// itself.
        /// </summary>
        private void btn_close_Click(object sender, RoutedEventArgs e)
        {
            Hide();
            System.Windows.Application.Current.MainWindow.Activate();
        }

        private void bdr_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                btn_close_Click(null, null);
            }
        }
    }
}
