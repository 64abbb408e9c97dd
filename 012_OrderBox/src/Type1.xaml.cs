/*
 * Order-entry panels. Each keeps the host box passed to its constructor and forwards its order
 * button's click to the host's NewOrder; a null host makes the click do nothing. Type4 and Type4_2
 * also link a price to a stop price, shifted by diff ticks in a direction chosen by the host's
 * IsBuy. Each change handler detaches all three handlers, recalculates and reattaches them, so
 * writing the other field does not start another recalculation. Type4_2 holds each price as a
 * whole part plus a numerator.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using TCoreAPI;
using I4Framework;

namespace OrderBox
{
    /// <summary>
    /// Type1.xaml 的互動邏輯
    /// </summary>
    public partial class Type1 : UserControl
    {
        /// <summary>
        /// Host that receives NewOrder and supplies IsBuy. Only the constructor sets it, so a panel
        /// built with null never places orders.
        /// </summary>
        public BoxInterface parentBox; 

        public Type1(BoxInterface box)
        {
            InitializeComponent();
            this.parentBox = box;

            this.btn_order.Click += new RoutedEventHandler(btn_order_Click);
        }

        private void btn_order_Click(object sender, RoutedEventArgs e)
        {
            if (parentBox != null)
            {
                parentBox.NewOrder();
            }
        }
    }

    /// <summary>
    /// Type1_2.xaml 的互動邏輯
    /// </summary>
    public partial class Type1_2 : UserControl
    {
        public BoxInterface parentBox; 

        public Type1_2(BoxInterface box)
        {
            InitializeComponent();
            this.parentBox = box;

            this.btn_order.Click += new RoutedEventHandler(btn_order_Click);
        }

        private void btn_order_Click(object sender, RoutedEventArgs e)
        {
            if (parentBox != null)
            {
                parentBox.NewOrder();
            }
        }
    }

    /// <summary>
    /// Type2.xaml 的互動邏輯
    /// </summary>
    public partial class Type2 : UserControl
    {
        public BoxInterface parentBox;

        public Type2(BoxInterface box)
        {
            InitializeComponent();
            this.parentBox = box;

            this.btn_order.Click += new RoutedEventHandler(btn_order_Click);
        }

        private void btn_order_Click(object sender, RoutedEventArgs e)
        {
            if (parentBox != null)
            {
                parentBox.NewOrder();
            }
        }
    }

    /// <summary>
    /// Type3.xaml 的互動邏輯
    /// </summary>
    public partial class Type3 : UserControl
    {
        public BoxInterface parentBox;

        public Type3(BoxInterface box)
        {
            InitializeComponent();
            this.parentBox = box;

            this.btn_order.Click += new RoutedEventHandler(btn_order_Click);
        }

        private void btn_order_Click(object sender, RoutedEventArgs e)
        {
            if (parentBox != null)
            {
                parentBox.NewOrder();
            }
        }
    }

    /// <summary>
    /// Type3_2.xaml 的互動邏輯
    /// </summary>
    public partial class Type3_2 : UserControl
    {
        public BoxInterface parentBox;

        public Type3_2(BoxInterface box)
        {
            InitializeComponent();
            this.parentBox = box;

            this.btn_order.Click += new RoutedEventHandler(btn_order_Click);
        }

        private void btn_order_Click(object sender, RoutedEventArgs e)
        {
            if (parentBox != null)
            {
                parentBox.NewOrder();
            }
        }
    }

    /// <summary>
    /// Type4.xaml 的互動邏輯
    /// </summary>
    public partial class Type4 : UserControl
    {
        public BoxInterface parentBox;
        /// <summary>
        /// Symbol used for tick lookup and price conversion. The constructor does not set it, so it
        /// stays empty until assigned from outside.
        /// </summary>
        public string m_symbol = "";

        public Type4(BoxInterface box)
        {
            InitializeComponent();
            this.parentBox = box;

            this.btn_order.Click += new RoutedEventHandler(btn_order_Click);

            // The handlers are attached once here. Each handler removes and re-adds them, so
            // exactly one subscription remains after every change.
            RegisterEvent();
        }

        void textbox_price_TextChanged(object sender, TextChangedEventArgs e)
        {
            UnRegisterEvent();
            CalcValue1();
            RegisterEvent();
        }
        void textbox_stopPrice_TextChanged(object sender, TextChangedEventArgs e)
        {
            UnRegisterEvent();
            CalcValue2();
            RegisterEvent();
        }
        /// <summary>
        /// A new tick count recomputes the price from the stop price, so the stop price is the
        /// fixed side when diff changes.
        /// </summary>
        void intUpDown_diff_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            UnRegisterEvent();
            CalcValue2();
            RegisterEvent();
        }

        /// <summary>
        /// Derives the stop price from the price. TryParse only validates the text. The shifted
        /// value comes from Util.ConvertToTrade on the same text.
        /// </summary>
        void CalcValue1()
        {
            // An empty box is skipped. Any other text that is not a number is skipped as well.
            if (textbox_price.Text == "")
                return;

            // An up-down cleared to null is skipped.
            if (!intUpDown_diff.Value.HasValue)
                return;
            int diff = intUpDown_diff.Value.Value;
            decimal price;
            if (!decimal.TryParse(textbox_price.Text, out price))
                return;

            // A buy passes -1 and a sell passes 1 to Box.GetTickPrice. CalcValue2 uses the
            // opposite signs, so the two calculations shift in opposite directions between the
            // fields.
            int direction = 1;
            if (parentBox.IsBuy)
            {
                direction = -1;
            }
            else
            {
                direction = 1;
            }

            long price2 = Box.GetTickPrice(m_symbol, Util.ConvertToTrade(m_symbol, textbox_price.Text), diff, direction);

            // This write would raise textbox_stopPrice_TextChanged, but the caller has detached
            // that handler. This path formats with ConvertToDisplay2, while CalcValue2 uses
            // ConvertToDisplay.
            textbox_stopPrice.Text = Util.ConvertToDisplay2(m_symbol, price2, true, 0);
        }

        /// <summary>
        /// Inverse of CalcValue1: it reads the stop price and writes the price. It uses the same
        /// empty, null and unparsable-text exits.
        /// </summary>
        void CalcValue2()
        {
            if (textbox_stopPrice.Text == "")
                return;

            if (!intUpDown_diff.Value.HasValue)
                return;
            int diff = intUpDown_diff.Value.Value;
            decimal stopPrice;
            if (!decimal.TryParse(textbox_stopPrice.Text, out stopPrice))
                return;

            int direction = 1;

            if (parentBox.IsBuy)
            {
                direction = 1;
            }
            else
            {
                direction = -1;
            }

            long price2 = Box.GetTickPrice(m_symbol, Util.ConvertToTrade(m_symbol, textbox_stopPrice.Text), diff, direction);

            textbox_price.Text = Util.ConvertToDisplay(m_symbol, price2);
        }

        void btn_order_Click(object sender, RoutedEventArgs e)
        {
            if (parentBox != null)
            {
                parentBox.NewOrder();
            }
        }
        /// <summary>
        /// Together with UnRegisterEvent, this must always list the same three handlers. Otherwise
        /// a handler could stay attached during a recalculation and recurse.
        /// </summary>
        private void RegisterEvent()
        {
            this.textbox_stopPrice.TextChanged += new TextChangedEventHandler(textbox_stopPrice_TextChanged);
            this.textbox_price.TextChanged += new TextChangedEventHandler(textbox_price_TextChanged);
            this.intUpDown_diff.ValueChanged += new RoutedPropertyChangedEventHandler<object>(intUpDown_diff_ValueChanged);
        }
        private void UnRegisterEvent()
        {
            // Removing a new delegate still detaches the earlier one, because delegates compare
            // equal by target and method.
            this.textbox_stopPrice.TextChanged -= new TextChangedEventHandler(textbox_stopPrice_TextChanged);
            this.textbox_price.TextChanged -= new TextChangedEventHandler(textbox_price_TextChanged);
            this.intUpDown_diff.ValueChanged -= new RoutedPropertyChangedEventHandler<object>(intUpDown_diff_ValueChanged);
        }
    }

    /// <summary>
    /// Type4_2.xaml 的互動邏輯
    /// </summary>
    public partial class Type4_2 : UserControl
    {
        public BoxInterface parentBox;
        /// <summary>
        /// Symbol for tick size and price conversion, empty until assigned from outside.
        /// </summary>
        public string m_symbol = "";

        public Type4_2(BoxInterface box)
        {
            InitializeComponent();
            this.parentBox = box;

            this.btn_order.Click += new RoutedEventHandler(btn_order_Click);

            RegisterEvent();
        }

        void textbox_stopPrice2_TextChanged(object sender, TextChangedEventArgs e)
        {
            UnRegisterEvent();
            CalcValue2();
            RegisterEvent();
        }
        void textbox_price2_TextChanged(object sender, TextChangedEventArgs e)
        {
            UnRegisterEvent();
            CalcValue1();
            RegisterEvent();
        }
        void intUpDown_diff_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            UnRegisterEvent();
            CalcValue2();
            RegisterEvent();
        }

        /// <summary>
        /// Only the numerator box is checked. The whole part in textbox_price is used unchecked.
        /// The text is joined as whole part, a space, then the numerator directly followed by
        /// text_deno2. For example, "12", "5" and "/32" give "12 5/32".
        /// </summary>
        void CalcValue1()
        {
            if (textbox_price2.Text == "")
                return;

            if (!intUpDown_diff.Value.HasValue)
                return;
            int diff = intUpDown_diff.Value.Value;
            decimal price;
            if (!decimal.TryParse(textbox_price2.Text, out price))
                return;

            string price_str = string.Format("{0} {1}{2}", textbox_price.Text, textbox_price2.Text, text_deno2.Text);

            long price_long = Util.ConvertToTrade(m_symbol, price_str);

            int direction = 1;
            if (parentBox.IsBuy)
            {
                direction = -1;
            }
            else
            {
                direction = 1;
            }

            // This calls Box.GetTickPrice, not this class's own GetTickPrice.
            long price2 = Box.GetTickPrice(m_symbol, price_long, diff, direction);

            // The display string must contain a space followed by a fraction. The part before the
            // space fills the whole-part box and the numerator before '/' fills the second box.
            // The denominator is dropped, and text_deno2 is not changed.
            string[] price2_str = Util.ConvertToDisplay2(m_symbol, price2, true, 0).Split(new char[] { ' ' });
            string[] price3_str = price2_str[1].Split(new char[] { '/' });

            textbox_stopPrice.Text = price2_str[0];
            textbox_stopPrice2.Text = price3_str[0];
        }

        void CalcValue2()
        {
            if (textbox_stopPrice2.Text == "")
                return;

            if (!intUpDown_diff.Value.HasValue)
                return;
            int diff = intUpDown_diff.Value.Value;
            decimal stopPrice;
            if (!decimal.TryParse(textbox_stopPrice2.Text, out stopPrice))
                return;

            // Same composition as CalcValue1, built from the stop-price pair. The result is
            // written into the price pair.
            string price_str = string.Format("{0} {1}{2}", textbox_stopPrice.Text, textbox_stopPrice2.Text, text_deno2.Text);
            long price_long = Util.ConvertToTrade(m_symbol, price_str);

            int direction = 1;
            if (parentBox.IsBuy)
            {
                direction = 1;
            }
            else
            {
                direction = -1;
            }

            long price2 = Box.GetTickPrice(m_symbol, price_long, diff, direction);
            string[] price2_str = Util.ConvertToDisplay2(m_symbol, price2, true, 0).Split(new char[] { ' ' });
            string[] price3_str = price2_str[1].Split(new char[] { '/' });

            textbox_price.Text = price2_str[0];
            textbox_price2.Text = price3_str[0];
        }

        /// <summary>
        /// TickSize is read as "bounds:ticks", two comma lists, and values are scaled by 10^10. For
        /// each of (int)diff steps, the band is the first bound above price. A price equal to a
        /// bound uses the next band's tick when moving up and the bound's own tick when moving
        /// down. Lookup always uses the starting price, not ret. Example: "10,50:0.01,0.05,0.1",
        /// price 50·10^10, diff 2. Up adds 0.1 twice to give 50.2; down subtracts 0.05 twice to
        /// give 49.9. A diff of zero or less returns the price unchanged.
        /// </summary>
        long GetTickPrice(long price, decimal diff, int direction)
        {
            string[] s = Util.GetInstrumentInfo(m_symbol).TickSize.Split(new char[] { ':' });
            string[] s1 = s[0].Split(new char[] { ',' });
            string[] s2 = s[1].Split(new char[] { ',' });
            long ret = price;

            for (int i = 0; i < (int)diff; i++)
            {
                int nPriceStart = -1, nTickIdx = -1;

                for (int j = 0; j < s1.Count(); j++)
                {
                    if (price < (long.Parse(s1[j]) * 10000000000))
                    {
                        nPriceStart = j;
                        nTickIdx = j;
                        break;
                    }
                    else if (price == (long.Parse(s1[j]) * 10000000000))
                    {
                        nPriceStart = j;
                        nTickIdx = j+1;
                        break;
                    }
                }

                // A price above every bound falls back to the last tick size.
                if (nPriceStart == -1) { nPriceStart = s2.Count() - 1; }
                // An exact match on the last bound would index past the tick list, so the index is
                // clamped to the last entry.
                if (nTickIdx == -1 || nTickIdx > (s2.Count() - 1)) { nTickIdx = s2.Count() - 1; }

                if (direction == 1)
                {
                    ret += (long)(double.Parse(s2[nTickIdx]) * 10000000000) * direction;
                }
                else
                {
                    ret += (long)(double.Parse(s2[nPriceStart]) * 10000000000) * direction;
                }
            }

            return ret;
        }

        void btn_order_Click(object sender, RoutedEventArgs e)
        {
            if (parentBox != null)
            {
                parentBox.NewOrder();
            }
        }

        /// <summary>
        /// Must match UnRegisterEvent handler for handler, so that each recalculation runs with all
        /// three detached.
        /// </summary>
        private void RegisterEvent()
        {
            this.textbox_stopPrice2.TextChanged += new TextChangedEventHandler(textbox_stopPrice2_TextChanged);
            this.textbox_price2.TextChanged += new TextChangedEventHandler(textbox_price2_TextChanged);
            this.intUpDown_diff.ValueChanged += new RoutedPropertyChangedEventHandler<object>(intUpDown_diff_ValueChanged);
        }
        private void UnRegisterEvent()
        {
            this.textbox_stopPrice2.TextChanged -= new TextChangedEventHandler(textbox_stopPrice2_TextChanged);
            this.textbox_price2.TextChanged -= new TextChangedEventHandler(textbox_price2_TextChanged);
            this.intUpDown_diff.ValueChanged -= new RoutedPropertyChangedEventHandler<object>(intUpDown_diff_ValueChanged);
        }
    }
}
