/*
 * Integer codes shared with native COM code for connection state, symbol metadata, order fields
 * and order status. The numeric values are part of the interop contract, so renumbering any member
 * changes what native code receives.
 */
namespace ATCenterProxy.interop
{
    public enum MTPA_ConnectionState
    {
        eMTPA_CS_Connected = 0x300,
        eMTPA_CS_Connecting = 0x200,
        eMTPA_CS_Disconnected = 0x100
    }

    /// <summary>
    /// A zero-initialized value reads as eMTPA_MCSC_FUTURE, not as an empty category.
    /// </summary>
    public enum MTPA_MCSymbolCategories
    {
        eMTPA_MCSC_BOND = 10,
        eMTPA_MCSC_CASH = 9,
        eMTPA_MCSC_CMDTY = 0x13,
        eMTPA_MCSC_COMPOSITE = 14,
        eMTPA_MCSC_CURROPTION = 5,
        eMTPA_MCSC_CUSTOM_FUTURES = 0x12,
        eMTPA_MCSC_FOREX = 12,
        eMTPA_MCSC_FUTURE = 0,
        eMTPA_MCSC_FUTUREOPTION = 1,
        eMTPA_MCSC_INDEX = 4,
        eMTPA_MCSC_INDEXOPTION = 8,
        eMTPA_MCSC_MONEYMKTFUND = 7,
        eMTPA_MCSC_MUTUALFUND = 6,
        eMTPA_MCSC_SPREAD = 11,
        eMTPA_MCSC_STOCK = 2,
        eMTPA_MCSC_STOCKOPTION = 3
    }

    /// <summary>
    /// eMTPA_MCSC_NONE is 0, so a default value means no currency.
    /// </summary>
    public enum MTPA_MCSymbolCurrency
    {
        eMTPA_MCSC_AUD = 3,
        eMTPA_MCSC_CAD = 6,
        eMTPA_MCSC_CHF = 7,
        eMTPA_MCSC_EUR = 2,
        eMTPA_MCSC_GBP = 4,
        eMTPA_MCSC_HKD = 8,
        eMTPA_MCSC_JPY = 9,
        eMTPA_MCSC_NOK = 10,
        eMTPA_MCSC_NONE = 0,
        eMTPA_MCSC_NZD = 5,
        eMTPA_MCSC_SEK = 11,
        eMTPA_MCSC_SGD = 12,
        eMTPA_MCSC_TRY = 13,
        eMTPA_MCSC_USD = 1,
        eMTPA_MCSC_ZAR = 14
    }

    /// <summary>
    /// Each value is a single bit (1, 2, 4, 8), so fields can be combined, e.g. Price|Quantity = 3.
    /// </summary>
    public enum MTPA_ModifiableOrderFields
    {
        eMTPA_MOF_Category = 4,
        eMTPA_MOF_Price = 1,
        eMTPA_MOF_Quantity = 2,
        eMTPA_MOF_TimeInForce = 8
    }

    public enum MTPA_OCOGroupType
    {
        eMTPA_OCOGT_CancellOthers = 0,
        eMTPA_OCOGT_ReduceSize = 1
    }

    public enum MTPA_OrdrActn
    {
        eMTPA_OA_Buy = 1,
        eMTPA_OA_Sell = 2
    }

    /// <summary>
    /// eMTPA_OC_Unsupported is 0, so an uninitialized category reads as unsupported.
    /// </summary>
    public enum MTPA_OrdrCtgry
    {
        eMTPA_OC_Limit = 3,
        eMTPA_OC_Market = 1,
        eMTPA_OC_MarketRange = 5,
        eMTPA_OC_Stop = 2,
        eMTPA_OC_StopLimit = 4,
        eMTPA_OC_Unsupported = 0
    }

    /// <summary>
    /// Zero means unspecified while -1 marks an unsupported value, so a default-initialized field
    /// is unspecified, not unsupported.
    /// </summary>
    public enum MTPA_OrdrTimeInForce
    {
        eMTPA_TIF_AON = 6,
        eMTPA_TIF_DAY = 1,
        eMTPA_TIF_FOK = 5,
        eMTPA_TIF_GTC = 2,
        eMTPA_TIF_GTD = 3,
        eMTPA_TIF_IOC = 4,
        eMTPA_TIF_UNSPECIFIED = 0,
        eMTPA_TIF_Unsupported = -1
    }

    public enum MTPA_OrdrType
    {
        eMTPA_OT_Entry = 1,
        eMTPA_OT_Exit = 2
    }

    /// <summary>
    /// Bit values combined into masks such as MTPA_MCSymbolInfo2.UnsupportedFields; eMTPA_SF_ALL is
    /// -1 with every bit set, and e.g. Root|Exchange = 5.
    /// </summary>
    public enum MTPA_SymbolFields
    {
        eMTPA_SF_ALL = -1,
        eMTPA_SF_Category = 0x10,
        eMTPA_SF_Currency = 0x200,
        eMTPA_SF_Description = 8,
        eMTPA_SF_Exchange = 4,
        eMTPA_SF_Expiry = 0x20,
        eMTPA_SF_Multiplier = 0x100,
        eMTPA_SF_PutOrCall = 0x40,
        eMTPA_SF_Root = 1,
        eMTPA_SF_StrikePrice = 0x80
    }

    public enum MTPA_TraderProperties
    {
        eMTPA_TP_Account = 0
    }

    /// <summary>
    /// Single-bit values 1, 2 and 4, so items can be OR-ed together, e.g. Positions|Orders = 5.
    /// </summary>
    public enum MTPA_UpdatableItems
    {
        eMTPA_UI_Accounts = 2,
        eMTPA_UI_Orders = 4,
        eMTPA_UI_Positions = 1
    }

    /// <summary>
    /// Codes run from 1 to 14, with osLAST the highest; no member is 0, so default(OrderStatus)
    /// matches no named value.
    /// </summary>
    public enum OrderStatus
    {
        osAborted = 3,
        osAccepted = 4,
        osCancelled = 7,
        osFilled = 5,
        osLAST = 14,
        osLeaveBehind = 11,
        osNew = 1,
        osPartiallyFilled = 13,
        osPreCancelled = 6,
        osPreChanged = 12,
        osRejected = 8,
        osTransmitted = 2,
        osUnknown = 9,
        osUserIgnore = 10
    }
}
