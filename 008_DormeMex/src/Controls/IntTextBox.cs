/*
 * Integer-only text box base whose key filter lets through digits and backspace and suppresses
 * every other key, including the minus sign. IntValue and DecimalValue parse Text on each read.
 * ValidateInterval parses Text as int, returning false rather than throwing on an empty or
 * unparsable text.
 */
using System.Windows.Forms;
using System;
using DormeMex.Common;

namespace DormeMex.Controls
{
    public abstract class IntTextBox<TParent> : TextBoxValidatable<TParent>
    {
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);

            if (Char.IsDigit(e.KeyChar))
            {
                return;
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
        /// Closed interval: with 0 and 100, both "0" and "100" pass; "101" fails.
        /// </summary>
        protected bool ValidateInterval(int left, int right)
        {
            int x;

            try
            {
                x = int.Parse(Text);
            }
            catch (Exception)
            {
                return false;
            }     

            return x >= left && x <= right;
        }
    }
}
