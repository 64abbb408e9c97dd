/*
 * Copies one order from the trading COM interop into an immutable struct and then releases the COM
 * object, so the caller must not use the item afterwards. Strategy details come from the same
 * object cast to other interfaces. Equality and hashing rest on BrokerID alone, and CompareByDT
 * gives a sort order by the order's latest known time.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using ATCenterProxy.interop;

namespace PowerLanguage.TradeManager
{
	[DebuggerDisplay("C: {Action}, Q: {Contracts}, FI: {FilledContracts}, SP: {StopPrice}, LP: {LimitPrice}, EP: {ExecPrice}, ID: {BrokerID}")]
	public struct Order : IDentifiable
    {
        private static DateTime? _get_date_time(object _date)
        {
            return ReferenceEquals(null, _date) ? (DateTime?)null : (DateTime) _date;
        }

        private static double? _get_price(object price)
        {
            return price != null ? (double)price : (double?)null;
        }

		private static string _get_string(object val)
		{
			return val != null ? val.ToString() : null;
		}

        public Order(ITC_OrderItem order)
			: this()
        {
            // Casting a COM object to another interface queries it for that interface and throws
            // InvalidCastException if it is not supported.
            var strategyInfo = (ITC_StrategyInfo)order;
			IsManual = strategyInfo.IsManual;
            // .Value throws if Birthday is null, so every order must carry a creation time.
            // Deathday may stay null.
            GeneratedDT = _get_date_time(order.Birthday).Value;
            FinalDT = _get_date_time(order.Deathday);
            // Keeps the high 32 bits of the ticket. For example, 0x0000000500000007 gives 5. The
            // arithmetic shift always leaves a value that fits in int.
            OrderID = (int)(order.OrderTicket >> 32);
			BrokerID = _get_string(order.BrokerOrderID);
			OCOGroupID = order.OCOGroupID;
			Profile = strategyInfo.BrokerName;
            Account = strategyInfo.Account;
            Resolution = strategyInfo.Resolution;
            StrategyName = strategyInfo.StrategyName;
            Symbol = strategyInfo.Symbol;
            Workspace = strategyInfo.Workspace;
            Name = ((ITC_StrategyOrder)(order)).OrderName;
			Category = order.Category;
            State = order.State;
            Action = order.Action;
			Contracts = order.QuantityTotal;
			var count = order.QuantityFilled;
			// A null filled quantity counts as 0 filled.
			FilledContracts = ReferenceEquals(null, count) ? 0 : (int) count;
            StopPrice = _get_price(order.StopPrice);
            LimitPrice = _get_price(order.LimitPrice);
			ExecPrice = _get_price(order.AvgFillPrice);
			TIF = order.TIF;
            TIFDate = _get_date_time(order.TIFDate);
            // Every field has been read by this point, because the release makes the runtime
            // wrapper unusable for any holder.
            Marshal.FinalReleaseComObject(order);
        }

		public bool IsManual { get; private set; }
        public DateTime GeneratedDT { get; private set; }
        public DateTime? FinalDT { get; private set; }
        public string Account { get; private set; }
        public string Profile { get; private set; }
        public string Symbol { get; private set; }
        public string Resolution { get; private set; }
        public string Name { get; private set; }
        public string StrategyName { get; private set; }
        public string Workspace { get; private set; }
        public ETM_OrderAction Action { get; private set; }
        public ETM_OrderState State { get; private set; }
        public ETM_OrderCategory Category { get; private set; }
        public ETM_OrderTIF TIF { get; private set; }
        public DateTime? TIFDate { get; private set; }
        public int Contracts { get; private set; }
        public int FilledContracts { get; private set; }
        public double? StopPrice { get; private set; }
        public double? LimitPrice { get; private set; }
        public double? ExecPrice { get; private set; }
        public string BrokerID { get; private set; }
        public int OrderID { get; private set; }
		public string OCOGroupID { get; private set; }

		/// <summary>
		/// Uses FinalDT when present, else GeneratedDT. For example, an order created at 10:00 and
		/// finished at 10:05 sorts after an open order created at 10:03.
		/// </summary>
		public static int CompareByDT(Order left, Order right)
		{
			var datel = left.FinalDT ?? left.GeneratedDT;
			var dater = right.FinalDT ?? right.GeneratedDT;
			return datel.CompareTo(dater);
		}
        public string ID { get { return (Profile + BrokerID); } }
        public bool Equals(Order other)
        {
            // Static object.Equals treats two null BrokerIDs as equal. Profile is not compared,
            // although ID includes it.
            return Equals(other.BrokerID, BrokerID);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (obj.GetType() != typeof(Order)) return false;
            return Equals((Order)obj);
        }

        public override int GetHashCode()
        {
            // A null BrokerID hashes as 0, which matches Equals treating nulls as equal.
            return BrokerID != null ? BrokerID.GetHashCode() : 0;
        }
    }
}
