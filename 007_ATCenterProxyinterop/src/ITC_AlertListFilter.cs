/*
 * Exposes one Apply call, with no arguments or result, on an alert-list filter object.
 */
using System;
using System.Runtime.InteropServices;
namespace ATCenterProxy.interop;
[ComImport()]
[Guid("32262164-7CD2-4750-928F-CFE377CEC97E")]
[TypeLibType(4160)]
public interface ITC_AlertListFilter
{
    [DispId(10)]
    void Apply();
}
