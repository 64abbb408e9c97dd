/*
 * Declares an IUnknown-based sink for item-change events, reporting a change kind and the affected
 * items as an object array, plus a matching delegate.
 */
using System;
using System.Runtime.InteropServices;
namespace ATCenterProxy.interop;
[ComVisible(false)]
public delegate void ITC_ItemsChanged_OnItemChangedEventHandler(
    [In] ETM_ChangeTypeOfEvent kind_of_changes,
    [In] object[] _items
);

[ComImport()]
[Guid("D4B74358-22E2-42E7-A8AE-22576CCF38CD")]
[TypeLibType(256)]
[InterfaceType(1)]
public interface ITC_ItemsChanged
{
    void OnItemChanged([In] ETM_ChangeTypeOfEvent kind_of_changes, [In] object[] _items);
}
