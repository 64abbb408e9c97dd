// Quote.SemiNumericComparer: the order UserControl1.DataGrid_Sorting sorts the list's text cells by.
// Cells that read as numbers compare by value and come before text cells; text cells compare as
// text. A leading ▲ or ▼ (change column) is the sign, and a trailing % and thousands commas are
// ignored, so "▼2" < "1.5" < "▲3" and "9.5%" < "10%".
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Quote
{
    public class SemiNumericComparer : IComparer<string>
    {
        public int Compare(string s1, string s2)
        {
            double d1, d2;
            bool n1 = TryNumber(s1, out d1);
            bool n2 = TryNumber(s2, out d2);

            if (n1 && n2)
                return d1.CompareTo(d2);
            if (n1)
                return -1;
            if (n2)
                return 1;
            return string.Compare(s1 ?? "", s2 ?? "", StringComparison.CurrentCulture);
        }

        private static bool TryNumber(string s, out double value)
        {
            value = 0;
            if (string.IsNullOrWhiteSpace(s))
                return false;

            string text = s.Trim().Replace(",", "").TrimEnd('%');
            double sign = 1;
            if (text.StartsWith("▲"))
                text = text.Substring(1);
            else if (text.StartsWith("▼"))
            {
                text = text.Substring(1);
                sign = -1;
            }

            if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                return false;
            value *= sign;
            return true;
        }
    }
}
