/*
 * Copies one account item from the trading COM interop into an immutable struct. Each amount that
 * arrives as an object becomes a nullable double, so a missing value stays null instead of
 * becoming zero.
 */
using System.Diagnostics;
using ATCenterProxy.interop;

namespace PowerLanguage.TradeManager
{
	[DebuggerDisplay("P: {Profile}, N: {Name}, B: {Balance}, E: {Equity}, P: {OpenPL}")]
	public struct Account : IDentifiable
	{
		private static double? convert(object _val)
		{
			// The cast unboxes, so it expects a boxed double. A boxed value of another numeric
			// type throws InvalidCastException.
			return _val == null ? default(double?) : (double)_val;
		}

		public Account(ITC_AccountItem item)
			: this()
		{
			Profile = item.Profile;
			Name = item.AccountName;
			Balance = convert(item.Balance);
			Equity = convert(item.Equity);
			OpenPL = convert(item.OpenPL);
			// The two percent flags are plain bools on the item and are copied without conversion.
			BalanceInPrcnt = item.BalanceInPrcnt;
			EquityInPrcnt = item.EquityInPrcnt;
			Margin = convert(item.Margin);
			MarginAsPrcnt = convert(item.MarginAsPrcnt);
			AvailableToTrade = convert(item.AvailableToTrade);
		}
		/// <summary>
		/// Joins Name and Profile with no separator. For example, Name "A1" and Profile "X" give
		/// "A1X".
		/// </summary>
		public string ID { get { return (Name + Profile); } }
		public string Profile { get; private set; }
		public string Name { get; private set; }
		public double? Balance { get; private set; }
		public double? Equity { get; private set; }
		public double? OpenPL { get; private set; }
		public bool BalanceInPrcnt { get; private set; }
		public bool EquityInPrcnt { get; private set; }
		public double? Margin { get; private set; }
		public double? MarginAsPrcnt { get; private set; }
		public double? AvailableToTrade { get; private set; }

		public override string ToString()
		{
			return string.Format("P: {0}, N: {1}, Balnc: {2}, Eqty: {3}, OPL: {4}, BalncPrcnt: {5}, EqtyInPrcnt: {6}, Mrgn: {7}, MrgnAsPrcnt: {8}, AvlblToTrade: {9}", 
				Profile, Name, Balance, Equity, OpenPL, BalanceInPrcnt, EquityInPrcnt, Margin, MarginAsPrcnt, AvailableToTrade);
		}
	}
}
