/*
 * Generic observable collection contract: Items exposes the current elements as an array, and
 * events report bulk edits, reloads, and item additions, changes and deletions.
 */
using System;

namespace PowerLanguage.TradeManager
{
    public interface IDataSource<T>
    {
        event EventHandler StartChanging;
        event EventHandler FinishChanging;
        event EventHandler ReloadStarted;
        event EventHandler ReloadFinished;
        event TItemsChanged<T> Added;
        event TItemsChanged<T> Changed;
        event TItemsChanged<T> Deleted;
        T[] Items { get; }
    }    
}
