// Stand-in for TCoreAPI.Util (the platform-core helper library; not rebuilt here): what the order
// and position reports use. Exchange rates, broker names and error texts come from tables the host
// fills; the order-type and time-in-force texts are the codes the tickets send.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace TCoreAPI
{
    public static partial class Util
    {
        /// <summary>Rates by "FROM/TO" currency pair, as text (e.g. "USD/TWD" → "30.5").</summary>
        public static readonly Dictionary<string, string> CurrencyExchangeRates = new Dictionary<string, string>();
        /// <summary>Broker names by broker id.</summary>
        public static readonly Dictionary<string, string> BrokerNames = new Dictionary<string, string>();
        /// <summary>Order error texts by error code.</summary>
        public static readonly Dictionary<string, string> ErrorCodeTexts = new Dictionary<string, string>();

        /// <summary>The rate of pair "FROM/TO": "1" for the same currency, the table's rate, else the
        /// inverse of the "TO/FROM" rate; "" when neither is known.</summary>
        public static string GetCurrencyExchangeRate(string pair)
        {
            string[] parts = (pair ?? "").Split('/');
            if (parts.Length == 2 && parts[0] == parts[1])
                return "1";
            lock (CurrencyExchangeRates)
            {
                if (CurrencyExchangeRates.TryGetValue(pair ?? "", out string rate))
                    return rate;
                if (parts.Length == 2 && CurrencyExchangeRates.TryGetValue(parts[1] + "/" + parts[0], out rate)
                    && TryNumber(rate, out decimal inverse) && inverse != 0)
                    return (1 / inverse).ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
            return "";
        }

        public static string GetBrokerName(string brokerID)
        {
            lock (BrokerNames)
                return brokerID != null && BrokerNames.TryGetValue(brokerID, out string name) ? name : (brokerID ?? "");
        }

        public static string GetErrorCodeString(string code)
        {
            lock (ErrorCodeTexts)
                return code != null && ErrorCodeTexts.TryGetValue(code, out string text) ? text : (code ?? "");
        }

        /// <summary>The short name of a symbol: the instrument's name when the table has one, else
        /// the symbol without its "TC.&lt;type&gt;.&lt;exchange&gt;." prefix ("TC.F.TWF.FITX.201912" →
        /// "FITX.201912"); "" for an empty symbol.</summary>
        public static string GetProductShowName(string symbol)
        {
            if (String.IsNullOrEmpty(symbol))
                return "";
            string name = GetInstrumentInfo(symbol).Name;
            if (!String.IsNullOrEmpty(name))
                return name;
            string[] parts = symbol.Split('.');
            return parts.Length > 3 ? string.Join(".", parts.Skip(3)) : symbol;
        }

        public static string GetOrderTypeText(int orderType)
        {
            switch (orderType)
            {
                case 1: return "MKT";
                case 2: return "LMT";
                case 3: return "STP";
                case 4: return "STPLMT";
                case 10: return "BID";
                case 11: return "ASK";
                case 20: return "BST";
                case 22: return "5LVLMKT";
                default: return orderType.ToString();
            }
        }

        public static string GetTimeInForceText(int timeInForce)
        {
            switch (timeInForce)
            {
                case 1: return "ROD";
                case 2: return "IOC";
                case 3: return "FOK";
                case 8: return "TFXQ";
                default: return timeInForce.ToString();
            }
        }

        /// <summary>ShowDialogMessage over the main window.</summary>
        public static Window ShowDialogMessage(int type, string message)
        {
            return ShowDialogMessage(type, message, Application.Current?.MainWindow);
        }
    }
}
