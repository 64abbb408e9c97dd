/*
 * Hosts the group list page (page10) in a separate window that is hidden rather than destroyed, so
 * the same instance can be shown again. Closing it, pressing the close button or using the Escape
 * handler hides it, reactivates the main window and puts page10 back into the border. This
 * replaces any edit page shown there.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;
using I4Framework;

namespace APPManager.SystemManager
{
    public partial class TradeAccountGroupWindow : Window
    {
        public TradeAccountGroupWindow()
        {
            InitializeComponent();
            this.Icon = Prop.MainWindow.Icon;
            border.Child = MainContent.page10;

            if (MainContent.AppExtendedResources == "Dark")
            {
                this.Style = Func.GetResource("BlackWindow", null) as Style;
            }

            // Called directly to hook the close button and the draggable title bar. Each part is
            // looked up by name and skipped when the style lacks it.
            OnApplyTemplate();
            this.Closing += new CancelEventHandler(TradeAccountGroupWindow_Closing);
        }
        void TradeAccountGroupWindow_Closing(object sender, CancelEventArgs e)
        {
            //避免破壞 TradeAccountGroupWindow
            Hide();
            System.Windows.Application.Current.MainWindow.Activate();
            border.Child = MainContent.page10;

            // Cancelling the close keeps the window object alive for reuse.
            e.Cancel = true;
        }

        //實作標題區塊、Click 事件
        public override void OnApplyTemplate()
        {
            //按下右上關閉按鈕 Click 事件
            Button minimizeButtonTemplate = this.GetTemplateChild("PART_Close") as Button;
            if (minimizeButtonTemplate != null)
            {
                minimizeButtonTemplate.Click += new RoutedEventHandler(btn_close_Click);
            }

            Border border_title = this.GetTemplateChild("PART_TITLEBAR") as Border;
            if (border_title != null)
            {
                //視窗藉由滑鼠拖移
                border_title.MouseLeftButtonDown += new MouseButtonEventHandler(bdr_MouseLeftButtonDown);
            }
        }
        void btn_close_Click(object sender, RoutedEventArgs e)
        {
            //避免破壞 TradeAccountGroupWindow
            Hide();
            System.Windows.Application.Current.MainWindow.Activate();
            border.Child = MainContent.page10;
        }

        private void bdr_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            //視窗藉由滑鼠拖移
            DragMove();
        }

        /// <summary>
        /// Escape routes to the same hide logic as the close button.
        /// </summary>
        void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                //避免破壞 TradeAccountGroupWindow
                btn_close_Click(null, null);
            }
        }

    }
}
