/*
 * Numeric text box base that lets through only digits, the current culture's decimal and group
 * separators, its negative sign and backspace. OnKeyPress runs the base handler first, then marks
 * every other key handled so the box never receives it. Keys are checked one at a time, not by
 * where they land, so the typed text can still fail to parse. The interval helpers parse Text as
 * double and return false on any parse failure, leaving subclasses to raise their own error.
 */
using System.Windows.Forms;
using System.Globalization;
using System;
using DormeMex.Common;

namespace DormeMex.Controls
{
    public abstract class DoubleTextBox<TParent> : TextBoxValidatable<TParent>
    {
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);

            NumberFormatInfo numberInfo = CultureInfo.CurrentCulture.NumberFormat;

            string decimalSepartor = numberInfo.NumberDecimalSeparator;
            string groupSeparator = numberInfo.NumberGroupSeparator;
            string negativeSign = numberInfo.NegativeSign;

            // Turned into a string because the culture's separators and sign are strings; a
            // separator longer than one character never matches a single key.
            string keyInput = e.KeyChar.ToString();

            if (Char.IsDigit(e.KeyChar))
            {
                return;
            }
            else if (keyInput.Equals(decimalSepartor) || keyInput.Equals(groupSeparator))
            {
            }
            else if (keyInput.Equals(negativeSign))
            {
            }
            else if (e.KeyChar == (char)8)
            {
            } 
            else
            {
                e.Handled = true;
            }
        }

        public int IntValue
        {
            get
            {
                // Throws on text such as "1.5" or an empty box, even though the key filter lets
                // separators through.
                return int.Parse(Text);
            }
        }

        public decimal DecimalValue
        {
            get
            {
                return decimal.Parse(Text);
            }
        }

        /// <summary>
        /// Interval open on the left, closed on the right: with left 0 and right 100, "0" gives
        /// false, "0.01" and "100" give true.
        /// </summary>
        protected bool ValidateOpenLeftInterval(double left, double right)
        {
            double x;
            try
            {
                x = double.Parse(Text);
            }
            catch (Exception)
            {
                return false;
            }            

            return x > left && x <= right;
        }


        protected bool ValidateInterval(double left, double right)
        {
            double x;

            try
            {
                x = double.Parse(Text);
            }
            catch (Exception)
            {
                return false;
            }            

            return x >= left && x <= right;
        }
    }
}
