/*
 * Reads log entries by index: each get_ method returns one field of the entry at that index, and
 * get_Item returns the whole entry as an ITC_LogItem.
 */
using System;
using System.Runtime.InteropServices;
namespace ATCenterProxy.interop;
[ComImport()]
[Guid("EB8836C7-91F9-4CAB-9CAA-4FE90E6E34D8")]
[TypeLibType(4160)]
public interface ITC_LogList
{
    [DispId(3)]
    [return: MarshalAs(UnmanagedType.BStr)]
    string get_Symbol([In] int index);

    [DispId(4)]
    [return: MarshalAs(UnmanagedType.BStr)]
    string get_Broker([In] int index);

    [DispId(5)]
    [return: MarshalAs(UnmanagedType.BStr)]
    string get_Message([In] int index);

    [DispId(6)]
    ETM_MessageCategory get_Category([In] int index);

    [DispId(7)]
    [return: MarshalAs(UnmanagedType.BStr)]
    string get_Source([In] int index);

    /// <summary>
    /// get_BrokerSymbol has no matching property on ITC_LogItem, so that field is reachable only
    /// through this list.
    /// </summary>
    [DispId(8)]
    [return: MarshalAs(UnmanagedType.BStr)]
    string get_BrokerSymbol([In] int index);

    [DispId(10)]
    [return: MarshalAs(UnmanagedType.Interface)]
    ITC_LogItem get_Item([In] int index);
}
