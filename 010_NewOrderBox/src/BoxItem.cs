/*
 * Holds one product's identifiers and builds its display text once, at construction, adding a
 * resource label when the symbol ends in ".HOT".
 */
using System;
using System.Collections.Concurrent;
using System.Security;
using System.Timers;
using System.Windows;
using System.Windows.Threading;
using System.Security.Principal;
using Microsoft.Win32;
using I4Framework;
using Newtonsoft.Json.Linq;

namespace NewOrderBox
{
    public class BoxItem
    {
        /// <summary>
        /// All properties stay null here, including ShowProductName, which only the other
        /// constructor derives.
        /// </summary>
        public BoxItem() { }

        public BoxItem(
            string symbol, string security,
            string name, string exchange, string keyname)
        {
            this.Symbol = symbol;
            this.Security = security;
            this.Name = name;
            this.Exchange = exchange;
            this.KeyName = keyname;
            // A null symbol throws here; with keyname "K" and exchange "E", a ".HOT" symbol gives
            // "K (E) (label)", any other gives "K (E)".
            if (symbol.EndsWith(".HOT"))
                this.ShowProductName = string.Format(
                    "{0} ({1}) ({2})",
                    keyname, exchange, I4Framework.Func.GetResource("Custom.k15", "HOT").ToString());
            else
                this.ShowProductName = string.Format(
                    "{0} ({1})",keyname, exchange); 
        }

        /// <summary>
        /// Always reads as empty and discards any assigned value.
        /// </summary>
        public string RowTitle { get { return ""; } set { } }

        public string Symbol { get; set; }

        public string Security { get; set; }

        public string Name { get; set; }

        public string Exchange { get; set; }

        public string KeyName { get; set; }

        public string ShowProductName { get; set; }

    }
}
