/*
 * Declares the managed views of a set of COM interfaces so .NET code can call into, and be called
 * back by, a native trading component through the runtime's COM interop layer. Every member is
 * marked InternalCall with the Runtime code type and has no body; the runtime performs the call,
 * marshals arguments as the MarshalAs attributes say (BStr strings, Struct as VARIANT, Interface
 * or IUnknown pointers) and turns a failing HRESULT into an exception. Interfaces tagged
 * TypeLibType 0x1040 (dual and dispatchable) default to dual binding and carry DispIds for
 * late-bound IDispatch calls, while those declared InterfaceIsIUnknown are reached only through
 * the vtable. In both cases each member's vtable slot follows its declaration order, so
 * reordering, inserting or removing members changes which native method a call reaches.
 */
namespace ATCenterProxy.interop
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Read-only description of a strategy: every member is a getter, so nothing can be written
    /// back through this interface. The Guid must match the native interface identifier, or the
    /// QueryInterface cast from a native object fails with an InvalidCastException.
    /// </summary>
    [ComImport, Guid("B2D8E0B5-A687-4895-BCBF-F752B39BE5D6"), TypeLibType((short) 0x1040)]
    public interface ITC_StrategyInfo
    {
        [DispId(1)]
        string Resolution { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(1)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        [DispId(2)]
        string BrokerName { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(2)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        [DispId(3)]
        string StrategyName { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(3)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        [DispId(4)]
        string Workspace { [DispId(4), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        [DispId(5)]
        string Symbol { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(5)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        /// <summary>
        /// The scale is exposed twice, once as an int code here and once as a double in PriceScale
        /// (DispId 11). The two come from separate native getters, and nothing shown ties one to
        /// the other.
        /// </summary>
        [DispId(6)]
        int PriceScaleCode { [DispId(6), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] get; }
        [DispId(7)]
        string Account { [DispId(7), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        [DispId(8)]
        int ChartID { [DispId(8), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] get; }
        /// <summary>
        /// Returned as a VARIANT, so the managed type of the object depends on what the native side
        /// stores in it; callers must check the runtime type before casting.
        /// </summary>
        [DispId(9)]
        object ID { [DispId(9), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [return: MarshalAs(UnmanagedType.Struct)] get; }
        /// <summary>
        /// Default COM marshaling for bool is VARIANT_BOOL, so the native value is converted to a
        /// managed true or false here.
        /// </summary>
        [DispId(10)]
        bool IsManual { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(10)] get; }
        [DispId(11)]
        double PriceScale { [DispId(11), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] get; }
        [DispId(12)]
        double PriceStep { [DispId(12), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] get; }
        [DispId(13)]
        string BrokerSymbol { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(13)] [return: MarshalAs(UnmanagedType.BStr)] get; }
    }

    [ComImport, Guid("3BB5D4D6-EC46-4DFC-A89F-089AD419C083"), TypeLibType((short) 0x1040)]
    public interface ITC_StrategyOrder
    {
        [DispId(1)]
        string OrderName { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(1)] [return: MarshalAs(UnmanagedType.BStr)] get; }
    }

    /// <summary>
    /// Entry point to trading data: most getters return native collection objects as interface
    /// pointers, the indexer returns a raw IUnknown, and the three Activate methods take no result
    /// back.
    /// </summary>
    [ComImport, Guid("14D9B17B-6CA7-4BC9-9B73-3405B3458639"), TypeLibType((short) 0x1040)]
    public interface ITC_TradeInfo
    {
        [DispId(1)]
        CAccountsColl Accounts { [DispId(1), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [return: MarshalAs(UnmanagedType.Interface)] get; }
        [DispId(2)]
        COrdersColl StrategyOrders { [DispId(2), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [return: MarshalAs(UnmanagedType.Interface)] get; }
        [DispId(3)]
        ITC_OpenPositionList StrategyPositions { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(3)] [return: MarshalAs(UnmanagedType.Interface)] get; }
        [DispId(4)]
        CLogsColl Log { [DispId(4), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [return: MarshalAs(UnmanagedType.Interface)] get; }
        [DispId(5)]
        ITC_OpenPositionList OpenPositions { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(5)] [return: MarshalAs(UnmanagedType.Interface)] get; }
        [DispId(6)]
        CActiveATMsColl ActiveATMs { [DispId(6), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [return: MarshalAs(UnmanagedType.Interface)] get; }
        [DispId(7)]
        ITC_OpenPositionList PositionsHistory { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(7)] [return: MarshalAs(UnmanagedType.Interface)] get; }
        [DispId(8)]
        CAlertsColl Alerts { [DispId(8), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [return: MarshalAs(UnmanagedType.Interface)] get; }
        /// <summary>
        /// IndexerName makes this C# indexer appear as a parameterised property called DataSource;
        /// the result is marshaled as IUnknown, so callers receive an untyped COM object and must
        /// cast it to the interface they expect.
        /// </summary>
        [DispId(9), IndexerName("DataSource")]
        object this[[In] ETM_DataSourceTypes _data_source] { [DispId(9), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [return: MarshalAs(UnmanagedType.IUnknown)] get; }
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(10)]
        void Activate();
        /// <summary>
        /// ActivateEx and ActivateExSync take the same ETM_DataSourceTypes argument as the
        /// DataSource indexer, while Activate takes none.
        /// </summary>
        [DispId(11), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void ActivateEx([In] ETM_DataSourceTypes _data_sources);
        [DispId(12), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void ActivateExSync([In] ETM_DataSourceTypes _data_sources);
    }

    [ComImport, Guid("EA45DC8B-9B7E-4658-9C95-D5D83D65DDD5"), TypeLibType((short) 0x1040)]
    public interface ITC_TradeManagement
    {
        /// <summary>
        /// reason travels as a BSTR; the marshaler allocates it for the call and frees it after the
        /// call returns.
        /// </summary>
        [DispId(1), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void TurnATOff([In] int _trader_id, [In] ETM_TurnATOptions options, [In, MarshalAs(UnmanagedType.BStr)] string reason);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(3)]
        void TurnATOffByProfile([MarshalAs(UnmanagedType.Interface), In] CProfile _profile, [In] ETM_TurnATOptions options);
        /// <summary>
        /// _pos is passed as a VARIANT, so any managed value convertible to a VARIANT is accepted
        /// at compile time; a value the native side rejects only surfaces as an exception at run
        /// time.
        /// </summary>
        [DispId(4), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void LockPosition([MarshalAs(UnmanagedType.Struct), In] object _pos, [In] int _lock_ms);
    }

    /// <summary>
    /// Setter-only context: Profile, Account and Symbol can be pushed to the native side but never
    /// read back through this interface.
    /// </summary>
    [ComImport, TypeLibType((short) 0x1040), Guid("220018C6-40BB-4EFC-AF9F-718C5E6B87A3")]
    public interface ITC_TradingInfoContext
    {
        [DispId(1)]
        CProfile Profile { [DispId(1), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [param: MarshalAs(UnmanagedType.Interface), In] set; }
        [DispId(2)]
        string Account { [DispId(2), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
        /// <summary>
        /// MTPA_MCSymbolInfo2 is passed by value with no MarshalAs, so it uses the struct's own
        /// layout; PutSymbolEx sends the same struct together with a separate BSTR named data feed.
        /// </summary>
        [DispId(3)]
        MTPA_MCSymbolInfo2 Symbol { [DispId(3), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [param: In] set; }
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(4)]
        void PutSymbolEx([In] MTPA_MCSymbolInfo2 _val, [MarshalAs(UnmanagedType.BStr), In] string _datafeed);
    }

    [ComImport, TypeLibType((short) 0x1040), Guid("F2620C66-B3AB-4158-A9AA-C2DAAD10CFC9")]
    public interface ITC_TradingProfile
    {
        [DispId(5), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Connect();
        [DispId(6), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Disconnect();
        /// <summary>
        /// The window handle is declared as ulong, so it is always passed as a 64-bit unsigned
        /// value whatever the process bitness.
        /// </summary>
        [DispId(7), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void ShowSettings([In] ulong ParentHWND);
        /// <summary>
        /// Takes one symbol struct in and returns two outputs: a second struct and a BSTR name. The
        /// marshaler converts the returned BSTR to a managed string; both outputs are filled only
        /// if the call succeeds, since a failing HRESULT throws first.
        /// </summary>
        [DispId(0x12), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void AutoFitBrokerSymbol([In] MTPA_MCSymbolInfo2 MCSymbol, out MTPA_MCSymbolInfo2 pBrokerSymbol, [MarshalAs(UnmanagedType.BStr)] out string BrokerSymbolName);
    }

    /// <summary>
    /// IUnknown-only callback interface with the FOleAutomation flag, so it has no DispIds and is
    /// bound purely by vtable order; its four methods match the four delegates declared below.
    /// </summary>
    [ComImport, Guid("E21C369E-D9F8-459F-B97E-374003E69ABB"), TypeLibType(TypeLibTypeFlags.FOleAutomation), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ITC_TradingProfileDataChange
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void OnRealTime([In] double bid, [In] double ask);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void OnConnectionChanged([In] ETM_ConnectionChanged _new_state);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void OnEzirohtuaChanged([In] bool _val);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void OnSymbolMappingChanged();
    }

    /// <summary>
    /// ComVisible(false) keeps this and the next three delegate types out of COM; each mirrors the
    /// parameter list of one ITC_TradingProfileDataChange method.
    /// </summary>
    [ComVisible(false)]
    public delegate void ITC_TradingProfileDataChange_OnConnectionChangedEventHandler([In] ETM_ConnectionChanged _new_state);

    [ComVisible(false)]
    public delegate void ITC_TradingProfileDataChange_OnEzirohtuaChangedEventHandler([In] bool _val);

    [ComVisible(false)]
    public delegate void ITC_TradingProfileDataChange_OnRealTimeEventHandler([In] double bid, [In] double ask);

    [ComVisible(false)]
    public delegate void ITC_TradingProfileDataChange_OnSymbolMappingChangedEventHandler();

    /// <summary>
    /// Profiles are identified by name: Add needs both a plugin name and a profile name, while
    /// Remove and IsExist take the profile name alone.
    /// </summary>
    [ComImport, Guid("4C5DC85A-77A6-44CE-99AD-4DD920CBA839"), TypeLibType((short) 0x1040)]
    public interface ITC_TradingProfileS
    {
        [DispId(3), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Add([MarshalAs(UnmanagedType.BStr), In] string _plugin_name, [In, MarshalAs(UnmanagedType.BStr)] string _profile_name);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(4)]
        void Remove([In, MarshalAs(UnmanagedType.BStr)] string _profile_name);
        /// <summary>
        /// The result crosses as VARIANT_BOOL, the default for bool in COM interop, and arrives as
        /// a managed bool.
        /// </summary>
        [DispId(5), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        bool IsExist([MarshalAs(UnmanagedType.BStr), In] string _profile_name);
    }

    /// <summary>
    /// IUnknown-only callback interface whose three data callbacks each pass one VARIANT, so
    /// receivers must inspect the runtime type of _data.
    /// </summary>
    [ComImport, TypeLibType(TypeLibTypeFlags.FOleAutomation), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("84AD4760-C587-489D-9D70-97E5633E166C")]
    public interface ITS_DataChanged
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void OnAdded([MarshalAs(UnmanagedType.Struct), In] object _data);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void OnRemoved([In, MarshalAs(UnmanagedType.Struct)] object _data);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void OnChanged([In, MarshalAs(UnmanagedType.Struct)] object _data);
        /// <summary>
        /// Unlike the bool flags elsewhere in this file, this flag is declared as int, so it
        /// crosses as a raw 32-bit integer with no VARIANT_BOOL conversion.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void OnPaused([In] int _bPaused);
    }

    [ComImport, TypeLibType(TypeLibTypeFlags.FOleAutomation), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("98AF0911-84FF-4F7C-97C0-C41F5A461842")]
    public interface ITS_ProfileDataChanged
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void OnConnectionChange([In] MTPA_ConnectionState _data);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void OnEzirohtuaChange([In] bool _val);
    }

    /// <summary>
    /// Single-method IUnknown interface carrying one VARIANT per OnRT call.
    /// </summary>
    [ComImport, Guid("2F4C6EBD-83E0-4544-BA9B-02FEF78ADCCB"), TypeLibType(TypeLibTypeFlags.FOleAutomation), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ITS_RTDataSink
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void OnRT([MarshalAs(UnmanagedType.Struct), In] object _data);
    }

    [ComImport, Guid("D4B904AF-5421-4A01-BDCE-3874C6EF0996"), TypeLibType(TypeLibTypeFlags.FOleAutomation), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ITestELTrader
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        int GetTraderID();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void FinishTradingTest();
    }

    [ComImport, Guid("83DD15EA-7928-4DD6-A2B8-B10193F81251"), TypeLibType((short) 0x1040)]
    public interface ITradingCenter
    {
        /// <summary>
        /// max_time_ms is unsigned 32-bit, so a negative managed value cannot be passed without an
        /// explicit cast.
        /// </summary>
        [DispId(0x15), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void ProcessEvents([In] uint max_time_ms);
    }

    /// <summary>
    /// IUnknown-only plugin interface reached purely by vtable order, so its declaration order must
    /// match the native interface exactly. Most per-trader calls are keyed by an int traderID.
    /// </summary>
    [ComImport, TypeLibType(TypeLibTypeFlags.FOleAutomation), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("04BA8F39-2977-4A96-893D-23B170E7E3D0")]
    public interface ITradingPlugin
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Initialize([In, MarshalAs(UnmanagedType.BStr)] string _plugin_CLSID);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Uninitialize();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Connect([In] bool _sync);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        bool IsConnected();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Disconnect();
        /// <summary>
        /// The notification object is passed as a raw IUnknown together with both symbol names and
        /// the traderID; Unadvise needs only the traderID, so that ID is what links the two calls.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Advise([MarshalAs(UnmanagedType.BStr), In] string _MCSymbolName, [MarshalAs(UnmanagedType.BStr), In] string _BrokerSymbolName, [MarshalAs(UnmanagedType.IUnknown), In] object pConnPtBrokerNotify, [In] int traderID);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Unadvise([In] int traderID);
        /// <summary>
        /// TSOrder is passed by value; the int result comes straight from the native call.
        /// CancelOrder takes only an orderID, whereas ModifyOrder needs traderID and orderID
        /// together.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        int PlaceOrder([In] int traderID, [In] TSOrder TSOrder);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void CancelOrder([In] int orderID);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void ModifyOrder([In] int traderID, [In] int orderID, [In] TSOrder TSOrder);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void RequestMarketPosition([In] int traderID);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        int GetRealSymbolCategory([In] int traderID);
        /// <summary>
        /// The property value comes back as a VARIANT, so its managed type varies with the
        /// requested MTPA_TraderProperties value.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object GetTraderProperty([In] int traderID, [In] MTPA_TraderProperties _property);
        /// <summary>
        /// Unlike PlaceOrder, this overload identifies the target by broker symbol name and account
        /// instead of a traderID, and adds a VARIANT of additional parameters.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        int PlaceOrder2([MarshalAs(UnmanagedType.BStr), In] string BrokerSymbolName, [In, MarshalAs(UnmanagedType.BStr)] string Account, [In, MarshalAs(UnmanagedType.Struct)] object AdditionalParams, [In] MTPA_SOrder3 Order);
        /// <summary>
        /// Combines the traderID and orderID of ModifyOrder with the symbol, account and VARIANT
        /// parameters of PlaceOrder2, plus an MTPA_ModifiableOrderFields value passed alongside the
        /// order.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void ModifyOrder2([In] int traderID, [In, MarshalAs(UnmanagedType.BStr)] string BrokerSymbolName, [MarshalAs(UnmanagedType.BStr), In] string Account, [MarshalAs(UnmanagedType.Struct), In] object AdditionalParams, [In] int orderID, [In] MTPA_SOrder3 Order, [In] MTPA_ModifiableOrderFields fFields);
        /// <summary>
        /// BrokerSymbolName and MCSymbolName convert in opposite directions: this one takes symbol
        /// info as a VARIANT and returns a BSTR name, the next takes a BSTR name and returns a
        /// VARIANT.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string BrokerSymbolName([In, MarshalAs(UnmanagedType.Struct)] object _SymbolInfo);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object MCSymbolName([In, MarshalAs(UnmanagedType.BStr)] string _BrokerSymbolName);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void RequestUpdates([In] MTPA_UpdatableItems _type);
        /// <summary>
        /// SubscribeForRT and UnSubscribeFromRT are keyed by the same broker symbol name string.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SubscribeForRT([MarshalAs(UnmanagedType.BStr), In] string _BrokerSymbolName);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void UnSubscribeFromRT([In, MarshalAs(UnmanagedType.BStr)] string _BrokerSymbolName);
        /// <summary>
        /// The resolver is handed over as a raw IUnknown, so any COM object is accepted here and
        /// its interface is never checked on the managed side.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SetSymbolResolver([MarshalAs(UnmanagedType.IUnknown), In] object SymbolsResolver);
    }
}
