/*
 * Describes a level on a COM object that holds an offset and a price, can be enabled or disabled,
 * and reports active, executed and action state. ConvertTo is its only method, and every other
 * member is a property.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ATCenterProxy.interop
{
	[TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
	[ComImport]
	[Guid("65839FE1-3065-4522-9E4D-B5C39D26E071")]
	public interface ITC_ATM_Level
	{
		[DispId(1)]
		ATM_Offset Offset
		{
			[DispId(1)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(1)]
			[param: In]
			set;
		}

		/// <summary>
		/// ConvertTo returns nothing, so any effect it has can only be seen by reading Offset or
		/// Price afterwards.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(2)]
		void ConvertTo([In] EATM_OffsetType Val);

		[DispId(3)]
		double Price
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(3)]
			get;
			[param: In]
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(3)]
			set;
		}

		[DispId(4)]
		bool Enabled
		{
			[DispId(4)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
			[MethodImpl(MethodImplOptions.InternalCall)]
			[param: In]
			[DispId(4)]
			set;
		}

		[DispId(5)]
		bool IsActive
		{
			[DispId(5)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
		}

		[DispId(6)]
		bool IsExecuted
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(6)]
			get;
		}

		/// <summary>
		/// Action is read-only and typed as MTPA_OrdrActn, unlike the ETM_OrderAction type used by
		/// ITC_ATMStrategyContext.
		/// </summary>
		[DispId(7)]
		MTPA_OrdrActn Action
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(7)]
			get;
		}
	}
}
