// Declares enums of the host's ATCenter COM server, whose type library can't be had here.
// Only the type names that the declarations beside this file and 013 use are given: no caller
// names a member, and the server's values are unknown, so no members are declared. A value that
// comes back from the server still arrives as its underlying int, cast to the enum.
using System;
namespace ATCenterProxy.interop;

public enum ETM_ATMStrategyType { }

/// <summary>
/// The kind of change reported to ITC_ItemsChanged and ITC_ListItemsChanged.
/// </summary>
public enum ETM_ChangeTypeOfEvent { }

public enum ETM_Commands { }

public enum ETM_ConnectionChanged { }

/// <summary>
/// Passed as a set to ITC_TradeInfo.ActivateEx, so the values combine as flags.
/// </summary>
[Flags]
public enum ETM_DataSourceTypes { }

public enum ETM_FilterOrdersStates { }

public enum ETM_MessageCategory { }

public enum ETM_OrderAction { }

public enum ETM_OrderCategory { }

public enum ETM_OrderState { }

public enum ETM_OrderTIF { }

public enum ETM_TurnATOptions { }

public enum EATM_OffsetType { }

public enum EOrdersProcessingBasis { }
