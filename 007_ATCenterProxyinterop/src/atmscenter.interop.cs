/*
 * Declares managed wrappers for COM classes so .NET code can create and call them. Each class
 * carries a CLSID in its Guid attribute, and constructing one with new makes the runtime create
 * the registered COM object. Every extern method declared here is forwarded by the runtime to that
 * object instead of running as managed code. The classes form an ATM strategy store, a group of
 * list collections (accounts, active ATMs, alerts, logs, orders, positions, position history),
 * four list-like filter classes declaring the same three methods, and a trading profile. Events
 * come back through the source interfaces named in ComSourceInterfaces, and arguments cross as
 * interface pointers, VARIANTs or BSTRs according to each MarshalAs.
 */
namespace ATCenterProxy.interop
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// ComSourceInterfaces takes one string of interface names, each ended by a null character,
    /// with an extra null closing the list, so this class exposes one event interface.
    /// ClassInterfaceType.None means no class interface is generated, so callers reach the object
    /// through the interfaces it lists.
    /// </summary>
    [ComImport, Guid("01667794-4CCC-4EE7-8ADE-B954CBF64C70"), ComSourceInterfaces("ATCenterProxy.interop.ITC_ItemsChanged\0\0"), ClassInterface(ClassInterfaceType.None)]
    public class CATMSStorageClass : ITC_ATMStrategiesStorage, CATMSStorage, ITC_ItemsChanged_Event, ITS_DataChanged, ITC_ATMTradingDataChange
    {
        /// <summary>
        /// Returns the items as an object array marshaled back from COM, so each element must be
        /// cast by the caller. DispId 5 is the number used when the method is called late-bound
        /// through IDispatch, so it has to match the COM type's own numbering.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(5)]
        public virtual extern object[] GetItems([In] int _slot, [In] ETM_ATMStrategyType _type);
        /// <summary>
        /// The return attribute brings the result back as a COM interface pointer wrapped in a
        /// runtime callable wrapper typed ITC_ATMStrategyItem, and _pattern goes out the same way.
        /// </summary>
        [return: MarshalAs(UnmanagedType.Interface)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(10)]
        public virtual extern ITC_ATMStrategyItem CreateFrom([In, MarshalAs(UnmanagedType.Interface)] ITC_ATMStrategyItem _pattern);
        /// <summary>
        /// Add, Change and Delete each take one item interface and return nothing, so the caller
        /// gets no result value from them.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(11)]
        public virtual extern void Add([In, MarshalAs(UnmanagedType.Interface)] ITC_ATMStrategyItem _val);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(12)]
        public virtual extern void Change([In, MarshalAs(UnmanagedType.Interface)] ITC_ATMStrategyItem _val);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(13)]
        public virtual extern void Delete([In, MarshalAs(UnmanagedType.Interface)] ITC_ATMStrategyItem _val);
        /// <summary>
        /// Takes a pattern, a slot and a BSTR description in one call and returns nothing, unlike
        /// CreateFrom, which hands back an item reference.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(14)]
        public virtual extern void CreateFromAndAdd([In, MarshalAs(UnmanagedType.Interface)] ITC_ATMStrategyItem _pattern, [In] int _slot, [In, MarshalAs(UnmanagedType.BStr)] string _desc);
        /// <summary>
        /// With [In] on both arguments nothing is copied back to the caller, and the bool is
        /// converted by the interop marshaler on the way out.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(15)]
        public virtual extern void SetAutoApply([In, MarshalAs(UnmanagedType.Interface)] ITC_ATMStrategyItem _Item, [In] bool _val);
        /// <summary>
        /// Unlike Add, which returns void, this variant returns an ITC_ATMStrategyItem interface,
        /// so it is the one of the two that gives the caller an item reference.
        /// </summary>
        [return: MarshalAs(UnmanagedType.Interface)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(16)]
        public virtual extern ITC_ATMStrategyItem AddSync([In, MarshalAs(UnmanagedType.Interface)] ITC_ATMStrategyItem _val);
        /// <summary>
        /// These notification methods carry no DispId attribute, unlike the storage methods above.
        /// Their payload is typed object and marshaled as a VARIANT through UnmanagedType.Struct,
        /// so a receiver must inspect its runtime type.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void OnAdded([In, MarshalAs(UnmanagedType.Struct)] object _data);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void OnRemoved([In, MarshalAs(UnmanagedType.Struct)] object _data);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void OnChanged([In, MarshalAs(UnmanagedType.Struct)] object _data);
        /// <summary>
        /// Takes an int instead of a bool, so the value crosses unconverted as a 32-bit integer.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void OnPaused([In] int _bPaused);
        /// <summary>
        /// _new_defaults arrives as a VARIANT-marshaled object, like the OnAdded payloads.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void OnAutoAppliedAdd([In, MarshalAs(UnmanagedType.Struct)] object _new_defaults);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void OnAutoAppliedRemoved([In, MarshalAs(UnmanagedType.Struct)] object _new_defaults);
        /// <summary>
        /// This method and the two after it pass a plain int by value, which needs no marshaling
        /// attribute.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void OnSymbolCategoryChanged([In] int _new_val);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void OnAACountChanged([In] int _new_val);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void OnAAStateChanged([In] int _new_val);
    }

    /// <summary>
    /// Lists two event interfaces in the null-separated string, and the first one named becomes the
    /// default source interface.
    /// </summary>
    [ComImport, Guid("C558D558-B63A-4095-9CDC-20BABC56702D"), ClassInterface(ClassInterfaceType.None), ComSourceInterfaces("ATCenterProxy.interop.ITC_ListItemsChanged\0ATCenterProxy.interop.ITC_ItemsChanged\0\0")]
    public class CAccountsCollClass : ITC_AccountList, CAccountsColl, ITC_ListItemsChanged_Event, ITC_Clearable, ITC_ItemContent, ITC_ItemsChanged_Event
    {
        /// <summary>
        /// Clear is the only member this class declares itself, and it is forwarded to the COM
        /// object like the rest.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void Clear();
    }

    /// <summary>
    /// Shares its interface set with the two position collections apart from its list interface,
    /// which is why Apply sits next to Clear here.
    /// </summary>
    [ComImport, Guid("9F195FC6-876E-4652-A134-F598153CED0F"), ComSourceInterfaces("ATCenterProxy.interop.ITC_ListItemsChanged\0ATCenterProxy.interop.ITC_ItemsChanged\0\0"), ClassInterface(ClassInterfaceType.None)]
    public class CActiveATMsCollClass : ITC_ActiveATMsList, CActiveATMsColl, ITC_ListItemsChanged_Event, ITC_PositionListFilter, ITC_Clearable, ITC_ItemContent, ITC_ItemsChanged_Event
    {
        /// <summary>
        /// Apply and Clear take no arguments and return nothing, so any effect they have stays
        /// within the COM object's own state.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void Apply();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void Clear();
    }

    /// <summary>
    /// Same shape as the other collections, with an alert list filter interface among its
    /// interfaces and Clear and Apply declared here.
    /// </summary>
    [ComImport, Guid("FC5CC39E-FDDB-4DB2-9806-E5E492B98219"), ComSourceInterfaces("ATCenterProxy.interop.ITC_ListItemsChanged\0ATCenterProxy.interop.ITC_ItemsChanged\0\0"), ClassInterface(ClassInterfaceType.None)]
    public class CAlertsCollClass : ITC_AlertList, CAlertsColl, ITC_ListItemsChanged_Event, ITC_Clearable, ITC_ItemContent, ITC_AlertListFilter, ITC_ItemsChanged_Event
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void Clear();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void Apply();
    }

    /// <summary>
    /// The four list-like filter classes implement the same interfaces apart from their second one
    /// and declare the same three methods, so a change to one of them usually has to be mirrored in
    /// the others.
    /// </summary>
    [ComImport, Guid("1E77CDE4-4800-4B4D-88D8-95CC4E3677D6"), ComSourceInterfaces("ATCenterProxy.interop.ITC_ListItemsChanged\0ATCenterProxy.interop.ITC_ItemsChanged\0\0"), ClassInterface(ClassInterfaceType.None)]
    public class CListLikeFilterIntClass : ITC_ListLikeFilterContent, CListLikeFilterInt, ITC_ListItemsChanged_Event, ITC_ListLikeFilter, ITC_ItemsChanged_Event
    {
        /// <summary>
        /// Val is typed object and goes out as a VARIANT, so it can carry any value the marshaler
        /// can place in a VARIANT, and the bool result is converted back by the marshaler.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern bool IsDefault([In, MarshalAs(UnmanagedType.Struct)] object Val);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SetCurrentAsDefault();
        /// <summary>
        /// Takes one bool by value and returns nothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void ResetEmptyFilter2Default([In] bool _val);
    }

    [ComImport, Guid("858A5D40-E833-4122-9E77-B79A2D575531"), ComSourceInterfaces("ATCenterProxy.interop.ITC_ListItemsChanged\0ATCenterProxy.interop.ITC_ItemsChanged\0\0"), ClassInterface(ClassInterfaceType.None)]
    public class CListLikeFilterMaskIntClass : ITC_ListLikeFilterContent, CListLikeFilterMaskInt, ITC_ListItemsChanged_Event, ITC_ListLikeFilter, ITC_ItemsChanged_Event
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern bool IsDefault([In, MarshalAs(UnmanagedType.Struct)] object Val);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SetCurrentAsDefault();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void ResetEmptyFilter2Default([In] bool _val);
    }

    /// <summary>
    /// Same three methods as the integer filter classes, with its own CLSID and its own second
    /// interface.
    /// </summary>
    [ComImport, Guid("881F8444-E9FA-45C1-9798-E7F41AD3DF35"), ComSourceInterfaces("ATCenterProxy.interop.ITC_ListItemsChanged\0ATCenterProxy.interop.ITC_ItemsChanged\0\0"), ClassInterface(ClassInterfaceType.None)]
    public class CListLikeFilterStringsClass : ITC_ListLikeFilterContent, CListLikeFilterStrings, ITC_ListItemsChanged_Event, ITC_ListLikeFilter, ITC_ItemsChanged_Event
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern bool IsDefault([In, MarshalAs(UnmanagedType.Struct)] object Val);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SetCurrentAsDefault();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void ResetEmptyFilter2Default([In] bool _val);
    }

    [ComImport, Guid("F769CB2B-8F09-4237-979E-ED227FCA2D01"), ComSourceInterfaces("ATCenterProxy.interop.ITC_ListItemsChanged\0ATCenterProxy.interop.ITC_ItemsChanged\0\0"), ClassInterface(ClassInterfaceType.None)]
    public class CListLikeFilterSymbolsClass : ITC_ListLikeFilterContent, CListLikeFilterSymbols, ITC_ListItemsChanged_Event, ITC_ListLikeFilter, ITC_ItemsChanged_Event
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern bool IsDefault([In, MarshalAs(UnmanagedType.Struct)] object Val);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SetCurrentAsDefault();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void ResetEmptyFilter2Default([In] bool _val);
    }

    /// <summary>
    /// Besides Clear and Apply, this collection declares accessors that take an int index. C#
    /// cannot declare named properties with parameters, so they appear as get_ methods that callers
    /// invoke directly, for example get_Message(0) for the first entry.
    /// </summary>
    [ComImport, Guid("27141CE5-89F2-4CDA-95FD-F32227F30920"), ComSourceInterfaces("ATCenterProxy.interop.ITC_ListItemsChanged\0ATCenterProxy.interop.ITC_ItemsChanged\0\0"), ClassInterface(ClassInterfaceType.None)]
    public class CLogsCollClass : ITC_LogList, CLogsColl, ITC_ListItemsChanged_Event, ITC_Clearable, ITC_ItemContent, ITC_LogListFilter, ITC_ItemsChanged_Event
    {
        /// <summary>
        /// Each string accessor returns a BSTR that the marshaler turns into a managed string.
        /// Their DispIds identify them for late-bound calls.
        /// </summary>
        [return: MarshalAs(UnmanagedType.BStr)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(3)]
        public virtual extern string get_Symbol([In] int index);
        [return: MarshalAs(UnmanagedType.BStr)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(4)]
        public virtual extern string get_Broker([In] int index);
        [return: MarshalAs(UnmanagedType.BStr)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(5)]
        public virtual extern string get_Message([In] int index);
        /// <summary>
        /// Returns an ETM_MessageCategory enum value with no MarshalAs, because an enum crosses as
        /// its underlying integer.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(6)]
        public virtual extern ETM_MessageCategory get_Category([In] int index);
        [return: MarshalAs(UnmanagedType.BStr)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(7)]
        public virtual extern string get_Source([In] int index);
        [return: MarshalAs(UnmanagedType.BStr)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(8)]
        public virtual extern string get_BrokerSymbol([In] int index);
        /// <summary>
        /// Returns a whole log entry as an ITC_LogItem interface, whereas the accessors above each
        /// fetch a single field by index.
        /// </summary>
        [return: MarshalAs(UnmanagedType.Interface)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(10)]
        public virtual extern ITC_LogItem get_Item([In] int index);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void Clear();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void Apply();
    }

    [ComImport, Guid("57A49978-E099-48A8-9DE6-D622AFB2C85B"), ComSourceInterfaces("ATCenterProxy.interop.ITC_ListItemsChanged\0ATCenterProxy.interop.ITC_ItemsChanged\0\0"), ClassInterface(ClassInterfaceType.None)]
    public class COrdersCollClass : ITC_OrderList, COrdersColl, ITC_ListItemsChanged_Event, ITC_Clearable, ITC_ItemContent, ITC_OrderListFilter, ITC_ItemsChanged_Event
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void Clear();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void Apply();
    }

    [ComImport, Guid("0F667142-D3D4-460F-90E8-63CF1E1124A1"), ComSourceInterfaces("ATCenterProxy.interop.ITC_ListItemsChanged\0ATCenterProxy.interop.ITC_ItemsChanged\0\0"), ClassInterface(ClassInterfaceType.None)]
    public class CPositionsCollClass : ITC_OpenPositionList, CPositionsColl, ITC_ListItemsChanged_Event, ITC_PositionListFilter, ITC_Clearable, ITC_ItemContent, ITC_ItemsChanged_Event
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void Apply();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void Clear();
    }

    /// <summary>
    /// Implements the same ITC_OpenPositionList interface as the open positions collection but
    /// under its own CLSID, so the two classes create different COM objects.
    /// </summary>
    [ComImport, Guid("CFEC8235-5BB2-45D8-AED6-DD25E925E05A"), ComSourceInterfaces("ATCenterProxy.interop.ITC_ListItemsChanged\0ATCenterProxy.interop.ITC_ItemsChanged\0\0"), ClassInterface(ClassInterfaceType.None)]
    public class CPositionsHistoryCollClass : ITC_OpenPositionList, CPositionsHistoryColl, ITC_ListItemsChanged_Event, ITC_PositionListFilter, ITC_Clearable, ITC_ItemContent, ITC_ItemsChanged_Event
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void Apply();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void Clear();
    }

    /// <summary>
    /// The profile implements the most interfaces in this set, covering manual trading, ATM trading
    /// and data sinks, and its single source interface reports profile data changes.
    /// </summary>
    [ComImport, Guid("6A127643-4A8E-41E4-94E3-1CF1F8BEA686"), ComSourceInterfaces("ATCenterProxy.interop.ITC_TradingProfileDataChange\0\0"), ClassInterface(ClassInterfaceType.None)]
    public class CProfileClass : ITC_TradingProfile, CProfile, ITC_TradingProfileDataChange_Event, ITC_ManualTrading, ITC_ATMTrading, ITC_ATMTradingContext, ITS_ProfileDataChanged, ITS_DataChanged, ITS_RTDataSink
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(5)]
        public virtual extern void Connect();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(6)]
        public virtual extern void Disconnect();
        /// <summary>
        /// ParentHWND is a ulong, so the window handle is passed as a 64-bit value even in a 32-bit
        /// process. Callers must widen an IntPtr handle, for example (ulong)handle.ToInt64().
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(7)]
        public virtual extern void ShowSettings([In] ulong ParentHWND);
        /// <summary>
        /// Both the MTPA_MCSymbolInfo2 struct and the BSTR name are out parameters, filled by the
        /// COM object and marshaled back, while MCSymbol goes in only.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x12)]
        public virtual extern void AutoFitBrokerSymbol([In] MTPA_MCSymbolInfo2 MCSymbol, out MTPA_MCSymbolInfo2 pBrokerSymbol, [Out, MarshalAs(UnmanagedType.BStr)] out string BrokerSymbolName);
        /// <summary>
        /// _GTD_date is the only loosely typed argument and is passed as a VARIANT. The other
        /// arguments are enums, an int count and two doubles, all passed by value.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PlaceOrder([In] MTPA_OrdrActn _action, [In] MTPA_OrdrCtgry _category, [In] int _contracts, [In] double stop_price, [In] double limit_price, [In] ETM_OrderTIF _tif_t, [In, MarshalAs(UnmanagedType.Struct)] object _GTD_date);
        /// <summary>
        /// PlaceOrder2 and PlaceOrder3 take the same MTPA_SOrder3 struct, but only PlaceOrder3
        /// returns an int to the caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PlaceOrder2([In] MTPA_SOrder3 _order);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void GetCurrentSymbolEx(out MTPA_MCSymbolInfo2 Symbol, [Out, MarshalAs(UnmanagedType.BStr)] out string DataFeed);
        /// <summary>
        /// PutCurrentSymbolEx and PutCurrentSymbolExSync take the same struct and BSTR pair, and
        /// GetCurrentSymbolEx returns that pair through out parameters.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PutCurrentSymbolEx([In] MTPA_MCSymbolInfo2 Symbol, [In, MarshalAs(UnmanagedType.BStr)] string DataFeed);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern int PlaceOrder3([In] MTPA_SOrder3 _order);
        /// <summary>
        /// Takes an int id, the full order struct, and a separate MTPA_ModifiableOrderFields
        /// argument.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void ModifyOrder([In] int _id, [In] MTPA_SOrder3 _order, [In] MTPA_ModifiableOrderFields _flds);
        /// <summary>
        /// _id has the same int type that PlaceOrder3 returns.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void CancelOrder([In] int _id);
        /// <summary>
        /// The orders array is marshaled in and an int array is marshaled back, and both are
        /// ordinary managed arrays on this side.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern int[] PlaceOCOGroupOrders([In] MTPA_OCOGroupType _type, [In] MTPA_SOrder3[] orders);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PutCurrentSymbolExSync([In] MTPA_MCSymbolInfo2 Symbol, [In, MarshalAs(UnmanagedType.BStr)] string DataFeed);
        /// <summary>
        /// This overload shares its name with the seven-argument PlaceOrder. C# picks by argument
        /// list, so passing a single MTPA_SOrder3 lands here.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PlaceOrder([In] MTPA_SOrder3 _order);
        /// <summary>
        /// PlaceATM, AttachATM2Order, AttachATM2Position and OnATMPlaced all pass strategy items as
        /// COM interface pointers. AttachATM2Order also takes an order item interface.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PlaceATM([In, MarshalAs(UnmanagedType.Interface)] ITC_ATMStrategyItem _atm);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void AttachATM2Order([In, MarshalAs(UnmanagedType.Interface)] ITC_OrderItem _order, [In, MarshalAs(UnmanagedType.Interface)] ITC_ATMStrategyItem _atm);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void AttachATM2Position([In, MarshalAs(UnmanagedType.Interface)] ITC_ATMStrategyItem _atm);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void OnATMPlaced([In, MarshalAs(UnmanagedType.Interface)] ITC_ATMStrategyItem _atm);
        /// <summary>
        /// The getter and setter appear as separate methods. The setter takes its value by ref, so
        /// callers must pass a variable, as in int v = 1; set_TogglePause(ref v). [In] means the
        /// value is not copied back.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern int get_TogglePause();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void set_TogglePause([In] ref int _val);
        /// <summary>
        /// Receives an MTPA_ConnectionState value by value.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void OnConnectionChange([In] MTPA_ConnectionState _data);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void OnEzirohtuaChange([In] bool _val);
        /// <summary>
        /// These are the same three data notifications the storage class declares, with VARIANT
        /// payloads.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void OnAdded([In, MarshalAs(UnmanagedType.Struct)] object _data);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void OnRemoved([In, MarshalAs(UnmanagedType.Struct)] object _data);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void OnChanged([In, MarshalAs(UnmanagedType.Struct)] object _data);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void OnPaused([In] int _bPaused);
        /// <summary>
        /// Receives a VARIANT payload in the same way as the other notifications.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void OnRT([In, MarshalAs(UnmanagedType.Struct)] object _data);
    }
}
