/*
 * Exposes an indexed set of trailing legs from a COM object, together with a leg count and
 * read-write stop-order parameters.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ATCenterProxy.interop
{
	[Guid("09813D9E-BA7E-437C-A8D6-818D2AE8A7B9")]
	[ComImport]
	[TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
	public interface ITC_ATMStrategyTrailingStop
	{
		[DispId(1)]
		int LegsCount
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(1)]
			get;
		}

		/// <summary>
		/// IndexerName makes this indexer appear to COM and to other .NET languages as a property
		/// named Leg. The managed side does no range check on idx, so an out-of-range value is left
		/// to the COM object to handle.
		/// </summary>
		[DispId(2)]
		[IndexerName("Leg")]
		ITC_ATMStrategyTrailingsLegs this[[In] int idx]
		{
			[return: MarshalAs(UnmanagedType.Interface)]
			[DispId(2)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
		}

		[DispId(3)]
		ATM_SLOrderParams StopOrderParams
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(3)]
			get;
			[param: In]
			[DispId(3)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			set;
		}
	}
}
