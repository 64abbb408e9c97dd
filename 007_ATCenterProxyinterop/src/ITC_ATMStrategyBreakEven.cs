/*
 * Declares a COM dual interface that lets managed code read two level objects and read or write a
 * stop-order parameter value held by an object outside the runtime.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ATCenterProxy.interop
{
	[Guid("5588B3B6-52C5-4C9B-9979-18A4201D2018")]
	[ComImport]
	[TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
	public interface ITC_ATMStrategyBreakEven
	{
		[DispId(1)]
		ITC_ATM_Level ProfitTargetLevel
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(1)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}

		[DispId(2)]
		ITC_ATM_Level2 BreakEvenLevel
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(2)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}

		[DispId(3)]
		ATM_SLOrderParams StopOrderParams
		{
			[DispId(3)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
			// Get and set share DispId 3, so late-bound callers see one property. The setter's
			// [In] sends the value only from managed to native.
			[DispId(3)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			[param: In]
			set;
		}
	}
}
