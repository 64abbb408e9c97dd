/*
 * Blittable order record passed by reference to PlaceOrders and 40 bytes long. LimitPrice precedes
 * StopPrice, unlike SOrder, so the two layouts are not interchangeable.
 */
namespace ATCenterProxy.interop
{
    using System.Runtime.InteropServices;

    [StructLayout(LayoutKind.Sequential, Pack=8), Guid("B76E1FCE-97D6-45A3-AEEC-8969072950B9")]
    public struct TSOrder
    {
        public int orderType;
        public int Quantity;
        public double LimitPrice;
        public double StopPrice;
        public int from_entry_id;
        public int replace_order_id;
        public long lltag;
    }
}
