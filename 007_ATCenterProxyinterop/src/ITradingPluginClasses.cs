/*
 * Declares COM interfaces implemented outside managed code and called through runtime wrappers:
 * one places a group of orders under an OCO group type, the other reports what the plugin
 * supports. Both derive from IUnknown, so member order fixes the vtable slots and reordering
 * members breaks the calls.
 */
namespace ATCenterProxy.interop
{
    using System.Runtime.InteropServices;

    [ComImport, TypeLibType(TypeLibTypeFlags.FOleAutomation), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("0194F830-5C75-4FA7-B72D-09FE9864F935")]
    public interface ITradingPluginGroupOrderPlacing
    {
        /// <summary>
        /// The VARIANT result comes back boxed as object, and orders is passed by reference, so the
        /// callee gets a pointer to the TSOrder rather than a copy.
        /// </summary>
        [return: MarshalAs(UnmanagedType.Struct)]
        object PlaceOrders([In] int traderID, [In] int OCOGroupType, [In] uint ordersCount, [In] ref TSOrder orders);
        [return: MarshalAs(UnmanagedType.Struct)]
        object PlaceOrder2([In, MarshalAs(UnmanagedType.BStr)] string BrokerSymbolName, [In, MarshalAs(UnmanagedType.BStr)] string Account, [In, MarshalAs(UnmanagedType.Struct)] object AdditionalParams, [In] MTPA_OCOGroupType OCOGroupType, [In] uint ordersCount, [In] ref MTPA_SOrder3 orders);
    }

    [ComImport, Guid("3B39F670-901F-4B0E-B827-FFD8F9958A7D"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), TypeLibType(TypeLibTypeFlags.FOleAutomation)]
    public interface ITradingPluginSupportInfo
    {
        EOrdersProcessingBasis GetCalcModeBasis();
        bool IsGroupOrderPlacing();
        bool IsNeedCorrectOrdersPrice();
        string[] GetAccounts();
        int SupportModifyOrderField();
    }
}
