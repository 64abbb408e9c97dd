/*
 * Adds a second read-only view of an alert with symbol, resolution and an integer price scale
 * code; its own Guid means a COM object is queried for it separately.
 */
using System;
using System.Runtime.InteropServices;
namespace ATCenterProxy.interop;
[ComImport()]
[TypeLibType(4160)]
[Guid("5D2157B5-719C-41A9-BAD6-281FDE419732")]
public interface ITC_AlertItem2
{
    [DispId(1)]
    string Symbol { [DispId(1)][return: MarshalAs(UnmanagedType.BStr)] get; }

    [DispId(2)]
    string Resolution { [DispId(2)][return: MarshalAs(UnmanagedType.BStr)] get; }

    [DispId(3)]
    int PriceScaleCode { [DispId(3)] get; }
}
