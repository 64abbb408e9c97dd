/*
 * Maps a read-only alert record: its time arrives as a VARIANT boxed in object, message and source
 * as BSTR strings, and price as a plain double.
 */
using System;
using System.Runtime.InteropServices;
namespace ATCenterProxy.interop;
[ComImport()]
[Guid("CE51CB5F-313B-4B95-AC90-B385ACEE2FAA")]
[TypeLibType(4160)]
public interface ITC_AlertItem
{
    [DispId(1)]
    object Time { [DispId(1)][return: MarshalAs(UnmanagedType.Struct)] get; }

    [DispId(2)]
    string Message { [DispId(2)][return: MarshalAs(UnmanagedType.BStr)] get; }

    [DispId(3)]
    double Price { [DispId(3)] get; }

    [DispId(4)]
    string Source { [DispId(4)][return: MarshalAs(UnmanagedType.BStr)] get; }
}
