// Declares the managed event interfaces of the host's ATCenter COM server's source interfaces,
// whose interop assembly can't be had here. The coclasses beside this file list them but declare
// no events, and nothing here subscribes, so they carry no members (no event provider either).
using System;
using System.Runtime.InteropServices;
namespace ATCenterProxy.interop;

/// <summary>
/// Event side of ITC_ItemsChanged.
/// </summary>
[ComVisible(false)]
[TypeLibType(16)]
public interface ITC_ItemsChanged_Event
{
}

/// <summary>
/// Event side of ITC_ListItemsChanged.
/// </summary>
[ComVisible(false)]
[TypeLibType(16)]
public interface ITC_ListItemsChanged_Event
{
}

/// <summary>
/// Event side of ITC_TradingProfileDataChange.
/// </summary>
[ComVisible(false)]
[TypeLibType(16)]
public interface ITC_TradingProfileDataChange_Event
{
}
