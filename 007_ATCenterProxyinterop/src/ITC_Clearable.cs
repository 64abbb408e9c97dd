/*
 * Declares a dual COM interface whose only member, Clear, takes no arguments and returns nothing.
 */
using System;
using System.Runtime.InteropServices;
namespace ATCenterProxy.interop;
[ComImport()]
[Guid("DFFE74FC-71E0-4607-AB29-F270D9EE6776")]
[TypeLibType(4160)]
public interface ITC_Clearable
{
    [DispId(1)]
    void Clear();
}
