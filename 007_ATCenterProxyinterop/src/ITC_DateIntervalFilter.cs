/*
 * Describes a date interval filter with integer from and to properties, a set-only interval
 * indexer and a call that reads the interval in GMT.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
namespace ATCenterProxy.interop;
[ComImport()]
[Guid("9E5FF2C2-A897-41AC-B6C4-EF8BA4BE54BD")]
[TypeLibType(4160)]
public interface ITC_DateIntervalFilter
{
    [DispId(1)]
    int from { [DispId(1)] get; [DispId(1)][param: In] set; }

    [DispId(2)]
    int to { [DispId(2)] get; [DispId(2)][param: In] set; }

    /// <summary>
    /// IndexerName names the underlying property Interval for COM; from C# it is still written
    /// filter[start] = value, and there is no getter.
    /// </summary>
    [IndexerName("Interval")]
    [DispId(3)]
    DateTime this[[In] DateTime _from] { [DispId(3)][param: In] set; }

    /// <summary>
    /// IntervalGMT returns both DateTimes through out parameters rather than a result.
    /// </summary>
    [DispId(4)]
    void IntervalGMT(out DateTime _from, out DateTime _to);
}
