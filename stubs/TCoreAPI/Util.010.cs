// Stand-in for TCoreAPI.Util (the platform-core helper library; not rebuilt here): what the order
// tickets use. Prices move between display text and the server's scaled integers (PriceScale);
// instruments with a Denominator other than 1 show "whole numerator/denominator" (e.g. "105 12/32").
// TickSize is one step ("0.25") or tiers "boundary,boundary:step,step,step" (one more step than
// boundaries: below the first boundary the first step applies, from each boundary up the next).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;

namespace TCoreAPI
{
    public static partial class Util
    {
        public partial class InstrumentInfo
        {
            public string Name { get; set; } = "";
            public string Denominator { get; set; } = "";

            /// <summary>The tick tiers of TickSize, lowest first; empty when TickSize is empty or
            /// unreadable.</summary>
            public List<TickSizeItem> TickSizeList
            {
                get
                {
                    List<TickSizeItem> list = new List<TickSizeItem>();
                    string[] parts = (TickSize ?? "").Split(':');
                    if (parts.Length == 1)
                    {
                        if (TryNumber(parts[0], out decimal step))
                            list.Add(new TickSizeItem { price = 0m, value = step });
                        return list;
                    }
                    string[] bounds = parts[0].Split(',');
                    string[] steps = parts[1].Split(',');
                    for (int i = 0; i < steps.Length; i++)
                    {
                        decimal bound = 0m;
                        if (!TryNumber(steps[i], out decimal step) || (i > 0 && (i > bounds.Length || !TryNumber(bounds[i - 1], out bound))))
                            return new List<TickSizeItem>();
                        list.Add(new TickSizeItem { price = bound, value = step });
                    }
                    return list;
                }
            }
        }

        /// <summary>One tick tier: from price upward the step is value.</summary>
        public class TickSizeItem
        {
            public decimal price;
            public decimal value;
        }

        static bool TryNumber(string text, out decimal value)
        {
            return decimal.TryParse((text ?? "").Trim(), NumberStyles.Any, CultureInfo.InvariantCulture, out value);
        }

        static int DenominatorOf(string symbol)
        {
            return int.TryParse(GetInstrumentInfo(symbol).Denominator, out int d) && d > 1 ? d : 1;
        }

        /// <summary>A raw server price as display text. For an instrument with a denominator
        /// (fraction true) the form is "whole numerator/denominator"; otherwise decimals > 0
        /// fixes the number of decimals, and 0 keeps the tick size's.</summary>
        public static string ConvertToDisplay2(string symbol, long value, bool fraction = true, int decimals = 0)
        {
            int deno = DenominatorOf(symbol);
            decimal d = value / PriceScale;
            if (fraction && deno > 1)
            {
                decimal whole = Math.Floor(d);
                decimal numerator = Math.Round((d - whole) * deno);
                if (numerator == deno)
                {
                    whole += 1;
                    numerator = 0;
                }
                return whole.ToString("0", CultureInfo.InvariantCulture) + " " + numerator.ToString("0", CultureInfo.InvariantCulture) + "/" + deno;
            }
            if (decimals > 0)
                return d.ToString("F" + decimals, CultureInfo.InvariantCulture);
            return ConvertToDisplay(symbol, value);
        }

        /// <summary>Display text (decimal, or "whole numerator/denominator") as the server's scaled
        /// integer; text that is neither gives 0.</summary>
        public static long ConvertToTrade(string symbol, string text)
        {
            text = (text ?? "").Trim();
            string[] parts = text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            decimal value;
            if (parts.Length == 2 && parts[1].Contains("/"))
            {
                string[] fraction = parts[1].Split('/');
                if (!TryNumber(parts[0], out decimal whole) || !TryNumber(fraction[0], out decimal num) || !TryNumber(fraction[1], out decimal den) || den == 0)
                    return 0;
                value = whole + num / den;
            }
            else if (!TryNumber(text, out value))
                return 0;
            return (long)Math.Round(value * PriceScale);
        }

        /// <summary>price moved by ticks steps (negative = down), one step at a time so a move
        /// across a tier boundary takes each tier's step. With no tick size the price is returned
        /// unchanged.</summary>
        public static decimal GetPriceByTick(string symbol, decimal price, int ticks)
        {
            List<TickSizeItem> tiers = GetInstrumentInfo(symbol).TickSizeList;
            if (tiers.Count == 0)
                return price;
            int direction = ticks < 0 ? -1 : 1;
            for (int i = 0; i < Math.Abs(ticks); i++)
            {
                // A move down from a boundary uses the step of the tier below it.
                int tier = 0;
                for (int j = tiers.Count - 1; j >= 0; j--)
                {
                    if (price > tiers[j].price || (price == tiers[j].price && (direction > 0 || j == 0)))
                    {
                        tier = j;
                        break;
                    }
                }
                price += tiers[tier].value * direction;
            }
            return price;
        }

        /// <summary>The instrument's name, or the symbol itself when the table has none.</summary>
        public static string GetSymbolName(string symbol)
        {
            string name = GetInstrumentInfo(symbol).Name;
            return String.IsNullOrEmpty(name) ? (symbol ?? "") : name;
        }

        /// <summary>Text for a negative NewOrder2 result of the trade server stand-in.</summary>
        public static string GetNewOrderErrorMsg(int code)
        {
            switch (code)
            {
                case -1: return "The order record does not match the command.";
                case -2: return "The order has no broker or account.";
                case -3: return "The order has no symbol.";
                case -4: return "The order quantity must be above 0.";
                case -5: return "The order side must be buy or sell.";
                default: return "The order was rejected (" + code + ").";
            }
        }

        /// <summary>A modal confirmation over owner; type 1 asks before a market order on the named
        /// symbol. The returned window's DialogResult holds the answer.</summary>
        public static Window ShowDialogMessage(int type, string message, Window owner)
        {
            DialogWindow dialog = new DialogWindow(false);
            dialog.txtBlock1.Text = type == 1 ? "Send a market order for " + message + "?" : message;
            if (owner != null && owner.IsLoaded)
                dialog.Owner = owner;
            dialog.ShowDialog();
            return dialog;
        }
    }
}
