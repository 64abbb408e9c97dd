// Declares interfaces of the host's ATCenter COM server, whose type library can't be had here.
// These are the list, filter and item interfaces that the coclasses and interfaces beside this
// file name. Only the members implemented or called here are declared (most have none); the GUIDs
// were generated for these declarations, as the server's IIDs are unknown, so they can't bind to
// the real server.
using System;
using System.Runtime.InteropServices;
namespace ATCenterProxy.interop;

[ComImport()]
[Guid("5C40D236-20FD-4F46-95A8-0F6F050448C6")]
[TypeLibType(4160)]
public interface ITC_AccountList
{
}

[ComImport()]
[Guid("789ACF68-852F-4DE6-BB3D-B9F55191FDC3")]
[TypeLibType(4160)]
public interface ITC_ActiveATMsList
{
}

[ComImport()]
[Guid("D51511E8-4412-4393-B36E-26F38B08DA38")]
[TypeLibType(4160)]
public interface ITC_AlertList
{
}

[ComImport()]
[Guid("16B76DAD-351B-4986-AB30-F9D7BFC4F970")]
[TypeLibType(4160)]
public interface ITC_OrderList
{
}

[ComImport()]
[Guid("B0F97DFE-7AAD-4776-9782-BA153942DA0A")]
[TypeLibType(4160)]
public interface ITC_OrderListEx
{
}

/// <summary>
/// Open positions, also used for the strategy positions and the positions history.
/// </summary>
[ComImport()]
[Guid("7E0E6801-554E-4515-99C9-83320FE02BA0")]
[TypeLibType(4160)]
public interface ITC_OpenPositionList
{
}

[ComImport()]
[Guid("A7AA9AD2-ED76-4928-BFAC-CA10C0C6E98F")]
[TypeLibType(4160)]
public interface ITC_ListLikeFilterContent
{
}

[ComImport()]
[Guid("CB0BEFD9-5D83-4210-9C0F-FF8D44886978")]
[TypeLibType(4160)]
public interface ITC_ItemContent
{
}

/// <summary>
/// Like ITC_LogListFilter, exposes Apply (the coclasses give it no DispId).
/// </summary>
[ComImport()]
[Guid("42904550-B691-4995-896F-53FE7786FCA0")]
[TypeLibType(4160)]
public interface ITC_PositionListFilter
{
    void Apply();
}

[ComImport()]
[Guid("0FDFBA5B-5050-46D4-9019-8C9BD88027EC")]
[TypeLibType(4160)]
public interface ITC_OrderListFilter
{
    void Apply();
}

[ComImport()]
[Guid("24C8AE76-CC4D-4B77-B195-970F722EA8A2")]
[TypeLibType(4160)]
public interface ITC_OrderItemEx
{
}

[ComImport()]
[Guid("73E21C31-2EEB-49AB-A899-FEEC3293ECD5")]
[TypeLibType(4160)]
public interface ITC_PositionItemEx
{
}

[ComImport()]
[Guid("C30ADB77-E6A8-4EE7-8BBE-DEB56AD2119E")]
[TypeLibType(4160)]
public interface ITC_PositionH
{
}

[ComImport()]
[Guid("886616F2-664C-4352-A97D-930A49A01E44")]
[TypeLibType(4160)]
public interface ITC_ManualTradingInfoH
{
}

/// <summary>
/// The command object that ITC_CommandsFactory.CreateCommand returns.
/// </summary>
[ComImport()]
[Guid("1A55AAC9-C2C4-4C8B-AF0D-D8EF8DD617BA")]
[TypeLibType(4160)]
public interface CmdBase
{
}
