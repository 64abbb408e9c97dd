/*
 * Describes a COM command for attaching an ATM strategy, exposing the candidate list, the attached
 * strategy, and storage and target objects as IUnknown pointers.
 */
using System;
using System.Runtime.InteropServices;
namespace ATCenterProxy.interop;
[ComImport()]
[Guid("DF0591AF-BE85-4D53-8620-9ED33E913479")]
[TypeLibType(4160)]
public interface ITC_AttachATMStrategyCommand
{
    /// <summary>
    /// The ATMs array is marshalled from a SAFEARRAY of VARIANTs into object[].
    /// </summary>
    [DispId(1)]
    object[] ATMs { [DispId(1)] get; }

    /// <summary>
    /// AttachedATM is the only settable member here; it is passed as IDispatch, so the assigned
    /// object must support IDispatch.
    /// </summary>
    [DispId(2)]
    object AttachedATM { [DispId(2)][return: MarshalAs(UnmanagedType.IDispatch)] get; [DispId(2)][param: In][param: MarshalAs(UnmanagedType.IDispatch)] set; }

    [DispId(3)]
    object ATMStorage { [DispId(3)][return: MarshalAs(UnmanagedType.IUnknown)] get; }

    [DispId(4)]
    object TargetObject { [DispId(4)][return: MarshalAs(UnmanagedType.IUnknown)] get; }
}
