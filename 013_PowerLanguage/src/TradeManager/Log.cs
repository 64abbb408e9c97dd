/*
 * Copies one log item from the trading COM interop into an immutable struct, keyed by the item's
 * ID as a string.
 */
using System;
using System.Diagnostics;
using ATCenterProxy.interop;

namespace PowerLanguage.TradeManager
{
	[DebuggerDisplay("Dt: {Time}, C: {Category}, S: {Symbol}, R: {Message}")]
	public struct Log : IDentifiable
	{
		public Log(ITC_LogItem item) : this()
		{
			// Unboxes the item's time, so a null Time throws here.
			Time = (DateTime)item.Time;
			ID = item.ID.ToString();
			Symbol = item.Symbol;
			// The broker name is stored as Profile.
			Profile = item.Broker;
			Text = item.Message;
			Category = item.Category;
			Source = item.Source;
		}
		public DateTime Time { get; private set; }
		public string Symbol { get; private set; }
		public string Profile { get; private set; }
		public string Text { get; private set; }
		public ETM_MessageCategory Category { get; private set; }
		public string Source { get; private set; }
		public string ID { get; private set; }
	}
}
