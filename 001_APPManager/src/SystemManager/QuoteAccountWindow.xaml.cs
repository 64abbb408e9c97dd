/*
 * Hosts the shared MainContent.page4 control in a window, using a dark style when the app's
 * extended resources are Dark. The window close, the template close button and Escape all hide the
 * window, reactivate the main window and put page4 back into the border. Dragging the title bar
 * moves the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace APPManager.SystemManager
{
    public partial class QuoteAccountWindow : Window
    {
        public QuoteAccountWindow()
        {
            InitializeComponent();
            Icon = I4Framework.Prop.MainWindow.Icon;
            this.border.Child = MainContent.page4;
            if (MainContent.AppExtendedResources == "Dark")
            {
                this.Style = I4Framework.Func.GetResource("BlackWindow", null) as Style;
            }
            // Called directly so the close button and title bar handlers get wired; template parts
            // that are absent are skipped by the null checks.
            this.OnApplyTemplate();
            this.Closing += new System.ComponentModel.CancelEventHandler(QuoteAccountWindow_Closing);
        }

        void QuoteAccountWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            this.Hide();
            Application.Current.MainWindow.Activate();
            this.border.Child = MainContent.page4;
            // Cancelling the close keeps the hidden window instance alive so it can be shown
            // again.
            e.Cancel = true;
        }
        public override void OnApplyTemplate()
        {
            Button btn_close = this.GetTemplateChild("PART_Close") as Button;
            if (btn_close != null)
            {
                btn_close.Click += new RoutedEventHandler(btn_close_Click);
            }
            Border bdr_title = this.GetTemplateChild("PART_TITLEBAR") as Border;
            if (bdr_title != null)
            {
                bdr_title.MouseLeftButtonDown += new MouseButtonEventHandler(bdr_MouseLeftButtonDown);
            }
        }

        void btn_close_Click(object sender, RoutedEventArgs e)
        {
            this.Hide();
            Application.Current.MainWindow.Activate();
            this.border.Child = MainContent.page4;
        }

        private void bdr_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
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
