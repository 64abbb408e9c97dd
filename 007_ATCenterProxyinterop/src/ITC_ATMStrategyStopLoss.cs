/*
 * Lets managed code read a COM object's stop level object and read or write its stop-order
 * parameters. The parameters use the same ATM_SLOrderParams type as the break-even and
 * trailing-stop interfaces.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ATCenterProxy.interop
{
	[TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
	[Guid("72B65A96-9985-4F60-848C-2EE3B80E8AF1")]
	[ComImport]
	public interface ITC_ATMStrategyStopLoss
	{
		[DispId(1)]
		ITC_ATM_Level2 StopLevel
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(1)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}

		[DispId(2)]
		ATM_SLOrderParams StopOrderParams
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(2)]
			get;
			[DispId(2)]
			[param: In]
			[MethodImpl(MethodImplOptions.InternalCall)]
			set;
		}
	}
}
