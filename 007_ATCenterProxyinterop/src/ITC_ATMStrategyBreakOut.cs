/*
 * Exposes a COM object's buy and sell levels as read-only interface properties, along with an
 * unsigned quantity that can be read and written.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ATCenterProxy.interop
{
	[Guid("024E793A-6220-4A2F-BA5E-A470D6158196")]
	[ComImport]
	[TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
	public interface ITC_ATMStrategyBreakOut
	{
		[DispId(1)]
		ITC_ATM_Level2 BuyLevel
		{
			[DispId(1)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}

		[DispId(2)]
		ITC_ATM_Level2 SellLevel
		{
			[DispId(2)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}

		/// <summary>
		/// Quantity is a uint, so it marshals as an unsigned 32-bit value and managed callers
		/// cannot pass a negative count.
		/// </summary>
		[DispId(3)]
		uint Quantity
		{
			[DispId(3)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
			[DispId(3)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			[param: In]
			set;
		}
	}
}
