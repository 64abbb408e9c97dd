/*
 * Groups trading information into three read-only sub-objects: active info as
 * ITC_ManualTradingInfoA, history as ITC_ManualTradingInfoH and position history as ITC_PositionH,
 * each returned as an interface pointer.
 */
using System;
using System.Runtime.InteropServices;
namespace ATCenterProxy.interop;
[ComImport()]
[Guid("B5515977-E003-44D6-8D34-40E1FF5D61EA")]
[TypeLibType(4160)]
public interface ITC_ManualTradingInfo
{
    [DispId(1)]
    ITC_ManualTradingInfoA ActiveInfo { [DispId(1)][return: MarshalAs(UnmanagedType.Interface)] get; }

    [DispId(2)]
    ITC_ManualTradingInfoH HistoryInfo { [DispId(2)][return: MarshalAs(UnmanagedType.Interface)] get; }

    [DispId(3)]
    ITC_PositionH PositionHistory { [DispId(3)][return: MarshalAs(UnmanagedType.Interface)] get; }
}
