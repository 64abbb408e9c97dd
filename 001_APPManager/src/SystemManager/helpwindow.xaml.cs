/*
 * Shows a shared content page in a window that is hidden rather than closed, so one instance can
 * be shown again. Closing it by the title-bar button, the Escape key or a normal close returns
 * focus to the application's main window.
 */
namespace APPManager.SystemManager {
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using I4Framework;

    public partial class HelpWindow : Window {
        public HelpWindow () {
            InitializeComponent ();

            Icon = Prop.MainWindow.Icon;

            // The page object comes from MainContent, so this window hosts shared content instead
            // of building its own.
            border.Child = MainContent.page6;

            if (MainContent.AppExtendedResources == "Dark") {
                Style = Func.GetResource("BlackWindow") as Style;
            }

            // Called directly so the close button and title-bar drag are wired during
            // construction; the null checks let this run even when those template parts are not
            // found.
            OnApplyTemplate ();

            this.Closing += HelpWindow_Closing;
        }

        void HelpWindow_Closing (object sender, CancelEventArgs e) {
            Hide ();

            Application.Current.MainWindow.Activate ();
            // Cancelling the close keeps this instance alive for the next Show call.
            e.Cancel = true;
        }

        public override void OnApplyTemplate () {
            Button btnClose = GetTemplateChild ("PART_Close") as Button;
            if (btnClose != null) {
                btnClose.Click += new RoutedEventHandler (btn_close_Click);
            }

            Border titleBar = GetTemplateChild ("PART_TITLEBAR") as Border;
            if (titleBar != null) {
                titleBar.MouseLeftButtonDown += new MouseButtonEventHandler (bdr_MouseLeftButtonDown);
            }
        }

        void btn_close_Click (object sender, RoutedEventArgs e) {
            Hide ();

            Application.Current.MainWindow.Activate ();
        }

        void bdr_MouseLeftButtonDown (object sender, MouseButtonEventArgs e) {
            base.DragMove ();
        }

        private void Window_KeyDown (object sender, KeyEventArgs e) {
            if (e.Key == Key.Escape) {
                // Passes nulls because btn_close_Click reads neither argument.
                btn_close_Click (null, null);
            }
        }
    }
}
