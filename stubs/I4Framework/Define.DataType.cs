// Stand-in for I4Framework.Define.DataType (the shell library's enum). Values are the quote API's
// OnQuoteData DataType codes that callers compare against: 1 = quote, 6 = option greeks.
namespace I4Framework
{
    public static partial class Define
    {
        public enum DataType
        {
            QUOTE = 1,
            GREEKS = 6,
        }
    }
}
