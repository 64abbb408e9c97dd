/*
 * Exposes three calls on a list filter: IsDefault tests a value passed as a VARIANT and returns a
 * bool, SetCurrentAsDefault takes no arguments, and ResetEmptyFilter2Default takes one bool.
 */
using System;
using System.Runtime.InteropServices;
namespace ATCenterProxy.interop;
[ComImport()]
[Guid("BE8AFB91-AD3B-4A36-8C15-91C033E6F1B6")]
[TypeLibType(4160)]
public interface ITC_ListLikeFilter
{
    [DispId(2)]
    bool IsDefault([In][MarshalAs(UnmanagedType.Struct)] object Val);

    [DispId(4)]
    void SetCurrentAsDefault();

    [DispId(5)]
    void ResetEmptyFilter2Default([In] bool _val);
}
