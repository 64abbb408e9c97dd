/*
 * Window that shows a Box in myGrid, with a close button and a draggable title bar taken from its
 * template. A resize grip in the template is shown only if true was passed to the constructor.
 * That flag is read in OnApplyTemplate, so it must be set before the template is applied. On
 * closing, a Box found in the grid gets UnSubQuote and the grid is emptied.
 */
using System.Windows;
using I4Framework;
using System.Timers;
using System.Windows.Controls;
using System.Windows.Input;

namespace OrderBox
{
    public partial class PopWindow2 : Window
    {
        private bool CanResizeWindow;

        public PopWindow2(bool canResizeWindow = false)
        {
            InitializeComponent();
            CanResizeWindow = canResizeWindow;
        }

        /// <summary>
        /// The close is not cancelled, so the window really closes. base.OnClosing is not called,
        /// so WPF raises no Closing event for handlers. A first child that is not a Box is left in
        /// the grid.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            if (myGrid.Children.Count > 0)
            {
                Box box = myGrid.Children[0] as Box;
                if (box != null)
                {
                    box.UnSubQuote();
                    myGrid.Children.Clear();
                }
            }
        }

        public override void OnApplyTemplate()
        {
            Button btn_close = GetTemplateChild("PART_Close") as Button;
            if (btn_close != null)
            {
                btn_close.Click += new RoutedEventHandler(btn_close_Click);
            }
            Border title = GetTemplateChild("PART_TITLEBAR") as Border;
            if (title != null)
            {
                title.MouseLeftButtonDown += new MouseButtonEventHandler(bdr_MouseLeftButtonDown);
            }

            // Without the constructor flag, the grip keeps whatever visibility the template gives
            // it.
            if (CanResizeWindow == true)
            {
                System.Windows.Controls.Primitives.ResizeGrip resizeg = GetTemplateChild("i4_WindowResizeGrip") as System.Windows.Controls.Primitives.ResizeGrip;
                if (resizeg != null) { resizeg.Visibility = Visibility.Visible; }
            }
        }

        private void bdr_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }
        private void btn_close_Click(object sender, RoutedEventArgs e)
        {
            this.Content = null;
            this.Close();
        }
    }
}
