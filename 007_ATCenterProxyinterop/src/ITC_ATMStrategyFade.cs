/*
 * Exposes a COM object's buy and sell level objects as read-only properties, along with a
 * read-write unsigned quantity.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ATCenterProxy.interop
{
	[TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
	[Guid("80D64846-2FD7-496C-8C24-844FD09CA4A8")]
	[ComImport]
	public interface ITC_ATMStrategyFade
	{
		[DispId(1)]
		ITC_ATM_Level2 BuyLevel
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(1)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}

		[DispId(2)]
		ITC_ATM_Level2 SellLevel
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(2)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}

		[DispId(3)]
		uint Quantity
		{
			// Quantity's getter and setter both use DispId 3, so IDispatch callers address it as a
			// single property.
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(3)]
			get;
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(3)]
			[param: In]
			set;
		}
	}
}
