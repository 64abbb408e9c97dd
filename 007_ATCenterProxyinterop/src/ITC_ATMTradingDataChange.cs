/*
 * Declares a callback interface with five notification methods, each of which receives either a
 * VARIANT payload or an int.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ATCenterProxy.interop
{
	/// <summary>
	/// InterfaceIsIUnknown means there is no IDispatch and the methods have no DispIds. Calls bind
	/// purely by vtable slot, so the methods must stay in this order to match the native
	/// definition.
	/// </summary>
	[ComImport]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[TypeLibType(TypeLibTypeFlags.FOleAutomation)]
	[Guid("B15797CE-B3A8-4D52-B7AB-776C81FB6CD4")]
	public interface ITC_ATMTradingDataChange
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		void OnAutoAppliedAdd([MarshalAs(UnmanagedType.Struct)] [In] object _new_defaults);

		[MethodImpl(MethodImplOptions.InternalCall)]
		void OnAutoAppliedRemoved([MarshalAs(UnmanagedType.Struct)] [In] object _new_defaults);

		[MethodImpl(MethodImplOptions.InternalCall)]
		void OnSymbolCategoryChanged([In] int _new_val);

		[MethodImpl(MethodImplOptions.InternalCall)]
		void OnAACountChanged([In] int _new_val);

		[MethodImpl(MethodImplOptions.InternalCall)]
		void OnAAStateChanged([In] int _new_val);
	}
}
