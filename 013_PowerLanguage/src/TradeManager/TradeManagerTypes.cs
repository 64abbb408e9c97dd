// PowerLanguage API types that this project's TradeManager files name and no file defined, written
// here from their callers: the Account, Log, Order and Position snapshots implement IDentifiable,
// IDataSource raises TItemsChanged, and the filters are IListFilter and IBaseFilterNotify.
namespace PowerLanguage.TradeManager
{
    /// <summary>
    /// A snapshot with a string identity.
    /// </summary>
    public interface IDentifiable
    {
        string ID { get; }
    }

    /// <summary>
    /// Items added, changed or deleted in an IDataSource.
    /// </summary>
    public delegate void TItemsChanged<T>(T[] _items);

    /// <summary>
    /// A filter that notifies of its changes. No file reads a member.
    /// </summary>
    public interface IBaseFilterNotify
    {
    }

    /// <summary>
    /// A filter over a list of values, like IDateTimeFilter over a time interval.
    /// </summary>
    public interface IListFilter<T> : IBaseFilterNotify
    {
    }
}
