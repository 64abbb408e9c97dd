/*
 * Declares an IUnknown-based sink for list data changes, reported as a change kind with from and
 * to integers, and a delegate taking the same parameters.
 */
using System;
using System.Runtime.InteropServices;
namespace ATCenterProxy.interop;
[ComVisible(false)]
public delegate void ITC_ListItemsChanged_OnDataChangedEventHandler(
    [In] ETM_ChangeTypeOfEvent kind_of_changes,
    [In] int from,
    [In] int to
);

[ComImport()]
[TypeLibType(256)]
[InterfaceType(1)]
[Guid("8888FFBA-446D-4C97-9CA7-39722F1698A8")]
public interface ITC_ListItemsChanged
{
    void OnDataChanged([In] ETM_ChangeTypeOfEvent kind_of_changes, [In] int from, [In] int to);
}
