/*
 * Declares a command interface with one argumentless Execute call, dispatched under DispId 3.
 */
using System;
using System.Runtime.InteropServices;
namespace ATCenterProxy.interop;
[ComImport()]
[Guid("5EE71E4D-56A2-4277-A9F8-7DD2CFC60FB1")]
[TypeLibType(4160)]
public interface ITC_Command
{
    [DispId(3)]
    void Execute();
}
