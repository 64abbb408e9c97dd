// Declares an interface of the host's ATCenter COM server, whose type library can't be had here.
// Only the members PowerLanguage.TradeManager.Position reads are declared; the GUID was generated
// for this declaration and the server's DispIds are unknown, so it can't bind to the real server.
using System;
using System.Runtime.InteropServices;
namespace ATCenterProxy.interop;
/// <summary>
/// One open position. The same object also answers ITC_StrategyInfo.
/// </summary>
[ComImport()]
[Guid("9A898B9F-0751-43B0-AF55-C35F3D570FD3")]
[TypeLibType(4160)]
public interface ITC_PositionItem
{
    int BrokerMP { get; }

    double AvgFillPrice { get; }

    double BrokerOpenProfit { get; }
}
