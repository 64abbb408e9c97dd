using System;
using System.Windows;
using I4Framework;
using static I4Framework.Define;
using TCoreAPI;
using DataObject = TCoreAPI.DataObject;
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

        /// <summary>
        /// OrderBox_PlaceOrder carries a TCoreAPI.DataObject (symbol, name, price, quantity,
        /// side, and for options month, strike and call/put) and opens the pop-up ticket with it.
        /// ChangeAccount (a string array, account first) sets the account the next ticket
        /// preselects.
        /// </summary>
        public void OnFrameworkMessageEx(object sender, MessageType MsgType, object MsgData, object GroupID)
        {
            try
            {
                switch (GroupID as string)
                {
                    case "OrderBox_PlaceOrder":
                        DataObject dataObj = MsgData as DataObject;
                        if (dataObj == null || String.IsNullOrEmpty(dataObj.Symbol))
                            return;
                        SetOrderData(dataObj);
                        // The exchange is field 2 of the dot-separated symbol, as in Box.
                        m_exchange = m_symbol.Split('.')[2];
                        m_open_by_message = true;
                        ShowBox(dataObj.Month, dataObj.StrikePrice, dataObj.CallPut);
                        break;
                    case "ChangeAccount":
                        m_account = ((string[])MsgData)[0];
                        break;
                }
            }
            catch (Exception error)
            {
                Func.SystemLogger(LogStatus.ERROR, this, error.Message + Environment.NewLine + error.StackTrace);
            }
        }

        /// <summary>
        /// Presets the window's box from the m_* fields (month, strike and call/put complete an
        /// option's display id), puts it in myGrid and shows the window. The box's Loaded then
        /// subscribes the symbol and builds its panels. A box already on show is taken out first
        /// and put back after its Unloaded has run, so that Loaded runs again.
        /// </summary>
        public void ShowBox(string month, string strikeprice, string callput)
        {
            bool onShow = myGrid.Children.Count > 0;
            if (onShow)
            {
                (myGrid.Children[0] as Box).UnSubQuote();
                myGrid.Children.Clear();
            }
            box.m_isPopBox = true;
            box.m_exchange = m_exchange;
            box.m_symbol = m_symbol;
            box.m_name = m_name ?? "";
            box.m_account = m_account ?? "";
            box.m_side = m_side ?? "";
            box.m_price = m_price ?? "";
            box.m_qty = m_qty ?? "";
            box.m_month = month ?? "";
            box.m_strikeprice = strikeprice ?? "";
            box.m_callput = callput ?? "";
            if (onShow)
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() => myGrid.Children.Add(box)));
            else
                myGrid.Children.Add(box);
            this.Show();
            this.Activate();
        }
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // The base raises Closing, which runs Window_Closing.
            base.OnClosing(e);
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
