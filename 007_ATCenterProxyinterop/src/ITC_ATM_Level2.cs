/*
 * Exposes a level as read-only state fetched on demand from a COM object. It offers a real flag, a
 * potential order structure, a real order item and a content flag.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ATCenterProxy.interop
{
	[ComImport]
	[Guid("A3ADAA2E-3EED-4129-9D04-0D9061B4C89C")]
	[TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
	public interface ITC_ATM_Level2
	{
		[DispId(1)]
		bool IsReal
		{
			[DispId(1)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
		}

		[DispId(2)]
		MTPA_SOrder3 PotentialOrder
		{
			[DispId(2)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
		}

		/// <summary>
		/// RealOrder is returned as an ITC_OrderItemEx interface wrapper, while PotentialOrder
		/// returns MTPA_SOrder3 without interface marshalling.
		/// </summary>
		[DispId(3)]
		ITC_OrderItemEx RealOrder
		{
			[return: MarshalAs(UnmanagedType.Interface)]
			[DispId(3)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
		}

		[DispId(4)]
		bool HaveContent
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(4)]
			get;
		}
	}
}
