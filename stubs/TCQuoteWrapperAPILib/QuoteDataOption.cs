// Stand-in for TCQuoteWrapperAPILib.QuoteDataOption, an option quote record of the quote COM server (not rebuilt).
// The fields it shares with the other quote records are in QuoteDataBase; these are the option's own.
using System.Collections.Generic;

namespace TCQuoteWrapperAPILib
{
    public partial class QuoteDataOption : QuoteDataBase
    {
        public string CallPut { get; set; }
        public string Underlying { get; set; }
        public string Future { get; set; }
        public string OptionStyle { get; set; }
        public long StrikePrice { get; set; } = long.MinValue;
        public long Theory { get; set; } = long.MinValue;
        public long TimeValue { get; set; } = long.MinValue;

        /// <summary>Further named text items of the record (e.g. "HOT"); "" when absent.</summary>
        public readonly Dictionary<string, string> StringItems = new Dictionary<string, string>();
        public string GetStringItem(string name) => StringItems.TryGetValue(name, out string v) ? v : "";
    }
}
