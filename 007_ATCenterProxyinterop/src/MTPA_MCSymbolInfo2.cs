/*
 * Mirrors a native symbol record laid out sequentially with 8-byte packing. Strings travel as
 * BSTRs and SymbolExpiry as an OLE DATE, and fields must keep this order to match native offsets.
 */
namespace ATCenterProxy.interop
{
    using System;
    using System.Runtime.InteropServices;

    [StructLayout(LayoutKind.Sequential, Pack=8), Guid("47CC444B-84F1-4DE0-8CD5-E6C305758E64")]
    public struct MTPA_MCSymbolInfo2
    {
        [MarshalAs(UnmanagedType.BStr)]
        public string SymbolName;
        [MarshalAs(UnmanagedType.BStr)]
        public string SymbolRoot;
        [MarshalAs(UnmanagedType.BStr)]
        public string SymbolDescription;
        [MarshalAs(UnmanagedType.BStr)]
        public string SymbolExchange;
        public ATCenterProxy.interop.MTPA_MCSymbolCategories SymbolCategory;
        public ATCenterProxy.interop.MTPA_MCSymbolCurrency SymbolCurrency;
        public DateTime SymbolExpiry;
        public int MinMove;
        public double PriceScale;
        public double BigPointValue;
        public short PutOrCall;
        public double StrikePrice;
        /// <summary>
        /// Holds a combination of MTPA_SymbolFields bits rather than a single value.
        /// </summary>
        public ATCenterProxy.interop.MTPA_SymbolFields UnsupportedFields;
    }
}
