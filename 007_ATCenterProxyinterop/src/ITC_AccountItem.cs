/*
 * Declares the COM dual interface through which an account record is read from the server, with
 * every member a read-only property. Names and currency arrive as BSTR strings, the two percent
 * flags as bools, and the money figures as VARIANTs boxed into object, so callers must check and
 * convert those values themselves.
 */
using System;
using System.Runtime.InteropServices;
namespace ATCenterProxy.interop;
[ComImport()]
[Guid("D58DD935-E748-43A5-90C1-29C5049517AD")]
[TypeLibType(4160)]
public interface ITC_AccountItem
{
    /// <summary>
    /// DispIds and declaration order must match the server's type library: late-bound calls go by
    /// DispId and early-bound calls by the vtable slot that member order defines, so do not
    /// renumber or reorder.
    /// </summary>
    [DispId(1)]
    string Profile { [DispId(1)][return: MarshalAs(UnmanagedType.BStr)] get; }

    [DispId(2)]
    string AccountName { [DispId(2)][return: MarshalAs(UnmanagedType.BStr)] get; }

    /// <summary>
    /// UnmanagedType.Struct marshals the result as a VARIANT; the boxed type is whatever the server
    /// places in it, so test it before casting.
    /// </summary>
    [DispId(3)]
    object Balance { [DispId(3)][return: MarshalAs(UnmanagedType.Struct)] get; }

    [DispId(4)]
    object Equity { [DispId(4)][return: MarshalAs(UnmanagedType.Struct)] get; }

    [DispId(5)]
    object OpenPL { [DispId(5)][return: MarshalAs(UnmanagedType.Struct)] get; }

    [DispId(6)]
    bool BalanceInPrcnt { [DispId(6)] get; }

    [DispId(7)]
    bool EquityInPrcnt { [DispId(7)] get; }

    [DispId(8)]
    object Margin { [DispId(8)][return: MarshalAs(UnmanagedType.Struct)] get; }

    [DispId(9)]
    object MarginAsPrcnt { [DispId(9)][return: MarshalAs(UnmanagedType.Struct)] get; }

    [DispId(10)]
    object AvailableToTrade { [DispId(10)][return: MarshalAs(UnmanagedType.Struct)] get; }

    [DispId(11)]
    object ExtAttributes { [DispId(11)][return: MarshalAs(UnmanagedType.Struct)] get; }

    [DispId(12)]
    string Currency { [DispId(12)][return: MarshalAs(UnmanagedType.BStr)] get; }
}
