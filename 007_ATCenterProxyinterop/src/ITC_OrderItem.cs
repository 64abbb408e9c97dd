// Declares an interface of the host's ATCenter COM server, whose type library can't be had here.
// Only the members PowerLanguage.TradeManager.Order reads are declared, typed as Order uses them
// (VARIANTs as object); the GUID was generated for this declaration and the server's DispIds are
// unknown, so it can't bind to the real server.
using System;
using System.Runtime.InteropServices;
namespace ATCenterProxy.interop;
/// <summary>
/// One order of the trade manager. The same object also answers ITC_StrategyInfo and
/// ITC_StrategyOrder.
/// </summary>
[ComImport()]
[Guid("BC32C241-B7BB-44CB-98AD-99B8D0C74267")]
[TypeLibType(4160)]
public interface ITC_OrderItem
{
    /// <summary>
    /// A DateTime VARIANT: when the order was generated.
    /// </summary>
    object Birthday { [return: MarshalAs(UnmanagedType.Struct)] get; }

    /// <summary>
    /// A DateTime VARIANT, empty while the order is alive.
    /// </summary>
    object Deathday { [return: MarshalAs(UnmanagedType.Struct)] get; }

    /// <summary>
    /// The order id is in the upper 32 bits.
    /// </summary>
    long OrderTicket { get; }

    object BrokerOrderID { [return: MarshalAs(UnmanagedType.Struct)] get; }

    string OCOGroupID { [return: MarshalAs(UnmanagedType.BStr)] get; }

    ETM_OrderCategory Category { get; }

    ETM_OrderState State { get; }

    ETM_OrderAction Action { get; }

    int QuantityTotal { get; }

    /// <summary>
    /// An int VARIANT, empty when nothing is filled.
    /// </summary>
    object QuantityFilled { [return: MarshalAs(UnmanagedType.Struct)] get; }

    /// <summary>
    /// The prices are double VARIANTs, empty where the order has none.
    /// </summary>
    object StopPrice { [return: MarshalAs(UnmanagedType.Struct)] get; }

    object LimitPrice { [return: MarshalAs(UnmanagedType.Struct)] get; }

    object AvgFillPrice { [return: MarshalAs(UnmanagedType.Struct)] get; }

    ETM_OrderTIF TIF { get; }

    object TIFDate { [return: MarshalAs(UnmanagedType.Struct)] get; }
}
