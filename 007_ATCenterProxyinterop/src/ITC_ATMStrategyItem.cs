/*
 * Describes one strategy item held by a COM server. It carries identity and naming strings, a type
 * code, several read-only flags, a writable slot and a VARIANT form of the item that can be read
 * or replaced. CanBePlacedAsOrder reports its answer as a bool and returns an order structure
 * through an out parameter. ATMStrategyType comes back as a bare IDispatch object, so its members
 * are reachable only by late binding.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ATCenterProxy.interop
{
	[Guid("1E7852E7-7671-4BC5-A10E-FBA8FEC0DEC1")]
	[TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
	[ComImport]
	public interface ITC_ATMStrategyItem
	{
		/// <summary>
		/// The string getters return BSTRs, which the interop marshaller converts to managed
		/// strings and then frees.
		/// </summary>
		[DispId(1)]
		string ID
		{
			[DispId(1)]
			[return: MarshalAs(UnmanagedType.BStr)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
		}

		[DispId(2)]
		ETM_ATMStrategyType Type
		{
			[DispId(2)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
		}

		[DispId(3)]
		bool IsTemplate
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(3)]
			get;
		}

		[DispId(4)]
		int Slot
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(4)]
			get;
			[DispId(4)]
			[param: In]
			[MethodImpl(MethodImplOptions.InternalCall)]
			set;
		}

		[DispId(5)]
		int OrdinalNumber
		{
			[DispId(5)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
		}

		[DispId(6)]
		bool IsExit
		{
			[DispId(6)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
		}

		[DispId(7)]
		bool IsAutoApplied
		{
			[DispId(7)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
		}

		/// <summary>
		/// UnmanagedType.Struct on an object marshals it as a VARIANT, so any VARIANT-compatible
		/// boxed value can be read out or assigned back.
		/// </summary>
		[DispId(8)]
		object AsVariant
		{
			[DispId(8)]
			[return: MarshalAs(UnmanagedType.Struct)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
			[DispId(8)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			[param: In]
			[param: MarshalAs(UnmanagedType.Struct)]
			set;
		}

		[DispId(9)]
		string Name
		{
			[DispId(9)]
			[return: MarshalAs(UnmanagedType.BStr)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
		}

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(10)]
		bool CanBePlacedAsOrder(out MTPA_SOrder3 _order);

		[DispId(11)]
		string FriendlyDescription
		{
			[DispId(11)]
			[return: MarshalAs(UnmanagedType.BStr)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
		}

		/// <summary>
		/// DispId 20 breaks the 1 to 11 sequence. Dispatch IDs must match the server's type
		/// library, not the order of declaration here.
		/// </summary>
		[DispId(20)]
		object ATMStrategyType
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(20)]
			[return: MarshalAs(UnmanagedType.IDispatch)]
			get;
		}
	}
}
