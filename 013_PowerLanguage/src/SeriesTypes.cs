// PowerLanguage API types that this project's files name and no file defined, written here from
// their callers (IInstrument, IDataLoaderResult, IPlotObject, the IOrder* interfaces, OrderExit and
// ChartingPlugin.Symbol). They carry only the members those files use.
using System.Collections.Generic;

namespace PowerLanguage
{
    /// <summary>
    /// A read-only list handed out by the host, such as an instrument's sessions.
    /// </summary>
    public interface IROList<T> : IReadOnlyList<T>
    {
    }

    /// <summary>
    /// One trading session of an instrument. No file reads a member.
    /// </summary>
    public sealed class SessionObject
    {
    }

    /// <summary>
    /// One bar of loaded data. No file reads a member.
    /// </summary>
    public struct Bar
    {
    }

    /// <summary>
    /// One bar of loaded data with its price levels. No file reads a member.
    /// </summary>
    public struct BarPriceLevels
    {
    }

    public interface ISeriesSymbolData
    {
    }

    public interface ISeriesSymbolDataRand
    {
    }

    public interface IDOMData
    {
    }

    public interface IPlotObjectBase<T>
    {
    }

    public interface IPlotAttributesArray<T>
    {
    }

    /// <summary>
    /// An order of a script; OrderExit.FromEntry keeps the entry's ID.
    /// </summary>
    public interface IOrderObject
    {
        int ID { get; }
    }
}
