/*
 * Exposes a single read-only profit target level from a COM object, returned as an ITC_ATM_Level2
 * interface wrapper under dispatch ID 1.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ATCenterProxy.interop
{
	[Guid("0D5E8554-2CE7-4FBA-9B07-E3669DC2B6E5")]
	[ComImport]
	[TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
	public interface ITC_ATMStrategyProfitTarget
	{
		[DispId(1)]
		ITC_ATM_Level2 ProfitTargetLevel
		{
			[DispId(1)]
			[return: MarshalAs(UnmanagedType.Interface)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
		}
	}
}
