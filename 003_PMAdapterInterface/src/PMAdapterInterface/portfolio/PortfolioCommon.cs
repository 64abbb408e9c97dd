/*
 * Declares a settable set of symbol properties (interval type, back and date intervals, time zone,
 * server mode, anchor flags), the two enums it uses, and a separate interface for activating a
 * modal dialog with a window handle.
 */
using System;
using System.Windows.Forms;
using PMAdapterInterface.portfolio;
using PortfolioCommon;
namespace PMAdapterInterface.portfolio
{
	/// <summary>
	/// Interface of symbol properties.
	/// </summary>
	public interface ISymbolsProperties
	{
		#region Properties

        IntervalType IntervalType { get; set; }
        SBackInterval BackInterval { get; set; }
        SDateInterval DateInterval { get; set; }
        TimeZoneMode TimeZone { get; set; }
        DataServerMode ServerMode { get; set; }
        bool AnchorBackInterval { get; set; }
        bool AnchorDateInterval { get; set; }

		#endregion // Properties
	}

	public enum IntervalType
	{
		Back,
		Date
	}

	public enum TimeZoneMode
	{
		/// <summary>
		/// Explicit values fix the integer form of each member, and no member is 1.
		/// </summary>
		Local = 0,
		Exchange = 2,
	}
}
namespace PortfolioCommon {
	public interface IModalDlgActivator 
	{ 
		/// <summary>
		/// The handle arrives as a raw IntPtr.
		/// </summary>
		void Activate(IntPtr _hwnd); 
	}
}
