// Declares an interface of the host's ATCenter COM server, whose type library can't be had here.
// The members are the ones CATMSStorageClass implements, with its DispIds; the GUID was generated
// for this declaration, as the server's IID is unknown, so it can't bind to the real server.
using System;
using System.Runtime.InteropServices;
namespace ATCenterProxy.interop;
/// <summary>
/// Storage of ATM strategies (templates and placed ones), by slot.
/// </summary>
[ComImport()]
[Guid("C57ED135-9124-4367-8A23-8BD14C9830E7")]
[TypeLibType(4160)]
public interface ITC_ATMStrategiesStorage
{
    [DispId(5)]
    object[] GetItems([In] int _slot, [In] ETM_ATMStrategyType _type);

    [DispId(10)]
    [return: MarshalAs(UnmanagedType.Interface)]
    ITC_ATMStrategyItem CreateFrom([In][MarshalAs(UnmanagedType.Interface)] ITC_ATMStrategyItem _pattern);

    [DispId(11)]
    void Add([In][MarshalAs(UnmanagedType.Interface)] ITC_ATMStrategyItem _val);

    [DispId(12)]
    void Change([In][MarshalAs(UnmanagedType.Interface)] ITC_ATMStrategyItem _val);

    [DispId(13)]
    void Delete([In][MarshalAs(UnmanagedType.Interface)] ITC_ATMStrategyItem _val);

    [DispId(14)]
    void CreateFromAndAdd([In][MarshalAs(UnmanagedType.Interface)] ITC_ATMStrategyItem _pattern, [In] int _slot, [In][MarshalAs(UnmanagedType.BStr)] string _desc);

    [DispId(15)]
    void SetAutoApply([In][MarshalAs(UnmanagedType.Interface)] ITC_ATMStrategyItem _Item, [In] bool _val);

    [DispId(16)]
    [return: MarshalAs(UnmanagedType.Interface)]
    ITC_ATMStrategyItem AddSync([In][MarshalAs(UnmanagedType.Interface)] ITC_ATMStrategyItem _val);
}
