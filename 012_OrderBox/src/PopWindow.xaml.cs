using System;
using System.Windows;
using I4Framework;
using TCoreAPI;
using System.Windows.Controls;
using System.Windows.Input;

namespace OrderBox
{
    public partial class PopWindow : Window
    {
        public string m_exchange = "", m_symbol = "", m_account ="", m_side = "";
        public string m_price = "", m_name = "", m_qty = "";

        public static PopWindow self;

        public PopWindow()
        {
            InitializeComponent();

            // Each new window overwrites self, so it always refers to the most recently
            // constructed instance.
            self = this;
            Func.RegisterMessage(this, "OrderBox_PlaceOrder", false);
            Func.RegisterMessage(this, "ChangeAccount", false);

            box = new OrderBox.Box();
        }

        private void SetOrderData(DataObject dataObj)
        {
            m_symbol = dataObj.Symbol;
            m_name = dataObj.SecurityName;
            m_price = dataObj.Price;
            m_qty = dataObj.Qty;
            m_side = dataObj.Side;
        }

        public bool bClosing = false;
        public bool m_open_by_message = false;

        Box box;
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // Closing is cancelled unless bClosing is set, so a normal close only hides the window
            // and keeps the instance.
            e.Cancel = !bClosing;
            this.Hide();
            // The first grid child is treated as a Box. UnSubQuote is called on it before the grid
            // is emptied, which leaves the window blank for its next use.
            if (myGrid.Children.Count > 0)
            {
                (myGrid.Children[0] as Box).UnSubQuote();
                myGrid.Children.Clear();
            }
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            e.Cancel = true;
            this.Hide();
            if (myGrid.Children.Count > 0)
            {
                (myGrid.Children[0] as Box).UnSubQuote();
                myGrid.Children.Clear();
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
        }

        private void bdr_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove needs the left button held down, and this handler only runs on a
            // left-button press.
            this.DragMove();
        }
        private void btn_close_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
