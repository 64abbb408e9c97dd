/*
 * Gives managed access to a COM object's stop level and limit level, both returned as
 * ITC_ATM_Level2 wrappers, plus a writable unsigned quantity.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ATCenterProxy.interop
{
	[Guid("8C170E9F-B82A-478F-B1D8-5307D57CCA80")]
	[ComImport]
	[TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
	public interface ITC_ATMStrategyBreakOutFade
	{
		[DispId(1)]
		ITC_ATM_Level2 StopLevel
		{
			[DispId(1)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}

		/// <summary>
		/// Neither level property has a setter, so this interface can only hand out the level
		/// objects and never replace them.
		/// </summary>
		[DispId(2)]
		ITC_ATM_Level2 LimitLevel
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(2)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}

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
