/*
 * Drives manual trading through COM: placing single orders or OCO groups, modifying or cancelling
 * orders by integer id, and reading or setting the current symbol with its data feed. Order data
 * travels either as separate arguments or as MTPA_SOrder3 structures.
 */
using System;
using System.Runtime.InteropServices;
namespace ATCenterProxy.interop;
[ComImport()]
[Guid("034BF26C-4F2C-4624-9513-514CC7BB534E")]
[TypeLibType(4160)]
public interface ITC_ManualTrading
{
    /// <summary>
    /// PlaceOrder passes each order field separately, with the good-till date as a VARIANT;
    /// PlaceOrder2 and PlaceOrder3 take a whole MTPA_SOrder3, and only PlaceOrder3 returns an int.
    /// </summary>
    [DispId(4)]
    void PlaceOrder(
        [In] MTPA_OrdrActn _action,
        [In] MTPA_OrdrCtgry _category,
        [In] int _contracts,
        [In] double stop_price,
        [In] double limit_price,
        [In] ETM_OrderTIF _tif_t,
        [MarshalAs(UnmanagedType.Struct)][In] object _GTD_date
    );

    [DispId(7)]
    void PlaceOrder2([In] MTPA_SOrder3 _order);

    /// <summary>
    /// GetCurrentSymbolEx fills both out parameters; PutCurrentSymbolEx and PutCurrentSymbolExSync
    /// take the same symbol and feed pair.
    /// </summary>
    [DispId(8)]
    void GetCurrentSymbolEx(out MTPA_MCSymbolInfo2 Symbol, [MarshalAs(UnmanagedType.BStr)] out string DataFeed);

    [DispId(9)]
    void PutCurrentSymbolEx([In] MTPA_MCSymbolInfo2 Symbol, [In][MarshalAs(UnmanagedType.BStr)] string DataFeed);

    [DispId(10)]
    int PlaceOrder3([In] MTPA_SOrder3 _order);

    [DispId(11)]
    void ModifyOrder([In] int _id, [In] MTPA_SOrder3 _order, [In] MTPA_ModifiableOrderFields _flds);

    [DispId(12)]
    void CancelOrder([In] int _id);

    /// <summary>
    /// The orders array is marshalled as MTPA_SOrder3 structures and the result comes back as an
    /// int array.
    /// </summary>
    [DispId(13)]
    int[] PlaceOCOGroupOrders([In] MTPA_OCOGroupType _type, [In] MTPA_SOrder3[] orders);

    [DispId(14)]
    void PutCurrentSymbolExSync([In] MTPA_MCSymbolInfo2 Symbol, [In][MarshalAs(UnmanagedType.BStr)] string DataFeed);
}
