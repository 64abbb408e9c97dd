/*
 * Reads the active trading state: ActiveOrders returns an ITC_OrderListEx, OpenPosition an
 * ITC_PositionItemEx and ActiveATMs a CActiveATMsColl, each marshalled as an interface pointer and
 * read-only here.
 */
using System;
using System.Runtime.InteropServices;
namespace ATCenterProxy.interop;
[ComImport()]
[Guid("F6A96572-49A2-402E-A29D-78248179C108")]
[TypeLibType(4160)]
public interface ITC_ManualTradingInfoA
{
    [DispId(1)]
    ITC_OrderListEx ActiveOrders { [DispId(1)][return: MarshalAs(UnmanagedType.Interface)] get; }

    [DispId(2)]
    ITC_PositionItemEx OpenPosition { [DispId(2)][return: MarshalAs(UnmanagedType.Interface)] get; }

    [DispId(3)]
    CActiveATMsColl ActiveATMs { [DispId(3)][return: MarshalAs(UnmanagedType.Interface)] get; }
}
