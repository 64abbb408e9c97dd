/*
 * Describes one leg handed out by the Leg indexer of ITC_ATMStrategyTrailingStop. It has two
 * read-only state flags and two level objects, and each property read is a fresh call into the COM
 * object.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ATCenterProxy.interop
{
	[TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
	[Guid("4701BC46-C709-44CB-AFF5-7397C8185BF8")]
	[ComImport]
	public interface ITC_ATMStrategyTrailingsLegs
	{
		[DispId(1)]
		bool IsActive
		{
			[DispId(1)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
		}

		[DispId(2)]
		bool IsExecuted
		{
			[DispId(2)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
		}

		/// <summary>
		/// The profit target uses ITC_ATM_Level while the stop loss uses ITC_ATM_Level2. These two
		/// interfaces have no members in common, so code cannot treat the two levels
		/// interchangeably.
		/// </summary>
		[DispId(3)]
		ITC_ATM_Level ProfitTargetLevel
		{
			[DispId(3)]
			[return: MarshalAs(UnmanagedType.Interface)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
		}

		[DispId(4)]
		ITC_ATM_Level2 StopLossLevel
		{
			[DispId(4)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}
	}
}
