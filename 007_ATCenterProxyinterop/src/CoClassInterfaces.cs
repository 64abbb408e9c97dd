// Declares the coclass interfaces of the host's ATCenter COM server, whose type library can't be
// had here. Each one joins the class's default interface and its first source interface, carries
// the default interface's GUID (generated here where that IID is unknown) and names the class that
// `new` creates; on a machine without the server, creating one fails.
using System;
using System.Runtime.InteropServices;
namespace ATCenterProxy.interop;

[ComImport()]
[Guid("F2620C66-B3AB-4158-A9AA-C2DAAD10CFC9")]
[CoClass(typeof(CProfileClass))]
public interface CProfile : ITC_TradingProfile, ITC_TradingProfileDataChange_Event
{
}

[ComImport()]
[Guid("C57ED135-9124-4367-8A23-8BD14C9830E7")]
[CoClass(typeof(CATMSStorageClass))]
public interface CATMSStorage : ITC_ATMStrategiesStorage, ITC_ItemsChanged_Event
{
}

[ComImport()]
[Guid("5C40D236-20FD-4F46-95A8-0F6F050448C6")]
[CoClass(typeof(CAccountsCollClass))]
public interface CAccountsColl : ITC_AccountList, ITC_ListItemsChanged_Event
{
}

[ComImport()]
[Guid("789ACF68-852F-4DE6-BB3D-B9F55191FDC3")]
[CoClass(typeof(CActiveATMsCollClass))]
public interface CActiveATMsColl : ITC_ActiveATMsList, ITC_ListItemsChanged_Event
{
}

[ComImport()]
[Guid("D51511E8-4412-4393-B36E-26F38B08DA38")]
[CoClass(typeof(CAlertsCollClass))]
public interface CAlertsColl : ITC_AlertList, ITC_ListItemsChanged_Event
{
}

[ComImport()]
[Guid("A7AA9AD2-ED76-4928-BFAC-CA10C0C6E98F")]
[CoClass(typeof(CListLikeFilterIntClass))]
public interface CListLikeFilterInt : ITC_ListLikeFilterContent, ITC_ListItemsChanged_Event
{
}

[ComImport()]
[Guid("A7AA9AD2-ED76-4928-BFAC-CA10C0C6E98F")]
[CoClass(typeof(CListLikeFilterMaskIntClass))]
public interface CListLikeFilterMaskInt : ITC_ListLikeFilterContent, ITC_ListItemsChanged_Event
{
}

[ComImport()]
[Guid("A7AA9AD2-ED76-4928-BFAC-CA10C0C6E98F")]
[CoClass(typeof(CListLikeFilterStringsClass))]
public interface CListLikeFilterStrings : ITC_ListLikeFilterContent, ITC_ListItemsChanged_Event
{
}

[ComImport()]
[Guid("A7AA9AD2-ED76-4928-BFAC-CA10C0C6E98F")]
[CoClass(typeof(CListLikeFilterSymbolsClass))]
public interface CListLikeFilterSymbols : ITC_ListLikeFilterContent, ITC_ListItemsChanged_Event
{
}

[ComImport()]
[Guid("EB8836C7-91F9-4CAB-9CAA-4FE90E6E34D8")]
[CoClass(typeof(CLogsCollClass))]
public interface CLogsColl : ITC_LogList, ITC_ListItemsChanged_Event
{
}

[ComImport()]
[Guid("16B76DAD-351B-4986-AB30-F9D7BFC4F970")]
[CoClass(typeof(COrdersCollClass))]
public interface COrdersColl : ITC_OrderList, ITC_ListItemsChanged_Event
{
}

[ComImport()]
[Guid("7E0E6801-554E-4515-99C9-83320FE02BA0")]
[CoClass(typeof(CPositionsCollClass))]
public interface CPositionsColl : ITC_OpenPositionList, ITC_ListItemsChanged_Event
{
}

[ComImport()]
[Guid("7E0E6801-554E-4515-99C9-83320FE02BA0")]
[CoClass(typeof(CPositionsHistoryCollClass))]
public interface CPositionsHistoryColl : ITC_OpenPositionList, ITC_ListItemsChanged_Event
{
}
