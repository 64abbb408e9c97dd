/*
 * Exposes one Apply call, with no arguments or result, on a log-list filter object.
 */
using System;
using System.Runtime.InteropServices;
namespace ATCenterProxy.interop;
[ComImport()]
[Guid("08CAA403-CA73-406D-BB28-49141FDC2DF1")]
[TypeLibType(4160)]
public interface ITC_LogListFilter
{
    [DispId(10)]
    void Apply();
}
