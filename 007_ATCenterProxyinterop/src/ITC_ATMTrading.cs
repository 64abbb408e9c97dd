/*
 * Defines calls that pass orders and strategy items to a COM object. They cover placing an order
 * structure or a strategy item, attaching an item to an existing order item or to a position, and
 * a method named as a placement notification that takes an item.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ATCenterProxy.interop
{
	[ComImport]
	[Guid("AE61E908-D853-4088-93AA-7495610F5CB6")]
	[TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
	public interface ITC_ATMTrading
	{
		[DispId(1)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void PlaceOrder([In] MTPA_SOrder3 _order);

		[DispId(2)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void PlaceATM(
			[MarshalAs(UnmanagedType.Interface)] [In] ITC_ATMStrategyItem _atm);

		/// <summary>
		/// The order comes before the strategy item. Both are marshalled as COM interface pointers,
		/// so each argument must be an object that implements that interface through COM.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(3)]
		void AttachATM2Order(
			[MarshalAs(UnmanagedType.Interface)] [In] ITC_OrderItem _order,
			[MarshalAs(UnmanagedType.Interface)] [In] ITC_ATMStrategyItem _atm);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(4)]
		void AttachATM2Position(
			[MarshalAs(UnmanagedType.Interface)] [In] ITC_ATMStrategyItem _atm);

		/// <summary>
		/// OnATMPlaced has the same parameter shape as PlaceATM. Keep the declaration order,
		/// because early-bound calls on a dual interface use it as the vtable order.
		/// </summary>
		[DispId(5)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void OnATMPlaced(
			[MarshalAs(UnmanagedType.Interface)] [In] ITC_ATMStrategyItem _atm);
	}
}
