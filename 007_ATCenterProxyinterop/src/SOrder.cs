/*
 * Blittable order record with 8-byte packing. Padding after iogCalcMode and calcContractsMode puts
 * correspondingEntryID at offset 56 and lltag at 72, and the struct is 88 bytes.
 */
namespace ATCenterProxy.interop
{
    using System.Runtime.InteropServices;

    [StructLayout(LayoutKind.Sequential, Pack=8), Guid("35AFED21-FDDA-4E3B-A2AD-5BFC637CD9B1")]
    public struct SOrder
    {
        public ulong orderID;
        public int orderType;
        public uint Quantity;
        public double StopPrice;
        public double LimitPrice;
        public double amount;
        public double percent;
        public int iogCalcMode;
        public ulong correspondingEntryID;
        public int calcContractsMode;
        public ulong lltag;
        public int kill_exit_after_fill;
    }
}
