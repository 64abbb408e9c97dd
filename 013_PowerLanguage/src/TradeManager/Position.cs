/*
 * Copies one position from the trading COM interop into an immutable struct and then releases the
 * COM object. Account, profile and symbol come from the item's strategy-info interface, and the
 * quantity, average price and open profit come from the position fields.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;
using ATCenterProxy.interop;

namespace PowerLanguage.TradeManager
{
	[DebuggerDisplay("A: {Account}, S: {Symbol}, OP: {OpenPL}, V: {Value}, AP: {AvgPrice}")]
	public struct Position : IDentifiable
    {
        public Position(ITC_PositionItem item)
			: this()
        {
            // Casting the COM object to another interface queries it and throws
            // InvalidCastException if the interface is unsupported.
            var info = (ITC_StrategyInfo)item;
            Account = info.Account;
            Profile = info.BrokerName;
            Symbol = info.Symbol;
            // The broker's market position is stored as the integer Value.
            Value = item.BrokerMP;
            AvgPrice = item.AvgFillPrice;
            OpenPL = item.BrokerOpenProfit;
            // All fields are read before the release, since the wrapper cannot be used afterwards.
            Marshal.FinalReleaseComObject(item);
        }
        public string Account { get; private set; }
        public string Profile { get; private set; }
        public string Symbol { get; private set; }
        public int Value { get; private set; }
        public double AvgPrice { get; private set; }
        public double OpenPL { get; private set; }
        /// <summary>
        /// Joins the three strings with no separator. For example, "P", "A" and "ES" give "PAES".
        /// </summary>
        public string ID { get { return (Profile + Account + Symbol); } }
        public override string ToString()
        {
            return string.Format("P: {0}, A: {1}, S: {2}, Pos: {3}, AvgP: {4}, OPL: {5}",Profile,Account,Symbol,Value,AvgPrice,OpenPL);
        }
    }
}
