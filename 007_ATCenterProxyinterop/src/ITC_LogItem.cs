/*
 * Maps a read-only log entry: its time as a VARIANT, symbol, broker, message and source as BSTR
 * strings, a message category enum and an integer ID.
 */
using System;
using System.Runtime.InteropServices;
namespace ATCenterProxy.interop;
[ComImport()]
[Guid("2D59BAC9-EC98-4600-A4B2-79051176D633")]
[TypeLibType(4160)]
public interface ITC_LogItem
{
    [DispId(1)]
    object Time { [DispId(1)][return: MarshalAs(UnmanagedType.Struct)] get; }

    [DispId(2)]
    string Symbol { [DispId(2)][return: MarshalAs(UnmanagedType.BStr)] get; }

    [DispId(3)]
    string Broker { [DispId(3)][return: MarshalAs(UnmanagedType.BStr)] get; }

    [DispId(4)]
    string Message { [DispId(4)][return: MarshalAs(UnmanagedType.BStr)] get; }

    [DispId(5)]
    ETM_MessageCategory Category { [DispId(5)] get; }

    [DispId(6)]
    string Source { [DispId(6)][return: MarshalAs(UnmanagedType.BStr)] get; }

    /// <summary>
    /// ID sits at DispId 10, leaving a gap after 6; these numbers must match the server and must
    /// not be closed up.
    /// </summary>
    [DispId(10)]
    int ID { [DispId(10)] get; }
}
