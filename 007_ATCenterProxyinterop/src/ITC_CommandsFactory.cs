/*
 * Builds commands: CreateCommand takes an ETM_Commands id plus a context passed as a VARIANT, and
 * returns a CmdBase interface pointer.
 */
using System;
using System.Runtime.InteropServices;
namespace ATCenterProxy.interop;
[ComImport()]
[Guid("6F291B4D-28D7-408E-A00F-13BDF8254090")]
[TypeLibType(4160)]
public interface ITC_CommandsFactory
{
    [DispId(1)]
    [return: MarshalAs(UnmanagedType.Interface)]
    CmdBase CreateCommand([In] ETM_Commands _id, [In][MarshalAs(UnmanagedType.Struct)] object _context);
}
