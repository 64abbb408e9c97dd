/*
 * Exposes one integer value at DispId 3 as an explicit getter and setter pair. The setter takes
 * its value by reference, so it marshals as a pointer to an int.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ATCenterProxy.interop
{
	[Guid("A0223A29-20F0-482B-B40D-B8A9A8015284")]
	[ComImport]
	[TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
	public interface ITC_ATMTradingContext
	{
		[DispId(3)]
		[SpecialName]
		[MethodImpl(MethodImplOptions.InternalCall)]
		int get_TogglePause();

		[DispId(3)]
		[SpecialName]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void set_TogglePause([In] ref int _val);
	}
}
