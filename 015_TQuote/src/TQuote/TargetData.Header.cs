/*
 * Holds the text of the board header's two quote rows as string properties, eleven for each row.
 * Every setter passes its backing field by reference to SetHeader. SetHeader stores the new text
 * and calls Notify with the property's name, but only when the text differs from what is stored.
 * The backing fields start as empty strings, so a row reads blank until Target assigns it.
 */
using System.Runtime.CompilerServices;

namespace TQuote
{
    /// <summary>
    /// The board header's two quote rows: Quote* is the future the series prices against (its hot
    /// contract when it has one) and Underlying* the series' underlying. Target fills them.
    /// </summary>
    public partial class TargetData
    {
        /// <summary>
        /// Every backing field starts as an empty string rather than null, so a header that was
        /// never filled reads blank; assigning null later still stores null.
        /// </summary>
        string _QuoteName = "";
        /// <summary>
        /// Each setter passes its own field by ref, so SetHeader writes straight into that field,
        /// and CallerMemberName supplies this property's name (here QuoteName) without it being
        /// repeated.
        /// </summary>
        public string QuoteName { get { return _QuoteName; } set { SetHeader(ref _QuoteName, value); } }
        string _QuoteTradingPrice = "";
        public string QuoteTradingPrice { get { return _QuoteTradingPrice; } set { SetHeader(ref _QuoteTradingPrice, value); } }
        string _QuoteChange = "";
        public string QuoteChange { get { return _QuoteChange; } set { SetHeader(ref _QuoteChange, value); } }
        string _QuoteIV = "";
        public string QuoteIV { get { return _QuoteIV; } set { SetHeader(ref _QuoteIV, value); } }
        string _QuoteHV20 = "";
        public string QuoteHV20 { get { return _QuoteHV20; } set { SetHeader(ref _QuoteHV20, value); } }
        string _QuoteBid = "";
        public string QuoteBid { get { return _QuoteBid; } set { SetHeader(ref _QuoteBid, value); } }
        string _QuoteAsk = "";
        public string QuoteAsk { get { return _QuoteAsk; } set { SetHeader(ref _QuoteAsk, value); } }
        string _QuoteHighPrice = "";
        public string QuoteHighPrice { get { return _QuoteHighPrice; } set { SetHeader(ref _QuoteHighPrice, value); } }
        string _QuoteLowPrice = "";
        public string QuoteLowPrice { get { return _QuoteLowPrice; } set { SetHeader(ref _QuoteLowPrice, value); } }
        string _QuoteTradingVolume = "";
        public string QuoteTradingVolume { get { return _QuoteTradingVolume; } set { SetHeader(ref _QuoteTradingVolume, value); } }
        string _QuoteTime = "";
        public string QuoteTime { get { return _QuoteTime; } set { SetHeader(ref _QuoteTime, value); } }

        /// <summary>
        /// The Underlying row repeats the Quote row's eleven properties in the same order, each
        /// with its own field.
        /// </summary>
        string _UnderlyingName = "";
        public string UnderlyingName { get { return _UnderlyingName; } set { SetHeader(ref _UnderlyingName, value); } }
        string _UnderlyingTradingPrice = "";
        public string UnderlyingTradingPrice { get { return _UnderlyingTradingPrice; } set { SetHeader(ref _UnderlyingTradingPrice, value); } }
        string _UnderlyingChange = "";
        public string UnderlyingChange { get { return _UnderlyingChange; } set { SetHeader(ref _UnderlyingChange, value); } }
        string _UnderlyingIV = "";
        public string UnderlyingIV { get { return _UnderlyingIV; } set { SetHeader(ref _UnderlyingIV, value); } }
        string _UnderlyingHV20 = "";
        public string UnderlyingHV20 { get { return _UnderlyingHV20; } set { SetHeader(ref _UnderlyingHV20, value); } }
        string _UnderlyingBid = "";
        public string UnderlyingBid { get { return _UnderlyingBid; } set { SetHeader(ref _UnderlyingBid, value); } }
        string _UnderlyingAsk = "";
        public string UnderlyingAsk { get { return _UnderlyingAsk; } set { SetHeader(ref _UnderlyingAsk, value); } }
        string _UnderlyingHighPrice = "";
        public string UnderlyingHighPrice { get { return _UnderlyingHighPrice; } set { SetHeader(ref _UnderlyingHighPrice, value); } }
        string _UnderlyingLowPrice = "";
        public string UnderlyingLowPrice { get { return _UnderlyingLowPrice; } set { SetHeader(ref _UnderlyingLowPrice, value); } }
        string _UnderlyingTradingVolume = "";
        public string UnderlyingTradingVolume { get { return _UnderlyingTradingVolume; } set { SetHeader(ref _UnderlyingTradingVolume, value); } }
        string _UnderlyingTime = "";
        public string UnderlyingTime { get { return _UnderlyingTime; } set { SetHeader(ref _UnderlyingTime, value); } }

        /// <summary>
        /// The compiler fills name with the calling member, which inside a property setter is the
        /// property itself, e.g. UnderlyingBid; callers leave it out, since an explicit argument
        /// would replace it.
        /// </summary>
        void SetHeader(ref string field, string value, [CallerMemberName] string name = null)
        {
            // String == compares contents, so writing the same text again is skipped and sends no
            // notification; null and an empty string count as different, so switching between them
            // does notify.
            if (field == value) return;
            // The field is written before Notify, so a handler that reads the property back gets
            // the new value.
            field = value;
            Notify(name);
        }
    }
}
