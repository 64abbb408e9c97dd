/*
 * Presents a COM object as a read-write set of quote, price, order-action and symbol values. Each
 * property pairs a getter and a setter under one DispId.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ATCenterProxy.interop
{
	[Guid("E89F6E5C-4050-4C31-849A-B8714E3CE5CD")]
	[ComImport]
	[TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
	public interface ITC_ATMStrategyContext
	{
		/// <summary>
		/// This interface enforces no relation between AskPrice, BidPrice and Price. Each is a
		/// plain double, read and written independently through its own dispatch ID.
		/// </summary>
		[DispId(1)]
		double AskPrice
		{
			[DispId(1)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
			// Every setter here carries [In], so values are marshalled only from managed code into
			// the COM object, never back.
			[DispId(1)]
			[param: In]
			[MethodImpl(MethodImplOptions.InternalCall)]
			set;
		}

		[DispId(2)]
		double BidPrice
		{
			[DispId(2)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
			[DispId(2)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			[param: In]
			set;
		}

		[DispId(3)]
		ETM_OrderAction Action
		{
			[DispId(3)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
			[DispId(3)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			[param: In]
			set;
		}

		[DispId(4)]
		double Price
		{
			[DispId(4)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
			[DispId(4)]
			[param: In]
			[MethodImpl(MethodImplOptions.InternalCall)]
			set;
		}

		[DispId(5)]
		MTPA_MCSymbolInfo2 Symbol
		{
			[DispId(5)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
			[DispId(5)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			[param: In]
			set;
		}
	}
}
