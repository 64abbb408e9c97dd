/*
 * Order record passed by reference to PlaceOrder2, laid out sequentially with 8-byte packing. Enum
 * fields marshal as 32-bit ints and TIFGTDDate as an OLE DATE, so field order must match the
 * native struct.
 */
namespace ATCenterProxy.interop
{
    using System;
    using System.Runtime.InteropServices;

    [StructLayout(LayoutKind.Sequential, Pack=8), Guid("806EA85E-638D-4B59-BF56-D25B1C85B8A4")]
    public struct MTPA_SOrder3
    {
        public ATCenterProxy.interop.MTPA_OrdrActn Action;
        public ATCenterProxy.interop.MTPA_OrdrType Type;
        public ATCenterProxy.interop.MTPA_OrdrCtgry Category;
        public int Quantity;
        public double StopPrice;
        public double LimitPrice;
        public int FromEntryID;
        public int ReplacedOrderID;
        public long tag;
        public ATCenterProxy.interop.MTPA_OrdrTimeInForce TIFType;
        public DateTime TIFGTDDate;
    }
}
